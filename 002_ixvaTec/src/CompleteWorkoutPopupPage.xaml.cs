/*
 * Shows a popup for finishing a workout, bound to a view model built from the given workout log.
 * The Complete, Complete Later and Add Exercise buttons pass a CompleteWorkoutResult.name value to
 * CallbackEvent subscribers and then close every popup of this page type. Close only dismisses the
 * popup.
 */
using Fitness.Shared;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Helpers;
using System;
using PopupEssentials;
using Xamarin.Forms.Xaml;
using static Fitness.Shared.Components.ExceptionComponent;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompleteWorkoutPopupPage : BasePopupPage
    {
        public event EventHandler<CompleteWorkoutResult.name> CallbackEvent;

        public WorkoutLog WorkoutLog { get; set; }

        public CompleteWorkoutPopupPageModel vm {get; set;}

        /// <summary>
        /// The Complete Later button is hidden unless showCompleteLater is true. Setup errors are
        /// reported together with the log rather than thrown, so the caller can still get a partly
        /// set-up page back.
        /// </summary>
        public CompleteWorkoutPopupPage(WorkoutLog workoutLog, bool showCompleteLater = false)
        {
            try
            {
                InitializeComponent();

                var completeWorkoutModel = new CompleteWorkoutPopupPageModel(workoutLog);

                BindingContext = completeWorkoutModel;
                WorkoutLog = workoutLog;
                MainView = MainLayout;

                btnCompleteLater.IsVisible = showCompleteLater;
            }
            catch (Exception ex)
            {
                ex.Report("CompleteWorkout Failed", workoutLog);
            }
        }

        async void Close_Clicked(System.Object sender, System.EventArgs e)
        {
            // No CallbackEvent is raised here, so subscribers get no result when the user
            // dismisses.
            await PopupEssentials.PromptDialogs.PopAllPopupAsync<CompleteWorkoutPopupPage>(Navigation);
            Parent = null;
        }

        void CompleteLater_Clicked(object sender, EventArgs e)
        {
            CompleteAction(CompleteWorkoutResult.name.CompleteLater);
        }

        async void CompleteAction(CompleteWorkoutResult.name completeResult)
        {
            try
            {
                // Subscribers run before the popup is removed. Exceptions they throw skip the pop
                // and are reported along with the chosen result.
                CallbackEvent?.Invoke(this, completeResult);

                await PopupEssentials.PromptDialogs.PopAllPopupAsync<CompleteWorkoutPopupPage>(Navigation);
                Parent = null;
            }
            catch (Exception ex)
            {
                ex.Report("CompleteResult", completeResult);
            }
        }

        void Complete_Clicked(System.Object sender, System.EventArgs e)
        {
            CompleteAction(CompleteWorkoutResult.name.Complete);
        }

        void AddExercise_Clicked(object sender, EventArgs e)
        {
            CompleteAction(CompleteWorkoutResult.name.AddExercise);
        }
    }
}
