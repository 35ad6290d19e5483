/*
 * Loads the page's XAML on first appearance rather than in the constructor, and passes hardware
 * back presses to the bound MuscleExerciseMapPageModel.
 */
using Fitness.Shared.Components;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MuscleExerciseMapPage : ContentPage
    {
        public MuscleExerciseMapPage()
        {
            
        }

        private void getContent()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.UWP)
            {
                UWPCommonLayout();
            }
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Content stays null until InitializeComponent runs, so the XAML loads only once.
            if (Content is null)
            {
                getContent();
            }
            // The named lists are null until the XAML is loaded, hence the checks.
            if (listMuscles != null) listMuscles.SelectedItem = null;
            if (listExercises != null) listExercises.SelectedItem = null;
        }



        private void UWPCommonLayout()
        {

        }


        public MuscleExerciseMapPageModel vm { get; set; }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                vm = (MuscleExerciseMapPageModel)BindingContext;
                if (vm != null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await vm?.NavigateBackButton();
                    });

                }
                // Returning true cancels the default back navigation; NavigateBackButton runs
                // afterwards on the main thread.
                return true;
            }
            catch (Exception ex)
            {
                // If the cast fails, returning false lets the platform's default back handling
                // proceed.
                ExceptionComponent.Report(ex);
                return false;
            }

        }

        


    }//End Class
}//End Namespace
