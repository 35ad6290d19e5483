/*
 * Property bag holding user inputs (gender id, age, goal, level, equipment, available minutes and
 * exercise categories) and three totals for cardio time, exercises and sets, which only code
 * inside this assembly can set.
 */
using System.Collections.Generic;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Model = Fitness.Shared.Database.Model;

namespace ixvaTec.Database.Akavache
{
    public class WizardModal
    {
        public int GenderId { get; set; }
        public int Age { get; set; }
        public string Goal { get; set; }
        public Level Level { get; set; }
        public List<Model.Equipment> Equipments { get; set; }
        public int TimeInMins { get; set; }
        public List<Model.ExerciseCategory> ExerciseCategories { get; set; }
        public int TotalCardioTime { get; internal set; }
        public int TotalExercises { get; internal set; }
        public int TotalSets { get; internal set; }
    }
}
