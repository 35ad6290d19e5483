// Stand-in for Xamarin.Essentials AppInfo, DeviceInfo, DeviceDisplay and Connectivity: plain answers for a networked phone without a screen.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        static AssemblyName App => Assembly.GetEntryAssembly()?.GetName();
        public static string PackageName => App?.Name ?? "app";
        public static string VersionString => App?.Version?.ToString(3) ?? "1.0.0";
    }

    public static class DeviceInfo
    {
        public static string Manufacturer => "unknown";
        public static string Model => Environment.MachineName;
        public static DevicePlatform Platform => new DevicePlatform("Android");
        public static string VersionString => Environment.OSVersion.Version.ToString();
    }

    public readonly struct DevicePlatform
    {
        readonly string name;
        internal DevicePlatform(string name) => this.name = name;
        public override string ToString() => name;
    }

    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
        /// <summary>
        /// Width is zero here, while Xamarin.Essentials reports the real display's metrics.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => default;
    }

    public readonly struct DisplayInfo
    {
        public double Width { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
        public static IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };
    }

    public enum NetworkAccess { Internet }

    public enum ConnectionProfile { WiFi }
}
