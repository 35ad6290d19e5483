/*
 * Backs a form for creating a new workout. The constructor fills the duration choices and the
 * level list, shows the share option with sharing off, and wires SaveClick. SaveClick is enabled
 * only while a non-blank name, a total time and a level are all set. Saving builds a Workout from
 * the form fields and stores it. On success it navigates to the workout page with that workout. A
 * null result shows a warning toast instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using FreshMvvm;
using Xamarin.Forms;

namespace ixvaTec
{
    public class NewWorkoutPageModel : BaseNewPageModel
    {
        private TotalTimes selectedTotalTime;
        public List<TotalTimes> TotalTimes { get; set; }
        public TotalTimes SelectedTotalTime
        {
            get => selectedTotalTime;
            set
            {
                selectedTotalTime = value;
                RaisePropertyChanged("SelectedTotalTime");
                // Re-evaluates the save command's enable rule so the button reflects whether a
                // total time is now chosen.
                this.SaveClick.ChangeCanExecute();
            }
        }

        public NewWorkoutPageModel()
        {
            this.GetTimes();
            this.GetLevels(true);
            this.IsShareVisible = true;
            this.RaisePropertyChanged("IsShareVisible");
            this.ShareOthers = false;
            this.RaisePropertyChanged("ShareOthers");
            this.SaveClick = new Command(async () =>
            {
                Workout workout = await this.SaveDataAsync();
                if (workout != null)
                {
                    // The navigation service is looked up by name from the IoC container, and the
                    // workout page model is resolved with the saved workout as its init data.
                    var navigationService = FreshIOC.Container.Resolve<IFreshNavigationService>("DefaultNavigationServiceName");
                    var page = FreshPageModelResolver.ResolvePageModel<WorkoutPageModel>(workout);
                    await navigationService.PushPage(page, null, false, animated: true);
                }
                else
                {
                    // A null workout means saving threw and the error was already reported.
                    NotificationComponent.ShowToast(AppRes.NewWorkoutWarning, true, "#000000");
                }
            }, () => !string.IsNullOrWhiteSpace(this.Name) && this.SelectedTotalTime != null && this.SelectedLevel != null);
        }

        public bool ShareOthers { get; set; }
        public void GetTimes()
        {
            this.TotalTimes = new List<TotalTimes>();
            // Builds 35 choices from 5 to 175 minutes in steps of 5, with 180 excluded. For
            // example, 45 gives minutes only, 120 gives hours 2 and minutes 0 so only hours are
            // shown, and 95 gives hours 1 and minutes 35, shown as both parts.
            for (int i = 5; i < 180; i+=5)
            {
                var hours = i / 60;
                if (hours > 0)
                {
                    var minutes = i % 60;
                    if (minutes > 0)
                    {
                        TotalTimes.Add(new TotalTimes() { id = i, name = $"{hours} {AppRes.hourSignLong}{minutes} {AppRes.minSignLong}", value = i});
                    }
                    else
                    {
                        TotalTimes.Add(new TotalTimes() { id = i, name = $"{hours} {AppRes.hourSignLong}", value = i });
                    }
                }
                else
                {
                    TotalTimes.Add(new TotalTimes() { id = i, name = $"{i} {AppRes.minSignLong}", value = i });
                }         
            }
            // The list is replaced rather than edited, so bindings must be told it changed.
            this.RaisePropertyChanged("TotalTimes");
        }
        protected async Task<Workout> SaveDataAsync()
        {

            try
            {
                // A blank Name falls back to the AppRes.Workout text, but Key always uses the raw
                // Name plus the current local time in the current culture's format. totalTime
                // becomes 0 if no time is selected.
                var db = new Database.ixvaTecDB(false);
                var workout = new Workout
                {
                    DateCreated = DateTime.Now,
                    description = this.Description,
                    name = string.IsNullOrWhiteSpace(this.Name) ? AppRes.Workout : this.Name,
                    Key = $"{this.Name}_{DateTimeOffset.Now.DateTime.ToString(System.Globalization.CultureInfo.CurrentCulture)}",
                    IsReadOnly = false,
                    LevelId = this.SelectedLevel.id,
                    IsShared = this.ShareOthers,
                    totalTime = this.SelectedTotalTime?.value ?? 0,
                    workoutExerciseMappings = new List<WorkoutExerciseMapping>()
                };
                // The workout is stored under its Key.
                await db.SaveAsync(workout, workout.Key, true);
                return workout;
            }
            catch (Exception ex)
            {
                // Any failure is reported and turned into null, which SaveClick treats as the
                // warning case.
                ExceptionComponent.Report(ex);
                return null;
            }
        }
        


    }
}
