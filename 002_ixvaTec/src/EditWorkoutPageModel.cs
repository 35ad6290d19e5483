/*
 * Page model for editing an existing workout, built on the new-workout model. Init copies the
 * passed Workout's name, date, sharing flag, description, level and total time into properties.
 * ViewIsAppearing fills the place list and selects the workout's place. SaveCommand runs
 * SaveWorkoutData, which writes the edits back onto that same Workout, stores it under its key and
 * pops the page with it. These properties raise no notification themselves, so bindings see only
 * the updates that are followed by RaisePropertyChanged.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using ixvaTec.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using ixvaTec.Helpers;
using FFImageLoading.Config;
using FFImageLoading;
using ixvaTec.Database;
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Resx;

namespace ixvaTec
{
    public class EditWorkoutPageModel : NewWorkoutPageModel
    {
        public DateTime WorkoutDate { get; set; }
        public TimeSpan WorkoutTime { get; set; }
        public List<Place> Places { get; set; }
        public Place SelectedPlace { get; set; }
        public Workout Workout { get; set; }
        public string WorkoutName { get; set; }
        public string TotalTime { get; set; }
        /// <summary>
        /// A new Command is built on every read. Each one runs SaveWorkoutData, which catches its
        /// own exceptions.
        /// </summary>
        public Command SaveCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await SaveWorkoutData();
                });
            }
        }
      
        /// <summary>
        /// The list is rebuilt on each call with ids 1 and 2, and ViewIsAppearing matches these ids
        /// against Workout.LocationTypeId.
        /// </summary>
        public void GetPlaces()
        {
            Places = new List<Place> { new Place {
                id =1,
                name = Fitness.Shared.Resx.AppRes.Gym },
            new Place {
                id =2,
                name =Fitness.Shared.Resx.AppRes.Home }
};
            RaisePropertyChanged("Places");
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            GetPlaces();
            // A LocationTypeId other than 1 or 2 leaves SelectedPlace null, and SaveWorkoutData
            // then keeps the stored id.
            SelectedPlace = Places.FirstOrDefault(p => p.id == Workout.LocationTypeId);
            RaisePropertyChanged("SelectedPlace");
            // This gives the minutes elapsed since the workout's creation time. For example, a
            // workout created 90 minutes 30 seconds ago gives "90.5".
            var totaltime = (DateTimeOffset.Now - Workout.DateCreatedLocal);
            TotalTime = totaltime.TotalMinutes.ToString();
            RaisePropertyChanged("TotalTime");
        }
        public override async void Init(object initData)
        {
            base.Init(initData);
            if (initData is Workout workout)
            {
                try
                {
                    Workout = workout;
                    var db = new AkavacheDB();

                    WorkoutName = Workout.name;
                    WorkoutDate = Workout.DateCreatedLocal.DateTime;
                    WorkoutTime = Workout.DateCreatedLocal.TimeOfDay;
                    RaisePropertyChanged("WorkoutName");
                    this.ShareOthers = Workout.IsShared;
                    RaisePropertyChanged("ShareOthers");
                    this.Description = Workout.description;
                    RaisePropertyChanged("Description");
                    SelectedLevel = this.Levels.SingleOrDefault(l => l.id == Workout.LevelId);
                    // If the stored totalTime matches no entry in TotalTimes, SelectedTotalTime is
                    // null and the next line resets Workout.totalTime to 0.
                    SelectedTotalTime = TotalTimes.SingleOrDefault(t => t.value == Workout.totalTime);
                    Workout.totalTime = SelectedTotalTime?.value ?? 0;
                    if (SelectedLevel != null)
                        Workout.LevelId = SelectedLevel.id;
                    AkavacheDB.UserPreferences = await UserComponent.GetUserPreferences();

                }
                catch (Exception ex)
                {
                  
                    ExceptionComponent.Report(ex, nameof(Workout), Workout);
                }
            }
        }



        public async Task SaveWorkoutData()
        {
            try
            {
                var db = new AkavacheDB();
                // This combines the picked date with the picked time of day. For example, a date
                // at midnight plus 18:30 gives that date at 18:30.
                this.WorkoutDate = this.WorkoutDate.Date + this.WorkoutTime;
                if (Workout != null)
                {
                    Workout.name = this.WorkoutName;
                    // Place and level fall back to the workout's existing ids when nothing is
                    // selected, unlike totalTime, which becomes 0.
                    Workout.LocationTypeId = SelectedPlace != null ? SelectedPlace.id : Workout.LocationTypeId;
                    Workout.DateCreated = this.WorkoutDate;
                    Workout.IsShared = this.ShareOthers;
                    Workout.DateModified = DateTime.Now;
                    Workout.LevelId = SelectedLevel != null ? SelectedLevel.id : Workout.LevelId;
                    Workout.totalTime = this.SelectedTotalTime?.value ?? 0;
                    Workout.description = this.Description;

                    // The page is popped and the toast shown only when SaveAsync reports success.
                    // A false result leaves the page open with no message.
                    if (await db.SaveAsync(Workout, Workout.Key, true))
                    {
                        await CoreMethods.PopPageModel(Workout, true);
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
               
                // The failure is reported with the workout attached and shown to the user as an
                // error toast.
                ExceptionComponent.Report(ex, "SaveWorkoutData Failed-EditWorkoutPageModel", Workout);
                NotificationComponent.ShowToast(AppRes.Error);


            }
        }


    }
}
