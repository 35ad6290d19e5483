/*
 * Code-behind for a Xamarin.Forms content view whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _lockView : ContentView
    {
        public _lockView()
        {
            InitializeComponent();
        }
    }
}
