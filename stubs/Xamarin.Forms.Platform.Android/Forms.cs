// Stand-in for Xamarin.Forms on Android: Forms.Init makes the app run headless, with the main thread
// a loop that runs what BeginInvokeOnMainThread and Device.StartTimer hand it, and page dialogs answered
// from a queue of scripted answers (cancelled when it is empty, as no one taps on this phone). The loop counts the
// async void work begun on it, so a launcher can tell when the app has settled.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            if (IsInitialized)
                return;
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessResources>();
            AnswerDialogs();
            IsInitialized = true;
        }

        static void AnswerDialogs()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(DialogAnswers, Page.AlertSignalName, (page, args) =>
            {
                LastAlert = args;
                args.SetResult(DialogAnswers.TryDequeue(out var answer) && (answer is bool accept ? accept : Equals(answer, args.Accept)));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(DialogAnswers, Page.ActionSheetSignalName, (page, args) =>
                args.SetResult(DialogAnswers.TryDequeue(out var answer) ? answer as string : args.Cancel));
            MessagingCenter.Subscribe<Page, PromptArguments>(DialogAnswers, Page.PromptSignalName, (page, args) =>
                args.SetResult(DialogAnswers.TryDequeue(out var answer) ? answer as string : null));
        }

        // Test hook: the answers to the dialogs the app shows next, in order: for an alert true/false (or the text of
        // the button tapped), for an action sheet the text of the button tapped, for a prompt the text typed.
        public static ConcurrentQueue<object> DialogAnswers { get; } = new ConcurrentQueue<object>();

        // Test hook: the last alert shown (its Title, Message, Accept and Cancel).
        public static AlertArguments LastAlert { get; private set; }

        /// <summary>
        /// Runs queued main-thread work on the calling thread until condition holds or timeout passes.
        /// </summary>
        public static bool RunMainLoop(Func<bool> condition, TimeSpan timeout) =>
            HeadlessPlatformServices.MainLoop.Run(condition, timeout);

        // Launcher and test hook: nothing is queued for the main thread, and the async void work begun on it (the app's
        // OnStart, Init, commands) has ended.
        public static bool IsIdle => HeadlessPlatformServices.MainLoop.IsIdle;

        // Test hook: the phone ends the app's process; the main thread's pending work, its timers, its message
        // subscriptions and unanswered dialog answers go with it.
        public static void EndProcess()
        {
            Interlocked.Increment(ref HeadlessPlatformServices.Process);
            HeadlessPlatformServices.MainLoop.Clear();
            DialogAnswers.Clear();
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            AnswerDialogs();
        }
    }

    class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        public Thread Thread { get; private set; }

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public void Clear()
        {
            while (queue.TryTake(out _)) { }
            running = 0;
        }

        int running;

        public override void OperationStarted() => Interlocked.Increment(ref running);

        public override void OperationCompleted() => Interlocked.Decrement(ref running);

        public bool IsIdle => queue.Count == 0 && Volatile.Read(ref running) == 0;

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread) d(state);
            else { using var done = new ManualResetEventSlim(); Post(s => { d(s); done.Set(); }, state); done.Wait(); }
        }

        public bool Run(Func<bool> condition, TimeSpan timeout)
        {
            var previous = Current;
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            var end = DateTime.UtcNow + timeout;
            try
            {
                while (!condition())
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        return false;
                    if (queue.TryTake(out var work, left < TimeSpan.FromMilliseconds(20) ? left : TimeSpan.FromMilliseconds(20)))
                        work.Item1(work.Item2);
                }
                return true;
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }

    class HeadlessPlatformServices : IPlatformServices
    {
        internal static readonly MainLoop MainLoop = new MainLoop();
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => Thread.CurrentThread != MainLoop.Thread;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(_ => action(), null);

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Title => 24, NamedSize.Subtitle => 20, NamedSize.Header => 14, NamedSize.Caption => 12,
            _ => 16,
        };

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new HeadlessStorage();

        public void OpenUriAction(Uri uri) { }

        internal static int Process;

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            var process = Process;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (process != Process || !callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() { }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));
    }

    class HeadlessTicker : Ticker
    {
        Timer timer;
        protected override void EnableTimer() =>
            timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);
        protected override void DisableTimer() => timer?.Dispose();
    }

    class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class HeadlessStorage : IIsolatedStorageFile
    {
        static readonly string root = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), "isolated");
        static string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    class HeadlessResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
