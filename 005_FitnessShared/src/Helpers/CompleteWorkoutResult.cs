namespace Fitness.Shared.Helpers
{
    public class CompleteWorkoutResult
    {
        public CompleteWorkoutResult()
        {

        }

        public enum name
        {
            Complete,
            Later,
            AddExercise,
            AddSet,
            Cancel
        }
    }
}
