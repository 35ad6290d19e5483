/*
 * One logged exercise entry: category, set mapping and creation date, held as text.
 */
using Fitness.Shared.Database.Akavache;

namespace ixvaTec.Models
{
    public class ExerciseLog
    {
        public string Category { get; set; }
        public WorkoutLogSetMapping WorkoutLogSetMapping { get; set; }
        public string DateCreated { get; set; }
    }

}
