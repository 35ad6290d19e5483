/*
 * Muscle record in its own table, with a nullable is_front flag and a list of related exercises.
 */
using Akavache.Sqlite3.Internal;
using System.Collections.Generic;
using Fitness.Shared.Database.Model;

namespace Fitness.Shared.Database.Model
{

    [Table(nameof(Muscle))]
    public class Muscle : BaseStatic
    {
        public bool? is_front { get; set; }
        public List<Exercise> Exercises { get; set; }
    }
}
