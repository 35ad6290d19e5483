/*
 * Backs a list of workouts in one of two modes, chosen by a bool passed to Init: the user's own
 * workouts read from the local database, or other users' workouts fetched online a page at a time.
 * GetData fills WorkoutTemplates and counts loaded pages in PageNo, which LoadMoreItems reuses to
 * fetch the next page. BackupCachesToAzure pushes local templates, pulls remote ones page by page
 * under a loading dialog, then reloads through GetData. Picking a workout either hands it back to
 * a calling schedule or program page or opens it for editing, and deletes go to the local cache
 * first and are pushed online afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using PopupEssentials;
using Fitness.Shared.Database.Model;
using Syncfusion.ListView.XForms;
using Fitness.Shared.Helpers;
using ixvaTec.Database;
using Fitness.Shared.Resx;
using Fitness.Shared.Components;
using ixvaTec.Database.Azure;
using ixvaTec.Components;
using ixvaTec.Models.Sync;

namespace ixvaTec
{
    public class WorkoutListPageModel : BaseWorkoutListPageModel
    {
        /// <summary>
        /// Takes the navigation to use for dialogs directly, and loads nothing itself.
        /// </summary>
        public WorkoutListPageModel(INavigation navigation)
        {
            _navigation = navigation;
        }

        /// <summary>
        /// With isFreshmvvm false, initial data loading starts on a background task that is not
        /// awaited, so it may still be running when the constructor returns.
        /// </summary>
        public WorkoutListPageModel(bool isFreshmvvm = true)
        {
            if (!isFreshmvvm)
            {
                Task.Run(() => GetInitialData());
            }
            _navigation = DependencyService.Get<INavigation>(DependencyFetchTarget.GlobalInstance);
        }

        public int PageNo { get; set; } = 1;

        public bool IsOthers { get; set; }
        /// <summary>
        /// Backing field set only through SelectedItem's setter, which ignores nulls.
        /// </summary>
        Workout selectedItem;
        public Workout SelectedItem
        {
            get { return selectedItem; }
            // A null value is ignored, so clearing the list's selection neither changes the stored
            // item nor runs the command again; any non-null value acts on the workout at once.
            set
            {
                if (value != null)
                {
                    selectedItem = value;

                    SelectedWorkoutCommand.Execute(selectedItem);
                }
            }
        }
        /// <summary>
        /// A new Command is built on every read of this property.
        /// </summary>
        public Command<Workout> SelectedWorkoutCommand
        {
            get
            {
                return new Command<Workout>(async (Workout selected) =>
                {
                    // When opened from a schedule or program board, the workout is returned to
                    // that page as a one-item list and made editable, instead of opening a detail
                    // page.
                    if (PreviousPageModel is SchedulePageModel || PreviousPageModel is ProgramLogKanbanPageModel || PreviousPageModel is ProgramKanbanPageModel)
                    {
                        var workouts = new List<Workout>();
                        selected.IsReadOnly = false;

                        workouts.Add(selected);
                        await CoreMethods.PopPageModel(workouts, false, true);
                    }
                    else
                    {
                        // Copies this list's mode onto the workout so the detail page knows
                        // whether it belongs to another user.
                        selected.IsOthers = IsOthers;
                        await CoreMethods.PushPageModel<WorkoutPageModel>(selected, false, true);
                    }
                });
            }
        }

        /// <summary>
        /// Back up caches to Azure
        /// </summary>
        public override async Task<bool> BackupCachesToAzure(bool canSync, bool syncAll = true)
        {
            List<Workout> syncList = new List<Workout>();
            bool returnable = false;
            try
            {
                // Offline, it returns false at once, with no loading dialog and no toast.
                if (!Settings.IsOnline()) return false; 
                var cts = new CancellationTokenSource();
                // Accepting the dialog's cancel cancels Cts, which the pull loop below checks
                // between pages.
                await Dialogs.ShowLoading(AppRes.Loading, _navigation, (s, e) =>
                {
                    if (e)
                    {
                        if (e && Cts.Token.CanBeCanceled)
                        {
                            Cts.Cancel();
                        }
                    }
                });
                await SyncService.SendDeletedData<Workout, SyncObj>(null, true);

                // Only templates with at least one exercise mapping are pushed; with no templates
                // at all, null is passed.
                var localList = WorkoutTemplates?.Count > 0 ?
               WorkoutTemplates.Where(w => w.workoutExerciseMappings?.Count > 0)
               .ToList() : null;

                if (await SyncService
                    .SyncCachesToAzure<Workout, SyncObj>(localList, canSync, true, true, false, ct: cts.Token))
                {
                    //2. Get what were deleted and pull down from azure
                    #region Get What Was Deleted And Pull Down From Azure

                    var tableName = "Workouts"; var pageNo = 1; var count = 0;
                    // The server total is used only in the progress text, as in "40/57".
                    int? TotalCount = await SyncService.GetTotalCount(tableName);
                    Dialogs.LoadingPage.TitleText = $"0/{TotalCount} {AppRes.Workout} {AppRes.Loading}";
                    List<Workout> pulledItems;
                    do
                    {
                        // The reference time passed is the newest local creation time, or one
                        // month before now when there are no local templates.
                        pulledItems = await SyncService.PullPartialItemsAsync<Workout, SyncObj>(localList, localList?.Count > 0 ? localList.Max(s => s.DateCreatedLocal) : DateTime.UtcNow.AddMonths(-1),
                            tableName, pullAll: true, pageNo: pageNo, canSync: canSync);
                        if (pulledItems?.Count > 0)
                        {
                            syncList.AddRange(pulledItems);
                            count += pulledItems.Count; Dialogs.LoadingPage.TitleText = $"{count}/{TotalCount} {AppRes.Workout} {AppRes.Loading}";
                            pageNo++;
                            // Each page replaces the shown list with everything pulled so far, so
                            // the list grows while the sync runs.
                            RaiseResult(syncList);
                        }
                    } while (pulledItems?.Count == 20 && !Cts.IsCancellationRequested);
                    #endregion
                    // Reloads from the source for the current mode, so the final list replaces the
                    // pulled items shown during the loop.
                    await GetData();
                    returnable = true; Dialogs.LoadingPage.Completed -= (object s, bool e) =>
                    {
                        if (e) if (e) if (Cts.Token.CanBeCanceled) Cts.Cancel();

                    };
                    await Dialogs.HideLoading(_navigation);
                    tableName = null; TotalCount = null;
                }
                NotificationComponent.ShowToast(returnable ? AppRes.SyncSuccess : AppRes.SyncFailed, false, "#000000");

                cts = null; localList = null;
            }
            catch (Exception ex)
            {
                // After an exception the method returns false, unless returnable was already set
                // to true.
                ex.Report<object>(null, null, Severity.Moderate);
            }
            return returnable;
        }

        /// <summary>
        /// Rebuilds the collection rather than adding to it, and raises the change events that the
        /// unraised property setters leave out.
        /// </summary>
        private void RaiseResult(IEnumerable<Workout> allWorkouts)
        { WorkoutTemplates = new ObservableCollection<Workout>(allWorkouts); RaisePropertyChanged(nameof(WorkoutTemplates)); TotalCount = WorkoutTemplates?.Count > 0 ? WorkoutTemplates.Count() : 0; RaisePropertyChanged(nameof(TotalCount)); }
        #region Page Data
        bool isBusy;
        public bool IsBusy { get
            {
                return isBusy;
            }

            set
            {
                isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// A bool init value selects other-users mode, which turns off swiping. Load-more stays off
        /// until GetData finds a first page.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            IsOfflineFilterVisible = true;

            if (initData is bool)
            {
                IsOthers = (bool)initData;
                AllowSwiping = !IsOthers;
                RaisePropertyChanged(nameof(AllowSwiping));
                LoadMoreOption = LoadMoreOption.None;
            }
        }

        /// <summary>
        /// Loads data and filters first, and only then starts the automatic sync with the templates
        /// just loaded.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            pagename = PageType.pagename.WorkoutListPage;

            await GetDataAndFilters(true, true);
            await ixvaTecDB.AutoSyncAzureData(false, null, AllWorkoutTemplates, null, null, 2);
        }
        public async void gotoWorkoutPage()
        {
            await CoreMethods.PushPageModel<WorkoutPageModel>(true);
        }

        /// <summary>
        /// In other-users mode the page always counts as logged out, whatever the stored login
        /// state is.
        /// </summary>
        public override void GetLoggedIn()
        {
            IsLoggedIn = Settings.IsLoggedIn && !IsOthers;
        }

        public override async Task GetData()
        {
            IsBusy = true;
            var db = new ixvaTecDB(true);
            // Own workouts always come from the local database, with no check for a connection or
            // a login.
            if (!IsOthers)
            {
                IsLoginButtonVisible = false;
                AllWorkoutTemplates = await db.GetAllLocalWorkouts();
            }
            else
            {
                if (!Settings.IsOnline())
                {
                    NotificationComponent.ShowToast(AppRes.NoInternet, false, "#000000");
                    IsBusy = false;
                    return;
                }
                // Without a login, nothing is fetched and only the login button is shown.
                if (Settings.IsLoggedIn)
                {
                    IsLoginButtonVisible = false;
                    // PageNo selects the page; it starts at 1 and grows by one for each non-empty
                    // result.
                    AllWorkoutTemplates = await db.GetOtherWorkouts(PageNo, PageNo>0);
                }
                else
                {
                    IsLoginButtonVisible = true;
                }
            }
            #region Populate Datas
            if (AllWorkoutTemplates?.Count > 0)
            {
                // Moves to the next page after any non-empty load, so LoadMoreItems asks for page
                // 2 after page 1, and so on.
                PageNo++;
                AssignButton = true;
                IsLabelVisible = false;
                if (IsOthers)
                {
                    // Other users' pages are added to the items already shown; own workouts
                    // replace the list.
                    if (WorkoutTemplates?.Count > 0)
                    {
                        foreach (var item in AllWorkoutTemplates)
                        { WorkoutTemplates.Add(item); }
                    }
                    else
                        WorkoutTemplates = new ObservableCollection<Workout>(AllWorkoutTemplates);
                }
                else WorkoutTemplates = new ObservableCollection<Workout>(AllWorkoutTemplates);

                // Automatic load-more is on only in other-users mode, where data arrives in pages.
                LoadMoreOption =  IsOthers ? LoadMoreOption.Auto : LoadMoreOption.None;

                if (!IsOthers)
                    await ShowRateUs(WorkoutTemplates?.Count(), false);
            }
            else
            {
                InfoText = AppRes.InfoWorkoutListPage;
                IsLabelVisible = !IsOthers;
                // No results clear the user's own list so the empty-state text shows. Pages of
                // the other-users list already shown are kept.
                if (!IsOthers) WorkoutTemplates = null;
                LoadMoreOption = LoadMoreOption.None;
            }
            #endregion
            RaisePropertyChanged(nameof(LoadMoreOption));
            RaisePropertyChanged(nameof(WorkoutTemplates));
            // The count comes from the shown list, not from the last fetched page.
            TotalCount = WorkoutTemplates?.Count > 0 ? WorkoutTemplates.Count() : 0; RaisePropertyChanged(nameof(TotalCount));
            IsBusy = false;
        }

        bool isLoginButtonVisible;
        public bool IsLoginButtonVisible { get => isLoginButtonVisible;
            set
            {
                isLoginButtonVisible = value;
                RaisePropertyChanged(nameof(IsLoginButtonVisible));
            }
        }
        public LoadMoreOption LoadMoreOption { get; set; }
        public bool AllowSwiping { get; set; }
        public override async Task<bool> DeleteData<T>(T DeletedItem)
        {
            using (var dialog = await Dialogs.Create(AppRes.Deleting, _navigation))
            {
                try
                {
                    ixvaTecDB db = new ixvaTecDB(true); 
                    Workout deletedWorkout = DeletedItem as Workout;
                    // Any item that is not a Workout is refused with false.
                    if (deletedWorkout == null) return false;

                    // The lists are changed only after the cache delete succeeds; if it reports
                    // failure the lists stay as they were, and the method still returns true.
                    if (await db.DeleteObjfromCache<Workout>(deletedWorkout.Key))
                    {
                        WorkoutTemplates.Remove(deletedWorkout);
                        AllWorkoutTemplates?.Remove(deletedWorkout);
                        RaisePropertyChanged(nameof(WorkoutTemplates));
                        TotalCount = WorkoutTemplates == null ? 0 : WorkoutTemplates.Count(); RaisePropertyChanged(nameof(TotalCount));
                        // The online delete runs on a background task that is not awaited, so the
                        // row leaves the list without waiting for the network.
                        Task.Run(() => PushToAzure(deletedWorkout)).ConfigureAwait(false);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    ex.Report("Deleted Item: ", DeletedItem, Severity.Moderate);
                    return false;
                }
            }
        }

        private async Task PushToAzure(Workout workout)
        {
            // Other users' workouts are never sent as deletions.
            if (workout.IsOthers) return;
            await SyncService.SendDeletedData<Workout, SyncObj>(workout, false);
        }
        #endregion
        /// <summary>
        /// Fetches the page held in PageNo, which GetData then moves forward.
        /// </summary>
        public Command LoadMoreItems
        {
            get
            {
                return new Command(async () =>
                    {
                        await GetData();
                    }
                );
            }
        }

        public Command LoginCommand
        {
            get
            {
                return new Command(async () => { 
                    if (!Settings.IsLoggedIn)
                    {
                        await CoreMethods.PushPageModel<LoginPageModel>(false, true);
                    }
                });
            }
        }

        public Command NewWorkoutCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // A false result from the trial check sends the user to the purchase page
                    // instead of the new-workout popup; the current TotalCount is what it checks.
                    if (!await LicenseComponent.CheckIfTrialAndReturnMessage(TotalCount, PageType.pagename.WorkoutListPage))
                    {
                        await CoreMethods.PushPageModel<BuyProPageModel>(null, true);
                    }
                    else
                    {
                        await PromptDialogs.PushNewPopup(new NewWorkoutPopupPage(), null);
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
                    // Opens the program list, passing true as its init data.
                    await CoreMethods.PushPageModel<ProgramListPageModel>(true);
                });
            }
        }
    }
}
