/*
 * Extends the Syncfusion KanbanModel card with workout keys and ids, a custom flag, a completed
 * flag, and a date, week and day, so each card can identify its workout.
 */
using System;
using Fitness.Shared.Database.Model;
using Syncfusion.SfKanban.XForms;

namespace ixvaTec.Helpers.Models
{
    public class WorkoutKanbanModel : KanbanModel
    {
        public string WorkoutScheduleKey { get; set; }

        public string WorkoutLogKey { get; set; }
        public string WorkoutKey { get; set; }
        public int WorkoutId { get; set; }

        public bool IsCustomWorkout { get; set; }
        public bool IsCompleted { get; set; }

        public DateTime WorkoutDate { get; set; }
        public int DayNo { get; set; }
        public int WeekNo { get; set;  }
    }
}
