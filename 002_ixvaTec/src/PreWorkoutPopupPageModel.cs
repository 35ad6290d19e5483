/*
 * Page model behind the popup shown before a workout starts, also reused to edit user preferences
 * from settings. The constructor records the workout or existing log, the program and schedule
 * keys and the mode flags. OnPageAppearing then loads places, units and the user's preferences to
 * suit that mode. SaveCmd either creates the workout log or only saves preferences. Creating saves
 * the chosen unit system, builds the log through WorkoutLogComponent, stores it, links it to its
 * schedule and asks for body stats. ContinueWithWorkoutLog, run here when the user-info popup
 * disappears, stores the weight on the log and pushes the tracking page.
 */
using FreshMvvm;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using ixvaTec.Components;
using ixvaTec.Database;
using PopupEssentials;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Fitness.Shared.Resx;
using Rg.Plugins.Popup.Pages;

namespace ixvaTec
{
    public class PreWorkoutPopupPageModel : BaseBodyStatsPageModel
    {
        int moodId;
        public int MoodId
        {
            get { return moodId; }
            set
            {
                moodId = value;
                RaisePropertyChanged("MoodId");
            }
        }

        public UnitSystem SelectedUnit { get; set; }
        public string Name { get; set; }
        public DateTime Workoutdate { get; set; } = DateTime.Now;
        public TimeSpan WorkoutTime { get; set; } = DateTime.Now.TimeOfDay;
        public bool IsSettings { get; set; }
        public WorkoutLog WorkoutLog { get; set; }
        public string WorkoutScheduleKey { get; set; }
        public string ProgramLogKey { get; set; }
        /// <summary>
        /// Set only by the first constructor. When true, OnPageAppearing loads nothing.
        /// </summary>
        private readonly bool IsSetMode;
        /// <summary>
        /// When true, OnPageAppearing prepares places and units as well as the user.
        /// </summary>
        private readonly bool IsWorkoutLog;

        public bool IsSettingsPage { get; set; }
        public User User { get; set; }

        public double? TotalCardioTime { get; private set; } = 0.0;
        public double? TotalWeightLifted { get; private set; } = 0.0;

        public List<UnitSystem> Units { get; set; } = new List<UnitSystem>();

        /// <summary>
        /// Same ids as in the edit page: 1 is the gym and 2 is home. The id later goes into the new
        /// log's place.
        /// </summary>
        public override void GetPlaces()
        {
            Places = new List<Place>()
            {
                new Place(){id = 1, name = AppRes.Gym},
                new Place(){id = 2, name = AppRes.Home}
            };
            RaisePropertyChanged("Places");
        }

        /// <summary>
        /// Unit ids 1 and 2 are matched against User.UnitSystemId when the popup appears.
        /// </summary>
        public void GetUnits()
        {
            Units = new List<UnitSystem>()
            {
                new UnitSystem(){id = 1, name = AppRes.MetricUnits },
                new UnitSystem(){id = 2, name = AppRes.ImperialUnits},
            };
            RaisePropertyChanged("Units");
        }

        /// <summary>
        /// When both a workout and a log are given, the log's name replaces the workout's name. The
        /// program log key is also written onto the log itself.
        /// </summary>
        public PreWorkoutPopupPageModel(bool isSettingsPage, Workout workout, WorkoutLog workoutLog = null, bool isSettingsOnly = false, bool isWorkoutLog = false, bool isSetMode = false, string programLogKey = null, string workoutScheduleKey = null)
        {
            if (workout != null)
            {
                Workout = workout;
                Name = workout.name;
            }

            if (workoutLog != null)
            {
                WorkoutLog = workoutLog;
                this.Name = WorkoutLog.name;
                WorkoutLog.ProgramLogKey = programLogKey;
            }

            this.IsSettingsPage = isSettingsPage;
            this.ProgramLogKey = programLogKey;
            this.WorkoutScheduleKey = workoutScheduleKey;
            IsSettings = isSettingsOnly;
            // Navigation comes from DependencyService here. The other constructor takes it as an
            // argument.
            _navigation = DependencyService.Get<INavigation>();
            AssignButton = true;
            IsSetMode = isSetMode;
            IsWorkoutLog = isWorkoutLog;
        }

