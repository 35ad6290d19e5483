/*
 * Boots the app and routes its navigation. The constructor sets platform flags, starts crash and
 * analytics reporting, configures image loading, registers services, opens the local cache and
 * builds the side menu, then picks the first page from the first-use flag, the device idiom and
 * the stored login. OnStart applies the saved theme color, then either follows a pending redirect
 * or warms the exercise cache, may resume an unfinished workout log, refreshes remote data and
 * counts the session. Static state such as RedirectPage, IsSaWatchConnected and IsAppInBackground
 * is shared with platform code, and setting IsSaWatchConnected adds or removes the watch message
 * handler. Redirects, deep links and watch messages all push pages through the navigation service
 * resolved under the default container name.
 */
using Akavache;
using Fitness.Shared;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using FFImageLoading.Config;
using FFImageLoading.Forms;
using FreshMvvm;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ixvaTec.Authentication;
using ixvaTec.Components;
using ixvaTec.Database;
using ixvaTec.Helpers;
using ixvaTec.Helpers.Controls;
using Newtonsoft.Json;
using PopupEssentials;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Syncfusion.Licensing;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]

namespace ixvaTec
{

    using myNotifications;
    using static Fitness.Shared.Components.ExceptionComponent;
    using static Fitness.Shared.Components.NotificationComponent;
    using static ixvaTec.Components.LicenseComponent;
    using static Xamarin.Forms.PlatformConfiguration.AndroidSpecific.AppCompat.Application;

    public partial class App : Application
    {
        /// <summary>
        /// Names under which navigation containers are created; the default name is also the key
        /// every push in this class uses to resolve the navigation service, so it must match the
        /// name the menu container is built with.
        /// </summary>
        public class NavigationContainerNames
        {
            public const string AuthenticationContainer = "AuthenticationContainer";
            public const string IntroContainer = "IntroContainer";
            public const string DefaultNavigationServiceName = "DefaultNavigationServiceName";
        }

        /// <summary>
        /// Holds a single {0} placeholder for a workout identifier; OnAppLinkRequestReceived reads
        /// the id back from the last path segment of incoming links.
        /// </summary>
        internal const string AppLinkUrl = "https://www.fitapp.example/workout/{0}";

        #region Watch Setup

        private static bool isSaWatchConnected = false;

        /// <summary>
        /// Setting this runs its side effects on every assignment, even when the value does not
        /// change: true re-subscribes to watch messages through ReceiveData, and false drops the
        /// UpdateLog subscription. Errors are reported together with the new value rather than
        /// thrown, so the assignment itself never fails for the caller.
        /// </summary>
        public static bool IsSaWatchConnected
        {
            get { return isSaWatchConnected; }
            set
            {
                isSaWatchConnected = value;
                try
                {
                    if (isSaWatchConnected)
                        ReceiveData();
                    else
                    {
                        MessagingCenter.Unsubscribe<object, string>(Current, "UpdateLog");
                    }
                }
                catch (Exception ex)
                {
                    ex.Report("isSaWatchConnected", isSaWatchConnected);
                }

            }
        }

        /// <summary>
        /// Static flags that platform and page code set and read; nothing else in this class
        /// touches them.
        /// </summary>
        public static bool IsForegroundServiceRunning { get; set; }
        public static bool IsInSetsPlay { get; set; }

        /// <summary>
        /// Status-bar service taken from DependencyService in SetupIoc; OnStart uses it with a
        /// null-conditional call, so a platform that registers none only skips the status-bar tint.
        /// </summary>
        private INavigationBarColor _navBarColor;
        #endregion

        #region Appwide properties

        /// <summary>
        /// Set by OnAppLinkRequestReceived; while it is true, OnStart returns right after applying
        /// the theme and skips redirects, cache warming and the data refresh.
        /// </summary>
        public bool IsAppLink { get; set; }

        public static bool IsAppInBackground { get; set; }

        public static double ScreenWidth;
        public static double ScreenHeight;
        public static double PhoneSizeInInches = 0;


