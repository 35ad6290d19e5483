/*
 * Pairs a Workout with the week and day numbers it belongs to.
 */
using Fitness.Shared.Database.Model;

namespace ixvaTec.Helpers.Models
{
    public class WorkoutWithProgram
    {
        public Workout Workout { get; set; }

        public int WeekNo { get; set; }
        public int DayNo { get; set; }
    }
}
