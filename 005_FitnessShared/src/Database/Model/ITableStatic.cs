namespace Fitness.Shared.Database.Model
{
    /// <summary>
    /// A read-only reference list entry.
    /// </summary>
    public interface ITableStatic
    {
    }
}
