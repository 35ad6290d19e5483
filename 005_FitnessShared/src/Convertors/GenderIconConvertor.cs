using System;
using System.Globalization;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    public class GenderIconConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string appendValue = "resource://ixvaTec.Images.Icons.";
            try
            {
                // A null value, 1, or any value other than 0 all map to the male icon, so only 0
                // selects female.
                if (value == null)
                    value = appendValue + "male";
                else
                    value = (int)value == 1 ? appendValue + "male" : ((int)value == 0 ? appendValue + "female" : appendValue + "male");

            }
            catch (Exception)
            {
                // A value that is not a boxed int fails the cast and also lands on the male icon.
                value = appendValue + "male";
            }

            return value + ".svg";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "resource://ixvaTec.Images.Icons.manwoman.svg";
        }
    }

}
