/*
 * Serves one group-header key to several properties and chooses the result by the target type's
 * name. For Color and TextAlignment, key 1 gets the backgroundColor resource and start alignment,
 * and other keys get transparent and centered. For text, keys above 52 read as a year and the rest
 * as a week, so 60 gives the year word plus " 60" and 12 gives the week word plus " 12".
 */
using System;
using System.Globalization;
using Fitness.Shared.Resx;
using Xamarin.Forms;
using FreshMvvm;

namespace ixvaTec.Convertors
{
    public class YearWeekGroupHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType.Name == "Color")
            {
                // The value must be a boxed int, or the cast throws to the caller.
                if ((int)value == 1)
                    return Application.Current.Resources["backgroundColor"];
                else
                    return Color.Transparent;
            }
            if (targetType.Name == "TextAlignment")
            {
                if ((int)value == 1)
                    return TextAlignment.Start;
                else
                    return TextAlignment.Center;
            }

            if ((int)value > 52)
                return AppRes.Year + " " + value.ToString();
            else
                return AppRes.Week + " " + value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return AppRes.SmallMuscle;
        }
    }

}
