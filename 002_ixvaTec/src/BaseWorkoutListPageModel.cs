using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fitness.Shared.Database.Model;

namespace ixvaTec
{
    // Base of the workout list pages: every workout loaded, and the ones shown.
    public class BaseWorkoutListPageModel : BasePageModel
    {
        public List<Workout> AllWorkoutTemplates { get; set; }
        public ObservableCollection<Workout> WorkoutTemplates { get; set; }
    }
}
