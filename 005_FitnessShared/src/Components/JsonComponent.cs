using Newtonsoft.Json;

namespace Fitness.Shared.Components
{
    /// <summary>
    /// JSON for backups, sync payloads and error reports. Reference loops are skipped, so objects
    /// that point back at their parents can still be written.
    /// </summary>
    public static class JsonComponent
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };

        public static string SerializeObject<T>(T obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}
