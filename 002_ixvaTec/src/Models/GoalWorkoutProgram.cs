/*
 * Flat item for a goal's workout or program, with IsProgram telling which. It also holds lock
 * state, image, name, level, gender, week and its totals.
 */
namespace ixvaTec.Models
{
    public class GoalWorkoutProgram
    {
        public int GoalId { get; set; }
        public int Id { get; set; }
        public bool IsProgram { get; set; }
        public bool isLocked { get; set; }
        public string imageurl { get; set; }

        public string name { get; set; }

        public int WeekNo { get; set; }
        public int LevelId { get; set; }

        public int totalTime { get; set; }

        public int totalSets { get; set; }

        public int totalExercises { get; set; }
        /// <summary>
        /// Unlike the other members, this can be set only inside this assembly.
        /// </summary>
        public int totalWeeks { get; internal set; }
        public int GenderId { get; set; }
    }
}
