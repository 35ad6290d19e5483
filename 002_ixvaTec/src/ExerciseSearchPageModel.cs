/*
 * Drives the exercise search screen. A tap either opens an exercise's detail page or, when the
 * page was opened with a workout mapping or a workout-log tuple, picks a replacement exercise and
 * pops it back to the caller. Init loads the mechanic, force, category and equipment lists and all
 * exercises before it inspects initData, because LoadAlternativeFilters indexes into those lists.
 * The mode set in Init (IsAlternativeSearch plus the private isWorkoutLog flag) decides what the
 * SelectedExercise setter does and which branch UpdateWithAlternative takes. A help popup appears
 * on first visit, tracked by a cached InfoPopup flag, and can be reopened by command.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using System.Collections.Generic;
using Syncfusion.ListView.XForms;
using Rg.Plugins.Popup.Pages;
using PopupEssentials;
using Fitness.Shared.Resx;
using Fitness.Shared.Components;
using FreshMvvm;
using Fitness.Shared.Helpers;
using Fitness.Shared.Database.Model.Shared;
using ixvaTec.Database;

namespace ixvaTec
{
    public class ExerciseSearchPageModel : BaseExerciseSearchPageModel
    {
        Exercise selectedExercise;
        bool isWorkoutLog { get; set; } = false;
        public WorkoutExerciseMapping WorkoutExerciseMapping { get; set; }
        public Tuple<WorkoutLog, WorkoutLogExerciseMapping, bool> WorkoutLogData { get; set; }

        public Exercise SelectedExercise
        {
            // Hands back a new empty Exercise when nothing has been selected yet, so bindings
            // never read null.
            get => selectedExercise ??= new Exercise();
            set
            {
                // A null assignment, such as the list clearing its selection, is ignored and
                // starts no navigation.
                if (value != null)
                {
                    selectedExercise = value;
                    // In alternative mode the pick replaces the exercise being edited; otherwise
                    // the detail page opens with only the exercise id.
                    if (IsAlternativeSearch)
                        UpdateWithAlternativeCommand.Execute(selectedExercise);
                    else
                        CoreMethods.PushPageModel<ExerciseDetailPageModel>(selectedExercise.id);
                }
            }
        }
        
        /// <summary>
        /// Each read builds a new Command, and the setter above calls Execute on that fresh
        /// instance directly.
        /// </summary>
        public Command<Exercise> UpdateWithAlternativeCommand => new Command<Exercise>(async (exercise) => { await UpdateWithAlternative(exercise); });
        public Command ShowHelpCmd => new Command(async () => { await ShowHelp(true); });

        public Command CreateExerciseCommand => new Command(async () =>
        {
            EventComponent.TrackEvent(nameof(CreateExerciseCommand));
            // When the license check returns false the user is sent to BuyProPageModel instead of
            // the exercise creation page.
            if (!await Components.LicenseComponent.CheckIfTrialAndReturnMessage())
                await CoreMethods.PushPageModel<BuyProPageModel>();
            else
                await CoreMethods.PushPageModel<CreateExercisePageModel>(null, true);
        });

        /// <summary>
        /// For a workout log, the matching log entry is rewritten in place and the whole log saved
        /// to the cache; otherwise the WorkoutExerciseMapping from Init gets the new exercise and
        /// is handed back through PopPageModel.
        /// </summary>
        async Task UpdateWithAlternative(Exercise exercise)
        {
            try
            {
                if (isWorkoutLog)
                {
                    bool success = false;
                    var workoutLog = WorkoutLogData.Item1;
                    // The entry is matched on exercise id and display order together; if two
                    // entries match both, SingleOrDefault throws and the catch shows SaveFailed.
                    var wem = workoutLog.workoutLogExerciseMappings.SingleOrDefault(w => w.Exerciseid == WorkoutLogData.Item2.Exerciseid && w.DisplayOrder == WorkoutLogData.Item2.DisplayOrder);
                    if (wem != null)
                    {
                        wem.DisplayOrder = WorkoutLogData.Item2.DisplayOrder;
                        wem.IsCurrent = WorkoutLogData.Item2.IsCurrent;
                        wem.exercise = exercise;
                        wem.Exerciseid = exercise.id;
                        // ToList forces the lazy Select to run, so every set of the replaced entry
                        // gets AmountExec 10, weight 0 and WeightEntered false; without it the
                        // lambda would never execute.
                        wem.WorkoutLogSetMappings.Select(s => { s.AmountExec = 10; s.Weight = 0; s.WeightEntered = false; return s; }).ToList();

                        using (var cacheDB = new Fitness.Shared.Database.AkavacheDB())
                        {
                            // The whole log is stored under CurrentWorkoutLogKey; if no entry
                            // matched, this is skipped and success stays false.
                            success = await cacheDB.SaveAsync(workoutLog, AkavacheDB.CurrentWorkoutLogKey, true);
                        }
                    }

                    // The page pops even when nothing was saved, and the toast then reports the
                    // error instead of Replaced.
                    await CoreMethods.PopPageModel(workoutLog, IsModal);
                    NotificationComponent.ShowToast(success ? AppRes.Replaced : AppRes.Error);
                    return;
                }

                // update workoutExerciseMapping to new exercise
                WorkoutExerciseMapping.Exerciseid = exercise.id;
                WorkoutExerciseMapping.exercise = exercise; // attach new exercise

                await CoreMethods.PopPageModel(WorkoutExerciseMapping);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "UpdateWithAlternative failed", WorkoutExerciseMapping);
                NotificationComponent.ShowToast(AppRes.SaveFailed);
            }
        }

        /// <summary>
        /// Filled from the tuple's third item in Init and passed to PopPageModel as its modal flag.
        /// </summary>
        public bool IsModal { get; set; } = false;

        public ExerciseSearchPageModel()
        {
            ListSelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
        }
        /// <summary>
        /// This is async void, so callers cannot await it. The loading dialog stays up while the
        /// lookup lists and exercises load one after another, and they must be filled before
        /// LoadAlternativeFilters reads them.
        /// </summary>
        public async override void Init(object initData)
        {
            base.Init(initData);

            IsLoading = true;
            try
            {
                using (await Dialogs.Create(AppRes.Loading, _navigation))
                {
                    EventComponent.TrackEvent("ExerciseSearchPageModal");
                    await GetExerciseMechanicTypes();
                    await GetExerciseForceTypes();
                    await GetExerciseCategories();
                    await GetExerciseEquipments();
                    await GetAllExercises();

                    // A WorkoutExerciseMapping or a workout-log tuple starts an alternative search
                    // preset from its exercise; any other value, null included, starts a plain
                    // search.
                    if (initData is WorkoutExerciseMapping wex)
                    {
                        WorkoutExerciseMapping = wex;
                        IsAlternativeSearch = true;
                        LoadAlternativeFilters(WorkoutExerciseMapping.exercise);
                    }
                    else if (initData is Tuple<WorkoutLog, WorkoutLogExerciseMapping, bool> logData)
                    {
                        isWorkoutLog = true;
                        WorkoutLogData = logData;
                        IsModal = WorkoutLogData.Item3;
                        IsAlternativeSearch = true;
                        LoadAlternativeFilters(WorkoutLogData.Item2.exercise);
                    }
                    else
                    {
                        IsAlternativeSearch = false;
                        LoadInitialFilters();
                    }
                }

                // help popup
                if (!PopupIsActive)
                    await ShowHelp();
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, nameof(initData), initData);
            }
            // Cleared even after an exception, because the catch above does not rethrow.
            IsLoading = false;
        }

        public bool PopupIsActive { get; set; }
        /// <summary>
        /// Shows the popup only while the cached ExerciseSearch flag is false, unless showHow
        /// forces it as ShowHelpCmd does. The flag is saved before the popup is pushed, so a first
        /// visit counts even if the popup fails.
        /// </summary>
        async Task ShowHelp(bool showHow = false)
        {
            var cacheDB = new AkavacheDB();
            var infoPopup = await cacheDB.GetInfoPopupAsync();
            if (!infoPopup.ExerciseSearch || showHow)
            {
                PopupIsActive = true;
                // update InfoPopup status
                infoPopup.ExerciseSearch = true;
                await cacheDB.Save(infoPopup, nameof(InfoPopup));

                // build input part info
                var infoFav = "* " + AppRes.InfoFavorite;
                // The filter and create-exercise hints go to the upper-right text area and the
                // favorite hint to the middle.
                var infoFilter = "* " + AppRes.InfoFilters + Environment.NewLine;
                infoFilter += "* " + AppRes.CreateExercise + Environment.NewLine;

                // display form info
                await PromptDialogs.PushNewPopup(new InfoPopupPage(rightUpText: infoFilter, middleText: infoFav));
                PopupIsActive = true;
            }
        }

        /// <summary>
        /// Only the category follows the given exercise, falling back to the first entry when no id
        /// matches; equipment, force and mechanic type all go to their first entries before the
        /// search runs.
        /// </summary>
        public void LoadAlternativeFilters(Exercise exercise)
        {
            try
            {
                var mechanicType = MechanicTypes.SingleOrDefault(m => m.id == exercise.MechanicTypeId);
                var exerciseCategory = ExerciseCategories.SingleOrDefault(m => m.id == exercise.ExerciseCategoryid);

                OnlyFavorites = false;
                SelectedExerciseCategory = exerciseCategory ?? ExerciseCategories[0];
                SelectedEquipment = ExerciseEquipments[0];
                SelectedForce = Forces[0];
                SelectedMechanicType = MechanicTypes[0];
                // autostart search
                FindExercise(true);
            }
            catch (Exception ex)
            {
                // Any failure, such as a null exercise, resets every filter to its first entry and
                // reports the exception.
                OnlyFavorites = false;
                SelectedExerciseCategory = ExerciseCategories[0];
                SelectedEquipment = ExerciseEquipments[0];
                SelectedForce = Forces[0];
                SelectedMechanicType = MechanicTypes[0];
                ExceptionComponent.Report(ex);
            }
            // Raised after both paths so the view shows whichever presets were applied.
            RaisePropertyChanged(nameof(OnlyFavorites));
            RaisePropertyChanged(nameof(SelectedExerciseCategory));
            RaisePropertyChanged(nameof(SelectedEquipment));
            RaisePropertyChanged(nameof(SelectedForce));
            RaisePropertyChanged(nameof(SelectedMechanicType));

            // The English name is shown whenever the preferred language code is anything other
            // than "en".
            NameEnVisible = Settings.PreferredLanguageCode != "en";
            RaisePropertyChanged(nameof(NameEnVisible));
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // if no exercises to replace, then reset equipment filter
            if (IsAlternativeSearch && Exercises?.Count() < 2 && SelectedEquipment.id > 0)
            {
                SelectedEquipment = ExerciseEquipments[0];
                RaisePropertyChanged(nameof(SelectedEquipment));
            }
        }
        /// <summary>
        /// Only custom exercises are handled: they are removed from AkavacheDB.CacheExercises, then
        /// deleted by key. GetData reloads only when that delete reports success, while the method
        /// itself returns true in every case.
        /// </summary>
        public override async Task<bool> DeleteData<T>(T DeletedItem)
        {
            bool success = false;
            var ixvaTecDB = new ixvaTecDB(true);
            if (DeletedItem is Exercise exercise && exercise.IsCustom)
            {
                AkavacheDB.CacheExercises.Remove(exercise);
                success = await ixvaTecDB.Delete<WorkoutSchedule>(exercise.Key);
            }
            if (success)
                await GetData();
            return true;
        }
    }
}
