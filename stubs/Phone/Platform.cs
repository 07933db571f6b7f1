// Stands in for a Xamarin.Forms platform (what Forms.Init sets up on Android or iOS): the phone's one UI
// thread with its SynchronizationContext, timers and animation ticker, the platform services (rough text
// sizes for layout, RuntimePlatform from DEVICE_PLATFORM), the screen's size and the system resources.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Switch = Xamarin.Forms.Switch;

namespace Handset
{
    /// <summary>The UI thread: posted work, due timers and animation frames run on it one at a time.</summary>
    sealed class UiThread : SynchronizationContext
    {
        /// <summary>
        /// Runs one background thread named UI that takes posted work first, then the first due
        /// timer in the list, then a 16 ms animation frame, and reports quiet only once that
        /// thread, thread-pool work started from it, HTTP requests and animations have all been
        /// idle long enough. Platform.Init must run before the app starts, because Xamarin.Forms
        /// reads the services, fixed screen, frame ticker and system resources through Device.
        /// </summary>
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static readonly Requests Http = new Requests();
        static int requests, elsewhere;

        // Set on the UI thread, so it flows into all the work the app starts from there: the app's code running
        // on another thread (Task.Run, Task.Factory.StartNew, their continuations) is counted while it runs.
        static readonly AsyncLocal<bool> AppWork = new AsyncLocal<bool>(change =>
        {
            if (change.ThreadContextChanged && Thread.CurrentThread.Name != "UI")
                Interlocked.Add(ref elsewhere, change.CurrentValue ? 1 : -1);
        });

        readonly object gate = new object();
        readonly Queue<Action> posted = new Queue<Action>();
        readonly List<(long Due, Action Run)> timers = new List<(long, Action)>();
        readonly Thread thread;
        long lastWork, nextFrame;
        bool running, stopped;

        /// <summary>The ticker's frame while animations run (one each 16 ms), else null.</summary>
        public Action Frame;
        public Action<Exception> Crashed;

        /// <summary>HTTP requests in flight, from the request until its answer has been read: work to wait for.</summary>
        sealed class Requests : EventListener
        {
            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart") Interlocked.Increment(ref requests);
                else if (e.EventName == "RequestStop") Interlocked.Decrement(ref requests);
            }
        }

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        public void Enqueue(Action work)
        {
            lock (gate) { posted.Enqueue(work); Monitor.Pulse(gate); }
        }

        /// <summary>Device.StartTimer: runs tick after each interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> tick)
        {
            long ms = Math.Max(1, (long)interval.TotalMilliseconds);
            void Schedule()
            {
                lock (gate) { timers.Add((Clock.ElapsedMilliseconds + ms, () => { if (tick()) Schedule(); })); Monitor.Pulse(gate); }
            }
            Schedule();
        }

