using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.Content;
using AndroidHost;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using ixvaTec.Authentication;
using ixvaTec.Components;
using ixvaTec.Droid;
using Plugin.XFInAppBilling;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using static Fitness.Shared.Helpers.PageType;

namespace ixvaTec.Tests
{
    public class AccountJobTests : AppTest
    {
        /// <summary>
        /// A snapshot of the popup stack as a list, so later pushes and pops don't change what the
        /// caller holds. The loading page is left out, so a busy indicator is never taken for a
        /// popup to answer and Assert.Empty(Popups) still holds while it shows.
        /// </summary>
        static IReadOnlyList<PopupPage> Popups => PopupNavigation.Instance.PopupStack.Where(p => !(p is PopupEssentials.Pages.LoadingPage)).ToList();

        static void Fill(Page page, string name, string text) => page.FindByName<InputView>(name).Text = text;

        /// <summary>
        /// SendClicked runs the button's Clicked handlers and its Command, as a finger tap would,
        /// without any pressed or released states.
        /// </summary>
        static void Click(Page page, string name) => ((IButtonController)page.FindByName<Button>(name)).SendClicked();

        // Taps the command and, as the user does, answers each popup it puts in front, in order.
        static void TapAnswering(ICommand command, params Action<PopupPage>[] answers)
        {
            // The answers are used in order, one for each new popup that comes to the top.
            var pending = new Queue<Action<PopupPage>>(answers);
            // A popup already answered is not answered again while it stays on top, for example
            // after a Save that fails validation. The next answer waits for a different popup.
            var answered = new HashSet<PopupPage>();
            DateTime? idleSince = null;
            var tapped = false;
            // The condition runs on the main loop's thread between queued work items, so the
            // command and every answer run on the main thread with the loop as the synchronization
            // context.
            Assert.True(Forms.RunMainLoop(() =>
            {
                if (!tapped) { tapped = true; command.Execute(null); }
                var top = Popups.LastOrDefault();
                // answered.Add is false for a popup that is already on top and answered, so no
                // answer is taken from the queue for it.
                if (top != null && pending.Count > 0 && answered.Add(top)) pending.Dequeue()(top);
                if (!Forms.IsIdle) { idleSince = null; return false; }
                // The app counts as settled only after 200 ms of unbroken idleness, because
                // awaited work can post more after a short lull. If the loop is idle at 0 ms, busy
                // at 50 ms and idle again at 80 ms, the wait ends at 280 ms at the earliest.
                idleSince ??= DateTime.UtcNow;
                return DateTime.UtcNow - idleSince >= TimeSpan.FromMilliseconds(200);
            }, Timeout));
            // Fails if the command showed fewer popups than there were answers.
            Assert.Empty(pending);
        }

        // The drawer opens (its page appears again) and its header is tapped.
        static void TapDrawerHeader()
        {
            // Both calls run on the main thread, so the drawer page's disappearing and appearing
            // handlers run as they would in the app.
            OnMainThread(() => { Launcher.Menu.Master.SendDisappearing(); Launcher.Menu.Master.SendAppearing(); });
            Tap(((BaseSettingsModel)Launcher.Menu.Master.BindingContext).ShowProfileCommand);
        }

        static void StartActivity(Intent intent)
        {
            var context = Android.App.Application.Context;
            // The context is taken once, and the activity is started from the main thread.
            OnMainThread(() => context.StartActivity(intent));
        }

        /// <summary>
        /// A plain launch intent for the splash activity; the link tests add an action and data, or
        /// extras, to it.
        /// </summary>
        static Intent Splash() => new Intent(Android.App.Application.Context, typeof(SplashActivity));

