/*
 * Backs a list page of workout logs: it loads every log into AllWorkoutLogs, narrows that into the
 * bound WorkoutLogs collection through search, category, level, place, gender, unfinished and
 * offline filters, and exposes commands for opening, creating, backing up and restoring logs. Data
 * flows from GetData or a sync pull into AllWorkoutLogs, then through FindAsync, and every path
 * ends in RaiseResult, which replaces the bound collection and recomputes TotalCount. TotalCount
 * in turn feeds the license check that gates backup and restore. Selecting an item routes
 * navigation according to which page model pushed this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Fitness.Shared.Database.Akavache;
using Xamarin.Forms;
using ixvaTec.Database;
using Fitness.Shared.Resx;
using ixvaTec.Components;
using Fitness.Shared.Helpers.File;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using ixvaTec.Models.Sync;
using System.Threading;
using ixvaTec.Database.Azure;
using PopupEssentials;

namespace ixvaTec
{
    public class WorkoutLogsPageModel : BasePageModel
    {
        public int SelectedIndex { get; set; }
        public int ProgramId { get; set; }

        /// <summary>
        /// Backing field for SelectedItem; ShowLog reads it directly, so it keeps the last non-null
        /// selection.
        /// </summary>
        private WorkoutLog selectedItem;

        public ObservableCollection<WorkoutLog> WorkoutLogs { get; set; }
        public List<WorkoutLog> AllWorkoutLogs { get; set; }
        /// <summary>
        /// Setting a non-null item immediately runs ShowWorkoutLogCommand. Null is ignored, so
        /// clearing the list selection neither resets the field nor navigates.
        /// </summary>
        public WorkoutLog SelectedItem
        {
            get => selectedItem;
            set
            {
                if (value == null)
                {
                    return;
                }
                else
                {
                    selectedItem = value;
                    ShowWorkoutLogCommand.Execute(selectedItem);
                }
            }
        }
        /// <summary>
        /// A new Command is built on each get. The lambda ignores its parameter; ShowLog works from
        /// the stored selection instead.
        /// </summary>
        public Command<WorkoutLog> ShowWorkoutLogCommand
        {
            get
            {
                return new Command<WorkoutLog>(async (WorkoutLog selectedExercise) =>
                {
                    await ShowLog();
                });
            }

        }

        public Command ShowOnCalendar
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PushPageModel<SchedulePageModel>(true);
                });
            }
        }
        /// <summary>
        /// The license check receives TotalCount, so the number of logs currently shown affects
        /// whether the purchase page appears instead of the backup.
        /// </summary>
        public Command BackupClicked
        {
            get
            {
                return new Command(async () =>
                {

                    var IsSubscriptionValid = await LicenseComponent.CheckIfTrialAndReturnMessage(TotalCount, PageType.pagename.workoutlog_page);
                    if (!IsSubscriptionValid)
                    {
                        await CoreMethods.PushPageModel<BuyProPageModel>(null, true, true);
                    }
                    else if (WorkoutLogs?.Count > 0)
                    {

                        // Only the WorkoutLogs collection is written here, which is the filtered,
                        // visible list, not AllWorkoutLogs. The same "workoutlogs" name is what
                        // RestoreClicked reads back.
                        var Success = await Fitness.Shared.Helpers.File.FileOperations.Backup(WorkoutLogs, "workoutlogs", CoreMethods);
                        if (Success)
                        {
                            NotificationComponent.ShowToast(AppRes.Backup + " " + AppRes.Saved);
                        }
                        else
                        {
                            NotificationComponent.ShowToast(AppRes.Backup + " " + AppRes.SaveFailed);
                        }
                    }
                    else
                    {
                        NotificationComponent.ShowToast(AppRes.NoWorkoutLog);
                    }
                });
            }
        }
        public Command RestoreClicked
        {
            get
            {
                return new Command(async () =>
                {
                    var IsSubscriptionValid = await LicenseComponent.CheckIfTrialAndReturnMessage(TotalCount, PageType.pagename.workoutlog_page);
                    if (!IsSubscriptionValid)
                    {
                        await CoreMethods.PushPageModel<BuyProPageModel>(null, true, true);
                    }
                    else
                    {
                        // This local list hides the WorkoutLogs property inside the lambda; it
                        // holds the restored file contents, not the page's list.
                        var WorkoutLogs = await Fitness.Shared.Helpers.File.FileOperations.Restore<List<WorkoutLog>>("workoutlogs", CoreMethods);
                        if (WorkoutLogs?.Count > 0)
                        {
                            var db = new AkavacheDB();
                            foreach (var workoutlog in WorkoutLogs)
                            {
                                // Each restored log is saved under its own Key, so a log whose key
                                // already exists is stored under that same key rather than added
                                // beside it.
                                await db.Save<WorkoutLog>(workoutlog, workoutlog.Key, true);
                            }
                            // Reloading after all saves makes the page show the restored logs
                            // together with any logs already stored.
                            await GetInitialData();
                            NotificationComponent.ShowToast(AppRes.Saved);
                        }
                        else
                        {
                            NotificationComponent.ShowToast(AppRes.SaveFailed);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Navigation depends on the caller. SchedulePageModel receives a one-item list, and
        /// ProgramKanbanPageModel receives the bare log; both pop back with that data. From any
        /// other page, the log detail page is pushed.
        /// </summary>
        async Task ShowLog()
        {
            var page = PreviousPageModel;
            if (page is SchedulePageModel)
            {
                List<WorkoutLog> logs = new List<WorkoutLog> { SelectedItem };
                await CoreMethods.PopPageModel(logs, false, true);
            }
            else if (page is ProgramKanbanPageModel)
            {
                await CoreMethods.PopPageModel(selectedItem, false, true);
            }
            else
            {
                // ContinuePlay is cleared before the push, so the detail page opens the log for
                // viewing.
                selectedItem.ContinuePlay = false;
                await CoreMethods.PushPageModel<WorkoutLogPageModel>(selectedItem, false, true);
            }
        }
        public Command NewWorkoutLogCommand
        {
            get
            {
                return new Command(async () =>
                {

                    try
                    {

                        EventComponent.TrackEvent("trackWorkout_Workoutlogs");
                        // The action sheet's return value is compared with these same resource
                        // strings below. Cancel or dismissal matches none of them and does
                        // nothing.
                        var Actions = new string[] { AppRes.TrackFromWorkoutTemplates, AppRes.TrackFromWorkouts, AppRes.TrackToGo };

                        var result = await CoreMethods.DisplayActionSheet(AppRes.SelectWorkout + ":", AppRes.Cancel, null, Actions);

                        if (result == AppRes.TrackFromWorkoutTemplates)
                        {
                            await CoreMethods.PushPageModel<WorkoutTemplatesPageModel>(true);
                        }
                        else if (result == AppRes.TrackFromWorkouts)
                        {
                            await CoreMethods.PushPageModel<WorkoutListPageModel>(true);
                        }
                        else if (result == AppRes.TrackToGo)
                        {
                            var BaseWorkoutPageModel = new BaseWorkoutPageModel();
                            // The quick-workout path uses a throwaway BaseWorkoutPageModel with no
                            // workout passed, tagged with the quick-workout page type.
                            await BaseWorkoutPageModel.TrackNewWorkout(null, PageType.pagename.quickworkout_page);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Report();
                    }
                });
            }
        }
        public Command OnMoreClick
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PushPageModel<ProgramListPageModel>(true);
                });
            }
        }




        /// <summary>
        /// Takes the navigation object as given instead of resolving it through DependencyService.
        /// </summary>
        public WorkoutLogsPageModel(INavigation navigation)
        {
            this._navigation = navigation;
        }

        /// <summary>
        /// Passing false starts GetInitialData on the thread pool without awaiting it, so the
        /// constructor returns before data is loaded.
        /// </summary>
        public WorkoutLogsPageModel(bool isFreshmvvm = true)
        {
            if (!isFreshmvvm)
            {
                _ = Task.Run(() => GetInitialData());
            }
            this._navigation = DependencyService.Get<INavigation>();

        }

        /// <summary>
        /// When set, FindAsync limits results to logs that belong to this program log.
        /// </summary>
        public string ProgramLogkey { get; set; }

        /// <summary>
        /// A ProgramLog passed as init data scopes the page to that program, and its key also
        /// becomes the title. Any other init data shows the general workout-logs title.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            AssignButton = true;
            SearchPlaceHolder = AppRes.SearchWorkouts;
            IsOfflineFilterVisible = true;
            if (initData != null && initData is ProgramLog)
            {
                ProgramLogkey = (initData as ProgramLog).Key;
                Title = ProgramLogkey;
            }
            else
            {
                Title = AppRes.WorkoutLogs;

            }
            IsWorkoutLogPage = true;

            RaisePropertyChanged(nameof(Title));
        }
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // The page type is set to the quick-workout page, the same value used when starting a
            // quick workout from NewWorkoutLogCommand.
            pagename = PageType.pagename.quickworkout_page;

            // The steps run in order on the main thread. Data and filters load first, then
            // FindAsync filters them, then auto-sync receives the full AllWorkoutLogs list, and
            // finally the rate-us prompt gets the filtered count.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await GetDataAndFilters(true);
                await FindAsync();

                await ixvaTecDB.AutoSyncAzureData(false, AllWorkoutLogs, null, null, null, 1).ConfigureAwait(false);

                await ShowRateUs(WorkoutLogs?.Count());
            });


        }
        /// <summary>
        /// Returns without doing anything while loading, or before WorkoutLogs has been populated
        /// once by RaiseResult. Filters are applied in sequence, each narrowing the previous
        /// result.
        /// </summary>
        public override async Task FindAsync()
        {
            try
            {
                if (WorkoutLogs != null && !IsLoading)
                {
                    List<WorkoutLog> logs = new();


                    if (!string.IsNullOrWhiteSpace(ProgramLogkey))
                    {
                        // A program log key narrows the list to logs whose ProgramLogKey contains
                        // it. The full-text search then runs over that subset.
                        logs = AllWorkoutLogs.Where(p => p.ProgramLogKey.Contains(ProgramLogkey)).ToList();
                    }
                    // The full-text search runs over the program subset when a key is set,
                    // otherwise over AllWorkoutLogs.
                    var fullContainlog = FullTextSearch(string.IsNullOrWhiteSpace(ProgramLogkey) ? AllWorkoutLogs : logs).ToList();
                    // fullContainlog is already materialized by ToList, so clearing logs leaves
                    // the search results intact. logs then holds only those results.
                    logs.Clear();
                    if (fullContainlog?.Count > 0)
                    {
                        logs.AddRange(fullContainlog);
                    }
                    // A log passes the category filter if at least one of its mapped exercises
                    // belongs to the selected category. The inner break stops looking up that
                    // log's exercises after the first match, so each log is added at most once.
                    if (SelectedExerciseCategory?.id > 0)
                    {
                        if (WorkoutLogs != null)
                        {
                            var categoryWorkouts = new List<WorkoutLog>();
                            foreach (var workout in logs.Where(w => w.workoutLogExerciseMappings?.Count > 0))
                            {
                                foreach (var exercise in workout.workoutLogExerciseMappings)
                                {
                                    if (exercise != null)
                                    {
                                        var ixvaTecDB = new Database.ixvaTecDB(false);

                                        var e = await ixvaTecDB.GetExerciseAsync(exercise.Exerciseid);
                                        if (e != null && e.ExerciseCategoryid == SelectedExerciseCategory.id)
                                        {
                                            categoryWorkouts.Add(workout);
                                            break;
                                        }
                                    }
                                }
                            }
                            logs = categoryWorkouts;
                        }
                    }

                    if (SelectedLevel?.id > 0)
                    {
                        if (WorkoutLogs != null)
                        {
                            // Logs with LevelId 0 are kept under any level filter. For example,
                            // with level 2 selected, logs at level 2 and level 0 remain. Place and
                            // gender below follow the same rule.
                            logs = logs.Where(p => p.LevelId == SelectedLevel.id || p.LevelId == 0).ToList();
                        }
                    }

                    if (SelectedPlace?.id > 0)
                    {
                        if (WorkoutLogs != null)
                        {
                            logs = logs.Where(p => p.LocationTypeId == SelectedPlace.id || p.LocationTypeId == 0).ToList();
                        }
                    }

                    if (SelectedGender?.id > 0)
                    {
                        if (WorkoutLogs != null)
                        {
                            logs = logs.Where(p => p.GenderId == SelectedGender.id || p.GenderId == 0).ToList();
                        }
                    }
                    if (ShowUnfinished)
                    {

                        logs = logs.Where(p => !p.IsCompleted).ToList();
                    }
                    if (ShowOnlyOfflineData)
                    {
                        logs = logs.Where(p => !p.IsInRemote).ToList();
                    }
                    // Newest logs appear first by DateCreatedLocal; sorting happens only after all
                    // filters.
                    RaiseResult(logs.OrderByDescending(e => e.DateCreatedLocal));

                }
            }
            catch (Exception ex)
            {
                ex.Report();
            }
        }

        /// <summary>
        /// Does nothing and returns false when offline. Otherwise, deletions are sent first, then
        /// local logs that have exercise mappings are pushed, and, only if that push succeeds,
        /// remote logs are pulled page by page with a cancellable loading dialog.
        /// </summary>
        public override async Task<bool> BackupCachesToAzure(bool canSync, bool syncAll = true)
        {
            var isSuccess = false;
            if (Settings.IsOnline())
            {
                Cts = new CancellationTokenSource();
                // Cancelling the loading dialog cancels Cts, which is passed to the push and
                // checked by the pull loop.
                await Dialogs.ShowLoading(AppRes.Loading, _navigation, (s, e) =>
                {
                    if (e)
                    {
                        if (Cts.Token.CanBeCanceled)
                            Cts.Cancel();
                    }
                });
                try
                {
                    _ = await SyncService.SendDeletedData<WorkoutLog, SyncObj>(null, true);
                    // Logs with no exercise mappings are left out of the push.
                    var localWorkoutlogs = WorkoutLogs?.Count > 0 ? WorkoutLogs.Where(w => w.workoutLogExerciseMappings?.Count > 0).ToList() : null;
                    isSuccess = await SyncService.SyncCachesToAzure<WorkoutLog, SyncObj>(localWorkoutlogs, canSync, true, true, false, Cts.Token);
                    if (isSuccess)
                    {
                        //Pull All WorkoutLogs
                        var tableName = AppRes.TableNameWorkoutLogs;
                        var pageNo = 1;
                        var counter = 0;
                        int? Count = await SyncService.GetTotalCount(tableName);
                        Dialogs.LoadingPage.TitleText = string.Format("0/{0} {1}", Count, AppRes.WorkoutLog);

                        List<WorkoutLog> items;
                        do
                        {
                            // The pull starts from the newest local DateCreatedLocal, or one month
                            // before now if there are no local logs to compare.
                            items = await SyncService.PullPartialItemsAsync<WorkoutLog, SyncObj>(localWorkoutlogs, localWorkoutlogs?.Count > 0 ? localWorkoutlogs.Max(s => s.DateCreatedLocal) :
                            DateTime.UtcNow.AddMonths(-1), tableName, true, pageNo, true, Cts.Token);
                            if (items?.Count > 0)
                            {
                                // Each page is appended to AllWorkoutLogs and shown right away,
                                // with the dialog title tracking progress, such as "40/57".
                                AllWorkoutLogs.AddRange(items);
                                counter += items.Count;
                                Dialogs.LoadingPage.TitleText = string.Format("{0}/{1} {2}", counter, Count, AppRes.WorkoutLog);
                                pageNo++;

                                RaiseResult(AllWorkoutLogs);


                            }

                        }
                        while (!(items == null || items.Count < 20 || Cts.IsCancellationRequested));
                        // GetData reloads AllWorkoutLogs from storage, replacing the list built up
                        // during paging.
                        await GetData();
                        await Dialogs.HideLoading(_navigation);
                        tableName = null;
                        Count = null;
                    }

                    NotificationComponent.ShowToast(isSuccess ? AppRes.SyncSuccess : AppRes.SyncFailed);
                    Cts = null;
                    localWorkoutlogs = null;
                }
                catch (Exception ex)
                {
                    ex.Report();
                }
            }
            return isSuccess;
        }
        /// <summary>
        /// Returns false for anything that is not a WorkoutLog or when an exception is thrown. For
        /// a WorkoutLog, it returns true whether or not the local delete reported success.
        /// </summary>
        public override async Task<bool> DeleteData<T>(T DeletedItem)
        {
            using (await Dialogs.Create(AppRes.Deleting, _navigation))
            {
                try
                {
                    var ixvaTecDB = new ixvaTecDB(false);
                    if (DeletedItem is WorkoutLog deletedWorkout)
                    {
                        var result = await ixvaTecDB.Delete<WorkoutLog>(deletedWorkout.Key, true);

                        if (result)
                        {
                            // The item is flagged as deleted before it is handed to the background
                            // sync call, which is started without being awaited.
                            deletedWorkout.deleted = true;
                            await GetData();
                            _ = Task.Run(() => SyncService.SendDeletedData<WorkoutLog, SyncObj>(deletedWorkout)).ConfigureAwait(false);
                        }
                        return true;
                    }

                    return false;

                }
                catch (Exception e)
                {
                    e.Report($"WorkoutLog Deleted:", DeletedItem);
                    return false;
                }
            }
        }
        /// <summary>
        /// Loads the sorted full list, totals its Score values into TotalScore, and shows the info
        /// text when there are no logs. It then shows the full list without applying any filters.
        /// </summary>
        public override async Task GetData()
        {
            try
            {
                AllWorkoutLogs = await WorkoutLogComponent.GetWorkoutLogsSorted();

                TotalScore = AllWorkoutLogs?.Count > 0 ? AllWorkoutLogs.Sum(c => c.Score) : 0;
                if (AllWorkoutLogs?.Count > 0)
                {
                    IsLabelVisible = false;
                }
                else
                {
                    InfoText = AppRes.InfoWorkoutLogsPage;
                    IsLabelVisible = true;
                }
                RaiseResult(AllWorkoutLogs);
            }
            catch (Exception ex)
            {
                ex.Report();
            }
        }

        /// <summary>
        /// Every result path ends here. A null input becomes an empty list, and a new
        /// ObservableCollection replaces the old one instead of being edited, so the binding sees a
        /// single property change.
        /// </summary>
        private void RaiseResult(IEnumerable<WorkoutLog> allWorkoutLogs)
        {

            allWorkoutLogs ??= new List<WorkoutLog>();

            WorkoutLogs = new ObservableCollection<WorkoutLog>(allWorkoutLogs);

            RaisePropertyChanged(nameof(WorkoutLogs));

            // TotalCount and the empty-state label follow the shown list, so they drop to 0 when
            // filters hide every log.
            TotalCount = WorkoutLogs?.Count > 0 ? WorkoutLogs.Count() : 0;
            IsLabelVisible = TotalCount == 0;
            RaisePropertyChanged(nameof(TotalCount));
        }
    }

}
