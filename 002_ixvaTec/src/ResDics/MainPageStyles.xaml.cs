/*
 * Code-behind for a XAML resource dictionary compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace ixvaTec.ResDics {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class MainPageStyles : Xamarin.Forms.ResourceDictionary { public MainPageStyles() {
			// Loads the dictionary's entries from its XAML markup.
			this.InitializeComponent ();
		}
	}
}
