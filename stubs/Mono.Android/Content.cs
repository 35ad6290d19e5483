// Stand-in for Android (Mono.Android) Android.Content: contexts, intents and broadcast receivers. The phone runs the
// app's activities, services and receivers in this process; it finds them in the app's assembly by their attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string AlarmService = "alarm";

        public string PackageName => InstalledApp.PackageName;

        public PackageManager PackageManager => PackageManager.Instance;

        public Resources Resources => Resources.Instance;

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            NotificationService => NotificationManager.Instance,
            PowerService => PowerManager.Instance,
            AlarmService => AlarmManager.Instance,
            _ => null,
        };

        public void StartActivity(Intent intent) => Activity.Launch(intent);

        public ComponentName StartService(Intent intent) => Service.Start(intent);

        /// <summary>
        /// Starts the service just as StartService does; unlike Android, nothing checks that the
        /// service calls StartForeground in time.
        /// </summary>
        public ComponentName StartForegroundService(Intent intent) => Service.Start(intent);

        public bool StopService(Intent intent) => Service.Stop(intent.Component);

        /// <summary>
        /// Unlike Android, where SendBroadcast returns at once and receivers run later on the main
        /// thread, here every matching receiver runs to its first await before this call returns.
        /// </summary>
        public virtual void SendBroadcast(Intent intent) => BroadcastReceiver.Deliver(intent);

        public Java.IO.File GetExternalFilesDir(string type)
        {
            // Under the app's local data folder rather than external storage, and never null; the
            // folder is created as on Android.
            var folder = Path.Combine(InstalledApp.DataFolder, "files", type ?? "");
            Directory.CreateDirectory(folder);
            return new Java.IO.File(folder);
        }
    }

    public class ContextWrapper : Context { }

    public sealed class ComponentName : Java.Lang.Object
    {
        internal ComponentName() { }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        ClearTop = 67108864,
        NewTask = 268435456,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        readonly Bundle extras = new Bundle();
        readonly SortedSet<string> categories = new SortedSet<string>();
        string type, package;
        ActivityFlags flags;

        public Intent() { }

        public Intent(string action) => Action = action;

        /// <summary>
        /// The context is ignored, and the component is kept as the managed type, not as a package
        /// and class name.
        /// </summary>
        public Intent(Context packageContext, Type type) => Component = type;

        internal Intent(Intent o)
        {
            (Action, Data, Component, type, package, flags) = (o.Action, o.Data, o.Component, o.type, o.package, o.flags);
            categories.UnionWith(o.categories);
            extras = new Bundle(o.extras);
        }

        public string Action { get; private set; }

        public Android.Net.Uri Data { get; private set; }

        public string DataString => Data?.ToString();

        internal Type Component { get; private set; }

        public string GetStringExtra(string name) => extras.GetString(name);

        public int GetIntExtra(string name, int defaultValue) => extras.GetInt(name, defaultValue);

        public Intent PutExtra(string name, string value) => With(() => extras.PutString(name, value));

        public Intent PutExtra(string name, int value) => With(() => extras.PutInt(name, value));

        public Intent SetAction(string action) => With(() => Action = action);

        public Intent SetData(Android.Net.Uri data) => With(() => Data = data);

        public Intent SetDataAndType(Android.Net.Uri data, string type) => With(() => (Data, this.type) = (data, type));

        public Intent SetFlags(ActivityFlags flags) => With(() => this.flags = flags);

        public Intent AddFlags(ActivityFlags flags) => With(() => this.flags |= flags);

        public Intent AddCategory(string category) => With(() => categories.Add(category));

        public Intent SetPackage(string packageName) => With(() => package = packageName);

        /// <summary>
        /// Target and title are dropped; Android's chooser carries them as extras, but here the
        /// intent holds only the chooser action.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => new Intent("android.intent.action.CHOOSER");

        // Android's filterEquals: the same action, data, type, package, component and categories (extras don't count).
        internal bool FilterEquals(Intent o) =>
            (Action, DataString, type, package, Component) == (o.Action, o.DataString, o.type, o.package, o.Component)
            && categories.SetEquals(o.categories);

        Intent With(System.Action change)
        {
            change();
            return this;
        }
    }

    public class IntentFilter : Java.Lang.Object { }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        static readonly ReceiverWork work = new ReceiverWork();

        public abstract void OnReceive(Context context, Intent intent);

        // Test hook: waits until the async work the receivers started (async void OnReceive) has ended; false on timeout.
        public static bool WaitForPendingWork(TimeSpan timeout) => work.WaitIdle(timeout);

        // An explicit intent goes to its receiver, an implicit one to the receivers whose [IntentFilter] has its action.
        internal static void Deliver(Intent intent)
        {
            var receivers = intent.Component != null ? new[] { intent.Component } : InstalledApp.Types.Where(t =>
                t.IsDefined(typeof(BroadcastReceiverAttribute)) && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
            foreach (var type in receivers.Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t)))
            {
                var receiver = (BroadcastReceiver)Activator.CreateInstance(type);
                // An exception from OnReceive is logged and swallowed here, whereas on Android it
                // crashes the app.
                work.Run(() => receiver.OnReceive(Application.Context, intent));
            }
        }

        // Runs receivers and counts their async void work; an exception that escapes a receiver is written to the log.
        sealed class ReceiverWork : SynchronizationContext
        {
            int pending;

            public override void OperationStarted() => Interlocked.Increment(ref pending);

            public override void OperationCompleted() => Interlocked.Decrement(ref pending);

            /// <summary>
            /// Continuations go to the thread pool, not to a main looper, so they may run in
            /// parallel.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                OperationStarted();
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    Run(() => d(state));
                    OperationCompleted();
                });
            }

            public void Run(System.Action action)
            {
                var previous = Current;
                SetSynchronizationContext(this);
                try { action(); }
                catch (Exception e) { Android.Util.Log.Write('E', "BroadcastReceiver", e.ToString()); }
                finally { SetSynchronizationContext(previous); }
            }

            public bool WaitIdle(TimeSpan timeout) => SpinWait.SpinUntil(() => Volatile.Read(ref pending) == 0, timeout);
        }
    }

    public static class ContentResolver
    {
        public const string SchemeAndroidResource = "android.resource";
    }

    // The installed app: the assembly marked [assembly: ResourceDesigner(..., IsApplication = true)], its package name
    // (the assembly name in lower case, as when the manifest names none), its types, resources and data folder.
    static class InstalledApp
    {
        static Assembly assembly;
        static Dictionary<string, string> strings;

        internal static Assembly Assembly => assembly ??= AppDomain.CurrentDomain.GetAssemblies()
            .FirstOrDefault(a => a.GetCustomAttribute<ResourceDesignerAttribute>()?.IsApplication == true);

        internal static string PackageName => Assembly?.GetName().Name.ToLowerInvariant();

        internal static string DataFolder => Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), PackageName ?? "app");

        internal static IEnumerable<Type> Types => Assembly?.GetTypes() ?? Type.EmptyTypes;

        // Resource.String, Resource.Drawable ... of the app, by resource type name ("string", "drawable").
        internal static Type ResourceClass(string kind) =>
            Assembly?.GetType(Assembly.GetCustomAttribute<ResourceDesignerAttribute>().FullName + "+" + char.ToUpperInvariant(kind[0]) + kind.Substring(1));

        internal static string Text(string name)
        {
            if (strings == null)
            {
                using var xml = Assembly?.GetManifestResourceStream("Resources/values/strings.xml");
                strings = xml == null ? new Dictionary<string, string>()
                    : XDocument.Load(xml).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
            }
            return strings.GetValueOrDefault(name);
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenLayout = 256,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
    }

    public enum LaunchMode
    {
        SingleTask = 2,
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        PackageManager() { }

        // The intent the launcher starts: the app's MainLauncher activity.
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            var launcher = packageName == InstalledApp.PackageName
                ? InstalledApp.Types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true) : null;
            return launcher == null ? null : new Intent(Application.Context, launcher).SetAction(Intent.ActionMain)
                .AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask);
        }
    }
}

namespace Android.Content.Res
{
    // The app's resources: ids from its Resource class, texts from its Resources/values/strings.xml (embedded).
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        Resources() { }

        /// <summary>
        /// defPackage is ignored; only the installed app's Resource class is searched.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) =>
            InstalledApp.ResourceClass(defType)?.GetField(name)?.GetValue(null) as int? ?? 0;

        public string GetText(int id)
        {
            var name = InstalledApp.ResourceClass("string")?.GetFields().FirstOrDefault(f => f.GetValue(null) is int value && value == id)?.Name;
            // Android throws Resources.NotFoundException here; this throws ArgumentException.
            return (name == null ? null : InstalledApp.Text(name)) ?? throw new ArgumentException($"String resource ID #0x{id:x} not found");
        }
    }
}
