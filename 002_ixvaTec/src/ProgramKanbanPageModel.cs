/*
 * Shows a program's schedule as a kanban board with one column per week and seven day cards per
 * week. Drag, delete, copy-week and workout-picker results change Program.programWorkoutMappings
 * in place. Each change then saves the program and calls GetData, which rebuilds the cards and,
 * for custom programs, writes the rebuilt day grid back. DayToEdit and SelectedWorkoutKanbanModel
 * are set before a picker page is pushed and are read again in ReverseInit when the chosen
 * workouts come back. isLocked is recalculated from the program flag and purchase state on every
 * load and after returning from the purchase page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using ixvaTec.Database;
using ixvaTec.Helpers.Models;
using Syncfusion.SfKanban.XForms;
using Xamarin.Forms;

namespace ixvaTec
{
    public class ProgramKanbanPageModel : BaseProgramPageModel
    {
        /// <summary>
        /// Backing field for SelectedMeal; it is written only by that property's setter, and only
        /// with a non-null value.
        /// </summary>
        Fitness.Shared.Database.Model.ProgramWorkoutMapping selectedMeal;

        /// <summary>
        /// Set true for the duration of the save in ReverseInit and back to false right after it,
        /// whether the save succeeded or not.
        /// </summary>
        public bool NotSelected { get; set; }
        /// <summary>
        /// When true, choosing Edit on a non-rest day opens the workout itself instead of the
        /// replacement picker (see EditProgramWorkoutMapping).
        /// </summary>
        public bool IsSelectedProgram { get; set; }

        /// <summary>
        /// Replaced with a new collection at the end of each GetData run instead of being changed
        /// item by item, so a property change is raised after each replacement.
        /// </summary>
        public ObservableCollection<WorkoutKanbanModel> ProgramKanbanModels { get; set; }
        /// <summary>
        /// Each column's single category is the text "Week n", and it has to equal the Category
        /// that GetKanbanModel gives a card for that card to appear in the column.
        /// </summary>
        public KanbanColumnCollection KanbanColumns { get; set; }

        public ProgramWorkoutMapping SelectedMeal
        {
            get
            {
                return this.selectedMeal;
            }

            set
            {
                // A null assignment is ignored, so the last non-null selection stays in place when
                // the bound control clears its selection.
                if (value != null)
                {
                    this.selectedMeal = value;
                }
            }
        }

        public ProgramKanbanPageModel()
        {
        }

        /// <summary>
        /// The picker's result comes back through ReverseInit, which places the first returned
        /// workout at DayToEdit in the selected card's week.
        /// </summary>
        public Command AddWorkout => new Command(async () =>
        {
            await CoreMethods.PushPageModel<WorkoutTemplatesPageModel>(true);
        });

        /// <summary>
        /// Shows a single toast with the sync result; PushToAzure is awaited before the message is
        /// chosen.
        /// </summary>
        public Command PushAzureDB => new Command(async () =>
        {
            NotificationComponent.ShowToast(await PushToAzure(Program) ? AppRes.SyncSuccess : AppRes.SyncFailed);
        });

        /// <summary>
        /// Removes the mapping whose day and week match the card, saves, and reloads on success.
        /// Because GetData rebuilds every week from empty placeholders, the freed slot comes back
        /// as an empty day and, for custom programs, is saved that way. Returns true whatever the
        /// save result.
        /// </summary>
        public override async Task<bool> DeleteData<T>(T deletedItem)
        {
            ixvaTecDB ixvaTecDB = new ixvaTecDB(true);
            WorkoutKanbanModel workoutKanbanModel = deletedItem as WorkoutKanbanModel;
            // SingleOrDefault returns null when no mapping matches, and List.Remove(null) then
            // just returns false; it throws if two mappings share the same day and week.
            ProgramWorkoutMapping selected = Program.programWorkoutMappings.SingleOrDefault(p => p.DayNo == workoutKanbanModel.DayNo && p.WeekNo == workoutKanbanModel.WeekNo);
            Program.programWorkoutMappings.Remove(selected);
            if (await ixvaTecDB.SaveAsync(Program, Program.Key))
            {
                await GetData();
            }

            return true;
        }

        /// <summary>
        /// Handles the two kinds of returned data: a list of workouts from a picker page and a
        /// BuyProRQ from the purchase page. Because the method is async void, the outer catch
        /// reports failures from either branch.
        /// </summary>
        public override async void ReverseInit(object returndData)
        {
            base.ReverseInit(returndData);
            try
            {
                //Load Workout.
                if (returndData != null && returndData is List<Workout> templateWorkouts)
                {
                    if (Program.isCustom)
                    {
                        // Only the first returned workout is used; an empty list ends the method
                        // with nothing changed.
                        Workout = templateWorkouts?.Count > 0 ? templateWorkouts[0] : null;

                        if (Workout == null) return;

                        ixvaTecDB ixvaTecDB = new ixvaTecDB(false);
                        // The slot is given by DayToEdit and the week of
                        // SelectedWorkoutKanbanModel, both set in LongTapActions or
                        // EditProgramWorkoutMapping before the picker was pushed.
                        ProgramWorkoutMapping programWorkoutMapping = new ProgramWorkoutMapping
                        {
                            program = Program,
                            workout = Workout,
                            IsRestDay = false,
                            DayNo = DayToEdit,
                            Programid = Program.id,
                            ProgramKey = Program.Key,
                            Workoutid = Workout.id,
                            WorkoutKey = Workout.Key,
                            IsCustomWorkout = !Workout.IsReadOnly,
                            WeekNo = SelectedWorkoutKanbanModel.WeekNo
                        };
                        // Any existing mapping for the same week and day is removed first, so the
                        // new mapping replaces that slot instead of adding a second entry for it.
                        Fitness.Shared.Database.Model.ProgramWorkoutMapping selected = Program.programWorkoutMappings.SingleOrDefault(p => p.WeekNo == SelectedWorkoutKanbanModel.WeekNo && p.DayNo == DayToEdit);
                        Program.programWorkoutMappings.Remove(selected);
                        Program.programWorkoutMappings.Add(programWorkoutMapping);
                        // A null count is treated as zero, so the first added workout gives 1 and
                        // each later one adds 1.
                        Program.averageDaysPerWeek = Program.averageDaysPerWeek == null ? 1 : Program.averageDaysPerWeek + 1;
                        programWorkoutMapping.ImagePath = "muscular_system_front.png";
                        NotSelected = true;
                        var isSuccess = await ixvaTecDB.SaveAsync(Program, Program.Key);
                        NotSelected = false;
                        if (!isSuccess)
                        {
                            NotificationComponent.ShowToast(AppRes.SaveFailed);
                            return;
                        }
                        // The reload runs only after a successful save; a failed save shows its
                        // toast and returns before this point.
                        await GetData();
                        NotificationComponent.ShowToast(AppRes.Saved);
                    }
                }
                // Returning from the purchase page unlocks the program when a purchase record is
                // found for its id, or failing that when the app is not the free version or the
                // user is subscribed. Otherwise isLocked keeps its current value.
                if (returndData != null && returndData is BuyProRQ buyProRQ)
                {
                    try
                    {
                        if (await new ixvaTecDB(false).FindProgramPurchase(Program.id))
                        {
                            isLocked = false;
                            RaisePropertyChanged(nameof(isLocked));
                        }
                        else if (!Settings.IsFreeVersion || Settings.IsSubscribed)
                        {
                            isLocked = false;
                            RaisePropertyChanged(nameof(isLocked));
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionComponent.Report(ex, nameof(Program), Program);
                    }
                }
            }
            catch(Exception ex)
            {
                ExceptionComponent.Report(ex, "returndata", returndData);
            }
        }

        /// <summary>
        /// Program is replaced only when initData is a Program; any other value keeps the current
        /// one before GetInitialData runs.
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);
            AssignButton = true;
            if (initData is Fitness.Shared.Database.Model.Program lProgram)
            {
                Program = lProgram;
            }

            await GetInitialData();
        }

        public override void GetLoggedIn()
        {
            // Only custom programs count as logged in, so a non-custom program gives false even
            // when the user is signed in.
            IsLoggedIn = Settings.IsLoggedIn && Program != null && Program.isCustom;
        }
        public Command BuyProgramClick => new Command(async () =>
        {
            // The BuyProRQ carries the program and its in-app purchase id, and it is the object
            // ReverseInit checks for when this page is returned to.
            await CoreMethods.PushPageModel<BuyProPageModel>(new BuyProRQ() { productid = Program.IAPid, lblTrialMessageVisible = true, BuyWorkoutText = AppRes.BuyProgram, Title = null, program = Program }, true,true);
        });

        public bool isLocked { get; set; }

        /// <summary>
        /// Builds a grid of 7 placeholder days for every week, overlays the stored mappings that
        /// have a workout, then turns each slot into a card. For custom programs it saves the full
        /// grid as the program's mapping list. The cards are published after the try block, so
        /// cards built before a failure are still shown.
        /// </summary>
        public override async Task GetData()
        {
            List<WorkoutKanbanModel> programKanbanModelList = new List<WorkoutKanbanModel>();
            Title = Program.name;
            RaisePropertyChanged(nameof(Title));
            try
            {
                ixvaTecDB db = new ixvaTecDB(true);

                if (Program.isCustom)
                {
                    isLocked = false;
                }
                else
                {
                    // A non-custom program is locked only when its isLocked flag is true (null
                    // counts as false) and no purchase is found for its id.
                    isLocked = (Program.isLocked ?? false) && await db.GetProgramPurchase(Program.id) == false;
                }

                RaisePropertyChanged(nameof(isLocked));

                List<ProgramWorkoutMapping> allProgramWorkoutMappings = new List<ProgramWorkoutMapping>();

                KanbanColumns = new KanbanColumnCollection();
                // For example, totalWeeks 4 gives four columns titled "Week 1" to "Week 4", each
                // draggable only for custom programs.
                for (int weekCounter = 1; weekCounter <= Program.totalWeeks; weekCounter++)
                {
                    KanbanColumns.Add(new KanbanColumn { AllowDrag = Program.isCustom, AllowDrop = Program.isCustom , Categories = new List<object>() { AppRes.Week + " " + weekCounter.ToString() }, Title = AppRes.Week + " " + weekCounter.ToString() });
                }
                RaisePropertyChanged(nameof(KanbanColumns));
                RaisePropertyChanged(nameof(ProgramKanbanModels));
                
                // With 4 weeks this adds 28 placeholder days, numbered 1 to 7 in each week.
                for (int w = 1; w <= Program.totalWeeks; w++)
                {
                    for (int i = 1; i <= 7; i++)
                    {
                        allProgramWorkoutMappings.Add(GetEmptyTemplete(i, w));
                    }
                }

                if (Program.programWorkoutMappings?.Count > 0)
                {
                    int totalSelectedWeek = 1;
                    // Fewer than seven stored mappings are treated as a one-week pattern and
                    // repeated in every week. For example, 3 mappings and 4 weeks put each
                    // mapping's day into weeks 1 to 4. With seven or more, each mapping stays at
                    // its own week and day.
                    if (Program.programWorkoutMappings.Count < 7)
                    {
                        totalSelectedWeek = Program.totalWeeks;
                    }

                    foreach (var programWorkoutMapping in Program.programWorkoutMappings)
                    {
                        // Only mappings with a workout id or key are copied in; the rest leave
                        // their placeholder in place.
                        if (programWorkoutMapping.Workoutid > 0 || programWorkoutMapping.WorkoutKey != null)
                        {
                            if (totalSelectedWeek == 1)
                            {
                                // Removing before adding keeps a single entry for this week and
                                // day.
                                allProgramWorkoutMappings.RemoveAll(p => p.WeekNo == programWorkoutMapping.WeekNo && p.DayNo == programWorkoutMapping.DayNo);
                                allProgramWorkoutMappings.Add(GetProgramWorkoutMapping(programWorkoutMapping));
                            }
                            else
                            {
                                // Removes the day in every week, and the loop below then adds a
                                // copy for each week from 1 to totalWeeks.
                                allProgramWorkoutMappings.RemoveAll(p => p.DayNo == programWorkoutMapping.DayNo);
                                for (int weekCounter = 1; weekCounter <= totalSelectedWeek; weekCounter++)
                                {
                                    allProgramWorkoutMappings.Add(GetProgramWorkoutMapping(programWorkoutMapping, weekCounter));
                                }
                            }
                        }
                    }
                }

                // GroupBy orders the groups by where each week first appears in the list, and
                // replaced days are appended at the end, so week order can differ from week
                // number. Card placement still follows each card's Category, but the ids below
                // follow this order.
                var weeks = allProgramWorkoutMappings.GroupBy(p => p.WeekNo);

                int dayno = 1;
                // Id runs across all weeks, so every card gets its own id, while dayno restarts at
                // 1 for each week. The card's DayNo is therefore its position after sorting, and
                // its title still shows the mapping's own DayNo.
                int Id = 1;
                foreach (var week in weeks)
                {
                    dayno = 1;
                    foreach (var day in week.OrderBy(s=>s.DayNo))
                    {
                        day.id = Id;
                        WorkoutKanbanModel workoutKanbanModel = await GetKanbanModel(db, dayno, day);
                        // A null result means the card could not be built and was already
                        // reported; that day simply has no card.
                        if (workoutKanbanModel != null)
                        {
                            programKanbanModelList.Add(workoutKanbanModel);
                        }
                        Id++;
                        dayno++;
                    }
                }

                //save data only for custom programs
                if (Program.isCustom)
                {
                    // Once saved, a custom program holds seven entries per week, so on later loads
                    // it no longer meets the fewer-than-seven repeat rule.
                    Program.programWorkoutMappings = allProgramWorkoutMappings;
                    await db.Save(Program, Program.Key);
                }

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, nameof(Program), Program);
            }
            ProgramKanbanModels = new ObservableCollection<WorkoutKanbanModel>(programKanbanModelList);

            RaisePropertyChanged(nameof(ProgramKanbanModels));
        }

        /// <summary>
        /// Makes a shallow copy: the program and workout references are shared with the source. A
        /// non-null counter replaces the week number, which is how a pattern day is copied into
        /// each week.
        /// </summary>
        static private ProgramWorkoutMapping GetProgramWorkoutMapping(ProgramWorkoutMapping programWorkoutMapping, int? counter = null )
        {
            return new ProgramWorkoutMapping
            {
                WeekNo = counter ?? programWorkoutMapping.WeekNo,
                IsRestDay = programWorkoutMapping.IsRestDay,
                DayNo = programWorkoutMapping.DayNo,
                Programid = programWorkoutMapping.Programid,
                IsCustomWorkout = programWorkoutMapping.IsCustomWorkout,
                ProgramKey = programWorkoutMapping.ProgramKey,
                Workoutid = programWorkoutMapping.Workoutid,
                WorkoutKey = programWorkoutMapping.WorkoutKey,
                program = programWorkoutMapping.program,
                ImagePath = programWorkoutMapping.ImagePath,
                workout = programWorkoutMapping.workout
            };
        }

        /// <summary>
        /// Loads the workout when it is not attached yet, by key for custom workouts and by id
        /// otherwise. Rest days get a rest title and the mapping's image and no description, tags
        /// or colour. Any exception is reported and null is returned, so GetData leaves that day
        /// out.
        /// </summary>
        private async Task<WorkoutKanbanModel> GetKanbanModel(ixvaTecDB db, int dayNo, ProgramWorkoutMapping programWorkoutMapping)
        {
            try
            {
                if (programWorkoutMapping.workout == null)
                {
                    if (programWorkoutMapping.IsCustomWorkout)
                    {
                        programWorkoutMapping.workout = await db.GetWorkoutByKey(programWorkoutMapping.WorkoutKey);
                    }
                    else
                    {
                        programWorkoutMapping.workout = await db.GetWorkoutByIdAsync(programWorkoutMapping.Workoutid);
                    }
                }
                // Non-rest titles read "Day n - name", using the program's name in place of the
                // workout's name when the workout is marked program-only.
                return new WorkoutKanbanModel
                {
                    ID = programWorkoutMapping.id,
                    Title = programWorkoutMapping.IsRestDay ? AppRes.RestDay : AppRes.Day + " " + programWorkoutMapping.DayNo.ToString() + " - " + (programWorkoutMapping.workout.IsProgramOnly ? Program.name : programWorkoutMapping.workout.name),
                    ImageURL = programWorkoutMapping.IsRestDay ? programWorkoutMapping.ImagePath : (programWorkoutMapping.workout.imageurl != null ? programWorkoutMapping.workout.imageurl : "resource://Fitness.Shared.Images.Icons.dumbbell_dark.svg?assembly=Fitness.Shared"),
                    Category = AppRes.Week + " " + programWorkoutMapping.WeekNo.ToString(),
                    Description = programWorkoutMapping.IsRestDay ? null : (AppRes.TotalTime + " : " + programWorkoutMapping.workout.totalTime.ToString() + " " + AppRes.Sets + " : " + programWorkoutMapping.workout.totalSets.ToString()),
                    Tags = programWorkoutMapping.IsRestDay ? null : new string[] { WorkoutPropsComponent.GetLevelName(programWorkoutMapping.workout.LevelId) },
                    WorkoutId = programWorkoutMapping.Workoutid,
                    WorkoutKey = programWorkoutMapping.WorkoutKey,
                    IsCustomWorkout = programWorkoutMapping.IsCustomWorkout,
                    ColorKey = programWorkoutMapping.IsRestDay ? null : (Settings.PreferredColor != null ? Settings.PreferredColor : "#2196F3"),
                    DayNo = dayNo,
                    WeekNo = programWorkoutMapping.WeekNo
                };
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, nameof(ProgramWorkoutMapping), programWorkoutMapping);
                return null;
            }
        }

        /// <summary>
        /// Cards with a workout (by id or key) or a workout log get an action menu; empty cards let
        /// the user pick a workout, but only in custom programs. The analytics event at the end is
        /// skipped when an empty card in a non-custom program returns early.
        /// </summary>
        internal async Task LongTapActions(WorkoutKanbanModel selectedItem)
        {
            try
            {
                if (selectedItem == null)
                    return;

                SelectedWorkoutKanbanModel = selectedItem;
                if (selectedItem.WorkoutId > 0 || !string.IsNullOrWhiteSpace(selectedItem.WorkoutKey) || !string.IsNullOrWhiteSpace(selectedItem.WorkoutLogKey))
                {
                    List<string> actions = new List<string>() { AppRes.Details.ToUpper() };
                    // Track Now is offered only when the card has no workout log.
                    if (selectedItem.WorkoutLogKey == null)
                    {
                        actions.Add(AppRes.TrackNow.ToUpper());
                    }
                    // Delete, Copy Week and Edit are offered only in custom programs.
                    if (Program.isCustom)
                    {
                        actions.Add(AppRes.Delete.ToUpper());
                        actions.Add(AppRes.CopyWeek.ToUpper());
                        actions.Add(AppRes.Edit.ToUpper());
                    }
                    var response = await CoreMethods.DisplayActionSheet(AppRes.SelectAction + ":", AppRes.Cancel, null, actions.ToArray());
                    // The reply is matched against the same upper-cased labels used to build the
                    // menu, so both sides must use the same casing.
                    if (response == AppRes.Delete.ToUpper())
                    {
                        await DeleteClick(selectedItem);
                    }
                    else if (response == AppRes.Edit.ToUpper())
                    {
                        // Looked up with the card's positional DayNo, which equals the stored
                        // DayNo when days in a week are numbered 1 to n, as UpdateDay and GetData
                        // leave them.
                        ProgramWorkoutMapping programWorkoutMapping = Program.programWorkoutMappings.SingleOrDefault(p => p.DayNo == selectedItem.DayNo && p.WeekNo == selectedItem.WeekNo);
                        await EditProgramWorkoutMapping(programWorkoutMapping);
                    }
                    else if (response == AppRes.CopyWeek.ToUpper())
                    {
                        List<string> actions1 = new List<string>();
                        // Targets are the other weeks that have mappings, shown as "n Week" once
                        // each. The chosen text is turned back into a number by removing the Week
                        // word and trimming, so "3 Week" becomes "3".
                        actions1 = Program.programWorkoutMappings.Where(p=>p.WeekNo != selectedItem.WeekNo).Select(p => p.WeekNo.ToString() + " " + AppRes.Week).Distinct().ToList();
                        var response1 = await CoreMethods.DisplayActionSheet(AppRes.PasteToWeek + ":", AppRes.Cancel, null, actions1.ToArray());
                        if (response1 != null && response1 != AppRes.Cancel)
                        {
                            string weekNo = response1.Replace(AppRes.Week, string.Empty).Trim();
                            List<ProgramWorkoutMapping> pastedDays = Program.programWorkoutMappings.Where(p => p.WeekNo == selectedItem.WeekNo).ToList();
                            // Each day of the target week copies the workout, image and flags of
                            // the source-week day with the same DayNo. Target days with no match
                            // are left as they are.
                            foreach (ProgramWorkoutMapping pastedDay in Program.programWorkoutMappings.Where(p=>p.WeekNo == int.Parse(weekNo)))
                            {
                                ProgramWorkoutMapping selected = pastedDays.SingleOrDefault(c=>c.DayNo == pastedDay.DayNo);
                                if (selected != null)
                                {
                                    pastedDay.workout = selected.workout;
                                    pastedDay.Workoutid = selected.Workoutid;
                                    pastedDay.WorkoutKey = selected.WorkoutKey;
                                    pastedDay.ImagePath = selected.ImagePath;
                                    pastedDay.IsRestDay = selected.IsRestDay;
                                    pastedDay.IsCustomWorkout = selected.IsCustomWorkout;
                                }
                            }
                            // This save goes through AkavacheDB, unlike the other saves in this
                            // class, and the board reloads only if it succeeds.
                            AkavacheDB akavacheDB = new AkavacheDB();
                            if (await akavacheDB.SaveAsync(Program, Program.Key))
                            {
                                await GetData();
                            }
                        }
                    }
                    else if (response == AppRes.Details.ToUpper())
                    {
                        await ShowWorkout(selectedItem);
                    }
                    else if(response == AppRes.TrackNow.ToUpper())
                    {
                        await TrackWorkout(selectedItem);
                    }
                }
                else
                {
                    // An empty day in a non-custom program has no actions.
                    if (!Program.isCustom) return;

                    var response = await CoreMethods.DisplayActionSheet(AppRes.ScheduleMessageTitle, AppRes.Cancel, null, new string[2] { AppRes.TemplateWorkouts, AppRes.IxvaTecs });
                    // Set before the picker is pushed so that ReverseInit can place the chosen
                    // workout on this day.
                    DayToEdit = selectedItem.DayNo;
                    if (response == AppRes.TemplateWorkouts)
                    {
                        await CoreMethods.PushPageModel<WorkoutTemplatesPageModel>(true);
                    }
                    else if (response == AppRes.IxvaTecs)
                    {
                        await CoreMethods.PushPageModel<WorkoutListPageModel>(true);
                    }
                }
                EventComponent.TrackEvent("KanbanItemTapped", "SelectedItem", selectedItem.Title);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, nameof(ProgramWorkoutMapping), selectedItem);
            }
        }

        /// <summary>
        /// Moves a day within its week after a drag. It takes that week's mappings sorted by DayNo,
        /// moves the item at sourceIndex to targetIndex and renumbers the days from 1. For example,
        /// with days 1 to 7, source 0 and target 2, the first day becomes day 3, and the old days 2
        /// and 3 become days 1 and 2.
        /// </summary>
        public async Task UpdateDay(WorkoutKanbanModel programKanbanModel, int targetIndex, int sourceIndex)
        {
            ixvaTecDB database = null;
            try
            {
                EventComponent.TrackEvent("Kanban_UpdateDay", "SelectedItem", programKanbanModel.Title);
                database = new ixvaTecDB(true);
                // ToList copies the list but not the mappings, so the renumbering below changes
                // Program's own mappings, and those are what gets saved.
                if (this.Program?.programWorkoutMappings?.Where(p => p.WeekNo == programKanbanModel.WeekNo).OrderBy(p=>p.DayNo).ToList() is List<ProgramWorkoutMapping> programWorkoutMappings && programWorkoutMappings?.Count > 0)
                {
                    ProgramWorkoutMapping movingDay = programWorkoutMappings[sourceIndex];
                    programWorkoutMappings.RemoveAt(sourceIndex);
                    programWorkoutMappings.Insert(targetIndex, movingDay);
                    int counter = 1;
                    foreach(ProgramWorkoutMapping programWorkoutMapping in programWorkoutMappings)
                    {
                        programWorkoutMapping.DayNo = counter;
                        counter++;
                    }
                    if (await database.SaveAsync(this.Program, Program.Key))
                    {
                        await GetData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, new Dictionary<string, object> { { nameof(programKanbanModel), programKanbanModel }, { nameof(sourceIndex), sourceIndex }, { nameof(targetIndex), targetIndex }, { nameof(Program), Program } });
            }
        }

        /// <summary>
        /// Loads the workout fresh each time, by key for custom workouts and by id otherwise, and
        /// opens the matching page for that kind of workout.
        /// </summary>
        async Task ShowWorkout(WorkoutKanbanModel programKanbanModel)
        {
            try
            {
                ixvaTecDB ixvaTecDB = new ixvaTecDB(false);
                if (programKanbanModel.IsCustomWorkout)
                {
                    Workout workout = await ixvaTecDB.GetWorkoutByKey(programKanbanModel.WorkoutKey);
                    await CoreMethods.PushPageModel<WorkoutPageModel>(workout, false, true);
                }
                else
                {
                    Workout workout = await ixvaTecDB.GetWorkoutByIdAsync(programKanbanModel.WorkoutId);
                    await CoreMethods.PushPageModel<WorkoutTemplatePageModel>(workout, false, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, new Dictionary<string, object>() { { nameof(programKanbanModel), programKanbanModel } });
            }
        }

        /// <summary>
        /// Set on every long tap that has a card, and read by ReverseInit to choose the week that
        /// gets the picked workout.
        /// </summary>
        public WorkoutKanbanModel SelectedWorkoutKanbanModel { get; private set; }

        /// <summary>
        /// For a non-rest day when IsSelectedProgram is true, opens the day's workout directly.
        /// Otherwise it records the day in DayToEdit and offers the two pickers, whose result
        /// replaces the day through ReverseInit.
        /// </summary>
        async Task EditProgramWorkoutMapping(ProgramWorkoutMapping programWorkoutMapping)
        {
            if (!programWorkoutMapping.IsRestDay && IsSelectedProgram)
            {
                if (programWorkoutMapping.IsCustomWorkout)
                {
                    await CoreMethods.PushPageModel<WorkoutPageModel>(programWorkoutMapping.workout, false, true);
                }
                else
                {
                    await CoreMethods.PushPageModel<WorkoutTemplatePageModel>(programWorkoutMapping.workout, false, true);
                }
            }
            else
            {
                DayToEdit = programWorkoutMapping.DayNo;
                var actions = new string[] { AppRes.TemplateWorkouts, AppRes.IxvaTecs };
                var response = await CoreMethods.DisplayActionSheet(AppRes.SelectWorkout, AppRes.Cancel, null, actions);
                if (response == AppRes.TemplateWorkouts)
                {
                    await CoreMethods.PushPageModel<WorkoutTemplatesPageModel>(true);
                }
                else if (response == AppRes.IxvaTecs)
                {
                    await CoreMethods.PushPageModel<WorkoutListPageModel>(true);
                }
            }
        }
    }
}
