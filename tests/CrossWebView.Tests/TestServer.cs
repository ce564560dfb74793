using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace CrossWebView.Tests;

/// <summary>
/// An HTTP listener on a free port of 127.0.0.1 that answers each request through a handler and
/// keeps what it received.
/// </summary>
sealed class TestServer : IDisposable
{
    readonly HttpListener _listener = new();
    public string Url { get; } = Unused();
    public BlockingCollection<(string Path, string Body)> Requests { get; } = new();

    public TestServer(Func<string, (string Type, byte[] Body)> answer)
    {
        _listener.Prefixes.Add(Url);
        _listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await _listener.GetContextAsync();
                var path = context.Request.Url!.AbsolutePath;
                Requests.Add((path, await new StreamReader(context.Request.InputStream).ReadToEndAsync()));
                var reply = answer(path);
                context.Response.ContentType = reply.Type;
                await context.Response.OutputStream.WriteAsync(reply.Body);
                context.Response.Close();
            }
        });
    }

    /// <summary>
    /// Waits until a request for the path has come.
    /// </summary>
    public bool Received(string path)
    {
        while (Requests.TryTake(out var request, Host.Timeout))
        {
            if (request.Path == path)
            {
                return true;
            }
        }
        return false;
    }

    public static (string, byte[]) Text(string type, string text) => (type, Encoding.UTF8.GetBytes(text));

    public static readonly (string, byte[]) Pong = Text("application/json", "{\"data\":{\"ping\":\"pong\"}}");

    /// <summary>
    /// The address of a port that nothing listens on, for a host that refuses.
    /// </summary>
    public static string Unused()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return $"http://127.0.0.1:{port}/";
    }

    public void Dispose() => _listener.Close();
}
