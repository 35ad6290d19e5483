/*
 * Estimates calories burnt for an exercise from its duration in seconds, body weight and a MET
 * value, optionally personalised by stored body stats. GetBurntCaloriesAsync picks the MET: fixed
 * values for resting or home exercise, otherwise GetMetAsync reads the exercise's stored MET from
 * the Akavache database. It rescales the MET when age and height are known, and reports any
 * failure through ExceptionComponent instead of throwing.
 */
using System;
using System.Threading.Tasks;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;

namespace Fitness.Shared.Components
{
    public static class CaloriesComponent
    {
        public static async Task<double> GetBurntCaloriesAsync(int exerciseId, double weight, int totalTime,
            BodyStats bodyStats = null, bool isSuperSet = false, bool isResting = false
            , bool isHomeExercise = false)
        {
            double burntCalories = 0;
            double age = 0;
            double height = 0;
            bool isMale = true;

            // A zero duration returns 0 at once, without a database lookup.
            if (totalTime == 0)
            {
                return 0;
            }

            if (bodyStats != null)
            {
                age = bodyStats.Age;
                height = bodyStats.height;
                isMale = bodyStats.GenderId == 1;
            }

            try
            {
                // A weight below 1 counts as missing and becomes 70 kg; the flag keeps this
                // default from being treated as pounds and converted below.
                bool isDefaultWeight = weight < 1;
                if (weight < 1)
                {
                    weight = 70;

                }

                // && binds tighter than ||, so the stored preference alone also triggers
                // conversion. A stored weight goes from pounds to kg and height from feet to cm.
                if (bodyStats != null && bodyStats.UnitSystemId == 2 ||
                    AkavacheDB.UserPreferences?.UnitSystemId == 2)
                {
                    if (!isDefaultWeight)
                    {
                        weight /= 2.205;
                    }
                    height *= 30.48;
                }

                double met =
                    isResting ? 1.3 : (isHomeExercise ? 3.8 : await GetMetAsync(exerciseId, isSuperSet));

                // Without body stats, age and height stay 0, so this branch is skipped and the
                // plain MET is used.
                if (age > 0 && height > 0)
                {
                    double bmr = 0;
                    if (isMale)
                    {
                        // Basal metabolic rate from height in cm, weight in kg and age in years,
                        // with separate constants for each gender.
                        bmr = 66.473 + (5.0033 * height) + (13.7516 * weight) - (6.755 * age);
                    }
                    else
                    {
                        bmr = 655.0955 + (1.8496 * height) + (9.5634 * weight) - (4.6756 * age);
                    }

                    // The BMR is rescaled per unit of weight and the MET is divided by it, so the
                    // personalised value replaces met in the formula below.
                    bmr = bmr * 1000 / (7200 * weight);
                    met = (met * 3.5) / bmr;
                }

                // MET times kg times hours; for example 70 kg, MET 6 and 1800 s give
                // 70*6*1800/3600 = 210, and a superset then adds a flat 2.
                burntCalories = weight * met * totalTime / 3600;
                if (isSuperSet)
                {
                    burntCalories += 2;
                }
            }
            catch (Exception e)
            {
                // If anything throws before the calculation completes, burntCalories is still 0,
                // and that is what gets returned after the report.
                string extraInfo =
                    $"totaltime:{totalTime},age:{age},weight:{weight},height:{height},isMale:{isMale},Resting:{isResting},homeexercise:{isHomeExercise},superSet:{isSuperSet}";
                ExceptionComponent.Report<string>(e, "params:", extraInfo);
            }

            return Math.Round(burntCalories, 2);
        }


        static async Task<double> GetMetAsync(int exerciseId, bool isSuperSet)
        {
            // The default of 8 for supersets and 6 otherwise is kept unless the database returns a
            // positive MET; the database is disposed after this single lookup.
            double metValue = isSuperSet ? 8 : 6;
            using (AkavacheDB dB = new AkavacheDB())
            {
                double met = await dB.GetExerciseMetAsync(exerciseId);
                if (met > 0)
                {
                    metValue = met;
                }
            }

            return metValue;
        }

    }
}
