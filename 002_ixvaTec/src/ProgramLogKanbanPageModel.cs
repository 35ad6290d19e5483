/*
 * Builds and edits a Kanban board for one program log, with one column per week and one card per
 * scheduled day, plus progress charts for that log. ViewIsAppearing loads the log's schedules into
 * ProgramLogWorkoutSchedules, and GetData then pads, prunes and turns that list into columns and
 * cards. A long tap on a card opens its workout, log or delete actions; on an empty day it records
 * the day and date and opens a picker page. When that page returns a List<Workout>, ReverseInit
 * saves new schedules and reminders for the remembered day. Reordering a week and deleting a day
 * save to the database and then call GetData again to rebuild the board.
 */
using FreshMvvm;
using PopupEssentials;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfKanban.XForms;
using System.Linq;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using myNotifications;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using ixvaTec.Helpers.Models;
using ixvaTec.Database;
using Fitness.Shared.Resx;
using Fitness.Shared.Helpers;
using Fitness.Shared.Components;

namespace ixvaTec
{
    public class ProgramLogKanbanPageModel : BaseProgramPageModel
    {
        public ProgramLog ProgramLog { get; set; }
        /// <summary>
        /// Copied from ProgramLog in ViewIsAppearing; it bounds the week loops in GetData, so it
        /// sets how many columns and placeholder weeks the board gets.
        /// </summary>
        public int totalWeeks { get; set; }
        /// <summary>
        /// Set only when the log already has schedules; getKanbanColumns reads it to allow dragging
        /// and dropping in every column.
        /// </summary>
        public bool IsProgramLog { get; set; }
        public bool NotSelected { get; set; }
        public bool IsSelectedProgram { get; set; }
        /// <summary>
        /// The working set behind the board: filtered by ProgramLog.Key on appearing, padded and
        /// pruned in GetData, and edited in place by DeleteData and UpdateDay before each rebuild.
        /// </summary>
        public List<WorkoutSchedule> ProgramLogWorkoutSchedules { get; set; }
        public ObservableCollection<WorkoutKanbanModel>
                            ProgramKanbanModels
        { get; set; }
        /// <summary>
        /// Replaced with a new collection on every GetData call, so columns never pile up across
        /// refreshes.
        /// </summary>
        public KanbanColumnCollection
                           KanbanColumns
        { get; set; }

