/*
 * Code-behind for a reusable content view whose layout comes entirely from its compiled XAML.
 */
using Fitness.Shared.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class _showMoreTemplate : ContentView
	{
		public _showMoreTemplate ()
		{
			// Builds the elements declared in the XAML.
			InitializeComponent ();
		}
	}
}
