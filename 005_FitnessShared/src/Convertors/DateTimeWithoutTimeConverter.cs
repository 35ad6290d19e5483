/*
 * Formats a bound DateTime as date text for a label; one-way only, since ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// The short date alone, e.g. 3/14/2024 in English.
    /// </summary>
    public class DateTimeWithoutTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Pattern "d" follows the binding culture's short date; null or any non-DateTime gives
            // an empty string.
            return value is DateTime date ? date.ToString("d", culture) : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
