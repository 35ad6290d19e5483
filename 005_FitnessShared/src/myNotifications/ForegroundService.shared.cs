/*
 * Exposes the platform foreground-service implementation and decides whether foreground
 * notification mode can be enabled. The result is the battery service's answer when one is
 * registered.
 */
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using Xamarin.Forms;

namespace myNotifications
{
    public static class ForegroundService
    {
        public static IForegroundService Current { get; } = DependencyService.Get<IForegroundService>();

        public static bool ChangeForegroundNotificationMode(bool enabled)
        {
            var batt = DependencyService.Get<IBattery>();
            if (batt != null && enabled)
            {
                enabled=batt.SetNotOptimize();
            }

            return enabled;

        }
    }
}
