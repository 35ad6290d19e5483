/*
 * Clears the exercise list's selection whenever the page appears, and on leaving wipes every
 * FFImageLoading cache, reporting any error instead of letting it escape.
 */
using Fitness.Shared.Components;
using FFImageLoading;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExerciseSearchPage : ContentPage
    {
        public ExerciseSearchPageModel vm { get; set; }
        public ExerciseSearchPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // If any link in the chain is null, the comparison is false, so nothing is cleared.
            if (cwExerciseSearch?.ListExercises?.SelectedItems?.Count > 0)
            {
                cwExerciseSearch?.ListExercises?.SelectedItems?.Clear(); 
            }
        }
        protected override async void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                // Awaited inside the try because an exception from an async void method would not
                // reach a caller.
                await ImageService.Instance.InvalidateCacheAsync(FFImageLoading.Cache.CacheType.All);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<object>(ex);
            }

        }
    }
}
