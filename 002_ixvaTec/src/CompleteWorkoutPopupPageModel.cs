/*
 * Builds the end-of-workout summary from the WorkoutLog passed to the constructor: elapsed
 * minutes, sets, exercises, reps, total weight lifted and the weight unit label. All figures are
 * computed once in the constructor, and the computed total weight is also written back onto the
 * log itself. If any step throws, the exception is reported and properties set before the failure
 * keep their values. AddExerciseCmd puts the log back into tracking and pushes the exercise page
 * with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    public class CompleteWorkoutPopupPageModel : BaseWorkoutPageModel
    {
        public bool IsCompleteButtonVisible { get; private set; }
        public WorkoutLog WorkoutLog { get; set; }
        public Command AddExerciseCmd
        {
            get
            {
                return new Command(async () =>
                {
                    WorkoutLog.IsTracking = true;
                    await CoreMethods.PushPageModel<WorkoutExercisePageModel>(WorkoutLog, true);
                });
            }
        }

        public string WeightFormat { get; set; }
        public string TotalWeight { get; set; }

        public CompleteWorkoutPopupPageModel(WorkoutLog workoutLog)
        {
            try
            {
                WorkoutLog = workoutLog;
                WorkoutName = workoutLog.name;
                // Elapsed time runs from the log's local creation time to now; Convert.ToInt32
                // rounds to the nearest minute, so 90.6 minutes shows as 91.
                TimeSpan interval = DateTimeOffset.Now.Subtract(workoutLog.DateCreatedLocal);
                TotalTime = Convert.ToInt32(interval.TotalMinutes);
                TotalSets = workoutLog.totalSets.GetValueOrDefault();
                TotalExercises = workoutLog.totalExercises.GetValueOrDefault();
                IsCompleteButtonVisible = WorkoutLog.IsCompleted;
                TotalReps = 0;
                if (WorkoutLog.workoutLogExerciseMappings?.Count > 0)
                {
                    foreach (var exLog in WorkoutLog.workoutLogExerciseMappings.Where(e => e.IsCurrent))
                    {
                        // TotalSets starts from the stored totalSets and each current exercise
                        // adds its own set count on top, e.g. a stored 0 plus current exercises
                        // with 3 and 4 sets gives 7.
                        TotalSets += exLog.WorkoutLogSetMappings.Count();
                        // Only sets whose SetTypeId is 1 add their AmountExec to the rep total.
                        if (exLog.WorkoutLogSetMappings != null && exLog.WorkoutLogSetMappings.Count > 0)
                            TotalReps += exLog.WorkoutLogSetMappings.Where(s => s.SetTypeId == 1).Sum(s => s.AmountExec);
                    }
                }
                // Weight sums AmountExec times Weight over every set of every exercise, current or
                // not, e.g. sets of 10×20 and 5×30 give 350; a null mapping list yields null,
                // which formats as 0.
                WorkoutLog.totalWeightLifted = WorkoutLog.workoutLogExerciseMappings?.SelectMany(s => s.WorkoutLogSetMappings).Sum(ex => ex.AmountExec * ex.Weight);

                TotalWeight = SetComponent.GetWeightFormat(workoutLog.totalWeightLifted.GetValueOrDefault());
                // On UWP the unit label gets a "0.00 " prefix instead of a single space.
                var blank = Xamarin.Forms.Device.RuntimePlatform == "UWP" ? "0.00 " : " ";
                // WeightUnitId 1 selects the kilogram sign; any other value selects pounds.
                if (workoutLog.WeightUnitId == 1)
                {
                    WeightFormat = blank + AppRes.kgSign;
                }
                else
                {
                    WeightFormat = blank + AppRes.lbsSign;
                }
                // Change notifications are raised explicitly so a bound view shows every value
                // computed above.
                RaisePropertyChanged("WeightFormat");

                RaisePropertyChanged("WorkoutName");
                RaisePropertyChanged("TotalSets");
                RaisePropertyChanged("TotalExercises");
                RaisePropertyChanged("TotalReps");
                RaisePropertyChanged("TotalWeight");
                RaisePropertyChanged("TotalTime");
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, nameof(WorkoutLog), workoutLog);
            }
        }
    }
}
