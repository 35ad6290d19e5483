/*
 * Turns a bound collection into a bool for visibility; one-way only.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// A list is shown only when it has items.
    /// </summary>
    public class ListVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one MoveNext is taken, so a lazy sequence is not walked to its end; null, a
            // non-enumerable value or an empty list give false.
            return value is IEnumerable items && items.GetEnumerator().MoveNext();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
