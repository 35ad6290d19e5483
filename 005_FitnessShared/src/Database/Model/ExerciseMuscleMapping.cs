/*
 * Two join classes of identical shape link an exercise to a muscle by id, one for primary and one
 * for secondary muscles, and each is keyed by id.
 */
using Akavache.Sqlite3.Internal;
using Fitness.Shared.Database.Model;

namespace Fitness.Shared.Database.Model
{
    public class ExerciseMuscleMapping 
    {
        [PrimaryKey]
       public int id { get; set; }
        public int Exerciseid { get; set; }


        public int Muscleid { get; set; }
    }

    public class ExerciseSecondaryMuscleMapping 
    {
        [PrimaryKey]
       public int id { get; set; }
        public int Exerciseid { get; set; }


        public int Muscleid { get; set; }
    }
}
