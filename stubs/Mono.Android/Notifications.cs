// Stand-in for Android (Mono.Android) notifications, pending intents and alarms: the notification manager keeps what is
// posted and cancelled, a pending intent's Send is the tap (it starts its activity or sends its broadcast), and the
// alarm manager keeps what is set until a test fires the alarms that are due.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Notification : Java.Lang.Object
    {
        public const string CategoryProgress = "progress";
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";
        public const string ExtraBigText = "android.bigText";
        public const string ExtraProgress = "android.progress";
        public const string ExtraProgressMax = "android.progressMax";

        public Bundle Extras { get; } = new Bundle();
        public string ChannelId { get; set; }
        public int Icon { get; set; }
        public string Category { get; set; }
        public int Priority { get; set; }
        public int Visibility { get; set; }
        public NotificationFlags Flags { get; set; }
        public Android.Net.Uri Sound { get; set; }
        public long[] Vibrate { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public Notification PublicVersion { get; set; }
        public Action[] Actions { get; set; } = new Action[0];

        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent) => (Icon, Title, ActionIntent) = (icon, title, intent);
            public int Icon { get; }
            public string Title { get; }
            public PendingIntent ActionIntent { get; }
        }
    }

    [System.Flags]
    public enum NotificationFlags
    {
        OngoingEvent = 2,
        OnlyAlertOnce = 8,
        AutoCancel = 16,
    }

    public enum NotificationImportance
    {
        Max = 5,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, [GeneratedEnum] NotificationImportance importance) => Id = id;
        internal string Id { get; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        readonly Dictionary<int, Notification> active = new Dictionary<int, Notification>();
        readonly List<int> cancelled = new List<int>();
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        NotificationManager() { }

        public static NotificationManager FromContext(Context context) => Instance;

        // Test hooks: the notifications posted now, by id, and the ids cancelled so far, in order.
        public IReadOnlyDictionary<int, Notification> Active
        {
            get { lock (active) return new Dictionary<int, Notification>(active); }
        }

        public IReadOnlyList<int> Cancelled
        {
            get { lock (active) return cancelled.ToList(); }
        }

        public void Notify(int id, Notification notification)
        {
            lock (active)
                active[id] = notification;
        }

        public void Cancel(int id)
        {
            lock (active)
            {
                active.Remove(id);
                cancelled.Add(id);
            }
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (channels)
                return channels.GetValueOrDefault(channelId);
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels)
                channels[channel.Id] = channel;
        }
    }

    [System.Flags]
    public enum PendingIntentFlags
    {
        Immutable = 67108864,
        UpdateCurrent = 134217728,
        CancelCurrent = 268435456,
    }

    // Pending intents are told apart as Android does: by kind, request code and the intent's filter (action, data,
    // component, categories), not by extras. UpdateCurrent replaces the extras, CancelCurrent makes a new one.
    public sealed class PendingIntent : Java.Lang.Object
    {
        static readonly List<PendingIntent> live = new List<PendingIntent>();
        readonly bool broadcast;
        readonly int requestCode;
        Intent intent;

        PendingIntent(bool broadcast, int requestCode, Intent intent) => (this.broadcast, this.requestCode, this.intent) = (broadcast, requestCode, intent);

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags) =>
            Get(false, requestCode, intent, flags);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags) =>
            Get(true, requestCode, intent, flags);

        static PendingIntent Get(bool broadcast, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (live)
            {
                var existing = live.Find(p => p.broadcast == broadcast && p.requestCode == requestCode && p.intent.FilterEquals(intent));
                if (existing != null && flags.HasFlag(PendingIntentFlags.CancelCurrent))
                {
                    existing.Cancel();
                    existing = null;
                }
                if (existing == null)
                    live.Add(existing = new PendingIntent(broadcast, requestCode, new Intent(intent)));
                else if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                    existing.intent = new Intent(intent);
                return existing;
            }
        }

        public void Cancel()
        {
            lock (live)
                live.Remove(this);
        }

        // What a tap on the notification (or its button) or a firing alarm does.
        public void Send()
        {
            if (broadcast)
                Application.Context.SendBroadcast(new Intent(intent));
            else
                Application.Context.StartActivity(new Intent(intent));
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
    }

    public class AlarmManager : Java.Lang.Object
    {
        internal static readonly AlarmManager Instance = new AlarmManager();
        readonly Dictionary<PendingIntent, long> alarms = new Dictionary<PendingIntent, long>();

        AlarmManager() { }

        // Test hook: the alarms set, as their trigger time (milliseconds since 1970 UTC) by pending intent.
        public IReadOnlyDictionary<PendingIntent, long> Alarms
        {
            get { lock (alarms) return new Dictionary<PendingIntent, long>(alarms); }
        }

        public void Set([GeneratedEnum] AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            lock (alarms)
                alarms[operation] = triggerAtMillis;
        }

        public void SetExactAndAllowWhileIdle([GeneratedEnum] AlarmType type, long triggerAtMillis, PendingIntent operation) =>
            Set(type, triggerAtMillis, operation);

        public void Cancel(PendingIntent operation)
        {
            lock (alarms)
                alarms.Remove(operation);
        }

        // Test hook: the clock reached nowMillis: every alarm due by then goes off once. Returns how many went off.
        public int FireDueAlarms(long nowMillis)
        {
            List<PendingIntent> due;
            lock (alarms)
            {
                due = alarms.Where(a => a.Value <= nowMillis).Select(a => a.Key).ToList();
                due.ForEach(p => alarms.Remove(p));
            }
            due.ForEach(p => p.Send());
            return due.Count;
        }
    }
}
