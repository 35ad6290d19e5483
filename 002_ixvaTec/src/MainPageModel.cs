/*
 * Backs the app's main screen. It loads goals, highlighted workout templates, program templates
 * and the newest workout logs from the local database into observable collections. Each load has a
 * busy flag that stops it from running twice at once, and a visibility flag that the view binds
 * to. Init loads the three template lists and then runs the license and app-version checks. Each
 * time the view appears, GetInitialData reloads only the lists that are still empty, always
 * reloads the logs, then reads today's schedule and the rating prompt. Setting any Selected*
 * property runs a command that pushes the matching page.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Resx;
using FreshMvvm;
using ixvaTec.Components;
using ixvaTec.Database;
using ixvaTec.Database.Azure;
using ixvaTec.Helpers;
using ixvaTec.Models.Sync;
using Newtonsoft.Json.Linq;
using PopupEssentials;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace ixvaTec
{
    public class MainPageModel : BaseSettingsModel
    {
        #region fields/properties
        /// <summary>
        /// True while GetGoals runs. GetGoals returns at once when this is already set, so
        /// overlapping calls from Init and ViewIsAppearing do not start a second load.
        /// </summary>
        bool isGoalBusy;
        public bool IsGoalBusy
        {
            get => isGoalBusy;
            set
            {
                isGoalBusy = value;
                RaisePropertyChanged(nameof(IsGoalBusy));
            }
        }
        /// <summary>
        /// Guards GetWorkoutTemplates the same way IsGoalBusy guards GetGoals.
        /// </summary>
        bool isWorkoutsBusy;
        public bool IsWorkoutsBusy
        {
            get => isWorkoutsBusy;
            set
            {
                isWorkoutsBusy = value;
                RaisePropertyChanged(nameof(IsWorkoutsBusy));
            }
        }

        /// <summary>
        /// Guards GetProgramTemplates the same way IsGoalBusy guards GetGoals.
        /// </summary>
        bool isProgramsBusy;
        public bool IsProgramsBusy
        {
            get => isProgramsBusy;
            set
            {
                isProgramsBusy = value;
                RaisePropertyChanged(nameof(IsProgramsBusy));
            }
        }

        /// <summary>
        /// Set from the count of WorkoutLogs after each log load. DeleteClick also clears it once
        /// the last shown log is removed.
        /// </summary>
        bool isWorkoutLogsVisible;
        public bool IsWorkoutLogsVisible
        {
            get => isWorkoutLogsVisible;
            set
            {
                isWorkoutLogsVisible = value;
                RaisePropertyChanged(nameof(IsWorkoutLogsVisible));
            }
        }
        /// <summary>
        /// Set to true by Init and by GetWorkoutTemplates while loading, then recomputed from the
        /// final WorkoutTemplates count.
        /// </summary>
        bool isWorkoutVisible;
        public bool IsWorkoutsVisible
        {
            get => isWorkoutVisible;
            set
            {
                isWorkoutVisible = value;
                RaisePropertyChanged(nameof(IsWorkoutsVisible));
            }
        }

        bool isProgramsVisible;
        public bool IsProgramsVisible
        {
            get => isProgramsVisible;
            set
            {
                isProgramsVisible = value;
                RaisePropertyChanged(nameof(IsProgramsVisible));
            }
        }

        bool isGoalsVisible;
        public bool IsGoalsVisible
        {
            get => isGoalsVisible;
            set
            {
                isGoalsVisible = value;
                RaisePropertyChanged(nameof(IsGoalsVisible));
            }
        }

        /// <summary>
        /// Guards GeWorkoutLogs against running twice at once.
        /// </summary>
        bool isLogsBusy;
        public bool IsLogsBusy
        { get => isLogsBusy;
            set
            {
                isLogsBusy = value;
                RaisePropertyChanged(nameof(IsLogsBusy));
            }
        }
        /// <summary>
        /// The load methods replace these collections whole rather than editing them, so each
        /// reload raises PropertyChanged for the property itself. Only DeleteData removes single
        /// items.
        /// </summary>
        public ObservableCollection<Program> Programs { get; set; }
        public ObservableCollection<Workout> WorkoutTemplates { get; set; }
        public ObservableCollection<WorkoutLog> WorkoutLogs { get; set; }
        public ObservableCollection<Goal> Goals { get; set; }

        /// <summary>
        /// The first active schedule whose start date is today, or null when none matches.
        /// </summary>
        public WorkoutSchedule WorkoutSchedule { get; set; }

        /// <summary>
        /// A plain auto-property, so GetCurrentSchedule raises its change notification by hand.
        /// </summary>
        public bool IsBageVisible { get; set; }

        #endregion

        #region selectedItems

        Goal selectedGoal;

        /// <summary>
        /// A null assignment is ignored, so clearing the selection neither forgets the stored goal
        /// nor navigates. A non-null value runs GoalSelected at once.
        /// </summary>
        public Goal SelectedGoal
        {
            get
            {
                return selectedGoal;
            }
            set
            {
                if (value != null)
                {
                    selectedGoal = value;
                    GoalSelected.Execute(selectedGoal);
                }
            }
        }

        /// <summary>
        /// A new Command is built on every read. It records the goal's name as an analytics event,
        /// then opens the goal/workout/program page filtered by that goal's id.
        /// </summary>
        public Command<Goal>  GoalSelected
        {
            get => new Command<Goal>(async (goal) => {
                EventComponent.TrackEvent(goal.name);

              await  GetGoalWorkoutPrograms(goal.id);
            });

        }

        /// <summary>
        /// Asks for confirmation first; cancelling does nothing. On success the logs section is
        /// hidden once the shown list becomes empty, and a toast reports the outcome either way.
        /// </summary>
        public async Task DeleteClick(WorkoutLog selectedItem)
        {
            if (await CoreMethods.DisplayAlert("", AppRes.DeleteMessage, AppRes.Delete, AppRes.Cancel))
            {
                if (await DeleteData(selectedItem))
                {
                    // If WorkoutLogs is null, the comparison is false and visibility is left
                    // unchanged.
                    if (WorkoutLogs?.Count == 0)
                    {
                        IsWorkoutLogsVisible = false;
                    }
                    NotificationComponent.ShowToast(AppRes.Deleted);
                }
                else
                {
                    NotificationComponent.ShowToast(AppRes.DeleteFailed);
                }
            }
        }

        /// <summary>
        /// A progress dialog is shown while this runs and is closed when the using block ends. It
        /// returns false only when an exception is thrown. The local lists are changed only when
        /// the database reports that the row was deleted.
        /// </summary>
        public async Task<bool> DeleteData(WorkoutLog deletedItem)
        {


            using (await Dialogs.Create(AppRes.Deleting, _navigation))
            {
                try
                {
                    var db = new ixvaTecDB(false);
                    if (await db.Delete<WorkoutLog>(deletedItem.Key))
                    {
                        // Removed from both lists: the full sorted cache and the shown subset of
                        // at most five. This keeps the cache consistent for later deletions.
                        cacheWorkoutLogs.Remove(deletedItem);
                        WorkoutLogs.Remove(deletedItem);
                        RaisePropertyChanged(nameof(WorkoutLogs));
                        // The sync call runs in the background and is not awaited. The dialog
                        // closes and the result returns without waiting for it, and its outcome is
                        // discarded here.
                        _ = Task.Run(() =>
                        {
                            return SyncService.SendDeletedData<WorkoutLog, SyncObj>(deletedItem, false);

                        }).ConfigureAwait(false);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    ex.Report("Deleted WorkoutLog", deletedItem);
                    return false;

                }
            }
        }

        /// <summary>
        /// Fills only the filters whose ids are given. For example, goalId 3 with no placeId sets
        /// GoalId to 3 and leaves Place unset. The filters are then passed as init data to the
        /// pushed page.
        /// </summary>
        async Task GetGoalWorkoutPrograms(int? goalId = null, int? placeId = null)
        {

            SelectedFilters selectedFilters = new SelectedFilters();
            if (goalId != null)
                selectedFilters.GoalId = goalId.Value;
            if (placeId != null)
                selectedFilters.Place = new Place() { id = placeId.Value };
            await CoreMethods.PushPageModel<GoalWorkoutProgramPageModel>(selectedFilters);
        }

        /// <summary>
        /// Same pattern as SelectedGoal: null is ignored, and a non-null value opens the log
        /// through ShowWorkoutLogCommand.
        /// </summary>
        WorkoutLog selectedWorkoutLog;
        public WorkoutLog SelectedWorkoutLog
        {
            get
            {
                return selectedWorkoutLog;
            }
            set
            {
                if (value != null)
                {
                    selectedWorkoutLog = value;
                    ShowWorkoutLogCommand.Execute(selectedWorkoutLog);
                }
            }
        }


        /// <summary>
        /// Same pattern as SelectedGoal; a non-null value runs ShowWorkoutCommand.
        /// </summary>
        Workout selectedWorkout;
        public Workout SelectedWorkout
        {
            get
            {
                return selectedWorkout;
            }
            set
            {
                if (value != null)
                {
                    selectedWorkout = value;
                    ShowWorkoutCommand.Execute(selectedWorkout);
                }
            }
        }


        /// <summary>
        /// Same pattern as SelectedGoal; a non-null value runs ShowProgramCommand.
        /// </summary>
        Program selectedProgram;
        public Program SelectedProgram
        {
            get
            {
                return selectedProgram;
            }
            set
            {
                if (value != null)
                {
                    selectedProgram = value;
                    ShowProgramCommand.Execute(selectedProgram);
                }
            }
        }

        /// <summary>
        /// Ignores its parameter and pushes SelectedProgram. It uses ProgramKanbanPageModel with
        /// ProgramPlanPage as the page to show.
        /// </summary>
        public Command<Program> ShowProgramCommand
        {
            get => new Command<Program>(async (selectedProgramLog) => {
                 await CoreMethods.PushPageModel<ProgramKanbanPageModel, ProgramPlanPage>(SelectedProgram);
             });
        }
        /// <summary>
        /// Ignores its parameter and opens SelectedWorkoutLog.
        /// </summary>
        public Command<WorkoutLog> ShowWorkoutLogCommand
        {
            get => new Command<WorkoutLog>(async (workoutLog) => {
                 await CoreMethods.PushPageModel<WorkoutLogPageModel>(SelectedWorkoutLog);
             });
        }

        /// <summary>
        /// Opens the schedule page with true as init data.
        /// </summary>
        public Command IconCommand
        {
            get => new Command(async () =>
            {
                await CoreMethods.PushPageModel<SchedulePageModel>(true);
            });
        }

        /// <summary>
        /// A workout whose name equals the localized "show more" text acts as a link to the full
        /// template list. Any other workout opens its own template page. Both branches read
        /// SelectedWorkout, not the command parameter.
        /// </summary>
        public Command<Workout> ShowWorkoutCommand
        {
            get => new Command<Workout>(async (workout) => {
                if (SelectedWorkout.name == AppRes.ShowMore)
                {
                    await CoreMethods.PushPageModel<WorkoutTemplatesPageModel>(true);
                }
                else
                {
                    await CoreMethods.PushPageModel<WorkoutTemplatePageModel>(SelectedWorkout);
                }
            });
        }
        #endregion
        /// <summary>
        /// Keeps the navigation object for the progress dialogs created by Dialogs.Create.
        /// </summary>
        public MainPageModel(INavigation navigation)
        {
            _navigation = navigation;
        }

        /// <summary>
        /// The three sections are made visible before loading so they can show their busy state
        /// while data loads. The loads run one after another. Because the method is async void,
        /// ViewIsAppearing can run while it is still in progress.
        /// </summary>
        public override async void  Init(object initData)
        {
            base.Init(initData);
            IsGoalsVisible = IsProgramsVisible = IsWorkoutsVisible = true;
            await GetGoals();
            await GetProgramTemplates();
            await GetWorkoutTemplates();
            await VerifyLicense(false);
            // ConfigureAwait(false) lets the rest run off the UI thread. The update alert is still
            // shown correctly because GetFromAzure marshals it to the main thread.
            await CheckAppversion().ConfigureAwait(false);
        }

        /// <summary>
        /// A non-empty WorkoutTemplates is taken to mean data was already loaded, so the refresh
        /// runs without a blocking dialog. Otherwise a loading dialog covers the first load, and
        /// notification permission is requested if it has not been asked yet. If Init's loads are
        /// still running, their busy flags make the repeated calls return at once.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            if(WorkoutTemplates?.Count > 0)
            {
                await GetInitialData();                
            }
            else
            {
                using (await Dialogs.Create(AppRes.LoadingAppData, _navigation))
                {
                    await GetInitialData();
                }
                if (!Fitness.Shared.Helpers.Settings.IsPermissionNotifyRequested)
                {
                    await NotificationComponent.GetPermission();
                }    
            }                
        }

        protected override void ViewIsDisappearing(object sender, System.EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
        }

        /// <summary>
        /// Full sorted log list from WorkoutLogComponent. WorkoutLogs shows only its first five
        /// entries, and DeleteData keeps both in step.
        /// </summary>
        public List<WorkoutLog> cacheWorkoutLogs { get; private set; }

        #region DataLoad
        /// <summary>
        /// Each template list is reloaded only when it is null or empty. The logs are always
        /// reloaded. The schedule and rating steps each have their own try block, so a failure in
        /// one is reported without skipping the other or escaping to the caller.
        /// </summary>
        async Task GetInitialData()
        {
            if (Goals == null || Goals.Count == 0)
            {
                await GetGoals();
            }

            if (WorkoutTemplates == null || WorkoutTemplates.Count == 0)
            {
                await GetWorkoutTemplates();
            }

            if (Programs == null || Programs.Count == 0)
            {
                await GetProgramTemplates();
            }

            await GeWorkoutLogs();

            try
            {
                await GetCurrentSchedule();
            }
            catch (Exception ex)
            {
                ex.Report("GetCurrentSchedule", "MainPageModel");
            }

            try
            {
                // Passes the count of shown logs, which is at most five, or null when WorkoutLogs
                // is null.
                await ShowRateUs(WorkoutLogs?.Count());
            }
            catch(Exception ex)
            {
                ex.Report("CheckRating", "MainPageModel");
            }
        }
        
        /// <summary>
        /// When the query returns nothing, WorkoutSchedule and the badge keep their previous
        /// values. When schedules exist but none starts today, the badge is hidden.
        /// </summary>
        async Task GetCurrentSchedule()
        {
            using(var db = new ixvaTecDB(true))
            {
                var schedules = await db.GetAllActiveWorkoutSchedules();
                if(schedules != null && schedules.Count > 0)
                {
                    WorkoutSchedule = schedules.FirstOrDefault(s => s.StartTime.Date == DateTime.Today.Date);
                    IsBageVisible = WorkoutSchedule != null;
                    RaisePropertyChanged(nameof(IsBageVisible));
                }
            }
        }

        /// <summary>
        /// The update manager is asked only on Android builds that are not the Amazon variant. On
        /// every other platform _hasUpdate stays false, so the stored-version comparison always
        /// runs. Any exception, including a version string that will not parse, is reported
        /// together with both version strings.
        /// </summary>
        async Task CheckAppversion()
        {
            try
            {
                var _hasUpdate = false;
                if (Device.RuntimePlatform == "Android" && !Fitness.Shared.Helpers.Settings.IsAmazonApp)
                {
                    _hasUpdate = await DependencyService.Get<IUpdateManager>().CheckUpdateAsync();
                }
                if (!_hasUpdate)
                {
                    GetFromAzure();
                }
            }
            catch (Exception ex)
            {
                var metadata = new Dictionary<string, object> { { "version:", Fitness.Shared.Helpers.Settings.LatestAppVersion }, { "version local:", AppInfo.VersionString } };
                ex.Report(metadata);
            }
        }

        /// <summary>
        /// Goals is replaced, sorted by id, only when the query returns items. An empty or failed
        /// query keeps the previous collection.
        /// </summary>
        public async Task GetGoals()
        {
            if (IsGoalBusy)
                return;
            IsGoalsVisible = IsGoalBusy = true;
            using(var db =  new ixvaTecDB(true))
            {
                try
                {
                    var goals = await db.GetAllGoalsAsync(false);
                    if(goals?.Count > 0)
                    {
                        Goals = new ObservableCollection<Goal>(goals.OrderBy(e => e.id));
                    }
                    RaisePropertyChanged(nameof(Goals));
                }
                catch (Exception ex) 
                            {
                                ex.Report();
                            }
            }
            // A null Goals gives false here, which hides the section.
            IsGoalsVisible = Goals?.Count > 0; 
            IsGoalBusy = false;
        }

        /// <summary>
        /// Keeps only highlighted workouts, ordered by isLocked so false values come before true.
        /// If workouts exist but none is highlighted, the list becomes empty, the section is
        /// hidden, and ViewIsAppearing will treat the data as not loaded.
        /// </summary>
        public async Task GetWorkoutTemplates()
        {
            if (IsWorkoutsBusy)
                return;
            IsWorkoutsVisible = IsWorkoutsBusy = true;
            using(var db = new ixvaTecDB(true))
            {
                try
                {
                    var workouts = await db.GetAllCacheWorkoutsAsync(false, false);
                    if(workouts?.Count > 0)
                    {
                        WorkoutTemplates = new ObservableCollection<Workout>(workouts.Where(w => w.IsHighlighted == true).OrderBy(e => e.isLocked));
                    }
                }
                catch (Exception ex)
                {
                    ex.Report();
                }
            }
            IsWorkoutsVisible = WorkoutTemplates?.Count > 0;
            RaisePropertyChanged(nameof(WorkoutTemplates));
            IsWorkoutsBusy = false;
        }

        /// <summary>
        /// Loads programs with their children, ordered by isLocked like the workouts. An empty or
        /// failed query keeps the previous collection.
        /// </summary>
        public async Task GetProgramTemplates()
        {
            if (IsProgramsBusy)
                return;
            IsProgramsVisible = IsProgramsBusy = true;
            using(var db = new ixvaTecDB(true))
            {
                try
                {
                    var programs = await db.GetAllCacheProgramsWithChildrenAsync(false, false);
                    if(programs?.Count> 0)
                    {
                        Programs = new ObservableCollection<Program>(programs.OrderBy(e => e.isLocked));
                    }
                }
                catch(Exception ex)
                {
                    ex.Report();
                }
            }
            IsProgramsVisible = Programs?.Count > 0;
            IsProgramsBusy = false;
            RaisePropertyChanged(nameof(Programs));
        }

        /// <summary>
        /// The busy guard skips overlapping calls. Any exception is reported, and visibility is
        /// then recomputed from whatever WorkoutLogs holds.
        /// </summary>
        public async Task GeWorkoutLogs()
        {
            if (IsLogsBusy)
                return;
            IsLogsBusy = true;
            try
            {
                using(var db = new ixvaTecDB(true))
                {
                    cacheWorkoutLogs = await WorkoutLogComponent.GetWorkoutLogsSorted();
                    if(cacheWorkoutLogs?.Count() > 0)
                    {
                        // Shows only the first five logs in the sorted order, while
                        // cacheWorkoutLogs keeps the full list for deletions. When there are no
                        // logs, WorkoutLogs is replaced with an empty collection.
                        var workoutLogs = cacheWorkoutLogs.Take(5).ToList();
                        if (workoutLogs.Any())
                        {
                            WorkoutLogs = new ObservableCollection<WorkoutLog>(workoutLogs);
                            RaisePropertyChanged(nameof(WorkoutLogs));
                        }
                    }
                    else
                    {
                        WorkoutLogs = new ObservableCollection<WorkoutLog>();
                        RaisePropertyChanged(nameof(WorkoutLogs));
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Report();
            }
            // False when WorkoutLogs is null or empty.
            IsWorkoutLogsVisible = WorkoutLogs?.Count > 0;
            IsLogsBusy = false;
        }
        #endregion

        #region commands

        public Command ShowMuscleMap
        {
            get => new Command(async () =>
            {
                EventComponent.TrackEvent("showMuscleMap");

                await CoreMethods.PushPageModel<MuscleExerciseMapPageModel>(true);
            });
        }

        /// <summary>
        /// Asks LicenseComponent whether the wizard is allowed under the trial. If not, the buy-pro
        /// page is pushed modally; otherwise the wizard opens.
        /// </summary>
        public Command CreateWorkout
        {
            get => new Command(async () => {
                EventComponent.TrackEvent("WizardStarted");
                if (!await LicenseComponent.CheckIfTrialAndReturnMessage(0, Fitness.Shared.Helpers.PageType.pagename.Wizard))
                {
                    await CoreMethods.PushPageModel<BuyProPageModel>(null, true, true);
                }
                else
                {
                    await CoreMethods.PushPageModel<WizardPageModel>(true);
                }
            });
        }

        /// <summary>
        /// Shows an action sheet and compares the chosen text with each localized option. Cancel,
        /// or any other return value, matches none of them and does nothing.
        /// </summary>
        public Command TrackWorkout
        {
            get => new Command(async () =>
            {
                try
                {
                    EventComponent.TrackEvent("trackWorkoutMainPage");
                    string[] _commands = new[] {
                        AppRes.TrackFromWorkoutTemplates,
                        AppRes.TrackFromWorkouts,
                        AppRes.TrackFromWorkoutLog,
                        AppRes.TrackToGo};
                    string workout = await CoreMethods.DisplayActionSheet(AppRes.SelectWorkout + ":", AppRes.Cancel,null, _commands);
                    if (workout == AppRes.TrackFromWorkoutTemplates)
                    {
                        await CoreMethods.PushPageModel<WorkoutTemplatesPageModel>(true);
                    }
                    else if (workout == AppRes.TrackFromWorkouts)
                    {
                        await CoreMethods.PushPageModel<WorkoutListPageModel>(true);
                    }
                    else if (workout == AppRes.TrackFromWorkoutLog)
                    {
                        await CoreMethods.PushPageModel<WorkoutLogsPageModel>(true);
                    }
                    else if (workout == AppRes.TrackToGo)
                    {
                        // A fresh BaseWorkoutPageModel is used only to reach TrackNewWorkout. This
                        // page's CoreMethods is passed in so navigation happens from here.
                        var pageModel = new BaseWorkoutPageModel();
                        await pageModel.TrackNewWorkout(null, Fitness.Shared.Helpers.PageType.pagename.TrackWorkout,CoreMethods);
                    }
                }
                catch (Exception ex)
                {
                    ex.Report();
                }
            });
        }

        /// <summary>
        /// Opens the full list with true as init data. The next two commands do the same for
        /// workouts and logs.
        /// </summary>
        public Command ShowMorePrograms
        {
            get => new Command(async () =>
            {
                await CoreMethods.PushPageModel<ProgramTemplateListPageModel>(true);
            });
        }

        public Command ShowMoreWorkouts
        {
            get => new Command(async () =>
            {
                await CoreMethods.PushPageModel<WorkoutTemplatesPageModel>(true);
            });
        }

        public Command ShowMoreWorkoutLogs
        {
            get => new Command(async () =>
            {
                await CoreMethods.PushPageModel<WorkoutLogsPageModel>(true);
            });
        }

        /// <summary>
        /// Runs without a dialog. It retries any template list that is still empty and refreshes
        /// the logs, schedule and rating prompt.
        /// </summary>
        public Command LoadDataAgain
        {
            get => new Command(async () =>
            {
                await GetInitialData();
            });
        }
#endregion

#region Help Methods
        /// <summary>
        /// Compares with System.Version, so parts are compared as numbers: stored "2.10.0" beats
        /// installed "2.9.1" because 10 &gt; 9, which a string comparison would get wrong. A string
        /// that does not parse throws, and CheckAppversion reports it. The alert is marshalled to
        /// the main thread, and accepting it opens the store URL.
        /// </summary>
        void GetFromAzure()
        {
            if (!string.IsNullOrWhiteSpace(Fitness.Shared.Helpers.Settings.LatestAppVersion) && !string.IsNullOrWhiteSpace(AppInfo.VersionString) && !string.IsNullOrWhiteSpace(Fitness.Shared.Helpers.Settings.LatestAppVersion))
            {
                Version azureVersion = new Version(Fitness.Shared.Helpers.Settings.LatestAppVersion);
                Version appVersion = new Version(AppInfo.VersionString);
                if (azureVersion > appVersion)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (await CoreMethods.DisplayAlert("", AppRes.NewVersionInTheStore, AppRes.Update, AppRes.Cancel))
                        {
                            await Xamarin.Essentials.Browser.OpenAsync(new Uri(AppSettings.GetStoreUrl()));
                        }
                    });
                }
            }
        }
        #endregion
    }
}
