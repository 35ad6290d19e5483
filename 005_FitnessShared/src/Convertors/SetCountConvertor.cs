using System;
using System.Globalization;
using Fitness.Shared.Resx;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// A number of sets with its caption, e.g. "3 Sets".
    /// </summary>
    public class SetCountConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return $"{value ?? 0} {AppRes.Sets}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
