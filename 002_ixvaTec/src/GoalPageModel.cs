/*
 * Wizard step where the user picks a training goal. Init uses the WizardModal passed by the
 * previous step or, without one, reads it from the cache under the "WizardModal" key, and picks
 * images by gender. Both commands store the chosen goal, track an event, save the model under the
 * same key and push the exercise categories page with it. If the model is missing or the save
 * fails, navigation returns to the root instead.
 */
using System;
using System.Threading.Tasks;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Components;
using FreshMvvm;
using ixvaTec.Database.Akavache;
using Xamarin.Forms;

namespace ixvaTec
{
    public class GoalPageModel : FreshBasePageModel
    {
        public WizardModal WizardModal { get; set; }
        public string BuildMuscleImage { get; set; }
        public string LoseFatImage { get; set; }
        public Command BuildMuscleCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await SaveAndNextPage(true);
                });
            }
        }
        public Command LoseFatCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await SaveAndNextPage(false);
                });
            }
        }

        public async override void Init(object initData)
        {
            base.Init(initData);
            WizardModal modal = initData as WizardModal;
            if (modal != null)
            {
                WizardModal = modal;
            }
            else
            {
                var db = new AkavacheDB();
                var wzModel = await db.Get<WizardModal>("WizardModal");
                WizardModal = wzModel;
            }

            // With no model from either source, both goal commands will later fall back to the
            // root page.
            if (WizardModal == null)
                return;

            // GenderId 1 selects the male images; any other value, including 0 on a fresh model,
            // selects the female ones. If the cache read returned null, the images stay unset.
            BuildMuscleImage = WizardModal.GenderId == 1 ? "buildmuscleman.jpg" : "buildmusclewoman.jpg";
            LoseFatImage = WizardModal.GenderId == 1 ? "loseweightman.jpg" : "loseweightwoman.jpg";
        }

        private async Task SaveAndNextPage(bool isBuildMuscle)
        {
            var db = new AkavacheDB();
            if (WizardModal != null)
            {
                // The goal is stored as the text "BuildMuscle" or "LoseFat".
                WizardModal.Goal = isBuildMuscle ? "BuildMuscle" : "LoseFat"; ;
                EventComponent.TrackEvent("Goal-Wizard", "Goal", WizardModal.Goal);
                // The same model object is passed forward, so the next step sees the goal without
                // reading the cache again.
                if (await db.Save(WizardModal, "WizardModal"))
                    await CoreMethods.PushPageModel<ExerciseCategoriesPageModel>(WizardModal);
                else
                    await CoreMethods.PopToRoot();
            }
            else
                await CoreMethods.PopToRoot();
        }
    }
}
