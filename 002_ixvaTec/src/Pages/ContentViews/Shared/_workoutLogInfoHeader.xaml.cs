/*
 * Reusable content view whose only behavior is building its build-time-compiled XAML layout when
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{   [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _workoutLogInfoHeader : ContentView
    {
        public _workoutLogInfoHeader()
        {
            InitializeComponent();
        }
    }
}
