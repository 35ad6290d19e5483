/*
 * Lists locally stored programs for a page that serves two uses: editing, or picking a program for
 * a schedule. Init reads a bool that switches on schedule mode. Each time the view appears,
 * programs are loaded newest first, any missing DateModified is stamped and saved, and an
 * automatic sync runs. Choosing an item either routes it back for scheduling or opens the kanban
 * editor. Deleting removes the program from the cache and from both lists, then sends the deletion
 * to sync in the background. Backup first sends pending deletions, then syncs programs that have
 * workout mappings, then reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ixvaTec.Database;
using Xamarin.Forms;
using ixvaTec.Models.Sync;
using Fitness.Shared.Database.Model;
using FreshMvvm;
using Fitness.Shared.Resx;
using System.Collections.ObjectModel;
using Fitness.Shared.Helpers;
using PopupEssentials;
using Fitness.Shared.Components;
using System.Threading;
using ixvaTec.Database.Azure;
using ixvaTec.Components;
using Rg.Plugins.Popup.Pages;

namespace ixvaTec
{
    public class ProgramListPageModel : BaseProgramsPageModel
    {
        private Program selectedItem;
        public Program SelectedItem
        {
            get => selectedItem;
            set
            {
                // Null is ignored, so clearing the selection does nothing and the previous item is
                // kept.
                if (value != null)
                {
                    selectedItem = value;
                    if (this.IsSchedule)
                    {
                        // If the page came from the program logs page, the schedule command runs
                        // and this page is taken off the navigation stack. Otherwise it pops,
                        // handing the program back to the previous page model.
                        if (this.PreviousPageModel is ProgramLogsPageModel)
                        {
                            OnScheduleClick.Execute(this.selectedItem);
                            CoreMethods.RemoveFromNavigation<ProgramListPageModel>();
                        }
                        else
                        {
                            this.CoreMethods.PopPageModel(this.selectedItem, animate: true);
                        }
                    }
                    else
                    {
                        // Outside schedule mode, a selection opens the program in the kanban
                        // editor.
                        OnEditClick.Execute(this.selectedItem);
                    }
                }
            }
        }

        public Command OnEditClick
        {
            get
            {
                // Each read of this property builds a new Command.
                return new Command(async program =>
                {
                    await this.CoreMethods.PushPageModel<ProgramKanbanPageModel>(program, animate: true);
                });
            }
        }

        public Command NewProgramClick
        {
            get
            {
                return new Command(async () =>
                {
                    // The trial check gets the current program count. A false result sends the
                    // user to the buy-pro page, and a true result opens the new-program popup.
                    if (!await LicenseComponent.CheckIfTrialAndReturnMessage(this.TotalCount, PageType.pagename.Program))
                    {
                        await this.CoreMethods.PushPageModel<BuyProPageModel>(null, true, animate: true);
                    }
                    else
                    {
                        await PromptDialogs.PushNewPopup(new NewProgramPopupPage());
                    }
                });
            }
        }

        public ProgramListPageModel(INavigation navigation)
        {
            this.DataGridIsEnabled = true; 
            // The navigation is kept for showing and hiding the loading dialog during backup.
            _navigation = navigation;
        }

        public override async Task<bool> DeleteData<T>(T DeletedItem)
        {
            var DeleteProgram = (DeletedItem as Program);
            var success = await ExecuteDelete(DeleteProgram);
            if (success)
            {
                NotificationComponent.ShowToast(AppRes.Deleted);
                // Syncing the deletion is started without being awaited, so the toast appears
                // before the sync finishes.
                Task.Run(() => PushToAzure(DeleteProgram)).ConfigureAwait(false);
            }
            else
            {
                NotificationComponent.ShowToast(AppRes.DeleteFailed);
            }
            return success;
        }
        private async Task PushToAzure(Program program)
        {
            await SyncService.SendDeletedData<Program, SyncObj>(program, false);
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            this.AssignButton = true;
            this.IsOfflineFilterVisible = true;

            // Only a bool init value can switch on schedule mode. Null or any other type means
            // edit mode.
            if (initData != null && initData is bool)
            {
                this.IsSchedule = (bool)initData;
            }
            else
            {
                this.IsSchedule = false;
            }
        }
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Because this method is async void, errors from loading or syncing are reported here
            // and not thrown.
            try
            {
                pagename = PageType.pagename.Program;
                await this.GetDataAndFilters();

                // The automatic sync gets the list that was just loaded.
                await ixvaTecDB.AutoSyncAzureData(false, null, null, this.ListPrograms);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "init Programlist crash", "");
            }
        }
        public override void ReverseInit(object returndData)
        {
            base.ReverseInit(returndData);
            // A program handed back from a pushed page is appended at the end rather than sorted
            // in. The collection is created first if the last load left it null.
            if (returndData is Program)
            {
                if (this.AllPrograms == null)
                {
                    this.AllPrograms = new ObservableCollection<Program>();
                }
                this.AllPrograms.Add((Program)returndData);
                this.RaisePropertyChanged("AllPrograms");
            }
        }
        public override async Task GetData()
        {
            var db = new ixvaTecDB(true);
            this.ListPrograms = await db.GetAllLocalPrograms_async();

            if (this.ListPrograms?.Count > 0)
            {
                // An empty or null result leaves AllPrograms null, which selects the info-text
                // branch below.
                this.AllPrograms = new ObservableCollection<Program>(this.ListPrograms.OrderByDescending(p => p.DateCreatedLocal));
            }
            else
            {
                this.AllPrograms = null;
            }

            if (this.AllPrograms?.Count > 0)
            {
                this.IsLabelVisible = false;
                foreach (var program in this.AllPrograms)
                {
                    // Programs with no DateModified get the current time and are saved back, so
                    // later loads skip them.
                    if (!program.DateModified.HasValue)
                    {
                        program.DateModified = DateTime.Now;
                        await db.Save(program, program.Key);
                    }
                }
            }
            else
            {
                this.InfoText = AppRes.InfoProgramListPage;
                this.IsLabelVisible = true;
            }
            this.RaisePropertyChanged("AllPrograms");

            // TotalCount is 0 when there are no programs. It also feeds the trial check for new
            // programs.
            this.TotalCount = this.AllPrograms?.Count > 0 ? this.AllPrograms.Count() : 0;
            this.RaisePropertyChanged("TotalCount");
        }
        public override async Task<bool> BackupCachesToAzure(bool canSync, bool syncAll = true)
        {
            bool success = false;
            try
            {
                var cancellationTokenSource = new CancellationTokenSource();
                await PopupEssentials.Dialogs.ShowLoading(AppRes.Loading, _navigation);

                // Pending deletions are sent first, with no item and the flag set to true.
                await SyncService.SendDeletedData<Program, SyncObj>(null, true);

                // Only programs with at least one workout mapping are passed to the sync. Null is
                // passed when nothing is loaded. A true result reloads the list.
                if (await SyncService.SyncCachesToAzure<Program, SyncObj>(
                    this.AllPrograms?.Count > 0 ?
                    this.AllPrograms.Where(w => w.programWorkoutMappings?.Count > 0).ToList()
                    : null, canSync: canSync, ct: cancellationTokenSource.Token)
                    )
                {
                    await this.GetData();
                    success = true;
                    await PopupEssentials.Dialogs.HideLoading(_navigation);
                }
                // The toast shows success or failure either way. An exception skips it and returns
                // false.
                NotificationComponent.ShowToast(success ? AppRes.SyncSuccess : AppRes.SyncFailed);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }
            return success;
        }

        public async Task<bool> ExecuteDelete(Program DeletedItem)
        {
            var db = new ixvaTecDB(true);
            //Delete cache item in table
            if (await db.DeleteObjfromCache<Program>(DeletedItem.Key))
            {
                // Both collections change only after the cache delete succeeds. ListPrograms may
                // be null, so it is null-checked.
                this.AllPrograms.Remove(DeletedItem);
                this.ListPrograms?.Remove(DeletedItem);
                this.RaisePropertyChanged("AllPrograms");
                return true;
            }
            return false;
        }
    }
}
