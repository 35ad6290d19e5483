/*
 * Set entry for a workout exercise, adding exercise names, a countable flag and an optional
 * Dropsetid to the base set fields.
 */
namespace Fitness.Shared.Database.Model
{
    using global::Akavache.Sqlite3.Internal;
    using Fitness.Shared.Database.Model.Shared;
    using Newtonsoft.Json;

    public class WorkoutSetMapping : WorkoutSetMappingBase
    {
        public string ExerciseName { get; set; }
        public string ExerciseNameEN { get; set; }

        public bool IsCountable { get; set; }
        public int? Dropsetid { get; set; }
    }
}
