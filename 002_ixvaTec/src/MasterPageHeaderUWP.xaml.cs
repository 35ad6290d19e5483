/*
 * Code-behind for a XAML-defined Xamarin.Forms view; its constructor only loads the compiled
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MasterPageHeaderUWP : ContentView
	{
        public MasterPageHeaderUWP ()
		{
			InitializeComponent ();
		}
	}
}
