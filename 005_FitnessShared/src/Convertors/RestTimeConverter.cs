using System;
using System.Globalization;
using Fitness.Shared.Components;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// A rest time in seconds as time text, e.g. 90 gives "01m:30s"; no rest time shows nothing.
    /// </summary>
    public class RestTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? "" : CultureComponent.GetTimeStringFromSec(System.Convert.ToDouble(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
