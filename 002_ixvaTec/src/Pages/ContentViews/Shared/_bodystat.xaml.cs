/*
 * Code-behind for a Xamarin.Forms content view whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _bodystat : ContentView
    {
        public _bodystat()
        {
            // Builds the child elements declared in the XAML; they don't exist before this call.
            InitializeComponent();
        }
    }
}
