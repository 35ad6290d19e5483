/*
 * Plain set of boolean flags, one per named screen or list such as workouts, programs, body stats
 * and supplements. Every flag starts false; the class has no attributes or logic, so whatever
 * reads or stores it decides what a true flag means.
 */
using Newtonsoft.Json;

namespace Fitness.Shared.Database.Model
{
    public class InfoPopup
    {
        public bool DashBoard3 { get; set; }
        public bool WorkoutTemplates { get; set; }
        public bool WorkoutTemplate { get; set; }
        public bool Workouts { get; set; }
        public bool Workout { get; set; }
        public bool ProgramTemplates { get; set; }
        public bool ProgramTemplate { get; set; }
        public bool Programs { get; set; }
        public bool Program { get; set; }
        public bool BodyStats { get; set; }
        public bool BodyStatList { get; set; }
        public bool WorkoutLogs { get; set; }
        public bool WorkoutLog { get; set; }
        public bool Schedules { get; set; }
        public bool SetsPlay { get; set; }
        public bool Sets { get; set; }
        public bool ExerciseSearch { get; set; }
        public bool Supplements { get; set; }
        public bool WorkoutReorder { get; set; }
    }
}