        [Fact]
        public void Onboarding_FiveSlides_ThenTheLoginPage()
        {
            Assert.True(Launcher.Start(Timeout));
            var intro = Model<OnBoardingPageModel>();
            Assert.Equal(5, intro.OnBoardings.Count);
            // The first-use flag is already cleared while the onboarding is showing.
            Assert.False(Settings.IsFirstUse);

            // Four taps move the index from 0 to 4, the last of the five slides.
            for (var i = 0; i < 4; i++)
                Tap(intro.RightButtonCmd);
            Assert.Equal(4, intro.CurrentIndex);
            Assert.Equal(AppRes.SpeechSetStart, intro.RightButtonText);
            // On the last slide the right button gets the start text and the left button is turned
            // off.
            Assert.False(intro.LeftButtonEnabled);
            // A fifth tap leaves the onboarding for the login page, which is marked as the first
            // page.
            Tap(intro.RightButtonCmd);

            Assert.True(Model<LoginPageModel>().IsFirstPage);
        }

        [Fact]
        public async Task Register_WrongPasswordRefused_Reset_Guest_ThenSignInFromTheDrawer()
        {
            Assert.True(Launcher.Start(Timeout));
            // The left button skips the onboarding.
            Tap(Model<OnBoardingPageModel>().LeftButtonCmd);
            Tap(Model<LoginPageModel>().OnCreateCredentials);
            var register = Model<RegisterPageModel>();
            (register.Email, register.Password, register.FirstName, register.SurName) = ("j3@example.com", "secret12", "Ada", "Lovelace");
            Tap(register.CreateAccountClick);
            // The registration ends with a verify-email alert. No answer is queued, so that alert
            // gets false.
            Assert.Equal(AppRes.VerifyEmailInfo, Forms.LastAlert.Message);

            var login = Model<LoginPageModel>();
            (login.Email, login.Password) = ("j3@example.com", "wrong");
            Tap(login.OnLoginCredentials);
            // A wrong password keeps the same login model in front and stores no access token.
            Assert.Same(login, Model<LoginPageModel>());
            Assert.False(Settings.IsLoggedIn);
            Assert.True(string.IsNullOrEmpty(Settings.LoginAccessToken));

            // The reset command opens a prompt popup, and the answer fills in the address and
            // saves it.
            TapAnswering(login.ResetPasswordClick, prompt =>
            {
                Fill(prompt, "EntryInput", "j3@example.com");
                Click(prompt, "BtnSave");
            });
            Assert.Equal(AppRes.ResetPasswordSent, Forms.LastAlert.Message);

            // A guest reaches the main page without being signed in.
            Tap(login.OnLoginGuestClicked);
            Model<MainPageModel>();
            Assert.False(Settings.IsLoggedIn);

            TapDrawerHeader();
            login = Model<LoginPageModel>();
            (login.Email, login.Password) = ("j3@example.com", "secret12");
            // The password given at registration now signs in.
            Tap(login.OnLoginCredentials);

            Model<MainPageModel>();
            Assert.True(Settings.IsLoggedIn);
            // The signed-in account is kept locally under the "UserAuth" key, and its Firebase
            // LocalId is used as Settings.UserAuthId.
            var stored = await new AkavacheDB().Get<UserAuth>("UserAuth");
            Assert.Equal("j3@example.com", stored.FirebaseAuth.User.Email);
            Assert.Equal(stored.FirebaseAuth.User.LocalId, Settings.UserAuthId);
        }

