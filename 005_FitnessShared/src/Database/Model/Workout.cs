/*
 * Workout stored in the Workout table. It adds owner, images, exercise mappings, goals and sharing
 * flags to the shared workout fields, plus a lock state worked out from settings on each read.
 */
namespace Fitness.Shared.Database.Model
{
    using global::Akavache.Sqlite3.Internal;
    using Fitness.Shared.Database.Model.Shared;
    using Fitness.Shared.Helpers;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    [Table(nameof(Workout))]
    public class Workout : WorkoutBase
    {
        private bool? _isLocked;

        public string UserId { get; set; }

        [JsonIgnore]
        [Ignore]
        public bool? isLocked
        {
            // Never null and worked out again on every read. The workout is locked only if IAPid
            // is set, the app is the free version and the user is unsubscribed, and unlike Program
            // there is no exemption for custom workouts.
            get
            {
                if (IAPid == null || !Settings.IsFreeVersion || Settings.IsSubscribed)
                {
                    _isLocked = false;
                }
                else
                {
                    _isLocked = true;
                }
                return _isLocked;
            }
        }

        [Column("IsReadOnly")]
        public bool IsReadOnly { get; set; }

        [JsonProperty(PropertyName = "imageurl")]
        public string imageurl { get; set; }
        public string imageUrlwoman { get; set; }
        public bool IsHighlighted { get; set; }
        public List<WorkoutExerciseMapping> workoutExerciseMappings { get; set; }
        public string IAPid { get; set; }
        public bool IsProgramOnly { get; set; }
        public List<Goal> Goals { get; set; }
        public bool IsShared { get; set; }

        /// <summary>
        /// Kept only in memory and neither stored nor serialized.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool IsOthers { get; set; }
    }
}
