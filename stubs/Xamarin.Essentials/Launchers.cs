// Stand-in for Xamarin.Essentials Browser, Launcher and Share: the browser and the share sheet note what they were given; the tasks complete at once.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        // Test hook: the addresses the browser was opened at, in order.
        public static List<string> Opened { get; } = new List<string>();
        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode) { Opened.Add(uri); return Task.FromResult(true); }
        public static Task OpenAsync(Uri uri) { Opened.Add(uri.ToString()); return Task.CompletedTask; }
    }

    public enum BrowserLaunchMode { SystemPreferred }

    public static class Launcher
    {
        public static Task<bool> TryOpenAsync(Uri uri) => Task.FromResult(false);
    }

    public static class Share
    {
        // Test hook: what the share sheet was last opened with.
        public static ShareTextRequest Shown { get; private set; }
        public static Task RequestAsync(ShareTextRequest request) { Shown = request; return Task.CompletedTask; }
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }
        public string Uri { get; set; }
        public string Title { get; set; }
    }
}
