// Stand-in for the phone platform that hosts Xamarin.Forms: platform services, system resources,
// application properties and page alerts, so pages, bindings, DependencyService and Device calls run headless.
// Like a phone, it has one UI thread: work posted to it runs there one at a time, in the order posted.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Platform
{
    public static class HeadlessPlatform
    {
        /// <summary>Every alert a page showed, as "title: message".</summary>
        public static readonly ConcurrentQueue<string> Alerts = new ConcurrentQueue<string>();
        /// <summary>The answer given to a page's two-button alert.</summary>
        public static bool AlertAccepts = true;

        static bool initialized;
        static readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();
        static readonly Thread uiThread = new Thread(() =>
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var action in posted.GetConsumingEnumerable()) action();
        }) { IsBackground = true, Name = "UI" };
        /// <summary>Async void work started on the UI thread that has not finished yet.</summary>
        static int underway;

        public static void Init()
        {
            if (initialized) return;
            initialized = true;
            uiThread.Start();
            Device.PlatformServices = new PlatformServices();
            Device.Info = new Info();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertyStore>();
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(HeadlessPlatform), Page.AlertSignalName, (page, args) =>
            {
                Alerts.Enqueue(args.Title + ": " + args.Message);
                Console.WriteLine("[alert] " + args.Title + ": " + args.Message);
                args.SetResult(args.Cancel == null || AlertAccepts);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(HeadlessPlatform), Page.ActionSheetSignalName, (page, args) =>
                args.SetResult(args.Buttons.FirstOrDefault() ?? args.Cancel));
        }

        /// <summary>
        /// Hosts the app as the phone's activity would: every page it shows, now or later,
        /// counts as on screen, so alerts and navigation run.
        /// </summary>
        public static void LoadApplication(Application app)
        {
            app.DescendantAdded += (sender, e) => Enable(e.Element);
            app.ModalPushing += (sender, e) => Enable(e.Modal);
            Enable(app.MainPage);
        }

        /// <summary>
        /// Runs the work on the UI thread, then lets the work it posted finish, as a user's action
        /// on the phone would; returns when the UI thread is idle again.
        /// </summary>
        public static void Run(Action work)
        {
            if (Thread.CurrentThread == uiThread)
            {
                work();
                DoEvents();
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                posted.Add(() =>
                {
                    try { work(); DoEvents(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
        }

        /// <summary>On the UI thread: runs the posted work, and what that posts in turn, until none is left or under way.</summary>
        public static void DoEvents()
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            while (true)
            {
                if (posted.TryTake(out var next, Volatile.Read(ref underway) > 0 ? 50 : 0)) next();
                else if (Volatile.Read(ref underway) == 0 || DateTime.UtcNow > until) return;
            }
        }

        /// <summary>The UI thread's context: awaits come back to it through the posted work.</summary>
        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => posted.Add(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref underway);
            public override void OperationCompleted() => Interlocked.Decrement(ref underway);
            public override SynchronizationContext CreateCopy() => this;
        }

        static readonly PropertyInfo platformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        static void Enable(Element element)
        {
            if (element == null) return;
            if (element is VisualElement visual) platformEnabled.SetValue(visual, true);
            foreach (var child in element.LogicalChildren) Enable(child);
        }

        class Info : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Keeps Application.Properties in memory for the life of the process.</summary>
        class PropertyStore : IDeserializer
        {
            static IDictionary<string, object> saved = new Dictionary<string, object>();
            public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
                Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));
            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                saved = new Dictionary<string, object>(properties);
                return Task.CompletedTask;
            }
        }

        class HeadlessTicker : Ticker
        {
            Timer timer;
            protected override void EnableTimer() => timer = new Timer(_ => SendSignals(), null, 0, 16);
            protected override void DisableTimer() => timer?.Dispose();
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != uiThread;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;
            public void BeginInvokeOnMainThread(Action action) => posted.Add(action);
            public Ticker CreateTicker() => new HeadlessTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) =>
                string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
                size switch { NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 20, NamedSize.Title => 24, NamedSize.Header => 22, _ => 14 };
            public Color GetNamedColor(string name) => Color.Default;
            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                await new HttpClient().GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage headless");
            public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => { if (!callback()) timer.Dispose(); }, null, interval, interval);
            }
            public void QuitApplication() { }
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));
        }
    }
}
