// Stand-in for Xamarin.Essentials Preferences: typed values kept in a JSON file (the default shared name) under the user's data folder.
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            AppInfo.PackageName + ".xamarinessentials.json");

        public static string Get(string key, string defaultValue) => Read(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public static DateTime Get(string key, DateTime defaultValue) => DateTime.FromBinary(Read(key, defaultValue.ToBinary()));

        public static void Set(string key, string value) => Write(key, value == null ? null : JsonValue.Create(value));
        public static void Set(string key, bool value) => Write(key, JsonValue.Create(value));
        public static void Set(string key, DateTime value) => Write(key, JsonValue.Create(value.ToBinary()));

        static T Read<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                var node = Load()[key];
                try { return node == null ? defaultValue : node.GetValue<T>(); }
                catch (Exception e) when (e is InvalidOperationException || e is FormatException) { return defaultValue; }
            }
        }

        static void Write(string key, JsonNode value)
        {
            lock (gate)
            {
                var all = Load();
                if (value == null) all.Remove(key); else all[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, all.ToJsonString());
            }
        }

        static JsonObject Load() => File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject ?? new JsonObject() : new JsonObject();
    }
}
