// Stand-in for the ads-configuration web service that AdsBehaviour asks: serves one JSON to every request on 127.0.0.1.
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class AdsConfigServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly byte[] body;
    readonly int status;
    public string Url { get; }
    public NameValueCollection Headers { get; private set; }

    public AdsConfigServer(string json, int status = 200)
    {
        body = Encoding.UTF8.GetBytes(json);
        this.status = status;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(Url);
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            Headers = new NameValueCollection(ctx.Request.Headers);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
    }

    public void Dispose() { listener.Close(); }
}
