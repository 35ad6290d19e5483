/*
 * Step row in its own table, tied to an exercise by id, with an optional order.
 */
using Akavache.Sqlite3.Internal;
using Fitness.Shared.Database.Model;

namespace Fitness.Shared.Database.Model
{
    [Table(nameof(ExerciseStep))]
    public class ExerciseStep : BaseStatic
    {
        public int ExerciseId { get; set; }
        public int? order { get; set; }
    }
}
