/*
 * Lookup entity with only the name, id and timestamps from BaseStatic.
 */
using Newtonsoft.Json;

namespace Fitness.Shared.Database.Model
{
    public class WeightUnit : BaseStatic
    {

    }
}
