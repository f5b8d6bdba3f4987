// Stand-in for the Windows App SDK (Microsoft.UI.Xaml, Microsoft.UI.Dispatching and MAUI's
// Microsoft.Maui.MauiWinUIApplication), which exists only on Windows. Its launch does what MAUI's
// Windows host does: builds the MauiApp, installs the platform services (Platform.cs), creates the
// Application's window and shows its page; a BlazorWebView on the page is served by WebViewHost.
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui.Controls;

namespace Microsoft.UI.Dispatching
{
    public class DispatcherQueue
    {
    }
}

namespace Microsoft.UI.Xaml
{
    public class ApplicationInitializationCallbackParams
    {
    }

    public class LaunchActivatedEventArgs
    {
        public string Arguments { get; init; } = string.Join(' ', Environment.GetCommandLineArgs().Skip(1));
    }

    public class Application
    {
        public static Application Current { get; private set; }

        public Application() => Current = this;

        // Runs the callback that makes the App, launches it, then runs the UI thread's queue.
        public static void Start(Action<ApplicationInitializationCallbackParams> callback)
        {
            callback(new ApplicationInitializationCallbackParams());
            Microsoft.Maui.Platform.UIThread.Run(() => Current.OnLaunched(new LaunchActivatedEventArgs()));
        }

        protected virtual void OnLaunched(LaunchActivatedEventArgs args)
        {
        }

        // App.xaml holds nothing to load.
        protected void InitializeComponent()
        {
        }
    }
}

namespace Microsoft.Maui
{
    public abstract class MauiWinUIApplication : Microsoft.UI.Xaml.Application
    {
        protected abstract MauiApp CreateMauiApp();

        public IServiceProvider Services { get; protected set; }

        public IApplication Application { get; protected set; }

        protected override void OnLaunched(Microsoft.UI.Xaml.LaunchActivatedEventArgs args)
        {
            Platform.PlatformServices.Install();
            var mauiApp = CreateMauiApp();
            Services = mauiApp.Services;
            var context = new MauiContext(Services);
            Application = Services.GetRequiredService<IApplication>();
            var handler = new Platform.ApplicationHandler(context);
            ((Controls.Application)Application).Handler = handler;
            handler.OpenWindow();
        }
    }
}

namespace Microsoft.Maui.Platform
{
    // The one UI thread: runs queued work in order until the process ends.
    public static class UIThread
    {
        static readonly BlockingCollection<Action> Queue = new();
        public static Thread Thread { get; private set; }

        public static void Post(Action action) => Queue.Add(action);

        public static void Run(Action first)
        {
            Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new UISynchronizationContext());
            Post(first);
            foreach (var action in Queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Console.Error.WriteLine(e); }
            }
        }

        class UISynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UIThread.Post(() => d(state));
        }
    }

    // Stands in for MAUI's Windows ApplicationHandler: Quit, OpenWindow and CloseWindow.
    public class ApplicationHandler : IElementHandler
    {
        readonly List<Controls.Window> _windows = new();

        public ApplicationHandler(IMauiContext context) => MauiContext = context;

        public object PlatformView => null;
        public IElement VirtualView { get; private set; }
        public IMauiContext MauiContext { get; private set; }

        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
        public void SetVirtualView(IElement view) => VirtualView = view;
        public void UpdateValue(string property) { }
        public void DisconnectHandler() { }

        public void Invoke(string command, object args)
        {
            switch (command)
            {
                case "Terminate":
                    Environment.Exit(0);
                    break;
                case nameof(IApplication.OpenWindow):
                    // The request's state names the window Application.OpenWindow was given.
                    OpenWindow((args as Microsoft.Maui.Handlers.OpenWindowRequest)?.State);
                    break;
                case nameof(IApplication.CloseWindow):
                    var window = (Controls.Window)args;
                    _windows.Remove(window);
                    ((IWindow)window).Destroying();
                    Console.WriteLine($"Window closed: {window.Page?.Title}");
                    break;
            }
        }

        // Creates the application's next window and shows its page.
        public void OpenWindow(IPersistedState state = null)
        {
            var window = (Controls.Window)((IApplication)VirtualView).CreateWindow(state == null ? new ActivationState(MauiContext) : new ActivationState(MauiContext, state));
            _windows.Add(window);
            ((IWindow)window).Created();
            ((IWindow)window).Activated();
            Show(window.Page);
        }

        void Show(Page page)
        {
            Console.WriteLine($"Window opened: {page?.Title ?? page?.GetType().Name}");
            var content = (page as ContentPage)?.Content;
            if (content is BlazorWebView blazorWebView)
                blazorWebView.Start(MauiContext.Services);
            else if (content is WebView webView)
                WebViewDriver.Attach(webView);
        }
    }
}
