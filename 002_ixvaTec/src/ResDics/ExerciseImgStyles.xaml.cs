/*
 * Code-behind for a resource dictionary whose XAML is compiled and loaded at construction.
 */
namespace ixvaTec.ResDics
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExerciseImgStyles : ResourceDictionary
	{
		public ExerciseImgStyles ()
		{
			// Without this call, none of the XAML-defined resources are added.
			InitializeComponent ();
		}
	}
}