        [Fact]
        public async Task Profile_Rename_ChangePassword_LogOut_SignInAgain_DeleteTheAccount()
        {
            RegisterAndSignIn("j4@example.com");
            TapDrawerHeader();
            var profile = Model<ProfilePageModel>();
            Assert.Equal("j4@example.com", profile.UserFireBase.Email);

            (profile.UserFireBase.FirstName, profile.UserFireBase.LastName) = ("Grace", "Hopper");
            // The queued true is the answer to the confirmation that the update command shows.
            Forms.DialogAnswers.Enqueue(true);
            Tap(profile.UpdateProfileClick);
            Assert.Equal(AppRes.ProfileUpdated, Forms.LastAlert.Message);
            // The new first name is written to the local store.
            Assert.Equal("Grace", (await new AkavacheDB().Get<UserAuth>("UserAuth")).FirebaseAuth.User.FirstName);

            Forms.DialogAnswers.Enqueue(true);
            // The first Save, with the input empty, leaves the prompt open. The second Save, with
            // the new password, closes it. The true queued just above answers the alert of this
            // flow.
            TapAnswering(profile.ChangePasswordClick, prompt =>
            {
                Click(prompt, "BtnSave");
                Assert.Contains(prompt, Popups);
                Fill(prompt, "EntryInput", "newsecret");
                Click(prompt, "BtnSave");
            });
            Assert.Equal(AppRes.PasswordChanged, Forms.LastAlert.Message);

            Forms.DialogAnswers.Enqueue(true);
            // Logging out also removes the stored account.
            Tap(profile.LogOutClick);
            Assert.False(Settings.IsLoggedIn);
            Assert.Null(await new AkavacheDB().Get<UserAuth>("UserAuth"));

            TapDrawerHeader();
            var login = Model<LoginPageModel>();
            (login.Email, login.Password) = ("j4@example.com", "newsecret");
            Tap(login.OnLoginCredentials);
            Assert.True(Settings.IsLoggedIn);
            TapDrawerHeader();
            // After signing in again, the drawer shows the renamed first and last names, so the
            // rename reached the account.
            Assert.Equal("Grace Hopper", ((BaseSettingsModel)Launcher.Menu.Master.BindingContext).UserAuth.Name);

            profile = Model<ProfilePageModel>();
            Forms.DialogAnswers.Enqueue(true);
            // Deleting the account clears the local account and the user id and returns to the
            // main page.
            Tap(profile.DeleteAccountClick);
            Assert.Equal(AppRes.Deleted, Forms.LastAlert.Message);
            Model<MainPageModel>();
            Assert.Null(await new AkavacheDB().Get<UserAuth>("UserAuth"));
            Assert.True(string.IsNullOrEmpty(Settings.UserAuthId));
            // Once the account is deleted, signing in with it throws.
            await Assert.ThrowsAsync<Firebase.Auth.FirebaseAuthException>(() =>
                new Firebase.Auth.FirebaseAuthProvider(null).SignInWithEmailAndPasswordAsync("j4@example.com", "newsecret"));
        }

        [Fact]
        public async Task Dashboard_GoalsHighlightsProgramsLastLogsAndTodaysSchedule()
        {
            RegisterAndSignIn("j5@example.com");
            var db = new AkavacheDB();
            foreach (var (name, daysAgo) in new[] { ("Leg day", 2), ("Push day", 1) })
                await db.Save(new WorkoutLog { Key = name, name = name, DateCreated = DateTime.UtcNow.AddDays(-daysAgo), workoutLogExerciseMappings = new List<WorkoutLogExerciseMapping>() }, name);
            // A schedule entry for today at 18:00, which the dashboard shows as today's schedule.
            await db.Save(new WorkoutSchedule { Key = "Full body starter_today", WorkoutKey = "Full body starter", StartTime = DateTime.Today.AddHours(18) }, "Full body starter_today");

            var dashboard = OpenMenu<MainPageModel>(AppRes.Dashboard);
            // The dashboard loads again, so the entries saved above are read.
            Tap(dashboard.LoadDataAgain);

            Assert.Equal(new[] { 1, 2 }, dashboard.Goals.Select(g => g.id));
            Assert.Equal(new[] { 201 }, dashboard.WorkoutTemplates.Select(w => w.id));
            Assert.Equal(new[] { 301, 302 }, dashboard.Programs.Select(p => p.id));
            Assert.Equal(new[] { "Push day", "Leg day" }, dashboard.WorkoutLogs.Select(l => l.name));
            Assert.Equal("Full body starter", dashboard.WorkoutSchedule.WorkoutKey);
            Assert.True(dashboard.IsBageVisible);

            // Picking the second goal opens the goal program page filtered by that goal's id, 2.
            dashboard.SelectedGoal = dashboard.Goals[1];
            Assert.Equal(2, Model<GoalWorkoutProgramPageModel>().SelectedFilters.GoalId);
        }

