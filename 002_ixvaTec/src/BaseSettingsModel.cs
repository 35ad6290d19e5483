/*
 * Backs the settings and profile screens: bindable score, coin, syncing and pro flags, plus
 * commands that open pages, popups, the share sheet and social links. A backup starts at
 * BackupAzureClick and goes through BackupCachesToAzure into SyncAllDataToAzure. That method
 * uploads pending deletions, then local programs, workouts, workout logs and body stats, and then
 * saves the recomputed user score. A Google login goes from LoginWithGoogle to OnLoginComplete and
 * LoginOnCloudServices. UpdateUserLoginAndExit then stores the Firebase session, rechecks the
 * license with VerifyLicense and leaves the login page. GetUserUpdateProfile copies
 * App.CurrentUser into UserAuth and derives the shown name, picture and pro flag from the global
 * Settings.
 */
using System;
using Syncfusion.SfChart.XForms;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ixvaTec.ResDics;
using ixvaTec.Components;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Akavache;
using Xamarin.Forms.Internals;
using Syncfusion.DataSource.Extensions;
using PopupEssentials;
using PopupEssentials.Models;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using Fitness.Shared.Database.Model.Shared;
using ixvaTec.Authentication;
using ixvaTec.Database.Azure;
using FreshMvvm;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Syncfusion.DataSource;
using Syncfusion.SfRating.XForms;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using Syncfusion.Compression.Pdf;
using Xamarin.Forms.PancakeView;
using ixvaTec.Database;
using Newtonsoft.Json;
using Firebase.Auth;
using Plugin.XFInAppBilling;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

namespace ixvaTec
{
    /// <summary>
    /// BackupCachesToAzure is virtual, so a subclass can replace the backup step while
    /// BackupAzureClick still runs its license, login and confirmation checks first.
    /// </summary>
    public class BaseSettingsModel : BaseChartPageModel
    {
        /// <summary>
        /// Nothing in this class assigns it; whatever value is set here is what every
        /// loading-dialog and popup call receives.
        /// </summary>
        public INavigation _navigation;

        /// <summary>
        /// Chooses how UpdateUserLoginAndExit leaves after a login: false pops the current page,
        /// true switches the root navigation; ShowProfileCommand sets it to false before opening a
        /// page.
        /// </summary>
        public bool IsFirstPage { get; set; }
        bool isBuyVisible;
        /// <summary>
        /// Uses SetProperty, which raises change notification, unlike the other setters here that
        /// raise it by hand.
        /// </summary>
        public bool IsBuyVisible
        {
            get => isBuyVisible;
            set => SetProperty(ref isBuyVisible, value);
        }
        int totalScore;
        /// <summary>
        /// Sum of Score over all workout logs; SyncAllDataToAzure sets it before its sync check,
        /// and GetAndSaveUserScore copies it into the stored UserScore.
        /// </summary>
        public int TotalScore
        {
            get => totalScore;
            set
            {
                totalScore = value;
                RaisePropertyChanged(nameof(TotalScore));
            }
        }
        /// <summary>
        /// Plain auto-property with no notification; GetUserUpdateProfile raises PropertyChanged
        /// for it by hand after assigning it.
        /// </summary>
        public bool IsPro { get; set; }
        bool isCoinsVisible;
        public bool IsCoinsVisible
        {
            get => isCoinsVisible;
            set
            {
                isCoinsVisible = value;
                RaisePropertyChanged(nameof(IsCoinsVisible));
            }
        }
        int totalCoins;
        /// <summary>
        /// Filled from the stored UserScore.Coins in GetAndSaveUserScore; nothing here writes coins
        /// back.
        /// </summary>
        public int TotalCoins
        {
            get => totalCoins;
            set
            {
                totalCoins = value;
                RaisePropertyChanged(nameof(TotalCoins));
            }
        }
        bool isSyncing;
        /// <summary>
        /// Set to true for the length of a backup; BackupAzureClick clears it after its try/catch
        /// whether the backup succeeded or threw.
        /// </summary>
        public bool IsSyncing
        {
            get => isSyncing;
            set
            {
                isSyncing = value;
                RaisePropertyChanged(nameof(IsSyncing));
            }
        }
        /// <summary>
        /// Created once in the constructor and shared by the Google id-token sign-in, the OAuth
        /// sign-in and the GetUserAsync lookup for a missing user.
        /// </summary>
        readonly FirebaseAuthProvider authProvider;

        public BaseSettingsModel()
        {
            // Evaluated once at construction; later changes to IsFreeVersion or IsSubscribed, for
            // example from VerifyLicense, do not update it here.
            IsBuyVisible = (Settings.IsFreeVersion && !Settings.IsSubscribed);
            authProvider = new FirebaseAuthProvider(new FirebaseConfig(FireBaseAuthService.FirebaseApiKey, FireBaseAuthService.AppBundle));
        }

