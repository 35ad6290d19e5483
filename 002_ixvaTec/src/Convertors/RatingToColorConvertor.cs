/*
 * Maps a rating to a color: 2 is yellow, 3 is green, and null or any other int, including 0, 1 and
 * values above 3, is red.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ixvaTec.Convertors
{
    
    public class RatingToColorConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Color.Red;

            // The value must be a boxed int; this method has no catch, so any other type throws to
            // the caller.
            int rating = (int)value;
            switch (rating)
            {
                case 2:
                    return Color.Yellow;
                case 3:
                    return Color.Green;
                default:
                    return Color.Red;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

}
