// Pending intents for the app's notifications, each carrying the notification's id: a button's broadcast to a receiver,
// and the broadcast that shows a scheduled notification (AlarmBroadcastReceiver).
using Android.App;
using Android.Content;

namespace myNotifications
{
    public static class Helpers
    {
        const string NotificationIdKey = "notificationId";

        public static PendingIntent ToPendingIntent<T>(Notification notification, int requestCode, PendingIntentFlags flags, string action) where T : BroadcastReceiver
        {
            var intent = new Intent(Application.Context, typeof(T)).SetAction(action).PutExtra(NotificationIdKey, notification.Id ?? 0);
            return PendingIntent.GetBroadcast(Application.Context, requestCode, intent, flags | PendingIntentFlags.Immutable);
        }

        public static PendingIntent GetNotificationPendingIntent(int notificationId)
        {
            var intent = new Intent(Application.Context, typeof(AlarmBroadcastReceiver)).PutExtra(NotificationIdKey, notificationId);
            return PendingIntent.GetBroadcast(Application.Context, notificationId, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
        }

        public static int NotificationId(Intent intent) => intent.GetIntExtra(NotificationIdKey, 0);
    }
}
