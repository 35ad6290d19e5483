/*
 * Backs chart screens: it holds the chart's points, axis bounds, titles and category list, and
 * rebuilds them when a category is picked. Setting SelectedChartCategory runs GetChartCommand,
 * which calls the overridable GetExerciseChartAsync. Subclasses can call GetWorkoutChart to filter
 * cached workout logs, plot one point per log and size the value axis. WorkoutLogsChart then holds
 * only the logs behind plotted points, so GetSelectedWorkoutLog can open the log for a tapped
 * point by its index. It also shows a rating popup that folds a new rating into stored totals, and
 * an edit/delete action sheet whose delete path calls the overridable DeleteData.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using ixvaTec.Database;
using PopupEssentials;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfChart.XForms;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ixvaTec
{
    public class BaseChartPageModel : FreshMvvm.FreshBasePageModel
    {  
        bool isSegmentedGenderVisible;
        LegendPlacement dockPosition;
        string chartTitle;
        bool isChartLoading;
        string selectedChartCategory;

        public bool IsSegmentedGenderVisible {
            get => isSegmentedGenderVisible;
            // Raising GendersSegment when the control is shown lets a bound segment control pick
            // up the item list; this happens before the stored flag changes.
            set {
                if (value)
                {
                    RaisePropertyChanged(nameof(GendersSegment));
                }
                SetProperty(ref isSegmentedGenderVisible, value);
            }
        }

        public LegendPlacement DockPosition
        {
            get { return dockPosition; }
            // This setter, like those of ChartTitle, IsChartLoading and EnableDataPointSelection,
            // raises a change on every assignment, even when the value is the same.
            set {
                dockPosition = value;
                RaisePropertyChanged(nameof(DockPosition));
            }
        }

        public bool EnableDataPointSelection
        {
            get
            {
                return enableDataPointSelection;
            }
            set
            {
                enableDataPointSelection = value;
                RaisePropertyChanged(nameof(EnableDataPointSelection));
            }
        }


        /// <summary>
        /// These four chart properties are plain auto-properties that raise nothing when set;
        /// GetWorkoutChart raises their changes together once it has finished.
        /// </summary>
        public string NumericalAxisTitle { get; set; }

        public ObservableCollection<ChartDataPoint> NumericMonthStats
        {
            get; set;
        }

        public double? NumericalAxisMax
        {
            get; set;
        }

        public double? NumericalAxisInterval
        {
            get; set;
        }

        public string ChartTitle {
            get => chartTitle;
            set {
                chartTitle = value;
                RaisePropertyChanged(nameof(ChartTitle));
            }
        }

        public bool IsChartLoading
        {
            get { return isChartLoading; }
            set
            {
                isChartLoading = value;
                RaisePropertyChanged(nameof(IsChartLoading));
            }
        }

        public bool IsFavorite {
            get;
            set;
        }

        public virtual string SelectedChartCategory
        {
            get { return selectedChartCategory; }
            set
            {
                // Null and repeated values are ignored, so a category can't be cleared and picking
                // the same one again doesn't reload. The chart load starts before the change
                // notification is raised.
                if (value != null && selectedChartCategory != value)
                {
                    selectedChartCategory = value;

                    // The argument is ignored; the command's action reads SelectedChartCategory,
                    // which was stored just above.
                    GetChartCommand.Execute(selectedChartCategory);

                    RaisePropertyChanged(nameof(SelectedChartCategory));
                }
            }
        }

        public Command GetChartCommand
        {
            get
            {
                // A new Command is built on each read, and Execute doesn't wait for its async
                // action, so the caller carries on before the chart load completes.
                return new Command(async () =>
                {
                    await GetExerciseChartAsync(SelectedChartCategory);
                });
            }
        }

        /// <summary>
        /// Override point for loading a chart by name; the base version completes at once and
        /// changes nothing.
        /// </summary>
        public virtual async Task GetExerciseChartAsync(string chartName)
        {
            await Task.FromResult(true);
        }

        /// <summary>
        /// Runs only when online; otherwise a no-internet toast is shown. Any popups already open
        /// are closed before the rating popup is pushed.
        /// </summary>
        protected async Task AddNewRating(Exercise exercise, bool isRightAligned = false, bool hasBackground = true)
        {
            if (Settings.IsOnline())
            {
                try
                {
                    var page = new RateUsPopupPage(exercise.name, PageType.pagename.ExercisePage, null, exercise.id, null, isRightAligned, hasBackground);
                    if (PopupNavigation.Instance.PopupStack.Any())
                    {
                        await PopupNavigation.Instance.PopAllAsync();
                    }

                    EventHandler<(double rating, string comment)> ratingReceived = async (sender, e) =>
                    {
                        try
                        {
                           await GetRating(exercise, e.rating);
                        }
                        catch (Exception ex)
                        {
                            ExceptionComponent.Report(ex, "ExerciseId:", exercise.id);
                        }
                    };

                    // The rating handler is attached only after the push completes and is removed
                    // when the page disappears, so it doesn't stay subscribed to a closed popup.
                    page.Disappearing += (sender, e) => { page.CallbackEvent -= ratingReceived; };
                    await PromptDialogs.PushNewPopup(page);
                    page.CallbackEvent += ratingReceived;

                }
                catch (Exception ex)
                {
                    ExceptionComponent.Report(ex, "popall failed", exercise?.id);
                }
            }
            else
            {
                NotificationComponent.ShowToast(AppRes.NoInternet, false);
            }
        }

        /// <summary>
        /// Returns the average rating rounded to two decimals, counting userRating as one extra
        /// vote when it is above zero. Rating is divided by TotalUsers, so it is used as a running
        /// sum. For example, Rating 18 from 4 users with userRating 5 gives (18+5)/5 = 4.6, and
        /// with no user rating it gives 18/4 = 4.5. With no stored votes, or when the lookup
        /// throws, userRating itself is returned. A new ixvaTecDB is created when db is null.
        /// </summary>
        protected static async Task<double> GetRating(Exercise exercise, double userRating = 0.0, ixvaTecDB db = null)
        {
            if (db == null)
            {
                db = new ixvaTecDB(true);
            }

            EntityRating entityRating = null;
            double rating = userRating;
            try
            {
                entityRating = await db.GetEntityRatingForExerciseAsync(exercise.id);
                if (entityRating?.TotalUsers > 0)
                {
                    rating = userRating > 0 ? Math.Round((entityRating.Rating + userRating) / (entityRating.TotalUsers + 1), 2) : Math.Round((double)entityRating.Rating / (double)entityRating.TotalUsers, 2);
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, nameof(EntityRating), entityRating);
            }
            return rating;
        }

        /// <summary>
        /// Starts with the weight/reps and one-rep-max labels; subclasses can override or replace
        /// the list.
        /// </summary>
        public virtual ObservableCollection<string> ChartCategories
        {
            get; set;
        } = new ObservableCollection<string> { AppRes.Weight + "/" + AppRes.Reps, AppRes.OneRepMax};

        public List<WorkoutLog> WorkoutLogsChart
        {
            get; set;
        }

        public List<SfSegmentItem> GendersSegment { get; set; }
           = new List<SfSegmentItem>
                {
                    new SfSegmentItem
                    {
                        Text = AppRes.Man,
                        IconFont = "Icon_Man",
                        FontIconFontFamily ="FontIcons"
                    },

                    new SfSegmentItem
                    {
                        Text = AppRes.Woman,
                        IconFont = "Icon_Woman",
                        FontIconFontFamily ="FontIcons"
                    }
                };

        /// <summary>
        /// Opens the workout log behind the point at index when index is below the count. The
        /// current page is captured first. If that page was an ExerciseDetailPage, a modal pop is
        /// requested afterwards, whether or not a log was opened.
        /// </summary>
        public virtual async Task GetSelectedWorkoutLog(int index)
        {
            var prevPage = CurrentPage;
            if (WorkoutLogsChart?.Count > 0 && index < WorkoutLogsChart.Count)
            {
                await CoreMethods.PushPageModel<WorkoutLogPageModel>(WorkoutLogsChart[index]);
            }
            if (prevPage is ExerciseDetailPage)
            {
                await CoreMethods.PopPageModel(true);
            }
        }

        /// <summary>
        /// Rebuilds the chart from cacheWorkoutLogs for SelectedChartCategory. The total-weight and
        /// total-time categories use every log. Otherwise the category is looked up as an exercise
        /// name and only logs containing that exercise are kept. When no exercise has that name,
        /// all logs are kept.
        /// </summary>
        protected async Task GetWorkoutChart(ixvaTecDB db, IEnumerable<WorkoutLog> cacheWorkoutLogs)
        {
            IEnumerable<WorkoutLog> cacheLogs = null;

            NumericMonthStats = new ObservableCollection<ChartDataPoint>();
            // The logs of the plotted points, in the same order, so a tapped index finds its log.
            var chartPointLogs = new List<WorkoutLog>();
            NumericalAxisMax = null;
            if (SelectedChartCategory == AppRes.WeightTotal || SelectedChartCategory == AppRes.WeightTotal + "/" + AppRes.Reps || SelectedChartCategory == AppRes.TotalTime)
            {
                 // Logs are kept newest first; the plotting loop below walks them oldest first.
                 cacheLogs = cacheWorkoutLogs.OrderByDescending(w => w.DateCreatedLocal);
            }
            else
            {
                var exercises = await db.GetExercisesAsync(false);
                var exercise = exercises.FirstOrDefault(e => e.name == SelectedChartCategory);
                if (exercise != null)
                {
                    cacheLogs = cacheWorkoutLogs.Where(w => w.workoutLogExerciseMappings.Any(e => e.Exerciseid == exercise.id)).OrderByDescending(w => w.DateCreatedLocal);
                }
                else
                {
                     cacheLogs = cacheWorkoutLogs.OrderByDescending(w => w.DateCreatedLocal);
                }
            }

            WorkoutLogsChart = cacheLogs.ToList();

            // Each log adds at most one point, placed on the calendar day it was created and only
            // when its value is above zero; logs that add no point are left out of
            // WorkoutLogsChart.
            if (WorkoutLogsChart?.Count > 0)
            {
                foreach (var workoutLog in WorkoutLogsChart.OrderBy(w => w.DateCreatedLocal))
                {
                    // Contains also matches the total weight/reps category, so both total-weight
                    // categories plot the log's total weight lifted.
                    if (SelectedChartCategory.Contains(AppRes.WeightTotal))
                    {
                        ChartTitle = AppRes.DiagramTotalWeight;
                        // The axis is labelled in kilograms only when the saved unit system is kg;
                        // when preferences are missing, the label falls back to pounds.
                        NumericalAxisTitle = AkavacheDB.UserPreferences?.UnitSystemId == (int)Metric.kg ? AppRes.kgSign.ToUpper() : AppRes.lbsSign.ToUpper();

                        double totalWeight = 0.0;

                        if (workoutLog.totalWeightLifted != null)
                        {
                            totalWeight = (double)workoutLog.totalWeightLifted;
                        }

                        if (totalWeight > 0)
                        {
                            NumericMonthStats.Add(new ChartDataPoint(workoutLog.DateCreatedLocal.Date, totalWeight));
                            chartPointLogs.Add(workoutLog);

                            // The axis max is the largest value plus 50 of headroom. For example,
                            // totals of 120 and 180 give 230 and, below, an interval of 46.
                            if (NumericalAxisMax == null || totalWeight + 50 > NumericalAxisMax)
                            {
                                NumericalAxisMax = (totalWeight + 50);
                            }
                        }
                    }
                    else if (SelectedChartCategory == AppRes.TotalTime)
                    {
                        ChartTitle = AppRes.DiagramTotalTime;
                        NumericalAxisTitle = AppRes.minsFullName.ToUpper();

                        double totalTime = 0;
                        // Time is rounded to whole minutes. For example, 47.6 becomes 48; as the
                        // only point, this gives a max of 78 and an interval of 16.
                        totalTime = Math.Round(Convert.ToDouble(workoutLog.totalTime), 0);

                        if (totalTime > 0)
                        {
                            if (NumericalAxisMax == null || totalTime + 30 > NumericalAxisMax)
                            {
                                NumericalAxisMax = (totalTime + 30);
                            }

                            NumericMonthStats.Add(new ChartDataPoint(workoutLog.DateCreatedLocal.Date, totalTime));
                            chartPointLogs.Add(workoutLog);
                        }
                    }
                    else
                    {
                        // For a best set, the heaviest set among this log's entries for the named
                        // exercise is plotted. If no set has a weight, the highest rep count is
                        // plotted instead under a reps axis title. Sets of 60, 80 and 80 give 80,
                        // an axis max of 90 and an interval of 18. A category that matches no
                        // exercise name reaches this branch for every log and plots nothing.
                        ChartTitle = AppRes.BestSet;
                        var exercise = workoutLog.workoutLogExerciseMappings.Where(e => e.exercise.name == SelectedChartCategory).ToList();
                        if (exercise?.Count > 0)
                        {
                            double weight = 0;

                            var sets = exercise.SelectMany(e => e.WorkoutLogSetMappings).ToList();
                            if (sets.Any(s => s.Weight > 0))
                            {
                                weight = sets.OrderByDescending(s => s.Weight).Select(w => w).Take(1).Single().Weight;
                                NumericalAxisTitle = AkavacheDB.UserPreferences.UnitSystemId == (int)Metric.kg ? AppRes.kgSign.ToUpper() : AppRes.lbsSign.ToUpper();
                            }
                            else
                            {
                                weight = sets?.OrderByDescending(s => s.AmountExec).Select(w => w).Take(1).SingleOrDefault()?.AmountExec ?? 0;
                                NumericalAxisTitle = AppRes.Reps.ToUpper();
                            }

                            if (weight > 0)
                            {
                                if (NumericalAxisMax == null || weight + 10 > NumericalAxisMax)
                                {
                                    NumericalAxisMax = (weight + 10);
                                }

                                NumericMonthStats.Add(new ChartDataPoint(workoutLog.DateCreatedLocal.Date, weight));
                                chartPointLogs.Add(workoutLog);
                            }
                        }
                    }

                    // Recomputed after every log, so it ends as a fifth of the final max, rounded;
                    // it is 0 while no point has set a max.
                    NumericalAxisInterval = NumericalAxisMax == null ? 0 : Math.Round((double)NumericalAxisMax / 5, 0);
                }
            }

            WorkoutLogsChart = chartPointLogs;

            // These four properties have no notifying setters, so their changes are raised here,
            // after all of them have their final values.
            RaisePropertyChanged(nameof(NumericalAxisTitle));
            RaisePropertyChanged(nameof(NumericalAxisMax));
            RaisePropertyChanged(nameof(NumericalAxisInterval));
            RaisePropertyChanged(nameof(NumericMonthStats));
        }

        /// <summary>
        /// Offers Edit and Delete for an exercise. The sheet's buttons and the comparisons both use
        /// upper-cased labels, so the two must keep matching; Cancel or an empty result does
        /// nothing. Edit opens CreateExercisePageModel modally with the exercise. Errors are
        /// reported together with the choice and the item.
        /// </summary>
        public async Task LongTapActions(Exercise selectedItem)
        {
            string result = null;
            try
            {
                var buttons = new List<string> { AppRes.Edit.ToUpper(), AppRes.Delete.ToUpper() };
                result = await CoreMethods.DisplayActionSheet(AppRes.SelectAction + ":", AppRes.Cancel, null, buttons.ToArray());

                if (!string.IsNullOrWhiteSpace(result))
                {
                    if (result == AppRes.Delete.ToUpper())
                    {
                        await DeleteClick(selectedItem);
                    }
                    else if (result == AppRes.Edit.ToUpper())
                    {
                        await CoreMethods.PushPageModel<CreateExercisePageModel>(selectedItem, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, new Dictionary<string, object>
                {
                    { "result", result },
                    { "selectedItem", selectedItem }
                });
            }
        }

        /// <summary>
        /// Asks for confirmation, then shows Deleted or DeleteFailed according to DeleteData's
        /// result; declining skips DeleteData.
        /// </summary>
        public async Task DeleteClick<T>(T obj)
        {
            if (await CoreMethods.DisplayAlert("", AppRes.DeleteMessage, AppRes.Delete, AppRes.Cancel))
            {
                NotificationComponent.ShowToast(await DeleteData(obj) ? AppRes.Deleted : AppRes.DeleteFailed, false);
            }
        }

        /// <summary>
        /// Override point that performs the deletion; the base version deletes nothing and reports
        /// success.
        /// </summary>
        public virtual async Task<bool> DeleteData<T>(T deletedItem)
        {
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Data-point selection starts enabled.
        /// </summary>
        bool enableDataPointSelection = true;
    }
}
