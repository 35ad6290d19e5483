// Stands in for FreshMvvm's FreshBasePageModel and FreshPageModelResolver: XPageModel -> XPage in the same assembly, bound together.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FreshMvvm
{
    public abstract class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler PageWasPopped;

        public IPageModelCoreMethods CoreMethods { get; set; }
        public FreshBasePageModel PreviousPageModel { get; internal set; }
        public Page CurrentPage { get; internal set; }
        public ObservableCollection<ToolbarItem> ToolbarItems { get; } = new ObservableCollection<ToolbarItem>();
        internal string CurrentNavigationServiceName { get; set; } = Constants.DefaultNavigationServiceName;

        public virtual void Init(object initData) { }

        public virtual void ReverseInit(object returnedData) { }

        protected virtual void ViewIsAppearing(object sender, EventArgs e) { }

        protected virtual void ViewIsDisappearing(object sender, EventArgs e) { }

        // True while this page model's page is on the modal stack, above the app's navigation.
        public bool IsModalAndHasPreviousNavigationStack() =>
            CurrentPage != null && Application.Current?.MainPage?.Navigation.ModalStack.Contains(CurrentPage) == true;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;
            backingStore = value;
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }

        internal void RaisePageWasPopped() => PageWasPopped?.Invoke(this, EventArgs.Empty);

        internal void Bind(Page page, object data)
        {
            page.Appearing += ViewIsAppearing;
            page.Disappearing += ViewIsDisappearing;
            CurrentPage = page;
            CoreMethods = new PageModelCoreMethods(page, this);
            Init(data);
            page.BindingContext = this;
        }
    }

    public static class FreshPageModelResolver
    {
        public static Page ResolvePageModel<T>(object initData = null) where T : FreshBasePageModel =>
            Bind(FreshIOC.Container.Resolve<T>(), null, initData);

        // pageType null: the page model's assembly-qualified name with PageModel/ViewModel -> Page.
        internal static Page Bind(FreshBasePageModel pageModel, Type pageType, object data)
        {
            var name = pageModel.GetType().AssemblyQualifiedName.Replace("PageModel", "Page").Replace("ViewModel", "Page");
            pageType = pageType ?? Type.GetType(name) ?? throw new InvalidOperationException($"{name} not found");
            var page = (Page)FreshIOC.Container.Resolve(pageType);
            pageModel.Bind(page, data);
            return page;
        }
    }
}
