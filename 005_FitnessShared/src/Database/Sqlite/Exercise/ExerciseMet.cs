/*
 * MET value for an exercise; the id is read and written as JSON "EId".
 */
using Newtonsoft.Json;

namespace Fitness.Shared.Database.Sqlite.Exercise
{
    public class ExerciseMet
    {
        [JsonProperty("EId")]
        public int ExerciseId { get; set; }
        public double Met { get; set; }
    }
}
