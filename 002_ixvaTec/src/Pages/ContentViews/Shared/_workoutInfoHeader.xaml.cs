/*
 * Reusable content view with no logic of its own; the constructor only builds its XAML layout,
 * which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{   [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _workoutInfoHeader : ContentView
    {
        public _workoutInfoHeader()
        {
            InitializeComponent();
        }
    }
}
