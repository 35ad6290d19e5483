/*
 * Xamarin.Forms content view whose layout is defined in XAML, which is compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _InfoView : ContentView
    {
        public _InfoView()
        {
            // Builds the XAML-declared children; any code that uses them must come after this
            // call.
            InitializeComponent();
        }
    }
}
