/*
 * A Xamarin.Forms page with its navigation bar hidden whose back button, instead of navigating,
 * asks the bound PausePageModel to complete the workout log on the main thread.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fitness.Shared.Components;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetsManualTrackingPage : ContentPage
    {
        PausePageModel vm;
        public SetsManualTrackingPage()
        {
            InitializeComponent();


            //Setting the NavigationBar to false for hiding the navigationbar
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {


                // The cast throws if the binding context is another type, which lands in the catch
                // below.
                if (vm == null) vm = (PausePageModel)this.BindingContext;
                Device.BeginInvokeOnMainThread(async () => {
                    await vm.CompleteWorkoutLog(true, false, Fitness.Shared.Resx.AppRes.Cancel);
                });

                // Returning true marks the press handled, so the page stays until
                // CompleteWorkoutLog acts.
                return true;
            }
            catch (Exception ex)
            {
                ex.Report();
                // Returning false lets default back navigation proceed.
                return false;
            }

        }
    }
}
