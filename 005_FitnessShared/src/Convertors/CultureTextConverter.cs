using System;
using System.Globalization;
using Fitness.Shared.Helpers;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// A number as text in the given culture, and the text (with either decimal sign) back.
    /// </summary>
    public class CultureTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value ?? 0d).ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Operations.GetDouble(value as string);
        }
    }
}