        /// <summary>
        /// Loads the stored UserScore, or starts a new one when none exists, and overwrites its
        /// Score with TotalScore before saving it through UserComponent. Because of that,
        /// TotalScore must already be current, as SyncAllDataToAzure ensures by summing the logs
        /// first.
        /// </summary>
        public async Task GetAndSaveUserScore(ixvaTecDB db)
        {
            var score = await db.Get<UserScore>("UserScore", true);
            if (score == null)
            {
                score = new UserScore();
            }
            score.Score = TotalScore;
            TotalCoins = score.Coins;
            await UserComponent.SaveScoreAndSync(0, 0, 0, score);
            return;
        }
        /// <summary>
        /// Uploads a single record. If the license check fails, the buy page is pushed and false is
        /// returned without syncing. Otherwise DateModified is stamped with UTC now before the
        /// sync, so the record carries a fresh modification time. The loading dialog object is
        /// disposed when the using block ends, including when the sync throws.
        /// </summary>
        public async Task<bool> PushToAzure<T>(T @object, bool syncAll = false, CancellationToken ct = default) where T : class, ITable
        {
            if (!await LicenseComponent.CheckIfTrialAndReturnMessage(0, PageType.pagename.Program))
            {
                await CoreMethods.PushPageModel<BuyProPageModel>(null, true);
                return false;
            }

            using (await Dialogs.Create(AppRes.Loading, _navigation))
            {
                @object.DateModified = DateTime.UtcNow;
                // ConfigureAwait(false) lets the continuation, and so the dialog disposal at the
                // end of the using block, run off the calling context.
                return await SyncService.SyncCachesToAzure<T, Models.Sync.SyncObj>(new List<T> { @object }, true, syncAll, false, false, ct).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Checks run in order: license, then login, then network, then user confirmation. A failed
        /// license opens the buy page, and a missing login opens the login page with false as its
        /// data.
        /// </summary>
        public Command BackupAzureClick => new Command(async () =>
        {
            try
            {
                if (!await LicenseComponent.CheckIfTrialAndReturnMessage(0, PageType.pagename.BackupMessage))
                {
                    await GetNavigation<BuyProPageModel>();
                }
                else if (!Settings.IsLoggedIn)
                {
                    await GetNavigation<LoginPageModel>(false);
                }
                else
                {
                    // Being offline only shows a toast; execution does not return, so the
                    // confirmation alert still appears.
                    if (!Settings.IsOnline())
                    {
                        NotificationComponent.ShowToast(AppRes.NoInternet, false, "#000000");
                    }
                    if (await Application.Current.MainPage.DisplayAlert("", AppRes.SyncInfo, AppRes.Sync, AppRes.Cancel))
                    {
                        IsSyncing = true;
                        // LastSyncDate is written only when the backup reports success.
                        if (await BackupCachesToAzure(true))
                        {
                            var user = await UserComponent.GetUserPreferences();
                            user.LastSyncDate = DateTime.UtcNow;
                            await UserComponent.SaveUser(user);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e);
            }
            // Reached after the try block or its catch, so the syncing flag and the loading dialog
            // are cleared on both paths.
            IsSyncing = false;
            await Dialogs.HideLoading(_navigation);
        });

        /// <summary>
        /// Falls back to resolving the default FreshMvvm navigation service from the container when
        /// CoreMethods is null, so navigation still works for an instance that has no CoreMethods
        /// set. Both branches pass the same data and true as the next argument.
        /// </summary>
        private async Task GetNavigation<T>(object data = null) where T : FreshBasePageModel
        {
            if (CoreMethods == null)
            {
                var core = FreshMvvm.FreshIOC.Container.Resolve<IFreshNavigationService>(FreshMvvm.Constants.DefaultNavigationServiceName);
                var page = FreshPageModelResolver.ResolvePageModel<T>(data);
                await core.PushPage(page, null, true);
                return;
            }
            await CoreMethods.PushPageModel<T>(data, true);
        }

        /// <summary>
        /// Sends deleted programs, then runs the full sync and shows a success or failure toast.
        /// The loading dialog is hidden on success or when an exception is caught. The result is
        /// false on a failed sync or any exception.
        /// </summary>
        public virtual async Task<bool> BackupCachesToAzure(bool canSync, bool syncAll = true)
        {
            var success = false;
            try
            {
                await SyncService.SendDeletedData<Program, Models.Sync.SyncObj>(null, true);
                if (await SyncAllDataToAzure(syncAll, canSync))
                {
                    success = true;
                    await Dialogs.HideLoading(_navigation);
                }
                NotificationComponent.ShowToast(success ? AppRes.SyncSuccess : AppRes.SyncFailed, false, "#000000");
            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e);
                await Dialogs.HideLoading(_navigation);
            }
            return success;
        }
        /// <summary>
        /// Runs a non-forced full sync only when the backup license check passes; the sync result
        /// is not inspected.
        /// </summary>
        async Task SyncData(bool canSync)
        {
            if (await LicenseComponent.CheckIfTrialAndReturnMessage(0, PageType.pagename.BackupMessage))
            {
                IsSyncing = true;
                await SyncAllDataToAzure(false, canSync);
                IsSyncing = false;
            }
        }

        public Command ShowProgress => new Command(async () =>
        {
            await CoreMethods.PushPageModel<UserProgressPageModel>(true);
        });

        public Command ShowUserPage => new Command(async () =>
        {
            await CoreMethods.PushPageModel<UserPageModel>(true);
        });

        /// <summary>
        /// Builds four fixed entries, adds a buy entry for free unsubscribed users, shows the
        /// action sheet and hands the chosen name to CompleteAction.
        /// </summary>
        public Command ShowOptions => new Command(async () =>
        {
            var actions = new List<Actions> {
                new Actions { Icon = GetActionPath("settings"), Name =  AppRes.Settings},
                new Actions { Icon = GetActionPath("share_white"), Name = AppRes.Share },
                new Actions { Icon = GetActionPath("feedback"), Name = AppRes.Feedback },
                new Actions { Icon = GetActionPath("rate"), Name = AppRes.RateUs}
            };
            try
            {
                if (Settings.IsFreeVersion && !Settings.IsSubscribed)
                {
                    GetBuyProButton(actions);
                }
                else if (actions.SingleOrDefault(t => t.Name == AppRes.BuyPro) != null)
                {
                    actions.Remove(new Actions { Icon = "cart.png", Name = AppRes.BuyPro });
                }
            }
            catch (Exception e)
            {
                // The report carries the current IsSubscribed value alongside the exception.
                ExceptionComponent.Report(e, nameof(Settings.IsSubscribed), Settings.IsSubscribed);
            }


            var selectedAction = await PromptDialogs.DisplayActionSheet(actions, PopupStyles.GetActionSheetSettings());

            await CompleteAction(selectedAction);
        });

        /// <summary>
        /// Builds an embedded-resource URI for an SVG icon in the Fitness.Shared assembly; for
        /// example "rate" maps to the Icons.rate.svg resource there.
        /// </summary>
        private static string GetActionPath(string iconName)
        {
            return $"resource://Fitness.Shared.Images.Icons.{iconName}.svg?assembly=Fitness.Shared";
        }

        /// <summary>
        /// Appends the buy entry only when none with that name exists, so calling it twice still
        /// leaves a single entry.
        /// </summary>
        private void GetBuyProButton(List<Actions> actions)
        {
            if (actions.SingleOrDefault(t => t.Name == AppRes.BuyPro) == null)
            {
                actions.Add(new Actions { Icon = GetActionPath("cart"), Name = AppRes.BuyPro });
            }
        }

        public Command ShowSettings => new Command(async () =>
        {
            await CoreMethods.PushPageModel<SettingsPageModel>(true);
        });

        /// <summary>
        /// Compares the selection against the same localized strings used to build the sheet; a
        /// value matching none of them, such as a dismissed sheet, does nothing. The Settings and
        /// BuyPro branches call Execute on a command, which starts its async body without awaiting
        /// it, so this method can return before the page is pushed.
        /// </summary>
        async Task CompleteAction(string e)
        {
            if (e == AppRes.Settings)
            {
                ShowSettings.Execute(e);
            }
            else if (e == AppRes.Share)
            {
                await ShareApp();
            }
            else if (e == AppRes.Feedback)
            {
                await GiveFeedBack();
            }
            else if (e == AppRes.RateUs)
            {
                await ShowRateUs(showRateUs: true);
            }
            else if (e == AppRes.BuyPro)
            {
                BuyProClick.Execute(e);
            }
        }
        public Command ScoreInfoCommand => new Command(async () =>
        {
            await CoreMethods.DisplayAlert(AppRes.Info, AppRes.UserScoreInfo, AppRes.OK);
        });

        /// <summary>
        /// Adds every exercise mapping of every log to the running total. A mapping whose
        /// calculation throws is reported and skipped, so the result is the sum of the rest.
        /// </summary>
        public double GetTotalWeightAllTimes(List<WorkoutLog> cacheWorkoutLogs, double totalweight)
        {
            foreach (var result in cacheWorkoutLogs.SelectMany(w => w.workoutLogExerciseMappings))
            {
                try
                {
                    totalweight = GetTotalWeightInUnitSystem(totalweight, result);
                }
                catch (Exception e) { ExceptionComponent.Report(e, nameof(result), result); }
            }
            return totalweight;
        }

        /// <summary>
        /// Adds the training volume of one exercise to the total: for each completed set, reps
        /// times weight, converted to the user's unit system. Sets not marked completed are
        /// ignored, and a null or empty set list adds 0.
        /// </summary>
        public double GetTotalWeightInUnitSystem(double totalWeight, WorkoutLogExerciseMapping result)
        {
            double tempWeight;
            // When UserPreferences is null, the comparison is false and the imperial branch is
            // used.
            if (AkavacheDB.UserPreferences?.UnitSystemId == (int)Enums.UnitSystem.Metric)
            {
                // In metric, any set not in kilograms is treated as pounds and multiplied by
                // 0.453592; for example, 10 reps at 100 lb adds 10 × 100 × 0.453592 = 453.592 kg.
                tempWeight = result.WorkoutLogSetMappings?.Count > 0 ? result.WorkoutLogSetMappings
                          .Where(s => s.IsCompleted)
                          .Sum(s => s.AmountExec * (s.WeightUnitId == (int)Enums.WeightUnit.Kilograms ? s.Weight : s.Weight * 0.453592)) : 0;
            }
            else
            {
                // In imperial, any set not in pounds is treated as kilograms and multiplied by
                // 2.20462; for example, 8 reps at 50 kg adds 8 × 110.231 = 881.848 lb.
                tempWeight = result.WorkoutLogSetMappings?.Count > 0 ? result.WorkoutLogSetMappings
                          .Where(s => s.IsCompleted)
                          .Sum(s => s.AmountExec * (s.WeightUnitId == (int)Enums.WeightUnit.Pounds ? s.Weight : s.Weight * 2.20462)) : 0;

            }
            totalWeight += (tempWeight);
            return totalWeight;
        }
        /// <summary>
        /// GetUserUpdateProfile sets it from Settings.IsLoggedIn and raises its notification by
        /// hand. It gates the shown name, picture, pro flag and background profile load.
        /// </summary>
        public bool IsProfileVisible
        {
            get;
            set;
        }

        /// <summary>
        /// Recomputes TotalScore, asks SyncService whether a sync is allowed, sends pending
        /// deletions for the four table types, uploads the local data and then saves the score.
        /// When the sync is refused, it returns false before uploading or saving the score.
        /// </summary>
        public async Task<bool> SyncAllDataToAzure(bool syncAll, bool canSync = false)
        {
            ixvaTecDB db = new ixvaTecDB(false);

            var scores = await db.GetAllWorkoutLogs();

            // Done before the AllowSync check, so the score shown is refreshed even when no sync
            // happens.
            TotalScore = scores.Sum(c => c.Score);


            if (!await SyncService.AllowSync(canSync))
            {
                return false;
            }
            bool success = false;
            try
            {
                // Deletions are sent before the uploads below.
                await SyncService.SendDeletedData<Fitness.Shared.Database.Model.Workout, Models.Sync.SyncObj>(null, true);
                await SyncService.SendDeletedData<WorkoutLog, Models.Sync.SyncObj>(null, true);
                await SyncService.SendDeletedData<Program, Models.Sync.SyncObj>(null, true);
                await SyncService.SendDeletedData<BodyStats, Models.Sync.SyncObj>(null, true);

                var programs = await db.GetAllLocalPrograms_async();

                var workouts = await db.GetAllLocalWorkouts();

                var bodyStats = await db.GetBodyStats();

                // Only programs with at least one workout mapping, workouts with exercise mappings
                // and logs with exercise mappings are uploaded; body stats go up unfiltered. A
                // null or empty source list passes null instead.
                await SyncService.SyncCachesToAzure<Program, Models.Sync.SyncObj>(programs?.Count > 0 ? programs.Where(w => w.programWorkoutMappings?.Count > 0).ToList() : null, canSync, syncAll, false, false, default);
                await SyncService.SyncCachesToAzure<Fitness.Shared.Database.Model.Workout, Models.Sync.SyncObj>(workouts?.Count > 0 ? workouts.Where(w => w.workoutExerciseMappings?.Count > 0).ToList() : null, canSync, syncAll, false, false, default);
                await SyncService.SyncCachesToAzure<WorkoutLog, Models.Sync.SyncObj>(scores?.Count > 0 ? scores.Where(w => w.workoutLogExerciseMappings?.Count > 0).ToList() : null, canSync, syncAll, false, false, default);
                await SyncService.SyncCachesToAzure<BodyStats, Models.Sync.SyncObj>(bodyStats?.Count > 0 ? bodyStats.ToList() : null, canSync, syncAll, false, false, default);

                // Set only if all four uploads complete without throwing; their return values are
                // not checked.
                success = true;
            }
            catch (Exception)
            {
                // The exception is swallowed here without a report; only the false result shows
                // the failure.
                success = false;
            }

            // Runs after both a successful and a failed upload, so the score and coins are saved
            // and refreshed either way.
            await GetAndSaveUserScore(db);
            return success;
        }

        /// <summary>
        /// Online, a free install asks the store about a subscription and a paid install can
        /// optionally recheck the one-time "proversion" purchase. Each then calls
        /// CheckLicenseInformationAsync and records the verification time. Offline, the last
        /// verification time acts as a grace period before falling back to the free tier.
        /// </summary>
        public async Task VerifyLicense(bool verifyFullVersion = false)
        {
            if (Settings.IsOnline())
            {
                if (Settings.IsFreeVersion)
                {
                    try
                    {
                        // A failed store query is reported and treated as not subscribed.
                        Settings.IsSubscribed = await new IapComponent(null).WasItemPurchased(ItemType.Subscription, null);
                    }
                    catch (Exception e)
                    {
                        ExceptionComponent.Report(e, "VerifyLicense failed", "");
                        Settings.IsSubscribed = false;
                    }

                    if (!Settings.IsSubscribed)
                    {
                        await SyncService.CheckLicenseInformationAsync(7, false);
                    }
                    else
                    {
                        await SyncService.CheckLicenseInformationAsync(2, false);
                    }
                }
                else
                {
                    if (verifyFullVersion)
                    {
                        try
                        {
                            // IsFreeVersion becomes true when the one-time purchase is not found.
                            Settings.IsFreeVersion = !await new IapComponent(null).WasItemPurchased(ItemType.InAppPurchase, "proversion");
                        }
                        catch (Exception e)
                        {
                            ExceptionComponent.Report(e, "VerifyLicense failed", "");
                            Settings.IsSubscribed = false;
                        }
                    }
                    // ConfigureAwait(false) lets the timestamp write below run off the calling
                    // context.
                    await SyncService.CheckLicenseInformationAsync(Settings.IsFreeVersion ? 7 : 1, false).ConfigureAwait(false);
                }
                // Written only on the online path, so the offline grace period is measured from
                // the last online check.
                Settings.IaplastVerification = DateTime.UtcNow;
            }
            else
            {
                // TimeSpan.Days counts whole days, so a gap of 3 days 23 hours still passes and a
                // gap of 4 days downgrades to free and unsubscribed.
                if (DateTime.UtcNow.Subtract(Settings.IaplastVerification).Days > 3)
                {
                    Settings.IsSubscribed = false;
                    Settings.IsFreeVersion = true;
                    EventComponent.TrackEvent(nameof(Settings.IaplastVerification), "IaplastVerificationGreater3Days", Settings.IaplastVerification.ToString());
                }
            }
        }

        /// <summary>
        /// Refreshes the bindable profile from App.CurrentUser and Settings, then, when logged in,
        /// starts a background load of the server-side preferences and runs SyncData. Errors are
        /// reported with the current user's auth provider.
        /// </summary>
        public async Task GetUserUpdateProfile(bool syncData = false)
        {
            try
            {
                await FireBaseAuthService.VerifyIfUserExist();
                UserAuth = App.CurrentUser;
                if (UserAuth == null)
                {
                    UserAuth = new UserAuth();
                }
                IsProfileVisible = Settings.IsLoggedIn;
                // The name is the Firebase DisplayName, then its Email; the localized login prompt
                // is used when logged out or when there is no Firebase session.
                UserAuth.Name = IsProfileVisible && UserAuth?.FirebaseAuth != null ? (UserAuth?.FirebaseAuth?.User?.DisplayName ?? UserAuth?.FirebaseAuth?.User?.Email) : AppRes.LoginOrRegister;

                // Must follow the IsProfileVisible assignment, since GetUserPicture reads it. The
                // result is stored back in PictureUrl, so later calls keep the URL already chosen.
                UserAuth.PictureUrl = GetUserPicture();
                IsPro = IsProfileVisible && (!Settings.IsFreeVersion || Settings.IsSubscribed);
                RaisePropertyChanged(nameof(IsPro));

                var db = new AkavacheDB();
                RaisePropertyChanged(nameof(IsProfileVisible));
                if (IsProfileVisible)
                {
                    // Not awaited, so it runs alongside SyncData below, and exceptions thrown
                    // inside it do not reach this method's catch.
                    _ = Task.Run(async () =>
                    {
                        var canLoadUser = Settings.IsOnline();
                        if (canLoadUser)
                        {
                            canLoadUser = await FireBaseAuthService.VerifyIfUserExist();
                        }
                        if (canLoadUser)
                        {
                            // Replaces the static preferences read by GetTotalWeightInUnitSystem
                            // to choose the unit system.
                            AkavacheDB.UserPreferences = await SyncService.GetItemAsync<Fitness.Shared.Database.Model.User>("UserPreferences/get");
                        }
                    }).ConfigureAwait(false);
                    // The syncData argument becomes SyncData's canSync flag.
                    await SyncData(syncData).ConfigureAwait(false);
                }

            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e, nameof(App.CurrentUser), App.CurrentUser?.AuthProvider);
            }
        }
        /// <summary>
        /// Returns the first of: the default signup icon when logged out, the existing PictureUrl,
        /// or the Firebase PhotoUrl with "?type=large" appended. When none applies, it returns the
        /// default icon. Because the result is stored in PictureUrl, a second call returns it
        /// unchanged and does not append the suffix twice.
        /// </summary>
        string GetUserPicture()
        {
            var url = "resource://ixvaTec.Images.Icons.signup.svg";

            if (!IsProfileVisible)
            {
                return url;
            }

            if (!string.IsNullOrWhiteSpace(UserAuth?.PictureUrl))
            {
                return UserAuth?.PictureUrl;
            }
            if (UserAuth?.FirebaseAuth?.User != null)
            {
                if (!string.IsNullOrWhiteSpace(UserAuth?.FirebaseAuth?.User?.PhotoUrl))
                {
                    return UserAuth.FirebaseAuth?.User?.PhotoUrl + "?type=large";
                }
            }
            return url;
        }

        public Command FeedBackCommand => new Command(async () =>
        {
            await GiveFeedBack();
        });

        /// <summary>
        /// Needs a connection, and then db.CanSendFeedback must allow it before the feedback popup
        /// opens; otherwise a red toast explains the refusal.
        /// </summary>
        async Task GiveFeedBack()
        {
            ixvaTecDB db = new ixvaTecDB(false);
            if (Settings.IsOnline())
            {
                if (await db.CanSendFeedback())
                {
                    await PromptDialogs.PushNewPopup(new FeedBackPopupPage());
                }
                else
                {
                    NotificationComponent.ShowToast(AppRes.CannotSendFeedBack, false, "#FF0000");
                }
            }
            else
            {
                NotificationComponent.ShowToast(AppRes.NoInternet, false, "#000000");
            }
        }

        /// <summary>
        /// Pushes the profile page when logged in with a visible profile, otherwise the login page
        /// with false as data. It uses the resolved navigation service directly rather than
        /// CoreMethods. IsFirstPage is cleared so that a login started here pops back instead of
        /// switching the root.
        /// </summary>
        public Command ShowProfileCommand => new Command(async () =>
        {
            IsFirstPage = false;
            var core = FreshMvvm.FreshIOC.Container.Resolve<IFreshNavigationService>(FreshMvvm.Constants.DefaultNavigationServiceName);
            Page page;
            if (Settings.IsLoggedIn && UserAuth != null && IsProfileVisible)
            {
                if (!Settings.IsLoggedIn)
                {
                    page = FreshPageModelResolver.ResolvePageModel<LoginPageModel>();
                }
                else
                {
                    page = FreshPageModelResolver.ResolvePageModel<ProfilePageModel>();
                }
            }
            else
            {
                IsFirstPage = false;
                page = FreshPageModelResolver.ResolvePageModel<LoginPageModel>(false);
            }
            await core.PushPage(page, null, true);
        });

        public Command RateUsClick => new Command(async () =>
        {
            await ShowRateUs(showRateUs: true);
        });

        /// <summary>
        /// Without a count, the number of stored workout logs is used; a null or empty list gives
        /// 0. NotificationComponent.CheckRating decides whether to prompt. Open popups are closed
        /// before the rating popup is pushed, and if that fails it is reported and the rating popup
        /// is still shown.
        /// </summary>
        public async Task ShowRateUs(int? workoutCount = null, bool showRateUs = false)
        {
            if (workoutCount == null)
            {
                ixvaTecDB db = new ixvaTecDB(false);

                var workoutLogs = await db.GetAllWorkoutLogs();
                workoutCount = workoutLogs?.Count > 0 ? workoutLogs.Count() : 0;
            }
            if (await NotificationComponent.CheckRating(workoutCount.Value, showRateUs))
            {
                var page = new RateUsPopupPage(AppRes.RateTitle, PageType.pagename.Install);
                try
                {
                    if (PopupNavigation.Instance.PopupStack.Any())
                    {
                        await PopupNavigation.Instance.PopAllAsync(true);
                    }
                }
                catch (Exception e)
                {
                    ExceptionComponent.Report(e, "popall failed", page);
                }
                await PromptDialogs.PushNewPopup(page, _navigation);
            }
        }

        /// <summary>
        /// Each Follow command opens a fixed profile page with BrowserLaunchMode.SystemPreferred;
        /// OpenAsync errors are not caught here.
        /// </summary>
        public Command FollowInstagramClick => new Command(async () =>
        {
            await Xamarin.Essentials.Browser.OpenAsync("https://www.instagram.com/sampletrainer/", BrowserLaunchMode.SystemPreferred);
        });

        public Command FollowFacebookClick => new Command(async () =>
        {
            await Xamarin.Essentials.Browser.OpenAsync("https://www.facebook.com/sampletrainer/", BrowserLaunchMode.SystemPreferred);
        });
        public Command FollowTwitterClick => new Command(async () =>
        {
            await Xamarin.Essentials.Browser.OpenAsync("https://twitter.com/sampletrainer", BrowserLaunchMode.SystemPreferred);
        });
        public Command FollowYoutubeClick => new Command(async () =>
        {
            await Xamarin.Essentials.Browser.OpenAsync("https://www.youtube.com/channel/sampletrainer", BrowserLaunchMode.SystemPreferred);
        });
        public Command FollowPinterestClick => new Command(async () =>
        {
            await Xamarin.Essentials.Browser.OpenAsync("https://www.pinterest.de/sampletrainer/", BrowserLaunchMode.SystemPreferred);
        });

        public Command BuyProClick => new Command(async () =>
        {
            // Passes a request with the trial message hidden, unlike the license-check paths that
            // push the page with null data.
            await CoreMethods.PushPageModel<BuyProPageModel>(new BuyProRQ { lblTrialMessageVisible = false }, true);
        });

        UserAuth userAuth;
        /// <summary>
        /// A null value is stored, but change notification is raised only for non-null values, so
        /// bindings do not see a reset to null.
        /// </summary>
        public UserAuth UserAuth
        {
            get => userAuth;
            set
            {

                userAuth = value;
                if (userAuth != null)
                {
                    RaisePropertyChanged(nameof(UserAuth));
                }
            }
        }

        /// <summary>
        /// With an empty token, only an error toast is shown. Otherwise the token is saved to
        /// Settings and exchanged for a Firebase session: Google uses the id-token sign-in and the
        /// other providers use OAuth with the mapped type. A null session logs the user out. A
        /// cancelled Firebase operation is ignored silently, while other failures log out and
        /// report.
        /// </summary>
        public async Task<bool> LoginOnCloudServices(string token, UserAuth user)
        {
            try
            {
                if (string.IsNullOrEmpty(token))
                {
                    NotificationComponent.ShowToast($"{AppRes.Login} {AppRes.Error}", true, "#FF0000");
                }
                else
                {
                    Settings.LoginAccessToken = token;
                    // Providers other than Facebook, Google and Apple map to Unknown; the value is
                    // used only by the OAuth branch.
                    FirebaseAuthType tokentype = user.AuthProvider == Provider.Facebook ?
                        FirebaseAuthType.Facebook : user.AuthProvider == Provider.Google ?
                        FirebaseAuthType.Google : user.AuthProvider == Provider.Apple ?
                        FirebaseAuthType.Apple :
                        FirebaseAuthType.Unknown;

                    FirebaseAuthLink auth = null;
                    if (user.AuthProvider == Provider.Google)
                    {
                        auth = await authProvider.SignInWithGoogleIdTokenAsync(token);
                    }
                    else
                    {
                        auth = await authProvider.SignInWithOAuthAsync(tokentype, token);
                    }
                    if (auth != null)
                    {
                        await UpdateUserLoginAndExit(user.PictureUrl ?? auth.User?.PhotoUrl, auth, user.AuthProvider, user);
                    }
                    else
                    {
                        Settings.IsLoggedIn = false;
                        NotificationComponent.ShowToast(AppRes.Error, false, "#000000");
                    }
                }
            }
            catch (FirebaseAuthException e)
            {
                if (!e.ToString().Contains("The operation was canceled"))
                {
                    Settings.IsLoggedIn = false;
                    ExceptionComponent.Report(e, "provider", user.AuthProvider.ToString());
                }
            }
            catch (Exception e)
            {
                Settings.IsLoggedIn = false;
                ExceptionComponent.Report(e, "provider", user.AuthProvider.ToString());
            }
            // Returns true on every path, so OnLoginComplete goes on to restore purchases after
            // any attempt.
            return true;
        }

        /// <summary>
        /// Completes a login. It fetches the Firebase user when the session lacks one and writes
        /// the user id, access token and logged-in flag to Settings. It then merges profile fields
        /// and updates App.CurrentUser, registers the external id for push notifications, rechecks
        /// the license and saves the user before navigating away.
        /// </summary>
        protected async Task UpdateUserLoginAndExit(string photoUrl, FirebaseAuthLink auth, Provider provider, UserAuth user = null)
        {
            if (auth.User == null)
            {
                try
                {
                    auth.User = await authProvider.GetUserAsync(auth.FirebaseToken ?? auth.OauthAccessToken);
                }
                catch (Exception e)
                {
                    ExceptionComponent.Report(e, new Dictionary<string, object>() { { nameof(auth), auth.User?.LocalId } });
                }
            }

            Settings.UserAuthId = auth.User.LocalId;

            // The Firebase token is preferred; the OAuth access token is used only when it is
            // null.
            Settings.LoginAccessToken = auth.FirebaseToken ?? auth.OauthAccessToken;

            Settings.IsLoggedIn = true;

            if (user != null)
            {
                UpdateAuthWithUser(user, auth);
            }

            // An existing CurrentUser is kept and its fields are overwritten below; the passed
            // user is adopted only when there is none.
            if (App.CurrentUser == null)
            {
                if (user != null)
                {
                    App.CurrentUser = user;
                }
                else
                {
                    App.CurrentUser = new UserAuth();
                }
            }
            App.CurrentUser.AuthProvider = provider;
            App.CurrentUser.ProviderUserId = auth.User.FederatedId;
            App.CurrentUser.FirebaseAuth = auth;
            App.CurrentUser.PictureUrl = photoUrl;
            App.CurrentUser.NotificationUserId = App.OneSignalPlayerId;
            try
            {
                // The OneSignal external id is set only on Android and iOS; other platforms skip
                // it, and a failure is reported without stopping the login.
                if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
                {
                    await Com.OneSignal.OneSignal.Default.SetExternalUserId(Settings.UserAuthId);
                }
            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e, new Dictionary<string, object>() { { "OneSignal-SetExternalUserId-Failed-provider", provider } });
            }
            // Runs before SaveUser, so the saved user follows a fresh license check.
            await VerifyLicense();

            await UserAuthComponent.SaveUser(App.CurrentUser);
            // A page opened from inside the app is popped; on a first page, the root navigation is
            // switched instead.
            if (!IsFirstPage)
            {
                await CoreMethods.PopPageModel(true);
                return;
            }
            CoreMethods.SwitchOutRootNavigation(FreshMvvm.Constants.DefaultNavigationServiceName);
        }

        /// <summary>
        /// UWP awaits LoginAsync, while other platforms call Login; both report back through
        /// OnLoginComplete. Offline, only a toast is shown.
        /// </summary>
        public Command LoginWithGoogle => new Command(async () =>
        {
            try
            {
                if (Settings.IsOnline())
                {
                    IGoogleManager GoogleManager = DependencyService.Get<IGoogleManager>();
                    if (Device.RuntimePlatform == "UWP")
                    {
                        await GoogleManager.LoginAsync(OnLoginComplete);
                    }
                    else
                    {
                        GoogleManager.Login(OnLoginComplete);
                    }
                }
                else
                {
                    NotificationComponent.ShowToast(AppRes.NoInternet, true, "#000000");
                }
            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e);
            }
        });

