/*
 * Popup page that filters an exercise search by a rating range. The constructor sets the binding
 * context, and the view model is cast from it lazily, either on appearing or in the first handler
 * that needs it, so each handler still works if it fires before OnAppearing. Slider changes and
 * the reset tap write the rating bounds into the view model and then start its search.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PopupEssentials;
using Rg.Plugins.Popup.Pages;
using XFNumericUpDownEntry.Shared;
using ixvaTec;
using Fitness.Shared.Components;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterExercisesPopupPage : PopupPage
    {
        public BaseExerciseSearchPageModel ViewModel { get; set; }

        public FilterExercisesPopupPage(object bindingContext)
        {
            InitializeComponent();
            // On UWP the filter panel gets a silver background, while other platforms keep the
            // XAML default.
            if (Device.RuntimePlatform == "UWP")
                slFilters.BackgroundColor = Color.Silver;
            BindingContext = bindingContext;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Binding at OnAppearing
            if (ViewModel == null)
                ViewModel = (BaseExerciseSearchPageModel)BindingContext;

            // Initial filters are reloaded each time the popup appears, not only the first time.
            ViewModel.LoadInitialFilters(null, false);
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.Parent = null;
        }
        private void RangeSlider_RangeChanging(object sender, Syncfusion.SfRangeSlider.XForms.RangeEventArgs e)
        {
            // Binding if not initialized in OnAppearing
            if (ViewModel == null)
                ViewModel = (BaseExerciseSearchPageModel)BindingContext;

            // A lower bound below zero, or an upper bound of zero or less, is never copied to the
            // view model, so such a value keeps the previous one there.
            if (e.Start >= 0)
                ViewModel.RatingFrom = e.Start;
            if (e.End > 0)
                ViewModel.RatingTo = e.End;

            // The search reruns on every RangeChanging event.
            ViewModel.FindAsync();
        }
        private void Reset_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Binding if not initialized in OnAppearing
                if (ViewModel == null)
                    ViewModel = (BaseExerciseSearchPageModel)BindingContext;

                // Chained assignments give the slider and the view model the same bounds, so reset
                // restores the full 0 to 5 range in both. Any exception is reported with the
                // slider as context and is not rethrown.
                RangeSlider.RangeStart = ViewModel.RatingFrom = 0;
                RangeSlider.RangeEnd = ViewModel.RatingTo = 5;
                ViewModel.FindAsync();
            }
            catch (Exception ex)
            { ex.Report("rangeSlider", RangeSlider, Severity.MediumPriority); }
        }
        private void FilterExercisesPopupPage_OnSizeChanged(object sender, EventArgs e)
        {
            // Keeps the main grid at two thirds of the page width, so a page 600 wide requests a
            // grid 400 wide.
            GridMain.WidthRequest = Width * 2 / 3;
        }
    }
}
