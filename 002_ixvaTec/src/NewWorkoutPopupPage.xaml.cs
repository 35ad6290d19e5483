/*
 * Popup for a new workout that binds a fresh NewWorkoutPageModel, stays open when its background
 * is tapped, and on appearing shows the pTimes view inside the cwNewPopup grid; on disappearing it
 * clears its Parent.
 */
using Akavache;
using ixvaTec.Pages;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewWorkoutPopupPage : PopupPage
    {
        public NewWorkoutPopupPage ()
		{
			InitializeComponent ();
            BindingContext = new NewWorkoutPageModel();
            this.CloseWhenBackgroundIsClicked = false;
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext is NewWorkoutPageModel)
            {
                cwNewPopup.pTimes.IsVisible = true;
                // Grid's Children.Add(view, left, top) places pTimes at column 0, row 4.
                cwNewPopup.grd.Children.Add(cwNewPopup.pTimes, 0, 4);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.Parent = null;
        }
    }
}
