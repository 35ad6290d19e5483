// Stand-in for Android (Mono.Android) Android.Util, Webkit, Net, Provider, Widget, Graphics, Views and android.R: the log and toasts
// written to standard error, URIs as text, the one MIME type the app shares (PDF), the platform ids it names, colours and the window's status bar colour.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.Util
{
    public enum LogPriority
    {
        Debug = 3,
    }

    public static class Log
    {
        public static int Info(string tag, string msg) => Write('I', tag, msg);

        public static int Debug(string tag, string msg) => Write('D', tag, msg);

        /// <summary>
        /// Always true here, whatever the tag or level; on Android a tag's default level is INFO,
        /// so Debug is not loggable unless the level is set.
        /// </summary>
        public static bool IsLoggable(string tag, LogPriority level) => true;

        internal static int Write(char level, string tag, string msg)
        {
            var line = $"{level}/{tag}: {msg}";
            Console.Error.WriteLine(line);
            return line.Length;
        }
    }
}

namespace Android.Webkit
{
    public class MimeTypeMap : Java.Lang.Object
    {
        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        MimeTypeMap() { }

        public static string GetFileExtensionFromUrl(string url)
        {
            var path = url.Split('?', '#')[0];
            var name = path.Substring(path.LastIndexOf('/') + 1);
            return name.Contains('.') ? name.Substring(name.LastIndexOf('.') + 1) : "";
        }

        /// <summary>
        /// Only "pdf" maps to a type here, and any other extension gives null, unlike Android,
        /// which knows the common types.
        /// </summary>
        public string GetMimeTypeFromExtension(string extension) => extension == "pdf" ? "application/pdf" : null;
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);

        public static Uri FromFile(Java.IO.File file) => Parse("file://" + file.AbsolutePath);

        sealed class StringUri : Uri
        {
            readonly string text;
            public StringUri(string text) => this.text = text;
            public override string ToString() => text;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionRequestIgnoreBatteryOptimizations = "android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";
        public const string ActionIgnoreBatteryOptimizationSettings = "android.settings.IGNORE_BATTERY_OPTIMIZATION_SETTINGS";
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text) => this.text = text;

        // Test hook: the texts of the toasts shown so far, in order.
        public static List<string> Shown { get; } = new List<string>();

        public static Toast MakeText(Context context, string text, [GeneratedEnum] ToastLength duration) => new Toast(text);

        public void Show()
        {
            lock (Shown)
                Shown.Add(text);
            Util.Log.Write('I', "Toast", text);
        }
    }
}

namespace Android
{
    public sealed class Resource
    {
        public sealed class Drawable
        {
            public const int IcMediaPause = 17301539;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a) => (R, G, B, A) = (r, g, b, a);
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
    }
}

namespace Android.Views
{
    // An activity's window: it keeps the status bar colour set on it.
    public class Window : Java.Lang.Object
    {
        public Android.Graphics.Color StatusBarColor { get; private set; }

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
    }
}
