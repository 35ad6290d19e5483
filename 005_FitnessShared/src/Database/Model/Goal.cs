/*
 * Goal table row with an image URL and a fallback image resource kept out of JSON and storage.
 */
using Newtonsoft.Json;
using Akavache.Sqlite3.Internal;

namespace Fitness.Shared.Database.Model
{
    [Table(nameof(Goal))]
    public class Goal : BaseStatic
    {
        public string imageurl { get; set; }
        [JsonIgnore]
        [Ignore]
        public string errorimageurl { get; set; } = "resource://Fitness.Shared.Images.Icons.dumbbell_dark.svg?assembly=Fitness.Shared";
    }
}
