/*
 * Shows stats for one exercise of a workout log in a popup. The constructor stores the exercise
 * mapping and log key and sets a fresh page model as binding context, and each time the page
 * appears those values are passed to the model's GetStats. Closing pops popups of this page type
 * and clears Parent, as disappearing also does.
 */
using System;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Components;
using PopupEssentials;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExerciseLogsPopupPage : PopupPage
    {
        #region Properties
        public String WorkoutLogkey { get; set; }
        public WorkoutLogExerciseMapping CurrentWorkoutLogExerciseMapping { get; set; }
        #endregion

        #region Constructors
        public ExerciseLogsPopupPage(WorkoutLogExerciseMapping workoutExerciseMapping, String workoutLogkey)
        {
            InitializeComponent();
            CloseWhenBackgroundIsClicked = true;
            // OnAppearing casts BindingContext back to this model type, so any other context would
            // make that cast throw.
            BindingContext = new ExerciseLogsPopupPageModel();
            CurrentWorkoutLogExerciseMapping = workoutExerciseMapping;
            WorkoutLogkey = workoutLogkey;
        }
        #endregion

        #region Life cycle methods
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await ((ExerciseLogsPopupPageModel)BindingContext).GetStats(CurrentWorkoutLogExerciseMapping, WorkoutLogkey);
        }
        #endregion

        #region Event Handlers
        private async void OnClose(object sender, EventArgs e)
        {
            try {
                // Failures while popping are reported rather than thrown, since this handler is
                // async void.
                await PromptDialogs.PopAllPopupAsync<ExerciseLogsPopupPage>(Navigation, false);
                Parent = null;
            } catch (Exception exc) { ExceptionComponent.Report<object>(exc); }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Parent = null;
        }

        void PopupPage_SizeChanged(object sender, EventArgs e)
        {
            // The top margin is half the page height; a height of 800 gives a margin of 400.
            slSets.Margin = new Xamarin.Forms.Thickness(0, this.Height / 2, 0, 0);
        }
        #endregion
    }
}
