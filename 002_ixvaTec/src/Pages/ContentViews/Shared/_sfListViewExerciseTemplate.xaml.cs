/*
 * Code-behind for a XAML-defined content view, compiled at build time; the constructor only builds
 * its elements.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _sfListViewExerciseTemplate : ContentView
    {
        public _sfListViewExerciseTemplate()
        {
            // Loads the view's XAML, so named elements stay unset until this call returns.
            InitializeComponent();
        }
    }
}
