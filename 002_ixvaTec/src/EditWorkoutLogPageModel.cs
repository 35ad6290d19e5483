/*
 * Page model for a modal page that edits an existing workout log. Init takes the log, marks it as
 * tracking, makes its key the current one in AkavacheDB, and splits its start time and its
 * start-plus-totalTime end time into separate date and time values for the pickers.
 * ViewIsAppearing builds the place list, picks the log's place and computes TotalTime. It reads
 * WorkoutLog without a null check, so Init must already have received a WorkoutLog. SaveCommand
 * joins the date and time parts again, writes every edited field back onto the same log object,
 * saves it under its key and, on success, pops the page with the log as return data.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using ixvaTec.Components;
using ixvaTec.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ixvaTec
{
    public class EditWorkoutLogPageModel : BaseModalPageModel
    {
        public DateTime WorkoutDate { get; set; }

        public TimeSpan WorkoutTime { get; set; }

        public List<Place> Places { get; set; }

        public Place SelectedPlace { get; set; }

        public DateTime WorkoutDateCompleted { get; set; }

        public TimeSpan WorkoutTimeCompleted { get; set; }

        public WorkoutLog WorkoutLog { get; set; }

        public string WorkoutName { get; set; }
        
        public int TotalTime { get; set; }

        public string Description { get; set; }

        int moodId;
        public int MoodId
        {
            get { return moodId; }
            set
            {
                moodId = value;
                RaisePropertyChanged("MoodId");
            }
        }

        bool assignButton;
        public bool AssignButton
        {
            get { return assignButton; }
            set
            {
                assignButton = value;
                RaisePropertyChanged("AssignButton");
            }
        }

        #region Commands

        public Command SaveCommand => new Command(async () =>
        {
            await SaveWorkoutLogData();
        });

        #endregion
        
        /// <summary>
        /// Place ids 1 and 2 are the values compared with WorkoutLog.LocationTypeId. Each call
        /// replaces the list and raises a change notification, so the picker rebinds.
        /// </summary>
        public void GetPlaces()
        {
            Places = new List<Place>()
            {
                new Place(){id = 1, name = AppRes.Gym},
                new Place(){id = 2, name = AppRes.Home }
            };
            RaisePropertyChanged("Places");
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            GetPlaces();
            // Null when LocationTypeId matches neither Gym nor Home; Save then keeps the stored
            // LocationTypeId.
            this.SelectedPlace = Places.FirstOrDefault(p => p.id == WorkoutLog.LocationTypeId);
            RaisePropertyChanged("SelectedPlace");

            // A completed log shows its stored duration. An open log shows the minutes elapsed
            // since it was created. For example, 90.4 minutes elapsed rounds to 90.
            if (WorkoutLog.IsCompleted)
            {
                this.TotalTime = WorkoutLog.totalTime;
            }
            else
            {
                // Both operands are DateTimeOffset values, so the difference is correct even when
                // the current offset differs from the one the log was created with.
                var currentsessiontime = DateTimeOffset.Now.Subtract(WorkoutLog.DateCreatedLocal);
                this.TotalTime = Convert.ToInt32(currentsessiontime.TotalMinutes);
            }
            RaisePropertyChanged("TotalTime");
        }

        /// <summary>
        /// Init is async void. The caller does not wait for the preference load at the end, so it
        /// finishes after Init has returned.
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);

            AssignButton = true;
            if (initData is WorkoutLog w)
            {
                WorkoutLog = w;
                WorkoutLog.IsTracking = true;
                new AkavacheDB();
                AkavacheDB.CurrentWorkoutLogKey = WorkoutLog.Key;

                WorkoutName = WorkoutLog.name;
                WorkoutDate = WorkoutLog.DateCreatedLocal.DateTime;
                WorkoutTime = WorkoutLog.DateCreatedLocal.TimeOfDay;

                // The end time is derived from the start time, not stored. For example, a start of
                // 18:00 with totalTime 75 gives 19:15, which is then split for the completion
                // pickers.
                var workoutcompleted = WorkoutLog.DateCreatedLocal.AddMinutes(WorkoutLog.totalTime);
                WorkoutDateCompleted = workoutcompleted.DateTime;
                WorkoutTimeCompleted = workoutcompleted.TimeOfDay;

                Description = WorkoutLog.description;
                MoodId = WorkoutLog.MoodId;

                RaisePropertyChanged("Description");
                RaisePropertyChanged("WorkoutName");
                RaisePropertyChanged("WorkoutDate");
                RaisePropertyChanged("WorkoutTime");
                RaisePropertyChanged("WorkoutDateCompleted");
                RaisePropertyChanged("WorkoutTimeCompleted");
                // The awaited load runs only after the property notifications above, so the bound
                // fields are already shown while preferences are still being fetched.
                AkavacheDB.UserPreferences = await UserComponent.GetUserPreferences();
            }
        }

        #region Constructor
        public EditWorkoutLogPageModel()
        {

        }
        #endregion

        #region Methods

        public async Task SaveWorkoutLogData()
        {
            try
            {
                //cache repository

                var progDB = new AkavacheDB();

                // The date pickers keep only the day. Adding the picked time, such as 07:30, gives
                // that day at 07:30.
                WorkoutDate = WorkoutDate.Date + WorkoutTime;
                WorkoutDateCompleted = WorkoutDateCompleted.Date + WorkoutTimeCompleted;

                if (WorkoutLog != null)
                {
                    WorkoutLog.name = WorkoutName;
                    if (SelectedPlace != null)
                        WorkoutLog.LocationTypeId = SelectedPlace.id;
                    WorkoutLog.DateCreated = WorkoutDate;
                    WorkoutLog.MoodId = MoodId;
                    WorkoutLog.WeekNo = Settings.GetIso8601WeekOfYear(WorkoutDate);
                    // The duration is recomputed from the two pickers. For example, 18:00 to 19:15
                    // stores 75. A completion earlier than the start gives a negative count.
                    WorkoutLog.totalTime = Convert.ToInt32((WorkoutDateCompleted - WorkoutDate).TotalMinutes);

                    // The completion moment is stored as DateModified, and the duration is stored
                    // in totalTime.
                    WorkoutLog.DateModified = WorkoutDateCompleted;
                    WorkoutLog.description = Description;

                    // A false result shows no toast and keeps the page open, so the user can try
                    // again.
                    var result = await progDB.SaveAsync(WorkoutLog, WorkoutLog.Key, true);
                    if (result)
                    {
                        // The edited log is passed back as return data to the previous page model
                        // before the saved toast appears.
                        await CoreMethods.PopPageModel(WorkoutLog, false, true);
                        NotificationComponent.ShowToast(AppRes.Saved);
                    }
                }
                else
                {
                    NotificationComponent.ShowToast(AppRes.Error);
                }

              
            }
            catch (Exception ex)
            {
                // The log object is attached to the report for context, and the user sees only the
                // error toast.
                ExceptionComponent.Report(ex, name: "SaveWorkoutLogData Failed-EditWorkoutLogpageModel", WorkoutLog);
                NotificationComponent.ShowToast(AppRes.Error);
            }
        }

        #endregion
    }
}
