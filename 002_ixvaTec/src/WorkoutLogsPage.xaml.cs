/*
 * Builds the page's XAML on its first appearance rather than in the constructor, then sets the add
 * button's bottom margin from subscription state. Each time the page appears it clears any
 * multi-selection in the calendar list. The hardware back button is routed to the bound page
 * model's own navigation.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XFNumericUpDownEntry.Shared;
using static Fitness.Shared.Helpers.PageType;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutLogsPage : ContentPage
    {
        public bool PopupIsActive { get; set; }
        public bool InitialLoad { get; set; } = false;
        /// <summary>
        /// Content stays null until OnAppearing runs InitializeComponent.
        /// </summary>
        public WorkoutLogsPage()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Failsafe catching if page is not completly loaded in the load process
            if (Content == null)
            {
                try
                {
                    InitializeComponent();
                    // Subscribed users, or the non-free version, get a 50 bottom margin; otherwise
                    // the margin is a uniform 10.
                    if (Fitness.Shared.Helpers.Settings.IsSubscribed || !Fitness.Shared.Helpers.Settings.IsFreeVersion)
                    {
                        btnAdd.Margin = new Thickness(10, 10, 10, 50);
                    }
                    else
                    {
                        btnAdd.Margin = new Thickness(10);
                    }
                }
                catch (Exception ex)
                {
                    // A XAML failure is reported as critical, and the page is left without content
                    // rather than crashing.
                    ExceptionComponent.Report(ex, "XAML error", GetType().Name, Severity.Critical, memberName: nameof(OnAppearing));
                }
            }

            // Reset Calendar Multi Select if appropriate
            if (this.cwWorkoutLogs?.ListWorkouts?.SelectedItems?.Count > 0)
            {
                this.cwWorkoutLogs?.ListWorkouts?.SelectedItems?.Clear();
            }
        }

        public WorkoutLogsPageModel vm { get; set; }
        protected override bool OnBackButtonPressed()
        {

            try
            {
                // Obtain Data from Binding
                vm = (WorkoutLogsPageModel)BindingContext;

                if (vm != null)
                {
                    // Runs asynchronously, so the handler returns before navigation completes.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await vm?.NavigateBackButton();
                    }
                    );
                };
                // True suppresses default back navigation, even when no page model is bound.
                return true;

            }
            // EXCEPTION MANAGEMENT
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
                // False lets the platform perform its default back action.
                return false;
            }
            
        }
    }
}
