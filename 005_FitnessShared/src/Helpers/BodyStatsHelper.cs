/*
 * Picks the unit suffix shown after a body-stat value. It compares the stat's localized name with
 * resource strings and reads the stored unit system: UnitSystemId 1 selects metric signs, and any
 * other value selects imperial ones.
 */
using Fitness.Shared.Database;
using Fitness.Shared.Resx;

namespace Fitness.Shared.Helpers
{
    public class BodyStatsHelper
    {
        public static string GetSuffix(object name)
        {
            string suffix;
            if ((string)name == AppRes.BodyFat)
            {
                suffix = " %";
            }
            else if ((string)name == AppRes.Weight)
            {
                // Weight falls back to kilograms when no user preferences are loaded yet.
                if (AkavacheDB.UserPreferences == null || AkavacheDB.UserPreferences.UnitSystemId == 1)
                    suffix = AppRes.kgSign;
                else
                    suffix = AppRes.lbsSign;
            }
            else if (AkavacheDB.UserPreferences != null)
            {
                if (AkavacheDB.UserPreferences.UnitSystemId == 1)
                    suffix = AppRes.cmSign;
                else
                    suffix = AppRes.feetSign;

                // Daily calories first pass through the length branch, and then the suffix is
                // cleared, so it ends up empty in either unit system.
                if ((string)name == AppRes.DailyCalories)
                    suffix = "";
            }
            else
            {
                suffix = AppRes.cmSign;
            }
            return suffix;
        }
    }
}
