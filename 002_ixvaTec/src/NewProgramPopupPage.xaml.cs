/*
 * Shows a popup bound to a new NewProgramPopupPageModel that stays open on background taps; on
 * each appearance it shows pWeeks in cwNewPopup's grid, and on disappearing it detaches from its
 * parent.
 */
using Rg.Plugins.Popup.Pages;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewProgramPopupPage : PopupPage
    {
        public NewProgramPopupPage()
        {
            InitializeComponent();


            BindingContext = new NewProgramPopupPageModel();

            CloseWhenBackgroundIsClicked = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if(BindingContext is NewProgramPopupPageModel)
            {

                cwNewPopup.pWeeks.IsVisible = true;

                // In this Grid.Children.Add overload, column 0 comes before row 4; this runs on
                // every appearance.
                cwNewPopup.grd.Children.Add(cwNewPopup.pWeeks,0,4);


            }

        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Parent = null;

        }
    }
}
