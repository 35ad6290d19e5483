/*
 * Popup page that places up to five optional texts in four corner sections and a middle label. Any
 * section whose text is null is hidden. On UWP phones the two right-hand texts are merged into the
 * lower slot. Closing pops the popup and clears Parent, and disappearing clears Parent as well.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PopupEssentials;
using Fitness.Shared.Helpers;
using Fitness.Shared.Components;

namespace ixvaTec
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPopupPage : PopupPage
    {
        public InfoPopupPage(string leftUpText = null, string rightUpText = null, string leftdownText = null, string rightDownText = null, string middleText = null)
        {

            InitializeComponent();
            CloseWhenBackgroundIsClicked = true;
	        // On UWP phones, right-up text moves into the right-down slot. If both are set they
	        // become two "* "-prefixed lines, e.g. down "B" and up "A" give "* B", newline, "* A".
	        // Clearing rightUpText afterwards hides its section below.
	        if (Device.RuntimePlatform == "UWP" && Device.Idiom == TargetIdiom.Phone)
	        {
                if (rightDownText != null)
		        rightDownText = "* " + rightDownText + Environment.NewLine + "* "+ rightUpText;
		        else {
		        rightDownText = rightUpText;
                    
		        }
		        rightUpText = null;
	        }

            lblInfo_left_down.Text = leftdownText;
            lblInfo_left_up.Text = leftUpText;
            lblInfo_right_up.Text = rightUpText;
            lblInfo_right_down.Text = rightDownText;
            lblMiddle.Text = middleText;


            // Visibility depends only on null, so an empty string still shows its section.
            lblMiddle.IsVisible = middleText != null ? true : false;
            slLeftDown.IsVisible = leftdownText != null ? true : false;
            slLeftUp.IsVisible = leftUpText != null ? true : false;
            slRightUp.IsVisible = rightUpText != null ? true : false;
            slRightDown.IsVisible = rightDownText != null ? true : false;

            // Subscribed or non-free users get a 100-unit bottom margin on both lower sections.
            if (Settings.IsSubscribed || !Settings.IsFreeVersion)
            {
                slLeftDown.Margin = new Thickness(10, 0,0,100);
                slRightDown.Margin = new Thickness(10, 0,0,100);
            }
        }

        async void OnClose(object sender, EventArgs e)
        {
            try
            {
                // Exceptions are reported rather than rethrown, because this is an async void
                // event handler.
                await PromptDialogs.PopAllPopupAsync<InfoPopupPage>(Navigation, false);
                Parent = null;
            }
            catch (Exception ex)
            {
                ex.Report();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Parent = null;
        }
    }
}
