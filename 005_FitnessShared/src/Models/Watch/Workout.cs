/*
 * Data holder with five single-letter auto-properties: two strings, a DateTime, a bool and an int,
 * with no logic.
 */
using System;

namespace Fitness.Shared.Models.Watch
{
    public class Workout
    {
        public string k { get; set; }
        public string n { get; set; }
        public DateTime d { get; set; }
        public bool c { get; set; }
        public int w { get; set; }
    }
}
