/*
 * Groups a list of workout log set mappings under an integer id.
 */
using System.Collections.Generic;
using ixvaTec.Database;
using Akavache;
using Fitness.Shared.Database.Akavache;

namespace ixvaTec
{
    class GrouppedWorkoutLogSet
    {
        public int id { get; set; }
        public List<WorkoutLogSetMapping> WorkoutLogSetMappings { get; set; }
    }
}
