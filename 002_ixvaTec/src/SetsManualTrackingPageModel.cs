/*
 * Drives the manual set-tracking screen of a running workout log. Init and ReverseInit both pass
 * their data to GetData, which takes a WorkoutLog, keeps its mappings flagged current as the
 * active ones, orders all mappings by DisplayOrder for display and then loads body stats, the
 * weight sign, set types and weight units before building the set list. The save and complete
 * commands both mark the selected set done and hand over to the base class's SaveSet. CreateSets
 * appends a new set to every mapping that shares the current exercise's display order, saves once
 * and reselects. Appearing and disappearing switch keep-screen-on and attach or detach the
 * PageWasPopped handler.
 */
using ixvaTec.Components;
using Fitness.Shared.Components;
using ixvaTec.Database;
using FreshMvvm;
using Fitness.Shared.Database.Model;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Linq;
using Fitness.Shared.Database.Akavache;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Fitness.Shared.Helpers;

namespace ixvaTec
{
    public class SetsManualTrackingPageModel : PausePageModel
    {

        /// <summary>
        /// Cleared while ShowExercises runs and set again afterwards; the command's can-execute
        /// check returns this flag.
        /// </summary>
        public bool Inserted { get; set; } = true;
        public string SetTypeFormat { get; set; }
        public SetsManualTrackingPageModel()
        {
            // SaveSetClick and CompleteSetClick run the same steps: mark the selected set
            // completed if there is one, then call SaveSet(true, false), whose flags the base
            // class interprets.
            SaveSetClick = new Command(async () =>
            {
                if (SelectedSetLog != null)
                    SelectedSetLog.IsCompleted = true;
                await SaveSet(true, false);
            });
            CompleteSetClick = new Command(async () =>
            {
                if (SelectedSetLog != null)
                    SelectedSetLog.IsCompleted = true;
                await SaveSet(true, false);
            });
        }
        /// <summary>
        /// The expression-bodied property builds a new Command on every read, so each binding gets
        /// its own instance.
        /// </summary>
        public Command ShowExercisesCommand => new Command(async () =>
        {
            Inserted = false;
            await ShowExercises();
            Inserted = true;
        }, () =>
        {
            return Inserted;
        });
        /// <summary>
        /// Reads WorkoutLog, so it must already be set. GetData also calls this when initData is
        /// non-null but not a WorkoutLog, and in that case the earlier WorkoutLog is used.
        /// </summary>
        public async Task GetInitialValuesForSetLogs()
        {
            var db = new ixvaTecDB(false);
            CurrentBodyStats = await db.Get<BodyStats>(WorkoutLog.BodyStatsKey, true);
            var formattedString = "";
            // A WeightUnitId of 1 selects the kg sign and any other value the lbs sign;
            // formattedString is empty, so the format is the sign alone.
            if (WorkoutLog.WeightUnitId == 1)
            {
                WeightFormat = formattedString + Fitness.Shared.Resx.AppRes.kgSign;
            }
            else
            {
                WeightFormat = formattedString + Fitness.Shared.Resx.AppRes.lbsSign;
            }
            await Settings.GetLocale();
            RaisePropertyChanged(nameof(WeightFormat));
            var setTypes = await db.GetAllSetTypesAsync();
            SetTypes = setTypes;
            RaisePropertyChanged(nameof(SetTypes));
            WeightUnits = db.GetWeightUnits();
            RaisePropertyChanged(nameof(WeightUnits));
            GetExerciseSets(false, true, false);

            await GetSetSpeech();
        }
        public override async Task<bool> CreateSets()
        {
            var success = false;
            try
            {
                if (CurrentWorkoutLogExerciseMapping?.WorkoutLogSetMappings != null)
                {
                    // The last existing set of the current exercise is the template for the new
                    // one. Its AmountExec, WeightUnitId and SetTypeId are copied when positive,
                    // and otherwise default to 10, 1 and 1. Weight always starts at 0.
                    var selectedSetLog = CurrentWorkoutLogExerciseMapping.WorkoutLogSetMappings.LastOrDefault();
                    if (ActiveWorkoutLogExerciseMappings?.Count > 0)
                    {
                        // Loops over every mapping in the whole log with the current DisplayOrder.
                        // ActiveWorkoutLogExerciseMappings only gates the loop by being non-empty.
                        foreach (var activeWorkoutExerciseMapping in WorkoutLog.workoutLogExerciseMappings.Where(e => e.DisplayOrder == CurrentWorkoutLogExerciseMapping.DisplayOrder))
                        {
                            var nextLog = activeWorkoutExerciseMapping.WorkoutLogSetMappings;
                            // SetNumber is one above the highest in WorkoutSetWeightLogs: sets 1,
                            // 2 and 3 give 4, and a null or empty list gives 1. Every mapping in
                            // the loop gets the same number.
                            nextLog.Add(new WorkoutLogSetMapping
                            {
                                AmountExec = selectedSetLog?.AmountExec > 0 ? selectedSetLog.AmountExec : 10,
                                Weight =0,
                                WeightUnitId = selectedSetLog?.WeightUnitId > 0 ? selectedSetLog.WeightUnitId : 1,
                                SetTypeId = selectedSetLog?.SetTypeId > 0 ? selectedSetLog.SetTypeId : 1,
                                IsCompleted = false,
                                SetNumber = WorkoutSetWeightLogs?.Count > 0 ? WorkoutSetWeightLogs.Max(w => w.SetNumber) + 1 : 1,
                            });

                            // Adding a set reopens the exercise, so its completed flag is cleared.
                            activeWorkoutExerciseMapping.IsCompleted = false;

                            if (IsWatchConnected)
                            {
                                // The watch update runs on a thread-pool task whose result is
                                // discarded, so the loop does not wait for it and its exceptions
                                // are not observed here.
                                var ignored = Task.Run(() =>
                                {
                                    myNotifications.CrossSAServices.SendWorkoutLogExerciseUpdate(activeWorkoutExerciseMapping);
                                }).ConfigureAwait(false);
                            }
                        }
                        // The log is saved once after all mappings are extended. The set list is
                        // then rebuilt, and the selection moves to whatever
                        // ActiveWorkoutLogSetMapping holds after the rebuild.
                        success = await SaveData(false);
                        GetExerciseSets(false, false, false, CurrentWorkoutLogExerciseMapping);
                        SelectedSetLog = ActiveWorkoutLogSetMapping;
                        RaisePropertyChanged(nameof(SelectedSetLog));
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure, the current and active mappings are attached to the report and false
                // is returned.
                var properties = new Dictionary<string, object> {
                    { nameof(CurrentWorkoutLogExerciseMapping), CurrentWorkoutLogExerciseMapping },
                    { nameof(ActiveWorkoutLogExerciseMappings), ActiveWorkoutLogExerciseMappings}
                };
                Fitness.Shared.Components.ExceptionComponent.Report(ex, properties);
            }

            return success;
        }
        private async Task<bool> ShowExercises()
        {

            WorkoutLogExerciseMapping selectedExerciseMapping = null;
            try
            {
                // With more than one current exercise, the user picks one by name from an action
                // sheet. Cancel, or a name that matches no mapping, leaves the selection null and
                // no page is pushed. Two mappings with the same name make SingleOrDefault throw,
                // which the catch reports before returning false.
                if (ActiveWorkoutLogExerciseMappings.Count > 1)
                {
                    List<string> iListExercises = new List<string>();
                    foreach (var exerciseMapping in ActiveWorkoutLogExerciseMappings)
                    {
                        iListExercises.Add(exerciseMapping.exercise.name);
                    }
                    var result = await CoreMethods.DisplayActionSheet(Fitness.Shared.Resx.AppRes.ShowExercise, Fitness.Shared.Resx.AppRes.Cancel, null, iListExercises.ToArray());
                    selectedExerciseMapping = ActiveWorkoutLogExerciseMappings.SingleOrDefault(a => a.exercise.name == result);
                }
                else
                {
                    // With exactly one mapping it is used directly. An empty or null list throws
                    // here and ends in the catch.
                    selectedExerciseMapping = ActiveWorkoutLogExerciseMappings[0];
                }
            }
            catch (Exception ex)
            {
                Fitness.Shared.Components.ExceptionComponent.Report(ex, nameof(selectedExerciseMapping), selectedExerciseMapping);

                return false;
            }
            if (selectedExerciseMapping != null)
            {
                // Pushes the exercise detail modally, passing the exercise id as its data.
                await CoreMethods.PushPageModel<ExerciseDetailPageModel>(selectedExerciseMapping.Exerciseid, true);
            }
            return true;
        }
        /// <summary>
        /// Data returned from a popped page goes through the same loading path as Init.
        /// </summary>
        public override async void ReverseInit(object returnedData)
        {
            await GetData(returnedData);
        }

        public Dictionary<string, string> InfoReplaceStringMap { get; set; }
        public override async void Init(object initData)
        {
            base.Init(initData);
            AssignButton = true;
            IsSetsManuel = true;
            // Maps the color string #d0d0d0 to #FFFFFF for whatever binds InfoReplaceStringMap;
            // the change is raised so bindings pick it up.
            InfoReplaceStringMap = new Dictionary<string, string> { { "#d0d0d0", "#FFFFFF" } };
            RaisePropertyChanged(nameof(InfoReplaceStringMap));
            await GetData(initData);
            // Init is async void, so its caller does not wait for loading, but the manual timer
            // starts only after GetData has finished.
            RunManualTimer();
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            User = await UserComponent.GetUserPreferences();
            // Keep-screen-on is switched on only when the user preference asks for it, while
            // ViewIsDisappearing switches it off whenever it is on.
            if (User.IsScreenAlwaysOn && !DeviceDisplay.KeepScreenOn)
            {
                DeviceDisplay.KeepScreenOn = true;
            }
            // The handler is added on each appearance and removed on each disappearance, so it is
            // subscribed only while the page is visible.
            PageWasPopped += PageWasPoppedEvent;
            App.IsInSetsPlay = true;
        }
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            if (DeviceDisplay.KeepScreenOn)
            {
                DeviceDisplay.KeepScreenOn = false;
            }
            PageWasPopped -= PageWasPoppedEvent;

        }

        async Task GetData(object initData)
        {
            CurrentCulture = Settings.CurrentCultureInfo;
            if (initData != null)
            {
                if (initData is WorkoutLog workoutLog)
                {
                    WorkoutLog = workoutLog;

                    // Only mappings flagged IsCurrent become active; ShowExercises and CreateSets
                    // work from this list.
                    ActiveWorkoutLogExerciseMappings = WorkoutLog.workoutLogExerciseMappings.Where(e => e.IsCurrent).ToList();
                    WorkoutLogExerciseMappings = new ObservableCollection<WorkoutLogExerciseMapping>(WorkoutLog.workoutLogExerciseMappings.OrderBy(w => w.DisplayOrder));
                    RaisePropertyChanged(nameof(WorkoutLogExerciseMappings));

                    if (IsWatchConnected)
                    {
                        var ignored = Task.Run(() =>
                        {
                            myNotifications.CrossSAServices.SendWorkoutLogExercises(WorkoutLog.workoutLogExerciseMappings);
                        }).ConfigureAwait(false);
                    }
                }
                await GetInitialValuesForSetLogs();
            }
        }

        public override void ShowHideSmallTimer()
        {
            // The small timer shows only for a log that is not non-stop, not completed and whose
            // active set is not completed.
            if (WorkoutLog.IsNonStop == false)
            {
                if (WorkoutLog.IsCompleted == true)
                {
                    IsSmallTimerVisible = false;
                }
                else if (ActiveWorkoutLogSetMapping.IsCompleted == true)
                {
                    IsSmallTimerVisible = false;
                }
                else
                {
                    IsSmallTimerVisible = true;
                }
            }
            else
            {
                IsSmallTimerVisible = false;
            }
            RaisePropertyChanged(nameof(IsSmallTimerVisible));
        }
        
        public async Task NavigateBackToWorkoutLog()
        {
            // When the previous page model is the workout log, a normal pop returns to it.
            // Otherwise the default navigation service pops a modal page.
            if (PreviousPageModel is WorkoutLogPageModel && PreviousPageModel != null)
            {
                await CoreMethods.PopPageModel();
            }
            else
            {
                await FreshIOC.Container.Resolve<IFreshNavigationService>(Constants.DefaultNavigationServiceName).PopPage(true);
            }
        }

    }
}
