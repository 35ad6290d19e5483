/*
 * Provides the base for page models that reorder a workout's exercises. GetInitialData keeps a
 * loading dialog open while GetData runs, and GetData loads exercise groups starting at display
 * order 0 through GetWorkoutExerciseGroups. That method and OrderExercise complete immediately
 * unless a derived class overrides them.
 */
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Resx;
using FreshMvvm;
using PopupEssentials;

namespace ixvaTec
{
    public class BaseReorderWorkoutPageModel : FreshBasePageModel
    {
        public string WorkoutName { get; set; }


        bool isInReOrder;
        public bool IsInReOrder
        {
            get { return isInReOrder; }
            set
            {
                isInReOrder = value;
                RaisePropertyChanged(nameof(IsInReOrder));
            }
        }

        public async Task GetInitialData()
        {
            // The dialog is disposed when the using block ends, so it closes whether loading
            // succeeds or throws.
            using (await Dialogs.Create(AppRes.Loading))
            {
                try
                {
                    await GetData();
                }
                catch (System.Exception e)
                {
                    // Failures are reported instead of rethrown, so callers always see a normal
                    // completion.
                    ExceptionComponent.Report(e, "GetInitialData", "BaseReorderWorkoutPageModel");
                }
            }
        }

        async Task GetData()
        {
            await GetWorkoutExerciseGroups(0);
        }


        public virtual Task GetWorkoutExerciseGroups(int displayOrder)
        {
            return Task.FromResult(true);
        }

        public virtual Task OrderExercise<T>(bool isGroupOrdering, int from, int to, T orderedWorkoutExerciseMapping)
        {
            return Task.FromResult(true);
        }


    }
}
