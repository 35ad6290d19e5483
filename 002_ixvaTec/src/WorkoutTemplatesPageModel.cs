/*
 * Loads the cached workout templates, optionally narrowed to a goal passed in as SelectedFilters,
 * and routes the template the user picks. Init takes the filters from the navigation data and
 * loads through GetDataAndFilters. GetData fills AllWorkoutTemplates and the bound
 * WorkoutTemplates list, with locked templates last. Setting SelectedItem runs
 * SelectedWorkoutCommand, and where it navigates depends on which page model opened this one.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Components;
using Xamarin.Forms;
using Fitness.Shared.Resx;
using ixvaTec.Database;
using System.Collections.Generic;

namespace ixvaTec
{
    public class WorkoutTemplatesPageModel : BaseWorkoutListPageModel
    {
        Workout selectedItem;

        public SelectedFilters SelectedFilters { get; set; }

        public Workout SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                selectedItem = value;
                // Setting the selection to null only clears it and does not navigate.
                if (selectedItem != null)
                {
                    SelectedWorkoutCommand.Execute(selectedItem);
                }
            }
        }

        public Command<Workout> SelectedWorkoutCommand
        {
            get
            {
                // The getter builds a new Command on every read; the lock check uses the
                // selectedItem field, while the returned value is the command parameter.
                return new Command<Workout>(async (selected) =>
                {
                    // When a schedule or kanban page opened this list, the choice goes back to
                    // that page instead of opening details.
                    if (PreviousPageModel is SchedulePageModel || PreviousPageModel is ProgramLogKanbanPageModel || PreviousPageModel is ProgramKanbanPageModel)
                    {
                        // A null isLocked counts as unlocked.
                        if (selectedItem.isLocked.HasValue && selectedItem.isLocked.Value)
                        {
                            await CoreMethods.PushPageModel<BuyProPageModel>(new BuyProRQ
                            {
                                productid = selectedItem.IAPid,
                                lblTrialMessageVisible = true,
                                BuyWorkoutText = AppRes.BuyProgram,
                                Title = null,
                                workoutId = selectedItem.id
                            }, true);
                        }
                        else
                        {
                            // The caller receives the choice as a one-item list.
                            await CoreMethods.PopPageModel(new List<Workout> { selected });
                        }
                    }
                    else
                    {
                        await CoreMethods.PushPageModel<WorkoutTemplatePageModel>(selected);
                    }
                });
            }
        }

        public WorkoutTemplatesPageModel(INavigation navigation)
        {
            _navigation = navigation;
        }

        public async override void Init(object initData)
        {
            base.Init(initData);

            if (initData != null)
            {
                // A non-SelectedFilters argument yields null through as, leaving no filters.
                SelectedFilters = initData as SelectedFilters;
            }
            try
            {
                await GetDataAndFilters(true, true, SelectedFilters);
                // GetData lists the goal's templates unfiltered; a place passed in is applied here.
                if (SelectedFilters?.Place != null) await FindAsync();
            }
            catch (System.Exception ex)
            {
                ExceptionComponent.Report(ex, "init Workouttemplates crash", "");
            }
        }

        public async override Task GetData()
        {
            using (var context = new ixvaTecDB(true))
            {
                try
                {
                    AllWorkoutTemplates = await context.GetAllCacheWorkoutsAsync();
                      
                    // The lifted comparison is false for a null list, so a null or empty cache
                    // leaves WorkoutTemplates and AssignButton unchanged.
                    if (AllWorkoutTemplates?.Count > 0)
                    {
                        AssignButton = true;
                        //Prefilter by selected goal 
                        if (SelectedFilters?.GoalId > 0)
                        {
                            // A null SelectedFilters makes GoalId > 0 false, so no goal filter
                            // applies; with a goal, program-only workouts are dropped.
                            AllWorkoutTemplates = AllWorkoutTemplates.Where(w => !w.IsProgramOnly && w.Goals.Any(g => g.id == SelectedFilters.GoalId)).ToList();
                        }
                        // Nullable bool sorts null, then false, then true, so unlocked templates
                        // come first and stable ordering keeps cache order within each group.
                        WorkoutTemplates = new ObservableCollection<Workout>(AllWorkoutTemplates.OrderBy(e => e.isLocked));
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionComponent.Report(ex, "AllWorkoutTemplates:", AllWorkoutTemplates);
                }
            }

            // This runs even after a reported failure, counting whatever list is already present.
            TotalCount = WorkoutTemplates != null ? WorkoutTemplates.Count() : 0;

            RaisePropertyChanged("TotalCount");
            RaisePropertyChanged("WorkoutTemplates");
        }

    }
}
