using Fitness.Shared.Resx;
using Xamarin.Forms;

namespace ixvaTec.Pages.ContentViews.Shared
{
    // Cancel and Save of a popup form, bound to the page model's CancelCmd and SaveCmd.
    public class _saveCancelButtons : ContentView
    {
        public _saveCancelButtons()
        {
            var cancel = new Button { Text = AppRes.Cancel, HorizontalOptions = LayoutOptions.FillAndExpand };
            cancel.SetBinding(Button.CommandProperty, "CancelCmd");
            var save = new Button { Text = AppRes.Save, HorizontalOptions = LayoutOptions.FillAndExpand };
            save.SetBinding(Button.CommandProperty, "SaveCmd");
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { cancel, save } };
        }
    }
}
