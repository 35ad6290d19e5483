// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: LoadApplication makes the app current, shows
// its pages (each page is platform-enabled when it joins the app, and the page in front appears, as the renderers
// do) and starts it; the activity's pause and resume put the app to sleep and resume it.
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        Application application;
        Page shown;
        bool paused;

        protected void LoadApplication(Application application)
        {
            this.application = Application.Current = application;
            application.DescendantAdded += (sender, e) => Show(e.Element);
            application.ModalPushing += (sender, e) => Show(e.Modal);
            application.PageAppearing += (sender, page) => Show(page);
            application.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(Application.MainPage)) Show(application.MainPage); };
            application.DescendantAdded += (sender, e) => ShowScreen();
            application.DescendantRemoved += (sender, e) => ShowScreen();
            application.ModalPushed += (sender, e) => ShowScreen();
            application.ModalPopped += (sender, e) => ShowScreen();
            Show(application.MainPage);
            // As the real activity does before the app starts: a VIEW intent's link is handed to the app.
            if (Intent?.Action == global::Android.Content.Intent.ActionView && !string.IsNullOrWhiteSpace(Intent.DataString))
                application.SendOnAppLinkRequestReceived(new System.Uri(Intent.DataString));
            application.SendStart();
            ShowScreen();
        }

        // As the renderers do once the screen is laid out: the page now in front (the top modal page, else the main
        // page down through the menu's detail and the navigation stacks) appears, and the one it replaced disappears.
        void ShowScreen() => Device.BeginInvokeOnMainThread(() =>
        {
            var page = application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? application.MainPage;
            while (page is MasterDetailPage || page is NavigationPage)
                page = page is MasterDetailPage menu ? menu.Detail : ((NavigationPage)page).CurrentPage;
            if (page == shown)
                return;
            shown?.SendDisappearing();
            (shown = page)?.SendAppearing();
        });

        protected override void OnPause()
        {
            base.OnPause();
            paused = true;
            application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (paused)
                application?.SendResume();
            paused = false;
        }

        // A page that is not platform-enabled holds back its alerts and action sheets.
        static void Show(Element element)
        {
            if (element is Page page)
                page.IsPlatformEnabled = true;
            if (element is TabbedPage tabs)
            {
                tabs.CurrentPageChanged -= TabChanged;
                tabs.CurrentPageChanged += TabChanged;
            }
            if (element != null)
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                    Show(child);
        }

        // As the tabbed page's renderer does: the tab picked appears.
        static void TabChanged(object sender, System.EventArgs e) => ((TabbedPage)sender).CurrentPage?.SendAppearing();
    }
}
