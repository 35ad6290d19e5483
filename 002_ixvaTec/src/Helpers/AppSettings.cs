/*
 * Maps app-wide settings to platform values: a store link chosen by the current store, a gradient
 * stop colour chosen by the preferred colour and written into application resources, and a button
 * height chosen by device idiom. Each method reads static state at call time, so its result
 * follows whatever the settings hold when it is called. SetGradientColors needs
 * Application.Current to exist before it runs.
 */
using Fitness.Shared.Models;
using Xamarin.Forms;
using Xamarin.Essentials;
using Fitness.Shared.Helpers;

namespace ixvaTec.Helpers
{
    public static class AppSettings
    {
        /// <summary>
        /// isRating changes the result only for the Windows Store, which switches between the
        /// review and product pages; the other stores ignore it.
        /// </summary>
        public static string GetStoreUrl(bool isRating = false)
        {
            switch(Settings.CurrentStore)
            {
                case Store.Amazon:
                    return "amzn://apps/android?p=PACKAGE_ID";
                case Store.GooglePlay:
                    return "https://play.google.com/store/apps/details?id=PACKAGE_ID";
                case Store.WindowsStore:
                    return isRating ? "ms-windows-store://review/?ProductId=STORE_PRODUCT_ID" : "ms-windows-store://pdp/?productid=STORE_PRODUCT_ID";
                case Store.AppStore:
                    return "https://apps.apple.com/app/idAPP_STORE_ID?action=write-review";
                // Any store value not listed above gets a generic web address.
                default:
                    return "https://app.example/";
            }
        }

        public static void SetGradientColors()
        {
            string stopColor = "#FFC0CB";
            // Matching is an exact string comparison, so "#ff0000" in lower case does not hit the
            // red case and gets the default "#d7e1ec".
            switch (Settings.PreferredColor)
            {
                case "#EE82EE": //purple
                    stopColor = "#f8ceec";
                    break;
                case "#FFC0CB": //pink
                    stopColor = "#FFFFB6C1";
                    break;
                case "#CD853F": //brown
                    stopColor = "#E8C99B";
                    break;
                case "#3CB371": //green
                    stopColor = "#deebdd";
                    break;
                case "#FF0000": //red
                    stopColor = "#ffe9ec";
                    break;
                default:
                    stopColor = "#d7e1ec";
                    break;
            }
            // Stored under the "GradientStopColor" key, so anything that looks up that resource
            // gets the new colour.
            Application.Current.Resources["GradientStopColor"] = Color.FromHex(stopColor);
        }

        /// <summary>
        /// Tablet gives 50 and Watch gives 70. Phone, desktop and any other idiom fall through to
        /// 60.
        /// </summary>
        public static int GetButtonHeight()
        {
            if(Device.Idiom == TargetIdiom.Tablet)
            {
                return 50;
            }
            if (Device.Idiom == TargetIdiom.Watch)
            {
                return 70;
            }
            else
            {
                return 60;
            }
        }

    }
}
