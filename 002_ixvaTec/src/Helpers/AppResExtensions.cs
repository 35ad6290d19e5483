using Fitness.Shared.Resx;

namespace ixvaTec
{
    public static class AppResExtensions
    {
        // The AppRes text for a key, as {resx:Translate} gives it; the key itself when it has none.
        public static string Translate(this string key) => AppRes.ResourceManager.GetString(key, AppRes.Culture) ?? key;
    }
}
