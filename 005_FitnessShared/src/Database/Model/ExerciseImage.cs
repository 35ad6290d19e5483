/*
 * Exercise image record in its own table. Both the is_main flag and the exercise id are nullable,
 * so either may be unset.
 */
using Akavache.Sqlite3.Internal;
using Fitness.Shared.Database.Model;

namespace Fitness.Shared.Database.Model
{
    [Table(nameof(ExerciseImage))]
    public class ExerciseImage : BaseStatic
    {
        public string image { get; set; }
        public bool? is_main { get; set; }

        public int? Exerciseid { get; set; }
    }
}
