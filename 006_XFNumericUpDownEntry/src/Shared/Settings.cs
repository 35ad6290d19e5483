using System.Globalization;

namespace XFNumericUpDownEntry.Shared
{
    /// <summary>
    /// Culture the entry parses numbers with: the one the app has set for the current thread.
    /// </summary>
    public static class Settings
    {
        public static CultureInfo CurrentCultureInfo => CultureInfo.CurrentCulture;
    }
}
