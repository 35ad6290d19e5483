/*
 * Code-behind for a XAML resource dictionary that imports PancakeView; its constructor loads the
 * compiled markup through InitializeComponent.
 */
using Xamarin.Forms.PancakeView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.ResDics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GradientStyles : ResourceDictionary
    {
        public GradientStyles()
        {
			InitializeComponent();
		}
    }
}
