// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: LoadApplication makes the app current, shows
// its pages (each page is platform-enabled when it joins the app, as a renderer would do) and starts it; the
// activity's pause and resume put the app to sleep and resume it.
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        Application application;
        bool paused;

        protected void LoadApplication(Application application)
        {
            this.application = Application.Current = application;
            application.DescendantAdded += (sender, e) => Show(e.Element);
            application.ModalPushing += (sender, e) => Show(e.Modal);
            application.PageAppearing += (sender, page) => Show(page);
            Show(application.MainPage);
            application.SendStart();
        }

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
            if (element != null)
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                    Show(child);
        }
    }
}
