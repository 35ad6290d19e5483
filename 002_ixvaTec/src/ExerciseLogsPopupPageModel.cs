/*
 * Builds the history shown for one exercise: an estimated one-rep max plus lists of best and most
 * recent sets. GetStats reads every stored workout log and skips the log with the given key. From
 * each remaining log, it takes the first mapping for the same exercise id along with that log's
 * date. Completed sets from those mappings are ranked to fill ExerciseLogs and the one-rep-max
 * text, and bound properties get change notifications along the way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Resx;
using ixvaTec.Database;
using ixvaTec.Models;

namespace ixvaTec
{
    public class ExerciseLogsPopupPageModel : FreshMvvm.FreshBasePageModel
    {
        /// <summary>
        /// True while GetStats runs; it is reset in GetStats' finally block even when loading
        /// fails.
        /// </summary>
        private bool isLoading;
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                SetProperty(ref isLoading, value);
            }
        }

        private string oneRepMaxText;
        public string OneRepMaxText
        {
            get { return oneRepMaxText; }
            set { oneRepMaxText = value; RaisePropertyChanged(nameof(OneRepMaxText)); }
        }

        public string ExerciseName { get; set; }
        public string OneRepMaxLogText { get; set; }
        public List<ExerciseLog> ExerciseLogs { get; set; }

        public async Task GetStats(WorkoutLogExerciseMapping currentWorkoutLogExerciseMapping, string workoutLogKey)
        {
            try
            {
                IsLoading = true;
                ExerciseName = currentWorkoutLogExerciseMapping.exercise.name;
                RaisePropertyChanged(nameof(ExerciseName));
                var db = new ixvaTecDB();
                var workoutLogs = await db.GetAllWorkoutLogs();
                if (workoutLogs?.Count > 0)
                {
                    // Pairs each matching mapping with its log's DateCreatedLocal, which becomes
                    // the date shown for every set taken from that log.
                    var similarWorkoutLogExerciseMappings = workoutLogs
                        .Where(logs => logs.Key != workoutLogKey && logs.workoutLogExerciseMappings.Any(x => x.Exerciseid == currentWorkoutLogExerciseMapping.Exerciseid))
                        .Select(logs => new { WorkoutLogExerciseMapping = logs.workoutLogExerciseMappings.FirstOrDefault(x => x.Exerciseid == currentWorkoutLogExerciseMapping.Exerciseid), logs.DateCreatedLocal }).ToList();

                    if (similarWorkoutLogExerciseMappings.Any())
                    {
                        // Only sets with IsCompleted true are kept, so no other set enters any of
                        // the rankings below.
                        var similarWorkoutLogSetMappings =
                           similarWorkoutLogExerciseMappings
                           .Where(logExercise => logExercise.WorkoutLogExerciseMapping.Exerciseid == currentWorkoutLogExerciseMapping.Exerciseid)
                           .SelectMany(logExercise => logExercise.WorkoutLogExerciseMapping.WorkoutLogSetMappings.Where(x => x.IsCompleted == true).Select(set => new { workoutlogSet = set, logExercise.DateCreatedLocal })).ToList();

                        if (similarWorkoutLogSetMappings.Count > 0)
                        {
                            OneRepMaxText = AppRes.OneRepMax;
                            // Heaviest first, with ties broken by more repetitions, capped at
                            // three entries.
                            var bestSets = similarWorkoutLogSetMappings
                                .OrderByDescending(s => s.workoutlogSet.Weight)
                                .ThenByDescending(s => s.workoutlogSet.AmountExec)
                                .Take(3).ToList();

                            // The three most recent sets by the set's own DateCreatedLocal,
                            // although the displayed date still comes from its log. A set may
                            // appear both here and among the best sets.
                            var lastSets = similarWorkoutLogSetMappings
                                .OrderByDescending(s => s.workoutlogSet.DateCreatedLocal)
                                .Take(3).ToList();

                            ExerciseLogs = new List<ExerciseLog>();

                            // Single cannot fail here, because the list was checked to be
                            // non-empty above.
                            var bestSet = similarWorkoutLogSetMappings
                                .OrderByDescending(s => s.workoutlogSet.Weight)
                                .Select(w => new { w.workoutlogSet, w.DateCreatedLocal })
                                .Take(1).Single();

                            if (bestSet.workoutlogSet.Weight > 0)
                            {
                                // Estimate: weight × 36 / (37 − repetitions), rounded to a whole
                                // number. For example, 100 at 10 repetitions gives 3600 / 27,
                                // which rounds to 133.
                                var oneRmCalc = Math.Round((bestSet.workoutlogSet.Weight * 36 / (37 - bestSet.workoutlogSet.AmountExec)), 0, MidpointRounding.ToEven);
                                // Log dates before 2015 are shown as n/a, and the unit name comes
                                // from the best set.
                                OneRepMaxLogText = ((bestSet.DateCreatedLocal.Year < 2015) ? "n/a" : bestSet.DateCreatedLocal.DateTime.ToShortDateString()) + " - " + oneRmCalc.ToString(CultureInfo.InvariantCulture) + " " + bestSet.workoutlogSet.WeightUnitExec.name;
                            }
                            else
                            {
                                OneRepMaxLogText = AppRes.NotAvailable;
                            }
                            RaisePropertyChanged(nameof(OneRepMaxLogText));

                            // Best-set entries are added before previous-set entries, so the list
                            // keeps that grouping order.
                            if (bestSets?.Count > 0)
                            {
                                foreach (var set in bestSets)
                                {
                                    ExerciseLogs.Add(new ExerciseLog()
                                    {
                                        Category = AppRes.BestSet,
                                        DateCreated = (set.DateCreatedLocal.Year < 2015) ? "n/a" : set.DateCreatedLocal.DateTime.ToShortDateString(),
                                        WorkoutLogSetMapping = set.workoutlogSet
                                    });
                                }
                            }
                            if (lastSets?.Count > 0)
                            {
                                foreach (var set in lastSets)
                                {
                                    ExerciseLogs.Add(new ExerciseLog()
                                    {
                                        Category = AppRes.PreviousSets,
                                        DateCreated = (set.DateCreatedLocal.Year < 2015) ? "n/a" : set.DateCreatedLocal.DateTime.ToShortDateString(),
                                        WorkoutLogSetMapping = set.workoutlogSet
                                    });
                                }
                            }
                        }
                    }
                }
                // The no-log heading replaces the one-rep-max heading only when ExerciseLogs
                // exists but holds no entries.
                if (ExerciseLogs != null && ExerciseLogs.Count == 0)
                {
                    OneRepMaxText = AppRes.NoWorkoutLog;
                }
            }
            catch (Exception ex)
            {
                // Errors are reported along with the mapping and then swallowed; ExerciseLogs is
                // still announced after the finally block.
                ExceptionComponent.Report(ex, "CurrentWorkoutLogExerciseMapping" , currentWorkoutLogExerciseMapping);
            }
            finally
            {
                IsLoading = false;
            }
            RaisePropertyChanged(nameof(ExerciseLogs));
        }
    }

}