        /// <summary>Runs work on the UI thread and waits for it; its exception is thrown here.</summary>
        public void Invoke(Action work)
        {
            if (IsCurrent) { work(); return; }
            lock (gate) if (stopped) throw new ObjectDisposedException("phone");
            using var done = new ManualResetEventSlim();
            ExceptionDispatchInfo error = null;
            Enqueue(() => { try { work(); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); } finally { done.Set(); } });
            done.Wait();
            error?.Throw();
        }

        /// <summary>No work queued or running, here or on the thread pool, no request in flight, no animation, for ms
        /// milliseconds.</summary>
        public bool IsQuiet(int ms)
        {
            lock (gate)
            {
                if (posted.Count > 0 || running || Frame != null || Volatile.Read(ref requests) > 0 || Volatile.Read(ref elsewhere) > 0 || ThreadPool.PendingWorkItemCount > 0)
                    lastWork = Clock.ElapsedMilliseconds;
                return Clock.ElapsedMilliseconds - lastWork >= ms;
            }
        }

        public void Stop()
        {
            lock (gate) { stopped = true; Monitor.Pulse(gate); }
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            AppWork.Value = true;
            while (true)
            {
                Action work;
                lock (gate)
                {
                    while (true)
                    {
                        if (stopped) return;
                        long now = Clock.ElapsedMilliseconds;
                        if (posted.Count > 0) { work = posted.Dequeue(); break; }
                        int due = timers.FindIndex(t => t.Due <= now);
                        if (due >= 0) { work = timers[due].Run; timers.RemoveAt(due); break; }
                        var frame = Frame;
                        if (frame != null && now >= nextFrame) { work = frame; nextFrame = now + 16; break; }
                        long wait = 1000;
                        foreach (var t in timers) wait = Math.Min(wait, t.Due - now);
                        if (frame != null) wait = Math.Min(wait, nextFrame - now);
                        Monitor.Wait(gate, (int)Math.Max(wait, 1));
                    }
                    running = true;
                }
                try { work(); }
                catch (Exception e) { Crashed?.Invoke(e); }
                lock (gate) { running = false; lastWork = Clock.ElapsedMilliseconds; }
            }
        }
    }

    /// <summary>The animation ticker, driven by the UI thread's frames.</summary>
    sealed class FrameTicker : Ticker
    {
        readonly UiThread ui;

        public FrameTicker(UiThread ui) { this.ui = ui; }

        protected override void EnableTimer() => ui.Frame = () => SendSignals(-1);

        protected override void DisableTimer() => ui.Frame = null;
    }

    sealed class PhoneDisplay : DeviceInfo
    {
        /// <summary>
        /// The screen size is fixed: 1080 by 1920 pixels at factor 3 gives the 360 by 640 units of
        /// Platform.Width and Height, where a phone reports its own.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(Platform.Width, Platform.Height);

        public override double ScalingFactor => 3;
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Always gives an empty dictionary, so Device.Styles keys such as BodyStyle find nothing
        /// here, while the Android and iOS providers fill them with platform styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The app's own storage, where Xamarin.Forms keeps its image cache: a folder in DEVICE_DATA.</summary>
    sealed class AppStore : IIsolatedStorageFile
    {
        readonly string root = Path.Combine(Environment.GetEnvironmentVariable("DEVICE_DATA") is string d && d.Trim() != ""
            ? d.Trim() : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DrareVia.Phone"), "forms");

        string At(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(At(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(At(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(At(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(At(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(At(path)));
            return Task.FromResult<Stream>(new FileStream(At(path), mode, access, share));
        }
    }

    sealed class Platform : IPlatformServices
    {
        public const double Width = 360, Height = 640;

        readonly UiThread ui;

        Platform(UiThread ui) { this.ui = ui; }

        /// <summary>What Forms.Init does: the services, the screen, the ticker, the system resources.</summary>
        public static void Init(UiThread ui)
        {
            Device.PlatformServices = new Platform(ui);
            Device.Info = new PhoneDisplay();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(Array.Empty<string>());
            Ticker.SetDefault(new FrameTicker(ui));
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }

        public bool IsInvokeRequired => !ui.IsCurrent;

        /// <summary>
        /// Always Light here, where a phone reports its current light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform { get; } = Environment.GetEnvironmentVariable("DEVICE_PLATFORM") is string p && p.Trim() != "" ? p.Trim() : Device.Android;

        public void BeginInvokeOnMainThread(Action action) => ui.Enqueue(action);

        public Ticker CreateTicker() => new FrameTicker(ui);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Subtitle => 16,
            NamedSize.Title => 24,
            NamedSize.Header => 14,
            _ => 14
        };

        /// <summary>
        /// Every name gives Color.Default here, while Android and iOS look some names up among
        /// their platform colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore();

        /// <summary>
        /// Only prints the address, where a phone opens it in the browser or the app that handles
        /// it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[browser] {uri.OriginalString}");

        public void StartTimer(TimeSpan interval, Func<bool> callback) => ui.StartTimer(interval, callback);

        public void QuitApplication() => Console.WriteLine("[phone] the app quit");

        /// <summary>Rough sizes of what a renderer would draw: text at about half its font size a letter.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double width = double.IsInfinity(widthConstraint) || widthConstraint <= 0 ? Width : widthConstraint;
            switch (view)
            {
                case Label label:
                    return TextSize(label.FormattedText?.ToString() ?? label.Text, label.FontSize, width);
                case Button button:
                    var text = TextSize(button.Text, button.FontSize, width - 32).Request;
                    return new SizeRequest(new Size(text.Width + 32, Math.Max(44, text.Height + 16)));
                case InputView _:
                case Picker _:
                case DatePicker _:
                case TimePicker _:
                    return new SizeRequest(new Size(width, 44));
                case Switch _:
                    return new SizeRequest(new Size(52, 32));
                case Image _:
                case ImageButton _:
                    return new SizeRequest(new Size(100, 100));
                default:
                    return new SizeRequest(new Size(40, 40));
            }
        }

        /// <summary>
        /// With the default size of 14, each letter is 7.7 units wide, so 100 letters (770) in 360
        /// units take 3 lines and 54.6 units of height; a phone measures the real glyphs instead.
        /// </summary>
        static SizeRequest TextSize(string text, double fontSize, double width)
        {
            fontSize = fontSize > 0 ? fontSize : 14;
            double textWidth = (text ?? "").Length * fontSize * 0.55, lines = 1;
            if (width > 0 && textWidth > width)
            {
                lines = Math.Ceiling(textWidth / width);
                textWidth = width;
            }
            return new SizeRequest(new Size(textWidth, lines * fontSize * 1.3));
        }
    }
}
