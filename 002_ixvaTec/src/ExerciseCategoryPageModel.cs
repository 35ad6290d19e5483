/*
 * Page model for a list of exercise categories. When the view appears, it loads data only if the
 * inherited category collection is null or empty. Selecting a category pushes the exercise page
 * with that category's id.
 */
using System;
using System.Threading.Tasks;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using FreshMvvm;
using Xamarin.Forms;

namespace ixvaTec
{
    public class ExerciseCategoryPageModel : BaseExercisePageModel
    {
        ExerciseCategory selectedItem;
        public ExerciseCategory SelectedItem
        {
            get{ return selectedItem;}
            set{
                // A null selection is ignored, so clearing the list selection keeps the previous
                // item and does not navigate.
                if(value!=null)
                {
                    selectedItem = value;
                    CoreMethods.PushPageModel<ExercisePageModel>(selectedItem.id);
                }
            }
        }
     
        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            if(ExerciseCategories == null || ExerciseCategories.Count == 0)
            {
                await GetData();
            }
        }

        /// <summary>
        /// Returns true once the inherited category load has been awaited.
        /// </summary>
        protected async Task<bool> GetData()
        {
            await GetExerciseCategories();
            return true;
        }
    }
}
