/*
 * Drives a calendar page that shows planned workouts and finished workout logs as Syncfusion
 * schedule appointments, and lets the user plan a single workout or a whole program on a tapped
 * date. Init or ReverseInit receives either a Program, whose non-rest-day workouts are resolved
 * into ScheduledWorkouts, or a list of workouts. GetNewSchedule then writes them as
 * WorkoutSchedule rows with local notifications. When nothing is pending, it instead keeps the
 * tapped date in StartDateTimeSchedule and opens a workout or program library, whose result comes
 * back through ReverseInit. GetData rebuilds WorkoutSchedules from future active schedules,
 * deletes past ones, and appends workout logs that are not yet shown.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using FreshMvvm;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Helpers;
using myNotifications;
using ixvaTec.Components;
using ixvaTec.Database;
using ixvaTec.Helpers.Controls;
using ixvaTec.Helpers.Models;
using PopupEssentials;
using Rg.Plugins.Popup.Pages;
using Syncfusion.SfSchedule.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Fitness.Shared.Resx;
using Xamarin.Forms;

namespace ixvaTec
{
    /// <summary>
    /// Page model behind the schedule page; it inherits Workout, Dialogs, CoreMethods and
    /// GetInitialData from BasePageModel.
    /// </summary>
    public class SchedulePageModel : BasePageModel
    {
        #region Public Properties
        /// <summary>
        /// Backing field for the calendar view mode the page binds to.
        /// </summary>
        Syncfusion.SfSchedule.XForms.ScheduleView currentScheduleView;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public Syncfusion.SfSchedule.XForms.ScheduleView CurrentScheduleView { get => currentScheduleView;
            set {
                currentScheduleView = value;
                RaisePropertyChanged(nameof(CurrentScheduleView));
            }
        }
        /// <summary>
        /// Set to true once GetProgramSchedules has resolved a program's workouts. Set back to
        /// false when a workout list arrives or after InsertProgramSchedules finishes.
        /// </summary>
        public bool IsFullProgramSchedule { get; set; }
        /// <summary>
        /// Pending program to schedule. While it is non-null, a tap in GetNewSchedule goes straight
        /// to InsertProgramSchedules instead of the action sheet. It is cleared after a successful
        /// insert or at the end of ReverseInit.
        /// </summary>
        public Fitness.Shared.Database.Model.Program Program { get; set; }
        /// <summary>
        /// Pending workouts, each with its program week and day when they come from a program. It
        /// is cleared after use so the next tap falls through to the library choice.
        /// </summary>
        public List<WorkoutWithProgram> ScheduledWorkouts { get; set; }
        /// <summary>
        /// Holds the active schedules read by the last GetFuturePlans run, including past ones that
        /// it then deletes.
        /// </summary>
        public List<WorkoutSchedule> schedules { get; set; }
        /// <summary>
        /// Backing collection of calendar appointments, both planned schedules and workout logs.
        /// </summary>
        Syncfusion.SfSchedule.XForms.ScheduleAppointmentCollection workoutSchedules;
        /// <summary>
        /// The getter creates an empty collection on first use, so callers can Add without a null
        /// check. The setter raises no PropertyChanged, so code that replaces or changes the
        /// collection raises it by hand.
        /// </summary>
        public Syncfusion.SfSchedule.XForms.ScheduleAppointmentCollection WorkoutSchedules { get {
                if (workoutSchedules == null)
                    workoutSchedules = new Syncfusion.SfSchedule.XForms.ScheduleAppointmentCollection();
                return workoutSchedules;
            } set  {
            workoutSchedules = value;
            } }
        /// <summary>
        /// Date the user tapped before leaving for a workout or program library. ReverseInit uses
        /// it as the start date for whatever the library returns.
        /// </summary>
        public DateTime? StartDateTimeSchedule { get; set; }
        /// <summary>
        /// Date the calendar is asked to show; Init sets it to the current moment.
        /// </summary>
        public DateTime? SelectedDate { get; set; }
        /// <summary>
        /// Language code handed to the calendar control for localisation.
        /// </summary>
        public string SfScheduleLocale { get; set; }
        /// <summary>
        /// Set by ReverseInit so that the next ViewIsAppearing skips one reload. ViewIsAppearing
        /// then resets it.
        /// </summary>
        bool DataLoaded;
        #endregion

        #region Init
        /// <summary>
        /// Declared async void, so callers cannot await it. Any failure inside the try is reported
        /// and not rethrown.
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);
            // Cleared so that the first appearance of the page loads data.
            DataLoaded = false;
            // The stored preferred language wins. Otherwise the device culture's two-letter code
            // is used in lower case, for example "de".
            SfScheduleLocale = !string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode) ? Settings.PreferredLanguageCode : Settings.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower();
            RaisePropertyChanged(nameof(SfScheduleLocale));
            // With no init data, only the locale is set; SelectedDate is also left unset.
            if (initData == null)
                return;
            try
            {
                //Program
                if (initData is Fitness.Shared.Database.Model.Program program)
                {
                    // Loads the program's workouts into ScheduledWorkouts and keeps Program set.
                    // The next calendar tap therefore schedules the whole program.
                    await GetProgramSchedules(program);
                    NotificationComponent.ShowToast(AppRes.InfoTapCalendarToSchedule, false);
                }

                //List of Workouts from Programlog kanban
                if (initData is List<Workout> scheduledWorkouts)
                {
                    // Workouts handed over without a program get no week or day numbers.
                    // GetNewSchedule schedules only the first of them.
                    ScheduledWorkouts = scheduledWorkouts.Select(w => new WorkoutWithProgram { Workout = w }).ToList();
                    // Exposes the first workout through the inherited Workout property, or null
                    // for an empty list.
                    Workout = ScheduledWorkouts.Count > 0 ? ScheduledWorkouts[0].Workout : null;
                    RaisePropertyChanged(nameof(Workout));
                    IsFullProgramSchedule = false;
                    NotificationComponent.ShowToast(AppRes.InfoTapCalendarToSchedule, false);
                }

                // Moves the calendar to today for both kinds of init data.
                SelectedDate = DateTime.Now;
                RaisePropertyChanged(nameof(SelectedDate));
            }
            catch (Exception ex)
            { ex.Report("Program", initData); }
        }

        //FreshNavigation.PushForResult , return data processing
        public override async void ReverseInit(object returnedData)
        {
            // Runs when a page pushed from here (a workout or program library) returns data.
            base.ReverseInit(returnedData);
            // Marks data as handled so the ViewIsAppearing that follows the pop does not reload
            // and rebuild the calendar a second time.
            DataLoaded = true;
            try
            {
                if (returnedData != null)
                {
                    //Program
                    if (returnedData is Fitness.Shared.Database.Model.Program program)
                    {
                        // The returned program's workouts are resolved first, because
                        // InsertProgramSchedules iterates ScheduledWorkouts.
                        await GetProgramSchedules(program);
                        // StartDateTimeSchedule is only set by GetNewSchedule before opening a
                        // library. Without it, the program is loaded but nothing is inserted.
                        if (StartDateTimeSchedule != null)
                            await InsertProgramSchedules(StartDateTimeSchedule.Value);
                    }

                    //List of Workouts from Programlog kanban
                    if (returnedData is List<Workout>)
                    {
                        var scheduledWorkouts = returnedData as List<Workout>;

                        // The as-cast only runs after the is-check has passed. Each workout is
                        // wrapped without week or day numbers.
                        ScheduledWorkouts = scheduledWorkouts!=null? scheduledWorkouts.Select(w=> new WorkoutWithProgram { Workout = w }).ToList():null;
                       Workout = ScheduledWorkouts?.Count > 0 ? ScheduledWorkouts?[0].Workout : null;
                        RaisePropertyChanged(nameof(Workout));
                        IsFullProgramSchedule = false;
                        // Every returned workout is scheduled on the same start date, each as its
                        // own schedule and notification.
                        if (StartDateTimeSchedule != null && ScheduledWorkouts!=null)
                        {
                            foreach (var w in ScheduledWorkouts)
                            {
                                await InsertNewWorkoutScheduleAsync(w.Workout, StartDateTimeSchedule.Value);
                            }
                        }
                    }
                    // Both pending selections are cleared after any returned data, so the next
                    // calendar tap opens the action sheet again.
                    ScheduledWorkouts = null;
                    Program = null;
                }
            }
            catch (Exception ex)
            { ex.Report("returnedData", returnedData); }
        }

        /// <summary>
        /// Happens everytime a page appears and data changes.
        /// Use this event to reload data in the pagemodel.
        /// </summary>

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            // With DataLoaded false, the page reloads through GetInitialData. After a ReverseInit,
            // it skips the reload once and clears the flag so that later appearances reload again.
            base.ViewIsAppearing(sender, e);
            if (!DataLoaded)
                await GetInitialData();
            else
                DataLoaded = false;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Shows a loading dialog for the duration of the call; disposing the awaited handle when
        /// the using block ends closes it.
        /// </summary>
        public async Task<bool> ClearAll(string programLogKey=null)
        {
            // Stays false unless the database reports a successful DeleteAll, and that call is
            // only made when programLogKey is null.
            bool success = false;
            using (await Dialogs.Create(AppRes.Loading, _navigation))
            {
                try
                {
                    //cancel all notifications
                    IEnumerable<WorkoutSchedule> allNotifications;
                    // Schedules are read before the delete, because their notification ids are
                    // needed for cancelling afterwards.
                    using (var db = new ixvaTecDB())
                    {
                        allNotifications = await db.GetAll<WorkoutSchedule>();
                        // With a programLogKey, nothing is deleted and success stays false, and no
                        // notification is cancelled.
                        if(programLogKey==null)
                        success = await db.DeleteAll<WorkoutSchedule>();
                    }
                    // A cancel failure is reported on its own and does not change the result,
                    // since the rows are already gone by then.
                    try
                    {
                        // Only schedules that carry a notification id are passed to CancelAll.
                        if (programLogKey == null)
                        CrossNotifications.Current.CancelAll(allNotifications.Where(s => s.NotificationId.HasValue).Select(s => s.NotificationId.Value).ToList());
                    }
                    catch (Exception ex)
                    { ex.Report("Notifications cancel all failed", ""); }

                    // Returns the DeleteAll result; the calendar collection is not cleared here.
                    return success;
                }
                catch (Exception ex)
                {
                    // A database failure is reported and turned into false instead of being thrown
                    // to the caller.
                    ex.Report("WorkoutSchedules", WorkoutSchedules);
                    return false;
                }
            }
        }

        /// <summary>
        /// Asks for confirmation first; declining returns false with no change. Errors from the
        /// dialog or the delete are reported and return false.
        /// </summary>
        public async Task<bool> Delete(CustomAppointment customAppointment)
        {
            try
            {
                bool success = false;
                if (!await CoreMethods.DisplayAlert("", AppRes.DeleteMessage, AppRes.Delete, AppRes.Cancel))
                    return success;
                return await DeleteWorkoutLog(customAppointment);
            }
            catch (Exception ex)
            {
                ex.Report("CustomAppointment", customAppointment);
                return false;
            }
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Removes an appointment in three places: its WorkoutSchedule row, its WorkoutLog row when
        /// it stands for a log, and its entry in WorkoutSchedules. It also cancels any notification
        /// the schedule carried.
        /// </summary>
        async Task<bool> DeleteWorkoutLog(CustomAppointment customAppointment)
        {
            bool success = false;
            WorkoutSchedule schedule;
            using (var db = new ixvaTecDB())
            {
                // Looks up the stored schedule through the appointment's Key. For planned workouts
                // this is the notification id or the "name_start" key set when the schedule was
                // saved.
                schedule = await db.GetWorkoutScheduleByName(customAppointment.Key);
                // Only this cache delete decides success. The outcome of the log delete below does
                // not affect the result.
                success = await db.DeleteObjfromCache<WorkoutSchedule>(schedule.Key);
                // For log appointments, WorkoutKey holds the log key (see GetWorkoutLogs), so the
                // log itself is deleted.
                if (customAppointment.IsWorkoutLog)
                {
                    // After a successful log delete, the matching entry is also dropped from the
                    // list that GetAllWorkoutLogs returns.
                    if (await db.Delete<WorkoutLog>(customAppointment.WorkoutKey))
                    {
                        var workoutLogs = await db.GetAllWorkoutLogs();
                        var workoutLog = workoutLogs.SingleOrDefault(w => w.Key == customAppointment.WorkoutKey);
                        workoutLogs.Remove(workoutLog);
                    }
                }
            }

            // The calendar collection only changes when the database delete succeeded.
            if (success)
            {
                WorkoutSchedules.Remove(customAppointment);
                RaisePropertyChanged(nameof(WorkoutSchedules));
            }
            // The notification is cancelled whether or not the delete succeeded.
            if (schedule != null)
            {
                //cancel notification
                if (schedule.NotificationId != null)
                    CrossNotifications.Current.Cancel(schedule.NotificationId.Value, true);
            }
            NotificationComponent.ShowToast(success ? AppRes.Deleted : AppRes.DeleteFailed, false);
            return success;
        }

        /// <summary>
        /// Add a new schedule and add/update in the database
        /// </summary>
        public async Task GetNewSchedule(DateTime datetime)
        {
            try
            {
                // All scheduling needs notification permission; without it, the user is sent to
                // the app's settings page instead.
                if (await NotificationComponent.GetPermission(true))
                {
                    //If only a single workout is selected
                    if (Program == null)
                    {
                        // With no program pending, only the first pending workout is scheduled.
                        // The list is then dropped, and any further workouts in it are not
                        // scheduled.
                        if (ScheduledWorkouts?.Count > 0)
                        {
                            await InsertNewWorkoutScheduleAsync(ScheduledWorkouts[0].Workout, datetime);
                            ScheduledWorkouts = null;
                            return;
                        }
                    }

                    //Program was selected
                    if (Program != null)
                    {
                        // A failed program insert leaves Program set. The code then falls through
                        // without showing the action sheet, so the next tap tries again.
                        var res = await InsertProgramSchedules(datetime);
                        if (res)
                        {
                            Program = null;
                            return;
                        }
                    }
                    else
                    {
                        //open template lib
                        string choice = await CoreMethods.DisplayActionSheet(AppRes.ScheduleMessageTitle, AppRes.Cancel, null, AppRes.TemplateWorkouts, AppRes.IxvaTecs, AppRes.TemplatePrograms, AppRes.MyPrograms);
                        // The tapped date is kept for ReverseInit, because the library pages
                        // return their selection asynchronously after this method has finished.
                        StartDateTimeSchedule = datetime;

                        // The picked label decides which library opens. Cancel or any other answer
                        // opens nothing but still leaves StartDateTimeSchedule set.
                        if (choice == AppRes.TemplateWorkouts)
                        {
                            // Stored so that the WorkoutSelect command later reopens the same kind
                            // of workout list.
                            IsCustomWorkoutSchedule = false;
                            await ShowWorkouts(false);
                        }
                        else if (choice == AppRes.IxvaTecs)
                        {
                            IsCustomWorkoutSchedule = true;
                            await ShowWorkouts(true);
                        }
                        else if (choice == AppRes.TemplatePrograms)
                        {
                            await ShowPrograms(false);
                        }
                        else if (choice == AppRes.MyPrograms)
                        {
                            await ShowPrograms(true);
                        }
                    }
                }
                else
                {
                    await CoreMethods.DisplayAlert("", AppRes.PushPermissionDenied, AppRes.OK);
                    // The "app-settings:" URI asks the platform launcher to open this app's
                    // settings, where notification permission can be granted.
                    await Xamarin.Essentials.Launcher.TryOpenAsync(new Uri("app-settings:"));
                }
            }
            catch (Exception ex)
            { ex.Report<string>(null, null); }
        }
        #endregion

        #region Data loading
        /// <summary>
        /// Called when the viewcontent has finished loading. use this event to load data to the page.
        /// </summary>
        public async override Task GetData()
        {
            // Order matters here. GetFuturePlans replaces WorkoutSchedules with a fresh
            // collection, and GetWorkoutLogs then appends to that same instance.
            await GetFuturePlans();
            WorkoutSchedules = await GetWorkoutLogs(WorkoutSchedules);
            RaisePropertyChanged(nameof(WorkoutSchedules));
        }

        /// <summary>
        /// Load all previously scheduled workouts from the db and remove the past ones
        /// </summary>
        async Task GetFuturePlans()
        {
            try
            {
                // Starts from an empty collection, so repeated loads never duplicate appointments.
                WorkoutSchedules = new Syncfusion.SfSchedule.XForms.ScheduleAppointmentCollection();
                using (var db = new ixvaTecDB())
                {
                    schedules = await db.GetAllActiveWorkoutSchedules();
                    if (schedules?.Count > 0)
                    {
                        // Rows without a key are skipped entirely; they are neither shown nor
                        // deleted.
                        foreach (var schedule in schedules.Where(s => s.Key != null))
                        {
                            // Compares calendar dates only. A schedule from earlier today is still
                            // shown, and anything dated before today is deleted in the else
                            // branch.
                            if (schedule.StartTime.Date >= DateTime.Now.Date)
                            {
                                // Custom workouts are resolved by key and template workouts by
                                // numeric id. When the workout is already attached, or the id is 0
                                // or less, no lookup happens.
                                if (schedule.isCustomWorkout)
                                { if (schedule.workout == null && schedule.WorkoutKey != null) schedule.workout = await db.GetWorkoutByKey(schedule.WorkoutKey); }
                                else if (schedule.workout == null && schedule.workoutid > 0) schedule.workout = await db.GetWorkoutByIdAsync(schedule.workoutid);

                                // Schedules whose workout cannot be found are kept in the database
                                // but not shown.
                                if (schedule.workout != null)
                                {
                                    var datetime = schedule.StartTime.DateTime;
                                    // The appointment's subject is the workout name and its Key is
                                    // the schedule key, which DeleteWorkoutLog later uses for the
                                    // lookup.
                                    var w = GetSchedule(schedule.Key, schedule.workout.name, datetime, schedule.EndTime.DateTime, schedule.repeated, schedule.location,
                                        schedule.notes, schedule.isCustomWorkout, schedule.WorkoutKey, schedule.workoutid, schedule.totalWeeks, "#FFA2C139", false,schedule.ProgramLogKey);
                                    WorkoutSchedules.Add(w);
                                }
                            }
                            else
                                await db.Delete<WorkoutSchedule>(schedule.Key);
                        }
                    }
                }
            }
            catch (Exception ex)
            { ex.Report("schedules", schedules); }
        }

        /// <summary>
        /// Only licensed users get to track; everyone else is sent to the purchase page, pushed
        /// modally.
        /// </summary>
        internal async Task TrackNow(CustomAppointment customAppointment)
        {
            //Track or Manage your workout
            bool isPro = await LicenseComponent.CheckIfTrialAndReturnMessage();
            if (!isPro)
                await CoreMethods.PushPageModel<BuyProPageModel>(null, true);
            else
                using (var db = new ixvaTecDB())
                {
                    PopupPage popupPage;
                    // A log appointment opens the popup on the stored log. Any other appointment
                    // opens it on its workout, resolved by key for custom workouts and by id for
                    // templates.
                    if (customAppointment.IsWorkoutLog)
                    {
                        var workoutLog = await db.Get<WorkoutLog>(customAppointment.WorkoutKey);
                        popupPage = new SettingsPopupPage(null, workoutLog);
                    }
                    else
                    {
                        Workout workout;
                        if (customAppointment.IsCustom)
                        {
                            workout = await db.GetWorkoutByKey(customAppointment.WorkoutKey);
                        }
                        else
                        {
                            workout = await db.GetWorkoutByIdAsync(customAppointment.WorkoutId);
                        }

                        // Passes the program log key and the schedule key so that the tracking
                        // popup can link the new log to this plan entry.
                        popupPage = new SettingsPopupPage(workout,null,false, customAppointment?.ProgramLogKey,customAppointment.Key);
                    }
                    // The popup is pushed inside the using block, so the database handle stays
                    // open until the push completes.
                    await PopupEssentials.PromptDialogs.PushNewPopup(popupPage);
                }
        }


        /// <summary>
        /// Opens the program log board for appointments that belong to a program; other
        /// appointments are ignored.
        /// </summary>
        internal async Task ShowProgramLog(CustomAppointment customAppointment)
        {
            try
            {
                if (customAppointment.ProgramLogKey != null)
                {
                    Fitness.Shared.Database.Model.ProgramLog programLog;
                    using (var db = new ixvaTecDB())
                    {
                        // The log is loaded inside the database scope and then passed as init data
                        // to the kanban page.
                        programLog = await db.Get<Fitness.Shared.Database.Model.ProgramLog>(customAppointment.ProgramLogKey);
                    }

                        await CoreMethods.PushPageModel<ProgramLogKanbanPageModel>(programLog);
                }
            }
            catch (Exception ex)
            {
                ex.Report("ShowProgramLog", customAppointment);
            }
        }

        /// <summary>
        /// Get all the workout logs from db
        /// </summary>
        async Task<Syncfusion.SfSchedule.XForms.ScheduleAppointmentCollection> GetWorkoutLogs(Syncfusion.SfSchedule.XForms.ScheduleAppointmentCollection workoutSchedules)
        {
            // Adds one appointment per stored workout log to the given collection and returns that
            // same instance. On failure, the collection comes back with whatever was added before
            // the error.
            try
            {
                List<WorkoutLog> workoutLogs;
                using (var db = new ixvaTecDB())
                {
                    workoutLogs = await db.GetAllWorkoutLogs();
                }
                // Null entries are dropped and the rest are sorted newest first. A null list from
                // the database leaves the collection unchanged.
                var activeWorkoutLogs = workoutLogs!=null? workoutLogs.Where(e => e != null).OrderByDescending(e => e.DateCreatedLocal).ToList():null;
                if (activeWorkoutLogs?.Count > 0)
                    foreach (var workoutLog in activeWorkoutLogs)
                    {
                        // Log appointments use the log key as their subject. A log already present
                        // under that subject is not added twice.
                        if (!workoutSchedules.Any(w => w.Subject == workoutLog.Key))
                        {
                            // The end time is the creation time plus totalTime minutes. For
                            // example, a log created at 10:00 with totalTime 45 spans 10:00 to
                            // 10:45. Both Key and WorkoutKey are the log key, and the appointment
                            // is flagged as a workout log.
                            var w = GetSchedule(workoutLog.Key, workoutLog.Key, workoutLog.DateCreatedLocal.DateTime, workoutLog.DateCreatedLocal.DateTime.AddMinutes(workoutLog.totalTime), false,
                                workoutLog.LocationTypeId.GetLocationName(), null, false, workoutLog.Key, 0,0, "#FF0000",true);
                            workoutSchedules.Add(w);
                        }
                    }
            }
            catch (Exception ex)
            { ex.Report("WorkoutSchedules", workoutSchedules); }
            // The same collection instance is returned that was passed in.
            return workoutSchedules;
        }

        /// <summary>
        /// Create a new schedule item
        /// </summary>
        CustomAppointment GetSchedule(string key, string subject, DateTime startTime, DateTime endTime, bool isRepeated, string location,
            string notes, bool isCustom, string workoutKey, int workoutId,int totalWeeks, string colorCode,bool isWorkoutLog=false,string programLogKey=null)
        {
            // Every appointment is marked all-day, whatever its start and end times. The color
            // comes from a hex string.
            var schedule = new CustomAppointment
            {
                Color = Color.FromHex(colorCode),
                Subject = subject,
                StartTime = startTime,
                EndTime = endTime,
                IsAllDay = true,
                Location = location,
                Notes = notes,
                IsCustom = isCustom,
                WorkoutKey = workoutKey,
                ProgramLogKey = programLogKey,
                IsWorkoutLog = isWorkoutLog,
                WorkoutId = workoutId,
                Key = key
            };
            return schedule;
        }


        /// <summary>
        /// register a new schedule and add it to the list of schedules
        /// </summary>
        public async Task<CustomAppointment> InsertNewWorkoutScheduleAsync(Workout workout, DateTime startTime)
        {
            // 0 tells SaveNotification to create a new notification instead of reusing an id.
            int notificationId = 0;
            // Equality holds only when the start is exactly today's midnight, as when a whole day
            // is tapped. The workout then moves to five hours from now; for example, at 14:00 the
            // start becomes 19:00. A tapped time later today is left unchanged.
            if (startTime == DateTime.Today.Date)
            {
                startTime = DateTime.Now.AddHours(5);
            }

            // The reminder fires three hours before the start. With the 19:00 example, it fires at
            // 16:00.
            var notification = new Notification
            {
                Date = startTime.AddHours(-3),
                Message = workout.name,
                Title = AppRes.WorkoutDayNotify,
                Vibrate = true,
                ImageBig = string.IsNullOrWhiteSpace(workout.imageurl) ? "icon.png" : workout.imageurl,
                Metadata = new Dictionary<string, string>
                {
                    { "workout", workout.IsReadOnly ? $"{workout.id}" : workout.Key },
                    { "istemplate", workout.IsReadOnly ? "1" : "0" }
                }
            };

            using (var db = new ixvaTecDB())
            {
                // The returned id becomes the schedule's Key and NotificationId, which lets a
                // later delete cancel the notification.
                notificationId = await NotificationComponent.SaveNotification(db, notification, notificationId);

                // A zero id falls back to a "name_start" key. The schedule always lasts two hours
                // and is flagged custom when the workout is not read-only.
                var schedule = new WorkoutSchedule
                {
                    Key = notificationId > 0 ? notificationId.ToString() : workout.name + "_" + startTime,
                    NotificationId = notificationId,
                    workoutid = workout.id,
                    color = "#FFA2C139",
                    StartTime = DateTime.SpecifyKind(startTime, DateTimeKind.Local),
                    EndTime = DateTime.SpecifyKind(startTime, DateTimeKind.Local).AddHours(2),
                    location = AppRes.Gym,
                    notes = workout.name,
                    WorkoutKey = workout.Key,
                    workout = workout,
                    repeated = false,
                    isCustomWorkout = !workout.IsReadOnly
                };

                // The appointment is added to the calendar only after a successful save. If the
                // save fails, the notification created above remains.
                if (await db.Save<WorkoutSchedule>(schedule, schedule.Key))
                {
                    // Built from the same values just saved, so the appointment's Key matches the
                    // stored schedule.
                    var s = GetSchedule(schedule.Key, schedule.workout.name, startTime, schedule.EndTime.DateTime, schedule.repeated, schedule.location,
                        schedule.notes, schedule.isCustomWorkout, schedule.WorkoutKey, schedule.workoutid, schedule.totalWeeks, schedule.color, false,schedule.ProgramLogKey);
                    WorkoutSchedules.Add(s);
                    RaisePropertyChanged(nameof(WorkoutSchedules));
                    NotificationComponent.ShowToast(AppRes.NewWorkoutDay, false);
                    return s;
                }
            }
            // Reached only when the save reports failure; exceptions propagate to the caller.
            NotificationComponent.ShowToast(AppRes.SaveFailed, false);
            return null;
        }
        #endregion
        #region Program
        /// <summary>
        /// Fills ScheduledWorkouts with one entry per non-rest-day mapping of the program, carrying
        /// that mapping's week and day. Mappings whose workout cannot be found are dropped without
        /// notice.
        /// </summary>
        private async Task GetProgramSchedules(Fitness.Shared.Database.Model.Program program)
        {
            try
            {
                // Program is set first, so it stays pending even when the loading below fails.
                Program = program;
                this.ScheduledWorkouts = new List<WorkoutWithProgram>();
                // Blocks the calling thread for half a second before the mappings are read.
                Thread.Sleep(500);
                // Rest days never become schedules, and a program with no mappings leaves
                // ScheduledWorkouts empty.
                var programWorkoutMappings = Program?.programWorkoutMappings?.Where(programWorkoutMapping => !programWorkoutMapping.IsRestDay).ToList();
                using (var db = new ixvaTecDB())
                {
                    if (programWorkoutMappings?.Count > 0)
                        foreach (var programWorkoutMapping in programWorkoutMappings)
                        {
                            Workout workout;
                            // Custom workouts are resolved by key and template workouts by numeric
                            // id, the same rule GetFuturePlans applies.
                            if (programWorkoutMapping.IsCustomWorkout)
                                workout = await db.GetWorkoutByKey(programWorkoutMapping.WorkoutKey);
                            else
                                workout = await db.GetWorkoutByIdAsync(programWorkoutMapping.Workoutid);
                            if (workout != null)
                                ScheduledWorkouts.Add(new WorkoutWithProgram { Workout = workout, WeekNo = programWorkoutMapping.WeekNo, DayNo = programWorkoutMapping.DayNo });
                        }
                }
                // Set only when loading ran without an exception.
                IsFullProgramSchedule = true;
            }
            catch (Exception ex)
            { ex.Report("ScheduledWorkouts", ScheduledWorkouts); }
        }

        /// <summary>
        /// Writes one WorkoutSchedule per pending program workout, or one per week for non-custom
        /// programs, all linked to a newly created program log. It then reloads the calendar and
        /// reports the outcome in a toast.
        /// </summary>
        async Task<bool> InsertProgramSchedules(DateTime startDate)
        {
            bool isOK = false;
            // Builds a program log from the pending Program and stores it before any schedules are
            // written.
            var existingProgramLog = ixvaTec.Components.ProgramLogComponent.GetProgramLog(Program);
            isOK = true;
            using (var db = new ixvaTecDB(true))
            {
                // The stored log's key becomes the global current program log key, which
                // InsertNewProgramSchedule writes onto every schedule.
                existingProgramLog = await db.CreateNewProgramLog(existingProgramLog);
                Fitness.Shared.Database.AkavacheDB.CurrentProgramLogKey = existingProgramLog.Key;
                // The loading dialog is hidden after the reload below, on both success and
                // failure.
                await Dialogs.ShowLoading(AppRes.CreatingPlan, _navigation);

                // Subtracted from each DayNo so that day 1 of week 1 lands exactly on startDate.
                var startWeekNumber = 1;
                try
                {
                    if (ScheduledWorkouts?.Count > 0)
                        foreach (WorkoutWithProgram scheduledWorkout in ScheduledWorkouts)
                        {
                            ProgramWorkoutMapping programWorkoutMapping;
                            // First throws when no mapping matches. The catch below then stops the
                            // whole loop and marks the insert as failed.
                            if (scheduledWorkout.Workout.IsReadOnly)
                                programWorkoutMapping = Program?.programWorkoutMappings.First(w => w.Workoutid == scheduledWorkout.Workout.id);
                            else
                                programWorkoutMapping = Program?.programWorkoutMappings.First(w => w.WorkoutKey == scheduledWorkout.Workout.Key);
                            if (programWorkoutMapping != null)
                            {

                                // Offset in days = (DayNo − 1) + (WeekNo − 1) × 7. For example,
                                // week 2, day 3 from a Monday start gives 2 + 7 = 9 days, which is
                                // the Wednesday of the following week.
                                var scheduleStart = startDate.AddDays(scheduledWorkout.DayNo - startWeekNumber + (scheduledWorkout.WeekNo - 1) * 7);

                                // Number of weeks in the program; it drives the per-week
                                // repetition for template programs.
                                var totalWeeksInterval = Program.totalWeeks;
                                var notificationId = 0;

                                // A custom program already holds a mapping for each week, so each
                                // workout is inserted once under its own WeekNo.
                                if (Program.isCustom)
                                    await InsertNewProgramSchedule(scheduledWorkout,db,scheduledWorkout.WeekNo,totalWeeksInterval, scheduleStart, notificationId);
                                else
                                    for (int i = 1; i <= totalWeeksInterval; i++)
                                    {
                                        // A template program repeats each workout every week: loop
                                        // i labels the week, and the date moves on seven days per
                                        // pass. For example, totalWeeks 4 with week 1, day 1 gives
                                        // days 0, 7, 14 and 21, labelled weeks 1 to 4.
                                        await InsertNewProgramSchedule(scheduledWorkout,db,i, totalWeeksInterval,scheduleStart, notificationId);
                                        // Only the first pass can land on today's midnight and
                                        // trigger the start-time shift in
                                        // InsertNewProgramSchedule.
                                        scheduleStart = scheduleStart.AddDays(7);
                                    }

                            }
                        }
                }
                catch (Exception ex)
                {
                    ex.Report("ScheduledWorkouts", ScheduledWorkouts);
                    isOK = false;
                }
            }

            try
            {
                // Reloads everything so the new schedules appear. A reload error also counts as a
                // failed insert.
                await GetData();
            }
            catch (Exception ex)
            {
                ex.Report("ScheduledWorkouts", ScheduledWorkouts);
                isOK = false;
            }
            // The program schedule has been handled, so the flag is reset whatever the outcome.
            IsFullProgramSchedule = false;
            await Dialogs.HideLoading(_navigation);
            NotificationComponent.ShowToast(isOK ? AppRes.NewWorkoutDay : AppRes.SaveFailed, false);
            return isOK;
        }

        /// <summary>
        /// Creates the notification and the WorkoutSchedule row for one program workout on one
        /// date. A notification failure is reported and does not stop the schedule from being
        /// saved.
        /// </summary>
        private async Task<bool> InsertNewProgramSchedule(WorkoutWithProgram scheduledWorkout,ixvaTecDB db,int weekNo,int weeks,DateTime startTime,int notificationId)
        {
            bool isSuccess;
            // The localised text reads as week, number, day, number and then the workout name. It
            // serves as both the notification message and the schedule notes.
            string notificationMessage = AppRes.Week + " " + weekNo + " " +  AppRes.Day + " " + scheduledWorkout.DayNo + " " + scheduledWorkout.Workout.name;
            try
            {
                // A start at today's midnight moves to three hours from now. With the three-hour
                // lead below, the reminder is then due immediately.
                if (startTime == DateTime.Today.Date)
                    startTime = DateTime.Now.AddHours(3);

                // The metadata identifies the workout by id for read-only templates and by key
                // otherwise, the same scheme InsertNewWorkoutScheduleAsync uses.
                var notification = new Notification
                {
                    Date = startTime.AddHours(-3),
                    Message = notificationMessage,
                    Title = AppRes.WorkoutDayNotify,
                    Vibrate = true,
                    ImageBig = scheduledWorkout.Workout?.imageurl ?? "icon.png",
                    Metadata = new Dictionary<string, string>
                        {
                            { "workout", scheduledWorkout.Workout.IsReadOnly ? scheduledWorkout.Workout?.id.ToString() : scheduledWorkout.Workout?.Key },
                            { "istemplate", scheduledWorkout.Workout.IsReadOnly ? "1" : "0" }
                        }
                };

                    // On failure, notificationId keeps the value passed in, and the schedule then
                    // takes the "name_start" fallback key when that value is 0.
                    notificationId =await NotificationComponent.SaveNotification(db, notification, notificationId);

            }
            catch (Exception ex)
            {
                ex.Report("Notification create failed for program", GetType().Name);
            }

            try
            {
                // The schedule records the program id, week and day, total weeks and the current
                // program log key, so it can be grouped under its program log later.
                var schedule = new WorkoutSchedule
                {
                    Key = notificationId > 0 ? notificationId.ToString() : scheduledWorkout.Workout.name+"_"+startTime,
                    NotificationId = notificationId,
                    programId = Program.id,
                    workoutid = scheduledWorkout.Workout.id,
                    color = "#FFA2C139",
                    StartTime = DateTime.SpecifyKind(startTime, DateTimeKind.Local),
                    EndTime = DateTime.SpecifyKind(startTime, DateTimeKind.Local).AddHours(2),
                    location = AppRes.Gym,
                    notes = notificationMessage,
                    WorkoutKey = scheduledWorkout.Workout.Key,
                    isCustomWorkout = !scheduledWorkout.Workout.IsReadOnly,
                    ProgramLogKey=AkavacheDB.CurrentProgramLogKey,
                    DayNo=scheduledWorkout.DayNo,
                    WeekNo=weekNo,
                    repeated = false,
                    totalWeeks=weeks
                };
                // The result is only the save outcome; exceptions while building or saving turn
                // into false.
                isSuccess = await db.Save<WorkoutSchedule>(schedule, schedule.Key);
            }
            catch (Exception ex)
            {
                ex.Report("ScheduledWorkouts", ScheduledWorkouts);
                isSuccess = false;
            }
            return isSuccess;
        }
        #endregion
        #region Schedule workouts helpers
        /// <summary>
        /// A new Command is returned on each read. It reopens the workout list that matches the
        /// last choice made in GetNewSchedule.
        /// </summary>
        public Command WorkoutSelect
        {
            get
            {
                return new Command(async () =>
                {
                    await ShowWorkouts(IsCustomWorkoutSchedule);
                });
            }
        }
        /// <summary>
        /// True when the custom workout library was chosen and false for templates; set only by
        /// GetNewSchedule.
        /// </summary>
        public bool IsCustomWorkoutSchedule { get; set; }

        /// <summary>
        /// Pushes the workout picker with true as init data. Its result returns through
        /// ReverseInit.
        /// </summary>
        async Task ShowWorkouts(bool isCustom)
        {
            if (isCustom)
                await CoreMethods.PushPageModel<WorkoutListPageModel>(true);
            else
                await CoreMethods.PushPageModel<WorkoutTemplatesPageModel>(true);
        }

        /// <summary>
        /// Opens the detail page that matches the appointment kind: a log, a custom workout or a
        /// template workout.
        /// </summary>
        public async Task ShowWorkout(CustomAppointment customAppointment)
        {
            using (var db = new ixvaTecDB(true))
            {
                if (customAppointment.IsWorkoutLog)
                {
                    var workoutLogs = await db.GetAllWorkoutLogs();
                    // Null entries are skipped, and the match goes by the log key, which log
                    // appointments keep in WorkoutKey. If no log matches, nothing opens.
                    var workoutLog = workoutLogs.SingleOrDefault(w => w != null && w.Key == customAppointment.WorkoutKey);
                    if (workoutLog != null)
                    {
                        // The log page is told to show the stored log without continuing playback.
                        workoutLog.ContinuePlay = false;
                        await CoreMethods.PushPageModel<WorkoutLogPageModel>(workoutLog);
                    }
                }
                else if (customAppointment.IsCustom)
                {
                    // The loaded workout is also stored in the inherited Workout property before
                    // it is handed to the page.
                    Workout = await db.GetWorkoutByKey(customAppointment.WorkoutKey);
                    await CoreMethods.PushPageModel<WorkoutPageModel>(Workout);
                }
                else
                {
                    Workout = await db.GetWorkoutByIdAsync(customAppointment.WorkoutId);
                    await CoreMethods.PushPageModel<WorkoutTemplatePageModel>(Workout);
                }
            }
        }
        #endregion

        #region Program helpers
        /// <summary>
        /// Pushes the program picker with true as init data. A chosen program comes back through
        /// ReverseInit and is scheduled from StartDateTimeSchedule.
        /// </summary>
        private async Task ShowPrograms(bool isCustom)
        {
            if (isCustom)
                await CoreMethods.PushPageModel<ProgramListPageModel>(true, false);
            else
                await CoreMethods.PushPageModel<ProgramTemplateListPageModel>(true, false);
        }
        #endregion
    }
}