        [Fact]
        public async Task BuyPro_UnpaidUnlocksNothing_TheServerRefusesVerification_OnlyAnOwnedWorkoutUnlocks()
        {
            RegisterAndSignIn("j35@example.com");
            Tap(Model<MainPageModel>().ShowMoreWorkouts);
            var templates = Model<WorkoutTemplatesPageModel>();
            // Picking template 202 on the main thread opens its template page.
            OnMainThread(() => templates.SelectedItem = templates.WorkoutTemplates.Single(w => w.id == 202));
            var template = Model<WorkoutTemplatePageModel>();
            Assert.True(template.isLocked);
            Tap(template.BuyWorkoutClick);
            var buy = Model<BuyProPageModel>();
            Assert.Equal("workout.homeupperbody", buy.IapPurchase.ProductId);

            // With nothing owned, buying the full version leaves the same page in front and the
            // app stays free.
            Tap(buy.BuyIapFullCommand);
            Assert.Same(buy, Model<BuyProPageModel>());
            Assert.True(Settings.IsFreeVersion);

            Tap(buy.BuyIapCommand);
            // The product is now owned as ItemType.Product, and the buy is still refused: no
            // workout purchase is stored.
            CrossXFInAppBilling.TestOwnedProducts["workout.homeupperbody"] = ItemType.Product;
            Tap(buy.BuyIapCommand);
            Assert.Same(buy, Model<BuyProPageModel>());
            Assert.Empty(await new AkavacheDB().GetWorkoutPurchases());

            // Owned as an in-app purchase, the workout unlocks, the template page returns and
            // purchase 202 is stored. Buying one workout does not make the app the pro version.
            CrossXFInAppBilling.TestOwnedProducts["workout.homeupperbody"] = ItemType.InAppPurchase;
            Tap(buy.BuyIapCommand);
            Assert.Same(template, Model<WorkoutTemplatePageModel>());
            Assert.False(template.isLocked);
            Assert.Equal(new[] { 202 }, await new AkavacheDB().GetWorkoutPurchases());
            Assert.True(Settings.IsFreeVersion);
        }

        [Fact]
        public void Purchases_LicenceRefused_StaysFree_RestoreListsAnOwnedWorkout()
        {
            RegisterAndSignIn("j36@example.com");
            var before = Settings.IaplastVerification;
            Tap(OpenMenu<SettingsPageModel>(AppRes.Settings).PurchasesCommand);
            var purchases = Model<PurchasesPageModel>();
            Assert.False(purchases.IsProVersion);
            Assert.Equal(AppRes.StatusFree, purchases.lblStatusText);
            Assert.Empty(purchases.Purchases);
            // Opening the purchases page runs a licence check, which moves the last verification
            // time forward.
            Assert.True(Settings.IaplastVerification > before);

            CrossXFInAppBilling.TestOwnedProducts["workout.homeupperbody"] = ItemType.Product;
            // The restore lists the owned workout by its name, and the app stays free.
            Tap(purchases.RestorePurchasesCmd);

            Assert.Equal(new[] { "Home upper body" }, purchases.Purchases.Select(p => p.Name));
            Assert.True(purchases.IsListVisible);
            Assert.True(Settings.IsFreeVersion);
        }