        /// <summary>
        /// In workout-log mode the first place, the gym, is preselected. The unit matching the
        /// user's UnitSystemId is also preselected. If that id is neither 1 nor 2, Single throws.
        /// </summary>
        public async Task OnPageAppearing()
        {
            if (!IsSetMode)
            {
                if (IsWorkoutLog)
                {
                    GetPlaces();
                    this.SelectedPlace = this.Places[0];
                    this.RaisePropertyChanged("SelectedPlace");

                    User = await UserComponent.GetUserPreferences();
                    GetUnits();
                    SelectedUnit = Units?.Where(u => u.id == User.UnitSystemId).Single();
                    this.RaisePropertyChanged("SelectedUnit");
                }
                else
                {
                    User = await UserComponent.GetUserPreferences();

                    this.RaisePropertyChanged("User");
                }   
            }
        }

        /// <summary>
        /// This constructor leaves both mode flags false, so OnPageAppearing takes the branch that
        /// loads only the user.
        /// </summary>
        public PreWorkoutPopupPageModel(INavigation navigation)
        {
            _navigation = navigation;
            AssignButton = true;
        }

        public override void Init(object initData)
        {
            base.Init(initData);
        }

        #region Commands

        public Command EnableNonStopWorkout => new Command(async () =>
        {
            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppRes.NonStopWorkout, AppRes.NonStopWorkoutInfo, AppRes.OK);
        });

