/*
 * Shows a popup for a workout whose view model is created once in the constructor, serves as the
 * binding context and is told to load each time the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Syncfusion.XForms.TextInputLayout;
using System;
using ixvaTec.ResDics;
using ixvaTec.Pages.ContentViews.Shared;
using FFImageLoading.Forms;
using Fitness.Shared.Resx;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Rg.Plugins.Popup.Pages;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreWorkoutPopupPage : BasePopupPage
    {
        private readonly PreWorkoutPopupPageModel viewModel;

        public PreWorkoutPopupPage(Workout workout, WorkoutLog workoutLog = null, bool isSettingsOnly = false,string programLogKey = null, string workoutScheduleKey = null)
        {
            InitializeComponent();

            // The same instance is kept in the field so that OnAppearing reaches the object the
            // XAML binds to.
            BindingContext = viewModel = new PreWorkoutPopupPageModel(false, workout, workoutLog, isSettingsOnly,true, false,programLogKey,workoutScheduleKey);
            CloseWhenBackgroundIsClicked = false;

            // The log date can only be picked between ten years ago and the moment the page was
            // constructed.
            dpWorkoutLogDate.MaximumDate = DateTime.Now;
            dpWorkoutLogDate.MinimumDate = DateTime.Now.AddYears(-10);

            MainView = MainLayout;
        }

        protected async override void OnAppearing()
        {
            await viewModel.OnPageAppearing();
        }
    }
}