        [Fact]
        public async Task Share_Follow_Feedback_OncePerDayForFreeUsers_RateUs()
        {
            RegisterAndSignIn("j37@example.com");
            var dashboard = Model<MainPageModel>();
            Tap(dashboard.ShareCommand);
            Assert.Equal("https://www.sampletrainer.example/", Xamarin.Essentials.Share.Shown.Uri);
            Tap(dashboard.FollowInstagramClick);
            Tap(dashboard.FollowYoutubeClick);
            // Browser.Opened keeps every address opened in the process, so only the last two are
            // compared.
            Assert.Equal(new[] { "https://www.instagram.com/sampletrainer/", "https://www.youtube.com/channel/sampletrainer" }, Xamarin.Essentials.Browser.Opened.TakeLast(2));

            Tap(dashboard.FeedBackCommand);
            var feedback = Assert.IsType<FeedBackPopupPage>(Popups.Single());
            // Send with the editor empty leaves the feedback popup open.
            OnMainThread(() => Click(feedback, "btnSend"));
            Assert.Contains(feedback, Popups);
            OnMainThread(() => { Fill(feedback, "editor", "More rowing workouts, please"); Click(feedback, "btnSend"); });
            Assert.Empty(Popups);
            var rating = await new AkavacheDB().Get<RatingModal>(nameof(RatingModal));
            Assert.True(rating.ReturnedFeedback);
            // The feedback time is set to the time of sending.
            Assert.True(DateTime.Now - rating.FeedbackTime < TimeSpan.FromMinutes(1));
            Assert.Equal("More rowing workouts, please", (string)Assert.Single(ServerData()["Feedback"].AsArray())["Text"]);
            // A second feedback tap on the same day shows no popup.
            Tap(dashboard.FeedBackCommand);
            Assert.Empty(Popups);

            Tap(dashboard.RateUsClick);
            var rate = Assert.IsType<RateUsPopupPage>(Popups.Single());
            // A rating of 2 leads to a feedback popup that carries the same rating value.
            OnMainThread(() => { rate.FindByName<Syncfusion.SfRating.XForms.SfRating>("rating").Value = 2; Click(rate, "btnSend"); });
            var lowRating = Assert.IsType<FeedBackPopupPage>(Popups.Single());
            Assert.Equal(2, lowRating.FindByName<Syncfusion.SfRating.XForms.SfRating>("rating").Value);
            // No thanks closes that popup and stores Nothanks, after which CheckRating returns
            // false.
            OnMainThread(() => Click(lowRating, "btnNoThanks"));
            Assert.Empty(Popups);
            Assert.True((await new AkavacheDB().Get<RatingModal>(nameof(RatingModal))).Nothanks);
            Assert.False(await NotificationComponent.CheckRating(10, false));
        }

        [Fact]
        public void AGuestsFeedback_IsKeptByTheBackend()
        {
            Assert.True(Launcher.Start(Timeout));
            Tap(Model<OnBoardingPageModel>().LeftButtonCmd);
            Tap(Model<LoginPageModel>().OnLoginGuestClicked);
            Tap(Model<MainPageModel>().FeedBackCommand);
            var feedback = Assert.IsType<FeedBackPopupPage>(Popups.Single());
            // A guest gives an email address along with the text, and the backend keeps both.
            OnMainThread(() => { Fill(feedback, "editor", "A plank timer, please"); Fill(feedback, "email", "guest@example.com"); Click(feedback, "btnSend"); });
            var kept = Assert.Single(ServerData()["Feedback"].AsArray());
            Assert.Equal(("A plank timer, please", "guest@example.com"), ((string)kept["Text"], (string)kept["Email"]));
        }

