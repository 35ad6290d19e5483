/*
 * Code-behind for a reusable Xamarin.Forms content view whose XAML layout is compiled ahead of
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _exerciseDetailHeader : ContentView
    {
        public _exerciseDetailHeader()
        {
            // Builds the XAML-declared children; named elements are null before this call.
            InitializeComponent();
        }
    }
}
