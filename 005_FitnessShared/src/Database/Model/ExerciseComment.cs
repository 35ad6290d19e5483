/*
 * Comment text linked to an exercise by id. ExerciseFav holds only the id of a favorite exercise.
 */
using Akavache.Sqlite3.Internal;
using Fitness.Shared.Database.Model;

namespace Fitness.Shared.Database.Model
{

    [Table(nameof(ExerciseComment))]
    public class ExerciseComment:BaseStatic
    {
        public string comment { get; set; }
        public int ExerciseId { get; set; }
    }

    public class ExerciseFav
    {
        public int ExerciseId { get; set; }
    }

}
