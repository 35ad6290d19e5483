/*
 * A popup that tapping its background does not close, showing a running spinner above a message
 * label. TitleText reads and writes that label, so the message can change while the popup is
 * shown. Pressing back raises CallbackEvent with true before the popup's default back handling.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace PopupEssentials.Pages
{
    /// <summary>
    /// Busy popup shown by Dialogs: a spinner over TitleText. Going back stops the progress, which
    /// CallbackEvent reports with true.
    /// </summary>
    public class LoadingPage : PopupPage
    {
        public event EventHandler<bool> CallbackEvent;

        public event EventHandler<bool> Completed;

        readonly Label title = new Label { HorizontalOptions = LayoutOptions.Center, TextColor = Color.White };

        public LoadingPage(string message)
        {
            CloseWhenBackgroundIsClicked = false;
            // TitleText writes to title, which the field initializer has already created before
            // the constructor body runs.
            TitleText = message;
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children = { new ActivityIndicator { IsRunning = true, Color = Color.White }, title }
            };
        }

        public string TitleText
        {
            get => title.Text;
            set => title.Text = value;
        }

        protected override bool OnBackButtonPressed()
        {
            CallbackEvent?.Invoke(this, true);
            return base.OnBackButtonPressed();
        }
    }
}
