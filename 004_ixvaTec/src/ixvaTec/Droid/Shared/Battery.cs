/*
 * Exposes Android battery-optimization exemption checks and requests to shared code through the
 * Xamarin.Forms dependency service. Each public method first checks the OS level, because the
 * exemption API only exists from Android M (API 23). It then calls GetPowerManager for a fresh
 * intent, the package name and the PowerManager, all taken from the current activity or, failing
 * that, the app context. Exceptions are reported through ExceptionComponent and turned into a
 * fixed boolean instead of being rethrown.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(ixvaTec.Droid.Shared.Battery))]

namespace ixvaTec.Droid.Shared
{
    public class Battery : IBattery
    {
        private Android.Content.Context CurrentContext => Platform.CurrentActivity ?? Platform.AppContext;

        public bool SetNotOptimize()
        {
            try
            {
                // Before Android M there is no per-app optimization, so the app counts as already
                // exempt.
                if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                    return true;


                GetPowerManager(out var intent, out var pkgName, out var pm);

                if (pm.IsIgnoringBatteryOptimizations(pkgName))
                    return true;


                intent.SetAction(Settings.ActionRequestIgnoreBatteryOptimizations);
                // The package: URI limits the system request screen to this app only.
                intent.SetData(Uri.Parse("package:" + pkgName));

                CurrentContext.StartActivity(intent);

                // StartActivity returns without waiting for the user's answer, so this re-check
                // reports the state at the moment of launch.
                return pm.IsIgnoringBatteryOptimizations(pkgName);
            }
            catch (System.Exception ex) { ExceptionComponent.Report<object>(ex); }
            return false;
        }

        public bool SetOptimize()
        {
            try
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    GetPowerManager(out var intent, out var pkgName, out var pm);
                    if (pm.IsIgnoringBatteryOptimizations(pkgName))
                        intent.SetAction(Settings.ActionIgnoreBatteryOptimizationSettings);

                    CurrentContext.StartActivity(intent);

                    // True means the app is no longer exempt at this moment; on devices older than
                    // M, or after a caught exception, the method falls through to true.
                    return !pm.IsIgnoringBatteryOptimizations(pkgName);
                }
            }
            catch (System.Exception ex) { ExceptionComponent.Report<object>(ex); }
            return true;
        }

        public bool IsIgnoringOptimization()
        {
            try
            {
                if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                    return true;

                GetPowerManager(out var intent, out var pkgName, out var pm);

                return pm.IsIgnoringBatteryOptimizations(pkgName);
            }
            catch (System.Exception ex) { ExceptionComponent.Report<object>(ex); }
            return false;
        }

        private void GetPowerManager(out Intent intent, out string packageName, out PowerManager pm)
        {
            intent = new Intent();
            packageName = CurrentContext.PackageName;
            pm = (PowerManager)CurrentContext.GetSystemService(Context.PowerService);
        }
    }
}
