/*
 * Lookup entity with only the name, id and timestamps from BaseStatic.
 */
namespace Fitness.Shared.Database.Model
{
    public class MechanicType : BaseStatic
    {
    }
}
