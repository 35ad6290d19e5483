using System;
using System.IO;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ixvaTec.Tests
{
    /// <summary>
    /// The phone the tests run on: a fresh user data folder for this test run, and Xamarin.Forms
    /// started headless as the Android stand-in starts it.
    /// </summary>
    static class TestPhone
    {
        static TestPhone()
        {
            var home = Path.Combine(Path.GetTempPath(), "ixvaTec.Tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            Forms.Init(null, null);
        }

        public static void Init() { }
    }
}
