namespace Fitness.Shared.Database.Akavache
{
    using Fitness.Shared.Database.Model.Shared;

    /// <summary>
    /// One set as it was done in a workout log: what was lifted, for how long, and what it burnt.
    /// </summary>
    public class WorkoutLogSetMapping : WorkoutSetMappingBase
    {
        public string ExerciseName { get; set; }
        public string ExerciseNameEN { get; set; }

        public bool TimeOnly { get; set; }
        public bool IsCountable { get; set; }

        private bool isCompleted;
        public bool IsCompleted
        {
            get { return isCompleted; }
            set { SetProperty(ref isCompleted, value); }
        }

        /// <summary>
        /// True once the user entered the weight for this set.
        /// </summary>
        public bool WeightEntered { get; set; }

        /// <summary>
        /// Seconds spent lifting in this set.
        /// </summary>
        public int TotalLiftTime { get; set; }
        public double Calories { get; set; }
        public bool IsBestSet { get; set; }
    }
}
