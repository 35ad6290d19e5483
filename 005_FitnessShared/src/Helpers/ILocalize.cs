using System.Globalization;

namespace Fitness.Shared.Helpers
{
    /// <summary>
    /// The phone's language, and setting the language the app runs in.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
