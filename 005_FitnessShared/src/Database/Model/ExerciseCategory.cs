/*
 * Exercise category in its own table, with an image URL, a big-muscle flag, an execution priority
 * and a fallback image path that is neither serialized nor stored.
 */
using Akavache.Sqlite3.Internal;
using Fitness.Shared.Database.Model;
using Newtonsoft.Json;

namespace Fitness.Shared.Database.Model
{
    [Table(nameof(ExerciseCategory))]
    public class ExerciseCategory:BaseStatic
    {
        public string imageurl { get; set; }
        public bool IsBigMuscle { get; set; }
        public int ExecutionPriority { get; set; }

        [JsonIgnore]
        [Ignore]
        public string errorimageurl { get; set; } = "resource://Fitness.Shared.Images.Categories.core.svg?assembly=Fitness.Shared";
    }
}
