// Stands in for the phone's launcher: tapping the app's icon starts its MainLauncher activity with the launcher intent;
// the main thread then runs until the app has settled, and the launcher reads what the screen shows.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using ixvaTec.Helpers.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AndroidHost
{
    public static class Launcher
    {
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(200);

        // The app is installed: its assembly is on the phone before anything of it runs.
        static Launcher() => Assembly.Load("ixvaTec.Droid");

        public static void Install() { }

        // Taps the app's icon; false if the app has not settled within the timeout.
        public static bool Start(TimeSpan timeout)
        {
            var context = Android.App.Application.Context;
            return OnMainThread(() => context.StartActivity(context.PackageManager.GetLaunchIntentForPackage(context.PackageName)), timeout);
        }

        // Swipes the app away: its activity is paused (the app sleeps) and finished.
        public static bool Close(TimeSpan timeout)
        {
            var activity = Platform.CurrentActivity;
            return activity == null || OnMainThread(() =>
            {
                new Instrumentation().CallActivityOnPause(activity);
                activity.Finish();
            }, timeout);
        }

        // Runs the action on the main thread, then the main loop until it has been idle for a moment.
        public static bool OnMainThread(Action action, TimeSpan timeout)
        {
            DateTime? idleSince = null;
            return Forms.RunMainLoop(() =>
            {
                action?.Invoke();
                action = null;
                if (!Forms.IsIdle)
                {
                    idleSince = null;
                    return false;
                }
                idleSince ??= DateTime.UtcNow;
                return DateTime.UtcNow - idleSince >= Quiet;
            }, timeout);
        }

        // The app's menu, once it is the main page.
        public static ThemedMasterDetailNavigationContainer Menu => Xamarin.Forms.Application.Current?.MainPage as ThemedMasterDetailNavigationContainer;

        // The page in front: the top modal page, else the main page, down through the menu's detail and navigation stacks.
        public static Page PageOnScreen
        {
            get
            {
                var main = Xamarin.Forms.Application.Current?.MainPage;
                var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
                while (page is MasterDetailPage || page is NavigationPage)
                    page = page is MasterDetailPage menu ? menu.Detail : ((NavigationPage)page).CurrentPage;
                return page;
            }
        }

        public static string Screen()
        {
            var page = PageOnScreen;
            var text = $"Page: {page?.GetType().FullName} \"{page?.Title}\"";
            if (Menu != null)
                text += Environment.NewLine + "Menu:" + string.Concat(Menu.MenuEntries.Select(e => $"{Environment.NewLine}  {e.Menu ?? "-"} / {e.Title}"));
            return text;
        }
    }
}
