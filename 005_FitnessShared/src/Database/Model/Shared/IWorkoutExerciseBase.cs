namespace Fitness.Shared.Database.Model.Shared
{
    /// <summary>
    /// An exercise slot that can be reordered within a workout or a workout log.
    /// </summary>
    public interface IWorkoutExerciseBase
    {
        int DisplayOrder { get; set; }
    }
}
