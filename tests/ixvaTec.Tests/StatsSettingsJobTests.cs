/*
 * End-to-end tests of the body stats, progress, supplements, settings, local backup and cloud sync
 * features. They drive the page models that AppTest opens from the menu, then check the Akavache
 * store, the files written through IFile and the rows the server keeps. Each test first registers
 * and signs in a user with its own address. The helpers here enter measurements, run the BMI page,
 * pick the unit system and store two workout logs. Several tests restart the launcher, or start it
 * on a new data folder, to show which values persist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AndroidHost;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using ixvaTec.Database;
using Plugin.XFInAppBilling;
using Xamarin.Forms;
using Xunit;
using Forms = Xamarin.Forms.Forms;

namespace ixvaTec.Tests
{
    // Body stats, progress, supplements, settings, local backup and cloud sync.
    public class StatsSettingsJobTests : AppTest
    {
        // Rows the backend stand-in keeps for users, as (type, key) of the given type.
        static string[] ServerRows(string type) => ServerData()?["Rows"].AsArray()
            .Where(r => (string)r["Type"] == type).Select(r => (string)r["Key"]).OrderBy(k => k).ToArray() ?? new string[0];

        static BodyStatsMainPageModel OpenBodyStats() => OpenMenu<BodyStatsMainPageModel>(AppRes.BodyStats);

        // The History tab of the Body stats page: its Appearing loads the records into the same page model.
        static BodyStatsMainPageModel ShowHistory(BodyStatsMainPageModel stats)
        {
            // The page on screen must be a TabbedPage. Its records load after the tab switch
            // returns, so callers poll AllBodyStats with Until.
            var tabs = (Xamarin.Forms.TabbedPage)Launcher.PageOnScreen;
            OnMainThread(() => tabs.CurrentPage = tabs.Children[1]);
            return stats;
        }

        /// <summary>
        /// Single throws unless exactly one measurement carries that name, so a renamed resource
        /// fails here rather than entering nothing.
        /// </summary>
        static void Enter(BodyStatsMainPageModel stats, string name, double value) => stats.BodyStatList.Single(m => m.Name == name).Value = value;

        // BMI page: height and weight as its sliders bind them, the gender tapped, Calculate, which closes it; returns the BMI.
        static double EnterBmi(BodyStatsMainPageModel stats, double height, double weight, string gender)
        {
            Tap(stats.BmiEditCommand);
            var bmi = Model<BmiPageModel>();
            (bmi.BodyStat.height, bmi.BodyStat.Weight, bmi.BodyStat.Bmi) = (height, weight, 0);
            // The gender goes in as a string parameter; the body-fat test pairs "0" with waist +
            // hip − neck and "1" with waist − neck.
            Tap(bmi.GenderSelectionCmd, gender);
            // Calculate must pop the BMI page back to the same Body stats model, which the next
            // line checks by reference.
            Tap(bmi.CalculateClick);
            Assert.Same(stats, Model<BodyStatsMainPageModel>());
            // The result is read from the BMI model still held here after its page has closed;
            // with height 0 the tests expect 0.
            return bmi.BodyStat.Bmi;
        }

        // A tap on a view of the page on screen: a toolbar item, or an image through its tap gesture.
        static void TapToolbar(string name) => OnMainThread(() => ((IMenuItemController)Launcher.PageOnScreen.FindByName<ToolbarItem>(name)).Activate());

        static void TapImage(string name) => TapOn(Launcher.PageOnScreen.FindByName<View>(name));

        static SettingsPageModel SetUnits(int unitSystemId)
        {
            var settings = OpenMenu<SettingsPageModel>(AppRes.Settings);
            // Single requires exactly one unit with that id; the returned model lets callers
            // change more settings.
            OnMainThread(() => settings.SelectedUnit = settings.Units.Single(u => u.id == unitSystemId));
            return settings;
        }

        // Two logs of the test's own: one with 3 x 10 reps at 50 kg of the first seed exercise, one with 10 reps at 100 lbs.
        static async Task<List<WorkoutLog>> SaveLogs()
        {
            // Ordering the exercise cache by id gives every test the same first exercise.
            var exercise = (await new AkavacheDB().Get<List<Exercise>>("CacheExercises")).OrderBy(e => e.id).First();
            // Each log has one exercise with the given number of sets, each of 10 completed reps
            // at the given weight and unit, dated today at the given hour so both fall in the
            // current month.
            WorkoutLog Log(string name, int hour, int unit, double weight, int sets) => new WorkoutLog
            {
                name = name, Key = name, DateCreated = DateTime.Now.Date.AddHours(hour), totalTime = 30, Score = 5,
                workoutLogExerciseMappings = new List<WorkoutLogExerciseMapping> { new WorkoutLogExerciseMapping {
                    Exerciseid = exercise.id, exercise = exercise, SetCount = sets,
                    WorkoutLogSetMappings = Enumerable.Range(1, sets).Select(n => new WorkoutLogSetMapping {
                        SetTypeId = 1, AmountExec = 10, Weight = weight, WeightUnitId = unit, SetNumber = n, IsCompleted = true }).ToList() } }
            };
            // Legs: 3 × 10 × 50 = 1500 kg with unit 1; Arms: 10 × 100 = 1000 lbs with unit 2,
            // about 453.59 kg.
            var logs = new List<WorkoutLog> { Log("Legs", 8, 1, 50, 3), Log("Arms", 9, 2, 100, 1) };
            foreach (var log in logs)
                Assert.True(await new AkavacheDB().Save(log, log.Key));
            return logs;
        }

        [Fact]
        public async Task BodyStats_MeasuresBmiAndBodyFat_AreSavedOncePerDay_AndListedInTheHistory()
        {
            RegisterAndSignIn("j29@example.com");
            SetUnits(1);
            var stats = OpenBodyStats();
            // Thirteen measurements are listed before anything is entered.
            Assert.Equal(13, stats.BodyStatList.Count);
            Enter(stats, AppRes.Neck, 40);
            Enter(stats, AppRes.Waist, 90);
            Enter(stats, AppRes.Hip, 100);
            Enter(stats, AppRes.Chest, 105);

            // With height 0 the result is 0, not a division by zero; the next call gives 81 / 1.8²
            // = 25.0.
            Assert.Equal(0, EnterBmi(stats, 0, 81, "1"));  // no height yet: no BMI
            Assert.Equal(25.0, EnterBmi(stats, 180, 81, "1"));
            Assert.Equal(25.0, stats.BodyStat.Bmi);
            Tap(stats.SaveClick);
            Tap(stats.CalculateClick);
            // US Navy formula for a man in these units: 495 / (1.0324 − 0.19077·log10(90 − 40) +
            // 0.15456·log10(180)) − 450 = 495 / 1.05686 − 450 ≈ 18.37.
            Assert.Equal(18.37, stats.BodyStat.Bodyfat);
            // The second save on the same day updates the one record instead of adding another, as
            // the Single below requires.
            Tap(stats.SaveClick);

            var saved = Assert.Single(await new ixvaTecDB().GetBodyStats());
            Assert.Equal((40d, 90d, 100d, 105d, 180d, 81d, 25.0, 18.37, 1, 1),
                (saved.neck, saved.waist, saved.hip, saved.chest, saved.height, saved.Weight, saved.Bmi, saved.Bodyfat, saved.GenderId, saved.UnitSystemId));
            var history = ShowHistory(stats);
            Until(() => history.AllBodyStats?.Count == 1);
            // The chart plots weight, one point for the single record.
            Assert.Equal(new[] { 81d }, history.NumericMonthStats.Select(p => p.YValue));
        }

        [Fact]
        public void BodyFat_IsShownAfterATapOnItsToolbarItemBesideSave()
        {
            RegisterAndSignIn("j29fat@example.com");
            SetUnits(1);
            var stats = OpenBodyStats();
            Enter(stats, AppRes.Neck, 38);
            Enter(stats, AppRes.Waist, 85);
            EnterBmi(stats, 175, 70, "1");
            TapToolbar("Save");
            TapToolbar("Calculate");
            // The label is found by walking the visual tree of the cwBodyStatsPage view, so this
            // proves the value is shown and not only set on the model.
            var labels = Descendants(Launcher.PageOnScreen.FindByName<cwBodyStatsPage>("cwBodyStatsPage")).OfType<Label>();
            // 495 / (1.0324 − 0.19077·log10(85 − 38) + 0.15456·log10(175)) − 450 ≈ 16.93, shown
            // with one decimal and the body-fat suffix.
            Assert.Contains("16.9 " + BodyStatsHelper.GetSuffix(AppRes.BodyFat), labels.Select(l => l.Text));
        }

        [Fact]
        public async Task BodyFat_UsesTheUsNavyFormulaForEachGender_AndARecordKeepsTheUnitSystemItWasEnteredIn()
        {
            RegisterAndSignIn("bodyfat@example.com");
            SetUnits(2);
            var stats = OpenBodyStats();
            Enter(stats, AppRes.Neck, 40);
            Enter(stats, AppRes.Waist, 90);
            Enter(stats, AppRes.Hip, 100);
            EnterBmi(stats, 180, 81, "0");
            Tap(stats.SaveClick);
            Tap(stats.CalculateClick);
            // 495 / (1.29579 − 0.35004·log10(90 + 100 − 40) + 0.22100·log10(180)) − 450 = 495 /
            // 1.03248 − 450 ≈ 29.43.
            Assert.Equal(29.43, stats.BodyStat.Bodyfat);          // woman: waist + hip - neck
            EnterBmi(stats, 180, 81, "1");
            Tap(stats.CalculateClick);
            // The same inputs give the same 18.37 under unit system 2 as under unit system 1.
            Assert.Equal(18.37, stats.BodyStat.Bodyfat);          // man: waist - neck
            Tap(stats.SaveClick);

            var saved = Assert.Single(await new ixvaTecDB().GetBodyStats());
            // The record keeps UnitSystemId 2, the system chosen when it was entered.
            Assert.Equal((2, 18.37), (saved.UnitSystemId, saved.Bodyfat));
            Assert.Equal(AppRes.lbsSign, BodyStatsHelper.GetSuffix(AppRes.Weight));
            Assert.Equal(AppRes.feetSign, BodyStatsHelper.GetSuffix(AppRes.Waist));
        }

        [Fact]
        public async Task Progress_TotalsTheUsersLogs_AndChartsAnExercise_InTheChosenUnits()
        {
            RegisterAndSignIn("j30@example.com");
            var logs = await SaveLogs();
            SetUnits(1);
            Tap(OpenMenu<WorkoutLogsPageModel>(AppRes.WorkoutLogs).ShowProgress);
            var progress = Model<UserProgressPageModel>();
            Until(() => progress.TotalWorkouts == 2 && progress.NumericMonthStats?.Count == 2);
            // Two logs of 30 minutes each give 60.
            Assert.Equal(60, progress.TotalTime);
            Assert.Single(progress.ReportModels);
            // One point per log, both in kg: Legs 1500, and Arms 1000 lbs ≈ 453.59.
            Assert.Equal(new[] { 1500, 453.59 }, progress.NumericMonthStats.Select(p => Math.Round(p.YValue, 2)));

            // ReportBy 2 followed by GetChartCommand splits the report into two models.
            progress.ReportBy = 2;
            Tap(progress.GetChartCommand);
            Assert.Equal(2, progress.ReportModels.Count);
            Assert.Equal(1953.59.ToString("N2"), progress.TotalWeight);    // 1500 kg + 10 x 100 lbs

            // A log of the last day of last month is not this month's; a log of two exercises adds both to the total weight.
            var (lastMonth, both) = (logs[0], logs[1]);
            (lastMonth.Key, lastMonth.DateCreated) = ("LastMonth", DateTime.Now.Date.AddDays(-DateTime.Now.Day).AddHours(9));
            // The second exercise by id, so it differs from the one in every log that SaveLogs
            // stores.
            var squat = (await new AkavacheDB().Get<List<Exercise>>("CacheExercises")).OrderBy(e => e.id).Skip(1).First();
            // The changed objects are saved under new keys, so Legs and Arms stay stored beside
            // LastMonth and Both, four logs in all.
            both.Key = "Both";
            both.workoutLogExerciseMappings.Add(new WorkoutLogExerciseMapping { Exerciseid = squat.id, exercise = squat, SetCount = 1,
                WorkoutLogSetMappings = { new WorkoutLogSetMapping { SetTypeId = 1, AmountExec = 10, Weight = 20, WeightUnitId = 1, SetNumber = 1, IsCompleted = true } } });
            foreach (var log in new[] { lastMonth, both })
                Assert.True(await new AkavacheDB().Save(log, log.Key));
            // Popping back and reopening the progress page makes it load again with the new logs.
            OnMainThread(() => Launcher.PageOnScreen.Navigation.PopAsync());
            Tap(Model<WorkoutLogsPageModel>().ShowProgress);
            progress = Model<UserProgressPageModel>();
            Until(() => progress.ReportModels?.Count == 2);
            // This month holds Legs, Arms and Both: 3 workouts and 3 × 30 = 90 minutes. LastMonth,
            // dated the day before the first of this month, is left out.
            Assert.Equal((3, 90), (progress.TotalWorkouts, progress.TotalTime));
            Assert.Equal(2607.18.ToString("N2"), progress.TotalWeight);    // 1500 kg + 2 x 10 x 100 lbs + 10 x 20 kg

            // Month by month back through a year: each range ends on its month's last day.
            var prev = Descendants(Launcher.PageOnScreen).OfType<FFImageLoading.Svg.Forms.SvgCachedImage>()
                .Single(i => ((UriImageSource)i.Source).Uri.OriginalString.Contains("left.svg"));
            // Each of the twelve taps on the left arrow steps the range back one month.
            for (var month = 1; month <= 12; month++)
            {
                TapOn(prev);
                // The start is the first of this month moved back by month months; the end is the
                // day before the next month's first, so it is the last day of that month whatever
                // its length.
                var start = DateTime.Now.Date.AddDays(1 - DateTime.Now.Day).AddMonths(-month);
                Assert.Equal((start, start.AddMonths(1).AddDays(-1)), (progress.StartDate.Date, progress.EndDate.Date));
            }
        }

        [Fact]
        public void StoredWeights_AreConvertedToTheUsersUnitSystem()
        {
            RegisterAndSignIn("units@example.com");
            // Wait blocks because this test is synchronous.
            SaveLogs().Wait();
            SetUnits(2);
            Tap(OpenMenu<WorkoutLogsPageModel>(AppRes.WorkoutLogs).ShowProgress);
            var progress = Model<UserProgressPageModel>();
            Until(() => progress.NumericMonthStats?.Count == 2);
            // Under unit system 2 the points are in lbs: 1500 kg × 2.20462 ≈ 3306.93, and Arms
            // stays at 1000.
            Assert.Equal(new[] { 3306.93, 1000 }, progress.NumericMonthStats.Select(p => Math.Round(p.YValue, 2)));
            // The axis title follows the unit, upper-cased.
            Assert.Equal(AppRes.lbsSign.ToUpper(), progress.NumericalAxisTitle);
        }

        [Fact]
        public void Supplements_ListBestRatedFirst_SearchNameThenOtherFields_AndFilterByRating()
        {
            RegisterAndSignIn("j31@example.com");
            var supplements = OpenMenu<SupplementsPageModel>(AppRes.Supplements);
            Until(() => supplements.Supplements?.Count == 3);
            // Three supplements, listed by rating from highest.
            Assert.Equal(new int?[] { 3, 3, 2 }, supplements.Supplements.Select(s => s.Rating));

            supplements.SearchText = "creatine";
            Tap(supplements.SearchClick);
            // The search ignores case: "creatine" matches the name Creatine.
            Assert.Equal(new[] { "Creatine" }, supplements.Supplements.Select(s => s.name));
            supplements.SearchText = "training";                  // in no name: benefits and timing
            Tap(supplements.SearchClick);
            Assert.Equal(new[] { "Whey protein", "Caffeine" }, supplements.Supplements.Select(s => s.name));
            Tap(supplements.YellowSelected);
            // The rating filter applies on top of the current search result.
            Assert.Equal(new[] { "Caffeine" }, supplements.Supplements.Select(s => s.name));
            supplements.SearchText = "  ";                        // blank: every supplement, still filtered by rating
            Tap(supplements.GreenSelected);
            // The names are sorted before comparing, so only which supplements match is checked,
            // not their order.
            Assert.Equal(new[] { "Creatine", "Whey protein" }, supplements.Supplements.Select(s => s.name).OrderBy(n => n));
        }

        [Fact]
        public async Task Settings_UnitsLanguageColourSyncAndWorkoutPreferences_AreKeptAfterARestart()
        {
            RegisterAndSignIn("j32@example.com");
            var settings = SetUnits(2);
            // Single fails if the page offers no colour with this code, or below no sync frequency
            // with this id.
            OnMainThread(() => settings.SelectedColor = settings.Colors.Single(c => c.Code == "#3CB371"));
            OnMainThread(() => settings.SelectedSyncFreq = settings.SyncFreqs.Single(f => f.id == 3));
            // The two queued answers confirm the dialogs that the language change raises; the last
            // alert shown must be the language notice.
            Forms.DialogAnswers.Enqueue(true);
            Forms.DialogAnswers.Enqueue(true);
            OnMainThread(() => settings.SelectedLanguage = settings.Languages.Single(l => l.Code == "de"));
            Assert.Equal(AppRes.AppLanguageInfo, Forms.LastAlert.Message);
            (settings.User.RestTime, settings.User.IsVibrateEnabled, settings.User.IsSpeechEnabled) = (75, true, false);
            // Save stores rest time, vibration and speech along with the unit system in the user
            // preferences read below.
            Tap(settings.SaveClick);

            // Workout preferences: Workout logs, track a quick workout, its settings popup.
            Forms.DialogAnswers.Enqueue(AppRes.TrackToGo);
            // The queued TrackToGo answers the choice that New workout log offers, which opens the
            // workout settings popup.
            Tap(OpenMenu<WorkoutLogsPageModel>(AppRes.WorkoutLogs).NewWorkoutLogCommand);
            var popup = Assert.IsType<SettingsPopupPage>(Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Last());
            var workoutPrefs = (PreWorkoutPopupPageModel)popup.BindingContext;
            // User loads asynchronously into the popup model, so it is awaited before being
            // edited.
            Until(() => workoutPrefs.User != null);
            (workoutPrefs.User.Tempo.Eccentric, workoutPrefs.User.IsScreenAlwaysOn, workoutPrefs.User.IsSetsPlayAuto) = (4, true, false);
            Tap(workoutPrefs.SaveCmd);

            // UserPreferences is read straight from Akavache to prove both saves reached it before
            // the restart.
            var prefs = await UserComponentPrefs();
            Assert.Equal((2, 75, true, false), (prefs.UnitSystemId, prefs.RestTime, prefs.IsVibrateEnabled, prefs.IsSpeechEnabled));
            Assert.Equal((4, true, false), (prefs.Tempo.Eccentric, prefs.IsScreenAlwaysOn, prefs.IsSetsPlayAuto));
            // The app restarts on the same data folder, so what the settings page shows next comes
            // from storage.
            Assert.True(Launcher.Close(Timeout));
            Assert.True(Launcher.Start(Timeout));
            settings = OpenMenu<SettingsPageModel>(AppRes.Settings);
            Until(() => settings.IsPageLoad);
            // The page shows the stored choices once IsPageLoad is set.
            Assert.Equal((2, "#3CB371", 3, "de"), (settings.SelectedUnit.id, settings.SelectedColor.Code, settings.SelectedSyncFreq.id, settings.SelectedLanguage.Code));
            Assert.Equal((75, true, false), (settings.User.RestTime, settings.User.IsVibrateEnabled, settings.User.IsSpeechEnabled));
            Assert.NotEmpty(await new AkavacheDB().Get<List<Exercise>>("CacheExercises"));
            prefs = await UserComponentPrefs();
            Assert.Equal((4, true, false), (prefs.Tempo.Eccentric, prefs.IsScreenAlwaysOn, prefs.IsSetsPlayAuto));
        }

        static Task<User> UserComponentPrefs() => new AkavacheDB().Get<User>("UserPreferences");

        [Fact]
        public async Task LocalBackup_WritesEncryptedFilesThroughIFile_AndRestoreBesideItBringsBackTheSameData()
        {
            RegisterAndSignIn("j33@example.com");
            var stats = OpenBodyStats();
            Enter(stats, AppRes.Waist, 88);
            Tap(stats.SaveClick);
            // A record three days old is stored directly, beside the one saved from the page
            // today.
            var older = new BodyStats { name = "BodyStat_older", Key = "BodyStat_older", DateCreated = DateTime.Now.AddDays(-3), waist = 91, neck = 39 };
            await new AkavacheDB().Save(older, older.Key);
            await new AkavacheDB().Save(new Exercise { id = 10000, Key = "10000", name = "Cable curl", IsCustom = true }, "10000");
            var logs = await SaveLogs();
            var before = (await new ixvaTecDB().GetBodyStats()).Select(b => (b.Key, b.waist)).OrderBy(b => b.Key).ToArray();
            Assert.Equal(2, before.Length);

            var settings = OpenMenu<SettingsPageModel>(AppRes.Settings);
            Forms.DialogAnswers.Enqueue(true);
            // The queued true confirms the backup prompt.
            TapImage("btnBackup");
            var file = Xamarin.Forms.DependencyService.Get<Fitness.Shared.Helpers.File.IFile>();
            var text = await file.Read("backup_bodystats.json");
            Assert.False(string.IsNullOrEmpty(text));
            // The file does not contain the older record's key as readable text.
            Assert.DoesNotContain("BodyStat_older", text);
            Assert.NotNull(await file.Read("backup_workoutlogs.json"));
            Assert.NotNull(settings.User.LastBackupDate);

            // Every backed-up item is deleted first, so the restore has to bring each of them
            // back.
            foreach (var b in before)
                await new AkavacheDB().Delete<BodyStats>(b.Key);
            foreach (var log in logs)
                await new AkavacheDB().Delete<WorkoutLog>(log.Key);
            await new AkavacheDB().Delete<Exercise>("10000");
            // GetBodyStats may return null when nothing is stored, so null counts as empty.
            Assert.Empty(await new ixvaTecDB().GetBodyStats() ?? new List<BodyStats>());

            Forms.DialogAnswers.Enqueue(true);
            TapImage("btnRestore");
            // Keys and waists match the pairs taken before the backup, both records included.
            Assert.Equal(before, (await new ixvaTecDB().GetBodyStats()).Select(b => (b.Key, b.waist)).OrderBy(b => b.Key).ToArray());
            Assert.Equal(new[] { "Arms", "Legs" }, (await new ixvaTecDB().GetAllWorkoutLogs()).Select(l => l.Key).OrderBy(k => k));
            // With true the call returns just the custom exercise stored above.
            Assert.Equal("Cable curl", Assert.Single(await new ixvaTecDB().GetExercisesAsync(true)).name);
        }

        [Fact]
        public async Task CloudSync_PushesTheUsersData_SendsDeletions_AndAFreshPhonePullsItBack()
        {
            RegisterAndSignIn("j34@example.com");
            var stats = OpenBodyStats();
            Enter(stats, AppRes.Waist, 88);
            Tap(stats.SaveClick);
            var older = new BodyStats { name = "BodyStat_older", Key = "BodyStat_older", DateCreated = DateTime.Now.AddDays(-3), waist = 91 };
            await new AkavacheDB().Save(older, older.Key);
            await SaveLogs();

            Forms.DialogAnswers.Enqueue(true);
            Tap(OpenMenu<SettingsPageModel>(AppRes.Settings).BackupAzureClick);
            // The server keeps rows by type; "BodyStatss" holds both body-stat records.
            Assert.Equal(2, ServerRows("BodyStatss").Length);
            Assert.Equal(new[] { "Arms", "Legs" }, ServerRows("WorkoutLogs"));

            var history = ShowHistory(OpenBodyStats());
            Until(() => history.AllBodyStats?.Count == 2);
            Forms.DialogAnswers.Enqueue(true);
            // A long tap with the deletion confirmed removes the record locally and sends the
            // deletion, so one server row remains.
            OnMainThread(async () => await history.LongTapActions(history.AllBodyStats.Single(b => b.Key == "BodyStat_older")));
            Until(() => ServerRows("BodyStatss").Length == 1);
            Assert.Null(await new AkavacheDB().Get<BodyStats>("BodyStat_older"));

            Assert.True(Launcher.Close(Timeout));
            // A new data folder leaves the cache empty, as on a new phone, before the app starts
            // again.
            TestPhone.FreshDataFolder();
            Assert.True(Launcher.Start(Timeout));
            // The onboarding page's left button leads to the login page.
            Tap(Model<OnBoardingPageModel>().LeftButtonCmd);
            var login = Model<LoginPageModel>();
            (login.Email, login.Password) = ("j34@example.com", "secret12");
            Tap(login.OnLoginCredentials);
            // Logging in alone brings back no logs; they return only after the sync below.
            Assert.Empty(await new ixvaTecDB().GetAllWorkoutLogs() ?? new List<WorkoutLog>());
            Forms.DialogAnswers.Enqueue(true);
            Tap(OpenMenu<SettingsPageModel>(AppRes.Settings).BackupAzureClick);
            Assert.Equal(new[] { "Arms", "Legs" }, (await new ixvaTecDB().GetAllWorkoutLogs()).Select(l => l.Key).OrderBy(k => k));
            // Only today's record comes back, since the older one was deleted on the server.
            Assert.Equal(88, Assert.Single(await new ixvaTecDB().GetBodyStats()).waist);
        }

        [Fact]
        public async Task AutoSync_NeverRunsForAFreeUser_AndRunsOnceTheProVersionIsOwned()
        {
            RegisterAndSignIn("auto@example.com");
            var settings = OpenMenu<SettingsPageModel>(AppRes.Settings);
            OnMainThread(() => settings.SelectedSyncFreq = settings.SyncFreqs.Single(f => f.id == 3));
            var stats = OpenBodyStats();
            Enter(stats, AppRes.Waist, 88);
            Tap(stats.SaveClick);
            // Waiting for the history proves the save finished before the server is checked.
            Until(() => ShowHistory(stats).AllBodyStats?.Count == 1);
            // A sync frequency is set, yet nothing reaches the server for a free user.
            Assert.Empty(ServerRows("BodyStatss"));
            Assert.True(Settings.IsFreeVersion);

            // Marks the pro product as owned for the billing plugin so the purchase below
            // succeeds; the finally block clears it so later tests start as free users.
            CrossXFInAppBilling.TestOwnedProducts["proversion"] = ItemType.InAppPurchase;
            try
            {
                Tap(OpenMenu<SettingsPageModel>(AppRes.Settings).BuyProClick);
                Tap(Model<BuyProPageModel>().BuyIapFullCommand);
                Assert.False(Settings.IsFreeVersion);
                ShowHistory(OpenBodyStats());
                // Opening the history again lets the automatic sync run, now that the user owns
                // the pro version.
                Until(() => ServerRows("BodyStatss").Length == 1);
            }
            finally { CrossXFInAppBilling.TestOwnedProducts.Clear(); }
        }
    }
}