        /// <summary>
        /// An async void callback, so its exceptions cannot reach the caller and are caught and
        /// reported here. A null user shows a login error toast without showing the loading dialog.
        /// </summary>
        public async void OnLoginComplete(UserAuth user, string token, string statusMessage)
        {
            try
            {
                if (user != null)
                {
                    await Dialogs.ShowLoading(AppRes.Loading, _navigation);
                    if (await LoginOnCloudServices(token, user))
                    {
                        await UserAuthComponent.RestorePurchasesAsync(false, CoreMethods);
                    }
                    await Dialogs.HideLoading(_navigation);
                }
                else
                {
                    NotificationComponent.ShowToast($"{AppRes.Login} {AppRes.Error}", true, "#000000");
                }
            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e, "User", user?.AuthProvider);
            }
        }

        public Command ShareCommand => new Command(async () =>
        {
            await ShareApp();
        });

        /// <summary>
        /// Tracks the share event before opening the system share sheet; a failing share is
        /// reported.
        /// </summary>
        public async Task ShareApp()
        {
            try
            {
                EventComponent.TrackEvent("AppShare");
                var website = "https://www.sampletrainer.example/";
                await Share.RequestAsync(new ShareTextRequest
                {
                    Uri = website,
                    Title = "ixvaTec Fitness App",
                    Text = AppRes.ShareMessage
                });
            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e, "Sharing doesnt work", "");
            }
        }


        /// <summary>
        /// Fills blanks in both directions: the Firebase user first takes FirstName, Email and
        /// LastName from the user, then the user takes any that are still blank from Firebase.
        /// Non-blank values are never overwritten. A blank DisplayName becomes user.Name, or else
        /// FirstName + " " + LastName; with both names blank that is a single space, and with first
        /// "X" and last "Y" it is "X Y".
        /// </summary>
        static void UpdateAuthWithUser(UserAuth user, FirebaseAuthLink auth)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(auth.User.FirstName) && !string.IsNullOrWhiteSpace(user.FirstName))
                {
                    auth.User.FirstName = user.FirstName;
                }
                if (string.IsNullOrWhiteSpace(auth.User.Email) && !string.IsNullOrWhiteSpace(user.Email))
                {
                    auth.User.Email = user.Email;
                }
                if (string.IsNullOrWhiteSpace(auth.User.LastName) && !string.IsNullOrWhiteSpace(user.LastName))
                {
                    auth.User.LastName = user.LastName;
                }

                if (string.IsNullOrWhiteSpace(user.Email) && !string.IsNullOrWhiteSpace(auth.User.Email))
                {
                    user.Email = auth.User.Email;
                }
                if (string.IsNullOrWhiteSpace(user.FirstName) && !string.IsNullOrWhiteSpace(auth.User.FirstName))
                {
                    user.FirstName = auth.User.FirstName;
                }
                if (string.IsNullOrWhiteSpace(user.LastName) && !string.IsNullOrWhiteSpace(auth.User.LastName))
                {
                    user.LastName = auth.User.LastName;
                }

                if (string.IsNullOrWhiteSpace(auth.User.DisplayName))
                {
                    auth.User.DisplayName = user.Name;
                    if (string.IsNullOrWhiteSpace(auth.User.DisplayName))
                    {
                        auth.User.DisplayName = user.FirstName + " " + user.LastName;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e, new Dictionary<string, object>() { { nameof(user), user?.AuthProvider }, { nameof(auth), auth?.User?.LocalId } });
            }
        }

    }
}
