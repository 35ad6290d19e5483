/*
 * Code-behind for a XAML resource dictionary, compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace ixvaTec.ResDics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SegmentStyles : global::Xamarin.Forms.ResourceDictionary
    {
        public SegmentStyles()
        {
            // Loads the resources declared in the paired XAML.
            this.InitializeComponent();
        }
    }
}
