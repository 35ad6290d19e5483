/*
 * Start-up and device-level tests. StartTests registers and signs a user in, then restarts the app
 * or refreshes data, and checks what is on screen, the menu, and the Akavache cache against the
 * seed file and the test server. Catalogue freshness is checked twice: through the app's own
 * refresh, and with a direct HTTP request that reuses the sync time the app stored as its
 * If-Modified-Since header. HeadTests first runs TestPhone's static setup, then checks the file
 * service and a broadcast receiver's round trip through MessagingCenter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.Content;
using AndroidHost;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers.File;
using FreshMvvm;
using Microsoft.AspNetCore.Builder;
using myNotifications;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xunit;

namespace ixvaTec.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public async Task AfterSigningIn_TheNextStartShowsTheDashboardWithTheMenu_AndTheSeedCatalogueIsCached()
        {
            // Closing and starting again means the dashboard checks below apply to a later start
            // with a signed-in user, not to the sign-in flow itself.
            RegisterAndSignIn("j1@example.com");
            Assert.True(Launcher.Close(Timeout));

            Assert.True(Launcher.Start(Timeout));

            Model<MainPageModel>();
            // The entry count and the first entry's title pin the menu layout, so adding, removing
            // or reordering entries breaks this test.
            Assert.Equal(14, Launcher.Menu.MenuEntries.Count);
            Assert.Equal(Fitness.Shared.Resx.AppRes.Dashboard, Launcher.Menu.MenuEntries[0].Title);
            // Expected names come from seed/exercises.json beside the test assembly. Both sides
            // are sorted, so cache order is ignored, but duplicate names must still match in
            // number.
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed", "exercises.json"))).AsArray();
            var cached = await new AkavacheDB().Get<List<Exercise>>("CacheExercises");
            Assert.Equal(seed.Select(e => (string)e["name"]).OrderBy(n => n), cached.Select(e => e.name).OrderBy(n => n));
            Assert.NotEmpty(await new AkavacheDB().Get<List<Workout>>("CacheWorkouts"));
        }

        [Fact]
        public async Task CatalogueRefresh_FillsTheCache_ThenGets304s_AndTheLicenceIsRefused()
        {
            RegisterAndSignIn("api@example.com");
            var db = new ixvaTec.Database.ixvaTecDB();
            // The refresh called with true must leave a SyncInfo whose Exercises value is set; the
            // direct request below sends that value as its If-Modified-Since.
            Assert.True(await db.GetAzureData(true));
            var syncInfo = await db.Get<SyncInfo>("SyncInfo");
            Assert.NotNull(syncInfo.Exercises);

            // A second refresh, without the argument, must also report success; the cache counts
            // are checked only after both refreshes.
            Assert.True(await db.GetAzureData());

            Assert.Equal(5, (await db.Get<List<Exercise>>("CacheExercises")).Count);
            Assert.Equal(2, (await db.Get<List<Workout>>("CacheWorkouts")).Count);
            Assert.NotEmpty(await db.Get<List<Goal>>("CacheGoals"));
            using var http = new System.Net.Http.HttpClient();
            // This request bypasses the app and goes to the test server's first URL, so it checks
            // that the server itself answers 304 for the sync time the app stored.
            var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, server.Urls.First() + "/core/api/exercises/1/en");
            request.Headers.IfModifiedSince = (await db.Get<SyncInfo>("SyncInfo")).Exercises;
            Assert.Equal(System.Net.HttpStatusCode.NotModified, (await http.SendAsync(request)).StatusCode);

            // The check must return true and still leave the app in its free version, so a true
            // result alone does not mean a licence was granted.
            Assert.True(await ixvaTec.Database.Azure.SyncService.CheckLicenseInformationAsync(1));
            Assert.True(Fitness.Shared.Helpers.Settings.IsFreeVersion);
        }

        [Fact]
        public void EachMenuEntry_OpensItsPage_BuiltWithItsPageModelBound()
        {
            RegisterAndSignIn("menu@example.com");
            var menu = Launcher.Menu;

            // Entries are opened by title, and menu.Pages is indexed by title, so each title has
            // to be unique.
            foreach (var entry in menu.MenuEntries)
            {
                OpenMenu<FreshBasePageModel>(entry.Title);
                var page = Launcher.PageOnScreen;
                // The detail on screen must be the same instance cached in menu.Pages for that
                // title, not a newly built page.
                Assert.Same(menu.Pages[entry.Title], menu.Detail);
                // This enforces the naming rule that a page of type X is bound to a
                // FreshBasePageModel of type XModel; for example, MainPage must be bound to
                // MainPageModel.
                Assert.Equal(page.GetType().Name + "Model", Assert.IsAssignableFrom<FreshBasePageModel>(page.BindingContext).GetType().Name);
            }
        }
    }

    // The head's own code on the Android stand-in.
    public class HeadTests
    {
        /// <summary>
        /// Calling the empty Init makes sure TestPhone's static constructor has run, so the app is
        /// installed, the data folder is set and Forms is started before any test body.
        /// </summary>
        public HeadTests() => TestPhone.Init();

        [Fact]
        public async Task FileImplSavesAndReadsBack_AndTheSetsPlayReceiverDeliversTheButtonsActionOnUpdateLog()
        {
            // DependencyService must resolve IFile to the Droid FileImpl itself; the
            // save-then-read round trip goes through that implementation.
            var file = Assert.IsType<ixvaTec.Droid.Shared.FileImpl>(DependencyService.Get<IFile>());
            Assert.True(await file.Save("notes.txt", "leg day"));
            Assert.Equal("leg day", await file.Read("notes.txt"));

            string received = null;
            // The subscription is made before the intent is sent, so the message cannot arrive
            // before anyone listens.
            MessagingCenter.Subscribe<object, string>(this, "UpdateLog", (sender, action) => received = action);
            myNotifications.Helpers.ToPendingIntent<SetsPlayBroadcastReceiver>(new Notification { Id = 3 }, 1, Android.App.PendingIntentFlags.UpdateCurrent, "addset").Send();
            // The receiver's work finishes asynchronously, so the test waits for it, with a
            // ten-second bound, before reading the result.
            Assert.True(BroadcastReceiver.WaitForPendingWork(TimeSpan.FromSeconds(10)));
            // Unsubscribing before the assertion keeps this handler from staying registered if the
            // assertion fails.
            MessagingCenter.Unsubscribe<object, string>(this, "UpdateLog");
            Assert.Equal("addset", received);
        }
    }
}
