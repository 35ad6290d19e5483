/*
 * Lets the user reorder the exercises of a workout log. Init takes the log from navigation data
 * and the data is reloaded each time the view appears. OrderExercise either moves a single item
 * within WorkoutExercises or shifts DisplayOrder values for a group move, then renumbers the
 * groups to consecutive orders from 1, copies the list back into the log, saves it and rebuilds
 * the bound collection. GetWorkoutExerciseGroups closes the gap left by a deleted display order
 * before the same rebuild. CloseCommand pops the page and hands the log back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using ixvaTec.Database;
using Xamarin.Forms;

namespace ixvaTec
{
    public class ReorderWorkoutLogExercisesPageModel : BaseReorderWorkoutPageModel
    {
        public WorkoutLog WorkoutLog { get; set; }
        public ObservableCollection<WorkoutLogExerciseMapping> WorkoutExercises { get; set; }
        public Command OnReorderClick
        {
            get
            {
                return new Command<WorkoutExerciseMapping>((obj) =>
                {
                    // The command only switches the page into reorder mode; its parameter is not
                    // used.
                    IsInReOrder = true;
                });
            }
        }

        public Command CloseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Pops back, returning WorkoutLog as the data for the previous page model.
                    await CoreMethods.PopPageModel(WorkoutLog, false, true);
                });
            }
        }

        public ReorderWorkoutLogExercisesPageModel()
        {
            IsInReOrder = false;
        }

        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Reloading on every appearance runs after Init has already set WorkoutLog.
            await GetInitialData();
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            if (initData != null)
            {
                if (initData is WorkoutLog)
                {
                    WorkoutLog = (WorkoutLog)initData;
                }
                WorkoutName = ((WorkoutLog)initData).name;
            }
        }

        #region Ordering
        /// <summary>
        /// For single moves, from and to are 1-based list positions: moving from 3 to 1 removes
        /// index 2 and inserts the item at index 0.
        /// </summary>
        public async override Task OrderExercise<T>(bool isGroupOrdering, int from, int to, T orderedWorkoutExerciseMapping)
        {
            var db = new AkavacheDB();
            try
            {
                if (!isGroupOrdering)
                {
                    WorkoutExercises.RemoveAt(from - 1);
                    WorkoutExercises.Insert(to - 1, orderedWorkoutExerciseMapping as WorkoutLogExerciseMapping ?? throw new InvalidCastException("orderedWorkoutExerciseMapping"));
                }
                else
                {
                    // For group moves, from and to are DisplayOrder values and items sharing an
                    // order move together: from 5 to 2 turns orders 2–4 into 3–5 and 5 into 2,
                    // while from 2 to 5 turns 3–5 into 2–4 and 2 into 5.
                    foreach (WorkoutLogExerciseMapping workoutExerciseMapping in WorkoutExercises)
                    {
                        if (from > to)
                        {
                            if (to <= workoutExerciseMapping.DisplayOrder && workoutExerciseMapping.DisplayOrder < from)
                            {
                                workoutExerciseMapping.DisplayOrder += 1;
                            }
                            else if (from == workoutExerciseMapping.DisplayOrder)
                            {
                                workoutExerciseMapping.DisplayOrder = to;
                            }
                        }
                        else
                        {
                            if (workoutExerciseMapping.DisplayOrder > from && workoutExerciseMapping.DisplayOrder <= to)
                            {
                                workoutExerciseMapping.DisplayOrder -= 1;
                            }
                            else if (from == workoutExerciseMapping.DisplayOrder)
                            {
                                workoutExerciseMapping.DisplayOrder = to;
                            }
                        }
                    }
                }

                // Grouping by DisplayOrder and numbering the groups 1, 2, 3 removes gaps while
                // keeping shared orders together, e.g. 1, 1, 3, 4 becomes 1, 1, 2, 3.
                var exercises = WorkoutExercises.GroupBy(grp => grp.DisplayOrder)
                                      .Select(grp => new WorkoutLogExercisesGrouped
                                      {
                                          DisplayOrder = grp.Key,
                                          WorkoutExerciseMappings = grp.ToList()
                                      })
                                          .OrderBy(s => s.DisplayOrder).ToList();
                int order = 1;
                foreach (var grp in exercises)
                {
                    foreach (var ex in grp.WorkoutExerciseMappings)
                    {
                        ex.DisplayOrder = order;
                    }
                    order++;
                }
                // The log's mapping list is replaced by the collection's current contents before
                // saving under the log's own key.
                WorkoutLog.workoutLogExerciseMappings = WorkoutExercises.ToList();
                await db.SaveAsync(WorkoutLog, WorkoutLog.Key);
                // The rebuild also refreshes set counts and saves the log a second time through
                // ixvaTecDB.
                await GetExercisesGrouppedAsync(WorkoutLog.workoutLogExerciseMappings);
            }
            catch (Exception ex)
            {
                // Any failure is reported together with the log, and the in-memory changes made
                // before it remain.
                ExceptionComponent.Report(ex, "OrderExercise for WorkoutLogExercises", WorkoutLog);
            }
        }

        public async override Task GetWorkoutExerciseGroups(int displayorderdeleted)
        {
            var db = new AkavacheDB();
            // Exercises after a deleted order move up by one, e.g. deleting order 2 turns 3 and 4
            // into 2 and 3; a value of 0 or less skips the shift and only rebuilds.
            if (WorkoutLog.workoutLogExerciseMappings?.Count > 0)
            {
                if (displayorderdeleted > 0)
                {
                    foreach (var ex in WorkoutLog.workoutLogExerciseMappings.Where(ex => ex.DisplayOrder > displayorderdeleted).ToList())
                        ex.DisplayOrder = ex.DisplayOrder - 1;
                }
                await GetExercisesGrouppedAsync(WorkoutLog.workoutLogExerciseMappings);
            }
        }


        private async Task GetExercisesGrouppedAsync(List<WorkoutLogExerciseMapping> dbWorkoutExercises)
        {
            if (dbWorkoutExercises != null && dbWorkoutExercises.Count > 0)
            {
                var db = new ixvaTecDB(false);
                foreach (var exer in dbWorkoutExercises)
                    exer.SetCount = exer.WorkoutLogSetMappings.Count();

                await db.SaveAsync(WorkoutLog, WorkoutLog.Key);
                // The bound collection is replaced, sorted by DisplayOrder, and the change is
                // raised so the list rebinds.
                WorkoutExercises = new ObservableCollection<WorkoutLogExerciseMapping>(dbWorkoutExercises.OrderBy(o => o.DisplayOrder));
                RaisePropertyChanged("WorkoutExercises");
            }
            else
            {
                WorkoutExercises = new ObservableCollection<WorkoutLogExerciseMapping>();
            }
        }
         
        #endregion
    }
}
