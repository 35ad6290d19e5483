/*
 * Code-behind for a shared Xamarin.Forms view whose only work is building its XAML-defined layout.
 */
using FreshMvvm;
using Fitness.Shared.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _resetFilters : ContentView
    {
        public _resetFilters()
        {
            // Creates the elements declared in the paired XAML file; without this call the view
            // stays empty.
            InitializeComponent();
        }
    }
}
