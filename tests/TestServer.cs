using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Client.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 for the tests: it serves the files of a folder and records
    /// the bodies posted to it, answering each post with Answer(body).
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public string Url { get; }
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "client-tests-" + Guid.NewGuid().ToString("N"));
        public List<string> Posts { get; } = new List<string>();
        public Func<string, string> Answer { get; set; } = body => "";

        public TestServer()
        {
            // Binding port 0 lets the system pick a free port; the probe is stopped so that
            // HttpListener can bind to it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            Directory.CreateDirectory(Root);
            // HttpListener prefixes must end with a slash.
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            // A background thread does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext throws once Dispose closes the listener, which ends the loop.
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                byte[] body;
                if (context.Request.HttpMethod == "POST")
                {
                    string posted = new StreamReader(context.Request.InputStream).ReadToEnd();
                    // Locked because the test thread reads Posts while requests are served.
                    lock (Posts)
                    {
                        Posts.Add(posted);
                    }
                    body = System.Text.Encoding.UTF8.GetBytes(Answer(posted));
                }
                else
                {
                    // The URL path maps under Root: /bradedex_m2/deployment.xml becomes
                    // Root/bradedex_m2/deployment.xml.
                    string file = Path.Combine(Root, context.Request.Url.AbsolutePath.TrimStart('/'));
                    if (!File.Exists(file))
                    {
                        context.Response.StatusCode = 404;
                        context.Response.Close();
                        continue;
                    }
                    body = File.ReadAllBytes(file);
                }
                // The length is set before the body is written.
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
            Directory.Delete(Root, true);
        }
    }
}
