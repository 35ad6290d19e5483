using System;
using System.Globalization;
using System.IO;
using Akavache;
using AndroidHost;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ixvaTec.Tests
{
    /// <summary>
    /// The phone the tests run on: the app installed, a fresh user data folder for this test run, and Xamarin.Forms
    /// started headless as the Android stand-in starts it.
    /// </summary>
    static class TestPhone
    {
        // The phone's language, which the app sets on its main thread once the user picks one.
        public static readonly CultureInfo Language = CultureInfo.CurrentUICulture;

        static TestPhone()
        {
            Launcher.Install();
            FreshDataFolder();
            Forms.Init(null, null);
        }

        public static void Init() { }

        // A phone with nothing stored yet: a new user data folder, where the app's cache is opened again.
        public static string FreshDataFolder()
        {
            var home = Path.Combine(Path.GetTempPath(), "ixvaTec.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            BlobCache.UserAccount?.Dispose();
            BlobCache.UserAccount = null;
            return home;
        }
    }
}
