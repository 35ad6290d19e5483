/*
 * Code-behind for a settings screen that saves each change as it happens. Every switch toggle,
 * rest-time field blur and volume slider change reads the page's binding context as
 * SettingsPageModel and calls SaveData(false). On appearing, the page sets the rest-time suffix
 * and shows the upgrade panel only for free, unsubscribed users. Back presses are passed to the
 * model's asynchronous back navigation.
 */
using System;
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPageModel vm { get; set; }

        void SizedLayout()
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Tablet:

                    break;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SizedLayout();
            restTimeNumericUpDown.SuffixString = AppRes.SecSignLong;
            slBuyPro1.IsVisible = Settings.IsFreeVersion && !Settings.IsSubscribed;
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                vm = (SettingsPageModel)BindingContext;
                if (vm != null)
                {
                    // Queuing the async navigation on the main thread lets this override return
                    // its bool at once.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await vm?.NavigateBackButton();
                    });
                }
                // Returning true consumes the back press even when the model is null, so the page
                // is never popped by the system here.
                return true;
            }
            catch (Exception ex) { ExceptionComponent.Report(ex); return false; }
        }

        async void sw_Toggled(object sender, ToggledEventArgs e)
        {
            vm = (SettingsPageModel)BindingContext;
            if (vm != null) await vm.SaveData(false);
        }

        async void restTimeNumericUpDown_Unfocused(object sender, FocusEventArgs e)
        {
            vm = (SettingsPageModel)BindingContext;
            if (vm != null) await vm.SaveData(false);
        }

        private void ContentPage_SizeChanged(object sender, EventArgs e)
        {
            // Recomputed on every resize so the slider stays 90 units narrower than the page.
            slVolume.WidthRequest = Width - 90;
        }

        private async void slVolume_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            vm = (SettingsPageModel)BindingContext;
            if (vm != null)
                await vm.SaveData(false);
        }

        async void sw_PushNotificationsToggled(object sender, ToggledEventArgs e)
        {
            vm = (SettingsPageModel)BindingContext;
            // Toggles raised while IsPageLoad is false are ignored.
            if (vm!=null && vm.IsPageLoad) 
            {
                bool newValue = e.Value;
                bool result = await NotificationComponent.GetPermission(e.Value);
                // The setting is saved only if the permission outcome matches the requested state.
                // For example, switching on but getting false back skips the save.
                if (newValue == result)
                {
                    sw_Toggled(sender, e);
                }
            }
        }

    }
}
