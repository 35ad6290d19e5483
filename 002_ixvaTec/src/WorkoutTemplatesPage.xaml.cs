/*
 * Shows the workout templates page and its help popup. On appearing it clears any list selection
 * and, unless PopupIsActive is set, checks a flag stored through AkavacheDB so the popup appears
 * on the first visit only. The help button shows the popup whatever the flag says. On disappearing
 * it empties FFImageLoading's memory cache. Errors are reported through ExceptionComponent and not
 * rethrown.
 */
using PopupEssentials;
using FreshMvvm;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Helpers;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Akavache;
using FFImageLoading.Transformations;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutTemplatesPage : ContentPage
    {
        /// <summary>
        /// When true, OnAppearing skips the help check; ShowHelp sets it before pushing the popup.
        /// </summary>
        public bool PopupIsActive { get; set; }
        public bool InitialLoad { get; set; }
        public WorkoutTemplatesPage()
        {
			try 
			{
	            InitializeComponent();
			}
			catch (Exception e)
			{
				ExceptionComponent.Report(e, "XAML error", GetType().Name);
			}
		}

        protected override async void OnDisappearing()
        {
			try
			{			
				base.OnDisappearing();
				await FFImageLoading.ImageService.Instance.InvalidateCacheAsync(FFImageLoading.Cache.CacheType.Memory);
			}
			catch (Exception e)
			{
				ExceptionComponent.Report<object>(e);
			}
		}
		
		protected override async void OnAppearing()
		{
			try {
				base.OnAppearing();
				if (this.cwWorkoutTemplates?.ListWorkouts != null)
				{
					// Clearing the selection means no template stays highlighted when the page is
					// shown again.
					if( this.cwWorkoutTemplates?.ListWorkouts?.SelectedItems?.Count > 0)
					{
						this.cwWorkoutTemplates?.ListWorkouts?.SelectedItems?.Clear();
					}
				}

				if (!PopupIsActive) 
				{
					await ShowHelp(false);
				}
			}
			catch (Exception e)
			{
				ExceptionComponent.Report<object>(e);
			}
		}

		async Task ShowHelp(bool Show = false)
		{
			var db = new Fitness.Shared.Database.AkavacheDB();

			var d = await db.GetInfoPopupAsync();
			// A false flag means the first visit. The flag is saved as true before the popup is
			// pushed, so later automatic checks skip it.
			if(d.WorkoutTemplates == false || Show == true)
			{
				PopupIsActive = true;
				d.WorkoutTemplates = true;
				await db.Save(d, "InfoPopup");

				var info2 = "* " + Fitness.Shared.Resx.AppRes.InfoSwipeToSchedule;

				await PopupEssentials.PromptDialogs.PushNewPopup(new InfoPopupPage(null, Fitness.Shared.Resx.AppRes.InfoFilters, null, null, info2), Navigation);
				PopupIsActive = true;
			}
		}

		/// <summary>
		/// Passing true shows the popup even after the first-visit flag is set.
		/// </summary>
		private async void btnHelp_Clicked(object sender, EventArgs e)
		{
			await ShowHelp(true);
		}
	}
}
