/*
 * A popup that asks the user about rating the app, holding the rating value passed in. It can be
 * closed only through its four buttons. Each button logs an analytics event, then calls
 * UpdateRatingModal with 1, the stored rating and a different set of trailing arguments, and
 * finally calls Pop. Only the rate-now button also opens the store page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RateUsConfirmationPopupPage : BasePopupPage
    {
        public double Rate { get; set; }

        public RateUsConfirmationPopupPage(double rate)
        {
            InitializeComponent();
            // Tapping outside the popup does not close it, so the user must pick one of the
            // buttons.
            CloseWhenBackgroundIsClicked = false;

            Rate = rate;

            MainView = MainLayout;
        }

        private async void RateNow_Clicked(object sender, EventArgs args)
        {
            EventComponent.TrackEvent("RatePopup", "Action", "RateNow");
            // The rating update is awaited before the store page opens.
            await NotificationComponent.UpdateRatingModal(1, Rate, null, true);
            await Xamarin.Essentials.Browser.OpenAsync(new Uri(Helpers.AppSettings.GetStoreUrl(true)));
            await Pop();
        }

        private async void AlreadyRated_Clicked(object sender, EventArgs args)
        {
            EventComponent.TrackEvent("RatePopup", "Action", "AlreadyRated");
            await NotificationComponent.UpdateRatingModal(1, Rate, null, true);
            await Pop();
        }

        private async void RemindMeLater_Clicked(object sender, EventArgs args)
        {
            EventComponent.TrackEvent("RatePopup", "Action", "RemindMe");
            await NotificationComponent.UpdateRatingModal(1, Rate, null, null, null, null, true);
            await Pop();
        }

        private async void NoThanks_Clicked(object sender, EventArgs args)
        {
            EventComponent.TrackEvent("RatePopup", "Action", "NoThanks");
            await NotificationComponent.UpdateRatingModal(1, Rate, null, null, null, true);
            await Pop();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the back button does not close
            // the popup.
            return true;
        }

        private async Task Pop()
        {
            try
            {
                // PopAllAsync removes every open popup, not just this one.
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any())
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
                }

                Parent = null;
            }
            catch (Exception ex)
            {
                // Failures are reported instead of rethrown, so no exception escapes the async
                // void handlers that await Pop.
                ExceptionComponent.Report<object>(ex);
            }
        }
    }
}
