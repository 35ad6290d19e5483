/*
 * Formats a seconds value as text through CultureComponent.GetTimeStringFromSec. It shows "00:00"
 * for null or blank input, and "n/a" for zero, negative or unparsable input.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Fitness.Shared.Helpers;
using Fitness.Shared.Components;

namespace ixvaTec.Convertors
{
    public class TimeConvertorFromSecs : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strVal = "00:00";
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                return strVal;

            double dValue = 0;
            try
            {
                // Parsing uses the culture from Settings, not the binding's culture argument, so
                // the decimal separator follows the app setting.
                dValue = double.Parse(value.ToString(), Settings.CurrentCultureInfo);
            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e, nameof(value), value);
            }

            // After a failed parse dValue stays 0, so "n/a" covers both parse failures and
            // non-positive values.
            strVal = "n/a";
            if (dValue > 0)
                strVal = CultureComponent.GetTimeStringFromSec(dValue);

            return strVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
