// The pages FreshMvvm finds by name (XPageModel -> XPage) for page models whose data an existing page or view shows.
using Xamarin.Forms;

namespace ixvaTec
{
    public class BodyStatsListPage : ContentPage
    {
        public BodyStatsListPage() => Content = new cwBodyStatsListPage();
    }

    public class EditWorkoutPage : NewWorkoutPage { }

    public class ProgramListPage : ProgramTemplateListPage { }

    public class ReorderWorkoutLogExercisesPage : ReorderWorkoutExercisesPage { }

    public class WorkoutExercisePage : ExerciseSearchPage { }

    public class WorkoutGoalMappingPage : ContentPage
    {
        public WorkoutGoalMappingPage() => Content = new cwGoals();
    }
}
