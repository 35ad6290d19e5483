using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using AndroidHost;
using Fitness.Shared.Database;
using Fitness.Shared.Helpers;
using Microsoft.AspNetCore.Builder;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xunit;

namespace ixvaTec.Tests
{
    /// <summary>
    /// The app started as the launcher starts it, on a phone with nothing stored, talking to the backend stand-in
    /// in-process on a free loopback port.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);
        protected readonly WebApplication server;

        protected AppTest()
        {
            TestPhone.Init();
            // A phone of its own: the last test's app process ended with no alarms or notifications left, nobody signed in and no preferences or sets
            // play in memory, nothing owned in the store.
            Xamarin.Forms.Forms.EndProcess();
            var context = Android.App.Application.Context;
            var alarms = (Android.App.AlarmManager)context.GetSystemService(Android.Content.Context.AlarmService);
            foreach (var alarm in alarms.Alarms.Keys.ToList())
                alarms.Cancel(alarm);
            var shown = Android.App.NotificationManager.FromContext(context);
            foreach (var id in shown.Active.Keys.ToList())
                shown.Cancel(id);
            ixvaTec.App.IsSaWatchConnected = false;
            ixvaTec.App.IsInSetsPlay = ixvaTec.App.IsForegroundServiceRunning = false;
            ixvaTec.App.CurrentUser = null;
            Fitness.Shared.Database.AkavacheDB.UserPreferences = null;
            // The rest of what the last app process kept in statics: its language, the catalogue it cached, the logs it tracked.
            Settings.CurrentCultureInfo = null;
            Settings.CurrentLocale = null;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = TestPhone.Language;
            AkavacheDB.CacheExercises = null;
            AkavacheDB.CacheExerciseCategories = null;
            AkavacheDB.CacheSetTypes = null;
            AkavacheDB.CacheMechanicTypes = null;
            AkavacheDB.CacheForceTypes = null;
            foreach (var key in new[] { "currentWorkoutLogKey", "currentProgramLogKey" })
                typeof(AkavacheDB).GetField(key, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Plugin.XFInAppBilling.CrossXFInAppBilling.TestOwnedProducts.Clear();
            Xamarin.Essentials.TextToSpeech.Spoken.Clear();
            // The popups it left open went with it, unclosed: no Disappearing runs the ended app's code again.
            var popups = Rg.Plugins.Popup.Services.PopupNavigation.Instance;
            ((System.Collections.IList)popups.GetType().GetField("stack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popups)).Clear();
            var home = TestPhone.FreshDataFolder();
            server = ApiServer.Start("http://127.0.0.1:0", Path.Combine(home, "server"));
            Environment.SetEnvironmentVariable("IXVATEC_API_URL", server.Urls.First());
        }

        public void Dispose()
        {
            Launcher.Close(Timeout);
            Environment.SetEnvironmentVariable("IXVATEC_API_URL", null);
            server.DisposeAsync().AsTask().Wait();
        }

        // The page model of the page on screen.
        protected static T Model<T>() => Assert.IsAssignableFrom<T>(Launcher.PageOnScreen.BindingContext);

        // Runs a command (or anything else on the main thread) as a tap does, until the app settles.
        protected static void Tap(ICommand command, object parameter = null) => OnMainThread(() => command.Execute(parameter));

        protected static void OnMainThread(Action action) => Assert.True(Launcher.OnMainThread(action, Timeout));

        // Runs the main loop until the condition holds.
        protected static void Until(Func<bool> condition)
        {
            var end = DateTime.UtcNow + Timeout;
            while (!condition() && DateTime.UtcNow < end)
                OnMainThread(null);
            Assert.True(condition());
        }

        // First start: skip the onboarding, register on the login page's register page, then sign in.
        protected static void RegisterAndSignIn(string email)
        {
            Assert.True(Launcher.Start(Timeout));
            Tap(Model<OnBoardingPageModel>().LeftButtonCmd);
            Tap(Model<LoginPageModel>().OnCreateCredentials);
            var register = Model<RegisterPageModel>();
            (register.Email, register.Password, register.FirstName, register.SurName) = (email, "secret12", "Ada", "Lovelace");
            Tap(register.CreateAccountClick);
            var login = Model<LoginPageModel>();
            (login.Email, login.Password) = (email, "secret12");
            Tap(login.OnLoginCredentials);
        }

        // The elements inside an element, all the way down.
        protected static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));

        // What the backend stand-in keeps, read from its userdata.json; null before it has kept anything.
        protected static System.Text.Json.Nodes.JsonNode ServerData()
        {
            var file = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "server", "userdata.json");
            return File.Exists(file) ? System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(file)) : null;
        }

        // A tap on a view through its tap gesture.
        protected static void TapOn(View view) => OnMainThread(() => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view));

        // Picks a menu entry by its title, as a tap on the menu does; returns the page model of the page it shows.
        protected static T OpenMenu<T>(string title)
        {
            var menu = Launcher.Menu;
            var entry = menu.MenuEntries.Single(e => e.Title == title);
            OnMainThread(() => ((SfListView)((Xamarin.Forms.ContentPage)menu.Master).Content).SelectedItem = entry);
            return Model<T>();
        }
    }
}
