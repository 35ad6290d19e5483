// The phone's local notifications: shown at once, or at their SendTime by an alarm that AlarmBroadcastReceiver turns
// into the notification. A tap opens the app on the workout in the metadata; "Remind me later" snoozes it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using Fitness.Shared.Resx;
using Xamarin.Forms;

[assembly: Dependency(typeof(myNotifications.Notifications))]

namespace myNotifications
{
    /// <summary>
    /// Send and Cancel key everything on the notification id: the alarm, its pending intents and
    /// the shown notification.
    /// </summary>
    public class Notifications : INotifications
    {
        /// <summary>
        /// From Android 8 on, this channel is created once, at maximum importance.
        /// </summary>
        const string ChannelId = "reminders";
        static Context Context => Android.App.Application.Context;
        static NotificationManager Manager => NotificationManager.FromContext(Context);
        static AlarmManager Alarms => (AlarmManager)Context.GetSystemService(Context.AlarmService);

        public Task Send(Notification notification)
        {
            // A missing Id becomes 0, so id-less notifications replace one another.
            int id = notification.Id ?? 0;
            // For a scheduled notification only the alarm is set. The channel and notification are
            // built later by AlarmBroadcastReceiver.
            if (notification.IsScheduled)
            {
                // DateTimeOffset reads a local or unspecified SendTime as local time. RtcWakeup
                // with AllowWhileIdle fires even when the phone is dozing.
                Alarms.SetExactAndAllowWhileIdle(AlarmType.RtcWakeup, new DateTimeOffset(notification.SendTime).ToUnixTimeMilliseconds(), Helpers.GetNotificationPendingIntent(id));
                return Task.CompletedTask;
            }
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O && Manager.GetNotificationChannel(ChannelId) == null)
                Manager.CreateNotificationChannel(new NotificationChannel(ChannelId, "Reminders", NotificationImportance.Max));
            // NewTask is required because the activity starts from the application context.
            var open = new Intent(Context, typeof(ixvaTec.Droid.SplashActivity)).AddFlags(ActivityFlags.NewTask);
            // Each metadata entry becomes an extra under the same key.
            foreach (var item in notification.Metadata)
                open.PutExtra(item.Key, item.Value);
            // The request code is the id and the flags include UpdateCurrent, so a later
            // notification with the same id refreshes the tap intent's extras.
            var builder = new NotificationCompat.Builder(Context, ChannelId)
                .SetContentTitle(notification.Title)
                .SetContentText(notification.Message)
                .SetSmallIcon(myServices.SetsPlayService.AppIconResourceId)
                .SetAutoCancel(true)
                .SetContentIntent(PendingIntent.GetActivity(Context, id, open, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable))
                .AddAction(Resource.Drawable.sec30, AppRes.RemindMeLater, Helpers.ToPendingIntent<ActionBroadcastReceiver>(notification, id, PendingIntentFlags.UpdateCurrent, "snooze"));
            // Waits 500 ms, then vibrates for 500 ms.
            if (notification.Vibrate)
                builder.SetVibrate(new long[] { 500, 500 });
            Manager.Notify(id, builder.Build());
            return Task.CompletedTask;
        }

        // The scheduled alarm goes; removeAll takes the shown notification away too.
        public void Cancel(int id, bool removeAll = false)
        {
            // This rebuilds the intent the alarm was set with. Extras don't count when matching,
            // so the same id finds it.
            var alarm = Helpers.GetNotificationPendingIntent(id);
            Alarms.Cancel(alarm);
            // Cancels the pending intent itself as well as the alarm.
            alarm.Cancel();
            if (removeAll)
                Manager.Cancel(id);
        }

        /// <summary>
        /// An empty list does nothing; a null list throws.
        /// </summary>
        public void CancelAll(List<int> ids) => ids.ForEach(id => Cancel(id, true));
    }
}
