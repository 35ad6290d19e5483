using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Database.Model;

namespace ixvaTec
{
    // Base of the workout list pages: every workout loaded, and the ones shown.
    public class BaseWorkoutListPageModel : BasePageModel
    {
        public List<Workout> AllWorkoutTemplates { get; set; }
        public ObservableCollection<Workout> WorkoutTemplates { get; set; }

        // The workouts loaded, narrowed by the search text and the place, level, gender and offline filters (id 0: all).
        public override Task FindAsync()
        {
            if (AllWorkoutTemplates != null && !IsLoading)
            {
                WorkoutTemplates = new ObservableCollection<Workout>(FullTextSearch(AllWorkoutTemplates).Where(w =>
                    (!(SelectedPlace?.id > 0) || w.LocationTypeId == SelectedPlace.id) &&
                    (!(SelectedLevel?.id > 0) || w.LevelId == SelectedLevel.id) &&
                    (!(SelectedGender?.id > 0) || w.GenderId == 0 || w.GenderId == SelectedGender.id) &&
                    (!ShowOnlyOfflineData || !w.IsInRemote)));
                RaisePropertyChanged(nameof(WorkoutTemplates));
                TotalCount = WorkoutTemplates.Count;
                RaisePropertyChanged(nameof(TotalCount));
            }
            return Task.FromResult(true);
        }
    }
}
