/*
 * Drives a workout-logging screen: it tracks the workout log, the exercise mappings flagged
 * IsCurrent (one exercise, or a superset group sharing a DisplayOrder), their sets flattened into
 * bindable lists, and the set the user or watch is acting on. GetExerciseSets rebuilds that state
 * from the IsCurrent flags, and ResetCurrentExercise and CheckIfLastSet move those flags to the
 * next incomplete group before rebuilding. A paired watch talks to the page through the
 * MessagingCenter "UpdateLog" channel, which GetNotificationMode subscribes to once and removes
 * when neither the watch nor the foreground service is active. Changes are persisted through
 * AkavacheDB in SaveData. Derived pages supply the set commands and the virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using myNotifications;
using PopupEssentials;
using Xamarin.Forms;
using Fitness.Shared.Components;
using ixvaTec;
using ixvaTec.Components;

namespace ixvaTec
{
    /// <summary>
    /// Base for set-logging pages. Derived pages must assign the five virtual set commands, because
    /// the watch handler calls Execute on them; a null command throws inside the handler and is
    /// only reported.
    /// </summary>
    public class BaseSetsLogPageModel : BaseSetsPageModel, IBaseSetsLogPageModel
    {
        /// <summary>
        /// Set to true by GetNotificationMode(true) and set to false after a confirmed disconnect.
        /// </summary>
        private bool isWatchConnected;

        /// <summary>
        /// Holds the sets of every current exercise, in mapping order, so a superset round shows
        /// all its exercises' sets together.
        /// </summary>
        private ObservableCollection<WorkoutLogSetMapping> workoutSetWeightLogs;

        /// <summary>
        /// Holds only the sets of CurrentWorkoutLogExerciseMapping; the watch's prev/next
        /// navigation is bounded by its count.
        /// </summary>
        private ObservableCollection<WorkoutLogSetMapping> activeWorkoutSetWeightLogs;

        /// <summary>
        /// The set shown as selected and reported to the watch; prev/next moves it by SetNumber.
        /// </summary>
        private WorkoutLogSetMapping selectedSetLog;

        private WorkoutLogExerciseMapping currentWorkoutLogExerciseMapping;

        private WorkoutLogSetMapping savedSet;

        /// <summary>
        /// The set that the watch commands (30secs, donerest, deleteset, pause) act on.
        /// </summary>
        private WorkoutLogSetMapping activeWorkoutLogSetMapping;

        private bool showExerciseRating = false;

        /// <summary>
        /// PAGEMODEL INIT
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            // The base runs first, then this instance is registered so code resolving
            // IBaseSetsLogPageModel through DependencyService gets the page that is currently
            // appearing.
            base.ViewIsAppearing(sender, e);
            DependencyService.RegisterSingleton<IBaseSetsLogPageModel>(this);
            // Passing false does not force a connection; it only refreshes the subscription and
            // reports the watch flag, so the message is sent only while a watch is connected.
            if (GetNotificationMode(false))
                CrossSAServices.SendMessage("14");
        }

        /// <summary>
        /// Raises a change notification so bound controls follow the connection state.
        /// </summary>
        public bool IsWatchConnected
        {
            get => isWatchConnected;
            set
            {
                isWatchConnected = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A display string such as "250 kcal"; GetTotalBurnCalories sets it and the
        /// "workoutloginfo" message sends it to the watch as is.
        /// </summary>
        public string TotalCaloriesBurnt
        {
            get => totalCaloriesBurnt;
            set
            {
                totalCaloriesBurnt = value;
                RaisePropertyChanged();
            }
        }

        public WorkoutLog WorkoutLog { get; set; }

        public List<WorkoutLogExerciseMapping> ActiveWorkoutLogExerciseMappings { get; set; }

        public ObservableCollection<WorkoutLogSetMapping> WorkoutSetWeightLogs
        {
            // Created lazily so bindings never see null.
            get => workoutSetWeightLogs ?? (workoutSetWeightLogs = new ObservableCollection<WorkoutLogSetMapping>());
            set
            {
                // Assigning null is ignored and keeps the previous collection.
                if (value == null)
                    return;
                workoutSetWeightLogs = value;
                workoutSetWeightLogs.OrderBy(s => s.SetNumber).ToList();
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<WorkoutLogSetMapping> ActiveWorkoutSetWeightLogs
        {
            get
            {
                // Lazily created for the same reason as WorkoutSetWeightLogs; a null assignment is
                // likewise ignored.
                if (activeWorkoutSetWeightLogs == null) activeWorkoutSetWeightLogs = new ObservableCollection<WorkoutLogSetMapping>();
                return activeWorkoutSetWeightLogs;
            }
            set
            {
                if (value != null)
                {
                    activeWorkoutSetWeightLogs = value;
                    activeWorkoutSetWeightLogs.OrderBy(s => s.SetNumber).ToList();
                    RaisePropertyChanged();
                }
            }
        }

        public WorkoutLogSetMapping SelectedSetLog
        {
            get => selectedSetLog;
            set
            {
                // Null and the same reference are ignored, so reselecting the current set sends
                // nothing to the watch.
                if (value == null) return;
                if (selectedSetLog != null && selectedSetLog == value) return;
                selectedSetLog = value;
                RaisePropertyChanged();

                // The watch push is wrapped so a failure is reported with the connection state
                // instead of escaping into the binding that set the property.
                try { FetchCurrentLogSetMappingAndSend(); } catch (Exception ex) { ex.Report($"{nameof(IsWatchConnected)}:", IsWatchConnected); }
            }
        }

        public void FetchCurrentLogSetMappingAndSend()
        {
            // Runs only while the watch flag is set, on a background task that is not awaited.
            // SelectedSetLog is read inside the task, so it sends the value current when the task
            // runs. The first field is "set/total": set 2 of an exercise with 4 sets gives "2/4".
            // The unit suffix is " lbs" for a pounds log and " kg" otherwise.
            if (GetNotificationMode(false))
                Task.Run(() =>
                {
                    if (SelectedSetLog != null)
                        CrossSAServices.SendSetInfo($"{SelectedSetLog.SetNumber}/{CurrentWorkoutLogExerciseMapping.WorkoutLogSetMappings.Count}",
                            SetComponent.GetSetTypePrefix(SelectedSetLog.SetTypeId),
                            SelectedSetLog.SetTypeId == 1,
                            SelectedSetLog.AmountExec, SelectedSetLog.Weight, WorkoutLog.WeightUnitId == (int)Enums.WeightUnit.Pounds ? " lbs" : " kg", CurrentWorkoutLogExerciseMapping.Exerciseid);
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// Prevents SubscribeWatchActions from running again while a subscription is active;
        /// cleared when the subscription is removed.
        /// </summary>
        public bool IsAlreadySubscribed { get; set; }

        public bool GetNotificationMode(bool connectNow, bool isWatch = true)
        {
            try
            {
                // The flag is raised only when connecting a watch; calling with connectNow false
                // never clears it.
                if (connectNow && isWatch)
                    IsWatchConnected = connectNow;

                // Either a connected watch or the running foreground service keeps the
                // subscription alive.
                if (IsWatchConnected || App.IsForegroundServiceRunning)
                {
                    if (!IsAlreadySubscribed)
                        SubscribeWatchActions();
                }
                else if (!IsWatchConnected && !App.IsForegroundServiceRunning)
                {
                    IsAlreadySubscribed = false;
                    MessagingCenter.Unsubscribe<object, string>(this, "UpdateLog");
                }
            }
            catch (Exception ex)
            {
                ex.Report($"{nameof(ActiveWorkoutLogSetMapping)}", ActiveWorkoutLogSetMapping);
            }

            // Returns only the watch flag, so a subscription kept alive by the foreground service
            // alone still yields false.
            return IsWatchConnected;
        }

        /// <summary>
        /// GET DATA FROM WATCH
        /// </summary>
        private void SubscribeWatchActions()
        {
            // Removing first guarantees that repeated calls leave a single handler and do not run
            // each watch command twice.
            try
            {
                MessagingCenter.Unsubscribe<object, string>(this, "UpdateLog");
            }
            catch (Exception)
            {
                //Implementation runs first time even no exist on messaging center so may have error
            }
            MessagingCenter.Subscribe<object, string>(this, "UpdateLog", (sender, data) =>
             {
                 // Marshalled to the main thread because the handlers run commands and change
                 // bound properties.
                 Device.BeginInvokeOnMainThread(async () =>
                 {
                     try
                     {
                         // Known keywords are handled here; any other text, including the
                         // pipe-separated forms, goes to ReceivedData.
                         switch (data)
                         {
                             case "30secs":
                                 if (ActiveWorkoutLogSetMapping != null)
                                     Add30SecsClick.Execute(ActiveWorkoutLogSetMapping);
                                 break;

                             case "addset":
                                 // Unlike the other set commands, this runs even when no set is
                                 // active, passing null as the parameter.
                                 NewSet.Execute(ActiveWorkoutLogSetMapping);
                                 break;

                             case "donerest":
                                 if (ActiveWorkoutLogSetMapping != null)
                                     CompleteSetClick.Execute(ActiveWorkoutLogSetMapping);
                                 break;

                             case "deleteset":
                                 if (ActiveWorkoutLogSetMapping != null)
                                     DeleteSetCmd.Execute(ActiveWorkoutLogSetMapping);
                                 break;

                             case "prevset":
                                 // Set numbers are assumed to run from 1 to the count of the
                                 // current exercise's sets. With 3 sets, "nextset" on set 3 and
                                 // "prevset" on set 1 do nothing.
                                 if (SelectedSetLog != null && SelectedSetLog.SetNumber > 1)
                                     GetSelectedLog(SelectedSetLog.SetNumber - 1);
                                 break;

                             case "nextset":
                                 if (SelectedSetLog != null && SelectedSetLog.SetNumber < ActiveWorkoutSetWeightLogs.Count)
                                     GetSelectedLog(SelectedSetLog.SetNumber + 1);
                                 break;

                             case "workoutloginfo":
                                 Task.Run(() =>
                                 {
                                     // Sends elapsed time since the log was created, the calorie
                                     // string and the rest-time seconds. The task does not start
                                     // if Ct is already cancelled.
                                     CrossSAServices.SendWorkoutLogInfo(GetTotalTimeText(DateTimeOffset.Now.Subtract(WorkoutLog.DateCreatedLocal)), TotalCaloriesBurnt, GetTotalSecs());
                                 }, Ct).ConfigureAwait(false);
                                 break;

                             case "pull":
                                 // With no current exercise the whole message is dropped,
                                 // including the set and exercise-list pushes below.
                                 if (currentWorkoutLogExerciseMapping == null) return;
                                 CrossSAServices.SendExerciseInfo(currentWorkoutLogExerciseMapping.exercise.id, currentWorkoutLogExerciseMapping.exercise.name);
                                 FetchCurrentLogSetMappingAndSend();
                                 Task.Run(() =>
                                 {
                                     CrossSAServices.SendWorkoutLogExercises(WorkoutLog.workoutLogExerciseMappings);
                                 }).ConfigureAwait(false);
                                 break;

                             case "completed":
                                 await new WorkoutLogComponent { WorkoutLog = WorkoutLog, CoreMethods = CoreMethods, IsModal = true, _navigation = _navigation }.CompleteAction(CompleteWorkoutResult.name.Completed);
                                 break;

                             case "addexercise":
                                 // Any open CompleteWorkoutPopupPage is closed before the
                                 // add-exercise action runs on a component wired to this page's
                                 // navigation.
                                 await PromptDialogs.PopAllPopupAsync<CompleteWorkoutPopupPage>(_navigation, false);
                                 await new WorkoutLogComponent { WorkoutLog = WorkoutLog, CoreMethods = CoreMethods, IsModal = true, _navigation = _navigation }.CompleteAction(CompleteWorkoutResult.name.AddExercise);
                                 break;

                             case "pause":
                                 if (ActiveWorkoutLogSetMapping != null)
                                     PauseClicked.Execute(ActiveWorkoutLogSetMapping);
                                 break;

                             // Accepted with no action so that it does not fall through to
                             // ReceivedData, which would try to parse it as a reps|weight pair.
                             case "donetimer":
                                 break;

                             default:
                                 await ReceivedData(data);
                                 break;
                         }
                     }
                     catch (Exception ex)
                     {
                         // Covers every branch, including a missing field in a pipe-separated
                         // message and an unassigned command.
                         ex.Report($"data:", data);
                     }
                 });
             });
            // Set after the subscription so GetNotificationMode will not subscribe again.
            IsAlreadySubscribed = true;
        }

        /// <summary>
        /// GET TOTAL TIME AS SECONDS
        /// </summary>
        public int GetTotalSecs() => AkavacheDB.UserPreferences?.RestTime > 0 ? AkavacheDB.UserPreferences.RestTime : 60;

        /// <summary>
        /// SHOWS TOTAL BURNT CALORIES ON LOG WORKOUT
        /// </summary>
        public void GetTotalBurnCalories() => TotalCaloriesBurnt = Convert.ToInt32(WorkoutLog.TotalBurntCalories).ToString() + " kcal";

        /// <summary>
        /// GET TIME TEXT
        /// </summary>
        public string GetTotalTimeText(TimeSpan totalTime)
        {
            // Uses only the Hours component and drops seconds: 1 h 5 min gives "01" + hourSign +
            // ":05" + minSign. A span of 25 h 30 min shows as "01" hours because whole days are
            // not counted.
            return $"{totalTime.Hours:00}{AppRes.hourSign}:{totalTime.Minutes:00}{AppRes.minSign}";
        }

        /// <summary>
        /// GET SET INFO TO DISPLAY IT SELECTED
        /// </summary>
        private void GetSelectedLog(int targetSetNo)
        {
            // Matching on ExerciseName keeps navigation inside the selected set's exercise when
            // the list holds superset sets. SingleOrDefault throws if two sets share a name and
            // number; the watch handler reports that.
            var selected = ActiveWorkoutSetWeightLogs.SingleOrDefault(s => s.ExerciseName == SelectedSetLog?.ExerciseName && s.SetNumber == targetSetNo);
            if (selected != null)
                SelectedSetLog = selected;
        }

        private async Task ReceivedData(string data)
        {
            // Messages are pipe-separated, for example "delex|exerciseId|displayOrder",
            // "ex|exerciseId|displayOrder" or "reps|weight".
            var sep = data.Split('|');
            switch (sep[0])
            {
                case "delex":
                    if (int.TryParse(sep[1], out var exerciseId))
                    {
                        if (int.TryParse(sep[2], out var orderId))
                        {
                            // Exercise id and DisplayOrder together identify a mapping, because
                            // the same exercise can appear at several positions in the log.
                            var exercise = WorkoutLog.workoutLogExerciseMappings.SingleOrDefault(w => w.Exerciseid == exerciseId && w.DisplayOrder == orderId);
                            if (exercise != null)
                                await DeleteData(exercise);
                        }
                    }
                    break;

                case "ex":
                    if (int.TryParse(sep[1], out var exId))
                    {
                        if (int.TryParse(sep[2], out var orId))
                        {
                            var exercise = WorkoutLog.workoutLogExerciseMappings.SingleOrDefault(w => w.Exerciseid == exId && w.DisplayOrder == orId);
                            // Set before the assignment so the setter does not echo the exercise
                            // back to the watch. The setter clears the flag only when it runs past
                            // its guards, so if no mapping is found or it is already current, the
                            // flag stays set until the next real change.
                            IsReceived = true;
                            if (exercise != null)
                                CurrentWorkoutLogExerciseMapping = exercise;
                        }
                    }
                    break;

                default:
                    // A reps|weight message needs a selected set to apply to; if none is selected
                    // it is dropped.
                    if (SelectedSetLog == null) return;
                    if (int.TryParse(sep[0], out int mulSel))
                    {
                        // "12|40.5" sets 12 repetitions and a weight of 40.5, makes the selected
                        // set the active one and saves it through the derived page's command.
                        SelectedSetLog.AmountExec = mulSel;
                        SelectedSetLog.Weight = Operations.GetDouble(sep[1]);
                        ActiveWorkoutLogSetMapping = SelectedSetLog;
                        SaveSetClick.Execute(ActiveWorkoutLogSetMapping);
                    }
                    break;
            }
        }

        /// <summary>
        /// Assigned by derived pages; the watch handler and ReceivedData execute them with the
        /// active set as the parameter.
        /// </summary>
        public virtual Command PauseClicked { get; set; }
        public virtual Command CompleteSetClick { get; set; }
        public virtual Command Add30SecsClick { get; set; }
        public virtual Command DeleteSetCmd { get; set; }
        public virtual Command SaveSetClick { get; set; }

        public Command DisconnectCmd
        {
            get
            {
                // Each read builds a new Command.
                return new Command(async () =>
                {
                    await WatchDisconnectAsync();
                });
            }
        }

        private async Task<bool> WatchDisconnectAsync()
        {
            try
            {
                // Returns false on cancel or on any exception. True requires both the confirmation
                // and a successful SAService.Cancel.
                var confirmDisconnect = await CoreMethods.DisplayAlert("", $"{AppRes.Stop}?", AppRes.OK, AppRes.Cancel);
                if (confirmDisconnect)
                    IsWatchConnected = false;
                // The connection flag is cleared only when the user confirms. Cancel() is only
                // called after confirmation because of the short-circuit &&.
                return (confirmDisconnect && CrossSAServices.SAService.Cancel());
            }
            catch (Exception ex)
            {
                ex.Report($"{nameof(IsWatchConnected)}", IsWatchConnected);
                return false;
            }
        }

        /// <summary>
        /// When true, assigning CurrentWorkoutLogExerciseMapping does not reload its sets.
        /// </summary>
        public bool IsSaveSet { get; set; }

        public ObservableCollection<WorkoutLogExerciseMapping> WorkoutLogExerciseMappings { get; set; }

        public WorkoutLogSetMapping ActiveWorkoutLogSetMapping
        {
            get => activeWorkoutLogSetMapping;
            // Raises no change notification of its own.
            set
            {
                activeWorkoutLogSetMapping = value;
                // Shows the rating when the active set is the last set of the current exercise,
                // for example set 4 of 4. Two null values also compare equal, so null with no
                // current exercise gives true.
                ShowExerciseRating(ActiveWorkoutLogSetMapping?.SetNumber == CurrentWorkoutLogExerciseMapping?.WorkoutLogSetMappings.Count ? true : false);
            }
        }

        /// <summary>
        /// Hook for derived pages; does nothing here.
        /// </summary>
        protected virtual void ShowExerciseRating(bool display) { }

        /// <summary>
        /// Marks an exercise change as coming from the watch so it is not sent back.
        /// </summary>
        public bool IsReceived { get; set; }

        public WorkoutLogExerciseMapping CurrentWorkoutLogExerciseMapping
        {
            get => currentWorkoutLogExerciseMapping;
            // Raises no change notification; GetExerciseSets raises it explicitly after its
            // rebuild.
            set
            {
                // Null and the same reference are ignored, which also stops the nested
                // reassignment inside GetExerciseSets from reloading again.
                if (value == null) return;
                if (currentWorkoutLogExerciseMapping != null && currentWorkoutLogExerciseMapping == value) return;
                // The field is stored before the reload so the rebuild reads the new mapping.
                currentWorkoutLogExerciseMapping = value;
                if (!IsSaveSet)
                    GetCurrentWorkoutExerciseMappingAndSets();
                try
                {
                    // Notifies the watch only when connected and the change did not come from the
                    // watch.
                    if (GetNotificationMode(false) && !IsReceived)
                        CrossSAServices.SendExerciseInfo(currentWorkoutLogExerciseMapping.exercise.id, currentWorkoutLogExerciseMapping.exercise.name);
                }
                catch (Exception ex)
                {
                    ex.Report($"{nameof(IsWatchConnected)}:", IsWatchConnected);
                }
                IsReceived = false;
            }
        }

        public virtual void GetCurrentWorkoutExerciseMappingAndSets()
        {
            // Clears IsCurrent on the old group, marks the new mapping's DisplayOrder group
            // current and rebuilds the set lists, keeping a completed exercise's last set active.
            // The hook then runs so a derived page can pick its set.
            ResetCurrentExercise(CurrentWorkoutLogExerciseMapping, null, false, true);
            GetSelectedSet();
        }

        public WorkoutLogSetMapping SavedSet
        {
            get => savedSet;
            set
            {
                // Null is ignored, so the last saved set stays available.
                if (value == null) return;
                savedSet = value;
                RaisePropertyChanged();
            }
        }

        public Command AddExerciseClick
        {
            get
            {
                // Each read builds a new Command that awaits the virtual AddExercise.
                return new Command(async () =>
                {
                    await AddExercise();
                });
            }
        }

        /// <summary>
        /// Default does nothing; derived pages provide the behaviour.
        /// </summary>
        public virtual async Task AddExercise() => await Task.FromResult(true);

        public virtual void GetSelectedSet() { }

        public bool IsPaused { get; set; }

        public bool IsSoundOn { get; set; }

        /// <summary>
        /// SAVE DATA
        /// </summary>
        public async Task<bool> SaveData(bool isWorkout = false)
        {
            var success = false;
            try
            {
                // With isWorkout true, the base class's Workout is saved under its own key.
                // Otherwise the workout log is saved.
                var db = new AkavacheDB();
                if (isWorkout)
                    success = await db.SaveAsync(Workout, Workout.Key, true);
                else
                {
                    // The count check matters because All returns true for an empty list, so an
                    // exercise with no sets would otherwise be marked completed.
                    if ((CurrentWorkoutLogExerciseMapping?.WorkoutLogSetMappings?.Count ?? 0) > 0)
                    {
                        //Set exercise to completed if all sets are completed
                        var allSetsCompleted = CurrentWorkoutLogExerciseMapping.WorkoutLogSetMappings.All(s => s.IsCompleted);
                        if (allSetsCompleted)
                        {
                            CurrentWorkoutLogExerciseMapping.IsCompleted = true;
                            if (IsWatchConnected)
                            {
                                // The watch update runs in the background and is not awaited, so
                                // the save does not wait for it.
                                Task.Run(() =>
                                {
                                    CrossSAServices.SendWorkoutLogExerciseUpdate(CurrentWorkoutLogExerciseMapping);
                                }).ConfigureAwait(false);
                            }
                        }
                    }
                    // Stamped with local time just before the log is written.
                    WorkoutLog.DateModified = DateTime.Now;
                    success = await db.SaveAsync(WorkoutLog, WorkoutLog.Key, true);
                }
            }
            catch (Exception ex)
            {
                // Failures are reported and give false, so callers must check the result rather
                // than catch.
                ex.Report("save sets failed", WorkoutLog);
            }
            return success;
        }

        /// <summary>
        /// Hook for derived pages; null means the implementation decides the pause state.
        /// </summary>
        public virtual void PausePlay(bool? pause = null) { }

        #region LongTap Activities

        public async Task LongTapActions(WorkoutLogExerciseMapping workoutLogExerciseMapping)
        {
            try
            {
                var templateWorkouts = AppRes.TemplateWorkouts;
                var actionList = new List<string>
                {
                    AppRes.Info.ToUpper(),
                    AppRes.ReorderExercises.ToUpper(),
                    AppRes.Delete.ToUpper()
                };

                if (!workoutLogExerciseMapping.IsCompleted)
                {
                    // The alternative option is offered only before any set of an unfinished
                    // exercise has been completed.
                    if (workoutLogExerciseMapping.WorkoutLogSetMappings.All(s => !s.IsCompleted))
                        actionList.Insert(0, AppRes.Alternative.ToUpper());
                }

                // The chosen text is matched against the same uppercased labels. Cancel or
                // dismissal matches none, so nothing happens.
                var action = await CoreMethods.DisplayActionSheet($"{AppRes.SelectAction}:", AppRes.Cancel, null, actionList.ToArray());
                if (action == AppRes.Delete.ToUpper())
                    await DeleteClick(workoutLogExerciseMapping);
                else if (action == AppRes.Alternative.ToUpper())
                    await CoreMethods.PushPageModel<ExerciseSearchPageModel>(new Tuple<WorkoutLog, WorkoutLogExerciseMapping, bool>(this.WorkoutLog, workoutLogExerciseMapping, true));
                else if (action == AppRes.ReorderExercises.ToUpper())
                    await CoreMethods.PushPageModel<ReorderWorkoutLogExercisesPageModel>(WorkoutLog);
                else if (action == AppRes.Info.ToUpper())
                    await CoreMethods.PushPageModel<ExerciseDetailPageModel>(workoutLogExerciseMapping.Exerciseid);
            }
            catch (Exception ex)
            {
                ex.Report($"{nameof(workoutLogExerciseMapping)}", workoutLogExerciseMapping);
            }
        }
        /// <summary>
        /// Default does nothing; derived pages override it.
        /// </summary>
        public virtual async Task ShowSets() => await Task.FromResult(true);

        public Command<WorkoutLogExerciseMapping> CompleteExerciseClick
        {
            get
            {
                // Each read builds a new typed Command that passes the tapped mapping to the
                // virtual CompleteExercise.
                return new Command<WorkoutLogExerciseMapping>(async (WorkoutLogExerciseMapping selectedWorkoutLogExerciseMapping) =>
                {
                    await CompleteExercise(selectedWorkoutLogExerciseMapping);
                });
            }
        }

        public Command ShowHistoryCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Opens the history popup for the current exercise, keyed to this log.
                    await PromptDialogs.PushNewPopup(new ExerciseLogsPopupPage(CurrentWorkoutLogExerciseMapping, WorkoutLog.Key), _navigation);
                });
            }
        }

        /// <summary>
        /// Default does nothing; derived pages override it.
        /// </summary>
        public virtual async Task CompleteExercise(WorkoutLogExerciseMapping selectedWorkoutLogExerciseMapping) => await Task.FromResult(true);
#endregion

        /// <summary>
        /// GET EXERCISE SETS
        /// </summary>
        public async void GetExerciseSets(bool showCompleteMessage = true, bool loadImages = false, bool dontResetCompletedExercise = false, WorkoutLogExerciseMapping selectedWorkoutLogExerciseMapping = null, bool isSetsPlay = false)
        {
            try
            {
                // The current group is whatever mappings carry IsCurrent; the other methods move
                // that flag.
                ActiveWorkoutLogExerciseMappings = WorkoutLog.workoutLogExerciseMappings?.Where(e => e.IsCurrent).ToList();
                // All is true for an empty list, so a log with no current mapping also asks
                // CheckIfLastSet whether the workout is finished.
                if (!dontResetCompletedExercise && ActiveWorkoutLogExerciseMappings != null && ActiveWorkoutLogExerciseMappings.All(e => e.IsCompleted))
                {
                    //Completed, no need to proceed further
                    if (await CheckIfLastSet(false, null, showCompleteMessage, loadImages))
                    {
                        // This branch runs only when every exercise in the log is completed. It
                        // shows the last set of the first current exercise and stops.
                        this.WorkoutSetWeightLogs =
                            new ObservableCollection<WorkoutLogSetMapping>(
                                ActiveWorkoutLogExerciseMappings.SelectMany(s => s.WorkoutLogSetMappings));
                        this.CurrentWorkoutLogExerciseMapping =
                            this.ActiveWorkoutLogExerciseMappings.First();
                        this.ActiveWorkoutSetWeightLogs =
                            new ObservableCollection<WorkoutLogSetMapping>(CurrentWorkoutLogExerciseMapping
                                .WorkoutLogSetMappings);
                        this.ActiveWorkoutLogSetMapping =
                            this.ActiveWorkoutSetWeightLogs.Last();
                        this.SelectedSetLog = this.ActiveWorkoutLogSetMapping;
                        RaisePropertyChanged(nameof(CurrentWorkoutLogExerciseMapping));
                        return;
                    }
                }

                // When CheckIfLastSet returned false, it has already moved the flags and run this
                // method again, so the property is read afresh here.
                if (ActiveWorkoutLogExerciseMappings == null || ActiveWorkoutLogExerciseMappings.Count == 0)
                    return;

                // More than one current mapping means a superset. SelectedExerciseid is then left
                // unchanged and the title becomes the superset label.
                IsSuperSet = ActiveWorkoutLogExerciseMappings.Count > 1;

                List<WorkoutLogSetMapping> addAll = new List<WorkoutLogSetMapping>();

                foreach (var activeWorkoutLogExerciseMapping in
                    ActiveWorkoutLogExerciseMappings.Where(activeWorkoutLogExerciseMapping => activeWorkoutLogExerciseMapping != null))
                {
                    // An exercise with an empty set list gets set 1, so there is always a set to
                    // select.
                    if (activeWorkoutLogExerciseMapping.WorkoutLogSetMappings?.Count == 0)
                        activeWorkoutLogExerciseMapping.WorkoutLogSetMappings.Add(new WorkoutLogSetMapping { SetNumber = 1 });

                    if (IsSuperSet)
                    {
                        Title = AppRes.SuperSetExercises;
                    }
                    else
                    {
                        Title = activeWorkoutLogExerciseMapping.exercise.name;
                        SelectedExerciseid = activeWorkoutLogExerciseMapping.Exerciseid;
                    }

                    var d = activeWorkoutLogExerciseMapping.WorkoutLogSetMappings;
                    // The Select is run only for its side effects; ToList forces it. It copies
                    // exercise flags and names onto each set, and those names are what later
                    // lookups match on.
                    d?.Select(c =>
                    {
                        c.TimeOnly = activeWorkoutLogExerciseMapping.exercise.TimeOnly;
                        c.IsCountable = activeWorkoutLogExerciseMapping.exercise.IsCountable;
                        c.ExerciseName = activeWorkoutLogExerciseMapping.exercise?.name;
                        c.ExerciseNameEN =
                            !string.IsNullOrWhiteSpace(activeWorkoutLogExerciseMapping.exercise?.nameEN)
                                ? activeWorkoutLogExerciseMapping.exercise.nameEN
                                : null;
                        return c;
                    }).ToList();
                    addAll.AddRange(activeWorkoutLogExerciseMapping.WorkoutLogSetMappings);
                }

                // Replacing the whole collection raises one change notification instead of one per
                // set.
                this.WorkoutSetWeightLogs = new ObservableCollection<WorkoutLogSetMapping>(addAll);

                if (selectedWorkoutLogExerciseMapping == null)
                {
                    if (dontResetCompletedExercise)
                    {
                        // To keep a completed exercise in view, the highest-numbered set is used.
                        ActiveWorkoutLogSetMapping = addAll.OrderByDescending(o => o.SetNumber).FirstOrDefault();
                    }
                    else
                    {
                        // The lowest-numbered incomplete set is used. With set 1 done and sets 2
                        // and 3 open, set 2 becomes active. In a superset the sort is stable, so
                        // the first exercise's set wins a tie on number.
                        ActiveWorkoutLogSetMapping = addAll.Where(s => !s.IsCompleted).OrderBy(o => o.SetNumber).FirstOrDefault();
                    }

                    // The current exercise is found through the active set's name, and that
                    // exercise's sets then feed the navigation list.
                    CurrentWorkoutLogExerciseMapping = ActiveWorkoutLogExerciseMappings.First(a => a.exercise.name == ActiveWorkoutLogSetMapping.ExerciseName);
                    ActiveWorkoutSetWeightLogs = new ObservableCollection<WorkoutLogSetMapping>(CurrentWorkoutLogExerciseMapping.WorkoutLogSetMappings);
                }
                else
                {
                    CurrentWorkoutLogExerciseMapping = selectedWorkoutLogExerciseMapping;
                    ActiveWorkoutLogSetMapping =
                        CurrentWorkoutLogExerciseMapping.WorkoutLogSetMappings.Where(s => !s.IsCompleted).OrderBy(o => o.SetNumber).FirstOrDefault()
                        ?? CurrentWorkoutLogExerciseMapping.WorkoutLogSetMappings.Last();
                    ActiveWorkoutSetWeightLogs = new ObservableCollection<WorkoutLogSetMapping>(selectedWorkoutLogExerciseMapping?.WorkoutLogSetMappings);
                    // The private overload only moves the IsCurrent flags, so it can run here
                    // without calling GetExerciseSets again.
                    ResetCurrentExercise(selectedWorkoutLogExerciseMapping);
                }

                // Going through the setter sends the set to the watch when it changes.
                SelectedSetLog = ActiveWorkoutLogSetMapping;

                // Raised explicitly because the setters' same-reference guards can skip
                // notification, and the exercise setter never raises one.
                RaisePropertyChanged(nameof(SelectedSetLog));
                RaisePropertyChanged(nameof(CurrentWorkoutLogExerciseMapping));

                // Hook for derived pages; does nothing here.
                ShowHideSmallTimer();
            }
            catch (Exception ex)
            {
                var parameters = new Dictionary<string, object> { { nameof(ActiveWorkoutLogExerciseMappings), ActiveWorkoutLogExerciseMappings }, { nameof(CurrentWorkoutLogExerciseMapping), CurrentWorkoutLogExerciseMapping } };
                ex.Report(parameters);
            }
        }

        public virtual void ShowHideSmallTimer() { }

        /// <summary>
        /// ALL EXERCISES IN THE SELECTED ORDER SHOULD BE SET CURRENT ELSE ROUNDS WOULD BE MIXED
        /// </summary>
        public void UpdateCurrentSets()
        {
            try
            {
                if (WorkoutLog.workoutLogExerciseMappings == null) return;

                // Exercises in one superset share a DisplayOrder, so all of them are flagged.
                // Other flags are not cleared here.
                WorkoutLog.workoutLogExerciseMappings
                    .Where(e => e.DisplayOrder == CurrentWorkoutLogExerciseMapping?.DisplayOrder)
                    .Select(c =>
                    {
                        c.IsCurrent = true;
                        return c;
                    })
                    .ToList();
            }
            catch (Exception ex)
            {
                ex.Report("ResetActiveExercisesAndSets", WorkoutLog);
            }
        }

        /// <summary>
        /// Holds the result of the completion flow that CheckIfLastSet runs.
        /// </summary>
        public bool Completed { get; set; }

        public async Task<bool> CheckIfLastSet(bool inCompleteSetExist, WorkoutLogExerciseMapping selectedWorkoutLogExerciseMapping = null, bool showCompleteMessage = true, bool loadImages = false)
        {
            try
            {
                // When an incomplete set exists, nothing is checked and the method returns false.
                if (!inCompleteSetExist)
                {
                    // Sorting by DisplayOrder lets ResetCurrentExercise take the first group in
                    // workout order.
                    var inCompletedExercises = WorkoutLog.workoutLogExerciseMappings.Where(s => !s.IsCompleted).OrderBy(e => e.DisplayOrder).ToList();
                    if (inCompletedExercises.Count == 0)
                    {
                        // With every exercise completed, it returns true whether or not the
                        // completion flow is shown.
                        if (showCompleteMessage)
                        {
                            //completed
                            Completed = await new WorkoutLogComponent().CompleteWorkoutLog(WorkoutLog, CoreMethods, _navigation, true, true, true, WorkoutLog.IsNonStop, true);
                            return true;
                        }
                        return true;
                    }
                    else
                    {
                        // The flags are moved to the next incomplete group and the sets rebuilt
                        // before the log is saved, so the stored log records the new current
                        // group.
                        ResetCurrentExercise(selectedWorkoutLogExerciseMapping, inCompletedExercises, loadImages);
                        await SaveData();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Report("CheckIfLastSet on BaseSetsLogPageModel", WorkoutLog);
            }

            // False means the workout is not finished, or that an error was reported.
            return false;
        }

        public void ResetCurrentExercise(WorkoutLogExerciseMapping selectedWorkoutLogExerciseMapping, List<WorkoutLogExerciseMapping> inCompletedExercises, bool loadImages = false, bool dontResetCompletedExercise = false)
        {
            if (ActiveWorkoutLogExerciseMappings?.Count > 0)
            {
                // The previous group is identified by the DisplayOrder of its first mapping, and
                // every mapping with that order loses its flag.
                WorkoutLog.workoutLogExerciseMappings?
                    .Where(w => w.DisplayOrder == ActiveWorkoutLogExerciseMappings[0].DisplayOrder)
                    .Select(c =>
                    {
                        c.IsCurrent = false;
                        return c;
                    }).ToList();
            }

            if (selectedWorkoutLogExerciseMapping != null)
            {
                // An explicit selection wins over the incomplete list; its whole DisplayOrder
                // group becomes current.
                WorkoutLog.workoutLogExerciseMappings?.Where(w => w.DisplayOrder == selectedWorkoutLogExerciseMapping.DisplayOrder)
                    .Select(c =>
                    {
                        c.IsCurrent = true;
                        return c;
                    }).ToList();
            }
            else if (inCompletedExercises?.Count > 0)
            {
                if (inCompletedExercises.Count == 1)
                {
                    inCompletedExercises[0].IsCurrent = true;
                }
                else if (inCompletedExercises.Count > 1)
                {
                    // Walks the sorted list from the start and stops at the first change of
                    // DisplayOrder. With orders [3, 3, 5], the first two are marked and the second
                    // becomes current. Each assignment goes through the exercise setter, which
                    // reloads sets unless IsSaveSet is true.
                    for (int i = 0; i < inCompletedExercises.Count; i++)
                    {
                        inCompletedExercises[i].IsCurrent = true;
                        CurrentWorkoutLogExerciseMapping = inCompletedExercises[i];
                        if (inCompletedExercises.Count == i + 1 || inCompletedExercises[i].DisplayOrder != inCompletedExercises[i + 1].DisplayOrder)
                            break;
                    }
                }
            }

            // The set lists are rebuilt from the new flags.
            GetExerciseSets(loadImages, false, dontResetCompletedExercise, selectedWorkoutLogExerciseMapping);
            if (loadImages)
                GetImages(true);
        }

        /// <summary>
        /// Moves the IsCurrent flags to the selected mapping's group without rebuilding. A null
        /// selection only clears the old group.
        /// </summary>
        private void ResetCurrentExercise(WorkoutLogExerciseMapping selectedWorkoutLogExerciseMapping)
        {
            if (ActiveWorkoutLogExerciseMappings?.Count > 0)
            {
                WorkoutLog.workoutLogExerciseMappings?
                    .Where(w => w.DisplayOrder == ActiveWorkoutLogExerciseMappings[0].DisplayOrder)
                    .Select(c =>
                    {
                        c.IsCurrent = false;
                        return c;
                    }).ToList();
            }

            WorkoutLog.workoutLogExerciseMappings?.Where(w => w.DisplayOrder == selectedWorkoutLogExerciseMapping?.DisplayOrder)
                .Select(c =>
                {
                    c.IsCurrent = true;
                    return c;
                }).ToList();
        }

        /// <summary>
        /// Default returns two empty lists; derived pages supply the exercise media.
        /// </summary>
        public virtual (List<ExerciseImage> exerciseImage, List<ExerciseGif> exerciseGif) GetImages(bool nextExercise = false) => new ValueTuple<List<ExerciseImage>, List<ExerciseGif>>(new List<ExerciseImage>(), new List<ExerciseGif>());

        /// <summary>
        /// Starts in the same format that GetTotalBurnCalories produces.
        /// </summary>
        private string totalCaloriesBurnt = "0 kcal";

        /// <summary>
        /// The default icons are the play and volume-on images embedded in the assembly.
        /// </summary>
        public string PauseIcon { get; set; } = "resource://ixvaTec.Images.Icons.play.svg";

        public string SoundIcon { get; set; } = "resource://ixvaTec.Images.Icons.volume_on.svg";
    }
}
