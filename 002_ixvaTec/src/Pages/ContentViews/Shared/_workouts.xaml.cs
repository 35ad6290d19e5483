/*
 * Code-behind for a shared Xamarin.Forms view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _workouts : ContentView
    {
        public _workouts()
        {
            // Builds the XAML-declared children; omitting this call leaves the view empty.
            InitializeComponent();
        }
    }
}
