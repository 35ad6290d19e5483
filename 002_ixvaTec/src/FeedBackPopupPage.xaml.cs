/*
 * Shows a feedback popup with a text editor, an optional prefilled rating and an email field that
 * is hidden when a logged-in user's email is known. Sending closes all popups, records the
 * feedback and rating through the notification component, then shows a thank-you toast. Declining
 * records a skipped modal before closing.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using System.Threading.Tasks;

using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedBackPopupPage : BasePopupPage
    {
        public FeedBackPopupPage(double? rate = null)
        {
            InitializeComponent();
            // Background taps don't dismiss the popup, so it closes only through Send or No
            // thanks.
            this.CloseWhenBackgroundIsClicked = false;
            btnSend.IsEnabled = false;
            base.MainView = MainLayout;
            if (rate != null)
            {
                this.rating.Value = rate.GetValueOrDefault();
            }
            // With no rate passed in, the rating control is hidden, but its Value is still sent by
            // both buttons.
            rating.IsVisible = rate != null;
            // Each early return leaves the email field visible for manual entry; only a logged-in
            // user with a non-blank email gets it prefilled and hidden.
            if (!Settings.IsLoggedIn)
                return;
            if (App.CurrentUser == null)
                return;
            if (string.IsNullOrWhiteSpace(App.CurrentUser.Email))
                return;
            email.Text = App.CurrentUser.Email;
            emailLayout.IsVisible = email.IsVisible = false;
        }

        private async void Send_Clicked(object sender, EventArgs args)
        {
            try
            {
                // Popups close before the update call, so the controls are read after the page is
                // already gone.
                await Pop();
                int records = 1;
                bool? hasRate = true;
                string feedback = editor.Text;
                double? rate = rating.Value;
                string userEmail = email.Text;
                // The token is null when there is no user, no auth object, or a blank token.
                string firebaseToken = App.CurrentUser?.FirebaseAuth != null && !string.IsNullOrWhiteSpace(App.CurrentUser.FirebaseAuth.FirebaseToken) ? App.CurrentUser.FirebaseAuth.FirebaseToken : null;
                await NotificationComponent.UpdateRatingModal(records: records, visitedRate: rate, hasRate: hasRate, feedback: feedback, email: userEmail, firebaseToken: firebaseToken);
                NotificationComponent.ShowToast(AppRes.ThanksForFeedBack);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex: ex, extraInfo: new System.Collections.Generic.Dictionary<string, object>() {
                    {"feedback",editor.Text},
                    {"rating",rating.Value}
                });
            }
        }

        private async Task Pop()
        {
            if (PopupNavigation.Instance.PopupStack.Any())
                await PopupNavigation.Instance.PopAllAsync();
            this.Parent = null;
        }

        private async void NoThanks_Clicked(object sender, EventArgs args)
        {
            int records = 1;
            bool? hasRate = true;
            // Unlike Send, the skip is recorded before the popups close.
            await NotificationComponent.UpdateRatingModal(records: records, visitedRate: rating.Value, hasSkipedModal: hasRate);
            await Pop();
        }

        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only text keeps Send disabled.
            btnSend.IsEnabled = !string.IsNullOrWhiteSpace(editor.Text);
        }
    }
}
