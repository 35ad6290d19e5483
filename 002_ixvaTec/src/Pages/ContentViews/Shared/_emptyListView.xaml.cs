/*
 * Code-behind for a XAML-defined content view that adds no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _emptyListView : ContentView
    {
        public _emptyListView()
        {
            // Builds the controls declared in the compiled XAML, so nothing from the markup exists
            // before this call.
            InitializeComponent();
        }
    }
}