        private static Dictionary<string, object> redirectPage;
        /// <summary>
        /// Pending redirect whose first key picks the target kind (page, workouttemplate, url or
        /// workout) and whose single value carries the code. On iOS a non-null assignment navigates
        /// at once; on other platforms it waits for OnStart, which follows it and then assigns
        /// null.
        /// </summary>
        public static Dictionary<string, object> RedirectPage
        {
            get { return redirectPage; }
            set
            {
                redirectPage = value;
                if (redirectPage != null && Device.RuntimePlatform == Device.iOS)
                    RedirectCommand.Execute(redirectPage);
            }
        }
        /// <summary>
        /// A new command is built on every read, and its argument is ignored: the action re-reads
        /// the static RedirectPage.
        /// </summary>
        public static Command<Dictionary<string, object>> RedirectCommand
        {
            get
            {
                return new Command<Dictionary<string, object>>(async (selected) =>
                {
                    await RedirectPageAction();

                });
            }
        }
        public static string OneSignalPlayerId { get; set; }

        public static UserAuth CurrentUser { get; set; }
        #endregion

        /// <summary>
        /// Turns RedirectPage into a page and pushes it on the default navigation service,
        /// non-modal and animated. An unknown key or page name leaves page null, so nothing is
        /// pushed. Any exception, including one from the lookups, is reported together with the
        /// dictionary and does not propagate.
        /// </summary>
        private static async Task RedirectPageAction()
        {
            try
            {
                Page page = null;

                // The code is the dictionary's only value as a string, and it is null when
                // RedirectPage is null or empty; SingleOrDefault throws when there are two or more
                // entries, which ends in the catch below.
                var code = RedirectPage?.Values.SingleOrDefault()?.ToString();
                switch (RedirectPage?.Keys.First())
                {
                    case "page":
                        // Page names are matched case-insensitively by lowercasing, so "MuscleMap"
                        // and "musclemap" both open the muscle map.
                        switch (code.ToLower())
                        {
                            case "workout":
                                page = FreshPageModelResolver.ResolvePageModel<WorkoutTemplatesPageModel>();
                                break;
                            case "program":
                                page = FreshPageModelResolver.ResolvePageModel<ProgramTemplateListPageModel>();
                                break;
                            case "musclemap":
                                page = FreshPageModelResolver.ResolvePageModel<MuscleExerciseMapPageModel>();
                                break;
                            case "exercises":
                                page = FreshPageModelResolver.ResolvePageModel<ExerciseSearchPageModel>();
                                break;
                        }
                        break;
                    // Example: {"workouttemplate": "42"} parses 42 and loads that workout for its
                    // template page. A code such as "abc" skips the lookup, and an unknown id
                    // finds nothing; both fall back to the template list.
                    case "workouttemplate":
                        Fitness.Shared.Database.Model.Workout wkTemp = null;
                        ixvaTecDB dB = new ixvaTecDB();
                        if (int.TryParse(code, out int wId))
                            wkTemp = await dB.GetWorkoutByIdAsync(wId);
                        if (wkTemp != null)
                            page = FreshPageModelResolver.ResolvePageModel<WorkoutTemplatePageModel>(wkTemp);
                        else
                            page = FreshPageModelResolver.ResolvePageModel<WorkoutTemplatesPageModel>();

                        break;
                    case "url":
                        // The tuple carries the code as the address, the workouts title and a true
                        // flag to the web page model.
                        var param = Tuple.Create<string, string, bool>(code, AppRes.Workouts, true);
                        page = FreshPageModelResolver.ResolvePageModel<WebPageModel>(param);

                        break;
                    case "workout":
                        Fitness.Shared.Database.Model.Workout workout = null;
                        ixvaTecDB db = new ixvaTecDB();
                        // Here the code is looked up as a key string rather than a numeric id; a
                        // missing workout falls back to the workout list.
                        workout = await db.GetWorkoutByKey(code);
                        page = workout != null ?
                            FreshPageModelResolver.ResolvePageModel<WorkoutPageModel>(workout)
                            : FreshPageModelResolver.ResolvePageModel<WorkoutListPageModel>();
                        break;
                }
                if (page != null)
                {
                    var navService = FreshIOC.Container.Resolve<IFreshNavigationService>(NavigationContainerNames.DefaultNavigationServiceName);
                    await navService.PushPage(page, null, false, true);
                }
            }
            catch (Exception ex)
            {
                ex.Report("OneSignalNotificaitonOpened crashed!", RedirectPage);
            }
        }

