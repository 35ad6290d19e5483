/*
 * Turns durations and large counts into display strings, using localised unit signs from AppRes.
 */
using System;
using Fitness.Shared.Resx;

namespace Fitness.Shared.Components
{
    public static class CultureComponent
    {

        public static string GetTimeString(int time)
        {

            string hours, min;
            // time is in minutes, so 125 gives 2 hours and 5 minutes, shown as "02", the hour
            // sign, ":05" and the minute sign.
            int totalHour = time / 60;
            int totalMin = time % 60;

            hours = totalHour < 10 ? "0" + totalHour.ToString() : totalHour.ToString();
            min = totalMin < 10 ? "0" + totalMin.ToString() : totalMin.ToString();

            return hours + AppRes.hourSign + ":" + min + AppRes.minSign;
        }

        public static string GetTimeStringFromSec(double secs)
        {
            string timeString = "n/a";

            // If TimeSpan.FromSeconds throws, for example on NaN, the initial "n/a" is returned.
            try
            {
                TimeSpan t = TimeSpan.FromSeconds(secs);
                // Below a minute only seconds are shown, below an hour minutes and seconds, and
                // otherwise hours, minutes and seconds, each padded to two digits.
                if (secs < 60)
                {
                    timeString = String.Format("{0:D2}{1}",
                    t.Seconds, AppRes.secSign);
                }
                else if (secs < 60 * 60)
                {
                    timeString = String.Format("{0:D2}{1}:{2:D2}{3}",
                    t.Minutes, AppRes.minSign,
                    t.Seconds, AppRes.secSign);
                }
                else
                {
                    timeString = String.Format("{0:D2}{1}:{2:D2}{3}:{4:D2}{5}",
                t.Hours, AppRes.hourSign,
                t.Minutes, AppRes.minSign,
                t.Seconds, AppRes.secSign);
                }

            }
            catch (Exception)
            {

            }

            return timeString;
        }

        public static string FormatNumber(double num)
        {
            // Large values are shortened with an M or k suffix: 1234567 gives "1.23M" and 150000
            // gives "150k". Anything below 10000 is printed whole with group separators.
            if (num >= 100000000)
                return (num / 1000000D).ToString("0.#M");

            if (num >= 1000000)
                return (num / 1000000D).ToString("0.##M");

            if (num >= 100000)
                return (num / 1000D).ToString("0.#k");

            if (num >= 10000)
                return (num / 1000D).ToString("0.##k");

            return num.ToString("#,0");
        }
    }
}
