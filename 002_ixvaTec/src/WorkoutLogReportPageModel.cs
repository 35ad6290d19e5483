/*
 * Builds the summary report for one finished workout log, lets the user rate it and mirrors both
 * to a connected watch. Init takes the WorkoutLog from the navigation data and sets
 * IsJustCompleted from the previous page model. ViewIsAppearing then removes the exercise pages
 * from the stack, computes totals and per-exercise best sets in GetReportDetails, and either opens
 * the rating popup or shows the stored rating. Ratings come from the popup callback or from an
 * "UpdateLog" message, and both paths go through SetRating. Chart requests share one cached list
 * of all workout logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using ixvaTec.Database;
using Fitness.Shared.Database.Model.Shared;
using Xamarin.Forms;
using Fitness.Shared.Resx;
using Fitness.Shared.Components;
using System.Windows.Input;
using Fitness.Shared.Helpers;
using myNotifications;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using ixvaTec.Helpers.Models;
using Syncfusion.SfChart.XForms;
using System.ComponentModel;
using Newtonsoft.Json;

namespace ixvaTec
{
    public class WorkoutLogReportPageModel : BaseWorkoutPageModel
    {

        #region Properties

        public WorkoutLog WorkoutLog { get; set; }
        public List<WorkoutLogExerciseMapping> WorkoutExercises { get; set; }
        public List<WorkoutLogReportModel> WorkoutLogReportModels { get; set; }

        /// <summary>
        /// Sum of AmountExec over the sets of cardio exercises, filled in by GetReportDetails.
        /// </summary>
        public int TotalCardioTime { get; set; }
       
        private double rating;
        public double Rating
        {
            get
            {
                return rating;
            }
            set
            {
                rating = value;
                RaisePropertyChanged();
            }
        }

        private string description;
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// False only when the previous page model is a WorkoutLogPageModel; true otherwise,
        /// including when there is no previous page.
        /// </summary>
        public bool IsJustCompleted { get; set; }
        private bool IsAlreadySubscribed;

        /// <summary>
        /// Filled on the first chart request and reused afterwards; it is fetched again while it is
        /// null or empty.
        /// </summary>
        private List<WorkoutLog> CacheWorkoutLogs;

        /// <summary>
        /// Each get returns a new Command instance.
        /// </summary>
        public Command AddBodyStatClick
        {
            get
            {
                return new Command(async () => await CoreMethods.PushPageModel<BodyStatsMainPageModel>());
            }
        }

        public Command UpdateRating
        {
            get
            {
                return new Command(async () => await ShowRatingAsync());
            }
        }

        public int Height { get; set; }
        public string MainMusclesBackPath { get; set; }
        public string MainMusclesFrontPath { get; set; }
        public string SecMusclesFrontPath { get; set; }
        public string SecMusclesBackPath { get; set; }
        public DataTemplate ImagesTemplate { get; set; }
        public ObservableCollection<ExerciseDetailModel> ExerciseDetailModels { get; set; }
        public Fitness.Shared.Database.Model.Exercise Exercise { get; set; }
        public int Exerciseid { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// The watch subscription is set up only if a watch is connected when the page model is
        /// constructed.
        /// </summary>
        public WorkoutLogReportPageModel(INavigation navigation)
        {
            _navigation = navigation;
            if (App.IsSaWatchConnected && !IsAlreadySubscribed)
            {
                SubscribeWatchActions();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// A failed cast or other exception is reported and swallowed here, so the page can still
        /// appear with WorkoutLog unset.
        /// </summary>
        public override void Init(object initData)
        {
            try
            {
                base.Init(initData);
                WorkoutLog = (WorkoutLog)initData;

                ChartTitle = "";

                EventComponent.TrackEvent("WorkoutLogReportPageModel");
                if (PreviousPageModel != null && PreviousPageModel is WorkoutLogPageModel)
                {
                    IsJustCompleted = false;
                }
                else
                {
                    IsJustCompleted = true;
                }

                // Starts with the two fixed categories; GetReportDetails appends one entry per
                // exercise name.
                ChartCategories = new ObservableCollection<string> { AppRes.WeightTotal, AppRes.TotalTime };
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "WorkoutLogReportPageModel Init Crashed", initData);
            }
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            try
            {
                // remove unecessary pagemodels from navigation
                CoreMethods.RemoveFromNavigation<WorkoutExercisePageModel>(true);
                CoreMethods.RemoveFromNavigation<SetsPlayPageModel>(true);
                CoreMethods.RemoveFromNavigation<SetsManualTrackingPageModel>(true);

                // Runs before the category is selected, so ChartCategories already holds the
                // exercise names when the picker binds.
                await GetReportDetails();
                SelectedChartCategory = AppRes.WeightTotal;
                RaisePropertyChanged(nameof(SelectedChartCategory));
                // Hides the loading dialog only after the report is built.
                await PopupEssentials.Dialogs.HideLoading(_navigation);
                // A null Rating means the log was never rated, so the popup opens automatically
                // each time the page appears until a rating is saved.
                if (WorkoutLog.Rating == null)
                {
                    await ShowRatingAsync();
                }
                else
                {
                    Rating = WorkoutLog.Rating.Value;
                    Description = WorkoutLog.description;
                }

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "WorkoutLog", WorkoutLog);
            }
        }
        /// <summary>
        /// Unsubscribes first so that repeated calls leave only one "UpdateLog" handler registered
        /// for this instance.
        /// </summary>
        private void SubscribeWatchActions()
        {
            try
            {
                MessagingCenter.Unsubscribe<object, string>(this, "UpdateLog");
            }
            catch (Exception)
            {
                // Probably was not subscribed
            }
            MessagingCenter.Subscribe<object, string>(this, "UpdateLog", (sender, data) =>
            {
                // Marshalled to the main thread because the handler closes popups and sets bound
                // properties.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // Expected format is "rate|<number>". For example, "rate|4.5" closes any
                        // open RateUsPopupPage and saves a rating of 4.5 with an empty
                        // description. Other prefixes and unparsable numbers are ignored, and a
                        // message with no "|" throws on result[1], which is caught and reported.
                        var result = data.Split('|');
                        double rating;

                        if (result[0] == "rate")
                        {
                            if (double.TryParse(result[1], out rating))
                            {
                                await PopupNavigation.Instance.PopAllAsync<RateUsPopupPage>();
                                await SetRating((rating, "")).ConfigureAwait(false);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        ExceptionComponent.Report(ex, $"data:", data);
                    }
                });
            });
            IsAlreadySubscribed = true;

        }
        /// <summary>
        /// Opens the rating popup and routes its result into SetRating through OnCallback.
        /// </summary>
        async Task ShowRatingAsync()
        {
            try
            {
                // open Popup
                var popupPage = new RateUsPopupPage(AppRes.CompletedWorkoutMsg, PageType.pagename.rating, AppRes.RateWorkoutLog, 0, WorkoutLog);
                // Detaches the handler when the popup closes, so a later popup does not deliver
                // its result twice to this model.
                popupPage.Disappearing += (sender, e) =>
                {
                    popupPage.CallbackEvent -= OnCallback;
                };
                await PopupEssentials.PromptDialogs.PushNewPopup(popupPage);
                // Attached only after the push has completed.
                popupPage.CallbackEvent += OnCallback;
                return;
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }
        }

        /// <summary>
        /// async void because it is an event handler; SetRating catches and reports its own
        /// exceptions.
        /// </summary>
        async void OnCallback(object sender, (double rating, string description) e)
        {
            await SetRating(e).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes the rating to both the log and the bound properties before saving, so the page
        /// shows the new value even if the save fails.
        /// </summary>
        private async Task SetRating((double rating, string description) e) 
        {
            try
            {
                ixvaTecDB db = new ixvaTecDB(false);
                WorkoutLog.Rating = e.rating;
                WorkoutLog.description = e.description;
                Rating = e.rating;
                Description = e.description;
                // Saved under the log's existing Key, so the stored log is replaced rather than
                // duplicated.
                bool isSaved = await db.SaveAsync<WorkoutLog>(WorkoutLog, WorkoutLog.Key);
                NotificationComponent.ShowToast(isSaved ? AppRes.Saved : AppRes.SaveFailed, false);

                // The watch receives "15|<rating>" only after a successful local save, but the
                // Azure push below runs whatever the save result.
                if (isSaved)
                {
                    // Push ratings to apple watch
                    if (App.IsSaWatchConnected)
                    {
                        CrossSAServices.SendMessage($"15|{Rating}");
                    }
                }

                // Push workoutlog to azure
                await PushToAzure(WorkoutLog).ConfigureAwait(false);

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "WorkoutLog", WorkoutLog);
            }
        }

        /// <summary>
        /// Computes the report totals from the log's exercise mappings. With null or empty
        /// mappings, only exercises, sets and reps are reset to zero, and no report models are
        /// built.
        /// </summary>
        public async Task GetReportDetails()
        {
            double totalCalories = 0;
            ixvaTecDB db = new ixvaTecDB(true);
            double totalWeightLifted = 0;
            if (WorkoutLog.workoutLogExerciseMappings != null && WorkoutLog.workoutLogExerciseMappings.Count > 0)
            {

                WorkoutLogReportModels = new List<WorkoutLogReportModel>();

                TotalExercises = WorkoutLog.workoutLogExerciseMappings.Count();
                TotalSets = 0;
                TotalReps = 0;
                TotalTime = WorkoutLog.totalTime;
                // Counts only mappings that have an exercise in the cardio category and at least
                // one set. For example, cardio sets of 300, 120 and 180 give 600.
                TotalCardioTime = WorkoutLog.workoutLogExerciseMappings
                    .Where(e => e.exercise != null && e.exercise.ExerciseCategoryid == (int)AppConstantEnums.ExerciseCategory.cardio && e.WorkoutLogSetMappings?.Count > 0)
                    .Sum(s => s.WorkoutLogSetMappings.Sum(st => st.AmountExec));
                TotalLiftTime = WorkoutLog.TotalLiftTime;
                TotalScore = WorkoutLog.Score;
                // Skips mappings without sets, so the counts and chart categories cover only
                // exercises that were actually performed.
                foreach (var exerciseMapping in WorkoutLog.workoutLogExerciseMappings.Where(e => e.WorkoutLogSetMappings?.Count > 0))
                {
                    // Deduplicated by name, so two mappings for the same exercise add one
                    // category.
                    if (!ChartCategories.Contains(exerciseMapping.exercise.name))
                    {
                        ChartCategories.Add(exerciseMapping.exercise.name);
                    }
                    totalCalories += exerciseMapping.WorkoutLogSetMappings.Sum(s => s.Calories);
                    TotalSets = TotalSets + exerciseMapping.WorkoutLogSetMappings.Count();

                    if (exerciseMapping.WorkoutLogSetMappings != null && exerciseMapping.WorkoutLogSetMappings.Count > 0)
                    {
                        // Only Normal sets add to reps, while every set adds to TotalSets. Three
                        // normal sets of 10 plus one other set of 5 give 4 sets and 30 reps.
                        TotalReps = TotalReps + exerciseMapping.WorkoutLogSetMappings.Where(s => s.SetTypeId == (int)SetTypes.Normal).Sum(s => s.AmountExec);
                    }
                    exerciseMapping.SetCount = exerciseMapping.WorkoutLogSetMappings.Count();
                    // Takes the running total and returns it with this exercise's weight added in
                    // the user's unit system.
                    totalWeightLifted = GetTotalWeightInUnitSystem(totalWeightLifted, exerciseMapping);
                    // Among sets flagged IsBestSet, the heaviest wins and ties go to the higher
                    // RepCount. Flagged sets of 60x8 and 60x10 pick 60x10.
                    var bestset = exerciseMapping.WorkoutLogSetMappings.Where(s => s.IsBestSet).OrderByDescending(s => s.Weight).ThenByDescending(s => s.RepCount).FirstOrDefault();
                    // Exercises with no flagged best set get no row in the report list.
                    if (bestset != null)
                    {
                        var bestsetText = bestset.AmountExec + " " + bestset.SetTypeExec.name;
                        var bestsetweight = bestset.Weight + " " + bestset.WeightUnitExec.name;
                        // TotalTime here is the whole workout's time, so every row shows the same
                        // value.
                        WorkoutLogReportModels.Add(new WorkoutLogReportModel()
                        {
                            ExerciseName = exerciseMapping.exercise.name,
                            TotalTime = CultureComponent.GetTimeStringFromSec(WorkoutLog.totalTime),
                            BestSetText = AppRes.BestSetNew + ": " + bestsetText + " X " + bestsetweight
                        });
                    }
                    
                }
            }
            else
            {
                TotalExercises = 0;
                TotalSets = 0;
                TotalReps = 0;

            }
            WorkoutName = WorkoutLog.name;
            WorkoutExercises = WorkoutLog.workoutLogExerciseMappings;
            DrawerTitle = AppRes.Rating;

            // Rounded to two decimals before formatting, so 1234.567 becomes 1234.57.
            totalWeightLifted = Math.Round(totalWeightLifted, 2);
            TotalWeightLifted = SetComponent.GetWeightFormat(totalWeightLifted);
            // Passes the summed set calories together with total time, lift time and user weight
            // to the shared calorie calculation.
            await GetTotalCalories(totalCalories, WorkoutLog.totalTime, WorkoutLog.TotalLiftTime, WorkoutLog.UserWeight);
            // Change notifications are raised together after every total is set, so bindings
            // refresh from a complete report.
            RaisePropertyChanged(nameof(TotalWeightLifted));
            RaisePropertyChanged(nameof(TotalCardioTime));
            RaisePropertyChanged(nameof(TotalLiftTime));
            RaisePropertyChanged(nameof(ChartCategories));
            RaisePropertyChanged(nameof(DrawerTitle));
            RaisePropertyChanged(nameof(TotalExercises));
            RaisePropertyChanged(nameof(WorkoutExercises));
            RaisePropertyChanged(nameof(TotalSets));
            RaisePropertyChanged(nameof(TotalReps));
            RaisePropertyChanged(nameof(TotalTime));
            RaisePropertyChanged(nameof(WorkoutName));
            RaisePropertyChanged(nameof(WorkoutLogReportModels));

            // Push values to apple watch
            await Task.Run(() => SendToWatch()).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs on a thread pool thread through Task.Run. It sends
        /// "6|time|exercises|weight|calories", using the values that GetReportDetails just
        /// computed.
        /// </summary>
        void SendToWatch()
        {
            try
            {
                if (App.IsSaWatchConnected)
                {
                    // 6|2:21 min|6 Exercises|30 kg|186 Cal
                    var time = CultureComponent.GetTimeString(TotalTime);
                    var message = $"{time}|{TotalExercises.ToString()}|{TotalWeightLifted}|{TotalCaloriesBurnt}";
                    CrossSAServices.SendMessage($"6|{message}");
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, $"SendMessage:", WorkoutLog);
            }
        }
        /// <summary>
        /// Replaces NumericMonthStats with a fresh collection before rebuilding it from the cached
        /// workout logs.
        /// </summary>
        public override async Task GetExerciseChartAsync(string chartName)
        {
            ixvaTecDB db = new ixvaTecDB(false);

            NumericMonthStats = new ObservableCollection<ChartDataPoint>();
            await GetListStats(db);
        }

        /// <summary>
        /// Sets IsChartLoading around the load. Because the cache is fetched again whenever it is
        /// empty, a user with no logs hits the database on every chart request.
        /// </summary>
        private async Task GetListStats(ixvaTecDB db)
        {
            IsChartLoading = true;

            if (CacheWorkoutLogs == null || CacheWorkoutLogs.Count == 0)
            {
                CacheWorkoutLogs = await db.GetAllWorkoutLogs();
            }

            await GetWorkoutChart(db, CacheWorkoutLogs);

            IsChartLoading = false;
        }
        #endregion
    }
}
