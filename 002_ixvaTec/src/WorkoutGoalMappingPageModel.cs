/*
 * Page model for a goal list that leads into the workout templates. On first appearance it loads
 * goals from ixvaTecDB, sorts them by id and puts an "All" entry with id 0 at the top. Setting
 * SelectedGoal runs GoalSelected, which sends a tag and an event with the goal name and then opens
 * WorkoutTemplatesPageModel. It passes a goal filter for positive ids and no filter for "All".
 * Other commands push the template or workout list pages, or open the templates filtered to home
 * workouts.
 */
using FreshMvvm;
using Fitness.Shared.Database.Model;
using ixvaTec.Database;
using ixvaTec.Components;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Fitness.Shared.Database;
using Fitness.Shared.Resx;
using Fitness.Shared.Components;

namespace ixvaTec
{
    public class WorkoutGoalMappingPageModel : BaseNewPageModel
    {
        #region Properties

        public ObservableCollection<Goal> Goals { get; set; }

        private Goal selectedGoal;

        public Goal SelectedGoal
        {
            get { return selectedGoal; }
            set
            {
                // A null assignment is ignored, so clearing the list selection does not navigate.
                // Every non-null assignment runs the command, even for the goal already selected.
                if (value != null)
                {
                    selectedGoal = value;
                    GoalSelected.Execute(selectedGoal);
                }
            }
        }
        #endregion

        #region Constructor
        public WorkoutGoalMappingPageModel()
        {
        }
        #endregion

        #region Overridden Methods
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Goals load only when the list is missing or empty, so returning to the page keeps
            // the loaded list.
            if (Goals == null || Goals.Count == 0)
            {
                await GetGoals();
            }
        }
        #endregion

        #region Methods
        public async Task GetGoals()
        {
            ixvaTecDB ixvaTecDB11 = new ixvaTecDB(true);
            try
            {
                var goals = await ixvaTecDB11.GetAllGoalsAsync(false);
                Goal all = new Goal() { id = 0, name = AppRes.All, imageurl = "resource://ixvaTec.Images.Icons.all.svg" };
                // With no goals from the database and no earlier list, Goals stays null. The "All"
                // entry is then not added either.
                if ((goals != null) && (goals.Count > 0))
                {
                    Goals = new ObservableCollection<Goal>(goals.OrderBy(e => e.id));
                }
                Goals?.Insert(0, all);
                RaisePropertyChanged("Goals");
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<string>(ex);
            }
        }
        #endregion

        #region Commands

        public Command<Goal> GoalSelected => new Command<Goal>(async (goal) =>
        {
            UserComponent.SendTag("Goal", goal.name);
            EventComponent.TrackEvent(goal.name);
            await GetWorkouts(goalId: goal.id);
        });

        public Command WorkoutTemplatesCommand => new Command(async () =>
        {
            await CoreMethods.PushPageModel<WorkoutTemplatesPageModel>(true);
        });

        public Command ixvaTecsCommand => new Command(async () =>
        {
            await CoreMethods.PushPageModel<WorkoutListPageModel>(true);
        });

        /// <summary>
        /// With no previous page model, the page is a root page, so the app switches to the main
        /// page. Otherwise it pops back with animation.
        /// </summary>
        public async Task NavigateBackButton()
        {
            if (PreviousPageModel == null)
            {
                await CoreMethods.SwitchSelectedMaster<MainPageModel>();
            }
            else
            {
                await CoreMethods.PopPageModel(modal: false, animate: true);
            }
        }

        /// <summary>
        /// Example: goal 3 with no place pushes the templates with GoalId 3. The "All" goal, id 0,
        /// fails the positive test and pushes the unfiltered page.
        /// </summary>
        async Task GetWorkouts(int? goalId = null, int? placeId = null)
        {
            var Filters = new SelectedFilters();
            // A positive goal id or a place id pushes filters; otherwise the template page
            // is pushed unfiltered.
            if ((goalId != null && goalId > 0) || placeId != null)
            {
                if (goalId != null && goalId > 0)
                {
                    Filters.GoalId = goalId.Value;
                }
                if (placeId != null)
                {
                    Filters.Place = new Place() { id = placeId.Value };
                }
                await CoreMethods.PushPageModel<WorkoutTemplatesPageModel>(Filters, false, true);
                return;
            }

            await CoreMethods.PushPageModel<WorkoutTemplatesPageModel>(true);
        }

        public Command HomeWorkoutsCommand => new Command(async () =>
        {
            // Home has place id 2 in the place lists; this call pushes the templates
            // filtered by that place.
            int? _placeId = 2;
            await GetWorkouts(placeId: _placeId);
        });

        #endregion
    }
}
