/*
 * Loads the XAML layout for a body-stats view and, for a Turkish culture, sets the shared percent
 * formats to pattern 0, which in .NET puts the number before the percent sign ("n %", "-n %").
 */
using System.CodeDom.Compiler;
using Xamarin.Forms.Xaml;

using Fitness.Shared.Helpers;
using Xamarin.Forms;
using ixvaTec.Pages.ContentViews.Shared;
using Xamarin.Forms;
using FreshMvvm;
using Fitness.Shared.Components;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class cwBodyStatsPage : ContentView
	{
		/// <summary>
		/// Never assigned here, so it stays null until set from outside.
		/// </summary>
		public BodyStatsMainPageModel vm { get; set; }

		public cwBodyStatsPage ()
		{
			try
			{
                InitializeComponent();

                // Writes to the culture object held by Settings, so any later formatting that uses
                // it changes too.
                if (Settings.CurrentCultureInfo.Name == "tr-TR")
                {
                    Settings.CurrentCultureInfo.NumberFormat.PercentNegativePattern = 0;
                    Settings.CurrentCultureInfo.NumberFormat.PercentPositivePattern = 0;
                }
            }
			catch (System.Exception ex)
			{
				// Errors are reported, not rethrown, so the view can still be built without its
				// layout.
				ExceptionComponent.Report<object>(ex);
            }
		}
	}
}
