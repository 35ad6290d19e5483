/*
 * Schedule appointment that carries extra workout fields. Four of them store their value and then
 * raise a change notification under the property's name; Key and IsWorkoutLog are plain
 * auto-properties.
 */
using System.ComponentModel;
using Syncfusion.SfSchedule.XForms;

namespace ixvaTec.Helpers.Controls
{
    public class CustomAppointment : ScheduleAppointment, INotifyPropertyChanged
    {
        private string workoutKey;
        private bool isCustom;
        private int workoutId;
        private string programLogKey;
        /// <summary>
        /// Setting Key or IsWorkoutLog raises no change notification, so anything listening for
        /// property changes is not told when they change.
        /// </summary>
        public string Key { get; set; }
        public bool IsWorkoutLog { get; set; }

        public string WorkoutKey
        {
            get => workoutKey;
            // The field is stored before the notification, so handlers that read WorkoutKey see
            // the new value. The notification is raised even when the value is unchanged.
            set {
                workoutKey = value;
                OnPropertyChanged("WorkoutKey");
            }
        }

        public bool IsCustom
        {
            get => isCustom;
            set {
                isCustom = value;
                OnPropertyChanged("IsCustom");
            }
        }

        public int WorkoutId
        {
            get => workoutId;
            set {
                workoutId = value;
                OnPropertyChanged("WorkoutId");
            }
        }

        public string ProgramLogKey
        {
            get => programLogKey;
            set {
                programLogKey = value;
                OnPropertyChanged("ProgramLogKey");
            }
        }
    }
}
