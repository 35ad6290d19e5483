/*
 * Supplies the parameterless constructor of the partial cwExerciseSearch view, which only loads
 * its compiled XAML layout.
 */
using FFImageLoading.Forms;
using ixvaTec.Models;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Plugin.myToolTip;
using Rg.Plugins.Popup.Services;
using Syncfusion.DataSource;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.Kanban;
using Syncfusion.XForms.NavigationDrawer;
using TinyIoC;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class cwExerciseSearch : ContentView
	{
		public cwExerciseSearch ()
		{
			// Named XAML elements stay null until this call builds them, so any setup added here
			// must come after it.
			InitializeComponent ();
		}
	}
}
