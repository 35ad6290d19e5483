/*
 * Lists program templates and routes a tapped program based on why the page was opened. Init turns
 * a bool init value into IsSchedule, ViewIsAppearing loads data only while no programs are held,
 * and GetData fills ListPrograms from the cache database and builds AllPrograms sorted by lock
 * state. Selecting an item opens the purchase page, passes the program on for scheduling, or
 * pushes its plan page.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ixvaTec.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using Fitness.Shared.Components;
using System.Collections.ObjectModel;
using System.Linq;

namespace ixvaTec
{
    public class ProgramTemplateListPageModel : BaseProgramsPageModel
    {
        private Program selectedItem;

        public Program SelectedItem
        {
            get => selectedItem;
            set
            {
                // Null or non-Program values are ignored, and the previous selection stays in
                // place.
                if (value is Program program)
                {
                    selectedItem = program;
                    if (IsSchedule)
                    {
                        // isLocked is nullable, so a null value is treated as unlocked.
                        if (selectedItem.isLocked is not null && (bool)selectedItem.isLocked)
                        {
                            BuyProCommand.Execute(selectedItem);

                        }
                        else if (PreviousPageModel is ProgramLogsPageModel)
                        {



                            OnScheduleClick.Execute(selectedItem);

                            // After scheduling through the logs page, this page is taken off the
                            // navigation stack so going back skips it.
                            CoreMethods.RemoveFromNavigation<ProgramTemplateListPageModel>();

                        }
                        else
                        {
                            // Returns the chosen program to the page that pushed this one.
                            CoreMethods.PopPageModel(selectedItem);
                        }
                    }
                    else
                    {
                        CoreMethods.PushPageModel<ProgramKanbanPageModel, ProgramPlanPage>(selectedItem);
                    }
                }
            }
        }

        /// <summary>
        /// A new Command instance is created each time this property is read.
        /// </summary>
        public Command BuyProCommand => new Command<Program>(
             async (program) =>
          {

              await CoreMethods.PushPageModel<BuyProPageModel>(
                  new BuyProRQ
                  {
                      productid = program.IAPid,
                      lblTrialMessageVisible = true,
                      BuyWorkoutText = AppRes.BuyProgram,
                      Title = null,
                      program = program,
                  }, true, true);

          });

        public ProgramTemplateListPageModel(INavigation navigation)
        {
            DataGridIsEnabled = true;
            _navigation = navigation;
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // Null or any non-bool init data leaves IsSchedule false.
            if (initData != null && initData is bool insertExercise)//Nếu có dữ liệu gửi đến
            {
                this.IsSchedule = insertExercise;

            }
            else
            {
                this.IsSchedule = false;
            }
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Loading runs only once; appearing again with programs already held does not reload
            // them.
            if (ListPrograms is null || ListPrograms.Count == 0)
            {
                AssignButton = true;
                try
                {
                    await GetDataAndFilters(false);
                }
                catch (Exception ex)
                {

                    // ViewIsAppearing is async void, so failures are reported here rather than
                    // rethrown.
                    ExceptionComponent.Report(ex, "init ProgramTemplatelist crash", "");
                }

            }


        }

        public override async Task GetData()
        {
         
            var db = new ixvaTec.Database.ixvaTecDB(true);
            var data = await db.GetAllCacheProgramsWithChildrenAsync();
            ListPrograms = data;
            // Ordering by the nullable bool puts null first, then false, then true, so unlocked
            // programs come before locked ones. An empty cache leaves AllPrograms and TotalCount
            // unchanged.
            if (ListPrograms?.Count > 0)
            {
                //lock trả phí nên Sort toàn bộ theo isLocked
                AllPrograms = new ObservableCollection<Program>(ListPrograms.OrderBy(e => e.isLocked));
               
                RaisePropertyChanged(nameof(AllPrograms));
                TotalCount = AllPrograms.Count;
                RaisePropertyChanged(nameof(TotalCount));
            }


        }


    }


}
