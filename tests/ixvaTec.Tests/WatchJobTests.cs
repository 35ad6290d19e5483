/*
 * Drives the app through its page models, popups and notifications to check the watch links and
 * the sets-play service. A test signs in, starts a log from a template with TrackTemplate, then
 * feeds watch messages in or sends notification action intents, polling with Until until the
 * expected reply, model change or notification appears. Watch traffic is read back as UTF-8 text,
 * from the accessory peer's Received list or from the Wearable MessageClient's Sent list. The Wear
 * OS and battery tests change process-wide values (connected nodes, the battery-optimisation flag)
 * and set them back before they end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Wearable;
using Android.OS;
using AndroidHost;
using Com.Samsung.Android.Sdk.Accessory;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Resx;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ixvaTec.Tests
{
    // The watch companion and the background sets-play service, on the Samsung, Wear OS and Android stand-ins.
    public class WatchJobTests : AppTest
    {
        /// <summary>
        /// Key of the sets-play notification in the notification manager's Active map. SetsPlay
        /// waits for it, and the foreground test reads its title, text and actions through it, so
        /// it has to match the id the app posts under.
        /// </summary>
        const int SetsPlayNotification = 1234;

        /// <summary>
        /// A node handed to NodeClient.ConnectedNodes. It derives from Java.Lang.Object because a
        /// C# type that implements a bound Java interface must. Its Id is the address the Wear OS
        /// test expects the first message to go to.
        /// </summary>
        sealed class Watch : Java.Lang.Object, INode
        {
            public string Id => "watch-1";
            public bool IsNearby => true;
        }

        // Dashboard -> more workouts -> the n-th template -> track it -> save the settings and pre-workout popups and the
        // weight asked for; the log page then offers how to go on, answered with the given choice.
        static WorkoutLogPageModel TrackTemplate(int n, string choice)
        {
            // Pops back to the root first, so each call starts from the dashboard even when an
            // earlier call left a log page open.
            OnMainThread(() => Launcher.Menu.Detail.Navigation.PopToRootAsync());
            OpenMenu<MainPageModel>(AppRes.Dashboard);
            Tap(Model<MainPageModel>().ShowMoreWorkouts);
            var templates = Model<WorkoutTemplatesPageModel>();
            OnMainThread(() => templates.SelectedItem = templates.WorkoutTemplates[n]);
            Tap(Model<WorkoutTemplatePageModel>().TrackWorkoutClick);
            // Both popups that appear in turn have a PreWorkoutPopupPageModel binding context, so
            // the same cast and Save serve for each, reading whichever popup is on top.
            Tap(((PreWorkoutPopupPageModel)PopupNavigation.Instance.PopupStack.Last().BindingContext).SaveCmd);
            Tap(((PreWorkoutPopupPageModel)PopupNavigation.Instance.PopupStack.Last().BindingContext).SaveCmd);
            var prompt = PopupNavigation.Instance.PopupStack.Last();
            OnMainThread(() => prompt.FindByName<XFNumericUpDownEntry.NumericUpDownEntry>("sfNumericValue").Value = "70");
            // Clicked with an explicit five-second limit. The log page model is read only after
            // this, once the weight prompt has closed.
            Launcher.OnMainThread(() => prompt.FindByName<Button>("btnSave").SendClicked(), TimeSpan.FromSeconds(5));
            var log = Model<WorkoutLogPageModel>();
            // The chosen text is passed as the parameter to ActionCompleted. AppRes.Cancel leaves
            // the log page on screen, while AppRes.StartWorkout, as the foreground test passes it,
            // goes on into the sets play.
            Tap(((PopupEssentials.Pages.ActionSheetPopupPageModel)PopupNavigation.Instance.PopupStack.Last().BindingContext).ActionCompleted, choice);
            // The model captured before the choice is returned, so callers can still read its
            // WorkoutLog after navigation moves on.
            return log;
        }

        // The sets play page once its first-time help is closed and its timers run.
        static SetsPlayPageModel SetsPlay()
        {
            // Pops one InfoLightPopupPage per pass until none is on top; with no help popup
            // showing, the loop is skipped.
            while (PopupNavigation.Instance.PopupStack.LastOrDefault() is InfoLightPopupPage)
                OnMainThread(() => PopupNavigation.Instance.PopAsync());
            // The sets-play notification appearing is the signal the caller relies on that the
            // page's timers have started.
            Assert.True(Until(() => NotificationManager.FromContext(null).Active.ContainsKey(SetsPlayNotification)));
            return Model<SetsPlayPageModel>();
        }

        /// <summary>
        /// Polls done about every 50 ms until Timeout runs out and then returns false, so callers
        /// wrap it in Assert.True. Before each check it waits for pending broadcast work and for
        /// the main thread, so intents and messages sent earlier have been handled.
        /// </summary>
        static bool Until(Func<bool> done)
        {
            for (var end = DateTime.UtcNow + Timeout; DateTime.UtcNow < end; Thread.Sleep(50))
            {
                BroadcastReceiver.WaitForPendingWork(Timeout);
                Launcher.OnMainThread(null, Timeout);
                if (done())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Delivers a text message into the peer's socket on channel 104, the same channel that
        /// every message sent to the watch is checked to use.
        /// </summary>
        static void FromWatch(SAPeerAgent watch, string message) => watch.Socket.OnReceive(104, Encoding.UTF8.GetBytes(message));

        /// <summary>
        /// Everything the peer has received, in arrival order. The Count, Contains and Last checks
        /// below read this list.
        /// </summary>
        static List<string> Texts(SAPeerAgent watch) => watch.Received.Select(m => Encoding.UTF8.GetString(m.Data)).ToList();

        /// <summary>
        /// The same for messages sent through the Wearable MessageClient, ignoring their node and
        /// path.
        /// </summary>
        static List<string> WearTexts() => MessageClient.Sent.Select(m => Encoding.UTF8.GetString(m.Data)).ToList();

        [Fact]
        public async Task GalaxyWatch_ListsTheLogs_StartsOne_AndSavesTheSetItSends()
        {
            RegisterAndSignIn("watch@example.com");
            // Right after connecting, exactly one message has arrived, and it is checked against
            // its expected text.
            var watch = SAAgentV2.ConnectPeer();
            Assert.True(App.IsSaWatchConnected);
            Assert.Equal(new[] { "0|False|en" }, Texts(watch));
            Assert.All(watch.Received, m => Assert.Equal(104, m.Channel));
            // Two logs are started and left open with Cancel, so the logs list has two entries
            // with the later one first.
            var first = TrackTemplate(0, AppRes.Cancel).WorkoutLog;
            var second = TrackTemplate(1, AppRes.Cancel).WorkoutLog;

            // The empty message gets no reply: after it and one "logs" request, only the greeting
            // and a single 13| list have arrived.
            FromWatch(watch, "");
            FromWatch(watch, "logs");
            Assert.True(Until(() => Texts(watch).Count == 2));
            // The text after 13| is a JSON array. Each entry's k, n and c fields are checked:
            // newest log first, and c is false for every entry.
            var logs = JArray.Parse(Assert.Single(Texts(watch), t => t.StartsWith("13|")).Substring(3));
            Assert.Equal(new[] { second.Key, first.Key }, logs.Select(l => (string)l["k"]));
            Assert.Equal(new[] { "Home upper body", "Full body starter" }, logs.Select(l => (string)l["n"]));
            Assert.All(logs, l => Assert.False((bool)l["c"]));

            // A "startlog" without its key opens nothing; the app stays up and answers the next message.
            FromWatch(watch, "startlog");
            FromWatch(watch, "logs");
            Assert.True(Until(() => Texts(watch).Count(t => t.StartsWith("13|")) == 2));
            // The log page on screen is still the second log, so the keyless startlog changed
            // nothing.
            Assert.Equal(second.Key, Model<WorkoutLogPageModel>().WorkoutLog.Key);

            // With a key, startlog opens that log. Until waits for the page on screen to show it.
            FromWatch(watch, "startlog|" + first.Key);
            Assert.True(Until(() => Launcher.PageOnScreen.BindingContext is WorkoutLogPageModel m && m.WorkoutLog.Key == first.Key));
            Tap(Model<WorkoutLogPageModel>().ShowSetsCommand);
            var sets = SetsPlay();
            // Opening the sets play sends "14". A later "pull" makes the app send the current-set
            // and exercise lines that are checked below.
            Assert.Contains("14", Texts(watch));
            FromWatch(watch, "pull");
            Assert.True(Until(() => Texts(watch).Contains("2|1/2|Reps|True|10|40| kg|101")));
            Assert.Contains("1|101|Bench press", Texts(watch));
            // The exercise list is read from the last 11| message. It holds the names in log
            // order, each with its set count followed by AppRes.Sets.
            var exercises = JArray.Parse(Texts(watch).Last(t => t.StartsWith("11|")).Substring(3));
            Assert.Equal(new[] { "Bench press", "Squat", "Running" }, exercises.Select(e => (string)e["n"]));
            Assert.Equal(new[] { "2" + AppRes.Sets, "2" + AppRes.Sets, "1" + AppRes.Sets }, exercises.Select(e => (string)e["s"]));

            // 12|60 completes the current set with AmountExec 12 and Weight 60, both in memory and
            // in the stored log. The second set keeps 8 and 45 and stays open.
            FromWatch(watch, "12|60");
            Assert.True(Until(() => sets.WorkoutLog.workoutLogExerciseMappings[0].WorkoutLogSetMappings[0].IsCompleted));
            var stored = (await new AkavacheDB().Get<WorkoutLog>(first.Key)).workoutLogExerciseMappings[0].WorkoutLogSetMappings;
            Assert.Equal((12, 60.0, true), (stored[0].AmountExec, stored[0].Weight, stored[0].IsCompleted));
            Assert.Equal((8, 45.0, false), (stored[1].AmountExec, stored[1].Weight, stored[1].IsCompleted));

            // The queued yes answers the disconnect confirmation. Afterwards the peer's socket is
            // null and the app reports no watch, and it still reports none after saving.
            Forms.DialogAnswers.Enqueue(true);
            Tap(sets.DisconnectCmd);
            Assert.False(App.IsSaWatchConnected);
            Assert.Null(watch.Socket);
            Tap(sets.SaveClick);
            Assert.False(Launcher.PageOnScreen.BindingContext is SetsPlayPageModel);
            Assert.False(App.IsSaWatchConnected);
        }

        [Fact]
        public void SetsPlayRunsInTheForeground_AndTheNotificationsButtonsChangeTheSets()
        {
            RegisterAndSignIn("sets@example.com");
            // StartWorkout goes from the log straight into the sets play, which runs as a
            // foreground service.
            TrackTemplate(0, AppRes.StartWorkout);
            var sets = SetsPlay();
            Assert.True(App.IsForegroundServiceRunning);
            // The countdown before the first set shows first; then the set itself.
            Notification shown = null;
            // Each pass repeats the lookup and keeps the latest notification in shown. Its text
            // and actions are then read once the title names the first set.
            Assert.True(Until(() => (shown = NotificationManager.FromContext(null).Active[SetsPlayNotification]).Extras.GetString(Notification.ExtraTitle).StartsWith("Bench press Set-")));
            Assert.Matches(@"^\d\d:\d\d", shown.Extras.GetString(Notification.ExtraText));
            Assert.Equal(new[] { AppRes.Done, AppRes.New + " " + AppRes.Set, AppRes.Delete + " " + AppRes.Set }, shown.Actions.Select(a => a.Title));
            var benchPress = sets.WorkoutLog.workoutLogExerciseMappings[0].WorkoutLogSetMappings;

            // The second action adds a set (2 to 3) and the third removes one (3 back to 2). The
            // pending intents are sent directly, as a tap would send them.
            shown.Actions[1].ActionIntent.Send();
            Assert.True(Until(() => benchPress.Count == 3));
            shown.Actions[2].ActionIntent.Send();
            Assert.True(Until(() => benchPress.Count == 2));

            // Done during the set asks "Complete?" (no watch is connected); confirmed, the rest begins while the set still had time.
            static int Left() => (int)TimeSpan.Parse("00:" + NotificationManager.FromContext(null).Active[SetsPlayNotification].Extras.GetString(Notification.ExtraText).Trim()).TotalSeconds;
            // Left puts "00:" before the trimmed mm:ss text, so "01:05" parses as 00:01:05, which
            // is 65 seconds. setEnds is when the running set would have run out.
            var setEnds = DateTime.UtcNow.AddSeconds(Left());
            Forms.DialogAnswers.Enqueue(true);
            shown.Actions[0].ActionIntent.Send();
            // The rest notification is recognised by having two actions instead of three.
            Assert.True(Until(() => NotificationManager.FromContext(null).Active[SetsPlayNotification].Actions.Length == 2));
            // Being still before setEnds shows that Done ended the set early, not its countdown.
            Assert.True(DateTime.UtcNow < setEnds);
            Assert.Equal(AppRes.Complete + "?", Forms.LastAlert.Message);
            var rest = NotificationManager.FromContext(null).Active[SetsPlayNotification];
            Assert.StartsWith(AppRes.SpeechSetEnds + " Set-", rest.Extras.GetString(Notification.ExtraTitle));
            Assert.Equal(new[] { AppRes.Done, "30" + AppRes.secSign }, rest.Actions.Select(a => a.Title));
            // Waits until the rest countdown is between 50 and 60 s. The second action, titled 30
            // plus the seconds sign, then takes it above 60.
            Assert.True(Until(() => Left() is >= 50 and <= 60));
            rest.Actions[1].ActionIntent.Send();
            Assert.True(Until(() => Left() > 60));

            Tap(sets.SaveClick);
        }

        [Fact]
        public void WearOsWatch_ConnectsFromTheSettingsPopup_OnlyWhenOneIsNear_AndGetsTheLogsItAsksFor()
        {
            // Starting with no nodes makes the first switch-on find no watch. The list is cleared
            // again at the end.
            NodeClient.ConnectedNodes.Clear();
            RegisterAndSignIn("wear@example.com");
            Tap(Model<MainPageModel>().ShowMoreWorkouts);
            var templates = Model<WorkoutTemplatesPageModel>();
            OnMainThread(() => templates.SelectedItem = templates.WorkoutTemplates[0]);
            Tap(Model<WorkoutTemplatePageModel>().TrackWorkoutClick);
            var connect = Assert.IsType<SettingsPopupPage>(PopupNavigation.Instance.PopupStack.Last()).FindByName<Switch>("swIsWatchConnected");

            OnMainThread(() => connect.IsToggled = true);
            // With no node, turning the switch on is refused and the switch reads off again.
            Assert.False(connect.IsToggled);

            // With the Watch node present, the switch stays on and the greeting goes to its id on
            // /my_path.
            NodeClient.ConnectedNodes.Add(new Watch());
            OnMainThread(() => connect.IsToggled = true);
            Assert.True(connect.IsToggled);
            var (node, path, data) = MessageClient.Sent.Last();
            Assert.Equal(("watch-1", "/my_path", $"0|{App.IsInSetsPlay}|en"), (node, path, Encoding.UTF8.GetString(data)));

            // A logs request arriving on /my_path gets an empty 13| list, because this user has no
            // logs.
            MessageClient.Receive("/my_path", Encoding.UTF8.GetBytes("logs"));
            Assert.True(Until(() => WearTexts().Contains("13|[]")));
            NodeClient.ConnectedNodes.Clear();
        }

        [Fact]
        public void BackgroundNotifications_AreOnOnlyWhenThePhoneExemptsTheAppFromBatteryOptimisation()
        {
            RegisterAndSignIn("battery@example.com");
            var user = OpenMenu<SettingsPageModel>(AppRes.Settings).User;
            // With the exemption off, turning notifications on is reverted to off; with it on, the
            // change holds. The flag is reset to false at the end.
            PowerManager.IgnoringBatteryOptimizations = false;
            OnMainThread(() => user.IsNotificationEnabled = false);

            OnMainThread(() => user.IsNotificationEnabled = true);
            Assert.False(user.IsNotificationEnabled);

            PowerManager.IgnoringBatteryOptimizations = true;
            OnMainThread(() => user.IsNotificationEnabled = true);
            Assert.True(user.IsNotificationEnabled);
            PowerManager.IgnoringBatteryOptimizations = false;
        }
    }
}
