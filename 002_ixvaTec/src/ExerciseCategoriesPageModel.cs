/*
 * Holds the exercise-category step of a multi-step wizard. On init it takes a WizardModal passed
 * in, or loads the one stored in Akavache under the key "WizardModal", and then loads categories
 * through the base class. SaveClick copies the selected categories into that modal, saves it under
 * the same key and moves on to the equipment step. It returns to the root page instead when there
 * is no modal or the save fails.
 */
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using ixvaTec.Database;
using ixvaTec.Database.Akavache;
using System;
using System.Collections.Generic;

namespace ixvaTec
{
    public class ExerciseCategoriesPageModel : BaseExercisePageModel
    {
        public Xamarin.Forms.Command SaveClick { get; set; }
        public WizardModal WizardModal { get; set; }
        public List<ExerciseCategory> SelectedExerciseCategories { get; set; }

        private async System.Threading.Tasks.Task SaveAndNextPage()
        {
            var context = new AkavacheDB();
            if (WizardModal != null)
            {
                WizardModal.ExerciseCategories = SelectedExerciseCategories;
                var success = await context.Save(WizardModal, nameof(WizardModal));
                if (success)
                {
                    await CoreMethods.PushPageModel<EquipmentsPageModel>();
                }
                else
                {
                    await CoreMethods.PopToRoot();
                }
            }
            else
            {
                await CoreMethods.PopToRoot();
            }
        }

        public ExerciseCategoriesPageModel()
        {
            // SaveClick stays disabled while SelectedExerciseCategories is null or empty, because
            // a null list gives a null Count and null > 0 is false.
            SaveClick = new Xamarin.Forms.Command(async () => await SaveAndNextPage(), () =>
            {
                return SelectedExerciseCategories?.Count > 0;
            });
        }

        public override async void Init(object initData)
        {
            base.Init(initData);
            if (initData != null && initData is WizardModal)
            {
                WizardModal = (WizardModal)initData;
            }
            else
            {
                var context = new AkavacheDB();
                WizardModal = await context.Get<WizardModal>(nameof(WizardModal));
            }
            // Categories are loaded only after WizardModal has been set, whichever path supplied
            // it.
            await GetExerciseCategories();
            
        }
    }
}
