/*
 * Shows popup dialogs and turns their callback events into awaitable results. ShowAsync pushes a
 * prompt page and blocks a thread-pool thread on a wait handle until the page replies or
 * disappears, then parses the reply as a decimal or an int. DisplayCompleteWorkout completes a
 * TaskCompletionSource with the value its page raises.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database.Akavache;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Fitness.Shared.Helpers.CompleteWorkoutResult;

namespace ixvaTec.Helpers.Controls
{
    public class PromptFitnessDialogs
    {
        /// <summary>
        /// Any T other than decimal is parsed as int and then converted with Convert.ChangeType,
        /// which can throw for types that int cannot convert to; that exception is reported.
        /// </summary>
        public static async Task<T> ShowAsync<T>(
        string title, string cancelText, string okText, string formatString = null, T cancelValue = default)
        {
            // Stays cancelValue on cancel or when an error is reported; text that fails to parse
            // gives 0.
            T measure = cancelValue;
            try
            {
                var isDecimal = typeof(T) == typeof(decimal);
                // AutoReset handle: a single Set releases the one waiter, whether the Set comes
                // from the reply or from the page disappearing.
                var waitHandle = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset);

                var popupPage = new PromptPopupPage(title, cancelText, okText, default, default, isDecimal, formatString);

                EventHandler<string> callback = (sender, e) =>
                {
                    // A null reply leaves the measure at cancelValue and still releases the wait.
                    if (e != null)
                    {
                        if (isDecimal)
                        {
                            decimal convert;
                            decimal.TryParse(e.ToString(), out convert);
                            measure = (T)Convert.ChangeType(convert, typeof(T));
                        }
                        else
                        {
                            int input;
                            int.TryParse(e.ToString(), out input);
                            measure = (T)Convert.ChangeType(input, typeof(T));
                        }
                    }
                    waitHandle.Set();
                };
                // Closing the page without a reply also releases the wait, so the method returns
                // cancelValue.
                popupPage.Disappearing += delegate { popupPage.CallbackEvent -= callback; waitHandle.Set(); };

                await PopupEssentials.PromptDialogs.PushNewPopup(popupPage);

                popupPage.CallbackEvent += callback;

                // The wait runs on a pool thread so that the calling thread stays free to run the
                // popup.
                await Task.Run(() => waitHandle.WaitOne());
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, nameof(title), title);
            }

            return measure;
        }

        public static async Task<name> DisplayCompleteWorkout(WorkoutLog workoutLog, bool showCompleteLater, INavigation navigation)
        {
            TaskCompletionSource<name> taskCompletionSource = new TaskCompletionSource<name>();
            var completeWorkoutPopupPage = new CompleteWorkoutPopupPage(workoutLog, showCompleteLater);
            // TrySetResult keeps the first value raised; later events do not change it.
            EventHandler<name> callback = (sender, e) =>
            {
                taskCompletionSource?.TrySetResult(e);
            };
            // Disappearing only detaches the handler; the task completes only through the
            // callback.
            completeWorkoutPopupPage.Disappearing += delegate { completeWorkoutPopupPage.CallbackEvent -= callback; };
            await PopupEssentials.PromptDialogs.PushNewPopup(completeWorkoutPopupPage, navigation);
            completeWorkoutPopupPage.CallbackEvent += callback;
            return await taskCompletionSource?.Task;
        }
    }
}