        [Fact]
        public async Task AWorkoutLink_TheReminderExtras_AndAPushOpenTheirPages()
        {
            RegisterAndSignIn("j38@example.com");
            await new AkavacheDB().Save(new Workout { Key = "My legs", name = "My legs", workoutExerciseMappings = new List<WorkoutExerciseMapping>() }, "My legs");
            // The app is closed before each launch, so every link or extra starts it again from
            // the start.
            Assert.True(Launcher.Close(Timeout));

            // A VIEW link with a numeric id opens the template with that id.
            StartActivity(Splash().SetAction(Intent.ActionView).SetData(Android.Net.Uri.Parse("https://deeplinks.example/workout/201")));
            Assert.Equal(201, Model<WorkoutTemplatePageModel>().Workout.id);
            Assert.True(Launcher.Close(Timeout));

            // A link whose last part is not a number stays on the main page.
            StartActivity(Splash().SetAction(Intent.ActionView).SetData(Android.Net.Uri.Parse("https://deeplinks.example/workout/legs")));
            Model<MainPageModel>();
            Assert.True(Launcher.Close(Timeout));

            StartActivity(Splash().PutExtra("workout", "202").PutExtra("istemplate", "1"));
            Assert.Equal(202, Model<WorkoutTemplatePageModel>().Workout.id);
            Assert.True(Launcher.Close(Timeout));

            StartActivity(Splash().PutExtra("workout", "My legs").PutExtra("istemplate", "0"));
            Assert.Equal("My legs", Model<WorkoutPageModel>().Workout.name);
            Assert.True(Launcher.Close(Timeout));

            // Without istemplate, the app opens on the main page.
            StartActivity(Splash().PutExtra("workout", "My legs"));
            Model<MainPageModel>();
            Assert.True(Launcher.Close(Timeout));

            // The notification is opened while the app is closed, and its page shows once the app
            // starts.
            OpenPush(new Dictionary<string, object> { { "page", "program" } });
            Assert.True(Launcher.Start(Timeout));
            Model<ProgramTemplateListPageModel>();
        }

        /// <summary>
        /// Calls the push library's notification-opened handler with a notification that has only
        /// additionalData set.
        /// </summary>
        static void OpenPush(Dictionary<string, object> data) => Com.OneSignal.OneSignal.Default.OpenNotification(
            new Com.OneSignal.Core.NotificationOpenedResult { notification = new Com.OneSignal.Core.Notification { additionalData = data } });

        [Fact]
        public void RedirectKeys_EachOpensThePageItNames_AnUnknownKeyOpensNothing()
        {
            RegisterAndSignIn("keys@example.com");
            // Each row gives one key, its value and the type of model expected in front. An
            // unknown template id falls back to the template list, an unknown workout name to the
            // workout list, and a coupon to the main page.
            var cases = new (string key, string value, Type model)[]
            {
                ("page", "workout", typeof(WorkoutTemplatesPageModel)),
                ("page", "musclemap", typeof(MuscleExerciseMapPageModel)),
                ("page", "exercises", typeof(ExerciseSearchPageModel)),
                ("page", "calendar", typeof(MainPageModel)),
                ("workouttemplate", "201", typeof(WorkoutTemplatePageModel)),
                ("workouttemplate", "999", typeof(WorkoutTemplatesPageModel)),
                ("workout", "no such workout", typeof(WorkoutListPageModel)),
                ("coupon", "SPRING", typeof(MainPageModel)),
                ("url", "https://www.fitapp.example/news", typeof(WebPageModel)),
            };
            foreach (var (key, value, model) in cases)
            {
                // Each case closes the app, opens the push and starts the app again, so every
                // check begins from a fresh launch.
                Assert.True(Launcher.Close(Timeout));
                OpenPush(new Dictionary<string, object> { { key, value } });
                Assert.True(Launcher.Start(Timeout));
                Assert.IsType(model, Launcher.PageOnScreen.BindingContext);
            }
            // The last case left the web page in front, holding the address taken from the url
            // key.
            Assert.Equal("https://www.fitapp.example/news", Model<WebPageModel>().UrlRedirect);
        }

