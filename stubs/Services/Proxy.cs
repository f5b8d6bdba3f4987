// Stands in for: the network path between the program and the outside servers. A small HTTP
// proxy: "CONNECT host:443" is tunnelled into the local Kestrel HTTPS endpoint (which picks the
// certificate by SNI), an absolute-form "GET http://host/path" is passed to the local HTTP
// endpoint as it is (Kestrel keeps the Host). A plain "GET /" to the proxy itself answers
// "bundle=..." and "state=..." lines, so a start script can find a running stand-in.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Stubs;

public class Proxy(int port, int httpPort, int httpsPort, string info)
{
    readonly TcpListener _listener = new(IPAddress.Loopback, port);

    public void Start()
    {
        _listener.Start();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var client = await _listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Handle(client));
            }
        });
    }

    async Task Handle(TcpClient client)
    {
        using var _ = client;
        var cs = client.GetStream();
        try
        {
            // Read the request head (up to the blank line) byte by byte: what follows stays unread.
            var head = new List<byte>();
            var one = new byte[1];
            while (head.Count < 65536 && !(head.Count >= 4 && head[^4] == '\r' && head[^3] == '\n' && head[^2] == '\r' && head[^1] == '\n'))
            {
                if (await cs.ReadAsync(one) == 0) return;
                head.Add(one[0]);
            }
            var first = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n")[0].Split(' ');
            if (first.Length < 3) return;
            if (first[0] == "CONNECT")
            {
                using var server = new TcpClient();
                await server.ConnectAsync(IPAddress.Loopback, httpsPort);
                await cs.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                await Pipe(cs, server.GetStream());
            }
            else if (first[1].StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                using var server = new TcpClient();
                await server.ConnectAsync(IPAddress.Loopback, httpPort);
                var ss = server.GetStream();
                await ss.WriteAsync(head.ToArray());
                await Pipe(cs, ss);
            }
            else
            {
                var ok = first[0] == "GET" && first[1] == "/";
                var body = ok ? info : "This is a proxy: send CONNECT host:443 or an absolute-form http:// request.\n";
                await cs.WriteAsync(Encoding.UTF8.GetBytes(
                    $"HTTP/1.1 {(ok ? "200 OK" : "400 Bad Request")}\r\nContent-Type: text/plain\r\nContent-Length: {Encoding.UTF8.GetByteCount(body)}\r\nConnection: close\r\n\r\n{body}"));
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
    }

    static async Task Pipe(NetworkStream a, NetworkStream b)
    {
        var up = Copy(a, b);
        var down = Copy(b, a);
        // The client stopped sending: let the server finish its answer before closing.
        if (await Task.WhenAny(up, down) == up) await down;
    }

    static async Task Copy(NetworkStream from, NetworkStream to)
    {
        try { await from.CopyToAsync(to); to.Socket.Shutdown(SocketShutdown.Send); }
        catch (IOException) { }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
    }
}
