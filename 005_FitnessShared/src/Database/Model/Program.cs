/*
 * Training program stored in the Program table, holding its owner, IAPid, week and time summaries,
 * linked workouts and schedules, and goal ids. Its lock state is worked out from global settings
 * on each read and is never stored.
 */
namespace Fitness.Shared.Database.Model
{
    using global::Akavache.Sqlite3.Internal;
    using Fitness.Shared.Database.Model.Shared;
    using Fitness.Shared.Helpers;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    [Table(nameof(Program))]
    public class Program : BaseProps
    {
        private bool? _isLocked;

        public string UserId { get; set; }
        public int ProgramWorkoutTypeId { get; set; }

        public string IAPid { get; set; }
        public string description { get; set; }
        public bool isCustom { get; set; }

        [JsonIgnore]
        [Ignore]
        public bool? isLocked
        {
            // Never null. The program is locked only when IAPid is set, the app is the free
            // version, the user is unsubscribed and the program is not custom. For example, with
            // all four true the result is true, but isCustom true gives false.
            get
            {
                if (IAPid == null || !Settings.IsFreeVersion || Settings.IsSubscribed || isCustom)
                {
                    _isLocked = false;
                }
                else
                {
                    _isLocked = true;
                }
                return _isLocked;
            }
        }
        public int? averageDaysPerWeek { get; set; }
        [MaxLength(50)]
        public string averageWorkoutTime { get; set; }
        [MaxLength(50)]
        public string totalTimeWeek { get; set; }
        public int totalWeeks { get; set; } = 1;

        public bool? IsActive { get; set; }
        /// <summary>
        /// In JSON the key is imageUrl, while the property keeps the name imageurl.
        /// </summary>
        [JsonProperty(PropertyName = "imageUrl")]
        public string imageurl { get; set; }

        public List<ProgramWorkoutMapping> programWorkoutMappings { get; set; }
        public List<WorkoutSchedule> workoutSchedules { get; set; }
        public List<int> Goals { get; set; }
        public bool IsShared { get; set; }
    }
}
