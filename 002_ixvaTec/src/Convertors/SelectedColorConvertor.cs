/*
 * Highlights the item whose value matches the binding parameter. Both are parsed as ints; on a
 * match the user's preferred color from Settings is returned, otherwise the light gray default.
 * The result is a color string, not a Color.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Fitness.Shared.Helpers;

namespace ixvaTec.Convertors
{
    public class SelectedColorConvertor : IValueConverter
    {
        const string defaultColor = "#ededed";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Any null, unparsable or throwing input yields the default, for example value 3
                // with parameter "abc".
                if (value == null || parameter == null)
                    return defaultColor;
                else
                {
                    int intValue;
                    if (!int.TryParse(value.ToString(), out intValue))
                        return defaultColor;
                    int intParam;
                    if (!int.TryParse(parameter.ToString(), out intParam))
                        return defaultColor;
                    // Value 2 with parameter "2" matches; value "2" with parameter 3 does not.
                    return (intValue == intParam ? Settings.PreferredColor : defaultColor);
                }
            }
            catch(Exception)
            {
                return defaultColor;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return defaultColor;
        }
    }

}
