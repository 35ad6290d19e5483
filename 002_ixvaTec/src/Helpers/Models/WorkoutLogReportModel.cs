namespace ixvaTec.Helpers.Models
{
    // One row of the workout log report: an exercise and its best set.
    public class WorkoutLogReportModel
    {
        public string ExerciseName { get; set; }
        public string BestSetText { get; set; }
        public string TotalTime { get; set; }
    }
}
