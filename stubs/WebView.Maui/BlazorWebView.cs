// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (the MAUI BlazorWebView control,
// which needs WebView2 on Windows). The control keeps its HostPage and RootComponents; when its
// page is shown, WebViewHost serves the app to a browser: the host page and
// _framework/blazor.webview.js through the real WebViewManager, and the WebView's messages over a
// WebSocket, on the address in ELVALIX_URL (default http://127.0.0.1:5080/).
using System.Collections.ObjectModel;
using System.Net.WebSockets;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.AspNetCore.Components.WebView.Maui")]

namespace Microsoft.AspNetCore.Components.WebView.Maui
{
    public class RootComponent
    {
        public string Selector { get; set; }
        public Type ComponentType { get; set; }
        public IDictionary<string, object> Parameters { get; set; }
    }

    public class RootComponentsCollection : ObservableCollection<RootComponent>
    {
    }

    public class BlazorWebView : View
    {
        public string HostPage { get; set; }

        public RootComponentsCollection RootComponents { get; } = new();

        public WebViewHost Host { get; private set; }

        /// <summary>
        /// The real control has no Start method or Host property. It creates its WebViewManager
        /// through its platform handler and renders into a native WebView, not a browser tab served
        /// over HTTP.
        /// </summary>
        public void Start(IServiceProvider services)
        {
            Host = new WebViewHost(services, HostPage);
            foreach (var root in RootComponents)
                _ = Host.Dispatcher.InvokeAsync(() => Host.AddRootComponentAsync(root.ComponentType, root.Selector,
                    root.Parameters == null ? ParameterView.Empty : ParameterView.FromDictionary(root.Parameters)));
            Host.Start();
        }
    }

    public static class BlazorWebViewServiceCollectionExtensions
    {
        /// <summary>
        /// The real extension registers the MAUI-specific services and returns an
        /// IMauiBlazorWebViewBuilder. This one returns the collection from AddBlazorWebView.
        /// </summary>
        public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services) => services.AddBlazorWebView();
    }

    public class WebViewHost : WebViewManager
    {
        // Defines window.external for blazor.webview.js over a WebSocket. When the host goes away
        // (a restart), the page reloads once the address answers again.
        const string SocketScript = """
            <script>
            (function () {
              var listeners = [], pending = [], socket = new WebSocket(location.origin.replace(/^http/, 'ws') + '/_webview');
              socket.onopen = function () { pending.splice(0).forEach(function (m) { socket.send(m); }); };
              socket.onmessage = function (e) { listeners.forEach(function (l) { l(e.data); }); };
              socket.onclose = function (e) {
                if (e.code === 4000) { document.body.innerHTML = '<p>The app is open in another tab.</p>'; return; }
                (function retry() { fetch(location.origin + '/', { cache: 'no-store' }).then(function () { location.reload(); }, function () { setTimeout(retry, 1000); }); })();
              };
              window.external.sendMessage = function (m) { socket.readyState === 1 ? socket.send(m) : pending.push(m); };
              window.external.receiveMessage = function (l) { listeners.push(l); };
            })();
            </script>
            """;

        readonly Uri _baseUri;
        readonly SemaphoreSlim _sendLock = new(1);
        WebSocket _socket;

        public static Uri Address => new((Environment.GetEnvironmentVariable("ELVALIX_URL") ?? "http://127.0.0.1:5080").TrimEnd('/') + "/");

        public WebViewHost(IServiceProvider services, string hostPage)
            : base(services, Dispatcher.CreateDefault(), Address,
                  new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, Path.GetDirectoryName(hostPage) ?? "")),
                  new JSComponentConfigurationStore(), Path.GetFileName(hostPage))
        {
            _baseUri = Address;
        }

        public void Start()
        {
            // A restarted instance may start while the one before still holds the address.
            for (int attempt = 0; ; attempt++)
            {
                var builder = WebApplication.CreateSlimBuilder();
                builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Extensions.Hosting", LogLevel.None);
                builder.WebHost.UseUrls(_baseUri.GetLeftPart(UriPartial.Authority));
                builder.Services.AddSingleton<IHostLifetime, WindowLifetime>();
                var web = builder.Build();
                web.UseWebSockets();
                web.Run(Serve);
                try { web.StartAsync().GetAwaiter().GetResult(); break; }
                catch (IOException) when (attempt < 40) { Thread.Sleep(250); }
            }
            Console.WriteLine($"ElvaLix is running: open {_baseUri} in your browser.");
            Navigate("/");
        }

        async Task Serve(HttpContext context)
        {
            if (context.WebSockets.IsWebSocketRequest && context.Request.Path == "/_webview")
            {
                await Receive(await context.WebSockets.AcceptWebSocketAsync());
                return;
            }
            string url = new Uri(_baseUri, context.Request.Path.Value!.TrimStart('/') + context.Request.QueryString).ToString();
            if (!TryGetResponseContent(url, true, out int status, out _, out var content, out var headers))
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.StatusCode = status;
            foreach (var header in headers.Where(h => h.Key != "Content-Length"))
                context.Response.Headers[header.Key] = header.Value;
            using (content)
            {
                if (headers.TryGetValue("Content-Type", out var type) && type.StartsWith("text/html"))
                {
                    string html = await new StreamReader(content).ReadToEndAsync();
                    await context.Response.WriteAsync(html.Replace("</head>", SocketScript + "</head>"));
                }
                else
                    await content.CopyToAsync(context.Response.Body);
            }
        }

        async Task Receive(WebSocket socket)
        {
            var previous = Interlocked.Exchange(ref _socket, socket);
            if (previous?.State == WebSocketState.Open)
                await previous.CloseAsync((WebSocketCloseStatus)4000, "replaced", CancellationToken.None);
            var buffer = new byte[64 * 1024];
            var message = new MemoryStream();
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                        continue;
                    MessageReceived(_baseUri, Encoding.UTF8.GetString(message.ToArray()));
                    message.SetLength(0);
                }
            }
            catch (WebSocketException) { }
        }

        // The window, not the web server, decides when the process ends (a signal ends both).
        class WindowLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
            public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        }

        /// <summary>
        /// Navigation is ignored here. The real manager's NavigateCore loads the address in the
        /// native WebView, so navigating from .NET does not change the browser page.
        /// </summary>
        protected override void NavigateCore(Uri absoluteUri)
        {
        }

        protected override void SendMessage(string message)
        {
            var socket = _socket;
            if (socket?.State != WebSocketState.Open)
                return;
            _sendLock.Wait();
            // Sent off the renderer's thread: a send that does not finish at once resumes there.
            try { Task.Run(() => socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None)).GetAwaiter().GetResult(); }
            catch (WebSocketException) { }
            finally { _sendLock.Release(); }
        }
    }
}
