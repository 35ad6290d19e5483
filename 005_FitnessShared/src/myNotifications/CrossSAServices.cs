/*
 * Builds pipe-delimited text messages about workout state and passes them to two device-link
 * services resolved through the Xamarin.Forms DependencyService. Each Send method puts a numeric
 * message code first (1, 2, 7, 11, 12 or 13), joins its fields with "|" and hands the string to
 * SendMessage. SendMessage starts a background send on whichever services are registered. Lists
 * are first serialized to JSON as Exercise or Workout objects and sent as the single field after
 * the code.
 */
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Models.Watch;
using Fitness.Shared.Resx;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace myNotifications
{
    public class CrossSAServices
    {
        public static ISAService SAService { get; set; } = DependencyService.Get<ISAService>();
        public static IWearService WearService { get; set; } = DependencyService.Get<IWearService>();

        public CrossSAServices()
        {

        }

        public static async Task<bool> Connect()
        {
            // Only the wear service takes part in connecting; SAService is not involved.
            return await WearService.Connect();
        }

        public static void SendExerciseInfo(int exerciseId, string exerciseName)
        {
            // Example: id 5 with name Squat gives "1|5|Squat".
            SendMessage($"1|{exerciseId}|{exerciseName}");   
        }

        public static void SendSetInfo(string setInfo, string setType, bool isWeight, int amount, double weight, string unit, int exerciseId)
        {
            // Skips building the string when neither service is registered, since SendMessage
            // would drop it anyway.
            if (SAService != null || WearService != null)
            {
                // Weight follows the current culture, so 2.5 becomes "2,5" under a comma-decimal
                // culture, and the flag becomes "True" or "False".
                var str = new string[] { "2",
                setInfo.ToString(), setType, isWeight.ToString(), amount.ToString(), weight.ToString(CultureInfo.CurrentCulture), unit, exerciseId.ToString() };
                SendMessage(string.Join("|", str));
            }
        }


        public static void SendWorkoutLogInfo(string totalTime, string calsBurnt, int totalRest)
        {
            if (SAService != null || WearService != null)
            {
                var str = new string[] { "7",
                totalTime,
                calsBurnt,totalRest.ToString() };
                
                SendMessage(string.Join("|", str));
            }
        }

        public static void SendWorkoutLogExercises(List<WorkoutLogExerciseMapping> workoutLogExerciseMappings)
        {
            if (SAService != null || WearService != null)
            {
                // The set count is joined to the localized AppRes.Sets text, so three sets give
                // "3" followed by that text.
                var exercise = JsonConvert.SerializeObject(workoutLogExerciseMappings.Select(e => new Exercise() { i = e.Exerciseid, d = e.DisplayOrder, n = e.exercise.name, s = (e.WorkoutLogSetMappings.Count()).ToString() + AppRes.Sets, c = e.IsCompleted}));
                var str = new string[] { "11", exercise };

                SendMessage(string.Join("|", str));
            }
        }

        public static void SendWorkoutLogExerciseUpdate(WorkoutLogExerciseMapping e)
        {
            if (SAService != null || WearService != null)
            {
                var exercise = JsonConvert.SerializeObject(new Exercise() { i = e.Exerciseid, d = e.DisplayOrder, n = e.exercise.name, s = (e.WorkoutLogSetMappings.Count()).ToString() + AppRes.Sets, c = e.IsCompleted});
                var str = new string[] { "12", exercise };

                SendMessage(string.Join("|", str));
            }
        }

        public static void SendWorkoutLogs(List<WorkoutLog> workoutLogs)
        {
            if (SAService != null || WearService != null)
            {
                // Only the DateTime part of DateCreatedLocal is kept, so its UTC offset is not
                // sent.
                var exercises = JsonConvert.SerializeObject(workoutLogs.Select(
                    e => new Workout() { k = e.Key, d = e.DateCreatedLocal.DateTime, n = e.name, c = e.IsCompleted, w = e.WeekNo }));
                var str = new string[] { "13", exercises };

                SendMessage(string.Join("|", str));
            }
        }

        public static void SendMessage(string message) 
        {
            if (SAService != null)
            {
                // The task is not awaited, so callers return at once and never see a failure from
                // Send.
                Task.Run(() => SAService.Send(message)).ConfigureAwait(false);
            }
            if (WearService != null)
            {
                // When both services are registered, each receives the same message, with no
                // ordering between the two sends.
                Task.Run(async () => await WearService.Send(message)).ConfigureAwait(false);
            }
        }

    }


}