        /// <summary>
        /// The navigation is kept for the loading dialog in GetExerciseChartAsync.
        /// </summary>
        public ProgramLogKanbanPageModel(INavigation navigation)
        {
            _navigation = navigation;
        }
        /// <summary>
        /// Each read returns a new Command that opens the template list; it does not set
        /// StartDateTimeSchedule, so a returned selection is only inserted if an earlier long tap
        /// on an empty day set that date.
        /// </summary>
        public Command AddWorkout
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PushPageModel<WorkoutTemplatesPageModel>(isAnimate: true);
                });
            }
        }

        /// <summary>
        /// Finds the schedule by the card's week and day rather than by its key, removes it from
        /// the list, deletes it by key and cancels its reminder. The board is rebuilt only after a
        /// successful delete.
        /// </summary>
        public override async Task<bool> DeleteData<T>(T DeletedItem)
        {
            bool deleted = false;
            ixvaTecDB ixvaTecDB = new ixvaTecDB(true);
            var deletedSchedule = DeletedItem as WorkoutKanbanModel;

                // FirstOrDefault takes the first schedule for that week and day; if none matches,
                // nothing is deleted and no refresh follows.
                var schedule = ProgramLogWorkoutSchedules.Where(s => s.WeekNo == deletedSchedule.WeekNo && s.DayNo == deletedSchedule.DayNo).FirstOrDefault();
                if (schedule != null)
                {
                    ProgramLogWorkoutSchedules.Remove(schedule);
                       // The reminder is cancelled only after the database delete succeeds and
                       // only when the schedule holds a positive notification id.
                       deleted = await ixvaTecDB.Delete<WorkoutSchedule>(schedule.Key,true);
                       if (deleted && schedule.NotificationId > 0)
                           CrossNotifications.Current.Cancel(schedule.NotificationId.Value, true);
                }
                if (deleted)
                {
                  await GetData();
                }
           
            return true;
        }
        /// <summary>
        /// Set to the tapped card's date in LongTapActions; ReverseInit inserts returned workouts
        /// only when it holds a value.
        /// </summary>
        public DateTime? StartDateTimeSchedule { get; set; }
        /// <summary>
        /// Reacts only when the page that closes hands back a List&lt;Workout&gt;; any other return
        /// data is passed to the base class and otherwise ignored.
        /// </summary>
        public async override void ReverseInit(object returndData)
        {
            base.ReverseInit(returndData);
            if (returndData is List<Workout>)
            {
                var selectedIxvaTecs = returndData as List<Workout>;
                // Each workout is wrapped alone, with Workout as the only property set.
                var selctedWorkout = selectedIxvaTecs?.Select(w => new WorkoutWithProgram() { Workout = w }).ToList();
                if (StartDateTimeSchedule != null)
                    await InsertProgramSchedules((DateTime)StartDateTimeSchedule, selctedWorkout);
            }
        }

        /// <summary>
        /// All given workouts are scheduled at the same StartDate and into the week and day of
        /// SelectedWorkoutKanbanModel, so LongTapActions must have set that model first. Each gets
        /// a reminder and a saved WorkoutSchedule, and the board is rebuilt at the end. Errors are
        /// reported rather than thrown, and the result is false if the last save or the refresh
        /// fails.
        /// </summary>
        public async Task<Boolean> InsertProgramSchedules(DateTime StartDate,List<WorkoutWithProgram> ScheduledWorkouts)
        {
            bool success = true;
            await Dialogs.ShowLoading(AppRes.CreatingPlan, null);
            try
            {
                var notificationDB = new AkavacheDB();
                if (ScheduledWorkouts?.Count > 0)
                {
                    // Carried from one loop pass to the next: SaveNotification receives the
                    // previous id and returns the new one, and if creating a reminder throws, the
                    // schedule keeps the id from the pass before.
                    int NotificationId = 0;
                    foreach (var workout in ScheduledWorkouts)
                    {
                        string body = AppRes.Week + " " + workout.WeekNo + " " + AppRes.Day + " " + workout.DayNo + " " + workout.Workout.name;
                        try
                        {
                            // The reminder fires three hours before the start, so a start at 18:00
                            // notifies at 15:00. Custom workouts (not read-only) are identified in
                            // the metadata by their Key, templates by their numeric id, and
                            // istemplate holds "1" or "0" to match.
                            Notification notification = new Notification
                            {
                                Date = StartDate.AddHours(-3),
                                Message = body,
                                Title = AppRes.WorkoutDayNotify,
                                ImageBig = workout.Workout?.imageurl ?? "icon.png",
                                Vibrate = true,
                                Metadata = new Dictionary<string, string>
                                    {
                                        { "workout",(!workout.Workout.IsReadOnly)?workout.Workout?.Key:workout.Workout?.id.ToString() },
                                        { "istemplate",(workout.Workout.IsReadOnly)?"1":"0" }
                                    }
                            };
                            // A failed reminder is only reported as a warning; the schedule below
                            // is still built and saved.
                            NotificationId = await NotificationComponent.SaveNotification(notificationDB, notification, NotificationId);

                        }
                        catch (Exception ex)
                        {
                            ExceptionComponent.Report(ex, "Notification create failed for program", this.GetType().Name, Severity.Warning);
                        }
                        // The key joins the workout name and the start date's text, so two
                        // workouts with the same name on the same start date give the same key.
                        // The entry lasts two hours from its start.
                        var ws = new WorkoutSchedule
                        {
                            Key = workout.Workout.name + "_" + StartDate.ToString(),
                            NotificationId = NotificationId,
                            programId = ProgramLog.ProgramId,
                            workoutid = workout.Workout.id,
                            color = "#FFA2C139",
                            StartTime = StartDate,
                            EndTime = StartDate.AddHours(2),
                            location = AppRes.Gym,
                            notes = body,
                            WorkoutKey = workout.Workout.Key,
                            isCustomWorkout = !workout.Workout.IsReadOnly,
                            ProgramLogKey = ProgramLog.Key,
                            DayNo = SelectedWorkoutKanbanModel.DayNo,
                            WeekNo = SelectedWorkoutKanbanModel.WeekNo,
                            repeated = false,
                            totalWeeks = ProgramLog.totalWeeks
                        };
                        // Each schedule is saved in its own try, so one failure is reported and
                        // the loop carries on with the next workout.
                        try
                        {
                            success = await notificationDB.Save(ws, ws.Key, true);
                        }
                        catch (Exception ex)
                        {
                            ExceptionComponent.Report(ex, "ScheduledWorkouts", ScheduledWorkouts, Severity.Warning);
                            success = false;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e, "ScheduledWorkouts", ScheduledWorkouts, Severity.Warning);
                success = false;
            }

            // The refresh runs even when the inserts failed, so the board shows whatever did get
            // saved.
            try
            {
                    await GetData();
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "ScheduledWorkouts", ScheduledWorkouts, Severity.Warning);
                success = false;
            }
            return success;
           
        }
        /// <summary>
        /// ChartCategories starts with the two fixed totals on every Init; GetData later appends
        /// exercise names to it.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            if (initData != null)
            {
                if (initData is ProgramLog)
                {
                    ProgramLog = (ProgramLog)initData;
                }
            }
            // The two fixed entries double as the categories GetListStats charts from log totals
            // rather than from exercises.
            this.ChartCategories = new ObservableCollection<string>()
            {
                AppRes.WeightTotal,
                AppRes.TotalTime
            };
        }
        /// <summary>
        /// Loads every schedule and keeps the ones that belong to this log. With none left, the
        /// user is offered deleting the log, and the page closes only if they agree.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
			ixvaTecDB ixvaTecDB = new ixvaTecDB();
			var schedules = await ixvaTecDB.GetAllWorkoutSchedules();
			// ProgramLog must already be set by Init; if it is null, reading its Key throws here.
			this.ProgramLogWorkoutSchedules = schedules.Where(s => s.ProgramLogKey == this.ProgramLog.Key).ToList();
           if(ProgramLogWorkoutSchedules?.Count>0)
            {
                IsProgramLog = true;
                this.totalWeeks = ProgramLog.totalWeeks;
                await GetInitialData();
            }
            else
            {
                // The toast reports whether the delete succeeded, and the page is then popped
                // either way.
                if (await CoreMethods.DisplayAlert("", AppRes.NoProgramLog, AppRes.Delete, AppRes.Cancel))
                {
                    await ixvaTecDB.GetAllProgramLogs();
                    NotificationComponent.ShowToast(await ixvaTecDB.Delete<ProgramLog>(ProgramLog.Key, true) ? AppRes.Deleted : AppRes.DeleteFailed, false);
                    await CoreMethods.PopPageModel(false, true);
                }
            }
        }


        /// <summary>
        /// Rebuilds the board from ProgramLogWorkoutSchedules. Missing days are first filled with
        /// placeholders, workouts are loaded for the real entries, and entries with neither a
        /// workout nor a log are removed. Columns and cards are then rebuilt and the bound
        /// properties raised.
        /// </summary>
        public override async Task GetData()
        {
            ixvaTecDB ixvaTecDB = new ixvaTecDB(true);
            if (ProgramLogWorkoutSchedules?.Count > 0)
            {
                // The running date starts at the first list entry's start time, not at the
                // earliest one.
                var initWorkoutSchedule = ProgramLogWorkoutSchedules.Select(p => p.StartTime).First();
                for (int WeekNo = 1; WeekNo <= totalWeeks; WeekNo++)
                {
                    for (int DayNo = 1; DayNo <= 7; DayNo++)
                    {
                        // Each week and day pair may appear at most once; a second match makes
                        // SingleOrDefault throw.
                        var workoutSchedule = ProgramLogWorkoutSchedules.Where(p => p.DayNo == DayNo && p.WeekNo == WeekNo).SingleOrDefault();
                        if (workoutSchedule == null)
                        {
                            // A missing day gets the day after the last date seen. With Day 1 at
                            // S, missing Days 2 and 3 get S+1 and S+2; a scheduled Day 4 at S+5
                            // resets the running date, so a missing Day 5 gets S+6.
                            initWorkoutSchedule = initWorkoutSchedule.AddDays(1);
                            ProgramLogWorkoutSchedules.Add(GetEmptyTempleteSchedule(DayNo, WeekNo, initWorkoutSchedule));
                        }
                        else
                        {
                            initWorkoutSchedule = workoutSchedule.StartTime;
                        }
                    }
                }
            }
            else
            {
                for (int WeekNo = 1; WeekNo <= totalWeeks; WeekNo++)
                {
                    for (int DayNo = 1; DayNo <= 7; DayNo++)
                    {
                        // With no schedules, every day of every week gets a placeholder dated now.
                        ProgramLogWorkoutSchedules?.Add(GetEmptyTempleteSchedule(DayNo, WeekNo, DateTime.Now));
                    }
                }
            }
            // Real entries have a template id or a custom key; workouts are fetched only for those
            // whose workout is not loaded yet, by key for custom ones and by id otherwise.
            var actualWorkouSchedules = ProgramLogWorkoutSchedules.Where(w => (w.workoutid > 0 || w.WorkoutKey?.Length > 0));
            foreach(var actualWorkouSchedule in actualWorkouSchedules)
            {
                if(actualWorkouSchedule.workout==null)
                {
                    if(actualWorkouSchedule.isCustomWorkout)
                    {
                        actualWorkouSchedule.workout = await ixvaTecDB.GetWorkoutByKey(actualWorkouSchedule.WorkoutKey);
                    }
                    else
                        actualWorkouSchedule.workout = await ixvaTecDB.GetWorkoutByIdAsync(actualWorkouSchedule.workoutid);
                }
                // Each exercise of a loaded workout becomes a chart category, and the Contains
                // check keeps repeated refreshes from adding duplicates.
                if(actualWorkouSchedule.workout?.workoutExerciseMappings?.Count>0)
                {
                    foreach(var exercisemapping in actualWorkouSchedule.workout.workoutExerciseMappings)
                    {
                        if (!this.ChartCategories.Contains(exercisemapping.exercise.name))
                            this.ChartCategories.Add(exercisemapping.exercise.name);
                    }
                }
            }
            // Entries with no loaded workout and no workout log key, including placeholders whose
            // workout could not be found, are dropped from the list and deleted from the database
            // by key.
            var emptySchedules
                = ProgramLogWorkoutSchedules
                .Where(p => p.workout == null && string.IsNullOrWhiteSpace(p.WorkoutLogKey)).ToList();
            if (emptySchedules?.Count > 0)
            {
                foreach (var workoutHistoryItem in emptySchedules)
                {
                    ProgramLogWorkoutSchedules.Remove(workoutHistoryItem);
                    await ixvaTecDB.Delete<WorkoutSchedule>(workoutHistoryItem.Key,true);
                }
            }
            ProgramLogWorkoutSchedules
               .Where(p => !string.IsNullOrWhiteSpace(p.WorkoutLogKey)).ToList();
            if (emptySchedules?.Count > 0)
            {
                foreach (var workoutHistoryItem in emptySchedules)
                {
                    ProgramLogWorkoutSchedules.Remove(workoutHistoryItem);
                    await ixvaTecDB.Delete<WorkoutSchedule>(workoutHistoryItem.Key,true);
                }
            }
            // Columns are built before the cards, one per week, so every card's Category text
            // finds its column.
            KanbanColumns = new KanbanColumnCollection();
            List<WorkoutKanbanModel> programKanbanModels = new List<WorkoutKanbanModel>();
            int i = 0;
            for (int k = 1; k <= totalWeeks; k++)
            {

                getKanbanColumns(k);
            }
            // Because the second OrderBy replaces the first as the main sort and the sort is
            // stable, cards come out ordered by day number, with ties kept in week order; card IDs
            // run 1, 2, 3 in that order.
            foreach (WorkoutSchedule item in ProgramLogWorkoutSchedules.OrderBy(p => p.WeekNo).OrderBy(p => p.DayNo))
            {
                i++;
                WorkoutKanbanModel ProgramKanbanModel = GetKanbanModel(i, item);
                if (ProgramKanbanModel != null)
                    programKanbanModels.Add(ProgramKanbanModel);
            }
            // The title comes from the program log, and the properties are raised by name because
            // they are plain auto-properties.
            Title = ProgramLog.name;
            RaisePropertyChanged("Title");
            RaisePropertyChanged("KanbanColumns");
            ProgramKanbanModels = new ObservableCollection<WorkoutKanbanModel>(programKanbanModels);
            RaisePropertyChanged("ProgramKanbanModels");
            RaisePropertyChanged("ChartCategories");
        }
        /// <summary>
        /// Column i takes the category text "Week i" built from AppRes.Week, matching the Category
        /// that GetKanbanModel gives cards of week i.
        /// </summary>
        void getKanbanColumns(int i)
        {
            KanbanColumns.Add(new KanbanColumn(){
                AllowDrag = IsProgramLog || Program.isCustom,
                AllowDrop = IsProgramLog || Program.isCustom,
                    Categories = new List<object>() { AppRes.Week+" "+(i).ToString() },
                    Title = AppRes.Week + " " + (i).ToString()});
        }
        /// <summary>
        /// Maps one schedule to a card and returns null when mapping throws; GetData then leaves
        /// that schedule off the board.
        /// </summary>
        WorkoutKanbanModel GetKanbanModel(int id, WorkoutSchedule programLogWorkoutSchedule)
        {
            try
            {
                // A card that is not a rest day reads workout.name directly, so a missing workout
                // throws and ends in the catch below. The image falls back from the rest day
                // image, to the workout image, to an embedded dumbbell icon, and the color falls
                // back from the preferred setting to a fixed hex value.
                return new WorkoutKanbanModel()
                {
                    ID = id,
                    Title = (programLogWorkoutSchedule.IsRestDay?AppRes.RestDay:AppRes.Day+" "+programLogWorkoutSchedule.DayNo+"-"+programLogWorkoutSchedule.workout.name),
                    ImageURL = (programLogWorkoutSchedule.IsRestDay)?programLogWorkoutSchedule.ImagePath:(programLogWorkoutSchedule.workout?.imageurl!=null)?
                              programLogWorkoutSchedule.workout.imageurl: "resource://Fitness.Shared.Images.Icons.dumbbell_dark.svg?assembly=Fitness.Shared",
                    Category = AppRes.Week+" "+programLogWorkoutSchedule.WeekNo,
                    Description = programLogWorkoutSchedule.IsRestDay ? null : AppRes.TotalTime + ":" + programLogWorkoutSchedule.workout?.totalTime + " " + AppRes.Sets + ":" + programLogWorkoutSchedule.workout?.totalSets,
                    Tags = programLogWorkoutSchedule.IsRestDay || programLogWorkoutSchedule.workout == null? null:new String[] { WorkoutPropsComponent.GetLevelName(programLogWorkoutSchedule.workout.LevelId) },
                    WorkoutId = programLogWorkoutSchedule.workoutid,
                    WorkoutKey = programLogWorkoutSchedule.WorkoutKey,
                    IsCustomWorkout = programLogWorkoutSchedule.isCustomWorkout,
                    ColorKey = programLogWorkoutSchedule.IsRestDay ? null : Fitness.Shared.Helpers.Settings.PreferredColor !=null? Fitness.Shared.Helpers.Settings.PreferredColor: "#2196F3",
                    WorkoutScheduleKey = programLogWorkoutSchedule.Key,
                    IsCompleted = programLogWorkoutSchedule.IsCompleted,
                    WorkoutLogKey = programLogWorkoutSchedule.WorkoutLogKey,
                    WorkoutDate = programLogWorkoutSchedule.StartTime.Date,
                    DayNo = programLogWorkoutSchedule.DayNo,
                    WeekNo = programLogWorkoutSchedule.WeekNo

                };
            }
            catch (Exception ex)
            {
                // The failing schedule is sent with the report, so the cause can be traced to its
                // data.
                ExceptionComponent.Report(ex, "ProgramLogWorkoutSchedule", programLogWorkoutSchedule, Severity.Warning);
                return null;
            }
           
        }
        /// <summary>
        /// Remembers the last long-tapped card; InsertProgramSchedules takes its week and day for
        /// the workouts it adds.
        /// </summary>
        public WorkoutKanbanModel SelectedWorkoutKanbanModel { get; set; }

        /// <summary>
        /// Cards that carry a workout id, a workout key or a log key get a Details and Delete
        /// sheet; empty days get a sheet that opens one of two workout lists. The action sheet
        /// answer is compared with the same upper-cased resource strings that built it.
        /// </summary>
        internal async Task LongTapActions(WorkoutKanbanModel selectedItem)
        {
            try
            {
                // Stored before any sheet is shown, so a later return to ReverseInit knows which
                // day to fill.
                SelectedWorkoutKanbanModel = selectedItem;
                if(selectedItem.WorkoutId>0 || !string.IsNullOrWhiteSpace(selectedItem.WorkoutKey) 
                    || !string.IsNullOrWhiteSpace(selectedItem.WorkoutLogKey))
                {
                    var workoutActionSheetOptions = new List<string>()
                {
                    AppRes.Details.ToUpper(),
                    AppRes.Delete.ToUpper(),
                };
                    // Track Now is offered only when the card has no workout log yet.
                    if(selectedItem.WorkoutLogKey==null)
                        workoutActionSheetOptions.Add(AppRes.TrackNow.ToUpper());
                    var action = await CoreMethods.DisplayActionSheet(AppRes.SelectAction + ":", AppRes.Cancel, null, workoutActionSheetOptions.ToArray());
                    if (action == AppRes.Delete.ToUpper())
                    {
                        await this.DeleteClick(selectedItem);
                    }
                    else if (action == AppRes.Details.ToUpper())
                    {
                        await ShowWorkout(selectedItem);
                    }
                    else if (action == AppRes.TrackNow.ToUpper())
                    {
                        await TrackWorkout(selectedItem, ProgramLog.Key);
                    }
                }
                else
                {
                    // This branch is for empty days: the picked workouts arrive later through
                    // ReverseInit.
                    var workoutActionSheetOptions = new List<string>()
                {
                    AppRes.TemplateWorkouts,
                    AppRes.IxvaTecs
                };
                    var action = await CoreMethods.DisplayActionSheet(AppRes.ScheduleMessageTitle, AppRes.Cancel, null, workoutActionSheetOptions.ToArray());
                    // The date is recorded after the sheet closes, whatever the user picked,
                    // including Cancel.
                    this.StartDateTimeSchedule = selectedItem.WorkoutDate;
                    if (action == AppRes.TemplateWorkouts)
                    {
                        await CoreMethods.PushPageModel<WorkoutTemplatesPageModel>(isAnimate: true);
                    }
                    else if (action == AppRes.IxvaTecs)
                    {
                        await CoreMethods.PushPageModel<WorkoutListPageModel>(isAnimate: true);
                    }
                }
                
                EventComponent.TrackEvent("KanbanLogItemTapped", "SelectedItem", selectedItem.Title);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "ProgramWorkoutMapping", selectedItem, Severity.Warning);
            }
        }
        /// <summary>
        /// Moves a card within its week: the week's schedules are sorted by day, the source item is
        /// moved to the target index, and every entry is then given consecutive dates and days and
        /// saved. Indexes outside the list throw and are reported.
        /// </summary>
        public async Task UpdateDay(WorkoutKanbanModel ProgramKanbanModel, int TargetIndex, int SourceIndex)
        {
            ixvaTecDB ixvaTecDB = new ixvaTecDB(true);
            try
            {
                EventComponent.TrackEvent("KanbanLog_UpdateDay", "SelectedItem", ProgramKanbanModel.Title);
                // SourceIndex and TargetIndex count positions in this day-ordered list, not day
                // numbers.
                var weekschedules = ProgramLogWorkoutSchedules.Where(p => p.WeekNo == ProgramKanbanModel.WeekNo).OrderBy(p=>p.DayNo).ToList();
                if (weekschedules?.Count>0)
                {
                    // Moving index 0 to 2 turns A, B, C, D into B, C, A, D.
                    var source = weekschedules[SourceIndex];
                    weekschedules.RemoveAt(SourceIndex);
                    weekschedules.Insert(TargetIndex, source);
                    int i = 0;
                    // Start and end minimums are taken separately, and entry i gets each plus i
                    // days, so B, C, A and D above land on the first four dates of the week.
                    var starttimeFirstDay = weekschedules.Min(s => s.StartTime);
                    var endtimeFirstDay = weekschedules.Min(s => s.EndTime);

                    // Day numbers become 1, 2, 3 and so on in list order, so any gaps between days
                    // are closed up.
                    foreach (var workoutSchedule in weekschedules)
                    {
                        workoutSchedule.StartTime = starttimeFirstDay.AddDays(i);
                        workoutSchedule.EndTime = endtimeFirstDay.AddDays(i);
                        i++;
                        workoutSchedule.DayNo = i;
                        await ixvaTecDB.Save<WorkoutSchedule>(workoutSchedule, workoutSchedule.Key, true);
                        // The reminder moves with its day, 3 hours before the new start.
                        if (workoutSchedule.NotificationId > 0)
                            await CrossNotifications.Current.Send(new Notification { Id = workoutSchedule.NotificationId, Date = workoutSchedule.StartTime.DateTime.AddHours(-3), Message = workoutSchedule.notes, Title = AppRes.WorkoutDayNotify, Vibrate = true });
                    }
                    await GetData();
                }
            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e, "ProgramKanbanModel", ProgramKanbanModel, Severity.Warning);
            }
            

        }


        /// <summary>
        /// A workout log key wins over the workout itself and opens the log; otherwise custom
        /// workouts open by key and templates by id, each on its own page.
        /// </summary>
        async Task ShowWorkout(WorkoutKanbanModel ProgramKanbanModel)
        {
            Workout workout = null;
            ixvaTecDB ixvaTecDB = new ixvaTecDB();
            if(ProgramKanbanModel.WorkoutId > 0 || !string.IsNullOrWhiteSpace(ProgramKanbanModel.WorkoutKey) 
                || !string.IsNullOrWhiteSpace(ProgramKanbanModel.WorkoutLogKey))
            {
                DayToEdit = 0;
                // If no log has that key, nothing opens; more than one log with that key makes
                // SingleOrDefault throw.
                if (!string.IsNullOrWhiteSpace(ProgramKanbanModel.WorkoutLogKey))
                {
                    var workoutlog = (await ixvaTecDB.GetAllWorkoutLogs())
                                    .Where(w => w.Key == ProgramKanbanModel.WorkoutLogKey).SingleOrDefault();
                    if (workoutlog != null) 
                        await CoreMethods.PushPageModel<WorkoutLogPageModel>(workoutlog, false, true);
                    else
                        return;
                }
                else if(ProgramKanbanModel.IsCustomWorkout)
                {
                    // Custom workouts are stored under a key, so they open on the editable workout
                    // page.
                    workout = await ixvaTecDB.GetWorkoutByKey(ProgramKanbanModel.WorkoutKey);
                    await CoreMethods.PushPageModel<WorkoutPageModel>(workout, false, true);
                }
                else
                {
                    // Template workouts are looked up by numeric id and shown on the template
                    // page.
                    workout = await ixvaTecDB.GetWorkoutByIdAsync(ProgramKanbanModel.WorkoutId);
                    await CoreMethods.PushPageModel<WorkoutTemplatePageModel>(workout, false, true);
                }
            }
        }
        /// <summary>
        /// The loading dialog stays up for the whole query and closes when the using block ends;
        /// the points are rebuilt from an empty collection on each call.
        /// </summary>
        public override async Task GetExerciseChartAsync(string chartName)
        {
            using (await Dialogs.Create(AppRes.Loading, _navigation))
            {
                ixvaTecDB ixvaTecDB = new ixvaTecDB();
                NumericMonthStats = new ObservableCollection<ChartDataPoint>();
                await GetListStats(ixvaTecDB);
            }
        }
        /// <summary>
        /// Chooses this log's workout logs for the selected category, plots one point per positive
        /// value, and grows the axis maximum to fit. The two fixed categories use the five newest
        /// logs; an exercise category uses every log of this program that contains that exercise.
        /// </summary>
        private async Task GetListStats(ixvaTecDB ixvaTecDB)
        {
            var workoutlogs = await ixvaTecDB.GetAllWorkoutLogs();
            ChartTitle = "";
            // Comparing against the resource strings is the only way the chart mode is picked;
            // every other value is treated as an exercise name.
            if (SelectedChartCategory == AppRes.WeightTotal||
                SelectedChartCategory == AppRes.TotalTime)
            {
                WorkoutLogsChart = workoutlogs
                    .Where(c => c.ProgramLogKey == ProgramLog.Key)
                    .OrderByDescending(w => w.DateCreatedLocal)
                    .Take(5)
                    .ToList();
            }
            else
            {
                // Matching is by exact exercise name, the same text GetData added to
                // ChartCategories.
                WorkoutLogsChart = workoutlogs
                    .Where(w => w.ProgramLogKey == ProgramLog.Key
                    && w.workoutLogExerciseMappings.Any(e => e.exercise.name == SelectedChartCategory))
                    .ToList();
            }
            // Oldest first, as plotted, so a tapped point's index finds its log.
            WorkoutLogsChart = WorkoutLogsChart.OrderBy(w => w.DateCreatedLocal).ToList();
            if (WorkoutLogsChart?.Count > 0)
            {
    
                // ChartTitle and the axis title are set only while a log is processed, so with no
                // logs the title stays empty.
                foreach (var workoutLog in WorkoutLogsChart.OrderBy(w => w.DateCreatedLocal))
                {
                    double y1ChartWithWeights;
                    if (SelectedChartCategory
                                == AppRes.WeightTotal)
                    {
                        ChartTitle = AppRes.DiagramTotalWeight;
                        // Unit system 1 labels the axis in kilograms; any other value uses pounds.
                        NumericalAxisTitle
                            = AkavacheDB.UserPreferences.UnitSystemId == 1
                                             ? AppRes.kgSign.ToUpper()
                                             : AppRes.lbsSign.ToUpper();
                        y1ChartWithWeights = 0;
                        y1ChartWithWeights = workoutLog.totalWeightLifted.Value;
                        if (y1ChartWithWeights > 0)
                        {
                            // NumericalAxisMax is only raised in this method, keeping 50 of
                            // headroom over the largest total weight.
                            if (NumericalAxisMax == null ||
                                y1ChartWithWeights + 50.00 > NumericalAxisMax)
                                NumericalAxisMax = y1ChartWithWeights + 50.00;
                            NumericMonthStats.Add(new ChartDataPoint(workoutLog.DateCreatedLocal.Date, y1ChartWithWeights));

                        }
                    }
                    else
                    if (SelectedChartCategory
                                == AppRes.TotalTime)
                    {
                        ChartTitle = AppRes.DiagramTotalTime;
                        NumericalAxisTitle
                            = AppRes.minsFullName.ToUpper();
                        double y1ChartWithWeight = 0;
                        y1ChartWithWeight
                            = Convert.ToDouble(workoutLog.totalTime);
                        if (y1ChartWithWeight > 0)
                        {
                            if (NumericalAxisMax == null ||
                                y1ChartWithWeight + 30 > NumericalAxisMax)
                                NumericalAxisMax = y1ChartWithWeight + 30;
                            NumericMonthStats.Add(new ChartDataPoint(workoutLog.DateCreatedLocal.Date, y1ChartWithWeight));

                        }
                    }
                    else
                    {
                        ChartTitle = AppRes.BestSet;
                        var exercises = workoutLog.workoutLogExerciseMappings
                            .Where(e => e.exercise.name==SelectedChartCategory).ToList();
                        if (exercises?.Count > 0)
                        {
                            foreach (var exercisemapping in exercises)
                            {
                                // The heaviest set stands for each matching exercise, so every
                                // matching mapping needs at least one set or Single throws. A best
                                // set of 80 raises the maximum to 180, giving an interval of 36.
                                var sets = exercisemapping.WorkoutLogSetMappings
                                            .OrderByDescending(s => s.Weight)
                                            .Select(s => s)
                                            .Take(1).Single();
                                double y1Chart = 0;
                                y1Chart
                                        = sets.Weight;
                                // Zero and negative values add no point and do not move the axis;
                                // for time, 45 minutes gives a maximum of 75 and an interval of
                                // 15.
                                if (y1Chart > 0)
                                {
                                    if (NumericalAxisMax == null ||
                                        y1Chart + 100 > NumericalAxisMax)
                                        NumericalAxisMax = y1Chart + 100;
                                    NumericMonthStats.Add(new ChartDataPoint(workoutLog.DateCreatedLocal.Date, y1Chart));
                                }
                            }
                        }
                    }
                   
                    // Five axis steps: a maximum of 470 gives an interval of 94.
                    NumericalAxisInterval = NumericalAxisMax == null ? 0 : Math
                         .Round((double)NumericalAxisMax / 5.00, 0);
                }
            }

            // Raised once after the loop, so the chart redraws with the final axis values.
            RaisePropertyChanged("NumericalAxisTitle");
            RaisePropertyChanged("NumericalAxisMax");
            RaisePropertyChanged("NumericalAxisInterval");
            RaisePropertyChanged("NumericMonthStats");
        }
    }
}
