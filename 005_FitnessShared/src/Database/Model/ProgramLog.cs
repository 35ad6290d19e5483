/*
 * ProgramLog records a run of a program by id and key, with level, active and completed flags and
 * a week count starting at 1. ProgramWorkoutMappingLog links a program log to a workout log by key
 * and day; WeekNo and the WorkoutLog object stay out of table mapping, WorkoutLog also out of
 * JSON.
 */
using Fitness.Shared.Database.Akavache;
using Newtonsoft.Json;
using Akavache.Sqlite3.Internal;

namespace Fitness.Shared.Database.Model
{
    [Table(nameof(ProgramLog))]
    public class ProgramLog : BaseDynamic, ITable
    {
        public int ProgramId { get; set; }
        public string ProgramKey { get; set; }
        [MaxLength(50)]
        public string level { get; set; }
        public bool? IsActive { get; set; }
        public bool IsCompleted { get; set; }
        public int totalWeeks { get; set; } = 1;
    }

    public class ProgramWorkoutMappingLog
    {
        public string ProgramLogKey { get; set; }
        public string WorkoutLogKey { get; set; }
        [Ignore]
        public string WeekNo { get; set; }
        public int DayNo { get; set; }
        [JsonIgnore]
        [Ignore]
        public WorkoutLog WorkoutLog { get; set; }
    }

}
