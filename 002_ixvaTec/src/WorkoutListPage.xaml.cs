/*
 * Builds the page's XAML lazily on its first appearance, sets the add button's margin from the
 * subscription settings, and clears any list selection each time the page shows. Leaving the page
 * empties every image cache, and the back button is handed to the view model's own navigation.
 */
using Fitness.Shared.Helpers;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using FFImageLoading.Cache;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutListPage : ContentPage
    {
        public bool InitialLoad { get; set; } = false;
        public bool PopupIsActive { get; private set; } = false;

        WorkoutListPageModel vm;

        public WorkoutListPage() { }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            try
            {
                await ImageService.Instance.InvalidateCacheAsync(CacheType.All);
            }
            catch (System.Exception ex)
            {
                Fitness.Shared.Components.ExceptionComponent.Report<object>(ex);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Content stays null until InitializeComponent runs, so the XAML is loaded once, on
            // the first appearance, not in the constructor.
            if (this.Content == null)
            {
                try
                {
                    InitializeComponent();

                    // Subscribed or non-free users get a bottom margin of 50 on the add button;
                    // otherwise it is 10 on every side.
                    if (Settings.IsSubscribed 
                        || Settings.IsFreeVersion == false)
                    {
                        btnAdd.Margin = new Thickness(10, 10, 10, 50);
                    }
                    else
                    {
                        btnAdd.Margin = new Thickness(10);
                    }
                }
                catch (System.Exception ex)
                {
                    Fitness.Shared.Components.ExceptionComponent.Report(ex, "XAML error", this.GetType().Name);
                }
            }

            vm = (WorkoutListPageModel)BindingContext;


            if(this.cwWorkouts?.ListWorkouts?.SelectedItems?.Count > 0)
            {
                this.cwWorkouts?.ListWorkouts?.SelectedItems?.Clear();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                vm = (WorkoutListPageModel)this.BindingContext;

                if (vm != null)
                {
                    // Navigation is queued on the main thread and not awaited, so the method
                    // returns at once.
                    Device.BeginInvokeOnMainThread(async () => { await vm?.NavigateBackButton(); });
                }

                // True stops the platform's default back action; after an exception, false lets
                // the platform handle it.
                return true;
            }
            catch (Exception ex)
            {
                Fitness.Shared.Components.ExceptionComponent.Report(ex, "vm", vm);
                return false;
            }
        }
    }
}
