// Stand-in for Android (Mono.Android) Android.App: activities, services and the application context, with the
// phone's part of their lifecycle (start, create, resume, pause, finish; start command, stop, destroy) and the
// manifest attributes the app declares them with.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        static Application context;

        /// <summary>
        /// In this stub this is a bare Application made on first use, not the running app's own
        /// application object.
        /// </summary>
        public static Context Context => LazyInitializer.EnsureInitialized(ref context);
    }

    public class Activity : ContextWrapper
    {
        static readonly List<Activity> running = new List<Activity>();

        // The activity in front: the last one started that has not finished.
        internal static Activity Current
        {
            get { lock (running) return running.LastOrDefault(); }
        }

        public virtual Intent Intent { get; set; }

        public Android.Views.Window Window { get; } = new Android.Views.Window();

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        /// <summary>
        /// This stub only takes the activity off the running list, while Android goes on to call
        /// OnPause, OnStop and OnDestroy.
        /// </summary>
        public virtual void Finish()
        {
            lock (running)
                running.Remove(this);
        }

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();

        // StartActivity: an intent naming an activity creates it, runs OnCreate with the intent and, unless it finished
        // there, OnResume. Nothing on this phone handles other intents (settings screens, choosers): they are logged.
        internal static void Launch(Intent intent)
        {
            if (intent.Component == null || !typeof(Activity).IsAssignableFrom(intent.Component))
            {
                // Where this stub only logs and returns, real Android throws
                // ActivityNotFoundException.
                Util.Log.Info("ActivityManager", $"No activity found to handle intent {intent.Action} {intent.DataString}");
                return;
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            lock (running)
                running.Add(activity);
            // This stub runs OnCreate and OnResume inside the StartActivity call with no OnStart,
            // while Android returns at once and runs the lifecycle later on the main thread.
            activity.OnCreate(null);
            bool stillRunning;
            lock (running)
                stillRunning = running.Contains(activity);
            if (stillRunning)
                activity.OnResume();
        }
    }

    // Drives an activity's lifecycle from outside, as Android's test instrumentation (and here the launcher) does.
    public class Instrumentation : Java.Lang.Object
    {
        public void CallActivityOnPause(Activity activity) => activity.PerformPause();

        public void CallActivityOnResume(Activity activity) => activity.PerformResume();
    }

    public abstract class Service : ContextWrapper
    {
        static readonly Dictionary<Type, Service> running = new Dictionary<Type, Service>();
        static int lastStartId;
        int foregroundId;

        public virtual void OnCreate() { }

        [return: GeneratedEnum]
        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) =>
            StartCommandResult.Sticky;

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnDestroy() { }

        public virtual void OnLowMemory() { }

        /// <summary>
        /// Android rejects a zero id or a null notification, while this stub accepts both and only
        /// skips posting a null one.
        /// </summary>
        public void StartForeground(int id, Notification notification)
        {
            foregroundId = id;
            if (notification != null)
                NotificationManager.Instance.Notify(id, notification);
        }

        public void StopForeground(bool removeNotification)
        {
            if (removeNotification)
                NotificationManager.Instance.Cancel(foregroundId);
        }

        public void StopForeground([GeneratedEnum] StopForegroundFlags flags) => StopForeground(flags == StopForegroundFlags.Remove);

        public void StopSelf() => Stop(GetType());

        // StartService: the service named by the intent is created (OnCreate) if it is not running, then gets OnStartCommand.
        internal static ComponentName Start(Intent intent)
        {
            if (intent.Component == null || !typeof(Service).IsAssignableFrom(intent.Component))
                return null;
            Service service;
            bool created;
            lock (running)
                if (created = !running.TryGetValue(intent.Component, out service))
                    running[intent.Component] = service = (Service)Activator.CreateInstance(intent.Component);
            if (created)
                service.OnCreate();
            service.OnStartCommand(intent, 0, Interlocked.Increment(ref lastStartId));
            // This stub returns an empty name, while Android returns the started service's
            // component name.
            return new ComponentName();
        }

        internal static bool Stop(Type type)
        {
            Service service;
            lock (running)
                if (type == null || !running.Remove(type, out service))
                    return false;
            service.OnDestroy();
            return true;
        }
    }

    public enum StartCommandResult
    {
        Sticky = 1,
    }

    [Flags]
    public enum StartCommandFlags { }

    public enum StopForegroundFlags
    {
        Remove = 1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Immersive { get; set; }
        public bool Exported { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPathPrefix { get; set; }
        public bool AutoVerify { get; set; }
    }
}
