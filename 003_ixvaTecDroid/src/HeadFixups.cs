// Names the head's files use without importing them.
global using Binder = Android.OS.Binder;
global using ExportAttribute = Java.Interop.ExportAttribute;
global using SsdkUnsupportedException = Com.Samsung.Android.Sdk.SsdkUnsupportedException;
global using PreserveAttribute = Fitness.Shared.Runtime.PreserveAttribute;
global using Resource = ixvaTec.Droid.Resource;

namespace ixvaTec.Droid.Shared
{
    // Battery.cs imports both Android.Provider and Fitness.Shared.Helpers, which each have a Settings.
    internal static class Settings
    {
        public const string ActionRequestIgnoreBatteryOptimizations = Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations;
        public const string ActionIgnoreBatteryOptimizationSettings = Android.Provider.Settings.ActionIgnoreBatteryOptimizationSettings;
    }
}
