/*
 * Shared page-model logic for exercise screens. It offers commands to open exercise search and
 * exercise creation, and a back navigation that falls back to the main master page. It also loads
 * exercise categories from the database behind a loading dialog. The categories are sorted, their
 * image names are turned into embedded resource URIs, and bindings are then notified.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database.Model;
using ixvaTec.Database;
using ixvaTec.Components;
using ixvaTec.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Helpers;
using PopupEssentials;
using Xamarin.Forms;

namespace ixvaTec
{
    public class BaseExercisePageModel : BaseModalPageModel
    {
        public int ExerciseCategoryId { get; set; }

        public Command SearchClick => new Command(async () => await CoreMethods.PushPageModel<ExerciseSearchPageModel>(true));

        public Command CreateExerciseCommand => new Command(async () =>
        {
            EventComponent.TrackEvent(nameof(CreateExerciseCommand));
            // Creation only opens when the license check passes; otherwise the purchase page
            // opens. A positive ExerciseCategoryId pre-fills the new exercise's category, and zero
            // passes null.
            if (await LicenseComponent.CheckIfTrialAndReturnMessage(type: PageType.pagename.Exercise))
                await CoreMethods.PushPageModel<CreateExercisePageModel>(ExerciseCategoryId > 0 ? new Exercise
                {
                    ExerciseCategoryid = ExerciseCategoryId
                } : null, true, true);
            else
                await CoreMethods.PushPageModel<BuyProPageModel>(null, true, true);
        });

        public async Task NavigateBackButton()
        {
            try
            {
                // With no previous page model there is nothing to pop, so the main master page is
                // selected instead.
                if (PreviousPageModel == null)
                    await CoreMethods.SwitchSelectedMaster<MainPageModel>();
                else await CoreMethods.PopPageModel(false, true);
            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e);
            }
        }

        public List<ExerciseCategory> ExerciseCategories { get; set; }

        public async Task GetExerciseCategories()
        {
            using (await Dialogs.Create(Fitness.Shared.Resx.AppRes.Loading))
            {
                try
                {
                    ixvaTecDB data = new ixvaTecDB();
                    List<ExerciseCategory> lists = await data.GetAllExerciseCategoriesAsync();
                    // A null or empty result leaves the currently held categories unchanged.
                    if (lists?.Count > 0)
                    {
                        // Descending on the flag puts big-muscle categories first, then the rest
                        // alphabetically by name.
                        ExerciseCategories = lists.OrderByDescending(e => e.IsBigMuscle).ThenBy(e => e.name).ToList();
                    }
                    ExerciseCategories = ExerciseCategories?.Select(e =>
                    {
                        e.imageurl = "resource://ixvaTec.Images.Categories." + e.imageurl;
                        return e;
                    }).ToList();
                    // The property is auto-implemented and raises nothing itself, so bindings are
                    // notified here.
                    RaisePropertyChanged(nameof(ExerciseCategories));
                }
                catch (Exception e)
                {
                    ExceptionComponent.Report(e);
                }
            }
        }
    }
}
