/*
 * Drives the whole app through its page models, from registration on, to check programs, program
 * logs and the schedule. It covers template and custom programs on their weekly kanban, and
 * starting a program from a date so that its workout days become stored WorkoutSchedule records
 * with reminder alarms. It also covers moving, deleting and tracking those days, as well as
 * snoozing, restarting and rebooting. The helpers chain: OpenMenu reaches a page, Answer queues
 * the replies to the dialogs the next step raises, a gesture or command is sent on the main
 * thread, and Model or TopPopup reads the page or popup it led to. Results are checked in what
 * AkavacheDB stored and in the phone's alarm and notification managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidHost;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using ixvaTec.Helpers.Controls;
using ixvaTec.Helpers.Models;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfKanban.XForms;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Forms;
using Xunit;

namespace ixvaTec.Tests
{
    // Programs, program logs and the schedule, with the reminders the head sets on the phone.
    public class ProgramJobTests : AppTest
    {
        /// <summary>
        /// The phone's alarm manager, whose Alarms table maps each pending intent to the time it
        /// fires in Unix milliseconds; ReminderOf reads it and the tests fire or cancel its alarms.
        /// </summary>
        static AlarmManager Alarms => (AlarmManager)Android.App.Application.Context.GetSystemService(Context.AlarmService);
        static NotificationManager Shown => NotificationManager.FromContext(Android.App.Application.Context);

        // No alarm or notification left on the phone from an earlier test.
        // When the reminder with this id goes off, or null when none is set.
        static DateTime? ReminderOf(int? id) =>
            Alarms.Alarms.TryGetValue(myNotifications.Helpers.GetNotificationPendingIntent(id ?? 0), out var ms) ? DateTimeOffset.FromUnixTimeMilliseconds(ms).LocalDateTime : null;

        /// <summary>
        /// Depth-first search over logical children: it returns the root itself when that is a T,
        /// otherwise the first T found under its children in their order, or null when there is
        /// none.
        /// </summary>
        static T Find<T>(Element root) where T : Element =>
            root as T ?? ((IElementController)root).LogicalChildren.Select(Find<T>).FirstOrDefault(f => f != null);

        /// <summary>
        /// Queues replies for the dialogs and action sheets the next steps show, in the order they
        /// come, so each test calls it before the tap that opens them.
        /// </summary>
        static void Answer(params object[] answers) => Array.ForEach(answers, Forms.DialogAnswers.Enqueue);

        /// <summary>
        /// The page model of the popup on top of the stack; the test fails when it is not a T, and
        /// Last throws when no popup is open.
        /// </summary>
        static T TopPopup<T>() => Assert.IsAssignableFrom<T>(PopupNavigation.Instance.PopupStack.Last().BindingContext);

        /// <summary>
        /// Single fails unless the board holds exactly one card for that week and day, which holds
        /// because a two-week board has one card per day, 14 in all.
        /// </summary>
        static WorkoutKanbanModel Card(IEnumerable<WorkoutKanbanModel> cards, int week, int day) => cards.Single(c => c.WeekNo == week && c.DayNo == day);

        /// <summary>
        /// Every stored WorkoutSchedule, read afresh through a new AkavacheDB and ordered by start
        /// time, so that the lists line up with the dated expectations in the tests.
        /// </summary>
        static async Task<List<WorkoutSchedule>> Schedules() => (await new AkavacheDB().GetAll<WorkoutSchedule>()).OrderBy(s => s.StartTime).ToList();

        // Program logs > track from the templates > the template program > a double tap on the start date's cell.
        static void StartTemplateProgram(DateTime start)
        {
            var logs = OpenMenu<ProgramLogsPageModel>(AppRes.ProgramLogs);
            // Picks the template entry in the action sheet that the new-log command raises.
            Answer(AppRes.TrackFromProgramTemplates);
            Tap(logs.newProgramLogCommand);
            var templates = Model<ProgramTemplateListPageModel>();
            // Program 301 is the template that later tests expect to be the two-week starter with
            // workouts 201 and 202.
            OnMainThread(() => templates.SelectedItem = templates.AllPrograms.Single(p => p.id == 301));
            // Only checks that choosing the program opened the schedule page, where its start date
            // is picked.
            Model<SchedulePageModel>();
            // The tap is at 15:00 of the start date, yet the tests expect workouts dated 09:00, so
            // the hour of the tap does not carry into the dates.
            OnMainThread(() => Find<SfSchedule>(Launcher.PageOnScreen).DoubleTapCell(start.AddHours(15)));
        }

        // My programs > new: a program of two weeks; returns its kanban.
        static ProgramKanbanPageModel NewCustomProgram(string name)
        {
            var mine = OpenMenu<ProgramListPageModel>(AppRes.MyPrograms);
            Tap(mine.NewProgramClick);
            var form = TopPopup<NewProgramPopupPageModel>();
            // A name of a single space, with a level and Weeks[1], which gives the two weeks and
            // 14 cards the tests rely on; the assert below needs saving to be disabled for a blank
            // name.
            OnMainThread(() => (form.Name, form.SelectedLevel, form.totalWeeks) = (" ", form.Levels[1], form.Weeks[1]));
            Assert.False(form.SaveClick.CanExecute(null));
            // Only a real name enables the save command.
            OnMainThread(() => form.Name = name);
            Tap(form.SaveClick);
            return Model<ProgramKanbanPageModel>();
        }

        // A tap on an empty day of the kanban, then a template workout picked for it.
        static void AssignTemplate(ProgramKanbanPageModel kanban, int week, int day, int workoutId)
        {
            // A tap on an empty card raises a choice of source; the template entry leads to the
            // workout template picker.
            Answer(AppRes.TemplateWorkouts);
            OnMainThread(() => Find<SfKanban>(Launcher.PageOnScreen).TapCard(Card(kanban.ProgramKanbanModels, week, day)));
            var picker = Model<WorkoutTemplatesPageModel>();
            // Selecting the template assigns it to the tapped day and returns to the kanban;
            // callers read the kanban model again after each call instead of keeping the old one.
            OnMainThread(() => picker.SelectedItem = picker.WorkoutTemplates.Single(w => w.id == workoutId));
        }

        [Fact]
        public void TemplatePrograms_ThePlanRepeatsTheWeek_AndADayIsTracked()
        {
            RegisterAndSignIn("j24@example.com");
            var list = OpenMenu<ProgramTemplateListPageModel>(AppRes.TemplatePrograms);
            // The backend serves exactly these two template programs, in this order.
            Assert.Equal(new[] { "Two-week starter", "Strength block" }, list.AllPrograms.Select(p => p.name));

            OnMainThread(() => list.SelectedItem = list.AllPrograms[0]);
            var plan = Model<ProgramKanbanPageModel>();
            Assert.False(plan.isLocked);
            Assert.Equal(2, plan.KanbanColumns.Count);
            Assert.Equal(14, plan.ProgramKanbanModels.Count);
            // Cards with WorkoutId 0 carry no workout; the four workout days repeat week 1's
            // pattern in week 2, with 201 on day 1 and 202 on day 3.
            var workoutDays = plan.ProgramKanbanModels.Where(c => c.WorkoutId > 0).Select(c => (c.WeekNo, c.DayNo, c.WorkoutId));
            Assert.Equal(new[] { (1, 1, 201), (1, 3, 202), (2, 1, 201), (2, 3, 202) }, workoutDays.OrderBy(d => d));

            // Queued upper-cased, as the tests do for each option of a card's action sheet.
            Answer(AppRes.TrackNow.ToUpper());
            // Tracking week 2 day 1 opens the pre-workout popup for that day's workout, 201.
            OnMainThread(() => Find<SfKanban>(Launcher.PageOnScreen).TapCard(Card(plan.ProgramKanbanModels, 2, 1)));
            var preWorkout = TopPopup<PreWorkoutPopupPageModel>();
            Assert.Equal(201, preWorkout.Workout.id);
        }

        [Fact]
        public void TemplateProgramFilters_NarrowTheSearchAndEachOther()
        {
            RegisterAndSignIn("j24filters@example.com");
            var list = OpenMenu<ProgramTemplateListPageModel>(AppRes.TemplatePrograms);
            // Two spaces between words still find the hyphenated name; the next two searches check
            // that a trailing space and a single word do too.
            list.SearchText = "two  week";
            Tap(list.SearchClick);
            Assert.Equal(new[] { "Two-week starter" }, list.AllPrograms.Select(p => p.name));
            list.SearchText = "starter ";
            Tap(list.SearchClick);
            Assert.Equal(new[] { "Two-week starter" }, list.AllPrograms.Select(p => p.name));
            list.SearchText = "starter";
            Tap(list.SearchClick);
            Assert.Equal(new[] { "Two-week starter" }, list.AllPrograms.Select(p => p.name));
            // A level filter narrows the searched result further, and Levels[2] leaves nothing.
            OnMainThread(() => list.SelectedLevel = list.Levels[2]);
            Assert.Empty(list.AllPrograms);

            // With the text cleared and the reset run, the level and gender filters below apply to
            // the full list on their own, and together they still leave nothing.
            list.SearchText = null;
            Tap(list.ResetCommand);
            OnMainThread(() => (list.SelectedLevel, list.SelectedGender) = (list.Levels[2], list.Genders[2]));
            Assert.Empty(list.AllPrograms);
        }

        [Fact]
        public async Task CustomProgram_WorkoutsAreAddedMovedAndRemovedOnTheWeeklyKanban()
        {
            RegisterAndSignIn("j25@example.com");
            var kanban = NewCustomProgram("Push pull");
            Assert.False(kanban.isLocked);
            Assert.Equal(14, kanban.ProgramKanbanModels.Count);
            // A new program starts with all 14 of its days empty.
            Assert.All(kanban.ProgramKanbanModels, c => Assert.Equal(0, c.WorkoutId));

            AssignTemplate(kanban, 1, 2, 201);
            kanban = Model<ProgramKanbanPageModel>();
            AssignTemplate(kanban, 1, 5, 201);
            kanban = Model<ProgramKanbanPageModel>();
            AssignTemplate(kanban, 2, 2, 201);
            kanban = Model<ProgramKanbanPageModel>();
            // The same template is put on three different days.
            Assert.Equal(new[] { (1, 2), (1, 5), (2, 2) }, kanban.ProgramKanbanModels.Where(c => c.WorkoutId == 201).Select(c => (c.WeekNo, c.DayNo)).OrderBy(d => d));

            // Dragging the day-5 card with the arguments 4 and 0 leaves week 1's two workouts on
            // days 1 and 3 instead of 2 and 5, while week 2 day 2 is untouched.
            OnMainThread(() => Find<SfKanban>(Launcher.PageOnScreen).DragCard(Card(kanban.ProgramKanbanModels, 1, 5), 4, 0));
            Assert.Equal(new[] { (1, 1), (1, 3), (2, 2) }, kanban.ProgramKanbanModels.Where(c => c.WorkoutId == 201).Select(c => (c.WeekNo, c.DayNo)).OrderBy(d => d));

            // The delete option, then true for the confirmation that follows it.
            Answer(AppRes.Delete.ToUpper(), true);
            OnMainThread(() => Find<SfKanban>(Launcher.PageOnScreen).TapCard(Card(kanban.ProgramKanbanModels, 1, 3)));

            // The stored program is checked as well as the board, so the removal of day 3 must
            // have been saved into its workout mappings.
            var saved = await new AkavacheDB().Get<Program>(kanban.Program.Key);
            Assert.Equal("Push pull", saved.name);
            Assert.True(saved.isCustom);
            Assert.Equal(new[] { (1, 1), (2, 2) }, saved.programWorkoutMappings.Where(m => m.Workoutid == 201).Select(m => (m.WeekNo, m.DayNo)).OrderBy(d => d));
            Assert.Equal(new[] { (1, 1), (2, 2) }, kanban.ProgramKanbanModels.Where(c => c.WorkoutId == 201).Select(c => (c.WeekNo, c.DayNo)).OrderBy(d => d));
        }

        [Fact]
        public async Task StartingAProgram_CreatesItsLog_AndSchedulesEveryWorkoutDayWithAReminder_DatedFromTheStartDate()
        {
            RegisterAndSignIn("j26@example.com");
            // Three days ahead, so the start is in the future; a past date is refused, as the
            // schedule test shows.
            var start = DateTime.Today.AddDays(3);
            StartTemplateProgram(start);

            // Exactly one program log is created, named after the template and carrying its id and
            // two weeks.
            var log = Assert.Single(await new ixvaTec.Database.ixvaTecDB(false).GetAllProgramLogs());
            Assert.Equal(("Two-week starter", 301, 2), (log.name, log.ProgramId, log.totalWeeks));
            var schedules = await Schedules();
            Assert.All(schedules, s => Assert.Equal(log.Key, s.ProgramLogKey));
            var nine = start.AddHours(9);
            // Day d of week w falls (w-1)*7+d-1 days after the start at 09:00; for example, week 2
            // day 3 is 7+2 = 9 days later.
            Assert.Equal(new[] { (1, 1, 201, nine), (1, 3, 202, nine.AddDays(2)), (2, 1, 201, nine.AddDays(7)), (2, 3, 202, nine.AddDays(9)) },
                schedules.Select(s => (s.WeekNo, s.DayNo, s.workoutid, s.StartTime.LocalDateTime)));
            // Each schedule gets a notification id of its own.
            Assert.Equal(4, schedules.Select(s => s.NotificationId).Distinct().Count());
            // Each reminder alarm is set three hours before its workout, at 06:00 on the day.
            Assert.All(schedules, s => Assert.Equal(s.StartTime.LocalDateTime.AddHours(-3), ReminderOf(s.NotificationId)));
        }

        [Fact]
        public async Task ProgramLog_KanbanOfScheduledDays_MovingADayMovesItsReminder_DeletingOneCancelsIt_TrackAndCharts()
        {
            RegisterAndSignIn("j27@example.com");
            // A workout of the user's own, Arms, is made first and its popups and page closed, so
            // the IxvaTecs list offers exactly one workout later.
            Tap(OpenMenu<WorkoutListPageModel>(AppRes.IxvaTecs).NewWorkoutCommand);
            var form = TopPopup<NewWorkoutPageModel>();
            OnMainThread(() => (form.Name, form.SelectedTotalTime, form.SelectedLevel) = ("Arms", form.TotalTimes[5], form.Levels[1]));
            Tap(form.SaveClick);
            OnMainThread(() => PopupNavigation.Instance.PopAllAsync());
            OnMainThread(() => Launcher.PageOnScreen.Navigation.PopAsync());
            var start = DateTime.Today.AddDays(2);
            StartTemplateProgram(start);
            // Back from the schedule page to Program logs.
            OnMainThread(() => Launcher.PageOnScreen.Navigation.PopAsync());

            var logs = Model<ProgramLogsPageModel>();
            var log = Assert.Single(logs.Programs);
            OnMainThread(() => logs.SelectedProgram = log);
            var kanban = Model<ProgramLogKanbanPageModel>();
            Assert.Equal(14, kanban.ProgramKanbanModels.Count);
            Assert.Equal(4, kanban.ProgramKanbanModels.Count(c => c.WorkoutId > 0));
            // The two totals come first, then the exercise names of the program's workouts,
            // compared sorted.
            Assert.Equal(new[] { AppRes.WeightTotal, AppRes.TotalTime, "Bench press", "Dumbbell curl", "Push-up", "Running", "Squat" },
                kanban.ChartCategories.Take(2).Concat(kanban.ChartCategories.Skip(2).OrderBy(c => c)));
            OnMainThread(() => kanban.SelectedChartCategory = AppRes.TotalTime);
            // No month stats exist before anything is tracked.
            Assert.Empty(kanban.NumericMonthStats);

            var moved = Card(kanban.ProgramKanbanModels, 1, 3);
            // The week 1 day 3 card lands on week 1 day 2; its schedule moves to one day after the
            // start at 09:00, and its reminder moves to 06:00.
            OnMainThread(() => Find<SfKanban>(Launcher.PageOnScreen).DragCard(moved, 2, 1));
            var movedSchedule = (await Schedules()).Single(s => s.Key == moved.WorkoutScheduleKey);
            Assert.Equal((1, 2, start.AddDays(1).AddHours(9)), (movedSchedule.WeekNo, movedSchedule.DayNo, movedSchedule.StartTime.LocalDateTime));
            Assert.Equal(start.AddDays(1).AddHours(6), ReminderOf(movedSchedule.NotificationId));

            var deleted = Card(kanban.ProgramKanbanModels, 2, 3);
            // The notification id is read before the deletion, while its schedule record still
            // exists.
            var deletedReminder = (await Schedules()).Single(s => s.Key == deleted.WorkoutScheduleKey).NotificationId;
            Assert.NotNull(ReminderOf(deletedReminder));
            Answer(AppRes.Delete.ToUpper(), true);
            OnMainThread(() => Find<SfKanban>(Launcher.PageOnScreen).TapCard(deleted));
            Assert.DoesNotContain(await Schedules(), s => s.Key == deleted.WorkoutScheduleKey);
            // Deleting the day cancels its alarm as well.
            Assert.Null(ReminderOf(deletedReminder));
            Assert.Equal(3, kanban.ProgramKanbanModels.Count(c => c.WorkoutId > 0));

            // Tapping the now empty week 2 day 3 and choosing the user's own workouts assigns
            // Arms; the card's title joins the day label with the workout name.
            Answer(AppRes.IxvaTecs);
            OnMainThread(() => Find<SfKanban>(Launcher.PageOnScreen).TapCard(Card(kanban.ProgramKanbanModels, 2, 3)));
            var mine = Model<WorkoutListPageModel>();
            OnMainThread(() => mine.SelectedItem = mine.WorkoutTemplates.Single());
            Assert.Contains(kanban.ProgramKanbanModels, c => (c.WeekNo, c.DayNo, c.Title) == (2, 3, AppRes.Day + " 3-Arms"));

            var tracked = Card(kanban.ProgramKanbanModels, 1, 1);
            Answer(AppRes.TrackNow.ToUpper());
            OnMainThread(() => Find<SfKanban>(Launcher.PageOnScreen).TapCard(tracked));
            var preWorkout = TopPopup<PreWorkoutPopupPageModel>();
            // Tracking from the log's board passes both the program log's key and that day's
            // schedule key on to the pre-workout popup.
            Assert.Equal((201, log.Key, tracked.WorkoutScheduleKey), (preWorkout.Workout.id, preWorkout.ProgramLogKey, preWorkout.WorkoutScheduleKey));
        }

        // The template program started tomorrow, then back on Program logs its log's board of scheduled days.
        static ProgramLogKanbanPageModel StartAndOpenProgramLog()
        {
            // Started tomorrow, so week 1 day 1 falls tomorrow at 09:00.
            StartTemplateProgram(DateTime.Today.AddDays(1));
            // Back from the schedule page to Program logs.
            OnMainThread(() => Launcher.PageOnScreen.Navigation.PopAsync());
            var logs = Model<ProgramLogsPageModel>();
            OnMainThread(() => logs.SelectedProgram = Assert.Single(logs.Programs));
            return Model<ProgramLogKanbanPageModel>();
        }

        // Track now on a day of the board, both popups saved and the body weight entered; the log page's action sheet
        // (the app waits on it, so it does not settle) is dismissed and the log page left. Returns the log's key.
        static string TrackDay(ProgramLogKanbanPageModel kanban, int week, int day)
        {
            Answer(AppRes.TrackNow.ToUpper());
            OnMainThread(() => Find<SfKanban>(Launcher.PageOnScreen).TapCard(Card(kanban.ProgramKanbanModels, week, day)));
            // Two popups in a row have a PreWorkoutPopupPageModel, and each is saved in turn.
            Tap(TopPopup<PreWorkoutPopupPageModel>().SaveCmd);
            Tap(TopPopup<PreWorkoutPopupPageModel>().SaveCmd);
            var prompt = PopupNavigation.Instance.PopupStack.Last();
            // The next popup asks for the body weight; its entry named sfNumericValue is set to
            // 70.
            OnMainThread(() => prompt.FindByName<XFNumericUpDownEntry.NumericUpDownEntry>("sfNumericValue").Value = "70");
            // Tap is not used here: the save leads to an action sheet that the app waits on, so
            // the main loop runs only until that sheet is on top.
            Until(() => prompt.FindByName<Button>("btnSave").SendClicked(), () => PopupNavigation.Instance.PopupStack.LastOrDefault() is PopupEssentials.Pages.ActionSheetPopupPage);
            Tap(TopPopup<PopupEssentials.Pages.ActionSheetPopupPageModel>().ActionCompleted);
            // The sheet leaves the workout log page on screen; its log's key is what the tracked
            // day's card must keep.
            var key = Model<WorkoutLogPageModel>().WorkoutLog.Key;
            OnMainThread(() => Launcher.PageOnScreen.Navigation.PopAsync());
            return key;
        }

        // Does something on the main thread, then runs the main loop until what it leads to has come.
        static void Until(Action action, Func<bool> condition) =>
            Assert.True(Forms.RunMainLoop(() => { action?.Invoke(); action = null; return condition(); }, Timeout));

        [Fact]
        public async Task ATrackedDay_KeepsItsLog_DetailsOpensIt_OnceCompletedItIsDone_AndOutlivesItsProgramLog()
        {
            RegisterAndSignIn("j27log@example.com");
            var logKey = TrackDay(StartAndOpenProgramLog(), 1, 1);

            var kanban = Model<ProgramLogKanbanPageModel>();
            var day = Card(kanban.ProgramKanbanModels, 1, 1);
            Assert.Equal(logKey, day.WorkoutLogKey);
            Answer(AppRes.Details.ToUpper());
            // The loop runs until the log page is on screen rather than until the app settles.
            Until(() => Find<SfKanban>(Launcher.PageOnScreen).TapCard(day), () => Launcher.PageOnScreen.BindingContext is WorkoutLogPageModel);
            var log = Model<WorkoutLogPageModel>();
            Assert.Equal(logKey, log.WorkoutLog.Key);

            // Complete raises CompleteWorkoutPopupPage; its upper-cased Complete button finishes
            // the workout and opens the report page.
            Until(() => log.CompleteClick.Execute(null), () => PopupNavigation.Instance.PopupStack.LastOrDefault() is CompleteWorkoutPopupPage);
            // The test waits for both the report page and an idle app, so that what the completion
            // started has run before the pages are popped.
            Until(() => Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<Syncfusion.XForms.Buttons.SfButton>().First(b => b.Text == AppRes.Complete.ToUpper()).SendClicked(),
                () => Launcher.PageOnScreen?.BindingContext is WorkoutLogReportPageModel && Forms.IsIdle);
            OnMainThread(() => Launcher.PageOnScreen.Navigation.PopAsync()); // the report, then the log
            OnMainThread(() => Launcher.PageOnScreen.Navigation.PopAsync());
            kanban = Model<ProgramLogKanbanPageModel>();
            // Only the tracked day is marked as completed.
            Assert.Equal(new[] { (1, 1) }, kanban.ProgramKanbanModels.Where(c => c.IsCompleted).Select(c => (c.WeekNo, c.DayNo)));

            OnMainThread(() => Launcher.PageOnScreen.Navigation.PopAsync());
            var logs = Model<ProgramLogsPageModel>();
            // True confirms the deletion of the program log.
            Answer(true);
            Tap(logs.OnDeleteClick, Assert.Single(logs.Programs));
            Assert.Empty(logs.Programs);
            // A search does not bring the deleted log back.
            OnMainThread(() => Descendants(Launcher.PageOnScreen).OfType<SearchBar>().Single().Text = "starter");
            Assert.Empty(logs.Programs);
            // Deleting the program log removes its schedules, all but the tracked day's, which
            // keeps its workout log.
            Assert.Equal(new[] { day.WorkoutScheduleKey }, (await Schedules()).Select(s => s.Key));
        }

        [Fact]
        public void BothTotalCharts_OpenWithALogOfNothingDone()
        {
            RegisterAndSignIn("j27charts@example.com");
            // A day that is tracked but not completed.
            TrackDay(StartAndOpenProgramLog(), 1, 1);

            var kanban = Model<ProgramLogKanbanPageModel>();
            OnMainThread(() => kanban.SelectedChartCategory = AppRes.TotalTime);
            // With nothing done, each category switches the chart title and gives an axis interval
            // of 0.
            Assert.Equal((AppRes.DiagramTotalTime, 0.0), (kanban.ChartTitle, kanban.NumericalAxisInterval));
            OnMainThread(() => kanban.SelectedChartCategory = AppRes.WeightTotal);
            Assert.Equal((AppRes.DiagramTotalWeight, 0.0), (kanban.ChartTitle, kanban.NumericalAxisInterval));
            Assert.Empty(kanban.NumericMonthStats);
        }

        [Fact]
        public async Task Schedule_AWorkoutWithAReminder_TheAlarmPostsIt_SnoozeMovesIt_KeptAfterARestart_DeleteCancelsIt()
        {
            RegisterAndSignIn("j28@example.com");
            var schedule = OpenMenu<SchedulePageModel>(AppRes.Schedule);
            Answer(AppRes.OK);
            // A double tap on yesterday shows the past-date alert, answered with OK, and stores
            // nothing.
            OnMainThread(() => Find<SfSchedule>(Launcher.PageOnScreen).DoubleTapCell(DateTime.Today.AddDays(-1)));
            Assert.Equal(AppRes.DateInThePast, Forms.LastAlert.Message);
            Assert.Empty(await Schedules());

            var day = DateTime.Today.AddDays(2);
            Answer(AppRes.TemplateWorkouts);
            OnMainThread(() => Find<SfSchedule>(Launcher.PageOnScreen).DoubleTapCell(day));
            var picker = Model<WorkoutTemplatesPageModel>();
            OnMainThread(() => picker.SelectedItem = picker.WorkoutTemplates.Single(w => w.id == 201));

            var booked = Assert.Single(await Schedules());
            // Even a tap at midnight books the workout at 09:00.
            Assert.Equal((201, day.AddHours(9)), (booked.workoutid, booked.StartTime.LocalDateTime));
            var id = booked.NotificationId.Value;
            // The reminder is set three hours earlier, at 06:00.
            Assert.Equal(day.AddHours(6), ReminderOf(id));
            Assert.Contains(schedule.WorkoutSchedules.OfType<CustomAppointment>(), a => a.Key == booked.Key);

            // Firing the alarms due at 06:00 that day sets off exactly this reminder; the
            // receiver's work is awaited before the shown notifications are read.
            Assert.Equal(1, Alarms.FireDueAlarms(new DateTimeOffset(day.AddHours(6)).ToUnixTimeMilliseconds()));
            Assert.True(BroadcastReceiver.WaitForPendingWork(Timeout));
            var reminder = Shown.Active[id];
            Assert.Equal(AppRes.WorkoutDayNotify, reminder.Extras.GetString(Android.App.Notification.ExtraTitle));

            var snoozedAt = DateTime.Now;
            // The reminder's only action snoozes it: the notification goes, and the workout moves
            // to an hour after the moment of the snooze.
            reminder.Actions.Single().ActionIntent.Send();
            Assert.True(BroadcastReceiver.WaitForPendingWork(Timeout));
            Assert.False(Shown.Active.ContainsKey(id));
            var snoozed = Assert.Single(await Schedules());
            Assert.InRange(snoozed.StartTime.LocalDateTime, snoozedAt.AddHours(1), DateTime.Now.AddHours(1));
            // The new alarm is set at the new start time itself, within 1 ms, not three hours
            // before it.
            Assert.Equal(snoozed.StartTime.LocalDateTime, ReminderOf(id).Value, TimeSpan.FromMilliseconds(1));
            OpenMenu<ProgramLogsPageModel>(AppRes.ProgramLogs);
            // Leaving the schedule and coming back gives the same page model, which now shows the
            // snoozed time.
            Assert.Same(schedule, OpenMenu<SchedulePageModel>(AppRes.Schedule));
            Assert.Equal(snoozed.StartTime.LocalDateTime, schedule.WorkoutSchedules.OfType<CustomAppointment>().Single(a => a.Key == booked.Key).StartTime);

            // After the app is closed and started again, the appointment keeps the snoozed time.
            Assert.True(Launcher.Close(Timeout));
            Assert.True(Launcher.Start(Timeout));
            schedule = OpenMenu<SchedulePageModel>(AppRes.Schedule);
            var appointment = schedule.WorkoutSchedules.OfType<CustomAppointment>().Single(a => a.Key == booked.Key);
            Assert.Equal(snoozed.StartTime.LocalDateTime, appointment.StartTime);

            // Here the Delete option is queued as written, not upper-cased, then true for the
            // confirmation.
            Answer(AppRes.Delete, true);
            OnMainThread(() => Find<SfSchedule>(Launcher.PageOnScreen).TapAppointment(appointment, appointment.StartTime));
            Assert.Empty(await Schedules());
            Assert.Null(ReminderOf(id));
            // The deletion removes the stored schedule, its alarm and the appointment on the page.
            Assert.DoesNotContain(appointment, schedule.WorkoutSchedules);
        }

        [Fact]
        public async Task ProgramDays_AreDatedFromTheStartDate_ACustomProgramsDaysKeepTheirOwnWeekAndDay()
        {
            RegisterAndSignIn("dates@example.com");
            // A custom program with 201 on week 1 days 2 and 5 and on week 2 day 3.
            AssignTemplate(NewCustomProgram("Three days"), 1, 2, 201);
            AssignTemplate(Model<ProgramKanbanPageModel>(), 1, 5, 201);
            AssignTemplate(Model<ProgramKanbanPageModel>(), 2, 3, 201);

            var logs = OpenMenu<ProgramLogsPageModel>(AppRes.ProgramLogs);
            // This entry leads to the user's own programs rather than the templates.
            Answer(AppRes.TrackFromPrograms);
            Tap(logs.newProgramLogCommand);
            var mine = Model<ProgramListPageModel>();
            OnMainThread(() => mine.SelectedItem = mine.AllPrograms.Single());
            var start = DateTime.Today.AddDays(1);
            OnMainThread(() => Find<SfSchedule>(Launcher.PageOnScreen).DoubleTapCell(start));

            var nine = start.AddHours(9);
            // Each day keeps its own week and day: day 2 is start+1, day 5 is start+4, and week 2
            // day 3 is 7+2 = start+9, all at 09:00.
            Assert.Equal(new[] { (1, 2, nine.AddDays(1)), (1, 5, nine.AddDays(4)), (2, 3, nine.AddDays(9)) },
                (await Schedules()).Select(s => (s.WeekNo, s.DayNo, s.StartTime.LocalDateTime)));
        }

        [Fact]
        public async Task ProgramLicence_APaidProgramIsLockedForAFreeUser_OnItsPlanAndWhenPickedToStart()
        {
            RegisterAndSignIn("programlock@example.com");
            var list = OpenMenu<ProgramTemplateListPageModel>(AppRes.TemplatePrograms);
            // Of the two templates, only the second is locked for a free user.
            Assert.Equal(new bool?[] { false, true }, list.AllPrograms.Select(p => p.isLocked));
            OnMainThread(() => list.SelectedItem = list.AllPrograms[1]);
            var plan = Model<ProgramKanbanPageModel>();
            Assert.True(plan.isLocked);
            // Buying opens the buy page for program 302 as a modal, which is then closed again.
            Tap(plan.BuyProgramClick);
            Assert.Equal(302, Model<BuyProPageModel>().BuyProRQ.program.id);
            OnMainThread(() => Launcher.PageOnScreen.Navigation.PopModalAsync());

            var logs = OpenMenu<ProgramLogsPageModel>(AppRes.ProgramLogs);
            Answer(AppRes.TrackFromProgramTemplates);
            Tap(logs.newProgramLogCommand);
            var templates = Model<ProgramTemplateListPageModel>();
            // Picking the locked template to start leads to the buy page as well, and neither a
            // program log nor a schedule is created.
            OnMainThread(() => templates.SelectedItem = templates.AllPrograms.Single(p => p.id == 302));
            Assert.Equal(302, Model<BuyProPageModel>().BuyProRQ.program.id);
            Assert.Empty(await new AkavacheDB().GetAll<ProgramLog>());
            Assert.Empty(await Schedules());
        }

        [Fact]
        public async Task AfterAReboot_EveryScheduledWorkoutGetsItsReminderBack_AndItIsPostedWhenDue()
        {
            RegisterAndSignIn("boot@example.com");
            StartTemplateProgram(DateTime.Today.AddDays(3));
            // Every alarm is cancelled, as a reboot leaves none.
            foreach (var alarm in Alarms.Alarms.Keys)
                Alarms.Cancel(alarm);

            // The boot broadcast sets an alarm again for each of the four stored schedules.
            Android.App.Application.Context.SendBroadcast(new Intent(Intent.ActionBootCompleted));
            Assert.True(BroadcastReceiver.WaitForPendingWork(Timeout));

            var schedules = await Schedules();
            Assert.Equal(4, schedules.Count);
            // Alarms set again at boot fire at the workout's start itself, not three hours earlier
            // as when the program was started.
            Assert.All(schedules, s => Assert.Equal(s.StartTime.LocalDateTime, ReminderOf(s.NotificationId)));
            Assert.Equal(1, Alarms.FireDueAlarms(schedules[0].StartTime.ToUnixTimeMilliseconds()));
            Assert.True(BroadcastReceiver.WaitForPendingWork(Timeout));
            // The posted notification's text is the schedule's notes.
            Assert.Equal(schedules[0].notes, Shown.Active[schedules[0].NotificationId.Value].Extras.GetString(Android.App.Notification.ExtraText));
        }
    }
}
