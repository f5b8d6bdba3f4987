// Stand-ins for MAUI's Windows platform services (Essentials), installed through MAUI's own
// default hooks: Preferences in a file in the app data folder, Connectivity from the machine's
// network interfaces, FilePicker (the path comes from ELVALIX_PICK_FILE or a prompt), Launcher
// (prints the URL), DeviceDisplay, the dispatcher, and a WebView driver for windows such as
// OAuthWindow (loads the Source over HTTP and raises Navigating for each URL it reaches).
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Platform
{
    public static class PlatformServices
    {
        public static void Install()
        {
            SetDefault(typeof(Preferences), "SetDefault", new FilePreferences());
            SetDefault(typeof(Connectivity), "SetCurrent", new InterfaceConnectivity());
            SetDefault(typeof(FilePicker), "SetDefault", new PromptFilePicker());
            SetDefault(typeof(Launcher), "SetDefault", new PrintLauncher());
            SetDefault(typeof(DeviceDisplay), "SetCurrent", new FixedDeviceDisplay());
            DispatcherProvider.SetCurrent(new UIDispatcherProvider());
        }

        static void SetDefault(Type type, string method, object implementation) =>
            type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, new[] { implementation });
    }

    public class FilePreferences : IPreferences
    {
        static readonly object Gate = new();
        readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            Assembly.GetEntryAssembly()?.GetName().Name ?? "app", "preferences.json");

        JsonObject Load() => File.Exists(_path) ? JsonNode.Parse(File.ReadAllText(_path)) as JsonObject ?? new() : new();

        void Save(JsonObject all)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
            File.WriteAllText(_path, all.ToJsonString());
        }

        static string Key(string key, string sharedName) => string.IsNullOrEmpty(sharedName) ? key : sharedName + "/" + key;

        public bool ContainsKey(string key, string sharedName = null) { lock (Gate) return Load().ContainsKey(Key(key, sharedName)); }

        public void Remove(string key, string sharedName = null) { lock (Gate) { var all = Load(); all.Remove(Key(key, sharedName)); Save(all); } }

        /// <summary>
        /// Drops every key whatever sharedName is, unlike MAUI, where Clear(sharedName) empties
        /// only that shared container.
        /// </summary>
        public void Clear(string sharedName = null) { lock (Gate) Save(new JsonObject()); }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (Gate) { var all = Load(); all[Key(key, sharedName)] = JsonSerializer.SerializeToNode(value); Save(all); }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            lock (Gate)
                return Load().TryGetPropertyValue(Key(key, sharedName), out var node) && node != null ? node.Deserialize<T>()! : defaultValue;
        }
    }

    public class InterfaceConnectivity : IConnectivity
    {
        public InterfaceConnectivity() => NetworkChange.NetworkAddressChanged += (_, _) =>
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));

        public IEnumerable<ConnectionProfile> ConnectionProfiles => Up().Select(i =>
            i.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? ConnectionProfile.WiFi : ConnectionProfile.Ethernet).Distinct();

        public NetworkAccess NetworkAccess => Up().Any() ? NetworkAccess.Internet : NetworkAccess.None;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        static IEnumerable<NetworkInterface> Up() => NetworkInterface.GetAllNetworkInterfaces()
            .Where(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback);
    }

    public class PromptFilePicker : IFilePicker
    {
        /// <summary>
        /// No dialog is shown and PickOptions.FileTypes are ignored: the path comes from
        /// ELVALIX_PICK_FILE or the console, unlike MAUI's system file picker; a path that does not
        /// exist gives null, as a cancel does.
        /// </summary>
        public Task<FileResult> PickAsync(PickOptions options = null)
        {
            string path = Environment.GetEnvironmentVariable("ELVALIX_PICK_FILE");
            if (string.IsNullOrEmpty(path))
            {
                Console.Write($"{options?.PickerTitle ?? "Pick a file"}: path (empty to cancel)> ");
                path = Console.ReadLine();
            }
            return Task.FromResult(string.IsNullOrWhiteSpace(path) || !File.Exists(path) ? null : new FileResult(Path.GetFullPath(path)));
        }

        /// <summary>
        /// Returns at most one file, unlike MAUI, whose picker lets the user select several.
        /// </summary>
        public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null) =>
            await PickAsync(options) is { } result ? new[] { result } : Array.Empty<FileResult>();
    }

    public class PrintLauncher : ILauncher
    {
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        /// <summary>
        /// Nothing is opened: the URL is only printed and true returned, unlike MAUI's Launcher,
        /// which hands it to the system's default app.
        /// </summary>
        public Task<bool> OpenAsync(Uri uri)
        {
            Console.WriteLine($"Open in your browser: {uri}");
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request)
        {
            Console.WriteLine($"Open the file: {request.File?.FullPath}");
            return Task.FromResult(true);
        }

        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    public class FixedDeviceDisplay : IDeviceDisplay
    {
        public bool KeepScreenOn { get; set; }
        /// <summary>
        /// A fixed 1920x1080 landscape display at density 1, unlike MAUI, which reports the real
        /// main display; the change event drops its handlers and never fires.
        /// </summary>
        public DisplayInfo MainDisplayInfo => new(1920, 1080, 1, DisplayOrientation.Landscape, DisplayRotation.Rotation0);
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    public class UIDispatcherProvider : IDispatcherProvider
    {
        readonly UIDispatcher _dispatcher = new();
        public IDispatcher GetForCurrentThread() => _dispatcher;
    }

    public class UIDispatcher : IDispatcher
    {
        public bool IsDispatchRequired => Thread.CurrentThread != UIThread.Thread;

        public bool Dispatch(Action action)
        {
            if (UIThread.Thread == null) action(); else UIThread.Post(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => Dispatch(action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => new UITimer(this);

        class UITimer : IDispatcherTimer
        {
            readonly UIDispatcher _dispatcher;
            Timer _timer;
            public UITimer(UIDispatcher dispatcher) => _dispatcher = dispatcher;
            public TimeSpan Interval { get; set; }
            public bool IsRepeating { get; set; } = true;
            public bool IsRunning => _timer != null;
            public event EventHandler Tick;
            public void Start() => _timer = new Timer(_ => _dispatcher.Dispatch(() => { Tick?.Invoke(this, EventArgs.Empty); if (!IsRepeating) Stop(); }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
            public void Stop() { _timer?.Dispose(); _timer = null; }
        }
    }

    // Drives a WebView in a window: loads its Source over HTTP without a browser, following
    // redirects itself and raising Navigating for each URL, so handlers see the redirect back.
    public static class WebViewDriver
    {
        public static void Attach(WebView webView)
        {
            webView.PropertyChanged += async (_, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName && webView.Source is UrlWebViewSource source)
                    await Load(webView, source);
            };
            // The page may have set its Source already, in OnAppearing while its window was activated.
            if (webView.Source is UrlWebViewSource current)
                _ = Load(webView, current);
        }

        /// <summary>
        /// Unlike a real WebView, nothing is rendered and no script runs; only HTTP redirects are
        /// followed, at most 10 hops, each raising Navigating.
        /// </summary>
        static async Task Load(WebView webView, UrlWebViewSource source)
        {
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            string url = source.Url;
            for (int hop = 0; hop < 10 && url != null; hop++)
            {
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
                ((IWebViewController)webView).SendNavigating(args);
                if (args.Cancel)
                    return;
                try
                {
                    using var response = await http.GetAsync(url);
                    var location = response.Headers.Location;
                    url = location == null ? null : new Uri(new Uri(url), location).ToString();
                }
                catch (Exception e)
                {
                    Console.WriteLine($"WebView: {url}: {e.Message}");
                    return;
                }
            }
        }
    }
}
