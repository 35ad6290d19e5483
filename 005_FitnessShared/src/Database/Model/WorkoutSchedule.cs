using System;
using Akavache.Sqlite3.Internal;
using Fitness.Shared.Database.Model;
using Newtonsoft.Json;

namespace Fitness.Shared.Database.Model
{
    /// <summary>
    /// One scheduled workout, either on its own or as one day of a program.
    /// </summary>
    public class WorkoutSchedule
    {
        [PrimaryKey]
        [AutoIncrement]
        [Unique]
        [NotNull]
        public int id { get; set; }
        public string Key { get; set; } //programkey_workouKey

        //If true then it is not chooose by user else it is part of custom program
        public bool isCustomWorkout { get; set; }
        public bool IsCompleted { get; set; }
        public int? NotificationId { get; set; }
        private DateTimeOffset startTime;
        private DateTimeOffset endTime;
        public string WorkoutKey { get; set; }
        public string WorkoutLogKey { get; set; }

        public int workoutid { get; set; }
        public int programId { get; set; }
        public string ProgramLogKey {get;set;}
        /// <summary>
        /// Raw times coming from deserialization. When set, they override the offset fields on each
        /// read.
        /// </summary>
        public DateTime? starttime { internal get; set; }
        public DateTime? endtime { internal get; set; }

        /// <summary>
        /// Adds one hour to starttime before converting it to a DateTimeOffset. For example, 08:00
        /// gives 09:00.
        /// </summary>
        public DateTimeOffset StartTime { get { if (starttime != null) { startTime = (DateTimeOffset)starttime.Value.AddHours(1); } return startTime; } set { startTime = value; } }

        public DateTimeOffset EndTime { get { if (endtime != null) { endTime = (DateTimeOffset)endtime.Value.AddHours(1); } return endTime; } set { endTime = value; } }

        public string color { get; set; }
        public string location { get; set; }
        public bool repeated { get; set; }
        public string notes { get; set; }
        public string recurrenceRule { get; set; }
        //When scheduling program this is the week number for program
        public int WeekNo { get; set; }
        //When scheduling program this is the day number for program
        public int DayNo { get; set; }

        //When scheduling program if is rest day
        [JsonIgnore]
        [Ignore]
        public bool IsRestDay { get; set; } = false;

        [JsonIgnore]

        [Ignore]
        public Workout workout { get; set; }

        [JsonIgnore]

        [Ignore]
        public Program program { get; set; }

        [JsonIgnore]
        [Ignore]
        public string ImagePath { get; set; } = "muscular_systems_front.png";
        /// <summary>
        /// Defaults to a single week.
        /// </summary>
        public int totalWeeks { get; set; } = 1;
    }
}
