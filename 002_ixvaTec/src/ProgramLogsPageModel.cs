/*
 * Shows the locally stored program logs, lets the user search, open, delete, back up and restore
 * them, and starts tracking a new program. GetData reads every log from ixvaTecDB, newest first,
 * into AllProgramLogs and copies it into Programs, the bound list. FindAsync filters
 * AllProgramLogs into Programs, so AllProgramLogs keeps the full set while Programs holds only
 * what is shown. DeleteData removes a log from the store and from both lists. Selecting a log
 * routes it through ShowLog, whose target depends on which page model opened this one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using Fitness.Shared.Helpers.File;
using Fitness.Shared.Resx;
using ixvaTec.Database;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using static PopupEssentials.Dialogs;
using static ixvaTec.Components.LicenseComponent;

namespace ixvaTec
{
    public class ProgramLogsPageModel : BasePageModel
    {
        /// <summary>
        /// Backing field for SelectedProgram; it keeps the last non-null selection.
        /// </summary>
        private ProgramLog selectedProgram;

        public int SelectedIndex { get; set; }

        public int ProgramId { get; set; }

        /// <summary>
        /// The displayed, possibly filtered, list; it is replaced as a whole by GetData and
        /// FindAsync rather than edited in place.
        /// </summary>
        public ObservableCollection<ProgramLog> Programs { get; set; }

        /// <summary>
        /// The unfiltered list that searches run against, so clearing a search can restore every
        /// log.
        /// </summary>
        public List<ProgramLog> AllProgramLogs { get; set; }

        public ProgramLog SelectedProgram
        {
            get
            {
                return selectedProgram;
            }

            set
            {
                // A null value is ignored, so clearing the list selection neither navigates nor
                // forgets the last chosen log.
                if (value is not null)
                {
                    selectedProgram = value;
                    // Choosing a log triggers navigation at once through ShowLog.
                    ShowProgramLogCommand.Execute(selectedProgram);
                }
            }
        }

        public Command<ProgramLog> ShowProgramLogCommand
        {
            get
            {
                // The command argument is unused; ShowLog reads SelectedProgram instead, so the
                // setter must assign the field before executing the command.
                return new Command<ProgramLog>(async (ProgramLog selectedExercise) =>
                {
                    await ShowLog();
                });
            }
        }

        public Command ShowOnCalendar
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PushPageModel<SchedulePageModel>(true);
                });
            }
        }

        public Command BackupClicked
        {
            get
            {
                return new Command(async () =>
                {
                    // TotalCount is the currently displayed count, which is filtered when a search
                    // is active; when the check returns false the user is sent to the purchase
                    // page instead.
                    if (!await CheckIfTrialAndReturnMessage(TotalCount, PageType.pagename.ProgramLog))
                    {
                        await CoreMethods.PushPageModel<BuyProPageModel>(null, true, true);
                    }
                    else
                    {
                        // Only the displayed Programs are backed up, so an active search limits
                        // the backup to the matching logs.
                        if (Programs?.Count > 0)
                        {
                            if (await FileOperations.Backup(Programs, "ProgramLogs", CoreMethods))
                            {
                                NotificationComponent.ShowToast(AppRes.Backup + " " + AppRes.Saved, false);
                            }
                            else
                            {
                                NotificationComponent.ShowToast(AppRes.Backup + " " + AppRes.SaveFailed, false);
                            }
                        }
                        else
                        {
                            NotificationComponent.ShowToast(AppRes.NoProgramLog, false);
                        }
                    }
                });
            }
        }

        public Command RestoreClicked
        {
            get
            {
                return new Command(async () =>
                {
                    if (!await CheckIfTrialAndReturnMessage(TotalCount, PageType.pagename.ProgramLog))
                    {
                        await CoreMethods.PushPageModel<BuyProPageModel>(null, true, true);
                    }
                    else
                    {
                        // A null or empty result both end in the failure toast below.
                        List<ProgramLog> savedProgramLogs = await FileOperations.Restore<List<ProgramLog>>("ProgramLogs", CoreMethods);
                        if (savedProgramLogs?.Count > 0)
                        {
                            AkavacheDB db = new AkavacheDB();
                            foreach (var savedProgramLog in savedProgramLogs)
                            {
                                // Each restored log is saved under its own Key, one at a time and
                                // in file order.
                                await db.Save(savedProgramLog, savedProgramLog.Key);
                            }

                            // The page data is reloaded before the success toast appears.
                            await GetInitialData();
                            NotificationComponent.ShowToast(AppRes.Restore + " " + AppRes.Saved, false);
                        }
                        else
                        {
                            NotificationComponent.ShowToast(AppRes.Restore + " " + AppRes.SaveFailed, false);
                        }
                    }
                });
            }
        }

        private async Task ShowLog()
        {
            // When opened from the schedule page, the chosen log is returned wrapped in a one-item
            // list rather than pushed as a new page.
            if (PreviousPageModel is SchedulePageModel)
            {
                List<ProgramLog> logs = new List<ProgramLog>
                {
                    SelectedProgram
                };
                await CoreMethods.PopPageModel(logs, false, true);
            }
            else if (PreviousPageModel is ProgramKanbanPageModel)
            {
                // When opened from the kanban page, the log itself is returned without wrapping.
                await CoreMethods.PopPageModel(SelectedProgram, false, true);
            }
            else
            {
                // Otherwise, with no special caller, the log opens in its own kanban page.
                await CoreMethods.PushPageModel<ProgramLogKanbanPageModel>(SelectedProgram, false, true);
            }
        }

        public Command newProgramLogCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        EventComponent.TrackEvent("trackProgram_ProgramLogs");
                        string[] results = { AppRes.TrackFromProgramTemplates, AppRes.TrackFromPrograms };
                        // The sheet returns the chosen label, so comparing it against the same
                        // resource strings selects the branch; Cancel matches neither and does
                        // nothing.
                        string result = await CoreMethods.DisplayActionSheet(AppRes.SelectProgram + ":", AppRes.Cancel, null, results);
                        if (result == AppRes.TrackFromProgramTemplates)
                        {
                            await CoreMethods.PushPageModel<ProgramTemplateListPageModel>(true, false, true);
                        }
                        else if (result == AppRes.TrackFromPrograms)
                        {
                            await CoreMethods.PushPageModel<ProgramListPageModel>(true, false, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionComponent.Report(ex);
                    }
                });
            }
        }

        /// <summary>
        /// Keeps the supplied navigation and does not load any data.
        /// </summary>
        public ProgramLogsPageModel(INavigation navigation)
        {
            _navigation = navigation;
        }

        public ProgramLogsPageModel(bool isFreshmvvm = true)
        {
            if (!isFreshmvvm)
            {
                // The load starts in the background and is not awaited, so the constructor returns
                // before the data is present.
                Task.Run(() => GetInitialData());
            }
            // Navigation comes from the dependency service instead of a parameter.
            _navigation = DependencyService.Get<INavigation>();
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            SearchPlaceHolder = AppRes.SearchProgram;
        }

        public override async void ReverseInit(object returndData)
        {
            base.ReverseInit(returndData);
            // Only a returned Program is scheduled in the calendar; any other return value is
            // ignored.
            if (returndData is Program)
            {
                await ScheduleInCalendar(returndData);
            }
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            pagename = PageType.pagename.ProgramLogs;
            // Data is reloaded every time the view appears, so changes made on other pages show up
            // when the user comes back.
            await GetDataAndFilters(true, true);
        }

        public override Task FindAsync()
        {
            try
            {
                // Search is skipped while loading or before the first load, since AllProgramLogs
                // may not be ready yet.
                if (Programs is not null && !IsLoading)
                {
                    var searched = FullTextSearch(AllProgramLogs);
                    // A null search result keeps the previous Programs unchanged.
                    if (searched is not null)
                    {
                        Programs = new ObservableCollection<ProgramLog>(searched);
                    }
                    RaisePropertyChanged(nameof(Programs));
                    // For example, three matches set TotalCount to 3, and a null Programs gives 0.
                    TotalCount = Programs?.Count > 0 ? Programs.Count() : 0;
                    RaisePropertyChanged(nameof(TotalCount));
                }
            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e);
            }
            return Task.FromResult(true);
        }

        public override async Task<bool> DeleteData<T>(T DeletedItem)
        {
            var dialog = await Create(AppRes.Deleting, _navigation);
            // The deleting dialog is disposed when the method leaves, on both the success and the
            // exception path.
            using (dialog)
            {
                try
                {
                    ixvaTecDB cachedb = new ixvaTecDB(false);
                    // The cast yields null for anything that is not a ProgramLog, which then
                    // throws at the Key access and is reported.
                    ProgramLog deletedProgramLog = DeletedItem as ProgramLog;
                    if (await cachedb.Delete<ProgramLog>(deletedProgramLog.Key))
                    {
                        // The log is removed from both lists so that a later search does not bring
                        // back the deleted log.
                        AllProgramLogs?.Remove(deletedProgramLog);
                        Programs.Remove(deletedProgramLog);
                        RaisePropertyChanged(nameof(Programs));
                        TotalCount = Programs.Count();
                        RaisePropertyChanged(nameof(TotalCount));
                        // Schedules are cleaned up only for unfinished logs; those of completed
                        // logs stay.
                        if (!deletedProgramLog.IsCompleted)
                        {
                            var scedules = await cachedb.GetAllActiveWorkoutSchedules();
                            if (scedules?.Count > 0)
                            {
                                // For example, with log key K, every active schedule carrying K
                                // that is not completed is deleted, while completed schedules for
                                // K remain.
                                var filteredScedules = scedules.Where(s => s.ProgramLogKey == deletedProgramLog.Key && !s.IsCompleted).ToList();
                                if (filteredScedules?.Count > 0)
                                {
                                    foreach (var schedule in filteredScedules)
                                    {
                                        await cachedb.Delete<WorkoutSchedule>(schedule.Key);
                                    }
                                }
                            }
                        }
                    }
                    // The method returns true whenever no exception was caught, whatever Delete
                    // returned.
                    return true;
                }
                catch (Exception e)
                {
                    ExceptionComponent.Report(e);
                    // False comes only from an exception.
                    return false;
                }
            }
        }

        public override async Task GetData()
        {
            try
            {
                ixvaTecDB cachedb = new ixvaTecDB(false);
                // Null entries are dropped and the rest are sorted newest first by local creation
                // date.
                AllProgramLogs = (await cachedb.GetAllProgramLogs())?.Where(e => e != null)?.OrderByDescending(e => e.DateCreatedLocal)?.ToList();
                if (AllProgramLogs?.Count > 0)
                {
                    IsLabelVisible = false;
                    // Programs starts as a copy of AllProgramLogs, so later removals must touch
                    // both lists.
                    Programs = new ObservableCollection<ProgramLog>(AllProgramLogs);
                }
                else
                {
                    // With no logs, the info text shows, and Programs keeps whatever it held
                    // before.
                    InfoText = AppRes.InfoProgramLog;
                    IsLabelVisible = true;
                }

                RaisePropertyChanged(nameof(Programs));
                // Null or empty Programs yields a count of 0.
                TotalCount = Programs?.Count > 0 ? Programs.Count() : 0;
                RaisePropertyChanged(nameof(TotalCount));
            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e);
            }
        }
    }
}
