/*
 * Builds the statistics of a progress screen from stored workout logs within the StartDate to
 * EndDate range. Init sets that range to the current calendar month and calls
 * GetExerciseChartAsync, which shows a loading dialog while GetListStats filters the logs.
 * GetListStats then fills ReportModels and ChartItems per exercise, per exercise category or per
 * workout, as ReportBy selects. GetReportModel and GetTotalLift share the totallift field and the
 * ChartBy setting, and GetTotalLift also writes ChartTitle and LiftHeaderText on every call. In
 * the exercise report, assigning SelectedReportModel calls GetExerciseChart, which plots one value
 * per log for that exercise into NumericMonthStats.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using ixvaTec.Database;
using ixvaTec.Helpers.Models;
using Syncfusion.SfChart.XForms;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ixvaTec
{
    public class UserProgressPageModel : BaseSettingsModel
    {
        public ObservableCollection<ReportModel> ReportModels { get; set; }

        public List<WorkoutLogExerciseMapping> WorkoutExercises { get; set; }
        public List<SfSegmentItem> Datetypes { get; set; }

        public int TotalCardioTime { get; set; }

        /// <summary>
        /// These defaults cover the last seven days up to now, but Init replaces both with the
        /// current month before any stats are loaded.
        /// </summary>
        public DateTimeOffset EndDate { get; set; } = DateTimeOffset.Now;
        public DateTimeOffset StartDate { get; set; } = DateTimeOffset.Now.AddDays(-7);

        public string DrawerTitle { get; set; } = AppRes.Exercises;
        /// <summary>
        /// Starts at 2, the position of Month in Datetypes. When reporting by exercise,
        /// GetListStats treats 0 differently from every other value.
        /// </summary>
        public int DateFilterIndex { get; internal set; } = 2;
        /// <summary>
        /// Text shown before any stats load: zero with the kg sign when UnitSystemId is 1,
        /// otherwise the lbs sign, which also covers missing preferences.
        /// </summary>
        public string TotalWeight { get; set; } = "0" + (AkavacheDB.UserPreferences?.UnitSystemId == 1 ? AppRes.kgSign : AppRes.lbsSign);
        public int Height { get; set; }

        public string MainMusclesBackPath { get; set; }
        public string MainMusclesFrontPath { get; set; }
        public string SecMusclesFrontPath { get; set; }
        public string SecMusclesBackPath { get; set; }
        public DataTemplate ImagesTemplate { get; set; }

        private bool isHorizontalListVisible;
        public bool IsHorizontalListVisible
        {
            get => isHorizontalListVisible; set
            {
                isHorizontalListVisible = value;
                RaisePropertyChanged(nameof(IsHorizontalListVisible));
            }
        }

        public UserProgressPageModel()
        {
            // The order of these four segments fixes their indexes, from 0 for Day to 3 for Year.
            Datetypes = new List<SfSegmentItem>
            {
                new SfSegmentItem { Text = AppRes.Day, FontColor = Color.Black, BackgroundColor = Color.White },
                new SfSegmentItem { Text = AppRes.Week, FontColor = Color.Black, BackgroundColor = Color.White },
                new SfSegmentItem { Text = AppRes.Month, FontColor = Color.Black, BackgroundColor = Color.White },
                new SfSegmentItem { Text = AppRes.Year, FontColor = Color.Black, BackgroundColor = Color.White },
            };
            RaisePropertyChanged(nameof(Datetypes));
        }

        /// <summary>
        /// Declared async void, so callers can't await the load. Exceptions from the base call or
        /// from loading are caught here and reported with initData.
        /// </summary>
        public override async void Init(object initData)
        {
            try
            {
                base.Init(initData);
                EventComponent.TrackEvent("UserProgressPageModel");
                ChartTitle = "";
                // The time part is midnight, but GetListStats compares only dates, so the last day
                // counts in full.
                StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                // One month after the 1st, minus one day, gives the month's last day, for example
                // the 30th in a 30-day month.
                EndDate = StartDate.AddMonths(1).AddDays(-1);
                await GetExerciseChartAsync(null);
            }
            catch (Exception e)
            {
                e.Report("InitData", initData);
            }
        }

        private bool isChartVisible;
        public bool IsChartVisible
        {
            get => isChartVisible; set
            {
                isChartVisible = value;
                RaisePropertyChanged(nameof(IsChartVisible));
            }
        }

        public ObservableCollection<ChartItem> ChartItems { get; set; }

        private ReportModel selectedReportModel;
        public ReportModel SelectedReportModel
        {
            get => selectedReportModel;
            // Null and the already selected model are ignored; any other value is stored and
            // rebuilds the exercise chart at once. The setter raises no change notification, so
            // GetListStats raises one itself after assigning.
            set
            {
                if (value != null && (selectedReportModel == null || selectedReportModel != value))
                {
                    selectedReportModel = value;
                    GetExerciseChart();
                }
            }
        }

        private string liftHeaderText;

        public int ReportBy { get; set; }
        public int ChartBy { get; set; }
        public string LiftHeaderText
        {
            get => liftHeaderText; set
            {
                liftHeaderText = value;
                RaisePropertyChanged(nameof(LiftHeaderText));
            }
        }


        /// <summary>
        /// Holds every log read from the database and is reused by later calls. FilteredWorkoutLogs
        /// holds the date-range subset that GetExerciseChart draws from.
        /// </summary>
        List<WorkoutLog> AllWorkoutLogs { get; set; }
        List<WorkoutLog> FilteredWorkoutLogs { get; set; }
        /// <summary>
        /// Lift total that GetReportModel builds per exercise or category, and that GetListStats
        /// overwrites for workout reports. It becomes TotalWeight at the end of GetListStats.
        /// </summary>
        double totallift;

        /// <summary>
        /// Recomputes every figure for the current date range and ReportBy mode. Exercise mode also
        /// selects the first exercise, which triggers GetExerciseChart.
        /// </summary>
        private async Task GetListStats(ixvaTecDB db)
        {
            IsChartVisible = IsChartLoading = true;
            // The database is read only when the cache is null or empty, so logs saved after the
            // first non-empty load don't appear in later calls.
            if (AllWorkoutLogs == null || AllWorkoutLogs.Count == 0)
            {
                AllWorkoutLogs = await db.GetAllWorkoutLogs();
            }
            // Starts as the cached list itself and is then replaced by a new filtered list, so
            // AllWorkoutLogs is never narrowed.
            FilteredWorkoutLogs = AllWorkoutLogs;
            // Reset on every call so that repeated loads don't stack report rows or lift totals.
            ReportModels = new ObservableCollection<ReportModel>();
            totallift = 0;

            try
            {
                if (FilteredWorkoutLogs?.Count > 0)
                {
                    // Only logs from StartDate through EndDate, both inclusive, are counted.
                    FilteredWorkoutLogs = FilteredWorkoutLogs.Where(w => StartDate.Date <= w.DateCreatedLocal.Date && EndDate.Date >= w.DateCreatedLocal.Date).OrderByDescending(w => w.DateCreatedLocal).ToList();
                    // Counts the logs in range after filtering, not the whole cache.
                    TotalWorkouts = FilteredWorkoutLogs?.Count() ?? 0;
                    RaisePropertyChanged(nameof(TotalWorkouts));
                    if (FilteredWorkoutLogs?.Count > 0)
                    {
                        // Merges the exercise entries of every log in range. An exercise appears
                        // once for each log that contains it.
                        List<WorkoutLogExerciseMapping> exercises = FilteredWorkoutLogs.SelectMany(c => c.workoutLogExerciseMappings)?.ToList();
                        if (exercises?.Count > 0)
                        {
                            WorkoutExercises = exercises;
                            #region Cardio
                            // Adds up AmountExec over all sets of exercises whose category id is
                            // 70, whatever the ReportBy mode.
                            TotalCardioTime = WorkoutExercises.Where(e => e?.exercise != null && e.exercise.ExerciseCategoryid == 70).SelectMany(s => s.WorkoutLogSetMappings).Sum(s => s.AmountExec);
                            TotalTime = FilteredWorkoutLogs.Sum(s => s.totalTime);
                            ChartItems = new ObservableCollection<ChartItem>();
                            #endregion
                            if (ReportBy == (int)ReportFilter.Exercise)
                            {
                                // Merges each exercise's sets across logs. For example, an
                                // exercise logged twice with 3 and 4 sets becomes one group of 7
                                // sets.
                                var results = exercises.GroupBy(p => p.Exerciseid, p => p.WorkoutLogSetMappings,
                                                        (key, g) => new GrouppedWorkoutLogSet { id = key, WorkoutLogSetMappings = g.SelectMany(s => s).ToList() }).ToList();
                                foreach (var result in results)
                                {
                                    // The exercise list is fetched again for every group.
                                    // SingleOrDefault throws if two exercises share the id, and
                                    // the outer catch reports that.
                                    var exerciseDb = (await db.GetExercisesAsync())?.SingleOrDefault(e => e.id == result.id);
                                    if (exerciseDb != null)
                                    {
                                        string exerciseName = exerciseDb.nameEN ?? exerciseDb.name;
                                        GetReportModel(exerciseName, exerciseDb.id, result);
                                    }
                                }
                                RaisePropertyChanged(nameof(ReportModels));
                                if (results?.Count() > 0)
                                {
                                    // Report rows are new instances on every call, so this
                                    // assignment passes the setter's duplicate check and always
                                    // rebuilds the chart for the first group.
                                    SelectedReportModel = ReportModels?.SingleOrDefault(r => int.Parse(r.Id) == results.First().id);
                                    RaisePropertyChanged(nameof(SelectedReportModel));
                                }
                                // Any filter index other than 0 shows the line chart. Index 0
                                // hides it and shows the category title with the legend on the
                                // left.
                                if (DateFilterIndex > 0)
                                    IsChartVisible = true;
                                else
                                {
                                    ChartTitle = AppRes.ExerciseCategories;
                                    DockPosition = LegendPlacement.Left;
                                    IsChartVisible = false;
                                    RaisePropertyChanged(nameof(ChartItems));
                                }
                            }
                            else if (ReportBy == (int)ReportFilter.ExerciseCategory)
                            {
                                IsChartVisible = false;
                                ChartTitle = AppRes.DiagramPieInfo;

                                // Groups by category instead, so sets from different exercises of
                                // one category add into a single report row and slice.
                                var results = exercises.GroupBy(p => p.exercise.ExerciseCategoryid, p => p.WorkoutLogSetMappings,
                                                        (key, g) => new GrouppedWorkoutLogSet { id = key, WorkoutLogSetMappings = g.SelectMany(s => s).ToList() }).ToList();
                                foreach (var result in results)
                                {
                                    var exerciseDb = (await db.GetAllExerciseCategoriesAsync()).SingleOrDefault(e => e.id == result.id);
                                    if (exerciseDb != null)
                                    {
                                        string exerciseName = exerciseDb.name;
                                        GetReportModel(exerciseName, exerciseDb.id, result);
                                    }
                                }
                                DockPosition = LegendPlacement.Right;
                                RaisePropertyChanged(nameof(ReportModels));
                                RaisePropertyChanged(nameof(ChartItems));
                            }
                            else if (ReportBy == (int)ReportFilter.Workout)
                            {
                                IsChartVisible = true;
                                foreach (var workout in FilteredWorkoutLogs)
                                {
                                    // One row per log, keyed by the log's Key. Reps count only
                                    // sets of the Normal type, completed or not, unlike
                                    // GetReportModel, which counts completed sets of any type.
                                    var reportModel = new ReportModel
                                    {
                                        Id = workout.Key,
                                        Category = workout.name,
                                        Name = workout.name,
                                        TotalTime = workout.totalTime,
                                        TotalSets = workout.totalSets ?? 0,
                                        TotalLiftText = workout.totalWeightLifted.HasValue ? workout.totalWeightLifted.ToString() : null,
                                        TotalReps = workout.workoutLogExerciseMappings
                                        .SelectMany(s => s.WorkoutLogSetMappings).Where(s => s.SetTypeId == (int)SetTypes.Normal).Sum(s => s.AmountExec),
                                    };
                                    ReportModels.Add(reportModel);
                                }

                                // Only Weight and TotalTime change the category label; any other
                                // ChartBy value keeps the previous one.
                                switch (ChartBy)
                                {
                                    case (int)ChartFilter.Weight:
                                        SelectedChartCategory = AppRes.WeightTotal + "/" + AppRes.Reps;
                                        break;
                                    case (int)ChartFilter.TotalTime:
                                        SelectedChartCategory = AppRes.TotalTime;
                                        break;
                                    default:
                                        break;
                                }

                                await GetWorkoutChart(db, FilteredWorkoutLogs);
                                DockPosition = LegendPlacement.Left;
                                RaisePropertyChanged(nameof(ReportModels));
                                RaisePropertyChanged(nameof(ChartItems));
                                // Overwrites whatever totallift held, so in workout mode
                                // TotalWeight comes from this call alone.
                                totallift = GetTotalWeightAllTimes(FilteredWorkoutLogs, 0);
                            }
                        }
                    }
                    else
                    {
                        // No log falls in the range: lists are emptied, NumericMonthStats is
                        // cleared and a toast tells the user.
                        WorkoutExercises = new List<WorkoutLogExerciseMapping>();
                        ReportModels = new ObservableCollection<ReportModel>();
                        RaisePropertyChanged(nameof(ReportModels));
                        NotificationComponent.ShowToast(AppRes.NoWorkoutLog);
                        NumericMonthStats = new ObservableCollection<ChartDataPoint>();
                        RaisePropertyChanged(nameof(NumericMonthStats));
                    }
                }
                else
                {
                    // Same outcome when the database has no logs at all.
                    WorkoutExercises = new List<WorkoutLogExerciseMapping>();
                    NotificationComponent.ShowToast(AppRes.NoWorkoutLog);
                    ReportModels = new ObservableCollection<ReportModel>();
                    RaisePropertyChanged(nameof(ReportModels));
                }
            }
            catch (Exception e)
            {
                e.Report();
            }
            // These lines also run after the catch, so a failure inside the try still clears
            // IsChartLoading and publishes the totals reached so far.
            TotalWeight = totallift.GetWeightFormat();
            IsChartLoading = false;
            RaisePropertyChanged(nameof(WorkoutExercises));
            RaisePropertyChanged(nameof(TotalCardioTime));
            RaisePropertyChanged(nameof(TotalWeight));
            RaisePropertyChanged(nameof(TotalTime));
        }

        /// <summary>
        /// With size above 0, Take keeps the oldest logs, because the sequence is sorted by
        /// ascending date before the cut.
        /// </summary>
        public void GetExerciseChart(int size = 0 /*all records*/)
        {
            try
            {
                // A null Id makes int.Parse throw, which the catch reports. Ids of 0 or less leave
                // the chart untouched.
                int exerciseId = int.Parse(SelectedReportModel?.Id);
                if (exerciseId > 0)
                {
                    NumericMonthStats = new ObservableCollection<ChartDataPoint>();
                    var workoutLog = FilteredWorkoutLogs.Where(e => e.workoutLogExerciseMappings.
                        Any(s => s.Exerciseid == exerciseId)).OrderBy(w => w.DateCreatedLocal);
                    IEnumerable<WorkoutLog> limitedLog = workoutLog;
                    if (size > 0)
                        limitedLog = workoutLog.Take(size);
                    WorkoutLogsChart = limitedLog.ToList();
                    if (WorkoutLogsChart?.Count > 0)
                    {
                        // Looks only at this exercise's sets across the charted logs. Any set with
                        // a positive weight makes the chart use weight.
                        var isWeightExist = WorkoutLogsChart.SelectMany(w => w.workoutLogExerciseMappings.Where(e => e.Exerciseid == exerciseId)?.SelectMany(e => e.WorkoutLogSetMappings)).Any(s => s.Weight > 0);
                        var isTimeExist = WorkoutLogsChart.SelectMany(w => w.workoutLogExerciseMappings.Where(e => e.Exerciseid == exerciseId)
                        ?.SelectMany(e => e.WorkoutLogSetMappings)).Any(s => s.TimeOnly == true);
                        // Time-only sets take priority and give a minutes axis. Otherwise a weight
                        // axis uses kg or lbs by unit system, and with neither the axis shows
                        // reps.
                        NumericalAxisTitle = isTimeExist ? AppRes.minsFullName : isWeightExist ?
                            AkavacheDB.UserPreferences.UnitSystemId == 1 ? AppRes.kgSign.ToUpper() : AppRes.lbsSign.ToUpper() : AppRes.Reps.ToUpper();
                        foreach (var logs in WorkoutLogsChart)
                        {
                            var setMappings = logs.workoutLogExerciseMappings.Where(s => s.Exerciseid == exerciseId)
                                .SelectMany(s => s.WorkoutLogSetMappings).ToList();
                            double liftvalue = 0;

                            // The point's value depends on ChartBy, for example the best estimated
                            // 1RM or the total weight of that day's sets.
                            liftvalue = GetTotalLift(setMappings, isWeightExist);

                            // The date is the X value, so two logs on the same day give two points
                            // at the same X position.
                            NumericMonthStats.Add(new ChartDataPoint(logs.DateCreatedLocal.Date, liftvalue));
                        }
                        // Adds 10 above the highest point and splits the range into about five
                        // steps. A peak of 90 gives a maximum of 100 and an interval of 20.
                        NumericalAxisMax = NumericMonthStats.Max(e => e.YValue) + 10;
                        NumericalAxisInterval = Math.Round(((double)NumericalAxisMax / 5), 0, MidpointRounding.ToEven);
                    }
                    RaisePropertyChanged(nameof(NumericalAxisTitle));
                    RaisePropertyChanged(nameof(NumericalAxisTitle));
                    RaisePropertyChanged(nameof(NumericalAxisMax));
                    RaisePropertyChanged(nameof(NumericMonthStats));
                }
            }
            catch (Exception e)
            {
                e.Report("Id", SelectedReportModel?.Id);
            }
        }
        /// <summary>
        /// Adds one pie slice and one report row for a group of sets. It relies on GetListStats
        /// having created ChartItems and ReportModels first.
        /// </summary>
        private void GetReportModel(string exerciseName, int id, GrouppedWorkoutLogSet result)
        {
            try
            {
                // The running total that GetListStats started carries across calls; the ChartBy
                // check below decides how each group adds to it.
                var reps = 0;
                var sets = 0;
                bool isWeightExist = true;
                // With no sets, reps and sets stay 0 and isWeightExist stays true. GetTotalLift
                // returns 0 for an empty list.
                if (result.WorkoutLogSetMappings?.Count() > 0)
                {
                    // Both reps and sets count completed sets only.
                    reps = result.WorkoutLogSetMappings.Where(s => s.IsCompleted).Sum(s => s.AmountExec);
                    sets = result.WorkoutLogSetMappings.Count(s => s.IsCompleted);
                    isWeightExist = result.WorkoutLogSetMappings.Any(s => s.Weight > 0);
                }
                var pieItem = new ChartItem
                {
                    Name = exerciseName,
                    Value = reps,
                };
                // The slice size is the completed reps, whatever ChartBy selects.
                ChartItems.Add(pieItem);

                var exerciseSetMapping = result.WorkoutLogSetMappings;
                // A group with no weighted sets contributes 0, even when ChartBy would count reps.
                double lifttotal = isWeightExist ? GetTotalLift(exerciseSetMapping, isWeightExist) : 0;

                if (ChartBy == (int)ChartFilter.Weight)
                    totallift += lifttotal;
                else
                    totallift = lifttotal;

                // The per-row text uses this group's own total, not the running totallift.
                var lifttext = lifttotal.GetWeightFormat();

                var reportModel = new ReportModel
                {
                    Id = id.ToString(),
                    Category = pieItem.Name,
                    Name = exerciseName,
                    TotalReps = reps,
                    TotalSets = sets,
                    TotalLiftText = lifttext,
                };
                ReportModels.Add(reportModel);
            }
            catch (Exception e)
            {
                e.Report();
            }
        }

        /// <summary>
        /// Turns a list of sets into one number according to ChartBy, in kg when UnitSystemId is 1
        /// and otherwise in lbs. Set weights are converted from their own WeightUnitId using
        /// 0.453592 or 2.20462.
        /// </summary>
        private double GetTotalLift(List<WorkoutLogSetMapping> setMappings, bool isWeightExist)
        {
            // Stays 0 for TotalTime and for lists that are empty or null.
            double? total = 0;
            switch (ChartBy)
            {
                case (int)ChartFilter.Best1Rm:
                    {
                        LiftHeaderText = ChartTitle = "1RM";
                        if (AkavacheDB.UserPreferences?.UnitSystemId == 1)
                        {
                            // For each completed set, the estimate is weight × 36 / (37 − reps),
                            // rounded to a whole number with banker's rounding, and the highest
                            // value wins. For example, 100 kg for 5 reps gives 3600 / 32 = 112.5,
                            // which rounds to 112.
                            total = setMappings?.Count > 0 ? setMappings.Where(s => s.IsCompleted).Max(s => (double?)Math.Round(((s.WeightUnitId == 1 ? s.Weight : s.Weight * 0.453592) * 36) / (37 - s.AmountExec), 0, MidpointRounding.ToEven)) : 0;
                        }
                        else
                            total = setMappings?.Count > 0 ? setMappings.Where(s => s.IsCompleted).Max(s => (double?)Math.Round(((s.WeightUnitId == 2 ? s.Weight : s.Weight * 2.20462) * 36) / (37 - s.AmountExec), 0, MidpointRounding.ToEven)) : 0;
                    }
                    break;
                case (int)ChartFilter.BestSet:
                    {
                        // The heaviest completed set after unit conversion. Reps don't count here.
                        LiftHeaderText = ChartTitle = AppRes.BestSet;
                        if (AkavacheDB.UserPreferences?.UnitSystemId == 1)
                        {
                            total = setMappings?.Count > 0 ? setMappings.Where(s => s.IsCompleted)?.
                            Max(s => (double?)(s.WeightUnitId == 1 ? s.Weight : s.Weight * 0.453592)) : 0;
                        }
                        else
                            total = setMappings?.Count > 0 ? setMappings.Where(s => s.IsCompleted)?.
                             Max(s => (double?)(s.WeightUnitId == 2 ? s.Weight : s.Weight * 2.20462)) : 0;
                    }
                    break;
                case (int)ChartFilter.TotalTime:
                    // Sets only the titles and the axis label; the returned value remains 0.
                    LiftHeaderText = ChartTitle = AppRes.TotalTime;
                    NumericalAxisTitle = AppRes.minsFullName;
                    break;
                default:
                    // The header reads total weight when any set is weighted, otherwise reps.
                    string curChartTitle = isWeightExist ? AppRes.WeightTotal : AppRes.RepsLong;
                    LiftHeaderText = ChartTitle = curChartTitle;
                    // With weight, completed sets add reps × converted weight, so 3 sets of 10
                    // reps at 50 kg give 1500. Without weight, AmountExec is summed over all sets,
                    // completed or not.
                    if (isWeightExist)
                    {
                        if (AkavacheDB.UserPreferences?.UnitSystemId == 1)
                        {
                            total = setMappings?.Count > 0 ? setMappings.Where(s => s.IsCompleted).Sum(s => s.AmountExec * (s.WeightUnitId == 1 ? s.Weight : s.Weight * 0.453592)) : 0;
                        }
                        else
                            total = setMappings?.Count > 0 ? setMappings.Where(s => s.IsCompleted).Sum(s => s.AmountExec * (s.WeightUnitId == 2 ? s.Weight
                                : s.Weight * 2.20462)) : 0;
                    }
                    else
                        total = Convert.ToDouble(setMappings?.Sum(s => s.AmountExec));
                    break;
            }
            // Max over sets that are all incomplete yields null, which becomes 0 here.
            return total.GetValueOrDefault();
        }


        public int TotalWorkouts { get; set; }
        public int TotalTime { get; set; }


        /// <summary>
        /// Each call opens a new database instance. The loading dialog closes when the using block
        /// ends, after GetListStats returns or its exception has been reported.
        /// </summary>
        public override async Task GetExerciseChartAsync(string chartName = null)
        {
            using (await PopupEssentials.Dialogs.Create(AppRes.Loading, _navigation))
            {
                var db = new ixvaTecDB();
                try
                {
                    await GetListStats(db);
                }
                catch (Exception e)
                {
                    e.Report("chartname", chartName);
                }
            }
        }
    }
}
