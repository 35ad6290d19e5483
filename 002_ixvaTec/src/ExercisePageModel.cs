/*
 * Lists the exercises of one category and opens the detail page for a picked one. Init takes the
 * category id, and a background task loads the matching exercises from ixvaTecDB into Exercises
 * and raises its change notice. Setting SelectedItem pushes ExerciseDetailPageModel with that
 * exercise's id.
 */
using Akavache;
using Fitness.Shared.Database.Model;
using ixvaTec.Database;
using ixvaTec.Pages;
using FreshMvvm;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Fitness.Shared.Components;
using Xamarin.Forms.Shapes;

namespace ixvaTec
{
    public class ExercisePageModel : BaseExercisePageModel
    {
        #region Properties
        public List<Exercise> Exercises { get; set; }

        Exercise selectedItem;
        public Exercise SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                // A null selection is ignored, so it neither clears the stored item nor navigates.
                if (value != null)
                {
                    selectedItem = value;
                    CoreMethods.PushPageModel<ExerciseDetailPageModel>(selectedItem.id);

                }

            }
        }
        #endregion
        // Methods
        #region "Public Methods"

        public override void Init(object initData)
        {
            base.Init(initData);
            if (initData != null)
            {
                // initData must be a boxed Int32; any other non-null type throws
                // InvalidCastException here.
                this.ExerciseCategoryId = (Int32)initData;
                // GetData runs off the calling thread, so Init returns before the exercises arrive
                // and the view learns of them only through the change notice.
                Task.Run(() => GetData());
            }
        }
        protected async Task<bool> GetData()
        {
            // Ids of zero or below load nothing, leaving Exercises as it was.
            if (this.ExerciseCategoryId > 0)
            {
                ixvaTecDB db = new ixvaTecDB();
                var data = await db.GetExerciseByCategoryIdAsync(this.ExerciseCategoryId);

                Exercises = data;
                RaisePropertyChanged("Exercises");
                
            }
            return true;

        }
        #endregion

    }


}
