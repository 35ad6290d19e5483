/*
 * Totals for one report row. Id and Category can be set from anywhere, while Name and the totals
 * can be set only inside this assembly.
 */
namespace ixvaTec.Helpers.Models
{
    public class ReportModel
    {
       
        public string Id { get; set; }

        public string Category { get; set; }

        public string Name { get; internal set; }

        public int TotalReps { get; internal set; }

        public int TotalSets { get; internal set; }

        public string TotalLiftText { get; internal set; }

        public int TotalTime { get; internal set; }
    }
}
