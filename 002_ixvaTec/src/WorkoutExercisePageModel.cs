/*
 * Lets the user pick one exercise, or several as a superset, from the searchable list and adds it
 * either to a workout plan or to a workout log being tracked. Init picks the mode from its data: a
 * Workout means plan editing, while a WorkoutLog, or a (WorkoutLog, int) pair carrying an insert
 * position, means tracking on a modal page. A single selection runs AfterExerciseSelection, which
 * asks for a unit and count through GetSetCount, builds a mapping with its sets and saves it. In
 * tracking mode it then pops back with the log; in plan mode it pushes SetsPageModel with the
 * Workout. SetSuperSet toggles superset mode, and its second press hands the collected exercises
 * to SuperSetComplete.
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
using Fitness.Shared.Resx;
using ixvaTec.Database;
using ixvaTec.Helpers.Controls;
using PopupEssentials;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using SelectionMode = Syncfusion.ListView.XForms.SelectionMode;

namespace ixvaTec {
    public class WorkoutExercisePageModel : BaseExerciseSearchPageModel {
        public Fitness.Shared.Database.Akavache.WorkoutLog WorkoutLog { get; set; }
        public bool isModalPage { get; set; }
        public bool isTracking { get; set; }
        private Exercise selectedExercise;
        /// <summary>
        /// The getter never returns null, because it creates a blank Exercise on first read. The
        /// setter only starts selection for a non-null exercise with id above 0, so the id 0
        /// placeholder and null are ignored.
        /// </summary>
        public Exercise SelectedExercise {
            get
            {
                if (selectedExercise == null) {
                    selectedExercise = new Exercise();
                }

                return selectedExercise;
            }
            set {
                selectedExercise = value;
                if (selectedExercise != null && selectedExercise.id > 0) {
                    ExerciseSelected.Execute(selectedExercise);
                }
            }
        }

        /// <summary>
        /// Each read builds a new command. Execute runs the async lambda without awaiting it, so
        /// the setter returns once the first dialog is awaited.
        /// </summary>
        public Command<Exercise> ExerciseSelected
        {
            get => new Command<Exercise>(async exercise => {
                await AfterExerciseSelection(exercise);
            });
        }


        private string superSetButtonName;
        /// <summary>
        /// In superset mode, cancel only leaves superset mode and the page stays open. Otherwise
        /// the page is popped.
        /// </summary>
        public Command CancelClick
        {
            get => new Command(async () => {
                if (IsSuperSet) {
                    ClearSuperSets();
                } else {
                    await CoreMethods.PopPageModel(IsModalAndHasPreviousNavigationStack());
                }
            });
        }

        /// <summary>
        /// Returns (count, type): type 1 is reps, 2 is time and 3 is until failure, while (0, 0)
        /// means the user backed out. Options are matched by their upper-cased resource text. Any
        /// other result, such as Cancel or a dismissed sheet, falls to the else branch. Example:
        /// Time and then 45 gives (45, 2); Reps and then 0 gives (0, 0).
        /// </summary>
        async Task<(int SetNumber, int SetType)> GetSetCount (bool timeOnly) {
            List<string> options = new List<string>() {AppRes.Time.ToUpper (), AppRes.UntilFailure.ToUpper ()};
            if (!timeOnly) {
                // Reps is offered only when the exercise isn't time-only, and it is inserted at
                // index 0 so it heads the list.
                options.Insert(0, AppRes.RepsLong.ToUpper());
            }
            string result = null;
            result = await CoreMethods.DisplayActionSheet (AppRes.Unit, AppRes.Cancel, null, options.ToArray ());
            int type = 0;
            if (result == AppRes.RepsLong.ToUpper ()) {
                type = 1;
            } else if (result == AppRes.Time.ToUpper ()) {
                type = 2;
            } else if (result == AppRes.UntilFailure.ToUpper ()) {
                type = 3;
            }else {
                return (0, 0);
            }

            // The prompt text depends on the type: the time message for type 2 and the set-count
            // message for the others. The same number later becomes either a single set's amount
            // or the number of sets.
            var setCount = await PromptFitnessDialogs.ShowAsync<int> (
                type == 2 ? AppRes.TimeMessage : AppRes.SetCountMsg,
                AppRes.Cancel, AppRes.Save);
            if (setCount > 0) {
                return (setCount, type);
            } else {
                return (0, 0);
            }
        }

        /// <summary>
        /// In superset mode nothing happens here and true is returned. The method returns false
        /// only when GetSetCount was cancelled. Exceptions are reported with the exercise, and the
        /// method still returns true.
        /// </summary>
        public async Task<bool> AfterExerciseSelection(Exercise selectedExercise) {
            try {
                if (IsSuperSet == false) {
                    var reps = await GetSetCount (selectedExercise.TimeOnly);
                    if (reps.SetType == 0) {
                        return false;
                    }
                    if (isTracking == true) {
                        // Picks the insert position and shifts the existing log entries at or
                        // after it up by one.
                        GetDisplayOrder (out var displayOrder, out var workoutLogExerciseMappings);
                        // Falls back to 60 when there are no preferences or RestTime isn't
                        // positive.
                        int restTimeInSec = AkavacheDB.UserPreferences?.RestTime > 0 ? AkavacheDB.UserPreferences.RestTime : 60; 
                        // This call also appends the mapping to WorkoutLog and saves the log.
                        var workoutedExerciseLogMapping = await GetExerciseWorkoutLogExerciseMapping(displayOrder, selectedExercise, false, false, reps, restTimeInSec);
                        workoutLogExerciseMappings.Add(workoutedExerciseLogMapping);
                        // A log that gains an unfinished exercise is marked incomplete again.
                        WorkoutLog.IsCompleted = false;
                        await CoreMethods.PopPageModel(WorkoutLog, IsModalAndHasPreviousNavigationStack());
                    } else {
                        int displayOrder = 1;
                        // Plan mode always appends at the end. Example: orders 1, 2 and 5 give 6.
                        // An empty list gives 1, and a null list is created.
                        if (Workout.workoutExerciseMappings?.Count > 0) {
                            displayOrder = Workout.workoutExerciseMappings.Max(ex => ex.DisplayOrder) + 1;
                        } else {
                            Workout.workoutExerciseMappings = new List<WorkoutExerciseMapping>();
                        }
                        int restTimeInSec = AkavacheDB.UserPreferences?.RestTime > 0 ? AkavacheDB.UserPreferences.RestTime : 60;
                        var workoutExerciseMapping = GetExerciseWorkoutExerciseMapping (displayOrder, selectedExercise, IsSuperSet, true, reps, selectedExercise.TimeOnly, restTimeInSec);

                        Workout.workoutExerciseMappings.Add (workoutExerciseMapping);

                        var workoutExerciseMappingS = new List<WorkoutExerciseMapping>() { workoutExerciseMapping };
                        // Makes the new mapping the only current one in the plan.
                        ResetActiveSets (workoutExerciseMappingS);

                        // The Workout is saved before SetsPageModel receives it.
                        ixvaTecDB workoutDB = new ixvaTecDB (true);
                        await workoutDB.SaveAsync<Workout> (Workout, Workout.Key, true);
                        await CoreMethods.PushPageModel<SetsPageModel> (Workout, isModalPage);
                    }
                }
            } catch (Exception ex) {
                ex.Report(selectedExercise);
            }
            return true;
        }

        /// <summary>
        /// Creates the list if it is null, appends the mapping, marks the log incomplete and
        /// persists the whole log under its Key. Errors are reported and not rethrown, so the
        /// caller goes on with the returned mapping.
        /// </summary>
        private async Task SaveLogSets (WorkoutLogExerciseMapping WorkoutExerciseMapping) {
            try {

                if (WorkoutLog.workoutLogExerciseMappings == null) {
                    WorkoutLog.workoutLogExerciseMappings = new List<WorkoutLogExerciseMapping> ();
                }

                WorkoutLog.workoutLogExerciseMappings.Add (WorkoutExerciseMapping);
                WorkoutLog.workoutLogExerciseMappings.OrderBy (o => o.DisplayOrder);
                WorkoutLog.IsCompleted = false;
                AkavacheDB workoutLogDB = new AkavacheDB ();
                await workoutLogDB.SaveAsync<WorkoutLog> (WorkoutLog, WorkoutLog.Key, true);
            } catch (Exception ex) {
                ex.Report (WorkoutExerciseMapping);
            }
        }
        /// <summary>
        /// Insert position passed in through the tuple form of Init. Null or 0 lets GetDisplayOrder
        /// choose the position.
        /// </summary>
        public int? DisplayOrderPre { get; set; }
        public override void Init (object initData) {
            base.Init (initData);
            // Null data keeps the current mode and superset flag, and only base initialisation
            // runs.
            if (initData == null)
                return;

            IsSuperSet = false;
            // A plan edits Workout; a log edits WorkoutLog. The page closes the way it was opened.
            if (initData is Workout) {
                Workout = initData as Workout;
                isTracking = isModalPage = false;
            }
            else if (initData is WorkoutLog) {
                isTracking = isModalPage = true;
                WorkoutLog = initData as WorkoutLog;
            }
            else if (initData is ValueTuple<WorkoutLog, int> logWithOrder) {
                isTracking = isModalPage = true;
                WorkoutLog = logWithOrder.Item1;
                DisplayOrderPre = logWithOrder.Item2;
            }
        }

        /// <summary>
        /// Runs on every appearance, so superset state is reset each time the page shows. The
        /// loading dialog is disposed when the using block ends. The lookup lists are loaded before
        /// LoadInitialFilters, and the exercises after it.
        /// </summary>
        protected override async void ViewIsAppearing (object sender, EventArgs e) {
            using (await Dialogs.Create(AppRes.Loading, _navigation))
            {
                ListSelectionMode = SelectionMode.Single;
                ClearSuperSets();
                SuperSetButtonName = AppRes.SuperSetButton;
                await GetExerciseCategories();
                await GetExerciseEquipments();
                await GetExerciseMechanicTypes();
                await GetExerciseForceTypes();
                LoadInitialFilters();
                await GetAllExercises();
                // ClearSuperSets can leave Multiple selected, so Single is applied again once
                // loading is done.
                ListSelectionMode = SelectionMode.Single;
            }
        }

        /// <summary>
        /// Empties the superset collection and restores the button label. The selection mode is
        /// read from IsSuperSet before it is cleared: Single if a superset was active, Multiple
        /// otherwise.
        /// </summary>
        void ClearSuperSets () {
            SuperSetExercises = new ObservableCollection<Exercise>();
            ListSelectionMode = IsSuperSet ? SelectionMode.Single : SelectionMode.Multiple;

            SuperSetButtonName = AppRes.SuperSetButton;
            IsSuperSet = false;
        }

        public async Task SuperSetComplete () {

            try {
                // Drops the id 0 placeholder that SetSuperSet seeds. SingleOrDefault throws if
                // more than one entry has id 0, and the catch below reports that.
                var blankExercise = SuperSetExercises.SingleOrDefault (s => s.id == 0);
                if (blankExercise != null) {
                    SuperSetExercises.Remove (blankExercise);
                }

                // Passes false, so the Reps option is always offered for a superset.
                var reps = await GetSetCount(false);
                if (reps.SetType == 0) {
                    return;
                }

                if (isTracking == true) {
                    // One call, so every exercise in the superset shares the same display order.
                    GetDisplayOrder (out var displayOrder, out var workoutLogExerciseMappings);
                    int restTimeInSec = 0;
                    // Rest stays 0 until the last exercise, which alone gets the preferred rest,
                    // or 60. Example: A, B and C with RestTime 90 give A 0, B 0 and C 90. Each
                    // pass saves the log once.
                    foreach (var exercise in SuperSetExercises) {
                        if (SuperSetExercises.LastOrDefault () == exercise) {
                            restTimeInSec = AkavacheDB.UserPreferences?.RestTime > 0 ? AkavacheDB.UserPreferences.RestTime : 60; 
                        }
                        var workoutedExerciseLogMapping = await GetExerciseWorkoutLogExerciseMapping (displayOrder, exercise, true, false, reps, restTimeInSec);
                        workoutLogExerciseMappings.Add (workoutedExerciseLogMapping);
                    }
                    WorkoutLog.IsCompleted = false;
                    await CoreMethods.PopPageModel (WorkoutLog, IsModalAndHasPreviousNavigationStack());
                }
                else {

                    // As for a single exercise, the superset goes after the highest order, or at 1
                    // when the list is empty.
                    int displayOrder = 1;
                    if (Workout.workoutExerciseMappings?.Count > 0) {
                        displayOrder = Workout.workoutExerciseMappings.Max (ex => ex.DisplayOrder) + 1;
                    } else {
                        Workout.workoutExerciseMappings = new List<WorkoutExerciseMapping> ();
                    }
                    ixvaTecDB workoutDB = new ixvaTecDB (true);
                    var workoutExerciseMappings = new List<WorkoutExerciseMapping>();
                    int restTimeInSec = 0;

                    foreach (var exercise in SuperSetExercises) {
                        if (SuperSetExercises.LastOrDefault() == exercise) {
                            restTimeInSec = AkavacheDB.UserPreferences?.RestTime > 0 ? AkavacheDB.UserPreferences.RestTime : 60; 
                        }
                        // The time-only flag is false for superset mappings.
                        var workoutExerciseMapping = GetExerciseWorkoutExerciseMapping (displayOrder, exercise, true, true, reps, false, restTimeInSec);
                        Workout.workoutExerciseMappings.Add (workoutExerciseMapping);
                        workoutExerciseMappings.Add(workoutExerciseMapping);
                    }
                    // Every new superset mapping becomes current, and the older ones are cleared.
                    ResetActiveSets (workoutExerciseMappings);
                    await workoutDB.SaveAsync<Workout> (Workout, Workout.Key, true);
                    await CoreMethods.PushPageModel<SetsPageModel> (Workout, isModalPage);
                }
            } catch (Exception ex) {
                ex.Report(SuperSetExercises);
            }
        }

        /// <summary>
        /// With no log entries the result is 1 and nothing shifts. Otherwise the position comes
        /// from a nonzero DisplayOrderPre. Failing that, it is the end of the list when the
        /// previous page is WorkoutLogPageModel, or else one after the lowest-ordered incomplete
        /// entry. The out list is always new and empty.
        /// </summary>
        private void GetDisplayOrder(out int displayOrder, out List<WorkoutLogExerciseMapping> workoutLogExerciseMappings)
        {
            displayOrder = 1;
            int order = 1;
            workoutLogExerciseMappings = new List<WorkoutLogExerciseMapping>();
            if (WorkoutLog.workoutLogExerciseMappings?.Count > 0)
            {
                int? displayOrderPreInner = DisplayOrderPre;
                if (displayOrderPreInner == null || displayOrderPreInner == 0)
                {
                    if (PreviousPageModel is WorkoutLogPageModel)
                    {
                        var displayOrderValue = WorkoutLog.workoutLogExerciseMappings.Select(s => s.DisplayOrder).Max();
                        order = displayOrderValue + 1;
                    }
                    else
                    {
                        // Example: orders 1, 2 and 3 with only 1 completed give 2, so the order is
                        // 3.
                        var displayOrderValue = WorkoutLog.workoutLogExerciseMappings.Where(e => !e.IsCompleted).OrderBy(e => e.DisplayOrder).FirstOrDefault()?.DisplayOrder;
                        if (displayOrderValue > 0)
                        {
                            order = displayOrderValue.Value + 1;
                        }
                        else
                        {
                            // Without an incomplete entry whose order is above 0, the new entry
                            // goes at the end.
                            order = WorkoutLog.workoutLogExerciseMappings.Max(e => e.DisplayOrder) + 1;
                        }
                    }
                }
                else
                {
                    order = DisplayOrderPre.Value;
                }

                // Makes room by shifting up every entry at or after the chosen order. In the
                // example above, entry 3 becomes 4 and the new entry takes 3.
                foreach (var by in WorkoutLog.workoutLogExerciseMappings.Where(e => e.DisplayOrder >= order))
                {
                    by.DisplayOrder = by.DisplayOrder + 1;
                }
                displayOrder = order;

            }
        }

        /// <summary>
        /// Builds the log mapping, with every set and the mapping itself not completed, then saves
        /// it into WorkoutLog through SaveLogSets before returning it.
        /// </summary>
        private async Task<WorkoutLogExerciseMapping> GetExerciseWorkoutLogExerciseMapping (int displayOrder, Exercise exercise, bool isSuperSet, bool isCurrent, (int SetNumber, int SetType) SetOrTime, int restTimeInSecs) {
            var workoutedSet = new List<WorkoutLogSetMapping> ();
            var setCount = SetOrTime.SetNumber;
            // Time gives one set holding the entered value. Reps and until failure give setCount
            // sets numbered from 1, each with AmountExec 10.
            if (SetOrTime.SetType == 2) {
                var set = new WorkoutLogSetMapping {
                    SetTypeId = SetOrTime.SetType,
                    AmountExec = setCount,
                    IsCompleted = false,
                    SetNumber = 1, 
                    RestTimeInSecs = restTimeInSecs
                };
                workoutedSet.Add(set);
            }
            else {
                for (var j = 1; j < setCount + 1; j++) {
                    var set = new WorkoutLogSetMapping {
                        SetTypeId = SetOrTime.SetType,
                        AmountExec = 10,
                        IsCompleted = false,
                        SetNumber = j, 
                        RestTimeInSecs = restTimeInSecs
                    };
                    workoutedSet.Add (set);
                }
            }
            var workoutExerciseMapping = new WorkoutLogExerciseMapping {
                IsCompleted = false,
                DisplayOrder = displayOrder,
                IsSuperSet = isSuperSet,
                Exerciseid = exercise.id,
                IsCurrent = isCurrent,
                WorkoutLogSetMappings = workoutedSet
            };
            await SaveLogSets (workoutExerciseMapping);
            return workoutExerciseMapping;
        }

        /// <summary>
        /// Clears IsCurrent on every log entry, then sets it on the given ones. A null log, mapping
        /// list or argument is tolerated.
        /// </summary>
        public void ResetActiveSets(List<WorkoutLogExerciseMapping> workoutLogExerciseMappingS)
        {
            var workoutExerciseMappings = WorkoutLog?.workoutLogExerciseMappings?.Where(e => e.IsCurrent).ToList();
            if (workoutExerciseMappings?.Count > 0)
            {
                foreach (var inst in workoutExerciseMappings)
                {
                    inst.IsCurrent = false;
                }
            }
            if (workoutLogExerciseMappingS?.Count > 0)
            {
                foreach (var dda in workoutLogExerciseMappingS)
                {
                    dda.IsCurrent = true;
                }
            }
        }

        /// <summary>
        /// Needs Workout.workoutExerciseMappings to be non-null, since Where runs on it directly.
        /// Both callers create the list before calling this.
        /// </summary>
        public void ResetActiveSets(List<WorkoutExerciseMapping> workoutExerciseMappings)
        {
            var oldWorkoutExerciseMapping = Workout.workoutExerciseMappings.Where(e => e.IsCurrent).ToList();
            if (oldWorkoutExerciseMapping?.Count > 0)
            {
                foreach (var oldOnes in oldWorkoutExerciseMapping)
                {
                    oldOnes.IsCurrent = false;
                }
            }
            foreach (var dd in workoutExerciseMappings)
            {
                dd.IsCurrent = true;
            }
        }
        /// <summary>
        /// Unlike the log version, this returns the mapping unsaved and without adding it anywhere.
        /// The caller adds it to Workout and persists it.
        /// </summary>
        private WorkoutExerciseMapping GetExerciseWorkoutExerciseMapping (int displayOrder, Exercise exercise, bool isSuperSet, bool isCurrent, (int SetNumber, int SetType) SetOrTime, bool isTimeOnly, int restTimeInSecs) {
            var workoutExerciseMapping = new List<WorkoutSetMapping> ();
            var setCount = SetOrTime.SetNumber;
            // Time (2) produces a single set here, with the entered number in AmountExec. Reps and
            // until failure expand to one set per count. Example: reps with 4
            // gives sets 1..4 with AmountExec 10.
            if (SetOrTime.SetType == 2) {
                var set = new WorkoutSetMapping {
                    SetTypeId = SetOrTime.SetType,
                    AmountExec = setCount,
                    SetNumber = 1, 
                    RestTimeInSecs = restTimeInSecs
                };
                workoutExerciseMapping.Add(set);
            }
            else {
                
                for (var j = 1; j < setCount + 1; j++) {
                    var set = new WorkoutSetMapping {
                        AmountExec = 10,
                        SetTypeId = SetOrTime.SetType,
                        SetNumber = j,
                        RestTimeInSecs = restTimeInSecs
                    };
                    workoutExerciseMapping.Add (set);
                }
            }
            return new WorkoutExerciseMapping {
                        DisplayOrder = displayOrder,
                        IsSuperSet = isSuperSet,
                        Exerciseid = exercise.id,
                        IsCurrent = isCurrent,
                        WorkoutSetMappings = workoutExerciseMapping
                    };
        }
        public string SuperSetButtonName {
            get => superSetButtonName;
            set {
                superSetButtonName = value;
                // The literal must match the property name for bindings to refresh.
                RaisePropertyChanged("SuperSetButtonName");
            }
        }

        /// <summary>
        /// A second press completes the superset only when more than one entry is collected. The id
        /// 0 placeholder still counts while it is in the collection. Any other press starts or
        /// restarts superset mode with Multiple selection and a fresh placeholder.
        /// </summary>
        public async Task SetSuperSet () {
            if (IsSuperSet) {
                if (SuperSetExercises?.Count() > 1) {
                    IsSuperSet = false;
                    SuperSetButtonName = AppRes.SuperSetButton;
                    await SuperSetComplete();
                    return;
                }
            }
            ListSelectionMode = SelectionMode.Multiple;
            SuperSetExercises = new ObservableCollection<Exercise>() { new Exercise() { id = 0 } };
            IsSuperSet = true;
            SuperSetButtonName = AppRes.SuperSetButtonComplete;
        }

        /// <summary>
        /// Builds a new command on each read, which awaits SetSuperSet.
        /// </summary>
        public Command SuperSetClick
        {
            get => new Command(async () => {
                await SetSuperSet();
            });
        }
    }
}
