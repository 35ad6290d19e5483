/*
 * Exercise entry within a workout, adding its set mappings to the shared base fields.
 */
namespace Fitness.Shared.Database.Model
{
    using global::Akavache.Sqlite3.Internal;
    using Fitness.Shared.Database.Model.Shared;
    using Fitness.Shared.Resx;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class WorkoutExerciseMapping : WorkoutExerciseBase
    {
        private List<WorkoutSetMapping> workoutSetMappings;

        public List<WorkoutSetMapping> WorkoutSetMappings
        {
            // Never returns null. A missing list, including one set to null, is replaced by a new
            // empty list on read, so callers can add sets directly.
            get
            {
                if (workoutSetMappings == null)
                {
                    workoutSetMappings = new List<WorkoutSetMapping>();
                }
                return workoutSetMappings;
            }
            set => workoutSetMappings = value;
        }
    }
}
