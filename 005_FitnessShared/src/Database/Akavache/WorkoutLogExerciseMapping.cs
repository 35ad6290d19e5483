namespace Fitness.Shared.Database.Akavache
{
    using Fitness.Shared.Database.Model.Shared;
    using System.Collections.Generic;

    /// <summary>
    /// An exercise inside a workout log, with the sets done for it.
    /// </summary>
    public class WorkoutLogExerciseMapping : WorkoutExerciseBase
    {
        private List<WorkoutLogSetMapping> workoutLogSetMappings;

        /// <summary>
        /// The getter never returns null: it creates an empty list on first read.
        /// </summary>
        public List<WorkoutLogSetMapping> WorkoutLogSetMappings
        {
            get
            {
                if (workoutLogSetMappings == null)
                {
                    workoutLogSetMappings = new List<WorkoutLogSetMapping>();
                }
                return workoutLogSetMappings;
            }
            set => workoutLogSetMappings = value;
        }
    }
}
