/*
 * Page model for the user profile screen, extending the settings model. Init shows a loading
 * dialog while it refreshes the profile and then computes statistics from the stored workout logs.
 * GetStats counts all logs and this month's logs, sums score, weight, cardio amount and total
 * time, and fills localized texts by replacing the #logcount placeholder.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.Generic;
using Xamarin.Essentials;
using Fitness.Shared.Components;
using PopupEssentials;
using Fitness.Shared.Database;
using System.Linq;
using Fitness.Shared.Database.Akavache;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Fitness.Shared.Resx;
using Fitness.Shared.Database.Model.Shared;

namespace ixvaTec
{
    public class UserPageModel : BaseSettingsModel
    {
        public List<WorkoutLogExerciseMapping> WorkoutExercises { get; set; }
        public int TotalCardioTime { get; set; }

        public Command ShowWorkoutLogs
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PushPageModel<WorkoutLogsPageModel>(true);
                });
            }
        }

        public Command ShowSchedules
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PushPageModel<SchedulePageModel>(true);
                });
            }
        }


        /// <summary>
        /// This is an async void override. Exceptions from the profile refresh or the stats are
        /// caught here and reported with initData, since no caller awaits it.
        /// </summary>
        public override async void Init(object initData)
        {
            try
            {
                base.Init(initData);
                EventComponent.TrackEvent("UserPageModel");
                // The dialog object is disposed when the using block ends, either after both
                // awaits finish or when one of them throws.
                using (await Dialogs.Create(Fitness.Shared.Resx.AppRes.Loading, _navigation)) {

                    await GetUserUpdateProfile(false);

                    await GetStats();
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "InitData", initData);
             
            }
        }

        List<WorkoutLog> cacheWorkoutLogs { get; set; }
        public string WorkoutLogsThisWeek { get; set; }
        /// <summary>
        /// The logs are read outside the try block, so a failing read escapes to Init. Later
        /// failures are reported, and the weight formatting and final notifications still run.
        /// </summary>
        async Task GetStats()
        {
            var db = new Database.ixvaTecDB(false);
            cacheWorkoutLogs = await db.GetAllWorkoutLogs();
            double totalweight = 0;


            try
            {
                if (cacheWorkoutLogs?.Count > 0)
                {
                    TotalWorkouts = cacheWorkoutLogs?.Count() ?? 0;
                    TotalWorkoutLogsText = AppRes.AnalyzeWorkoutlogs.Replace("#logcount", TotalWorkouts.ToString());
                    RaisePropertyChanged("TotalWorkoutLogsText");
                    // This counts logs whose local creation date is in the current month of the
                    // current year, and that monthly count is what WorkoutLogsThisWeek shows.
                    var thismonth = cacheWorkoutLogs?.Where(w => w.DateCreatedLocal.Month == DateTime.Now.Month && w.DateCreatedLocal.Year == DateTime.Now.Year)?.Count() ?? 0;
                    WorkoutLogsThisWeek = AppRes.ThisMonth.Replace("#logcount", thismonth.ToString());
                    RaisePropertyChanged("TotalWorkouts");
                    RaisePropertyChanged("WorkoutLogsThisWeek");
                    if (cacheWorkoutLogs?.Count() > 0)
                    {
                        this.TotalScore = cacheWorkoutLogs.Sum(c => c.Score);
                        await GetAndSaveUserScore(db);

                        totalweight = GetTotalWeightAllTimes(cacheWorkoutLogs, totalweight);

                        var ex = cacheWorkoutLogs.SelectMany(c => c.workoutLogExerciseMappings).ToList();
                        if (ex?.Count > 0)
                        {

                            WorkoutExercises = ex;
                            // Exercises whose category id is 70 are collected here, and the
                            // AmountExec values of their sets are summed. For example, two sets of
                            // 15 and 20 give TotalCardioTime 35.
                            var cardio = from w in WorkoutExercises where w.exercise != null && w.exercise.ExerciseCategoryid == 70 select w;
                            TotalCardioTime = cardio.SelectMany(s => s.WorkoutLogSetMappings).Sum(s => s.AmountExec);
                            // TotalTime is set only when at least one exercise mapping exists;
                            // otherwise it keeps its previous value.
                            TotalTime = cacheWorkoutLogs.Sum(s => s.totalTime);
                        }
                        else
                        {
                            WorkoutExercises = new List<WorkoutLogExerciseMapping>();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }
            // The total is rounded to two decimals before formatting, so 1234.567 becomes 1234.57.
            // With no logs it stays 0.
            totalweight = Math.Round(totalweight, 2);
            TotalWeight = SetComponent.GetWeightFormat((totalweight), 0); 

            IsCoinsVisible = false;

            RaisePropertyChanged("TotalCardioTime");
            RaisePropertyChanged("TotalWeight");
            RaisePropertyChanged("TotalTime");
        }
        public int TotalWorkouts { get; set; }
        public string TotalWorkoutLogsText { get; set; }

        public int TotalTime { get; set; }
        public string TotalWeight { get; set; } = "0";

    }
}