        /// <summary>
        /// The steps run in a fixed order: flags, reporting, the component license, culture, image
        /// loading, XAML, IoC registration, then cache start and the first page. LoadMasterDetail
        /// resolves page models and so comes after SetupIoc. A failure while opening the cache or
        /// building pages is reported and leaves the user treated as logged out.
        /// </summary>
        public App(bool isAmazonApp = false, bool isXbox = false)
        {
            Settings.IsXbox = isXbox;
            Settings.IsAmazonApp = isAmazonApp;

            // The store flag picks which app-secret string is used; the variant for that build has
            // no iOS entry.
            AppCenter.Start(
                isAmazonApp ?
                "android=<amazon-android-app-secret>;uwp=<uwp-app-secret>;"
                : "ios=<ios-app-secret>;android=<android-app-secret>;uwp=<uwp-app-secret>;",
                typeof(Analytics), typeof(Crashes));

            SyncfusionLicenseProvider.RegisterLicense("<syncfusion-license-key>");

            // Read only so that its getter runs; the value is discarded.
            _ = Settings.CurrentCultureInfo;

            // Header and read timeouts of 5, with the memory cache capped at 52428800 bytes, which
            // is 50 × 1024 × 1024, or 50 MiB.
            var ffImageConfig = new Configuration
            {
                HttpHeadersTimeout = 5,
                HttpReadTimeout = 5,
                MaxMemoryCacheSize = 52428800,
            };

            CachedImage.FixedOnMeasureBehavior = false;

            CachedImage.FixedAndroidMotionEventHandler = true;

            FFImageLoading.ImageService.Instance.Initialize(ffImageConfig);
            InitializeComponent();

            SetupIoc();

            // Stops Android from raising page Disappearing and Appearing events when the app
            // pauses and resumes, so those handlers run only on real navigation.
            Current.On<Xamarin.Forms.PlatformConfiguration.Android>()
                .SendDisappearingEventOnPause(false)
                .SendAppearingEventOnResume(false);

            try
            {

                StartAkavache();
                // Counts as logged in only when both the access token and the user id are
                // non-blank; if either is missing, LoadMasterDetail shows the login page.
                Settings.IsLoggedIn = !string.IsNullOrWhiteSpace(Settings.LoginAccessToken)
                    && !string.IsNullOrWhiteSpace(Settings.UserAuthId);
                LoadMasterDetail();
            }
            catch (Exception ex)
            {
                Settings.IsLoggedIn = false;
                ex.Report($"App didn't load.Xbox={isXbox},  Amazon={isAmazonApp}", "");
            }
        }

        /// <summary>
        /// Must run before any BlobCache or AkavacheDB use; the application name decides where
        /// Akavache keeps its cache files.
        /// </summary>
        private static void StartAkavache()
        {
            BlobCache.ApplicationName = "ixvaTec";
            BlobCache.EnsureInitialized();
        }

