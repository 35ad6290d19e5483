/*
 * Provides the base for page models that list and create exercise sets in a workout, exposing
 * commands to the view. SettingsCommand opens a settings popup for the inherited Workout. When the
 * popup closes, it reloads the user's preferences and brings the device's keep-screen-on flag in
 * line with them. NewSet awaits CreateSets, and AddExerciseCmd navigates to the workout-exercise
 * page with the current Workout. CreateSets and GetData return completed tasks unless overridden.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using ixvaTec.Components;
using ixvaTec.Helpers.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ixvaTec
{
    public class BaseSetsPageModel:BasePageModel
    {
        public User User { get; set; }
        public List<SetType> SetTypes { get; set; }
        public List<WeightUnit> WeightUnits { get; set; }

        /// <summary>
        /// Prompts for a rest time in seconds and returns the entered value as an int; -1 when the
        /// prompt is cancelled.
        /// </summary>
        public async Task<int> GetRestTime()
        {
            return await PromptFitnessDialogs.ShowAsync<int>(AppRes.RestTime, AppRes.Cancel, AppRes.Save, AppRes.secSign, -1);
        }
        /// <summary>
        /// Each read of this property builds a new Command, and each execution creates a new popup
        /// with its own Disappearing handler.
        /// </summary>
        public Command SettingsCommand
        {
            get
            {
                return new Command(async () =>
                           {
                               var p = new SettingsPopupPage(Workout, null, true, null, null);
                               p.Disappearing += async (sender, e) =>
                               {
                                   // User is replaced with the freshly read preferences. The two
                                   // checks below change KeepScreenOn only when it disagrees with
                                   // IsScreenAlwaysOn.
                                   User = await UserComponent.GetUserPreferences();
                                   if (User.IsScreenAlwaysOn && !DeviceDisplay.KeepScreenOn)
                                       DeviceDisplay.KeepScreenOn = true;


                                   if (!User.IsScreenAlwaysOn && DeviceDisplay.KeepScreenOn)
                                       DeviceDisplay.KeepScreenOn = false;
                                   
                               };
                               // The handler is attached before the popup is pushed, so it is
                               // already in place by the time the popup can close.
                               await PopupEssentials.PromptDialogs.PushNewPopup(p);
                           });
            }
        }
        public Xamarin.Forms.Command NewSet
        {
            get
            {
                return new Command(async () =>
                {
                    await CreateSets();
                });
            }
        }

        public int SelectedExerciseid { get; set; }

        public bool IsSuperSet { get; set; }
        private bool _btnNewSetVisible;
        public bool btnNewSetVisible
        {
            set
            {
                _btnNewSetVisible = value;
                this.RaisePropertyChanged("btnNewSetVisible");
            }
            get => _btnNewSetVisible;
        }
        

        /// <summary>
        /// Returns a completed task with true unless overridden. NewSet awaits this result and
        /// ignores it.
        /// </summary>
        public virtual Task<bool> CreateSets()
        {

            return Task.FromResult(true);
        }

        public string WorkoutName { get; set; }

        public Command AddExerciseCmd
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PushPageModel<WorkoutExercisePageModel>(Workout);
                });
            }
        }

        /// <summary>
        /// Returns a completed task whose result is null unless a derived class overrides it. The
        /// parameter defaults to 0.
        /// </summary>
        public virtual Task GetData(int displayorderdeleted = 0)
        {
            return Task.FromResult<object>(null);

        }
    }
} 
