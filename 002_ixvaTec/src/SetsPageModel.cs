/*
 * Edits the sets of a workout's current exercises and shows them as one list ordered by set
 * number, so a superset keeps each set number across all its exercises. Init takes the Workout,
 * picks the mappings marked IsCurrent and calls GetExerciseSets, which merges their sets into
 * WorkoutSetMappings. Adding, reusing, moving, deleting or timing a set changes the sets inside
 * those mappings and saves the whole Workout to Akavache under its Key. Every edit but rest time
 * then calls GetExerciseSets to rebuild the list. Save and Cancel leave the page.
 */
using Akavache;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Resx;
using FreshMvvm;
using ixvaTec.Database;
using ixvaTec.Pages;
using PopupEssentials;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    public class SetsPageModel : BaseSetsPageModel
    {
        /// <summary>
        /// This is the flat list bound to the view. GetExerciseSets rebuilds it rather than editing
        /// it in place.
        /// </summary>
        private ObservableCollection<WorkoutSetMapping> workoutSetMappings;
        public ObservableCollection<WorkoutSetMapping> WorkoutSetMappings
        {
            get
            {
                // Created on first read, so bindings get an empty list instead of null.
                if (workoutSetMappings == null)
                {
                    workoutSetMappings = new ObservableCollection<WorkoutSetMapping>();

                }
                return workoutSetMappings;

            }
            set
            {
                // Null is ignored; any other value replaces the list and raises the change notice.
                if (value != null)
                {
                    workoutSetMappings = value;
                    workoutSetMappings.OrderBy(s => s.SetNumber).ToList();

                    RaisePropertyChanged("WorkoutSetMappings");
                }

            }

        }

        public Command RestTimeCommand
        {
            get
            {
                return new Command<WorkoutSetMapping>(async (selected) =>
                {
                    var restTime = await GetRestTime();
                    // A negative value from GetRestTime means no time was chosen, so nothing
                    // changes or is saved.
                    if (restTime < 0)
                        return;
                    selected.RestTimeInSecs = restTime;
                    // Only the rest time changes, so the list isn't rebuilt; the Workout is stored
                    // again under its Key.
                    using (AkavacheDB database = new AkavacheDB())
                    {
                        await database.Save<Workout>(this.Workout, this.Workout.Key);
                    }

                });
            }
        }
        /// <summary>
        /// More than one current mapping makes a superset, and every set edit loops over all of
        /// them so each exercise gets the same change.
        /// </summary>
        public List<WorkoutExerciseMapping> ActiveWorkoutExerciseMappings { get; set; }
        public Command ShowExercisesCommand
        {
            get
            {
                // Inserted is false while ShowExercises runs, and the can-execute check returns
                // it.
                return new Command(async () =>
               {
                   Inserted = false;
                   await ShowExercises();
                   Inserted = true;

               }, () =>
               {
                   return Inserted;
               });
            }
        }
        public override async Task<bool> CreateSets()
        {

            // Each current exercise gets one new set of type id 1. The number comes from the
            // displayed list, which the loop doesn't change, so all exercises get the same one:
            // with sets 1 to 3 shown, each gets set 4; with none, set 1.
            foreach (var mapping in ActiveWorkoutExerciseMappings)
            {
                mapping.WorkoutSetMappings.Add(new WorkoutSetMapping()
                {
                    SetTypeId = 1,
                    SetNumber = WorkoutSetMappings?.Count > 0 ? WorkoutSetMappings.Max(w => w.SetNumber) + 1 : 1
                });
            }
            var result = await new AkavacheDB().SaveAsync<Workout>(this.Workout, this.Workout.Key);
            GetExerciseSets();
            return result;
        }
        async Task<bool> ShowExercises()
        {
            WorkoutExerciseMapping workoutExerciseMapping;
            try
            {
                // With several exercises the user picks one by name from an action sheet; a reply
                // matching no name, such as cancel, leaves the mapping null and no page opens.
                if (ActiveWorkoutExerciseMappings.Count > 1)
                {
                    List<string> s = new List<string>();
                    foreach (var mapping in ActiveWorkoutExerciseMappings)
                    {
                        s.Add(mapping.exercise.name);
                    }
                    var button0 = await CoreMethods.DisplayActionSheet($"{AppRes.ShowExercise}", $"{AppRes.Cancel}", null, s.ToArray());
                    // SingleOrDefault throws when two exercises share the name; the catch reports
                    // that and returns false.
                    workoutExerciseMapping = ActiveWorkoutExerciseMappings.Where(a => a.exercise.name == button0).SingleOrDefault();

                }
                else
                {
                    // A single exercise opens directly; an empty list throws here and ends in the
                    // catch.
                    workoutExerciseMapping = ActiveWorkoutExerciseMappings[0];
                }

            }
            catch (Exception ex)
            {

                ExceptionComponent.Report(ex);
                return false;
            }
            if (workoutExerciseMapping != null)
            {
                await CoreMethods.PushPageModel<ExerciseDetailPageModel>(workoutExerciseMapping.Exerciseid);
            }
            return true;

        }
        public Command RemoveSetCmd
        {
            get
            {
                return new Command<WorkoutSetMapping>(async (obj) =>
               {
                   await DeleteSet(obj);
               });
            }
        }
        public Command ReuseSetCommand => new Command<WorkoutSetMapping>(async (obj) => await ReuseSet(obj));
        public Command SetUpCommand => new Command<WorkoutSetMapping>(async (obj) => await MoveSet(obj, 1));
        public Command SetDownCommand => new Command<WorkoutSetMapping>(async (obj) => await MoveSet(obj, -1));

        // A copy of the set (type, amount, weight, rest) becomes the last set of every current
        // exercise, as CreateSets adds one.
        async Task ReuseSet(WorkoutSetMapping obj)
        {
            // Example: with sets 1 to 3 shown, reusing set 2 gives every exercise a set 4 that
            // holds set 2's values.
            var setNumber = WorkoutSetMappings.Max(w => w.SetNumber) + 1;
            foreach (var mapping in ActiveWorkoutExerciseMappings)
                mapping.WorkoutSetMappings.Add(new WorkoutSetMapping { SetNumber = setNumber, SetTypeId = obj.SetTypeId, AmountExec = obj.AmountExec, Weight = obj.Weight, WeightUnitId = obj.WeightUnitId, RestTimeInSecs = obj.RestTimeInSecs });
            await new AkavacheDB().SaveAsync<Workout>(this.Workout, this.Workout.Key);
            GetExerciseSets();
        }

        // The set swaps numbers with the next one (step 1) or the previous one (step -1) in every
        // current exercise.
        async Task MoveSet(WorkoutSetMapping obj, int step)
        {
            var setNumber = obj.SetNumber;
            // ToList takes the matching sets before any number changes, so a set renumbered in
            // this loop isn't picked again. Example: moving set 2 by 1 turns 2 into 3 and the old
            // 3 into 2. If no set has the neighbouring number, the set alone takes setNumber +
            // step, so moving set 3 of 3 by 1 makes it 4.
            foreach (var mapping in ActiveWorkoutExerciseMappings)
                foreach (var set in mapping.WorkoutSetMappings.Where(s => s.SetNumber == setNumber || s.SetNumber == setNumber + step).ToList())
                    set.SetNumber = set.SetNumber == setNumber ? setNumber + step : setNumber;
            await new AkavacheDB().SaveAsync<Workout>(this.Workout, this.Workout.Key);
            GetExerciseSets();
        }

        public async Task<bool> DeleteSet(WorkoutSetMapping obj)
        {
            await PopupEssentials.Dialogs.ShowLoading($"{AppRes.Loading}", _navigation);
            if (obj == null) return false;
            if (ActiveWorkoutExerciseMappings?.Count > 0)
            {
                foreach (var mapping in ActiveWorkoutExerciseMappings)
                {
                    try
                    {
                        if (mapping.WorkoutSetMappings?.Count() > 0)
                        {
                            // In each exercise the set with this number is removed and every
                            // higher set moves down by one. Deleting set 2 of sets 1 to 4 leaves
                            // 1, 2, 3, where the old 3 and 4 are now 2 and 3. SingleOrDefault
                            // throws on duplicate numbers; the catch reports the set number and
                            // mapping, then returns false.
                            var set = mapping.WorkoutSetMappings?.SingleOrDefault(s => s.SetNumber == obj.SetNumber);
                            var existingsets = mapping.WorkoutSetMappings.Where(ex => ex.SetNumber > obj.SetNumber).ToList();
                            if (existingsets?.Count > 0)
                            {
                                foreach (var item in existingsets)
                                {
                                    item.SetNumber -= 1;
                                }
                            }
                            mapping.WorkoutSetMappings.Remove(set);

                            // The Workout is saved and the list rebuilt once per exercise, inside
                            // the loop.
                            await new AkavacheDB().SaveAsync<Workout>(this.Workout, this.Workout.Key);
                            GetExerciseSets();
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionComponent.Report(ex, $"Set To Delete:{obj.SetNumber}", mapping);
                        return false;
                    }
                    finally
                    {
                        // Runs at the end of each exercise's pass, so the loading popup is hidden
                        // after the first exercise and also when the catch returns early.
                        await PopupEssentials.Dialogs.HideLoading(_navigation);
                    }

                }
                RaisePropertyChanged("WorkoutSetMappings");

            }
            return true;
        }
        public bool IsReadOnly { get; set; }

        public override async void Init(object initData)
        {
            base.Init(initData);
            AssignButton = true;
            if (initData != null)
            {

                // Only a Workout sets Workout and the current mappings; other non-null data leaves
                // ActiveWorkoutExerciseMappings as it was.
                if (initData is Workout)
                {
                    this.Workout = initData as Workout;
                    this.ActiveWorkoutExerciseMappings = this.Workout.workoutExerciseMappings.Where(e => e.IsCurrent).ToList();
                }
                if (ActiveWorkoutExerciseMappings.Count() > 1)
                {
                    IsSuperSet = true;
                }
                // Init is async void, so it returns to its caller at this await, and the set types
                // and list reach the view later through change notices.
                var setTypesResult = await new ixvaTecDB().GetAllSetTypesAsync();
                this.SetTypes = setTypesResult;
                RaisePropertyChanged("SetTypes");
                GetExerciseSets();
                // The page is read-only when the workout is read-only or IsOthers is set; without
                // a workout it stays editable.
                this.IsReadOnly = Workout != null ?  Workout.IsReadOnly || Workout.IsOthers : false;
                RaisePropertyChanged("IsReadOnly");
            }
          

        }
        public void GetExerciseSets()
        {       
            try
            {
                // Without current exercises nothing is rebuilt, and WorkoutSetMappings keeps its
                // old contents.
                if (ActiveWorkoutExerciseMappings == null || ActiveWorkoutExerciseMappings.Count == 0) return;
                var overallsets = new List<WorkoutSetMapping>();
                foreach (var activeWorkoutExerciseMapping in ActiveWorkoutExerciseMappings)
                {
                    // An exercise with an empty set list gets a set numbered 1, so it shows at
                    // least one row.
                    if (activeWorkoutExerciseMapping.WorkoutSetMappings?.Count() == 0)
                    {
                        activeWorkoutExerciseMapping.WorkoutSetMappings.Add(new WorkoutSetMapping() { SetNumber = 1 });
                    }
                    // A superset gets a shared title; a single exercise supplies its own name and
                    // its id as SelectedExerciseid.
                    if (IsSuperSet)
                    {
                        Title = AppRes.SuperSetExercises;
                    }
                    else
                    {
                        Title = activeWorkoutExerciseMapping?.exercise?.name;
                        SelectedExerciseid = activeWorkoutExerciseMapping.Exerciseid;
                    }
                    // Each set is tagged with its exercise name so that rows from different
                    // exercises can be told apart.
                    activeWorkoutExerciseMapping.WorkoutSetMappings.Select(c => { c.ExerciseName = activeWorkoutExerciseMapping?.exercise?.name; return c; }).ToList(); //forms a list and iterates on the select
                    overallsets.AddRange(activeWorkoutExerciseMapping.WorkoutSetMappings);
                }

                // Ordering the merged sets by number interleaves the exercises: A and B with sets
                // 1 and 2 give A1, B1, A2, B2, since LINQ ordering is stable. Assigning through
                // the property raises the change notice.
                WorkoutSetMappings = new ObservableCollection<WorkoutSetMapping>(overallsets.OrderBy(s => s.SetNumber));


            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex,"ActiveWorkoutExerciseMappings",ActiveWorkoutExerciseMappings);
            }
        }
        #region New Methods/Commands
        public Command CancelClick
        {
            get
            {
                return new Command(async () =>
                {

                    try
                    {
                        // Goes back through the navigation service registered under that name
                        // without saving; a failure is reported and shown as an error toast.
                        await FreshIOC.Container.Resolve<IFreshNavigationService>("DefaultNavigationServiceName").PopPage();
                    }
                    catch (Exception ex)
                    {
                        ExceptionComponent.Report(ex);
                        NotificationComponent.ShowToast($"{AppRes.Error}");
                    }
                });
            }
        }
        public Command SaveClick
        {
            get
            {
                return new Command(async () =>
                {


                    try
                    {
                        var result = await new AkavacheDB().SaveAsync<Workout>(this.Workout, this.Workout.Key);
                        // On a false result the page stays open with a failure toast; on success
                        // the toast shows after navigating back.
                        if (!result)
                        {
                            NotificationComponent.ShowToast($"{AppRes.SaveFailed}");
                        }
                        else
                        {
                            await NavigateBackToWorkout();
                            NotificationComponent.ShowToast($"{AppRes.Saved}");
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionComponent.Report(ex);
                        NotificationComponent.ShowToast($"{AppRes.SaveFailed}");
                    }

                });
            }
        }
        public async Task NavigateBackToWorkout()
        {
            // When the previous page model is WorkoutPageModel, CoreMethods pops back to it;
            // otherwise the default navigation service pops the page.
            if (PreviousPageModel is WorkoutPageModel)
            {
                await CoreMethods.PopPageModel();
            }
            else
            {
                await FreshIOC.Container.Resolve<IFreshNavigationService>("DefaultNavigationServiceName").PopPage();
            }
        }
        #endregion
        /// <summary>
        /// Starts true, so ShowExercisesCommand can run on first use.
        /// </summary>
        public bool Inserted { get; set; } = true;
    }
}
