/*
 * Code-behind that builds its XAML content only on first appearance, sends the back button to the
 * bound model's async back navigation, and clears list selections on each showing.
 */
using Fitness.Shared.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExerciseCategoryPage : ContentPage
    {
        public ExerciseCategoryPageModel vm { get; set; }

        public ExerciseCategoryPage()
        {
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // A BindingContext of another type throws here; the catch reports it and returns
                // false so default back handling runs.
                vm = (ExerciseCategoryPageModel)BindingContext;

                if (vm != null)
                    Device.BeginInvokeOnMainThread(async () => { await vm?.NavigateBackButton(); });

                // True cancels default back navigation, even when no model is bound.
                return true;
            }
            catch (System.Exception ex)
            {
                ex.Report<object>();
                return false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Content == null)
                InitializeComponent();

            if (listExerciseCategories?.SelectedItems?.Count > 0)
                listExerciseCategories?.SelectedItems?.Clear();
        }
    }
}
