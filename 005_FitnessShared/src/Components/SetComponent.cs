using System;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;

namespace Fitness.Shared.Components
{
    public static class SetComponent
    {
        /// <summary>
        /// Rounds to the given places and groups thousands in the app's culture, e.g. 1234.567
        /// gives "1,234.57" and with 0 places "1,235".
        /// </summary>
        public static string GetWeightFormat(this double weight, int decimals = 2)
        {
            return Math.Round(weight, decimals).ToString("#,0.##", Settings.CurrentCultureInfo);
        }

        /// <summary>
        /// The label for a set's amount: 1 counts reps, 2 counts minutes, anything else runs until
        /// failure.
        /// </summary>
        public static string GetSetTypePrefix(int setTypeId)
        {
            switch (setTypeId)
            {
                case 1:
                    return AppRes.Reps;
                case 2:
                    return AppRes.minSignLong;
                default:
                    return AppRes.UntilFailure;
            }
        }
    }
}
