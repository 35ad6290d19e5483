/*
 * Backs an action sheet popup: it holds the actions to show and the navigation used to close the
 * popup, and its command reports the chosen string to subscribers before popping the popup.
 */
using FreshMvvm;
using System;
using System.Collections.Generic;
using PopupEssentials.Models;
using Xamarin.Forms;

namespace PopupEssentials.Pages
{
    public class ActionSheetPopupPageModel : FreshBasePageModel
    {
        public event EventHandler<string> CallBackEvent;
        public INavigation Navigation { get; set; }
        public Command ActionCompleted
        {
            get
            {
                // Each read builds a fresh command.
                return new Command<string>(CompleteAction);
            }
        }
        async void CompleteAction(string result)
        {
            // Subscribers are called before the popup closes.
            CallBackEvent?.Invoke(this, result);
            await PromptDialogs.PopAllPopupAsync<ActionSheetPopupPage>(Navigation, false);
        }
        public List<Actions> Actions { get; set; }
        public ActionSheetPopupPageModel
            (
            List<Actions> actions,
            INavigation navigation)
        {
            this.Actions = actions;
            this.Navigation = navigation;
            // Tells bindings that the list was set.
            this.RaisePropertyChanged("Actions");
        }
    }
}
