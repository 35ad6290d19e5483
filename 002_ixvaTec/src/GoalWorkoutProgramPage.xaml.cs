/*
 * Hosts a workout-template page. Each time the page appears, it clears any selection in its
 * template list. Unless a popup is already active, it then shows an info popup once, storing a
 * seen flag through AkavacheDB. The help button shows the popup again on demand, and leaving the
 * page empties the FFImageLoading memory cache. A separate popup base class sizes MainView from
 * the page width and orientation, and clears its Parent when it disappears.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Resx;
using FreshMvvm;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoalWorkoutProgramPage : ContentPage
    {
        /// <summary>
        /// Becomes true once ShowHelp pushes the popup and is never set back to false here, so
        /// later appearances skip ShowHelp entirely.
        /// </summary>
        public bool PopupIsActive { get; set; }
        public bool InitialLoad { get; set; }
        public GoalWorkoutProgramPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex) { ExceptionComponent.Report(ex, "XAML error", GetType().Name, Severity.Error); }
        }

        protected async override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                // Drops decoded images held in memory when the page leaves the screen; only the
                // memory cache is invalidated.
                await FFImageLoading.ImageService.Instance.InvalidateCacheAsync(FFImageLoading.Cache.CacheType.Memory);
            }
            catch (Exception ex) { ExceptionComponent.Report<object>(ex, null, null, Severity.Error); }

        }



        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                if (this.cwWorkoutTemplates?.ListWorkouts != null)
                {
                    // Clearing on return leaves no template shown as still selected.
                    if (this.cwWorkoutTemplates?.ListWorkouts?.SelectedItems?.Count > 0)
                    {
                        this.cwWorkoutTemplates?.ListWorkouts?.SelectedItems?.Clear();
                    }
                }
               
                if (!PopupIsActive)
                {
                    await ShowHelp(false);
                }


            }
            catch (Exception ex) { ExceptionComponent.Report<object>(ex, null, null, Severity.Error); }
        }
        async System.Threading.Tasks.Task ShowHelp(bool Show = false)
        {
            AkavacheDB data = new AkavacheDB();
            Fitness.Shared.Database.Model.InfoPopup pupup = await data.GetInfoPopupAsync();
            // Runs on the first visit, when the stored flag is still false, or when the help
            // button forces it. The flag is saved as true before the push, so a failing push still
            // counts as seen.
            if (!pupup.WorkoutTemplates || Show)
            {
                PopupIsActive = true;
                pupup.WorkoutTemplates = true;
                await data.Save(pupup, "InfoPopup", true);
                var txt = "* " + AppRes.InfoSwipeToSchedule;
                await PopupEssentials.PromptDialogs.PushNewPopup(new InfoPopupPage(null, AppRes.InfoFilters, null, null, txt), Navigation);
                PopupIsActive = true;
            }
        }
        private async void btnHelp_Clicked(object sender, System.EventArgs e)
        {
            await ShowHelp(true);
        }
    }
    public class BasePopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public View MainView { get; set; }

        public double WidthRatio { get; set; } = 0.8;
        public double HeightRatio { get; set; } = 0.9;

        public bool? IsVertical { get; set; }
        public void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Portrait with IsVertical null or false uses WidthRatio of the width, e.g. 400
                // gives 320; landscape with null or true halves that, e.g. 800 gives 320.
                if (Height > Width && (IsVertical == null || (bool)IsVertical == false))
                    MainView.WidthRequest = Width * WidthRatio;
                else if (Height < Width && (IsVertical == null || (bool)IsVertical == true))
                    MainView.WidthRequest = Width * WidthRatio / 2;
               
            }
            catch (Exception ex) { ExceptionComponent.Report(ex, "IsVertical:", IsVertical, Severity.Error); }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Detaches the popup from its former container each time it closes.
            Parent = null;
        }

    }
}
