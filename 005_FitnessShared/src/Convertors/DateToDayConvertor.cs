/*
 * Gives the weekday name of a bound DateTime; one-way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// The weekday of a date, e.g. Monday.
    /// </summary>
    public class DateToDayConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // "dddd" is the full weekday name in the binding culture; null or a non-DateTime value
            // gives an empty string.
            return value is DateTime date ? date.ToString("dddd", culture) : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
