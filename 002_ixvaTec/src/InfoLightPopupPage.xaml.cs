/*
 * Shows a popup with a highlight frame placed at caller-given layout bounds and an optional
 * message; a background tap closes it, and the close handler dismisses it through a shared popup
 * helper.
 */
using Fitness.Shared.Components;
using PopupEssentials;
using System;
using Xamarin.Forms;

namespace ixvaTec
{
    public partial class InfoLightPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public InfoLightPopupPage(string Text, Rectangle HighLightLayouBounds)
        {
            InitializeComponent();

            CloseWhenBackgroundIsClicked = true;
            AbsoluteLayout.SetLayoutBounds(grdHighlight, HighLightLayouBounds);

            lblMiddle.Text = Text;
            // A null text hides the label instead of showing it empty.
            lblMiddle.IsVisible = Text != null;

       
        }

        private async void OnClose(object sender, EventArgs e)
        {
            try
            {
                await PromptDialogs.PopAllPopupAsync<InfoLightPopupPage>(Navigation, false);
                Parent = null;
            }
            catch(Exception ex)
            {
                // Errors are reported rather than rethrown, because an async void handler has no
                // caller to catch them.
                ex.Report<string>();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Parent = null;
        }
    }
}
