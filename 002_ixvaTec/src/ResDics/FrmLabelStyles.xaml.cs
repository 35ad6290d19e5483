/*
 * Code-behind for a XAML resource dictionary; its constructor loads the compiled markup through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.ResDics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmLabelStyles : ResourceDictionary
    {
        public FrmLabelStyles()
        {
			InitializeComponent();
		}
    }
}
