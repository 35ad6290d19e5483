/*
 * Sets up the purchase screen by attaching two commands to the page model and building buttons
 * that bind to them by path. The workout command checks the app id and shows "..." on the button
 * while it awaits the in-app purchase. When a result comes back, it records the purchase through
 * TryAddUpdate, caches the purchase list in Preferences and sends push notifications. It then
 * restores the button text and reruns RunAppear. The full command opens a browser when no app id
 * is set, and otherwise switches to the first tab and scrolls the workout list.
 */
using Fitness.Shared;
using Plugin.XFInAppBilling;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuyProPage : BaseModalPage
    {
        /// <summary>
        /// Must point at the tab control before the full command runs, since that command sets its
        /// current page to Children[0].
        /// </summary>
        TabControl tabs;

        public BuyProPage()
        {
            InitializeComponent();

            // The model gets the page's Navigation; the commands assigned below are set on this
            // model, so they must come after this line.
            CurrentPageModel = new BuyProPageModel(Navigation);
            CurrentPageModel.BuyProRQ.lblTrialMessageVisible = true;

            #region Buy Workout
            CurrentPageModel.BuyProRQ.BuyWorkoutText = $"Complete purchase for $30 USD";

            CurrentPageModel.BuyIapCommand = new Xamarin.Forms.Command(async () =>
            {
                try
                {
                    // An app id of 0 throws into the catch below, which only logs; the button text
                    // reset and RunAppear after the try block still run.
                    if (App.AppId == 0)
                        throw new ArgumentNullException("App Id", "App not identified");

                    CurrentPageModel.BuyProRQ.lblTrialMessageVisible = false;
                    // Placeholder text while the purchase is awaited; it is replaced again after
                    // the try block.
                    CurrentPageModel.BuyProRQ.BuyWorkoutText = "...";
                    var result = await CurrentPageModel.IapPurchaseAsync();

                    // A null result skips recording and all notifications.
                    if (result != null)
                    {
                        // record in database
                        var item = ppHelper.CreatePayPalOneTimePaymentRQ(result);
                        // The list and its cached copy change only when TryAddUpdate returns an
                        // item; the Preferences entry is overwritten with the whole list
                        // serialized to JSON.
                        var newItem = await TryAddUpdate(item);

                        if (newItem != null)
                        {
                            userPurchaseList.Add(newItem);
                            Preferences.Set("userPurchaseList", Newtonsoft.Json.JsonConvert.SerializeObject(userPurchaseList));
                            SetWorkoutViewVisibility();
                        }

                        // send push for trial expiration push
                        // send push for user purchased
                        int sendTrialExpirePushDays = 5;
                        OneSignalCommunication.SendUserPushNotification("Workout Purchase Thank You!", $"You rule! Thank you for purchasing workout {App.AppId}. Your purchase is effective immediately.");
                        OneSignalCommunication.SendAdminPushNotification("App Purchased", $"Anonymous user purchased workout {App.AppId}. Cost: {result.ProductPrice}");
                        // Scheduled for the current UTC time plus sendTrialExpirePushDays, so a
                        // purchase at 10:00 UTC schedules it for 10:00 UTC five days later; the
                        // same number appears in the message.
                        OneSignalCommunication.SendTrialExpirePushNotification(DateTime.UtcNow.AddDays(sendTrialExpirePushDays), $"Did you know? My Workout is a free app", $"All you have to do is subscribe. Get plenty of hours of content to get you snatching kettlebells lie a Bro starting in {sendTrialExpirePushDays} days.");
                    }
                }
                catch (Exception ex)
                {
                    LogEvent("Exception", ex.Message);
                }
                // Runs after both success and a caught exception, because the catch does not
                // rethrow.
                CurrentPageModel.BuyProRQ.BuyWorkoutText = $"Complete purchase for $30 USD";

                this.RunAppear((int)App.AppId);
            });
            #endregion Buy Workout

            #region Buy Full
            CurrentPageModel.BuyProRQ.lblTrialMessageVisible = true;

            CurrentPageModel.BuyIapFullCommand = new Xamarin.Forms.Command(async () =>
            {
                try
                {
                    if (App.AppId == 0)
                        await LaunchBrowser(WorkoutHelpers.GenerateBrowserUrl(0));
                    else
                    {
                        // The list being scrolled lives on the first tab, so that tab is selected
                        // before the scroll.
                        tabs.CurrentPage = tabs.Children[0];
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            workoutlistView.ScrollTo(App.UserSettings.WorkoutItem, ScrollToPosition.Start, true); ;
                        });
                    }
                }
                catch (Exception ex)
                {
                    LogEvent("Exception", ex.Message);
                }
            });
            #endregion Buy Full
        }

        /// <summary>
        /// Bindings use string paths, so they resolve only against a binding context that exposes
        /// BuyProRQ, BuyIapCommand and BuyIapFullCommand.
        /// </summary>
        View BuildPurchaseLayout()
        {
            #region Buy Workout
            var lblTrialMessage = new Label();
            lblTrialMessage.SetBinding(IsVisibleProperty, "BuyProRQ.lblTrialMessageVisible");

            var btnBuyWorkout = new Button();
            btnBuyWorkout.SetBinding(Button.TextProperty, "BuyProRQ.BuyWorkoutText");
            btnBuyWorkout.SetBinding(Button.CommandProperty, "BuyIapCommand");
            btnBuyWorkout.SetBinding(Button.CommandParameterProperty, "IapPurchase");
            #endregion Buy Workout

            #region Buy Full
            var lblFullTrialMessage = new Label();
            lblFullTrialMessage.SetBinding(IsVisibleProperty, "BuyProRQ.lblTrialMessageVisible");

            var btnBuyFull = new Button();
            btnBuyFull.SetBinding(Button.CommandProperty, "BuyIapFullCommand");
            btnBuyFull.SetBinding(Button.CommandParameterProperty, "IapFullPurchase");
            #endregion Buy Full

            // The children are stacked vertically in the order listed: each trial label sits
            // directly above its button.
            return new StackLayout
            {
                Children =
                {
                    lblTrialMessage,
                    btnBuyWorkout,
                    lblFullTrialMessage,
                    btnBuyFull
                }
            };
        }
    }
}
