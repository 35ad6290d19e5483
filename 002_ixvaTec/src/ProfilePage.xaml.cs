/*
 * Modal page whose constructor builds its layout from the page's compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfilePage : BaseModalPage
	{
		public ProfilePage ()
		{
			// Creates the XAML-declared elements, so later code in the page can use them.
			InitializeComponent ();
		}
	}
}
