/*
 * Converts the binding parameter into a one-entry dictionary that maps a first hex color to a
 * second one. The first color defaults to #2196F3, and the second comes from
 * Settings.General.PreferredColor. ConvertBack ignores its input and returns the same default hex.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace PopupEssentials.Converters
{
    public class AppColorToButtonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ReplaceColor(parameter);
        }

        private static Dictionary<string, string> ReplaceColor(object parameter)
        {
            string first = "#2196F3";
            string second = Settings.General.PreferredColor ?? "";

            if (parameter != null)
            {
                string values = parameter.ToString();
                //We want to send 2 hex values if not won't pass through
                if (values.Contains(";"))
                {
                    // "A;B" gives first A and second B, and anything after a second semicolon is
                    // dropped.
                    var parameters = values.Split(';');
                    first = parameters[0];
                    second = parameters[1];
                }
                else
                {
                    first = values;
                }
            }
            // The parameter's second color is used only when PreferredColor is set, so "#FFF;#000"
            // with no preference yields {"#FFF": "#2196F3"}.
            if (Settings.General.PreferredColor != null)
                return new Dictionary<string, string> { { first, second } };
            return new Dictionary<string, string> { { first, "#2196F3" } };
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ("#2196F3");
        }
    }

}
