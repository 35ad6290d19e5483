namespace Fitness.Shared.Database.Model
{
    using global::Akavache.Sqlite3.Internal;
    using Newtonsoft.Json;

    /// <summary>
    /// Places one workout on a given week and day of a program.
    /// </summary>
    public class ProgramWorkoutMapping
    {
        [PrimaryKey]
        [AutoIncrement]
        [Unique]
        [NotNull]
        public int id { get; set; }
        public int Programid { get; set; }
        public string ProgramKey { get; set; }

        /// <summary>
        /// workuot id
        /// </summary>

        public int Workoutid { get; set; }

        /// <summary>
        /// workuot key
        /// </summary>
        public string WorkoutKey { get; set; }

        /// <summary>
        /// Is this workout created by user
        /// </summary>
        public bool IsCustomWorkout { get; set; }
        /// <summary>
        /// WeekNo and DayNo together give the slot in the program.
        /// </summary>
        public int WeekNo { get; set; }
        public int DayNo { get; set; }

        /// <summary>
        /// is this day rest day
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool IsRestDay { get; set; }

        /// <summary>
        /// Workout Object
        /// </summary>
        [JsonIgnore]

        [Ignore]
        public Workout workout { get; set; }

        /// <summary>
        /// Navigation objects filled at runtime; they are not serialized or stored.
        /// </summary>
        [JsonIgnore]

        [Ignore]
        public Program program { get; set; }

        /// <summary>
        /// Image path for day
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string ImagePath { get; set; } = "muscular_systems_front.png";
    }
}
