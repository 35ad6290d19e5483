/*
 * Exposes a fixed preferred color as a read-only hex string.
 */
namespace PopupEssentials.Settings
{
    public static class General
    {
        private static string preferredColor = "#2196F3";

        public static string PreferredColor => preferredColor;
    }
}
