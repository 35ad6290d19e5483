/*
 * Parses user-typed numbers leniently against the app's current culture and rounds them to two
 * decimals. When parsing fails, it falls back to a default the caller supplies.
 */
using System;

namespace Fitness.Shared.Helpers
{
    public static class Operations
    {
        public static decimal GetDecimal(string value, decimal defaultValue)
        {
            decimal decimalValue;
            try
            {
                // Whichever separator was typed is rewritten to the culture's currency decimal
                // separator, so "2.5" and "2,5" both parse as 2.5. A grouped input such as
                // "1,000.5" becomes "1.000.5" in a dot culture, fails to parse and yields the
                // default, as does a null value.
                if (Settings.CurrentCultureInfo.NumberFormat.CurrencyDecimalSeparator == ",")
                    decimalValue = decimal.Parse(value.Replace('.', ','), Settings.CurrentCultureInfo);
                else
                    decimalValue = decimal.Parse(value.Replace(',', '.'), Settings.CurrentCultureInfo);
            }
            catch (Exception e)
            {
                decimalValue = defaultValue;
            }
            // Math.Round uses banker's rounding by default, so a decimal 12.345 becomes 12.34, not
            // 12.35.
            return Math.Round(decimalValue, 2);
        }

        public static double GetDouble(string value, double defaultValue = 0)
        {
            double doubleValue;
            try
            {
                if (Settings.CurrentCultureInfo.NumberFormat.CurrencyDecimalSeparator == ",")
                    doubleValue = double.Parse(value.Replace('.', ','), Settings.CurrentCultureInfo);
                else
                    doubleValue = double.Parse(value.Replace(',', '.'), Settings.CurrentCultureInfo);
            }
            catch (Exception e)
            {
                doubleValue = defaultValue;
            }
            return Math.Round(doubleValue, 2);
        }
    }
}
