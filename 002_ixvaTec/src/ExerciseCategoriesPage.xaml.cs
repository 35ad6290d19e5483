/*
 * Code-behind for step four of five that copies list selection changes into the bound page model's
 * selected exercise categories, then makes the save command check again whether it can run.
 */
using System.Collections.Generic;
using Fitness.Shared.Database.Model;
using FreshMvvm;
using FFImageLoading.Svg.Forms;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExerciseCategoriesPage : ContentPage
    {
        public ExerciseCategoriesPage()
        {
            InitializeComponent();
            Title = Fitness.Shared.Resx.AppRes.Step + " 4/5";
        }

        private void listExerciseCategories_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            // The view model is read from BindingContext again on each event; the cast throws if
            // the context is another type.
            vm =(ExerciseCategoriesPageModel) BindingContext;

            if (vm.SelectedExerciseCategories == null)
            {
                vm.SelectedExerciseCategories = new List<ExerciseCategory>();
            }
            
            // Only the first added or removed item of each event is copied.
            if (e.AddedItems?.Count > 0)
            {
                vm.SelectedExerciseCategories.Add(e.AddedItems[0] as ExerciseCategory);
            }
            
            if (e.RemovedItems?.Count > 0)
            {
                vm.SelectedExerciseCategories.Remove(e.RemovedItems[0] as ExerciseCategory);
            }
            // The save command re-checks whether it can run against the updated list.
            vm.SaveClick.ChangeCanExecute();
        }

        public ExerciseCategoriesPageModel vm { get; set; }
    }
}
