/*
 * Loads a custom workout's data through GetWorkoutExerciseGroups(0), an override hook whose base
 * version does nothing.
 */
using System.Threading.Tasks;

namespace ixvaTec
{
    public class BaseCustomWorkoutPageModel : BaseWorkoutPageModel
    {
        public override async Task GetData()
        {
            await GetWorkoutExerciseGroups(0);
        }

        public virtual async Task GetWorkoutExerciseGroups(int displayOrderDeleted)
        {
            await Task.FromResult(true);
        }
    }
}