        /// <summary>
        /// Registers the platform INavigation and the status-bar service with FreshIOC and maps the
        /// shared API interface to its implementation in DependencyService; the status-bar instance
        /// is also kept in _navBarColor for OnStart.
        /// </summary>
        private void SetupIoc()
        {
            FreshIOC.Container.Register(DependencyService.Get<INavigation>());

            _navBarColor = DependencyService.Get<INavigationBarColor>();

            DependencyService.Register<Fitness.Shared.Database.IApiMaster, Fitness.Shared.Database.ApiMaster>();
            FreshIOC.Container.Register(_navBarColor);
        }
        /// <summary>
        /// Builds the side menu with every section, then chooses MainPage. On first use the flag is
        /// cleared before navigating, so the next launch takes the normal path, and the user sees
        /// onboarding on Android or login on other platforms. The desktop idiom and the store-flag
        /// build open the menu without login; other builds need IsLoggedIn. Errors are reported
        /// with high severity.
        /// </summary>
        private void LoadMasterDetail()
        {
            try
            {
                var menuNavContainer = new ThemedMasterDetailNavigationContainer(NavigationContainerNames.DefaultNavigationServiceName);
                // Icons are embedded SVG resources addressed as this resource prefix plus the file
                // name.
                var imgNamespace = "resource://ixvaTec.Images.Icons.";

                menuNavContainer.Init(AppRes.Menu, "Menu.png");
                menuNavContainer.AddPageWithIcon<MainPageModel>(AppRes.Dashboard, $"{imgNamespace}home.svg");
                menuNavContainer.AddPageWithIcon<ExerciseCategoryPageModel>(AppRes.Exercises, $"{imgNamespace}ic_fitness_center_white_48px.svg", null, bubbleImgDescription: AppRes.SearchExercises, menu: AppRes.Exercises);
                menuNavContainer.AddPageWithIcon<MuscleExerciseMapPageModel>(AppRes.MuscleMap, $"{imgNamespace}icon_muscle.svg", null, bubbleImgDescription: AppRes.BubbleMuscleMap, menu: AppRes.Exercises);
                menuNavContainer.AddPageWithIcon<WorkoutGoalMappingPageModel>(AppRes.TemplateWorkouts, $"{imgNamespace}exercise.svg", null, bubbleImgDescription: AppRes.SearchWorkouts, menu: AppRes.Workouts);
                // The same list page model is added twice; the third argument (false here, true on
                // the next entry) is the only difference between the two entries.
                menuNavContainer.AddPageWithIcon<WorkoutListPageModel>(AppRes.IxvaTecs, $"{imgNamespace}ixvatecs.svg", false, bubbleImgDescription: AppRes.BubbleWorkouts, menu: AppRes.Workouts);
                menuNavContainer.AddPageWithIcon<WorkoutListPageModel>(AppRes.WorkoutsOthers, $"{imgNamespace}ixvatecs.svg", true, bubbleImgDescription: AppRes.WorkoutsOthersInfo, menu: AppRes.Workouts);
                menuNavContainer.AddPageWithIcon<WorkoutLogsPageModel>(AppRes.WorkoutLogs, $"{imgNamespace}workoutlogs.svg", null, bubbleImgDescription: AppRes.BubbleWorkoutLogs, menu: AppRes.Workouts);
                menuNavContainer.AddPageWithIcon<ProgramTemplateListPageModel>(AppRes.TemplatePrograms, $"{imgNamespace}ic_assignment_white_48px.svg", null, bubbleImgDescription: AppRes.SearchProgram, menu: AppRes.Programs);
                menuNavContainer.AddPageWithIcon<ProgramListPageModel>(AppRes.MyPrograms, $"{imgNamespace}myprograms.svg", null, bubbleImgDescription: AppRes.BubbleProgram, menu: AppRes.Programs);
                menuNavContainer.AddPageWithIcon<ProgramLogsPageModel>(AppRes.ProgramLogs, $"{imgNamespace}ic_import_contacts_white_48px.svg", null, bubbleImgDescription: AppRes.ProgramLogsDetails, menu: AppRes.Programs);
                menuNavContainer.AddPageWithIcon<SchedulePageModel>(AppRes.Schedule, $"{imgNamespace}ic_event_white_48px.svg", null, bubbleImgDescription: AppRes.InfoSchedule, menu: "others");
                menuNavContainer.AddPageWithIcon<BodyStatsMainPageModel>(AppRes.BodyStats, $"{imgNamespace}measures_white.svg", null, bubbleImgDescription: AppRes.BubbleStatistics, menu: "others");
                menuNavContainer.AddPageWithIcon<SupplementsPageModel>(AppRes.Supplements, $"{imgNamespace}supplement.svg", null, bubbleImgDescription: AppRes.FindSupplement, menu: "others");

                // Settings uses the menu value "ignore", unlike the section names above.
                menuNavContainer.AddPageWithIcon<SettingsPageModel>(AppRes.Settings, $"{imgNamespace}ic_build_white_48px.svg", null, bubbleImgDescription: AppRes.UserPreferences, menu: "ignore");
                // The event records the flag's value before it is cleared below.
                EventComponent.TrackEvent("Session", "IsFirstUse", Settings.IsFirstUse.ToString());
                if (Settings.IsFirstUse)
                {
                    Settings.IsFirstUse = false;
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android:
                            GetMainPage<OnBoardingPageModel>(NavigationContainerNames.IntroContainer);
                            break;
                        default:
                            GetMainPage<LoginPageModel>(NavigationContainerNames.AuthenticationContainer);
                            break;
                    }
                }
                else if (Device.Idiom == TargetIdiom.Desktop || Settings.IsAmazonApp)
                    MainPage = menuNavContainer;
                else if (Settings.IsLoggedIn)
                    MainPage = menuNavContainer;
                else
                    GetMainPage<LoginPageModel>(NavigationContainerNames.AuthenticationContainer);




            }
            catch (Exception ex)
            {
                ex.Report<string>(null, null, Severity.high);
            }
        }

