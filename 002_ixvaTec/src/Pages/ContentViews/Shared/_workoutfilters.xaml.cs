/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _workoutfilters : ContentView
    {
        public _workoutfilters()
        {
            // Builds the child elements declared in the paired XAML.
            InitializeComponent();
        }
    }
}
