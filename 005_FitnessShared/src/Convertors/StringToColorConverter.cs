using System;
using System.Globalization;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// A hex colour text, e.g. "#FF0000", as a colour; no text gives the default colour.
    /// </summary>
    public class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string hex && !string.IsNullOrWhiteSpace(hex) ? Color.FromHex(hex) : Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
