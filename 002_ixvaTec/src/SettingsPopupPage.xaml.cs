/*
 * Shows a workout-settings popup bound to a PreWorkoutPopupPageModel created in settings mode for
 * the given workout, optional log and keys. The constructor labels the rest and tempo steppers
 * with localized suffixes and shows the watch controls only in the Google Play store build. On
 * appearing, loading is handed to the view model, and switching the watch toggle on tries to
 * connect.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPopupPage : BasePopupPage
    {
        private readonly PreWorkoutPopupPageModel viewModel;

        public SettingsPopupPage(Fitness.Shared.Database.Model.Workout workout, Fitness.Shared.Database.Akavache.WorkoutLog workoutLog = null, bool isSettingsOnly = false, string programLogKey = null, string workoutScheduleKey = null)
        {
            InitializeComponent();

            // The model is kept in a field so OnAppearing can reach it, and is also the binding
            // context; isWorkoutLog and isSetMode are fixed to false.
            BindingContext = viewModel = new PreWorkoutPopupPageModel(isSettingsPage: true, workout: workout, workoutLog: workoutLog, isSettingsOnly: isSettingsOnly, isWorkoutLog: false, isSetMode: false, programLogKey: programLogKey, workoutScheduleKey: workoutScheduleKey);

            var suffixString = "";
            restTimeNumericUpDown.SuffixString = suffixString + Fitness.Shared.Resx.AppRes.SecSignLong;
            // Tempo steppers add the phase name after the seconds sign, and the pause steppers add
            // the pause word after that.
            eccentricUpDown.SuffixString = suffixString + Fitness.Shared.Resx.AppRes.SecSignLong + " " + Fitness.Shared.Resx.AppRes.Eccentric;
            pauseeccentricUpDown.SuffixString = suffixString + Fitness.Shared.Resx.AppRes.SecSignLong + " " + Fitness.Shared.Resx.AppRes.Eccentric + " " + Fitness.Shared.Resx.AppRes.Pause;
            concentricUpDown.SuffixString = suffixString + Fitness.Shared.Resx.AppRes.SecSignLong + " " + Fitness.Shared.Resx.AppRes.Concentric;
            pauseconcentricUpDown.SuffixString = suffixString + Fitness.Shared.Resx.AppRes.SecSignLong + " " + Fitness.Shared.Resx.AppRes.Concentric + " " + Fitness.Shared.Resx.AppRes.Pause;

            // On any other store, both the container and the switch stay hidden.
            SlWatchConnect.IsVisible = Fitness.Shared.Helpers.Settings.CurrentStore == Fitness.Shared.Models.Store.GooglePlay;
            swIsWatchConnected.IsVisible = Fitness.Shared.Helpers.Settings.CurrentStore == Fitness.Shared.Models.Store.GooglePlay;
            MainView = MainLayout;
        }

        protected override async void OnAppearing()
        {
            await viewModel.OnPageAppearing();
        }

        private async void swIsWatchConnected_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                // A failed connect sets the switch back off, which raises Toggled with false and
                // skips this branch; switching off never disconnects here.
                swIsWatchConnected.IsToggled = await myNotifications.CrossSAServices.Connect();
            }
        }
    }
}
