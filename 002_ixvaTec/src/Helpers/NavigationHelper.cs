using FreshMvvm;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ixvaTec.Helpers
{
    public class NavigationHelper
    {
        /// <summary>
        /// Pushes P as a modal page, passing obj as its data. The push happens only when the stack
        /// is empty or the top page's binding context is not already a P; otherwise the call does
        /// nothing.
        /// </summary>
        public static async Task PushModalPageAsync<P, T>(IPageModelCoreMethods CoreMethods, T obj, bool animate = true) where P : FreshBasePageModel
        {
            var navigation = Application.Current.MainPage.Navigation;

            if (navigation.NavigationStack.Count == 0 ||
                !(navigation.NavigationStack.Last().BindingContext is P))
            {
                await CoreMethods.PushPageModel<P>(obj, true, animate);
            }
        }
    }


    public class XboxInfo : View { }
}
