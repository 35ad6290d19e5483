// Stands in for FreshMvvm's IPageModelCoreMethods / PageModelCoreMethods: navigation through the page model's navigation service, dialogs through its page.
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    // Overloads keep the app's call forms unambiguous: a lone bool is animate, (data, bool[, bool]) is data/modal/animate.
    public interface IPageModelCoreMethods
    {
        Task DisplayAlert(string title, string message, string cancel);
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
        Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons);
        Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel;
        Task PushPageModel<T>(object data, bool isModal) where T : FreshBasePageModel;
        Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel;
        // Reached only as (isAnimate: x): the string parameter keeps positional (bool, bool) calls on (data, isModal).
        Task PushPageModel<T>(bool isAnimate, string _unused = null) where T : FreshBasePageModel;
        Task PushPageModel<T, TPage>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel where TPage : Page;
        Task PopPageModel(bool modal = false, bool animate = true);
        Task PopPageModel(object data, bool modal = false, bool animate = true);
        Task PopPageModel(bool animate, bool rootSetting, bool _unused = false);
        Task PopToRoot(bool animate = true);
        Task PopModalNavigationService(bool animate = true);
        void RemoveFromNavigation<T>(bool removeAll = false) where T : FreshBasePageModel;
        Task<FreshBasePageModel> SwitchSelectedMaster<T>() where T : FreshBasePageModel;
        void SwitchOutRootNavigation(string navigationServiceName);
    }

    public class PageModelCoreMethods : IPageModelCoreMethods
    {
        readonly Page _page;
        readonly FreshBasePageModel _pageModel;

        public PageModelCoreMethods(Page currentPage, FreshBasePageModel pageModel)
        {
            _page = currentPage;
            _pageModel = pageModel;
        }

        IFreshNavigationService Service => FreshIOC.Container.Resolve<IFreshNavigationService>(_pageModel.CurrentNavigationServiceName);

        public Task DisplayAlert(string title, string message, string cancel) => _page.DisplayAlert(title, message, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => _page.DisplayAlert(title, message, accept, cancel);

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) =>
            _page.DisplayActionSheet(title, cancel, destruction, buttons);

        public Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel =>
            Push(FreshIOC.Container.Resolve<T>(), null, data, modal, animate);

        public Task PushPageModel<T>(object data, bool isModal) where T : FreshBasePageModel => PushPageModel<T>(data, isModal, true);

        public Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel => PushPageModel<T>(null, false, animate);

        public Task PushPageModel<T>(bool isAnimate, string _unused = null) where T : FreshBasePageModel => PushPageModel<T>(null, false, isAnimate);

        public Task PushPageModel<T, TPage>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel where TPage : Page =>
            Push(FreshIOC.Container.Resolve<T>(), typeof(TPage), data, modal, animate);

        async Task Push(FreshBasePageModel pageModel, Type pageType, object data, bool modal, bool animate)
        {
            pageModel.PreviousPageModel = _pageModel;
            pageModel.CurrentNavigationServiceName = _pageModel.CurrentNavigationServiceName;
            var page = FreshPageModelResolver.Bind(pageModel, pageType, data);
            await Service.PushPage(page, pageModel, modal, animate);
        }

        public Task PopPageModel(bool modal = false, bool animate = true) => Service.PopPage(modal, animate);

        public Task PopPageModel(object data, bool modal = false, bool animate = true)
        {
            if (data != null)
                _pageModel.PreviousPageModel?.ReverseInit(data);
            return PopPageModel(modal, animate);
        }

        // rootSetting: after leaving this page (modal or pushed), go back to the root of the navigation.
        public async Task PopPageModel(bool animate, bool rootSetting, bool _unused = false)
        {
            await PopPageModel(_pageModel.IsModalAndHasPreviousNavigationStack(), animate);
            if (rootSetting)
                await PopToRoot(animate);
        }

        public Task PopToRoot(bool animate = true) => Service.PopToRoot(animate);

        public Task PopModalNavigationService(bool animate = true) => Service.PopPage(true, animate);

        public void RemoveFromNavigation<T>(bool removeAll = false) where T : FreshBasePageModel
        {
            var navigation = FreshNav.Stack(Service);
            foreach (var page in navigation.NavigationStack.Reverse().ToList())
            {
                if (!(page.BindingContext is T pageModel))
                    continue;
                pageModel.RaisePageWasPopped();
                navigation.RemovePage(page);
                if (!removeAll)
                    break;
            }
        }

        public Task<FreshBasePageModel> SwitchSelectedMaster<T>() where T : FreshBasePageModel => Service.SwitchSelectedRootPageModel<T>();

        public void SwitchOutRootNavigation(string navigationServiceName) =>
            Application.Current.MainPage = (Page)FreshIOC.Container.Resolve<IFreshNavigationService>(navigationServiceName);
    }
}
