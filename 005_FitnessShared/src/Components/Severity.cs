namespace Fitness.Shared.Components
{
    /// <summary>
    /// How bad a reported exception is; written in front of the report text.
    /// </summary>
    public enum Severity
    {
        Regular,
        Warning,
        MediumPriority,
        High,
        Error,
        Critical,

        // Other spellings the callers use for the same levels.
        Medium = MediumPriority,
        Moderate = MediumPriority,
        high = High,
        error = Error
    }
}
