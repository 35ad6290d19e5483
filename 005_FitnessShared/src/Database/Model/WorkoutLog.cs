/*
 * A logged workout session saved through the cache as an ITable row. It holds exercise mappings
 * and a tempo, and links to a schedule, a program log and body stats by key.
 */
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Helpers;
using System.Collections.Generic;
using Fitness.Shared.Database.Model;

namespace Fitness.Shared.Database.Akavache {
    public class WorkoutLog : WorkoutBase,ITable {
        public int MoodId { get; set; }
        public double UserWeight { get; set; }
        public int Score { get; set; }
        public int TotalLiftTime { get; set; }
        public double? Rating { get; set; }
        public string WorkoutScheduleKey { get; set; }
        public string ProgramLogKey { get; set; }
        /// <summary>
        /// A runtime flag left out of JSON serialization.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [global::Akavache.Sqlite3.Internal.Ignore]
        public bool IsTracking { get; set; }
        public bool IsNonStop { get; set; }
        public string UserId { get; set; }
        public bool IsCompleted { get; set; }

        List<WorkoutLogExerciseMapping> _workoutLogExerciseMappings;
        public List<WorkoutLogExerciseMapping> workoutLogExerciseMappings {
            get {
                // Never returns null: the first read creates an empty list and keeps it.
                if (_workoutLogExerciseMappings == null) {
                    _workoutLogExerciseMappings = new List<WorkoutLogExerciseMapping>();
                }
                return _workoutLogExerciseMappings;
            }
            set { _workoutLogExerciseMappings = value; }
        }
        public Tempo Tempo { get; set; } = new Tempo();

        int weekNo;
        public int WeekNo {
            get {
                // Computed once from DateCreatedLocal as an ISO-8601 week and then kept; a stored
                // 0 is recomputed.
                if (weekNo == 0) {
                    weekNo = Settings.GetIso8601WeekOfYear(DateCreatedLocal);
                }
                return weekNo;
            }
            set { weekNo = value; }

        }
        int year;
        public int Year {
            get {
                // Recomputed from DateCreatedLocal on every read, so a value given to the setter
                // is overwritten on the next read.
                year = DateCreatedLocal.Year;
                return year;
            }
            set { year = value; }
        }
        public double? totalWeightLifted { get; set; } = 0;
        public int WeightUnitId { get; set; } = 1;
        [Newtonsoft.Json.JsonIgnore]
        [global::Akavache.Sqlite3.Internal.Ignore]
        public bool ContinuePlay { get; set; }
        public string BodyStatsKey { get; set; }
    }

    public class Tempo {
        /// <summary>
        /// Defaults: eccentric 2, and eccentric pause, concentric pause and concentric 1 each.
        /// </summary>
        public int Eccentric { get; set; } = 2;
        public int EccentricPause { get; set; } = 1;
        public int ConcentricPause { get; set; } = 1;
        public int Concentric { get; set; } = 1;
    }
}