        public Command EnableCountDown => new Command(async () =>
        {
            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppRes.EnableCountdownVoice, AppRes.NonStopWorkoutInfo, AppRes.OK);
        });


        /// <summary>
        /// The settings-page flag alone decides the branch, so the same popup both creates a log
        /// and edits preferences.
        /// </summary>
        public Command SaveCmd => new Command(async () =>
        {
            if (!IsSettingsPage)
                await SaveWorkoutLogData();
            else
                await SaveUserPreferences();
        });

        public Command CancelCmd => new Command(async () =>
        {
            await PopPage();
        });

        /// <summary>
        /// Closes every popup on the popup stack, not only this one. A failure is reported with the
        /// settings flag and not shown to the user.
        /// </summary>
        public async Task PopPage()
        {
            try
            {
                await PopupNavigation.Instance.PopAllAsync(true);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "isSeting", IsSettings);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The loading dialog opens first and is hidden on every path. User and SelectedUnit are
        /// filled only by the workout-log branch of OnPageAppearing. If either is null, the
        /// exception is caught and an error toast appears.
        /// </summary>
        public async Task SaveWorkoutLogData()
        {
            await Dialogs.ShowLoading(AppRes.CreatingWorkout, _navigation);
            try
            {
                User.UnitSystemId = SelectedUnit.id;
                await UserComponent.SaveUser(User);

                // Joins the picked day with the picked time, as on the edit page.
                Workoutdate = Workoutdate.Date + WorkoutTime;

                // A completed, named log with no Workout is rebuilt from that log. Otherwise the
                // log is built from the Workout together with the chosen mood. With no selected
                // place, the place id passed is 0.
                if (WorkoutLog != null && WorkoutLog.IsCompleted && !string.IsNullOrWhiteSpace(WorkoutLog.name) && Workout == null)
                {
                    WorkoutLog = await WorkoutLogComponent.GetWorkoutLog(WorkoutLog, Workoutdate, User.Tempo, SelectedPlace?.id ?? 0, User.IsSetsPlayAuto, this.Name, this.ProgramLogKey, this.WorkoutScheduleKey);
                }
                else
                {
                    WorkoutLog = await WorkoutLogComponent.GetWorkoutLog(Workout, Workoutdate, User.Tempo, SelectedPlace?.id ?? 0, User.IsSetsPlayAuto, this.Name, this.ProgramLogKey, this.WorkoutScheduleKey, this.MoodId);
                }

                if (WorkoutLog != null)
                {
                    // The non-stop flag follows the user's automatic set-play preference at the
                    // moment the log is created.
                    WorkoutLog.IsNonStop = User.IsSetsPlayAuto;
                    var db = new ixvaTecDB(false);

                    //save and replace everything, cos the sets might get updated due to counttype change
                    WorkoutLog = await db.CreateNewWorkoutLog(WorkoutLog);
                    // A scheduled day keeps the key of the log made for it.
                    var schedule = await db.Get<WorkoutSchedule>(WorkoutScheduleKey);
                    // A null schedule, meaning the key found nothing, skips the link and the flow
                    // continues.
                    if (schedule != null)
                    {
                        schedule.WorkoutLogKey = WorkoutLog.Key;
                        await db.Save(schedule, schedule.Key);
                    }

                    // Loading is hidden before the body-stats popups open.
                    await Dialogs.HideLoading(_navigation);

                    await RequestForUserInfo(db);
                }
                else
                {
                    await Dialogs.HideLoading(_navigation);

                    NotificationComponent.ShowToast(AppRes.Error);
                }

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, name: "SaveWorkoutLogData Failed", nameof(PreWorkoutPopupPageModel));

                await Dialogs.HideLoading(_navigation);

                NotificationComponent.ShowToast(AppRes.Error);
            }
        }

        /// <summary>
        /// Free users without a subscription get a weight prompt, prefilled with the stored weight
        /// or 0 when there are no stats. Everyone else gets the user-info popup.
        /// </summary>
        async Task RequestForUserInfo(ixvaTecDB db)
        {
            BodyStat = await db.GetBodyStat();
            if (Settings.IsFreeVersion && !Settings.IsSubscribed)
                await GetPrompt(AppRes.WeightInfo, AppRes.WeightInfoSub, BodyStat == null ? 0 : BodyStat.Weight, true);
            else
                await ShowUserInfo(BodyStat);
        }

        /// <summary>
        /// The log has already been stored once. It is saved again only when body stats exist, so
        /// that it carries their key and weight. The tracking page is then pushed non-modally, with
        /// the log as its init data.
        /// </summary>
        protected override async Task ContinueWithWorkoutLog()
        {
            //save workoutlog with bodystats since usersettings has been saved
            if (BodyStat != null)
            {
                //update weight into workout log
                WorkoutLog.BodyStatsKey = BodyStat.Key;
                WorkoutLog.UserWeight = BodyStat.Weight;
                var db = new ixvaTecDB(false);
                await db.Save(WorkoutLog, WorkoutLog.Key, true);
            }

            // The navigation service is resolved by its registration name rather than taken from
            // this page model.
            var tracker = FreshMvvm.FreshIOC.Container.Resolve<IFreshNavigationService>("DefaultNavigationServiceName");
            Page page = FreshPageModelResolver.ResolvePageModel<WorkoutLogPageModel>(WorkoutLog);
            await tracker.PushPage(page, null, false);
        }

        /// <summary>
        /// Returns true on both branches. The save result only changes the toast in settings mode.
        /// Outside settings, all open pre-workout popups close and a new one opens with the same
        /// workout, log and keys, so the form reloads with the saved preferences.
        /// </summary>
        public async Task<bool> SaveUserPreferences()
        {
            bool result = await UserComponent.SaveUser(User);
            if (!this.IsSettings)
            {
                try
                {
                    await PopupNavigation.Instance.PopAllAsync<PreWorkoutPopupPage>(true);
                }
                catch (Exception ex)
                {
                    ExceptionComponent.Report(ex, "UserPreferences popall failed");
                }
                await PromptDialogs.PushNewPopup(new PreWorkoutPopupPage(Workout, WorkoutLog, false, ProgramLogKey, WorkoutScheduleKey), _navigation);
            }
            else
            {
                NotificationComponent.ShowToast(result ? AppRes.Saved : AppRes.SaveFailed);
                await PromptDialogs.PopAllPopupAsync<SettingsPopupPage>(_navigation); 

            }
            
            return true;
        }

        /// <summary>
        /// The page's Disappearing handler unsubscribes the callback first and then continues to
        /// the workout log. That makes closing the popup, however it happens, the step that moves
        /// the flow on.
        /// </summary>
        async Task ShowUserInfo(BodyStats bodyStats)
        {
            var page = new UserInfoPopupPage(bodyStats);
            page.Disappearing += async (sender, e) => 
            {
                page.CallbackEvent -= OnCallback;
                await ContinueWithWorkoutLog();
            };
            await PromptDialogs.PushNewPopup(page);
            // Subscribed only after the push has been awaited.
            page.CallbackEvent += OnCallback;
        }

        /// <summary>
        /// A null argument keeps the current BodyStat, but SaveBodyStats still runs, and its result
        /// chooses the toast.
        /// </summary>
        async void OnCallback(object sender, BodyStats e)
        {
            //used to update body stats
            if (e != null)
            {
                BodyStat = e;
            }
            NotificationComponent.ShowToast(await SaveBodyStats() ? AppRes.Saved : AppRes.SaveFailed);
        }
        #endregion
    }
}
