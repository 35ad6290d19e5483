// Stand-in for AndroidX (Core, AppCompat): NotificationCompat builds an Android.App.Notification holding what was set,
// NotificationManagerCompat posts to the same store as NotificationManager, FileProvider gives content URIs.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public class NotificationCompat
    {
        public const int PriorityHigh = 1;
        public const int VisibilityPublic = 1;

        public class Builder : Java.Lang.Object
        {
            readonly List<System.Action<Notification>> steps = new List<System.Action<Notification>>();

            public Builder(Context context, string channelId) => SetChannelId(channelId);

            Builder Set(System.Action<Notification> step)
            {
                steps.Add(step);
                return this;
            }

            Builder Flag(NotificationFlags flag, bool on) => Set(n => n.Flags = on ? n.Flags | flag : n.Flags & ~flag);

            public Builder SetContentTitle(string title) => Set(n => n.Extras.PutString(Notification.ExtraTitle, title));
            public Builder SetContentText(string text) => Set(n => n.Extras.PutString(Notification.ExtraText, text));
            public Builder SetAutoCancel(bool autoCancel) => Flag(NotificationFlags.AutoCancel, autoCancel);
            public Builder SetOngoing(bool ongoing) => Flag(NotificationFlags.OngoingEvent, ongoing);
            public Builder SetOnlyAlertOnce(bool onlyAlertOnce) => Flag(NotificationFlags.OnlyAlertOnce, onlyAlertOnce);
            /// <summary>
            /// The flag is dropped here, unlike AndroidX, which records whether the time is shown.
            /// </summary>
            public Builder SetShowWhen(bool show) => this;
            public Builder SetSmallIcon(int icon) => Set(n => n.Icon = icon);
            public Builder SetCategory(string category) => Set(n => n.Category = category);
            public Builder SetPriority(int priority) => Set(n => n.Priority = priority);
            public Builder SetVisibility(int visibility) => Set(n => n.Visibility = visibility);
            public Builder SetChannelId(string channelId) => Set(n => n.ChannelId = channelId);
            public Builder SetSound(Android.Net.Uri sound) => Set(n => n.Sound = sound);
            public Builder SetVibrate(long[] pattern) => Set(n => n.Vibrate = pattern);
            public Builder SetContentIntent(PendingIntent intent) => Set(n => n.ContentIntent = intent);
            public Builder SetPublicVersion(Notification notification) => Set(n => n.PublicVersion = notification);
            public Builder SetStyle(Style style) => Set(style.Apply);

            /// <summary>
            /// The indeterminate flag is ignored, while AndroidX also stores it in the
            /// notification's extras.
            /// </summary>
            public Builder SetProgress(int max, int progress, bool indeterminate) => Set(n =>
            {
                n.Extras.PutInt(Notification.ExtraProgressMax, max);
                n.Extras.PutInt(Notification.ExtraProgress, progress);
            });

            public Builder AddAction(int icon, string title, PendingIntent intent) =>
                Set(n => n.Actions = n.Actions.Append(new Notification.Action(icon, title, intent)).ToArray());

            public Notification Build()
            {
                var notification = new Notification();
                steps.ForEach(step => step(notification));
                return notification;
            }
        }

        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Notification notification);
        }

        public class BigTextStyle : Style
        {
            string text;

            public BigTextStyle BigText(string cs)
            {
                text = cs;
                return this;
            }

            internal override void Apply(Notification notification) => notification.Extras.PutString(Notification.ExtraBigText, text);
        }

        public class Action : Java.Lang.Object
        {
            /// <summary>
            /// The icon, title and intent are discarded, whereas an AndroidX action keeps them.
            /// </summary>
            public Action(int icon, string title, PendingIntent intent) { }

            public class Builder : Java.Lang.Object
            {
                readonly Action action;
                public Builder(int icon, string title, PendingIntent intent) => action = new Action(icon, title, intent);
                public Action Build() => action;
            }
        }
    }

    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        readonly NotificationManager manager;

        NotificationManagerCompat(NotificationManager manager) => this.manager = manager;

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat(NotificationManager.FromContext(context));

        public void Notify(int id, Notification notification) => manager.Notify(id, notification);

        public void Cancel(int id) => manager.Cancel(id);
    }
}

namespace AndroidX.Core.Content
{
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// The URI is built from the authority, a fixed files segment and the file name. AndroidX
        /// instead uses the provider's configured paths and throws for a file outside them.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse($"content://{authority}/files/{System.Uri.EscapeDataString(Path.GetFileName(file.AbsolutePath))}");
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity { }
}
