using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using FreshMvvm;
using ixvaTec.Database;
using PopupEssentials;
using Xamarin.Forms;

namespace ixvaTec.Components
{
    // Workout logs: new ones built from a workout or an earlier log, the list, and completing one
    // (the summary popup, what its choice does, the score).
    public class WorkoutLogComponent
    {
        public WorkoutLog WorkoutLog { get; set; }
        public IPageModelCoreMethods CoreMethods { get; set; }
        // The calling page (a sets page) closes once the log is completed or left for later.
        public bool IsModal { get; set; }
        public INavigation _navigation;

        // Newest first.
        public static async Task<List<WorkoutLog>> GetWorkoutLogsSorted()
        {
            var logs = await new ixvaTecDB(false).GetAllWorkoutLogs();
            return logs?.OrderByDescending(w => w.DateCreatedLocal).ToList() ?? new List<WorkoutLog>();
        }

        // A new, open log with the workout's exercises and sets (none for a quick workout).
        public static Task<WorkoutLog> GetWorkoutLog(Workout workout, DateTime date, Tempo tempo, int locationTypeId, bool isNonStop, string name, string programLogKey = null, string workoutScheduleKey = null, int moodId = 0) =>
            Task.FromResult(NewLog(workout, workout?.workoutExerciseMappings.Select(m => NewMapping(m, m.WorkoutSetMappings)), date, tempo, locationTypeId, isNonStop, name, programLogKey, workoutScheduleKey, moodId));

        // A new, open log repeating an earlier log's exercises and sets.
        public static Task<WorkoutLog> GetWorkoutLog(WorkoutLog workoutLog, DateTime date, Tempo tempo, int locationTypeId, bool isNonStop, string name, string programLogKey = null, string workoutScheduleKey = null, int moodId = 0) =>
            Task.FromResult(NewLog(workoutLog, workoutLog?.workoutLogExerciseMappings.Select(m => NewMapping(m, m.WorkoutLogSetMappings)), date, tempo, locationTypeId, isNonStop, name, programLogKey, workoutScheduleKey, moodId));

        static WorkoutLog NewLog(WorkoutBase source, IEnumerable<WorkoutLogExerciseMapping> mappings, DateTime date, Tempo tempo, int locationTypeId, bool isNonStop, string name, string programLogKey, string workoutScheduleKey, int moodId)
        {
            try
            {
                name = name?.Trim();
                var exercises = mappings?.OrderBy(m => m.DisplayOrder).ToList() ?? new List<WorkoutLogExerciseMapping>();
                return new WorkoutLog
                {
                    // Keyed like program logs: name and start time.
                    Key = name + "_" + date.ToString(),
                    name = name,
                    description = source?.description,
                    DateCreated = date,
                    Tempo = tempo ?? new Tempo(),
                    LocationTypeId = locationTypeId,
                    IsNonStop = isNonStop,
                    ProgramLogKey = programLogKey,
                    WorkoutScheduleKey = workoutScheduleKey,
                    MoodId = moodId,
                    WeightUnitId = AkavacheDB.UserPreferences?.UnitSystemId == (int)Enums.UnitSystem.Imperial ? (int)Enums.WeightUnit.Pounds : (int)Enums.WeightUnit.Kilograms,
                    totalExercises = exercises.Count,
                    totalSets = exercises.Sum(e => e.WorkoutLogSetMappings.Count),
                    workoutLogExerciseMappings = exercises
                };
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, nameof(source), source);
                return null;
            }
        }

        // The exercise and its planned sets, none of them done yet.
        static WorkoutLogExerciseMapping NewMapping(WorkoutExerciseBase mapping, IEnumerable<WorkoutSetMappingBase> sets) => new WorkoutLogExerciseMapping
        {
            Exerciseid = mapping.Exerciseid,
            DisplayOrder = mapping.DisplayOrder,
            IsSuperSet = mapping.IsSuperSet,
            SetCount = sets.Count(),
            WorkoutLogSetMappings = sets.Select(s => new WorkoutLogSetMapping
            {
                SetNumber = s.SetNumber,
                SetTypeId = s.SetTypeId,
                AmountExec = s.AmountExec,
                Weight = s.Weight,
                WeightUnitId = s.WeightUnitId,
                RestTimeInSecs = s.RestTimeInSecs,
                ExerciseName = mapping.exercise.name
            }).ToList()
        };

