// Stand-in server program: the base of each service that stands in for a server the parts call
// and that can't be had here. Each runs on HttpListener at a loopback port.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public abstract class StubService
    {
        HttpListener listener;

        // The service's root address, such as http://127.0.0.1:54789/
        public string Address { get; private set; }

        // Port 0 takes a free port.
        public void Start(int port = 0)
        {
            if (port == 0) port = FreePort();
            Address = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(Address);
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        // A loopback port where nothing listens.
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Stop()
        {
            listener.Close();
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try { Handle(context); }
                    catch (Exception e) { Reply(context, 500, "text/plain", e.Message); }
                });
            }
        }

        protected abstract void Handle(HttpListenerContext context);

        protected static string ReadBody(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        protected static void Reply(HttpListenerContext context, int status, string contentType, string body)
        {
            // Mono's HttpWebRequest fails a body write that is still finishing when a quick answer
            // closes the connection; a short pause lets the caller's write end first.
            if (context.Request.HasEntityBody) Thread.Sleep(50);
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
