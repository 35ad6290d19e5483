/*
 * Plain pair of an integer id and a name.
 */
namespace ixvaTec.Helpers.Models
{
    public class Sorting
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