        /// <summary>
        /// Resolves T's page, passing true as init data, wraps it in a plain navigation container
        /// registered under the given name, and makes that container the root page.
        /// </summary>
        private void GetMainPage<T>(string navigationPageName) where T : FreshBasePageModel
        {
            var container = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<T>(true), navigationPageName);
            MainPage = container;
        }

        /// <summary>
        /// Resumes an unfinished workout log from the cache when the user is logged in. The key of
        /// the current log is read first and stored in AkavacheDB.CurrentWorkoutLogKey, then the
        /// log itself. It navigates only with isOnStart, an unfinished log and a modification time
        /// under five minutes old: a log changed 3 minutes ago resumes, one changed 6 minutes ago
        /// does not. The loading dialog is hidden on both the normal path and the failure path.
        /// </summary>
        private async Task ContinueWithPreviousWorkoutLog(bool isOnStart = false)
        {
            if (Settings.IsLoggedIn)
                try
                {

                    using (var cacheDb = new AkavacheDB())
                    {
                        // The shared key takes whatever the cache returns, so other code reading
                        // AkavacheDB.CurrentWorkoutLogKey sees this launch's value.
                        AkavacheDB.CurrentWorkoutLogKey = await cacheDb.Get<string>("CurrentWorkoutLog");

                        if (!string.IsNullOrWhiteSpace(AkavacheDB.CurrentWorkoutLogKey))
                        {
                            WorkoutLog workoutLog = await cacheDb.Get<WorkoutLog>(AkavacheDB.CurrentWorkoutLogKey);

                            if (workoutLog != null
                                && !workoutLog.IsCompleted)
                            {

                                await Dialogs.ShowLoading(AppRes.Loading);
                                if (isOnStart)
                                {
                                    if (workoutLog.DateModifiedLocal != null)
                                    {
                                        var localTime = DateTimeOffset.Now;
                                        var difference = localTime.Subtract(workoutLog.DateModifiedLocal.Value);

                                        if (difference.TotalMinutes < 5)
                                        {
                                            EventComponent.TrackEvent("ContinueWithPreviousWorkoutLog");
                                            await NavigateTo(workoutLog);

                                        }
                                    }
                                }

                                await Dialogs.HideLoading();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.Report<string>(null, null, Severity.high);
                    await Dialogs.HideLoading();
                }

        }

        // Counts this start in the rating record that the rate-us prompt reads.
        private static async Task AddNewSession()
        {
            using (var db = new AkavacheDB())
            {
                // A missing record is replaced by a new one stamped with the current time; the
                // count is then incremented and the record is saved back under the type-name key.
                var rating = await db.Get<RatingModal>(nameof(RatingModal)) ?? new RatingModal { FirstSession = DateTime.Now };
                rating.session_count++;
                await db.Save(rating, nameof(RatingModal));
            }
        }

        /// <summary>
        /// Picks the page for a workout or a workout log and pushes it on the default navigation
        /// service; any other type pushes nothing. A log is flagged ContinuePlay. With at least one
        /// exercise mapping it opens the play page when IsNonStop, or the manual-tracking page
        /// otherwise; with null or empty mappings it opens the log page. The local flag is true
        /// only for the two sets pages and is passed as PushPage's third argument.
        /// </summary>
        private async Task NavigateTo<T>(T workout)
        {
            IFreshNavigationService navService = FreshIOC.Container.Resolve<IFreshNavigationService>(NavigationContainerNames.DefaultNavigationServiceName);
            Page fPage = null;
            var animated = false;
            if (workout is Fitness.Shared.Database.Model.Workout)
                fPage = FreshPageModelResolver.ResolvePageModel<WorkoutTemplatePageModel>(workout);
            else if (workout is WorkoutLog)
            {

                WorkoutLog log = (workout as WorkoutLog);
                log.ContinuePlay = true;
                if (log.workoutLogExerciseMappings?.Count > 0)
                {
                    if (log.IsNonStop)
                    {
                        fPage = FreshPageModelResolver.ResolvePageModel<SetsPlayPageModel>(log);
                        animated = true;
                    }
                    else
                    {
                        fPage = FreshPageModelResolver.ResolvePageModel<SetsManualTrackingPageModel>(log);
                        animated = true;
                    }
                }
                else
                    fPage = FreshPageModelResolver.ResolvePageModel<WorkoutLogPageModel>(log);
            }

            if (fPage != null)
                await navService.PushPage(fPage, null, animated, true);
        }
        #region Events
        /// <summary>
        /// Being async void, it must catch everything itself; errors are reported with high
        /// severity. During start-up, exercises are loaded before an unfinished log is resumed, and
        /// the remote refresh finishes before the session is counted.
        /// </summary>
        protected override async void OnStart()
        {
            try
            {
                IsAppInBackground = false;
                if (Settings.PreferredColor != null)
                {
                    // The stored hex becomes the background resource, and the status bar gets a
                    // shade with luminosity lowered by 0.01.
                    var themeColor = Color.FromHex(Settings.PreferredColor);
                    Current.Resources["backgroundColor"] = themeColor;

                    AppSettings.SetGradientColors();

                    _navBarColor?.SetStatusBarColor(themeColor.AddLuminosity(-.01));
                }

                // A deep-link launch returns here and leaves RedirectPage as it is.
                if (IsAppLink)
                    return;

                if (RedirectPage != null)
                {
                    await RedirectPageAction();
                }
                else
                {

                    using (var db = new ixvaTecDB(false))
                    {
                        await db.GetExercisesAsync(false);
                    }
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        // An unfinished workout log is offered for resuming only on Android.
                        await ContinueWithPreviousWorkoutLog(true);
                    }

                    // With ConfigureAwait(false), the rest of OnStart may continue off the UI
                    // thread.
                    await LoadDataFromAzure().ConfigureAwait(false);

                    // Fire-and-forget: the session count is written in the background, and OnStart
                    // neither waits for it nor sees its errors.
                    _ = Task.Run(() => AddNewSession()).ConfigureAwait(false);
                }

                // Clears the redirect after use; on iOS, assigning null does not navigate.
                RedirectPage = null;
            }
            catch (Exception ex)
            {
                ex.Report<string>(null, null, Severity.high);

            }
        }




        /// <summary>
        /// Asks the database layer to refresh remote data. A false result shows a no-internet
        /// toast, and a failure while showing the toast is only reported. Exceptions from the
        /// refresh itself reach OnStart's catch.
        /// </summary>
        private async Task LoadDataFromAzure()
        {
            using (ixvaTecDB db = new ixvaTecDB(false))
            {
                bool isCompleted = await db.GetAzureData(false);
                if (isCompleted == false)
                {
                    try
                    {
                        ShowToast(AppRes.NoInternet);
                    }
                    catch (Exception ex)
                    {
                        ex.Report<string>();
                    }

                }
            }

        }


        /// <summary>
        /// Flushes Akavache's user cache before going to the background so pending writes reach
        /// storage even if the process is ended.
        /// </summary>
        protected override void OnSleep()
        {
            try
            {
                BlobCache.UserAccount.Flush();
                IsAppInBackground = true;
            }
            catch (Exception ex)
            {
                ex.Report<object>();

            }
        }
        protected override void OnResume()
        {
            IsAppInBackground = false;
        }

        /// <summary>
        /// Takes the last path segment as a numeric workout id: a path ending in /workout/15 opens
        /// workout 15's template page through NavigateTo. A trailing slash, a query string (giving
        /// "15?x=1") or an unknown id does nothing beyond setting IsAppLink.
        /// </summary>
        protected override async void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);
            IsAppLink = true;
            var url = uri.PathAndQuery;

            string[] urlArray = url.Split('/');
            ixvaTecDB db = new ixvaTecDB(false);
            if (!int.TryParse(urlArray[urlArray.Length - 1], out var workoutId))
                return;

            Fitness.Shared.Database.Model.Workout clickedWorkout = await db.GetWorkoutByIdAsync(workoutId);
            if (clickedWorkout != null)
            {
                await NavigateTo(clickedWorkout);
            }
        }


        #endregion

        /// <summary>
        /// Subscribes to the watch's UpdateLog messages, removing any earlier subscription first so
        /// repeated connects keep a single handler. A message is split on '|' and its first part is
        /// the command, so "startlog|abc" means command startlog with key abc. "logs" sends the
        /// sorted cached logs back to the watch; "startlog" opens a log on the main thread, and
        /// other commands are ignored.
        /// </summary>
        private static void ReceiveData()
        {

            try
            {
                // Any exception from unsubscribing is swallowed, so the subscription below is
                // always made.
                MessagingCenter.Unsubscribe<object, string>(Current, "UpdateLog");
            }
            catch (Exception)
            {
            }

            MessagingCenter.Subscribe<object, string>(Current, "UpdateLog", async (sender, data) =>
            {

                if (string.IsNullOrEmpty(data))
                    return;

                var arrayStr = data.Split('|');
                if (!arrayStr?.Any()??true)
                    return;
                switch (arrayStr[0])
                {
                    case "logs":
                        // Logs are sent to watch upon request 

                        var cacheWorkoutLogs = await WorkoutLogComponent.GetWorkoutLogsSorted();
                        CrossSAServices.SendWorkoutLogs(cacheWorkoutLogs);

                        break;
                    case "startlog":

                        // From the watch, users can start a workout.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var navService = FreshIOC.Container.Resolve<IFreshNavigationService>(NavigationContainerNames.DefaultNavigationServiceName);

                            var cacheWorkoutLogs = await WorkoutLogComponent.GetWorkoutLogsSorted();
                            // A false result sends the user to the upgrade page, pushed with true
                            // as the third argument, and no log is opened.
                            var trialResult = await CheckIfTrialAndReturnMessage(cacheWorkoutLogs.Count, PageType.pagename.WorkoutLog);
                            if (!trialResult)
                            {
                                var targetPage = FreshPageModelResolver.ResolvePageModel<BuyProPageModel>();
                                await navService.PushPage(targetPage, null, true, true);
                                return;
                            }

                            // "startlog" needs a second part; a message without one is ignored.
                            // When more than one log matches the key, the first one is used.
                            if (arrayStr.Length < 2)
                                return;
                            var workoutLog = cacheWorkoutLogs.FirstOrDefault(w => w.Key == arrayStr[1]);

                            // A completed log is copied into a new one stamped with the current
                            // time that keeps the tempo, location type, non-stop mode and name;
                            // the copy is saved and opened. An unfinished log is opened as it is,
                            // and when no log matches the key, null is passed to the log page.
                            if (workoutLog != null && workoutLog.IsCompleted)
                            {
                               var  cLog = await WorkoutLogComponent.GetWorkoutLog(workoutLog, DateTime.Now, workoutLog.Tempo, workoutLog.LocationTypeId, workoutLog.IsNonStop, workoutLog.name);

                                if (cLog != null)
                                {
                                    ixvaTecDB db = new ixvaTecDB(false);
                                    cLog = await db.CreateNewWorkoutLog(cLog);
                                    workoutLog = cLog;
                                }
                            }
                            var fPage = FreshPageModelResolver.ResolvePageModel<WorkoutLogPageModel>(workoutLog);
                            await navService.PushPage(fPage, null, false, true);

                        });

                        break;
                }
            });
        }
    }
}
