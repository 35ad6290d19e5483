/*
 * Code-behind for a Xamarin.Forms ContentView whose compiled XAML layout is built when the
 * constructor runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _workoutGroupHeader : ContentView
    {
        public _workoutGroupHeader()
        {
            InitializeComponent();
        }
    }
}
