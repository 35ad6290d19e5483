/*
 * Formats an integer time value as text through CultureComponent.GetTimeString, and shows "00:00"
 * for null, blank or unparsable input.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Fitness.Shared.Helpers;
using Fitness.Shared.Components;

namespace ixvaTec.Convertors
{
    public class TimeConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strVal = "00:00";
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                return strVal;

            try
            {
                // int.Parse throws on decimals such as "1.5", so the catch reports the failure and
                // the default "00:00" is kept.
                int intVal = int.Parse(value.ToString());
                strVal = CultureComponent.GetTimeString(intVal);
            }
            catch(Exception e)
            {
                ExceptionComponent.Report(e, nameof(value), value);
            }
            
            return strVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
