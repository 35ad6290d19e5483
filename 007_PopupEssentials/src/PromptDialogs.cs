/*
 * Shows popup dialogs and turns the user's response into an awaitable string. ShowAsync pushes a
 * prompt page, subscribes to its callback, then waits on a thread-pool thread until either the
 * callback or the page's Disappearing handler sets an auto-reset wait handle. DisplayActionSheet
 * follows the same pattern, completing a TaskCompletionSource from the page model's event instead.
 * Both show their page through PushNewPopup, which clears the popup stack before pushing.
 * PopAllPopupAsync<T> removes popups of one type and swallows any exception.
 */
using PopupEssentials.Models;
using PopupEssentials.Pages;
using PopupEssentials.Settings;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PopupEssentials
{
    public class PromptDialogs
    {
        /// <summary>
        /// Returns the text from the page's callback, or "" when the page closes without one or the
        /// callback passes null.
        /// </summary>
        public static async Task<string> ShowAsync<T>(string title, string cancelText, string oktext, PromptSettings promptSettings)
        {
            string result = "";
            // Auto-reset, so one Set releases the single WaitOne below; a later Set from
            // Disappearing after the callback has no waiter.
            EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            PromptStringPopupPage popupPage = new PromptStringPopupPage(title, cancelText, oktext, promptSettings);
            popupPage.Disappearing += (sender, e) =>
            {
                popupPage.CallbackEvent -= sender_CallbackEvent;
                // Closing without Save releases the wait too, with the empty result.
                waitHandle.Set();
            };
            await PushNewPopup(popupPage);
            popupPage.CallbackEvent += sender_CallbackEvent;
            // Waiting inside Task.Run keeps the blocking WaitOne off the calling thread while the
            // popup is open.
            await Task.Run(() => waitHandle.WaitOne());

            void sender_CallbackEvent(object sender, string e)
            {
                // A null callback value leaves result as the initial empty string.
                if (e != null)
                {
                    result = e.ToString();
                }
                waitHandle.Set();
            }

            return result;
        }

        public static async Task PushNewPopup(PopupPage page, INavigation navigation = null)
        {
            // Every open popup is removed first, whatever its type.
            await PopupNavigation.Instance.PopAllAsync();
            if (navigation == null)
            {
                // With no navigation passed, one is resolved from DependencyService, so an
                // INavigation registration must exist.
                navigation = DependencyService.Get<INavigation>();
            }
            await navigation.PushPopupAsync(page);
        }

        public static async Task PushNewPopup<T>(PopupPage page, INavigation navigation = null)
        {
            // Only popups of type T are removed before the push.
            await PopupNavigation.Instance.PopAllAsync<T>();
            if (navigation == null)
            {
                navigation = DependencyService.Get<INavigation>();
            }
            await navigation.PushPopupAsync(page);
        }

        public static async Task PopAllPopupAsync<T>(INavigation navigation, bool animate = false)
        {
            try
            {
                // Nothing is popped when no popup of type T is on the stack.
                if (PopupNavigation.Instance.PopupStack.Any(p => p is T))
                {
                    await Task.Delay(100);
                    await navigation.PopAllPopupAsync<T>(animate);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the string the page model reports, or null when the sheet is dismissed first.
        /// </summary>
        public static async Task<string> DisplayActionSheet(List<Actions> actions, ActionSheetSettings actionSheetSettings = null)
        {
            var taskCompletionSource = new TaskCompletionSource<string>();
            var actionSheetPopupPage = new ActionSheetPopupPage(actions, actionSheetSettings, "AutOptions");

            actionSheetPopupPage.Disappearing += (sender, e) =>
            {
                ((ActionSheetPopupPageModel)actionSheetPopupPage.BindingContext).CallBackEvent -= PageModel_CallBackEvent;
                // Closing without a choice completes the wait too, with null.
                taskCompletionSource.TrySetResult(null);
            };

            await PushNewPopup(actionSheetPopupPage);

            ((ActionSheetPopupPageModel)actionSheetPopupPage.BindingContext).CallBackEvent += PageModel_CallBackEvent;

            // Stays pending until the page model raises CallBackEvent or the sheet closes;
            // TrySetResult keeps a second result from throwing.
            return await taskCompletionSource?.Task;

            void PageModel_CallBackEvent(object sender, string e)
            {
                // TrySetResult keeps only the first result.
                taskCompletionSource?.TrySetResult(e);
            }
        }
    }
}
