/*
 * Reusable Xamarin.Forms view whose layout comes from its paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _workoutTemplate : ContentView
    {
        public _workoutTemplate()
        {
            // Builds the XAML-defined children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
