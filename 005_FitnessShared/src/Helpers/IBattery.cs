namespace Fitness.Shared.Helpers
{
    /// <summary>
    /// The phone's battery optimization for the app, which stops the workout notification in the
    /// background unless the app is exempt.
    /// </summary>
    public interface IBattery
    {
        bool SetNotOptimize();
        bool IsIgnoringOptimization();
    }
}