        [Fact]
        public async Task LicenceRules_PerPageLimitsAndCounts_ForFreeUsers_AndAnOwnedSubscriptionLiftsThem()
        {
            RegisterAndSignIn("rules@example.com");
            // Free users get exercises below 10 and feature popups below 5; the calculator view is
            // refused even at 0.
            Assert.True(await LicenseComponent.CheckIfTrialAndReturnMessage(9, pagename.Exercises));
            Assert.False(await LicenseComponent.CheckIfTrialAndReturnMessage(10, pagename.Exercises));
            Assert.True(await LicenseComponent.CheckIfTrialAndReturnMessage(4, pagename.FeaturePopup));
            Assert.False(await LicenseComponent.CheckIfTrialAndReturnMessage(5, pagename.FeaturePopup));
            Assert.False(await LicenseComponent.CheckIfTrialAndReturnMessage(0, pagename.CalculatorViewTemplate));

            var db = new AkavacheDB();
            for (var i = 1; i <= 5; i++)
            {
                Assert.True(await LicenseComponent.CheckIfTrialAndReturnMessage(0, pagename.CreateEditSelectWorkout));
                Assert.True(await LicenseComponent.CheckIfTrialAndReturnMessage(0, pagename.PreProgramDetail));
                Assert.True(await LicenseComponent.CheckIfTrialAndReturnMessage(0, pagename.HistoricExercisesListName));
                await db.Save(new WorkoutLog { Key = "log" + i, name = "log" + i, DateCreated = DateTime.UtcNow }, "log" + i);
                await db.Save(new ProgramLog { Key = "plog" + i, name = "plog" + i }, "plog" + i);
                await db.Save(new Workout { Key = "w" + i, name = "w" + i, workoutExerciseMappings = new List<WorkoutExerciseMapping>() }, "w" + i);
            }
            Assert.False(await LicenseComponent.CheckIfTrialAndReturnMessage(0, pagename.CreateEditSelectWorkout));
            Assert.False(await LicenseComponent.CheckIfTrialAndReturnMessage(0, pagename.PreProgramDetail));
            Assert.False(await LicenseComponent.CheckIfTrialAndReturnMessage(0, pagename.HistoricExercisesListName));

            CrossXFInAppBilling.TestOwnedProducts["sub_annual2"] = ItemType.Subscription;
            // Buying the owned subscription succeeds and marks the user as subscribed, which lifts
            // the calculator and workout limits.
            Assert.True(await new IapComponent(null).PurchaseAsync("sub_annual2", ItemType.Subscription, false));
            Assert.True(Settings.IsSubscribed);
            Assert.True(await LicenseComponent.CheckIfTrialAndReturnMessage(0, pagename.CalculatorViewTemplate));
            Assert.True(await LicenseComponent.CheckIfTrialAndReturnMessage(0, pagename.CreateEditSelectWorkout));
        }

        [Fact]
        public async Task IapDecisions_OwnedAndAcknowledged_NotOwned_AndUnacknowledgedRefusedByTheServer()
        {
            RegisterAndSignIn("iap@example.com");
            var iap = new IapComponent(null);
            // With nothing owned, every check and buy returns false.
            Assert.False(await iap.WasItemPurchased(ItemType.Subscription));
            Assert.False(await iap.WasItemPurchased(ItemType.InAppPurchase, "proversion"));
            Assert.False(await iap.VerifyPurchasedItem(ItemType.Product, null));
            Assert.False(await iap.PurchaseAsync("sub_monthly2", ItemType.Subscription, false));
            Assert.False(Settings.IsSubscribed);
            var unacknowledged = new PurchaseResult { Sku = "program.twoweeks", PurchaseToken = "token-1", OrderId = "order-1", PurchaseState = PurchaseState.Purchased };
            // A purchase that is not acknowledged is refused and stays unacknowledged.
            Assert.False(await iap.VerifyPurchasedItem(ItemType.Product, unacknowledged));
            Assert.False(unacknowledged.IsAcknowledged);

            CrossXFInAppBilling.TestOwnedProducts["proversion"] = ItemType.InAppPurchase;
            Assert.True(await iap.WasItemPurchased(ItemType.InAppPurchase, "proversion"));
            // Only the product marked as owned counts as bought.
            Assert.False(await iap.WasItemPurchased(ItemType.InAppPurchase, "workout.homeupperbody"));
            Assert.False(await iap.WasItemPurchased(ItemType.Subscription));
            Assert.True(await iap.PurchaseAsync("proversion", ItemType.InAppPurchase, true));
            // Buying the pro version ends the free version.
            Assert.False(Settings.IsFreeVersion);
        }
    }
}
