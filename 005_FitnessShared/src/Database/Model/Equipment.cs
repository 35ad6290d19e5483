/*
 * Equipment record in its own table, with an image URL, an execution priority that starts at 1,
 * and a fallback icon path kept only in memory.
 */
using Akavache.Sqlite3.Internal;
using Fitness.Shared.Database.Model;
using Newtonsoft.Json;

namespace Fitness.Shared.Database.Model
{

    [Table(nameof(Equipment))]
    public class Equipment:BaseStatic
    {
        public string imageurl { get; set; }
        public int ExecutionPriority { get; set; } = 1;

        [JsonIgnore]
        [Ignore]
        public string errorimageurl { get; set; } = "resource://Fitness.Shared.Images.Icons.dumbbell_dark.svg?assembly=Fitness.Shared";
    }
}
