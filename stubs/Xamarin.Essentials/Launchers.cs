// Stand-in for Xamarin.Essentials Browser, Launcher and Share: nothing is opened or shared; the tasks complete at once.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode) => Task.FromResult(false);
        public static Task OpenAsync(Uri uri) => Task.CompletedTask;
    }

    public enum BrowserLaunchMode { SystemPreferred }

    public static class Launcher
    {
        public static Task<bool> TryOpenAsync(Uri uri) => Task.FromResult(false);
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request) => Task.CompletedTask;
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }
        public string Uri { get; set; }
        public string Title { get; set; }
    }
}
