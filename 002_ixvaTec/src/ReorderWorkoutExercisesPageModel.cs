/*
 * Lets the user reorder a workout's exercises and saves the new order. Init takes the Workout and
 * the base loading runs when the view appears. Each reorder goes through OrderExercise, which
 * moves an item by list position or by shifting DisplayOrder values, renumbers the orders into a
 * gap-free 1..n sequence, writes the mappings back onto Workout and saves it.
 * GetExercisesGroupedAsync then recounts sets, saves again and replaces the bound WorkoutExercises
 * with a copy sorted by DisplayOrder.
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
    public class ReorderWorkoutExercisesPageModel : BaseReorderWorkoutPageModel
    {
        public Workout Workout { get; set; }
        public ObservableCollection<WorkoutExerciseMapping> WorkoutExercises { get; set; }

        /// <summary>
        /// A new Command is built on every read, and running it only switches the page into reorder
        /// mode.
        /// </summary>
        public Command OnReorderClick
        {
            get
            {
                return new Command<WorkoutExerciseMapping>(model =>
                {
                    IsInReOrder = true;
                });
            }
        }
        public ReorderWorkoutExercisesPageModel()
        {
            IsInReOrder = false;
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            await GetInitialData();
        }

        /// <summary>
        /// Keeps the passed Workout, which OrderExercise and GetWorkoutExerciseGroups later read
        /// and save, and shows its name.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            if (initData != null)
            {
                if (initData is Workout workout)
                {
                    Workout = workout;
                }
                this.WorkoutName = ((Workout)initData).name;
            }
        }
        /// <summary>
        /// from and to are 1-based. Without group ordering the item is moved in the list by
        /// position. With group ordering every DisplayOrder between the two shifts by one, and the
        /// items at from take to. Exceptions inside the try are reported with the inputs and not
        /// rethrown.
        /// </summary>
        public override async Task OrderExercise<T>(bool isGroupOrdering, int from, int to, T orderedWorkoutExerciseMapping)
        {
            var cacheRepository = new AkavacheDB();
            try
            {
                if (!isGroupOrdering)
                {
                    // With from=3, to=1 this removes index 2 and reinserts the item at index 0.
                    WorkoutExercises.RemoveAt(from - 1);
                    WorkoutExercises.Insert(to - 1, orderedWorkoutExerciseMapping as WorkoutExerciseMapping ?? throw new InvalidCastException(nameof(orderedWorkoutExerciseMapping)));
                }
                else
                {
                    foreach (var exerciseSetMapping in WorkoutExercises)
                    {
                        // Moving up, e.g. from=4, to=2: orders 2 and 3 become 3 and 4, and the
                        // items at 4 become 2. When from equals to, nothing changes.
                        if (@from > to)
                        {
                            if (exerciseSetMapping.DisplayOrder >= to && exerciseSetMapping.DisplayOrder < @from)
                            {
                                exerciseSetMapping.DisplayOrder += 1;

                            }
                            else if (@from == exerciseSetMapping.DisplayOrder)
                            {
                                exerciseSetMapping.DisplayOrder = to;
                            }
                        }
                        else
                        {
                            // Moving down, e.g. from=2, to=4: orders 3 and 4 become 2 and 3, and
                            // the items at 2 become 4.
                            if (exerciseSetMapping.DisplayOrder > @from && exerciseSetMapping.DisplayOrder <= to)
                            {
                                exerciseSetMapping.DisplayOrder -= 1;
                            }
                            else if (@from == exerciseSetMapping.DisplayOrder)
                            {
                                exerciseSetMapping.DisplayOrder = to;
                            }
                        }
                    }

                }

                // Several exercises can share a DisplayOrder. Renumbering the sorted groups 1, 2,
                // 3 closes gaps and keeps shared orders shared, so orders {1,1,3,5} become
                // {1,1,2,3}.
                var anyWorkoutSetMap = WorkoutExercises.GroupBy(grp => grp.DisplayOrder).Select(grp => new WorkoutExercisesGrouped
                {
                    DisplayOrder = grp.Key,
                    WorkoutExerciseMappings = grp.ToList()
                }).OrderBy(s => s.DisplayOrder).ToList();
                var tempOrder = 1;
                foreach (var item in anyWorkoutSetMap)
                {
                    foreach (var set in item.WorkoutExerciseMappings)
                    {
                        set.DisplayOrder = tempOrder;
                    }

                    tempOrder++;
                }

                // The reordered list goes onto the workout before saving, so the cached copy
                // matches what is shown.
                Workout.workoutExerciseMappings = WorkoutExercises.ToList();
                await cacheRepository.SaveAsync(this.Workout, this.Workout.Key);
                await GetExercisesGroupedAsync(this.Workout.workoutExerciseMappings);
            }
            catch (Exception ex)
            {
                var parameters = new Dictionary<string, object>
                    {
                          { "isGroupOrdering", isGroupOrdering },
                          { "from", from },
                          { "to", to },
                          { "orderedWorkoutExerciseMapping", orderedWorkoutExerciseMapping },
                          { "WorkoutExercises", WorkoutExercises },
                    };
                ExceptionComponent.Report(ex, parameters, Severity.Error);
            }
        }

        public Command CloseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PopPageModel(true, true);
                });
            }
        }

        /// <summary>
        /// Every mapping above displayorderdeleted moves down one, so deleting 2 turns 3 and 4 into
        /// 2 and 3. A value of 0 or less only refreshes, and a workout without mappings is left as
        /// it is.
        /// </summary>
        public override async Task GetWorkoutExerciseGroups(int displayorderdeleted)
        {
            if (this.Workout.workoutExerciseMappings?.Count > 0)
            {
                if (displayorderdeleted > 0)
                {

                    // ToList snapshots the matches before their DisplayOrder values change.
                    foreach (var ex in this.Workout.workoutExerciseMappings.Where(ex => ex.DisplayOrder > displayorderdeleted).ToList())
                    {
                        ex.DisplayOrder -= 1;
                    }
                }
                await GetExercisesGroupedAsync(this.Workout.workoutExerciseMappings);
            }
        }

        /// <summary>
        /// Refreshes each SetCount and saves the workout. It then assigns a sorted copy and raises
        /// the change by hand, because the auto-property raises nothing itself. OrderBy is stable,
        /// so mappings with equal DisplayOrder keep their list order.
        /// </summary>
        private async Task GetExercisesGroupedAsync(List<WorkoutExerciseMapping> dbWorkoutExercises)
        {
            if (dbWorkoutExercises != null && dbWorkoutExercises.Count > 0)
            {
                var cacheRepository = new ixvaTecDB();
                foreach (var exerciseMapping in dbWorkoutExercises)
                {
                    exerciseMapping.SetCount = exerciseMapping.WorkoutSetMappings.Count();


                }
                await cacheRepository.SaveAsync(this.Workout, this.Workout.Key);
                WorkoutExercises = new ObservableCollection<WorkoutExerciseMapping>(dbWorkoutExercises.OrderBy(o => o.DisplayOrder));
                RaisePropertyChanged("WorkoutExercises");
            }
            else
            {
                WorkoutExercises = new ObservableCollection<WorkoutExerciseMapping>();
            }
        }
    }
}
