/*
 * Plain id and name pair for a unit system lookup.
 */
namespace Fitness.Shared.Database.Model
{
    public class UnitSystem
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
