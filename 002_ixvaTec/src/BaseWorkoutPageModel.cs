using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using FreshMvvm;
using ixvaTec.Components;
using PopupEssentials;
using Xamarin.Forms;

namespace ixvaTec
{
    // Base of the pages showing one workout or workout log: its totals, its PDF, tracking it.
    public class BaseWorkoutPageModel : BasePageModel
    {
        public ObservableCollection<WorkoutExerciseMapping> WorkoutExercises { get; set; }
        public string WorkoutName { get; set; }
        public string WorkoutDescription { get; set; }
        public string DrawerTitle { get; set; }
        public int TotalExercises { get; set; }
        public int TotalSets { get; set; }
        public int TotalReps { get; set; }
        public int TotalTime { get; set; }
        public int TotalLiftTime { get; set; }
        public string TotalWeightLifted { get; set; }
        public string TotalCaloriesBurnt { get; set; }
        public bool IsAddExerciseVisible { get; set; }
        public bool IsInReOrder { get; set; }

        public void GetInitialValues()
        {
            WorkoutExercises = new ObservableCollection<WorkoutExerciseMapping>();
            TotalWeightLifted = SetComponent.GetWeightFormat(0);
            TotalCaloriesBurnt = "0 kcal";
        }

        public Command CreatePDFClick => new Command(async () => await CreatePDF());

        public virtual Task CreatePDF() => Task.CompletedTask;

        public Task CreatePDFforFullVersion(List<WorkoutExercisesGrouped> exercises, Workout workout) =>
            new ShareComponent().CreatePDF(exercises, workout, CoreMethods);

        public Task CreatePDFforFullVersion(List<WorkoutLogExercisesGrouped> exercises, WorkoutLog workoutLog) =>
            new ShareComponent().CreatePDF(exercises, workoutLog, CoreMethods);

        // The sets' calories plus the rest between them (total minus lifting time, in minutes)
        // at the resting rate.
        public async Task GetTotalCalories(double calories, int totalTime, int liftTime, double userWeight)
        {
            calories += await CaloriesComponent.GetBurntCaloriesAsync(0, userWeight, Math.Max(totalTime - liftTime, 0) * 60, isResting: true);
            TotalCaloriesBurnt = Convert.ToInt32(calories) + " kcal";
            RaisePropertyChanged(nameof(TotalCaloriesBurnt));
        }

        // Edits the sets of the mapping's group (the mappings sharing its display order).
        public async Task ShowSets(WorkoutExerciseMapping workoutExerciseMapping)
        {
            foreach (var mapping in Workout.workoutExerciseMappings)
                mapping.IsCurrent = mapping.DisplayOrder == workoutExerciseMapping.DisplayOrder;
            await CoreMethods.PushPageModel<SetsPageModel>(Workout);
        }

        // Opens the pre-workout settings for a new log of the workout (none: a quick workout),
        // once the licence allows it for the page; otherwise the purchase page.
        public async Task TrackNewWorkout(Workout workout, PageType.pagename page, IPageModelCoreMethods core = null)
        {
            if (await LicenseComponent.CheckIfTrialAndReturnMessage(0, page))
                await PromptDialogs.PushNewPopup(new SettingsPopupPage(workout), _navigation);
            else
                await (core ?? CoreMethods).PushPageModel<BuyProPageModel>(null, true);
        }

        // The same for repeating an earlier log.
        public async Task TrackNewWorkoutLog(WorkoutLog workoutLog, PageType.pagename page)
        {
            if (await LicenseComponent.CheckIfTrialAndReturnMessage(0, page))
                await PromptDialogs.PushNewPopup(new SettingsPopupPage(null, workoutLog), _navigation);
            else
                await CoreMethods.PushPageModel<BuyProPageModel>(null, true);
        }
    }
}
