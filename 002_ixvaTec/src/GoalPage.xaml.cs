/*
 * A XAML-compiled page that builds its markup, then titles itself as step three of five.
 */
using FFImageLoading.Forms;
using Fitness.Shared.Resx;
using ixvaTec.Helpers.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GoalPage : ContentPage
	{
		public GoalPage ()
		{
			InitializeComponent ();
            // Joins the localized step label with a hard-coded " 3/5".
            this.Title = AppRes.Step + " 3/5";
		}
	}


}
