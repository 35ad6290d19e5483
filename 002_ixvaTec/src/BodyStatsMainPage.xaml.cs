/*
 * A tabbed page for body statistics that hands back navigation and data loading to its
 * BindingContext view model. Both the hardware back button and the close tap go through ClosePage,
 * which queues the view model's back navigation on the main thread.
 */
using ixvaTec.Helpers.Controls;
using System;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms;
using Fitness.Shared.Components;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BodyStatsMainPage : Xamarin.Forms.TabbedPage
    {
        BodyStatsMainPageModel Vm { get; set; }

        public BodyStatsMainPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ex.Report<object>();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return ClosePage();
        }

        private bool ClosePage()
        {
            try
            {
                // A BindingContext of another type throws here and is caught below, returning
                // false so the back press is not consumed.
                Vm = (BodyStatsMainPageModel)BindingContext;
                if (Vm != null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Vm?.NavigateBackButton();
                    });
                }
                // Returns before the queued navigation runs, so the back press is consumed even if
                // that navigation later fails.
                return true;
            }
            catch (Exception ex)
            {
                ex.Report<object>();
                return false;
            }
        }

        async void BodyStatsPage_Appearing(object sender, EventArgs e)
        {
            // Unlike ClosePage, there is no null check, so a missing BindingContext throws here.
            Vm = (BodyStatsMainPageModel)BindingContext;

            await Vm.LoadBodyStats();
        }
    
        void Close_Tapped(object sender, EventArgs e)
        {
            // The result is discarded because a tap has no handled flag to set.
            ClosePage();
        }
    }
}
