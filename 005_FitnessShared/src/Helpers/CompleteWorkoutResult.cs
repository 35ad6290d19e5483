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
            Cancel,

            // Other names the callers use for the same results.
            Completed = Complete,
            CompleteLater = Later
        }
    }
}
