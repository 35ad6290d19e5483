namespace Fitness.Shared.Database.Model.Shared
{
    using global::Akavache.Sqlite3.Internal;
    using Fitness.Shared.Resx;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System.Runtime.Serialization;

    public class WorkoutBase : BaseProps
    {
        private string _description;

        /// <summary>
        /// Raises change notification through SetProperty, unlike the other fields.
        /// </summary>
        public string description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        [MaxLength(50)]
        public string workouttype { get; set; } = "Gym";
        /// <summary>
        /// estimating the total number of calories burned on average when performing the entire workout
        /// </summary>
        [JsonProperty("totcals")]
        public double TotalBurntCalories { get; set; }
        public int totalTime { get; set; }
        public int? totalExercises { get; set; }

        /// <summary>
        /// Sum of total sets in non cardio exercises
        /// </summary>
        public int? totalSets { get; set; }

        /// <summary>
        /// Totcal time required for performing all cardio exercises(time of performing all cardio sets and 60 seconds rest time between each set)
        /// </summary>
        public int totalCardioTime { get; set; }

        /// <summary>
        /// "Gym" maps to 1 only when it equals AppRes.Gym, and AppRes.Home maps to 2.
        /// AppRes.AllPlaces or an unmatched text leaves 0.
        /// </summary>
        public int LocationTypeId { get { if (locationTypeId == 0 && workouttype != null && workouttype != AppRes.AllPlaces) { if (workouttype == AppRes.Gym) { locationTypeId = 1; } else if (workouttype == AppRes.Home) { locationTypeId = 2; } else { locationTypeId = 0; } } return locationTypeId; } set { locationTypeId = value; } }
        private int locationTypeId;

        /// <summary>
        /// Marks every JSON deserialization error as handled. Bad fields are skipped, the rest
        /// still load, and the error is not reported.
        /// </summary>
        [OnError]
        internal void OnError(StreamingContext context, ErrorContext errorContext)
        {
            errorContext.Handled = true;
        }
    }
}
