// Stand-in for Android (Mono.Android) Android.OS: bundles, binders, parcels, the build version and power state a test
// can set, and storage that counts as emulated (the app's files go to its folder under the user's data folder).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values;

        public Bundle() => values = new Dictionary<string, object>();

        public Bundle(Bundle b) => values = new Dictionary<string, object>(b.values);

        public void PutString(string key, string value) => values[key] = value;

        public string GetString(string key) => values.GetValueOrDefault(key) as string;

        public void PutInt(string key, int value) => values[key] = value;

        public int GetInt(string key, int defaultValue) => values.GetValueOrDefault(key) as int? ?? defaultValue;
    }

    public interface IBinder : IJavaObject { }

    public class Binder : Java.Lang.Object, IBinder { }

    public interface IParcelable : IJavaObject
    {
        int DescribeContents();
        void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags);
    }

    public interface IParcelableCreator : IJavaObject { }

    public sealed class Parcel : Java.Lang.Object { }

    [Flags]
    public enum ParcelableWriteFlags
    {
        None = 0,
    }

    public enum BuildVersionCodes
    {
        M = 23,
        N = 24,
        O = 26,
    }

    public static class Build
    {
        public static class VERSION
        {
            // Settable by a test, to take the code paths of older Android versions.
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.O;
        }
    }

    public sealed class PowerManager : Java.Lang.Object
    {
        internal static readonly PowerManager Instance = new PowerManager();

        PowerManager() { }

        // Test hook: whether the user let the app ignore battery optimisations (the phone starts with it optimised).
        public static bool IgnoringBatteryOptimizations { get; set; }

        public bool IsIgnoringBatteryOptimizations(string packageName) => IgnoringBatteryOptimizations;
    }

    public static class Environment
    {
        public static bool IsExternalStorageEmulated => true;
    }
}
