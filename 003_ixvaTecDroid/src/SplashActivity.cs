/*
 * Launcher activity that forwards to MainActivity and then closes itself. It builds an intent for
 * MainActivity and copies any incoming deep-link view action and data onto it. It turns workout
 * extras into a redirect entry on the static App.RedirectPage and initializes OneSignal push
 * notifications, whose opened-notification handler can later overwrite that same redirect. Only
 * after both steps does it start MainActivity and finish.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Content.Res;
using Android.Util;
using System.Collections.Generic;
using Com.OneSignal.Core;
using Fitness.Shared.Components;

namespace ixvaTec.Droid
{
    /// <summary>
    /// The activity is the main launcher with no history and single-task launch mode. Its two
    /// intent filters accept VIEW links over http and https whose path starts with /workout/, so
    /// those links open here first.
    /// </summary>
    [Activity(
        Theme = "@style/MyTheme.Splash",
        MainLauncher = true,
        Immersive = true,
        Exported = true,
        ScreenOrientation = ScreenOrientation.Portrait,
        NoHistory = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize,
        LaunchMode = LaunchMode.SingleTask
    )]
    [IntentFilter(new[] { "android.intent.action.VIEW" },
    Categories = new[] { "android.intent.action.VIEW",
    "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" },
    DataScheme = "http", DataHost = "deeplinks.example", DataPathPrefix = "/workout/", AutoVerify = true)]
    [IntentFilter(new[] { "android.intent.action.VIEW" },
    Categories = new[] { "android.intent.action.VIEW",
    "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" },
    DataScheme = "https", DataHost = "deeplinks.example", DataPathPrefix = "/workout/", AutoVerify = true)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Intent activityIntent = new Intent(this, typeof(MainActivity));

            GetIntentActions(activityIntent);
            GetOneSignal();

            // Finish follows StartActivity, so only MainActivity remains; with NoHistory the
            // splash is also kept off the back stack.
            StartActivity(activityIntent);
            Finish();
        }

        private void GetIntentActions(Intent intent)
        {
            // `Intent` here is the activity's incoming intent, while the `intent` parameter is the
            // outgoing one being filled in.
            string action = Intent.Action;
            string data = Intent.DataString;

            // Only a VIEW action with non-blank data is forwarded. Both the action and the data
            // URI are copied to MainActivity's intent.
            if (Intent.ActionView == action && !string.IsNullOrWhiteSpace(data))
            {
                intent.SetAction(Intent.ActionView);
                intent.SetData(Intent.Data);
            }

            string wData = Intent.GetStringExtra("workout");
            string wIsTemplate = Intent.GetStringExtra("istemplate");

            // Both extras must be non-blank. An istemplate value of "1" selects the key
            // "workouttemplate", and any other value selects "workout". For example, workout="abc"
            // with istemplate="0" gives {"workout": "abc"}.
            if (!string.IsNullOrWhiteSpace(wData) && !string.IsNullOrWhiteSpace(wIsTemplate))
            {
                Dictionary<string, object> redirect = new()
                {
                    { wIsTemplate == "1" ? "workouttemplate" : "workout", wData }
                };

                // The redirect travels through static App state, not through the outgoing intent.
                App.RedirectPage = redirect;
            }
        }

        private void GetOneSignal()
        {
            try
            {
                // Any exception from initialization, handler registration or the device-state read
                // is reported and swallowed, so the launch still continues.
                Com.OneSignal.OneSignal.Default.Initialize("YOUR_ONESIGNAL_APP_ID");
                Com.OneSignal.OneSignal.Default.NotificationWasOpened += OnNotificationOpened;
                Com.OneSignal.OneSignal.Default.ShareLocation = false;

                var deviceState = Com.OneSignal.Android.OneSignal.DeviceState;
                App.OneSignalPlayerId = deviceState.UserId;
            }
            catch (System.Exception ex)
            {
                ex.Report();
            }

            // This handler runs when a notification is opened. A non-empty additionalData
            // dictionary replaces App.RedirectPage, and an empty one leaves it unchanged. A null
            // dictionary throws inside the try and is reported.
            static void OnNotificationOpened(NotificationOpenedResult result)
            {
                try
                {
                    Dictionary<string, object> additionalData = result.notification.additionalData;

                    if (additionalData.Count > 0)
                        App.RedirectPage = additionalData;
                }
                catch (System.Exception ex)
                {
                    ex.Report();
                }
            }
        }
    }
}
