/*
 * Drives the screen for one workout log being tracked. Init or ReverseInit receives the log, marks
 * it as tracking and stores its key in AkavacheDB. GetWorkoutExerciseGroups then recomputes the
 * totals (exercises, sets, reps, lift time, weight and calories) from the log's exercise mappings,
 * saves the log and rebuilds the WorkoutExercises list the view binds to. Selecting an exercise,
 * choosing Start Workout or continuing all end in ShowSetsOrContinueWorkoutLog, which flags the
 * exercises that share the chosen DisplayOrder as current and pushes either a play page or a
 * manual-tracking sets page. Deleting goes through DeleteData, RemoveData and then
 * GetWorkoutExerciseGroups, so display orders close up and the totals refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using PopupEssentials;
using PopupEssentials.Models;
using ixvaTec.Components;
using Fitness.Shared.Resx;
using ixvaTec.ResDics;
using System.Collections.ObjectModel;
using Fitness.Shared.Models;
using ixvaTec.Database;

namespace ixvaTec
{
    /// <summary>
    /// The totals, pagename, CoreMethods, DeleteClick and similar members used here are not
    /// declared in this class, so they come from BaseCustomWorkoutPageModel or its bases; this
    /// class fills them in and overrides its hooks.
    /// </summary>
    public class WorkoutLogPageModel : BaseCustomWorkoutPageModel
    {
        //Properties
        public ObservableCollection<WorkoutLogExerciseMapping> WorkoutExercises { get; set; }
        /// <summary>
        /// Assigned only by Init or ReverseInit, and nearly every method dereferences it directly,
        /// so it must be set before any command or lifecycle method runs.
        /// </summary>
        public WorkoutLog WorkoutLog { get; set; }
        /// <summary>
        /// A plain auto-property with no change notification, which is why ViewIsAppearing raises
        /// PropertyChanged for it by name after setting it.
        /// </summary>
        public bool IsCompleteButtonVisible { get; set; }
        WorkoutLogExerciseMapping selectedItem;
        /// <summary>
        /// The setter ignores null, so a cleared list selection keeps the previous item and does
        /// not navigate. Any non-null assignment, even the same item again, runs ShowSetsCommand at
        /// once; the StartWorkout action relies on this to open the first unfinished exercise.
        /// </summary>
        public WorkoutLogExerciseMapping SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                if (value != null)
                {
                    selectedItem = value;
                    ShowSetsCommand.Execute(selectedItem);
                }
            }
        }

        /// <summary>
        /// Only on Android, removes the listed page models from navigation. It runs after the sets
        /// page has been pushed, so those earlier screens no longer sit behind it; on other
        /// platforms the stack is left as is.
        /// </summary>
        private void ClearStack()
        {
            if (Device.RuntimePlatform == "Android")
            {
                CoreMethods.RemoveFromNavigation<WorkoutTemplatesPageModel>(false);
                CoreMethods.RemoveFromNavigation<WorkoutTemplatePageModel>(false);
                CoreMethods.RemoveFromNavigation<WorkoutLogsPageModel>(false);
                CoreMethods.RemoveFromNavigation<WorkoutListPageModel>(false);
                CoreMethods.RemoveFromNavigation<WorkoutPageModel>(false);
                CoreMethods.RemoveFromNavigation<SchedulePageModel>(false);
                CoreMethods.RemoveFromNavigation<ProgramTemplateListPageModel>(false);
                CoreMethods.RemoveFromNavigation<ProgramKanbanPageModel>(false);
                CoreMethods.RemoveFromNavigation<ProgramKanbanPageModel>(false);
                CoreMethods.RemoveFromNavigation<ProgramListPageModel>(false);
            }
        }

        /// <summary>
        /// A completed log, or a page reached from WorkoutListPageModel, only pops this page.
        /// Otherwise WorkoutLogComponent completes the log, and sendMessage and showCompleteLater
        /// are passed through to it.
        /// </summary>
        public async Task CompleteWorkoutLog(bool showCompleteLater, bool sendMessage, string cancelmessage = "")
        {
            if (WorkoutLog.IsCompleted || PreviousPageModel is WorkoutListPageModel)
            {
                await CoreMethods.PopPageModel(false, true);

            }
            else
            {
                if (cancelmessage.Length == 0)
                    cancelmessage = AppRes.Cancel;

                await new WorkoutLogComponent()
                        .CompleteWorkoutLog(WorkoutLog, CoreMethods, _navigation, sendMessage, showCompleteLater, false, false, false);
            }
        }

        //Relay commands
        public Command AddExerciseCmd
        {
            get
            {
                // Sets IsTracking before pushing the exercise picker and passes the bare log,
                // whereas CompleteAction passes a (log, 1) tuple to the same page.
                return new Command(async () =>
                {
                    WorkoutLog.IsTracking = true;
                    await CoreMethods.PushPageModel<WorkoutExercisePageModel>(WorkoutLog);
                });
            }
        }
        public Command TrackWorkoutClick
        {
            get
            {
                return new Command(async () =>

                    await TrackNewWorkoutLog(WorkoutLog, PageType.pagename.WorkoutLogPage)
                );
            }
        }
        public Command CompleteClick
        {
            get
            {
                // Completes with both showCompleteLater and sendMessage set to false.
                return new Command(async () => await CompleteWorkoutLog(false, false));
            }
        }
        public Command EditWorkoutLogCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PushPageModel<EditWorkoutLogPageModel>(WorkoutLog);
                });
            }
        }
        public Command OnEditSets
        {
            get
            {
                // Passes IsEdit as true, so even a non-stop log opens the manual tracking page
                // rather than the play page.
                return new Command<WorkoutLogExerciseMapping>(async (obj) =>
                {
                    await ShowSetsOrContinueWorkoutLog(obj, true);
                });
            }
        }

        public Command OnReplaceExercise
        {
            get
            {
                // The lambda parameter named SelectedItem hides the property; the mapping to
                // replace is the command parameter, not the current list selection.
                return new Command<WorkoutLogExerciseMapping>(async (SelectedItem) =>
                {
                    await CoreMethods.PushPageModel<ExerciseSearchPageModel>(new Tuple<WorkoutLog, WorkoutLogExerciseMapping, bool>(WorkoutLog, SelectedItem, false), false, true);
                });
            }
        }
        /// <summary>
        /// Builds a PDF from the exercises grouped by DisplayOrder. A null or empty list shows the
        /// SaveFailed toast instead, and any exception is reported here rather than passed to the
        /// caller.
        /// </summary>
        public async override Task CreatePDF()
        {
            try
            {
                if (WorkoutExercises?.Count > 0)
                {
                    // Mappings with orders 1, 1 and 2 give two groups: order 1 holding both of its
                    // mappings and order 2 holding one. SetCount is the set count of the first
                    // mapping in each group.
                    var groupedList = WorkoutExercises.GroupBy(grp => grp.DisplayOrder)
                        .Select(grp => new WorkoutLogExercisesGrouped
                        {
                            DisplayOrder = grp.Key,
                            SetCount = grp.Select(i => i.WorkoutLogSetMappings.Count()).FirstOrDefault(),
                            WorkoutExerciseMappings = grp.ToList()
                        }).ToList();

                    if (groupedList?.Count > 0)
                        await CreatePDFforFullVersion(groupedList.ToList(), WorkoutLog);

                }
                else
                {
                    NotificationComponent.ShowToast(AppRes.SaveFailed, false);
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "CreatePDF", WorkoutExercises, Severity.Error);
            }
        }

        public Xamarin.Forms.Command PushAzureDB
        {
            get
            {
                // Awaits the base PushToAzure and turns its bool result into a success or failure
                // toast.
                return new Xamarin.Forms.Command(async () =>
                {
                    bool res = await PushToAzure(WorkoutLog);
                    NotificationComponent.ShowToast(res ? AppRes.SyncSuccess : AppRes.SyncFailed);
                });
            }
        }

        /// <summary>
        /// The action-sheet labels are upper-cased, and the reply is compared against the same
        /// upper-cased strings, so both sides must be built the same way. A cancel or a dismissal
        /// matches no branch and does nothing. Any exception, including one from navigation, is
        /// reported with the tapped mapping.
        /// </summary>
        internal async Task LongTapActions(WorkoutLogExerciseMapping workoutLogExerciseMapping)
        {
            try
            {
                var CancelCaption = AppRes.TemplateWorkouts;
                var choice = new List<string>() { AppRes.Details.ToUpper(), AppRes.EditSets.ToUpper(), AppRes.Alternative.ToUpper(), AppRes.ReorderExercises.ToUpper(), AppRes.Delete.ToUpper() };
                var caption = AppRes.SelectAction + ":";
                var response = await CoreMethods.DisplayActionSheet(caption, AppRes.Cancel, null, choice.ToArray());
                if (response == AppRes.Delete.ToUpper())
                {
                    await this.DeleteClick<WorkoutLogExerciseMapping>(workoutLogExerciseMapping);
                }
                else if (response == AppRes.Details.ToUpper())
                {
                    // The detail page receives only the exercise id, not the mapping or the log.
                    await CoreMethods.PushPageModel<ExerciseDetailPageModel>(workoutLogExerciseMapping.Exerciseid);
                }
                else if (response == AppRes.EditSets.ToUpper())
                {
                    // IsEdit stays false here, so a non-stop log can open the play page, unlike
                    // the OnEditSets command.
                    await ShowSetsOrContinueWorkoutLog(workoutLogExerciseMapping);
                }
                else if (response == AppRes.Alternative.ToUpper())
                {
                    await CoreMethods.PushPageModel<ExerciseSearchPageModel>(new Tuple<WorkoutLog, WorkoutLogExerciseMapping, bool>(WorkoutLog, workoutLogExerciseMapping, false), false, true);
                }
                else if (response == AppRes.ReorderExercises.ToUpper())
                {
                    await CoreMethods.PushPageModel<ReorderWorkoutLogExercisesPageModel>(WorkoutLog);
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "WorkoutLogExerciseMapping", workoutLogExerciseMapping, Severity.Error);
            }
        }
        /// <summary>
        /// Sets pagename and the defaults before Init runs. The navigation kept in _navigation is
        /// the global DependencyService instance, which replaces the constructor argument.
        /// </summary>
        public WorkoutLogPageModel(INavigation navigation)
        {
            pagename = PageType.pagename.WorkoutLogPage;
            GetInitialValues();
            IsInReOrder = false;
            _navigation = navigation;
            _navigation = DependencyService.Get<INavigation>(DependencyFetchTarget.GlobalInstance);
            AssignButton = true;

        }

        /// <summary>
        /// Runs on every appearance, so the Complete button always follows the log's current
        /// IsCompleted. The template and workout pages are removed on all platforms, not only
        /// Android. If anything fails, including a null WorkoutLog, the failure is reported and the
        /// page still appears.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            try
            {
                IsCompleteButtonVisible = !WorkoutLog.IsCompleted;
                RaisePropertyChanged("IsCompleteButtonVisible");
                pagename = PageType.pagename.WorkoutLogPage;//parent page in popup pages to retur, here set again as popup page may have already reset it

                CoreMethods.RemoveFromNavigation<WorkoutTemplatesPageModel>(false);
                CoreMethods.RemoveFromNavigation<WorkoutTemplatePageModel>(false);
                CoreMethods.RemoveFromNavigation<WorkoutPageModel>(false);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "RemoveFromNavigation on SetsPlayPageModel", "", Severity.Error);
            }
        }

        /// <summary>
        /// Applies a WorkoutLog passed back to this page. It matches Init's log branch but neither
        /// calls base nor reloads user preferences; any other data type is ignored.
        /// </summary>
        public override void ReverseInit(object initData)
        {
            if (initData != null)
            {
                if (initData is WorkoutLog workout)
                {
                    WorkoutLog = workout;
                    WorkoutLog.IsTracking = true;
                    // The new instance is not kept. Only the static CurrentWorkoutLogKey, and in
                    // Init UserPreferences, are used after it.
                    new AkavacheDB();
                    AkavacheDB.CurrentWorkoutLogKey = WorkoutLog.Key;
                    WorkoutName = WorkoutLog.name;
                }
            }
        }
        /// <summary>
        /// Init is async void, so whoever calls it does not wait for GetUserPreferences;
        /// AkavacheDB.UserPreferences changes only once that call completes. Data that is not a
        /// WorkoutLog leaves the log unset.
        /// </summary>
        public async override void Init(object initData)
        {
            base.Init(initData);
            AssignButton = true;
            if (initData != null)
            {
                if (initData is WorkoutLog workout)
                {
                    WorkoutLog = workout;
                    WorkoutLog.IsTracking = true;
                    new AkavacheDB();
                    AkavacheDB.CurrentWorkoutLogKey = WorkoutLog.Key;
                    WorkoutName = WorkoutLog.name;
                    AkavacheDB.UserPreferences = await UserComponent.GetUserPreferences();
                }
            }
        }

        /// <summary>
        /// Wraps the single item in a list for RemoveData. On success it recomputes the groups with
        /// the deleted item's DisplayOrder, so later orders shift down if that order is now empty.
        /// It returns false without recomputing when removal fails.
        /// </summary>
        public override async Task<bool> DeleteData<T>(T deletedItem)
        {
            var deletedWorkoutLogExerciseMapping = deletedItem as WorkoutLogExerciseMapping;
            var deletedWorkoutLogExerciseMappings = new List<WorkoutLogExerciseMapping>
                {
                    deletedWorkoutLogExerciseMapping,
                };
            if (await RemoveData(deletedWorkoutLogExerciseMappings))
            {
                await GetWorkoutExerciseGroups(deletedWorkoutLogExerciseMappings[0].DisplayOrder);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// The play and reorder icons come from this assembly through the resource prefix, and the
        /// add icon from the shared assembly. The chosen localized name goes to CompleteAction,
        /// which matches it against the same AppRes strings.
        /// </summary>
        public async Task RedirectToSetsPlay()
        {
            var resourcePrefix = "resource://ixvaTec.Images.Icons.";

            var res = await PromptDialogs.DisplayActionSheet(new List<Actions>
                        {
                            new Actions {Icon = resourcePrefix + "play.svg",Name= AppRes.StartWorkout},
                            new Actions {Icon = "resource://Fitness.Shared.Images.Icons.add.svg?Assembly=Fitness.Shared",Name= AppRes.AddExercise},
                            new Actions {Icon = resourcePrefix + "reorder.svg",Name= AppRes.ReorderExercises}
                        }, ResDics.PopupStyles.GetActionSheetSettings());

            await CompleteAction(res);
        }
        /// <summary>
        /// Matches the localized action names; an unmatched reply does nothing. StartWorkout takes
        /// the first mapping not yet completed in WorkoutExercises, which is ordered by
        /// DisplayOrder, and assigns it to SelectedItem so the setter opens its sets. If every
        /// mapping is completed, nothing happens.
        /// </summary>
        async Task CompleteAction(string e)
        {

            if (e == AppRes.AddExercise)
            {
                WorkoutLog.IsTracking = true;
                await CoreMethods.PushPageModel<WorkoutExercisePageModel>(new ValueTuple<WorkoutLog, int>(WorkoutLog, 1));
            }
            else
            {
                if (e == AppRes.ReorderExercises)
                {
                    await CoreMethods.PushPageModel<ReorderWorkoutLogExercisesPageModel>(WorkoutLog);
                }
                else
                {
                    if (e == AppRes.StartWorkout)
                    {
                        var exerciseToStart = WorkoutExercises.FirstOrDefault(s => s.IsCompleted == false);
                        if (exerciseToStart != null)
                            SelectedItem = exerciseToStart;

                    }
                }
            }

        }

        /// <summary>
        /// An event-handler variant that matches fixed English keys instead of the localized names;
        /// otherwise it behaves like the Task overload.
        /// </summary>
        async void CompleteAction(object sender, string e)
        {
            if (e == "AddExercise")
            {
                WorkoutLog.IsTracking = true;
                await CoreMethods.PushPageModel<WorkoutExercisePageModel>(new ValueTuple<WorkoutLog, int>(WorkoutLog, 1));
            }
            else if (e == "ReorderExercises")
            {

                await CoreMethods.PushPageModel<ReorderWorkoutLogExercisesPageModel>(WorkoutLog);
            }
            else if (e == "StartWorkout")
            {
                var exerciseToStart = WorkoutExercises.FirstOrDefault(s => s.IsCompleted == false);
                if (exerciseToStart != null)
                    SelectedItem = exerciseToStart;
            }
        }

        /// <summary>
        /// Removes each mapping from the log in turn and stops at the first one that is not found.
        /// It then saves the log whatever the outcome and returns whether the last removal
        /// attempted succeeded. An empty list returns false but still saves. Input that is not a
        /// List of WorkoutLogExerciseMapping makes the foreach throw, which is reported and returns
        /// false.
        /// </summary>
        async Task<bool> RemoveData<T>(T deletedItem)
        {
            var success = false;
            try
            {
                var Ids = new List<string>();
                Ids.Add("");

                AkavacheDB db = new AkavacheDB();
                foreach (var item in deletedItem as List<WorkoutLogExerciseMapping>)
                {
                    success = WorkoutLog.workoutLogExerciseMappings.Remove(item);
                    if (!success)
                        break;
                }
                // The log is saved even after a failed removal, so mappings already removed
                // earlier in the same list stay removed in storage.
                await db.SaveAsync<WorkoutLog>(WorkoutLog, WorkoutLog.Key, true);
            }
            catch (Exception ex)
            {
                success = false;
                ExceptionComponent.Report(ex, "workoutlog name:" + WorkoutLog.name, WorkoutLog, Severity.Error);

            }

            return success;
        }
        /// <summary>
        /// With no argument, ShowSetsOrContinueWorkoutLog picks the first uncompleted mapping.
        /// ClearStack runs only after that push has been awaited.
        /// </summary>
        public Xamarin.Forms.Command ContinueWorkoutLog
        {
            get
            {
                return new Xamarin.Forms.Command(async () =>
                {
                    await ShowSetsOrContinueWorkoutLog();
                    ClearStack();
                });
            }
        }
        /// <summary>
        /// The order matters: the notification prompt is settled first, then the sets page is
        /// pushed, then earlier pages are cleared from the stack.
        /// </summary>
        public Xamarin.Forms.Command<WorkoutLogExerciseMapping> ShowSetsCommand
        {
            get
            {
                return new Xamarin.Forms.Command<WorkoutLogExerciseMapping>(async (selectedExercises) =>
                {
                    await SetIgnoreBatterOptimization();
                    await ShowSetsOrContinueWorkoutLog(selectedExercises);
                    ClearStack();
                });
            }
        }

        /// <summary>
        /// Only on the Soltetix store build: asks once to enable background notifications while the
        /// preference is off, and saves the answer to the user record.
        /// </summary>
        async Task SetIgnoreBatterOptimization()
        {
            if (Settings.CurrentStore != Fitness.Shared.Models.Store.Soltetix)
                return;

            UserComponent.GetBatteryOptimizer(AkavacheDB.UserPreferences);
            if (!AkavacheDB.UserPreferences.IsNotificationEnabled)
            {
                // Accepting sets the preference and saves the user. Declining saves nothing and
                // leaves IsNotificationEnabled false.
                if (await CoreMethods.DisplayAlert(AppRes.EnableBackgroundNotify, AppRes.EnableBackgroundNotifyinfo, AppRes.OK, AppRes.Cancel))
                {
                    AkavacheDB.UserPreferences.IsNotificationEnabled = true;
                    await UserComponent.SaveUser(AkavacheDB.UserPreferences);
                }
            }
        }

        /// <summary>
        /// Both sets pages receive the whole log, with the chosen group marked through IsCurrent by
        /// ResetActiveSets. If no argument is given and every mapping is completed,
        /// selectedExercise stays null. Reading its DisplayOrder then throws, the exception is
        /// reported, and no page opens.
        /// </summary>
        async Task ShowSetsOrContinueWorkoutLog(WorkoutLogExerciseMapping selectedExercise = null, bool IsEdit = false)
        {
            try
            {
                if (selectedExercise == null)
                {
                    //Select active set
                    selectedExercise = WorkoutLog.workoutLogExerciseMappings.FirstOrDefault(e => e.IsCompleted == false);
                }


                // For mappings with orders 1, 2, 2 and 3, choosing either order-2 mapping yields
                // both order-2 mappings as the group.
                var WorkoutExerciseMappings = WorkoutLog.workoutLogExerciseMappings.Where(e => (e.DisplayOrder == selectedExercise.DisplayOrder)).ToList();

                ResetActiveSets(WorkoutExerciseMappings);

                // A non-stop log outside edit mode plays the group, unless every mapping in it is
                // completed. In that case the manual page opens with a warning toast.
                if (WorkoutLog.IsNonStop && !IsEdit)
                {
                    if (WorkoutExerciseMappings.All(e => e.IsCompleted))
                    {
                        await CoreMethods.PushPageModel<SetsManualTrackingPageModel>(WorkoutLog);
                        NotificationComponent.ShowToast(AppRes.ExerciseCompletedWarning);
                    }
                    else
                        await CoreMethods.PushPageModel<SetsPlayPageModel>(WorkoutLog);
                }
                else
                    await CoreMethods.PushPageModel<SetsManualTrackingPageModel>(WorkoutLog);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "Show log sets failed", selectedExercise, Severity.Error);
            }

        }

        /// <summary>
        /// First clears IsCurrent on every mapping in the log, then sets it on the given group, so
        /// only that group stays current. A null log, list or group is skipped.
        /// </summary>
        private void ResetActiveSets(List<WorkoutLogExerciseMapping> WorkoutExerciseMappings)
        {
            var activeExercises = WorkoutLog?.workoutLogExerciseMappings?.Where(e => e.IsCurrent == true).ToList();
            if (activeExercises?.Count > 0)
            {
                foreach (var ex in activeExercises)
                    ex.IsCurrent = false;
            }
            if (WorkoutExerciseMappings?.Count > 0)
            {
                foreach (var ex in WorkoutExerciseMappings)
                    ex.IsCurrent = true;
            }
        }

        /// <summary>
        /// Recomputes every summary figure from the log, writes them back onto it, saves it through
        /// ixvaTecDB and rebuilds WorkoutExercises. A displayOrderDeleted above zero is the order a
        /// deletion just emptied or reduced. The calorie call and property notifications after the
        /// try run even if an exception was reported partway.
        /// </summary>
        public override async Task GetWorkoutExerciseGroups(int displayOrderDeleted)

        {
            var calculatedCalories = 0.0;
            try
            {
                if (WorkoutLog.IsCompleted)
                {
                    TotalTime = WorkoutLog.totalTime;
                }
                else
                {
                    var DateNow = new DateTimeOffset(DateTime.Now);
                    // For an open log created at 10:00 and viewed at 10:47:40, TotalMinutes is
                    // about 47.67, which Convert.ToInt32 rounds to 48.
                    var timespan = DateNow.Subtract(WorkoutLog.DateCreatedLocal);
                    TotalTime = Convert.ToInt32(timespan.TotalMinutes);
                }

                var totalWeightLifted = 0.0;
                var db = new ixvaTecDB(false);

                // The score is computed only for a completed log whose stored Score is 0, so a log
                // that truly scores zero is recomputed on each call.
                if (WorkoutLog.IsCompleted && WorkoutLog.Score == 0)
                {
                    var workoutLogComponent = new WorkoutLogComponent();
                    workoutLogComponent.WorkoutLog = WorkoutLog;
                    WorkoutLog.Score = await workoutLogComponent.UpdateUserScore(false);

                }
                TotalScore = WorkoutLog.Score;
                if (WorkoutLog.workoutLogExerciseMappings?.Count > 0)
                {
                    IsLabelVisible = false;
                    var wLem = WorkoutLog.workoutLogExerciseMappings
                                     .Where(ex => ex.DisplayOrder == displayOrderDeleted);
                    // Later orders shift down only when no mapping is left at the deleted order.
                    // Deleting the only order-2 mapping from 1, 2, 3, 3 gives 1, 2, 2. If another
                    // mapping still has order 2, nothing shifts.
                    if (displayOrderDeleted > 0 && !wLem.Any())
                    {
                        // ToList takes a snapshot before the loop, because the loop changes
                        // DisplayOrder, which is the very value the Where filters on.
                        foreach (WorkoutLogExerciseMapping ex in WorkoutLog.workoutLogExerciseMappings.Where(ex => ex.DisplayOrder > displayOrderDeleted).ToList())
                        {
                            ex.DisplayOrder = ex.DisplayOrder - 1;
                        }
                    }

                    // ToList forces the lambda to run over every mapping, and the lambda updates
                    // each mapping in place.
                    var tempExercises = WorkoutLog.workoutLogExerciseMappings.Select(c =>
                                                                                    {
                                                                                        // A mapping with no sets is never complete. One with
                                                                                        // three sets, two of them done, is also not
                                                                                        // complete; only all sets done counts.
                                                                                        c.IsCompleted = c.WorkoutLogSetMappings == null || c.WorkoutLogSetMappings.Count == 0 ? false : c.WorkoutLogSetMappings.All(s => s.IsCompleted == true);
                                                                                        // An empty exercise name is filled from the first
                                                                                        // set's ExerciseName when the mapping has any sets.
                                                                                        if (c.exercise.name == "")
                                                                                        {
                                                                                            if (c.WorkoutLogSetMappings?.Count > 0)
                                                                                                c.exercise.name = c.WorkoutLogSetMappings[0].ExerciseName;
                                                                                        }
                                                                                        return c;
                                                                                    }).ToList();


                    TotalExercises = WorkoutLog.workoutLogExerciseMappings.Count();
                    TotalSets = 0;
                    TotalReps = 0;
                    TotalLiftTime = 0;

                    foreach (WorkoutLogExerciseMapping exMapping in WorkoutLog.workoutLogExerciseMappings)
                    {
                        exMapping.SetCount = exMapping.WorkoutLogSetMappings.Count();
                        // The running total is passed in and returned, so each mapping's weight
                        // adds to the previous sum.
                        totalWeightLifted = GetTotalWeightInUnitSystem(totalWeightLifted, exMapping);
                        if (exMapping != null)
                        {
                            if (exMapping.WorkoutLogSetMappings?.Count > 0)
                            {
                                foreach (WorkoutLogSetMapping set in exMapping.WorkoutLogSetMappings)
                                {
                                    // TotalLiftTime is reset before this loop and summed in
                                    // seconds; it is divided by 60 after the loop.
                                    TotalLiftTime = TotalLiftTime + set.TotalLiftTime;
                                    // Only sets with SetTypeId 1 add AmountExec to TotalReps.
                                    // Every set still counts toward TotalSets, lift time and
                                    // calories.
                                    if (set.SetTypeId == 1)
                                    {
                                        TotalReps = TotalReps + set.AmountExec;
                                    }
                                    calculatedCalories += set.Calories;

                                    TotalSets++;
                                }
                            }
                        }
                    }
                    // Rounded to two decimals before it is stored on the log and formatted for
                    // display.
                    totalWeightLifted = Math.Round(totalWeightLifted, 2);

                    try
                    {
                        // Fills totalTime only when it is zero, using DateModifiedLocal minus
                        // DateCreatedLocal in minutes, or 0 when DateModifiedLocal is null.
                        if (WorkoutLog.totalTime == 0)
                            WorkoutLog.totalTime = WorkoutLog.DateModifiedLocal is null ? 0 : Convert.ToInt32((WorkoutLog.DateModifiedLocal.Value - WorkoutLog.DateCreatedLocal).TotalMinutes);
                    }
                    catch (Exception)
                    {
                        //Sometimes there is a mismatch of timezone. This is a temporary fix.
                    }

                    WorkoutLog.totalExercises = TotalExercises;
                    WorkoutLog.totalSets = TotalSets;
                    TotalLiftTime = TotalLiftTime / 60;
                    WorkoutLog.TotalLiftTime = TotalLiftTime;
                    // Convert.ToInt32 rounds halves to even, so 212.5 calculated calories are
                    // stored as 212.
                    WorkoutLog.TotalBurntCalories = Convert.ToInt32(calculatedCalories);
                    WorkoutLog.totalWeightLifted = totalWeightLifted;

                    // The log is saved before WorkoutExercises is rebuilt. Ordering by
                    // DisplayOrder keeps mappings of the same group next to each other in the
                    // list.
                    await db.Save<WorkoutLog>(WorkoutLog, WorkoutLog.Key);
                    WorkoutExercises = new ObservableCollection<WorkoutLogExerciseMapping>(WorkoutLog.workoutLogExerciseMappings.OrderBy(o => o.DisplayOrder));

                }
                else
                {
                    // With no mappings, the counts reset and the info text shows. TotalLiftTime is
                    // not reset in this branch, and the log is not saved.
                    InfoText = AppRes.InfoWorkoutLogPage;
                    IsLabelVisible = true;
                    TotalExercises = 0;
                    TotalSets = 0;
                    TotalReps = 0;
                    WorkoutExercises = new ObservableCollection<WorkoutLogExerciseMapping>();
                }
                // Formats the rounded weight; the empty branch formats 0.
                TotalWeightLifted = SetComponent.GetWeightFormat(totalWeightLifted);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "WorkoutLog:", WorkoutLog, Severity.Error);
            }
            DrawerTitle = AppRes.Exercises;
            // Runs outside the try, using the log's stored totalTime, TotalLiftTime and UserWeight
            // even if the recomputation failed.
            await GetTotalCalories(calculatedCalories, WorkoutLog.totalTime, WorkoutLog.TotalLiftTime, WorkoutLog.UserWeight);

            // Raised after every value is set, so the view reads a consistent set of totals.
            RaisePropertyChanged("TotalWeightLifted");
            RaisePropertyChanged("TotalTime");
            RaisePropertyChanged("TotalLiftTime");
            RaisePropertyChanged("DrawerTitle");
            RaisePropertyChanged("TotalExercises");
            RaisePropertyChanged("WorkoutExercises");
            RaisePropertyChanged("TotalSets");
            RaisePropertyChanged("TotalReps");
        }

        public Xamarin.Forms.Command OrderExercisesClick
        {
            get
            {
                return new Xamarin.Forms.Command(async () =>
                {
                    // Opens the same reorder page as the long-tap and action-sheet reorder
                    // choices, passing the bare log.
                    await CoreMethods.PushPageModel<ReorderWorkoutLogExercisesPageModel>(WorkoutLog);
                });
            }
        }
        public Xamarin.Forms.Command ShowReportClick
        {
            get
            {
                return new Xamarin.Forms.Command(async () =>
                {
                    // Opens the report for this log with the same two extra flags used when
                    // pushing ExerciseSearchPageModel.
                    await CoreMethods.PushPageModel<WorkoutLogReportPageModel>(WorkoutLog, false, true);
                });
            }
        }
    }
}
