/*
 * Workout-tracking tests drive pages and popups as a user would. Every UI change runs on the main
 * thread, and the Forms main loop is pumped until a stated condition holds or a time bound fails
 * the test. StartTracking is the shared path from the dashboard to an open workout log: it walks
 * the template, settings, pre-workout and body-weight popups, and ends with the log page's action
 * sheet on top. Each test then picks an action with Choose, or dismisses the sheet with
 * Choose(null). Results are checked on the page models and on the WorkoutLog read back from
 * Akavache under the log's Key. Play and TrackTwo build further starting points on top of
 * StartTracking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Resx;
using ixvaTec.Pages;
using PopupEssentials.Pages;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using TextToSpeech = Xamarin.Essentials.TextToSpeech;
using Xamarin.Forms;
using XFNumericUpDownEntry;
using Xunit;
using System.Windows.Input;

namespace ixvaTec.Tests
{
    public class TrackingJobTests : AppTest
    {
        /// <summary>
        /// Returns the topmost popup, asserted to be exactly of type T. If the popup stack is
        /// empty, Last throws.
        /// </summary>
        static T Popup<T>() where T : PopupPage => Assert.IsType<T>(PopupNavigation.Instance.PopupStack.Last());

        /// <summary>
        /// Finds the NumericUpDownEntry by its x:Name and sets its Value as text on the main
        /// thread, because the change updates bound UI.
        /// </summary>
        static void Set(Element page, string name, string value) => OnMainThread(() => page.FindByName<NumericUpDownEntry>(name).Value = value);

        /// <summary>
        /// Pumps the main loop until the condition is true. The test fails if that takes longer
        /// than the given number of seconds, 30 by default.
        /// </summary>
        static void Until(Func<bool> condition, double seconds = 30) => Assert.True(Forms.RunMainLoop(condition, TimeSpan.FromSeconds(seconds)));

        // Does something on the main thread, then runs the main loop until what it leads to has come.
        static void Until(Action action, Func<bool> condition) => Until(() => { action?.Invoke(); action = null; return condition(); });

        // Dashboard -> more workouts -> the first template -> track it -> on the settings popup the rest time, the tempo
        // and non-stop; save, name the log on the pre-workout popup, save, and enter the body weight asked for.
        static WorkoutLogPageModel StartTracking(string name, string weight, string rest = "60", string tempo = "1", bool nonStop = true)
        {
            Tap(Model<MainPageModel>().ShowMoreWorkouts);
            var templates = Model<WorkoutTemplatesPageModel>();
            // Template 201 must be listed exactly once; Single fails if it is missing or
            // duplicated.
            OnMainThread(() => templates.SelectedItem = templates.WorkoutTemplates.Single(w => w.id == 201));
            Tap(Model<WorkoutTemplatePageModel>().TrackWorkoutClick);
            var settings = Popup<SettingsPopupPage>();
            Set(settings, "restTimeNumericUpDown", rest);
            // Only the concentric phase gets the tempo and the other three phases are zeroed, so a
            // rep lasts exactly the tempo. With tempo 1 and 10 reps, a set counts down from 10 s,
            // as the play test expects.
            foreach (var phase in new[] { "eccentricUpDown", "pauseeccentricUpDown", "pauseconcentricUpDown" })
                Set(settings, phase, "0");
            Set(settings, "concentricUpDown", tempo);
            // The first Switch in the popup is taken to be the non-stop switch, so placing another
            // Switch before it in the layout would toggle the wrong setting.
            OnMainThread(() => Descendants(settings).OfType<Switch>().First().IsToggled = nonStop);
            // The settings popup's BindingContext is cast to PreWorkoutPopupPageModel, and its
            // SaveCmd must leave the PreWorkoutPopupPage on top.
            Tap(((PreWorkoutPopupPageModel)settings.BindingContext).SaveCmd);
            var pre = (PreWorkoutPopupPageModel)Popup<PreWorkoutPopupPage>().BindingContext;
            pre.Name = name;
            Tap(pre.SaveCmd);
            var prompt = Popup<PromptPopupPage>();
            Set(prompt, "sfNumericValue", weight);
            // The weight prompt's Save is clicked once, then the loop runs until the log page's
            // action sheet is on top, which marks the end of the start flow.
            Until(() => prompt.FindByName<Button>("btnSave").SendClicked(), () => PopupNavigation.Instance.PopupStack.LastOrDefault() is ActionSheetPopupPage);
            return Model<WorkoutLogPageModel>();
        }

        // A tap on an entry of the app's own action sheet popup (null: dismissed without a choice).
        static void Choose(string action, Func<bool> until = null) => Until(() => ((ICommand)((ActionSheetPopupPageModel)Popup<ActionSheetPopupPage>().BindingContext).ActionCompleted).Execute(action), until ?? (() => Forms.IsIdle));

        [Fact]
        public async Task TrackingATemplate_CreatesTheLogAndOpensIt()
        {
            RegisterAndSignIn("j18@example.com");
            // The trailing spaces in the name check that the log's name is stored trimmed.
            var page = StartTracking("Monday  ", "72.5");
            var log = page.WorkoutLog;
            Assert.Equal("Monday", log.name);
            var stored = await new AkavacheDB().Get<WorkoutLog>(log.Key);
            Assert.Equal(3, stored.workoutLogExerciseMappings.Count);
            Assert.Equal(72.5, stored.UserWeight);
            // CurrentWorkoutLog must hold the new log's key, which makes it the app's current log.
            Assert.Equal(log.Key, await new AkavacheDB().Get<string>("CurrentWorkoutLog"));
            Choose(AppRes.AddExercise);
            Model<WorkoutExercisePageModel>();
        }

        // Start workout on the log page: the sets play page, past its three help popups, with the first set's countdown up.
        static SetsPlayPageModel Play()
        {
            // The wait ends when the first help popup is on top, not merely when the action sheet
            // has closed, so the loop below starts on a help popup.
            Choose(AppRes.StartWorkout, () => PopupNavigation.Instance.PopupStack.LastOrDefault() is InfoLightPopupPage);
            for (int i = 0; i < 3; i++)
            {
                var info = Popup<InfoLightPopupPage>();
                // Each wait ends only once this particular popup is no longer on top, so a slow
                // close cannot make the next pass click the same popup again.
                Until(() => Descendants(info).OfType<Button>().First().SendClicked(), () => PopupNavigation.Instance.PopupStack.LastOrDefault() != info);
            }
            Popup<TimerPopup>();
            return Model<SetsPlayPageModel>();
        }

        [Fact]
        public async Task SetsPlay_CountsDownTheSet_PausesIt_SavesIt_ThenRestsToTheNextSet()
        {
            RegisterAndSignIn("j19@example.com");
            // A 4 s rest and a 1 s tempo keep both countdowns short enough to watch within the
            // loop bounds.
            var log = StartTracking("Tuesday", "80", rest: "4", tempo: "1").WorkoutLog;
            var play = Play();
            Until(() => TextToSpeech.Spoken.Contains(AppRes.SpeechNextSet + " Bench press"));
            var timer = Popup<TimerPopup>();
            // The close control is found as the popup's first view that has a tap gesture, not by
            // its name.
            var close = Descendants(timer).OfType<View>().First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            // The gesture is tapped once, and the wait ends when the play page has set
            // LblTimerText.
            Until(() => close.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(close), () => play.LblTimerText != null);

            // 10 reps at a one-second tempo count down from 10 s; a pause stops the count, the play goes on with it.
            // The timer ticks once a second, so each check waits (with a bound) for what it looks for.
            int Left() => int.Parse(play.LblTimerText.Trim()[3..]);
            // Left drops the first three characters of the trimmed timer text and parses the rest
            // as seconds, so the label's prefix must stay three characters long. From 10, the
            // condition Left() < 9 needs two ticks: 10 to 9, then 9 to 8.
            Until(() => Left() < 9, 10);
            Tap(play.PauseClicked);
            // IsPaused must be true as soon as the tap returns, without pumping the loop.
            Assert.True(play.IsPaused);
            // Paused, the count stands still: the same time shown for 2.5 s, once the tick under way has passed.
            var (shown, since) = (play.LblTimerText, DateTime.UtcNow);
            // Each change of the text restarts the clock, so a tick already under way when pausing
            // is tolerated. The loop passes only after 2.5 s without a change, and it must get
            // there within 10 s.
            Until(() =>
            {
                if (play.LblTimerText != shown)
                    (shown, since) = (play.LblTimerText, DateTime.UtcNow);
                return DateTime.UtcNow - since > TimeSpan.FromSeconds(2.5);
            }, 10);
            Tap(play.PauseClicked);
            // The count is read right after resuming, and it must then drop below that value.
            var pausedLeft = Left();
            Until(() => Left() < pausedLeft, 10);

            // The set ends and is saved; the 4 s rest counts down aloud, then the second set starts.
            Until(() => play.IsPauseTimerRunning);
            // When the rest timer starts, the finished set must already be stored.
            var stored = await new AkavacheDB().Get<WorkoutLog>(log.Key);
            // Only the first exercise's two sets are checked, in order: the set just done is
            // completed and the next one is not.
            Assert.Equal(new[] { true, false }, stored.workoutLogExerciseMappings[0].WorkoutLogSetMappings.Select(s => s.IsCompleted));
            // The rest is over when the rest timer has stopped and the selection has moved to set
            // 2.
            Until(() => !play.IsPauseTimerRunning && play.SelectedSetLog?.SetNumber == 2);
            // The rest's last seconds are spoken, whichever of them its ticks fall on.
            Assert.Contains(TextToSpeech.Spoken, s => s is "1" or "2" or "3" or "4" or "5");
            Assert.Contains(AppRes.SpeechSetEnds, TextToSpeech.Spoken);

            // Save leaves the play page for the dashboard, as the play page cleared the pages below it; the log stays open.
            Tap(play.SaveClick);
            Model<MainPageModel>();
            Assert.False((await new AkavacheDB().Get<WorkoutLog>(log.Key)).IsCompleted);
        }

        [Fact]
        public async Task ManualSets_SaveAmountsAndWeights_AndCarryTheWeightOn()
        {
            RegisterAndSignIn("j20@example.com");
            // With non-stop off, Start workout must open the manual tracking page instead of the
            // play page, and the wait below watches for that page.
            var log = StartTracking("Wednesday", "70", nonStop: false).WorkoutLog;
            Choose(AppRes.StartWorkout, () => Launcher.PageOnScreen?.BindingContext is SetsManualTrackingPageModel);
            var manual = Model<SetsManualTrackingPageModel>();
            Until(() => manual.SelectedSetLog?.SetNumber == 1);

            // The set's rest time: Cancel in its prompt ends the tap and leaves it as it was; Save sets the number typed.
            var first = manual.SelectedSetLog;
            var rest = first.RestTimeInSecs;
            // RestTimeCommand takes the set as its parameter, and the wait ends when a
            // PromptPopupPage is on top.
            Until(() => manual.RestTimeCommand.Execute(first), () => PopupNavigation.Instance.PopupStack.LastOrDefault() is PromptPopupPage);
            Until(() => Popup<PromptPopupPage>().FindByName<Button>("btnCancel").SendClicked(), () => Forms.IsIdle);
            Assert.Equal(rest, first.RestTimeInSecs);
            Until(() => manual.RestTimeCommand.Execute(first), () => PopupNavigation.Instance.PopupStack.LastOrDefault() is PromptPopupPage);
            var prompt = Popup<PromptPopupPage>();
            // The value is typed and Save is clicked in one main-thread step, then the loop runs
            // until idle so the new rest time is applied before the check.
            Until(() => { prompt.FindByName<NumericUpDownEntry>("sfNumericValue").Value = "45"; prompt.FindByName<Button>("btnSave").SendClicked(); }, () => Forms.IsIdle);
            Assert.Equal(45, first.RestTimeInSecs);

            (manual.SelectedSetLog.AmountExec, manual.SelectedSetLog.Weight) = (12, 50);
            // The wait ends when a TimerPopup is anywhere on the stack, not necessarily on top.
            Until(() => manual.SaveSetClick.Execute(null), () => PopupNavigation.Instance.PopupStack.OfType<TimerPopup>().Any());
            Assert.Equal(2, manual.SelectedSetLog.SetNumber);
            // The new set starts with the previous set's weight of 50; this is the carry-on the
            // test name refers to.
            Assert.Equal(50, manual.SelectedSetLog.Weight);
            (manual.SelectedSetLog.AmountExec, manual.SelectedSetLog.Weight) = (9, 52.5);
            // The second set is saved while the rest timer popup from the first save may still be
            // open.
            Until(() => manual.SaveSetClick.Execute(null), () => Forms.IsIdle);

            var sets = (await new AkavacheDB().Get<WorkoutLog>(log.Key)).workoutLogExerciseMappings[0].WorkoutLogSetMappings;
            // The stored sets must be, in order, 12 reps at 50 and 9 reps at 52.5, both completed.
            Assert.Equal(new[] { (12, 50.0, true), (9, 52.5, true) }, sets.Select(s => (s.AmountExec, s.Weight, s.IsCompleted)));
        }

        [Fact]
        public async Task Completing_ClosesTheLog_ScoresItsDoneSets_AndShowsTheReport()
        {
            RegisterAndSignIn("j22@example.com");
            var page = StartTracking("Thursday", "75");
            Choose(null);
            // Only the first exercise's sets are marked done, directly on the model. That exercise
            // has two sets, as the play test shows, which matches the Score of 2 expected below.
            page.WorkoutLog.workoutLogExerciseMappings[0].WorkoutLogSetMappings.ForEach(s => s.IsCompleted = true);
            Until(() => page.CompleteClick.Execute(null), () => PopupNavigation.Instance.PopupStack.LastOrDefault() is CompleteWorkoutPopupPage);
            var popup = Popup<CompleteWorkoutPopupPage>();
            // The Complete button is found by its label text upper-cased, so changing
            // AppRes.Complete or the button's casing breaks this lookup. The wait ends on the
            // report page with Forms idle.
            Until(() => Descendants(popup).OfType<Syncfusion.XForms.Buttons.SfButton>().First(b => b.Text == AppRes.Complete.ToUpper()).SendClicked(),
                () => Launcher.PageOnScreen?.BindingContext is WorkoutLogReportPageModel && Forms.IsIdle);

            var report = Model<WorkoutLogReportPageModel>();
            var stored = await new AkavacheDB().Get<WorkoutLog>(page.WorkoutLog.Key);
            Assert.True(stored.IsCompleted);
            Assert.Equal(2, stored.Score);
            Assert.Equal(3, report.TotalExercises);
            // TotalSets counts the sets of all three exercises, done or not, while only the first
            // exercise's sets were marked done.
            Assert.Equal(5, report.TotalSets);
        }

        [Fact]
        public async Task ManagingALog_DeletesAnExercise_EditsItsDetails_AndComesBackFromReordering()
        {
            RegisterAndSignIn("j21@example.com");
            var page = StartTracking("Friday", "68");
            Choose(null);
            var key = page.WorkoutLog.Key;
            // Its sets done with these lift times (s): the four kept below take 239 s, shown as 3 minutes on every refresh.
            var liftTimes = new Queue<int>(new[] { 50, 45, 55, 89, 600 });
            // Sets get lift times in DisplayOrder and then set order. The 600 s goes to the only
            // set of the last exercise, which is deleted next. The remaining 50+45+55+89 = 239 s
            // is shown as 3 minutes, so the value is truncated, not rounded up to 4.
            page.WorkoutLog.workoutLogExerciseMappings.OrderBy(m => m.DisplayOrder).SelectMany(m => m.WorkoutLogSetMappings).ToList().ForEach(s => s.TotalLiftTime = liftTimes.Dequeue());
            // This queues the yes answer for the confirmation dialog that the delete tap raises.
            Forms.DialogAnswers.Enqueue(true);
            Tap(page.OnDeleteClick, page.WorkoutLog.workoutLogExerciseMappings.Single(m => m.DisplayOrder == 3));
            // The deletion must be stored straight away, and the page total must already drop the
            // 600 s set.
            Assert.Equal(2, (await new AkavacheDB().Get<WorkoutLog>(key)).workoutLogExerciseMappings.Count);
            Assert.Equal(3, page.TotalLiftTime);

            Tap(page.EditWorkoutLogCommand);
            var edit = Model<EditWorkoutLogPageModel>();
            (edit.WorkoutName, edit.Description) = ("Friday legs", "felt strong");
            Tap(edit.SaveCommand);
            // Saving the edit must return to the same WorkoutLogPageModel instance, not a new one.
            Assert.Same(page, Model<WorkoutLogPageModel>());
            var stored = await new AkavacheDB().Get<WorkoutLog>(key);
            Assert.Equal(("Friday legs", "felt strong"), (stored.name, stored.description));
            // After the edit, the page and the stored log must both still show 3 minutes.
            Assert.Equal((3, 3), (page.TotalLiftTime, stored.TotalLiftTime));

            Tap(page.OrderExercisesClick);
            Tap(Model<ReorderWorkoutLogExercisesPageModel>().CloseCommand);
            // Closing the reorder page must return to the same log page, with the edited name and
            // the total kept.
            Assert.Same(page, Model<WorkoutLogPageModel>());
            Assert.Equal("Friday legs", page.WorkoutLog.name);
            Assert.Equal(3, page.TotalLiftTime);
        }

        [Fact]
        public void TheLogsExercisePicker_CancelsBack_AndClosesOnceAnExerciseIsAdded()
        {
            RegisterAndSignIn("j21add@example.com");
            var page = StartTracking("Saturday", "70");
            Choose(null);
            Tap(page.AddExerciseCmd);
            Tap(Model<WorkoutExercisePageModel>().CancelClick);
            // Cancelling the picker must return to the same log page instance.
            Assert.Same(page, Model<WorkoutLogPageModel>());

            Tap(page.AddExerciseCmd);
            var picker = Model<WorkoutExercisePageModel>();
            // The queued answer is AppRes.RepsLong upper-cased, and it must match the option text
            // of the dialog raised when an exercise is picked.
            Forms.DialogAnswers.Enqueue(AppRes.RepsLong.ToUpper());
            // Setting SelectedExercise on the main thread starts the add flow; the wait ends when
            // the prompt for the set count is on top.
            Until(() => picker.SelectedExercise = picker.AllExercises.Single(e => e.id == 102), () => PopupNavigation.Instance.PopupStack.LastOrDefault() is PromptPopupPage);
            var prompt = Popup<PromptPopupPage>();
            Until(() => { prompt.FindByName<NumericUpDownEntry>("sfNumericValue").Value = "2"; prompt.FindByName<Button>("btnSave").SendClicked(); },
                () => Launcher.PageOnScreen?.BindingContext == page && Forms.IsIdle);
            // The added exercise must take DisplayOrder 4, after the template's three, and have
            // exercise 102 with the 2 sets typed into the prompt.
            Assert.Equal((102, 2), page.WorkoutExercises.Where(m => m.DisplayOrder == 4).Select(m => (m.Exerciseid, m.WorkoutLogSetMappings.Count)).Single());
        }

        // A completed log, then an open one, both tracked from the dashboard.
        static (WorkoutLog done, WorkoutLog open) TrackTwo(string email)
        {
            RegisterAndSignIn(email);
            var first = StartTracking("Leg day", "70");
            Choose(null);
            Until(() => first.CompleteClick.Execute(null), () => PopupNavigation.Instance.PopupStack.LastOrDefault() is CompleteWorkoutPopupPage);
            Until(() => Descendants(Popup<CompleteWorkoutPopupPage>()).OfType<Syncfusion.XForms.Buttons.SfButton>().First(b => b.Text == AppRes.Complete.ToUpper()).SendClicked(),
                () => Launcher.PageOnScreen?.BindingContext is WorkoutLogReportPageModel && Forms.IsIdle);
            OnMainThread(() => Launcher.Menu.Detail.Navigation.PopToRootAsync()); // back to the dashboard
            // The second log is started after the first is completed, so it is the newer of the
            // two and is left open.
            var second = StartTracking("Arm day", "70");
            Choose(null);
            return (first.WorkoutLog, second.WorkoutLog);
        }

        [Fact]
        public async Task LogHistory_ListsNewestFirst_FiltersUnfinished_AndDeletes()
        {
            var (done, open) = TrackTwo("j23@example.com");
            var logs = OpenMenu<WorkoutLogsPageModel>(AppRes.WorkoutLogs);
            // The newer log is listed first.
            Assert.Equal(new[] { "Arm day", "Leg day" }, logs.WorkoutLogs.Select(l => l.name));

            OnMainThread(() => logs.ShowUnfinished = true);
            Assert.Equal(new[] { "Arm day" }, logs.WorkoutLogs.Select(l => l.name));
            // The filter is turned off again so that both logs are listed when the delete runs.
            OnMainThread(() => logs.ShowUnfinished = false);

            Forms.DialogAnswers.Enqueue(true);
            Tap(logs.OnDeleteClick, logs.WorkoutLogs.Single(l => l.Key == done.Key));
            Assert.Equal(new[] { "Arm day" }, logs.WorkoutLogs.Select(l => l.name));
            // After deletion the stored log must be gone; reading its key returns null.
            Assert.Null(await new AkavacheDB().Get<WorkoutLog>(done.Key));
            Assert.NotNull(await new AkavacheDB().Get<WorkoutLog>(open.Key));

            // Back on the dashboard, it lists the log left; with that one deleted too, it lists none and hides its logs section.
            OpenMenu<WorkoutLogPageModel>(AppRes.Dashboard); // its tab still has the open log's page on top
            OnMainThread(() => Launcher.Menu.Detail.Navigation.PopToRootAsync());
            var dashboard = Model<MainPageModel>();
            Assert.Equal(new[] { "Arm day" }, dashboard.WorkoutLogs.Select(l => l.name));
            // Reopening the logs menu must give the same page model, so the logs variable still
            // refers to the live list.
            Assert.Same(logs, OpenMenu<WorkoutLogsPageModel>(AppRes.WorkoutLogs));
            Forms.DialogAnswers.Enqueue(true);
            Tap(logs.OnDeleteClick, logs.WorkoutLogs.Single());
            Assert.Empty(logs.WorkoutLogs);
            Assert.Same(dashboard, OpenMenu<MainPageModel>(AppRes.Dashboard));
            // The same dashboard instance must have refreshed its list, with no logs and its logs
            // section hidden.
            Assert.Empty(dashboard.WorkoutLogs);
            Assert.False(dashboard.IsWorkoutLogsVisible);
        }

        [Fact]
        public async Task OnStart_AnOpenLogChangedUnder5MinutesAgoResumes_AnOlderOneDoesNot()
        {
            var (_, open) = TrackTwo("resume@example.com");
            Assert.True(Launcher.Close(Timeout));
            Assert.True(Launcher.Start(Timeout));
            // The open log was changed just now, within the 5-minute window, so the restart must
            // land on the sets play page for that log.
            Assert.Same(typeof(SetsPlayPageModel), Launcher.PageOnScreen.BindingContext?.GetType());
            Assert.Equal(open.Key, Model<SetsPlayPageModel>().WorkoutLog.Key);

            var stored = await new AkavacheDB().Get<WorkoutLog>(open.Key);
            // Backdating the log by 6 minutes puts it outside the 5-minute window, so the next
            // start must stay on the dashboard.
            stored.DateModified = DateTime.Now.AddMinutes(-6);
            await new AkavacheDB().Save(stored, open.Key);
            // This close's result is not asserted; only the start that follows is checked.
            Launcher.Close(Timeout);
            Assert.True(Launcher.Start(Timeout));
            Model<MainPageModel>();
        }
    }
}
