// Stands in for FreshMvvm's IFreshNavigationService and its navigation containers (a NavigationPage, a master/detail menu).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IFreshNavigationService
    {
        string NavigationServiceName { get; }
        Task PushPage(Page page, FreshBasePageModel model = null, bool modal = false, bool animated = true);
        Task PopPage(bool modal = false, bool animate = true);
        Task PopToRoot(bool animate = true);
        Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>() where T : FreshBasePageModel;
    }

    public class FreshNavigationContainer : NavigationPage, IFreshNavigationService
    {
        public FreshNavigationContainer(Page page, string navigationPageName) : base(page)
        {
            NavigationServiceName = navigationPageName;
            if (FreshNav.Model(page) is FreshBasePageModel pageModel)
                pageModel.CurrentNavigationServiceName = navigationPageName;
            FreshNav.RaisePageWasPoppedOnPop(this);
            FreshIOC.Container.Register<IFreshNavigationService>(this, navigationPageName);
        }

        public string NavigationServiceName { get; }

        /// <summary>
        /// The page is pushed as given, even when modal; FreshMvvm wraps a modal page in a new
        /// navigation container first.
        /// </summary>
        public Task PushPage(Page page, FreshBasePageModel model = null, bool modal = false, bool animated = true) =>
            FreshNav.Push(Navigation, Navigation, page, modal, animated);

        public Task PopPage(bool modal = false, bool animate = true) => FreshNav.Pop(Navigation, Navigation, modal, animate);

        public Task PopToRoot(bool animate = true) => Navigation.PopToRootAsync(animate);

        public Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>() where T : FreshBasePageModel => Task.FromResult<FreshBasePageModel>(null);
    }

    // Each menu entry is a root page in its own container page; the selected one is the Detail.
    public class FreshMasterDetailNavigationContainer : MasterDetailPage, IFreshNavigationService
    {
        readonly ObservableCollection<string> _pageNames = new ObservableCollection<string>();

        public FreshMasterDetailNavigationContainer(string navigationServiceName)
        {
            NavigationServiceName = navigationServiceName;
            RegisterNavigation();
        }

        public string NavigationServiceName { get; }
        public Dictionary<string, Page> Pages { get; } = new Dictionary<string, Page>();

        public void Init(string menuTitle, string menuIcon = null)
        {
            CreateMenuPage(menuTitle, menuIcon);
            RegisterNavigation();
        }

        protected void RegisterNavigation() => FreshIOC.Container.Register<IFreshNavigationService>(this, NavigationServiceName);

        public virtual void AddPage<T>(string title, object data = null) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel<T>(data);
            FreshNav.Model(page).CurrentNavigationServiceName = NavigationServiceName;
            var container = CreateContainerPage(page);
            if (container is NavigationPage navigationPage)
                FreshNav.RaisePageWasPoppedOnPop(navigationPage);
            Pages.Add(title, container);
            _pageNames.Add(title);
            if (Pages.Count == 1)
                Detail = container;
        }

        protected virtual Page CreateContainerPage(Page page) => new NavigationPage(page);

        protected virtual void CreateMenuPage(string menuPageTitle, string menuIcon = null)
        {
            var listView = new ListView { ItemsSource = _pageNames };
            listView.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem is string title && Pages.TryGetValue(title, out var page))
                    Detail = page;
                IsPresented = false;
            };
            var menuPage = new ContentPage { Title = menuPageTitle, Content = listView };
            if (menuIcon != null)
                menuPage.IconImageSource = menuIcon;
            Master = menuPage;
        }

        public Task PushPage(Page page, FreshBasePageModel model = null, bool modal = false, bool animated = true) =>
            FreshNav.Push(Detail.Navigation, Navigation, page, modal, animated);

        public Task PopPage(bool modal = false, bool animate = true) => FreshNav.Pop(Detail.Navigation, Navigation, modal, animate);

        public Task PopToRoot(bool animate = true) => Detail.Navigation.PopToRootAsync(animate);

        public Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>() where T : FreshBasePageModel
        {
            var container = Pages.Values.FirstOrDefault(p => FreshNav.Model((p as NavigationPage)?.RootPage ?? p) is T);
            if (container != null)
                Detail = container;
            IsPresented = false;
            return Task.FromResult(FreshNav.Model(Detail));
        }
    }

    internal static class FreshNav
    {
        internal static FreshBasePageModel Model(Page page) => ((page as NavigationPage)?.CurrentPage ?? page)?.BindingContext as FreshBasePageModel;

        internal static INavigation Stack(IFreshNavigationService service) =>
            service is MasterDetailPage masterDetail ? masterDetail.Detail.Navigation : ((Page)service).Navigation;

        internal static void RaisePageWasPoppedOnPop(NavigationPage navigationPage)
        {
            navigationPage.Popped += (sender, e) => Model(e.Page)?.RaisePageWasPopped();
            navigationPage.PoppedToRoot += (sender, e) =>
            {
                foreach (var page in ((PoppedToRootEventArgs)e).PoppedPages)
                    Model(page)?.RaisePageWasPopped();
            };
        }

        internal static Task Push(INavigation stack, INavigation modals, Page page, bool modal, bool animated) =>
            modal ? modals.PushModalAsync(page, animated) : stack.PushAsync(page, animated);

        internal static async Task Pop(INavigation stack, INavigation modals, bool modal, bool animate)
        {
            if (modal)
                Model(await modals.PopModalAsync(animate))?.RaisePageWasPopped();
            else
                await stack.PopAsync(animate);
        }
    }
}
