// Stand-in servers' common part: a small HTTP server on this machine's loopback.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace StandIn
{
    public sealed class Request
    {
        public string Path;
        public NameValueCollection Headers;
        public byte[] Body;
        public string Text => Encoding.UTF8.GetString(Body);
    }

    public sealed class Response
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = new byte[0];

        public static Response Json(object value, int status = 200)
            => new Response { Status = status, Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)) };
    }

    /// <summary>Serves each request with Handle, on http://127.0.0.1:Port/.</summary>
    public abstract class HttpStandIn : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public int Port { get; private set; }

        /// <summary>Starts listening; port 0 takes a free one.</summary>
        public void Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(Loop);
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            Response response;
            try
            {
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                response = Handle(new Request
                {
                    Path = context.Request.Url.AbsolutePath,
                    Headers = context.Request.Headers,
                    Body = body.ToArray(),
                });
            }
            catch (Exception e)
            {
                response = Response.Json(new { error = new { message = e.Message } }, 500);
            }
            context.Response.StatusCode = response.Status;
            context.Response.ContentType = response.ContentType;
            context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
            context.Response.Close();
        }

        protected abstract Response Handle(Request request);

        public void Dispose() => listener.Close();
    }
}
