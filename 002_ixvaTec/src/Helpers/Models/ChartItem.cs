/*
 * Name and value pair holding one integer data point.
 */
using Xamarin.Forms;

namespace ixvaTec.Helpers.Models
{
    public class ChartItem
    {
        public string Name { get; set; }

        public int Value { get; set; }
    }
}
