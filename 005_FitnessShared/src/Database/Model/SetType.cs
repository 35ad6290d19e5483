namespace Fitness.Shared.Database.Model
{
    /// <summary>
    /// Set type reference entry.
    /// </summary>
    public class SetType : BaseStatic
    {

    }
}
