/*
 * Code-behind for a second XAML-defined content view, also with no added behaviour.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _filtersCommon : ContentView
    {
        public _filtersCommon()
        {
            // Loads the compiled XAML markup that defines this view's whole layout.
            InitializeComponent();
        }
    }
}