        // Shows the summary popup and waits for the choice, which CompleteAction carries out.
        // True when the log was completed or left for later. The remaining flags are what the
        // callers pass: the last set was done, the log is non-stop.
        public async Task<bool> CompleteWorkoutLog(WorkoutLog workoutLog, IPageModelCoreMethods coreMethods, INavigation navigation, bool sendMessage, bool showCompleteLater, bool isLastSet, bool isNonStop, bool isModal)
        {
            WorkoutLog = workoutLog;
            CoreMethods = coreMethods;
            _navigation = navigation;
            IsModal = isModal;
            var choice = new TaskCompletionSource<CompleteWorkoutResult.name>(TaskCreationOptions.RunContinuationsAsynchronously);
            var popup = new CompleteWorkoutPopupPage(workoutLog, showCompleteLater);
            popup.CallbackEvent += (sender, result) => choice.TrySetResult(result);
            // Closing the popup without a choice cancels.
            popup.Disappearing += (sender, e) => choice.TrySetResult(CompleteWorkoutResult.name.Cancel);
            await PromptDialogs.PushNewPopup(popup, navigation);
            var chosen = await choice.Task;
            await CompleteAction(chosen);
            if (sendMessage && chosen == CompleteWorkoutResult.name.Complete)
                NotificationComponent.ShowToast(AppRes.CompletedWorkoutMsg);
            return chosen == CompleteWorkoutResult.name.Complete || chosen == CompleteWorkoutResult.name.Later;
        }

        // Complete: the log is closed, scored, saved and its report shown. Later: it is saved
        // and left open. AddExercise: more exercises are picked for it.
        public async Task CompleteAction(CompleteWorkoutResult.name result)
        {
            try
            {
                switch (result)
                {
                    case CompleteWorkoutResult.name.Complete:
                        WorkoutLog.IsCompleted = true;
                        WorkoutLog.totalTime = Convert.ToInt32(DateTimeOffset.Now.Subtract(WorkoutLog.DateCreatedLocal).TotalMinutes);
                        await UpdateUserScore(true);
                        await new ixvaTecDB(false).SaveAsync(WorkoutLog, WorkoutLog.Key);
                        // A log tracked from a program log's board marks its scheduled day done.
                        var schedule = await new ixvaTecDB(false).Get<WorkoutSchedule>(WorkoutLog.WorkoutScheduleKey);
                        if (schedule != null)
                        {
                            schedule.IsCompleted = true;
                            await new ixvaTecDB(false).Save(schedule, schedule.Key);
                        }
                        if (AkavacheDB.CurrentWorkoutLogKey == WorkoutLog.Key)
                            AkavacheDB.CurrentWorkoutLogKey = null;
                        if (IsModal)
                            await CoreMethods.PopPageModel();
                        await CoreMethods.PushPageModel<WorkoutLogReportPageModel>(WorkoutLog);
                        break;
                    case CompleteWorkoutResult.name.Later:
                        await new ixvaTecDB(false).SaveAsync(WorkoutLog, WorkoutLog.Key);
                        if (IsModal)
                            await CoreMethods.PopPageModel();
                        break;
                    case CompleteWorkoutResult.name.AddExercise:
                        WorkoutLog.IsTracking = true;
                        await CoreMethods.PushPageModel<WorkoutExercisePageModel>(WorkoutLog);
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, nameof(result), result);
            }
        }

        // The log's score is its number of completed sets; with addToUser it is also added to the
        // user's score and synced.
        public async Task<int> UpdateUserScore(bool addToUser)
        {
            WorkoutLog.Score = WorkoutLog.workoutLogExerciseMappings.Sum(e => e.WorkoutLogSetMappings.Count(s => s.IsCompleted));
            if (addToUser && WorkoutLog.Score > 0)
                await UserComponent.SaveScoreAndSync(0, WorkoutLog.Score);
            return WorkoutLog.Score;
        }
    }
}
