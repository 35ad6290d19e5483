/*
 * Gif path linked to an exercise through ExerciseIdd, with an IsMan flag.
 */
namespace Fitness.Shared.Database.Model
{
    public class ExerciseGif
    {
        public ExerciseGif()
        {
        }

        public int Id { get; set; }
        public string Path { get; set; }
        public bool IsMan { get; set; }
        public int ExerciseIdd { get; set; }
    }
}
