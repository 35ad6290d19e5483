/*
 * Turns a free-trial period value into localized text made of a count, a unit word and the
 * free-trial word. On Android the value is read as an ISO 8601 duration by character position. On
 * UWP and iOS it is read as a space-separated count and unit. Other platforms skip parsing and
 * yield only the free-trial word. An unrecognized unit returns an empty string, which drops the
 * free-trial word too.
 */
using System;
using System.Globalization;
using Fitness.Shared.Components;
using Fitness.Shared.Resx;
using Xamarin.Forms;
using Fitness.Shared.Helpers;

namespace ixvaTec.Convertors
{
    public class FreeTrialConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string appendValue = "";
            // Null or blank input returns empty text, not the free-trial word.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                return appendValue;

            try
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    char[] arr = value.ToString().ToCharArray();
                    /* P ISO 8601 duration pattern, PnYnMnDTnHnMnS */
                    if (arr.Length > 2)
                    {
                        // Only the character after the leading P is taken as the count, and the
                        // next one as the unit. So "P7D" gives "7 " plus the days word, while
                        // "P14D" reaches the default case because '4' is not a unit.
                        appendValue = arr[1].ToString() + " ";
                        switch (arr[2])
                        {
                            case 'W':
                            case 'w':
                                appendValue += AppRes.Week;
                                break;
                            case 'D':
                            case 'd':
                                appendValue += AppRes.Days;
                                break;
                            default:
                                appendValue = "";
                                return appendValue;
                        }
                    }
                }
                else if (Device.RuntimePlatform == Device.UWP || Device.RuntimePlatform == Device.iOS)
                {
                    // Split() with no arguments splits on whitespace, so "1 week" yields count "1"
                    // and unit "week"; the unit match ignores case.
                    string[] values = value.ToString().Split();
                    if (values.Length > 1)
                    {
                        appendValue = values[0] + " ";
                        switch (values[1].ToLower())
                        {
                            case "week":
                                appendValue += AppRes.Week;
                                break;
                            case "day":
                                appendValue += AppRes.Days;
                                break;
                            case "month":
                                appendValue += AppRes.Month;
                                break;
                            default:
                                appendValue = "";
                                return appendValue;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Whatever text was built before the failure is still returned, with the
                // free-trial word appended.
                ExceptionComponent.Report(e, nameof(value), value);
            }

            // When no count or unit was added, as for a value too short to parse, the result
            // starts with a space before the free-trial word.
            return appendValue + " " + AppRes.FreeTrial;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "";
        }
    }
}
