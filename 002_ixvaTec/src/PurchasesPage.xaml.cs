/*
 * Code-behind for a BaseModalPage subclass whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchasesPage : BaseModalPage
	{
		public PurchasesPage()
		{
			// Loads the XAML-declared layout, so named elements exist only after this call.
			InitializeComponent();
		}
	}
}
