/*
 * Runs an HTTP listener on a free loopback port and answers every request with the status and body
 * returned by the given function. It records each request's path and query in Requests for later
 * assertions. Serve re-arms the listener for the next request before answering the current one,
 * and Dispose closes the listener, which ends that chain.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Evtalix.Tests.Redmine
{
    /// <summary>
    /// Answers the Redmine clients' requests with fixed documents (a page of a list, a settings
    /// file) on 127.0.0.1, and keeps the requested paths and queries.
    /// </summary>
    internal sealed class Pages : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<HttpListenerRequest, (int Status, string Body)> _answer;

        public Pages(Func<HttpListenerRequest, (int Status, string Body)> answer)
        {
            _answer = answer;
            // Binding port 0 lets the system pick a free port, which is read and released at once
            // so HttpListener can take it for its prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Root = new Uri($"http://127.0.0.1:{port}/");
            _listener.Prefixes.Add(Root.AbsoluteUri);
            _listener.Start();
            _listener.BeginGetContext(Serve, null);
        }

        public Uri Root { get; }

        public List<string> Requests { get; } = new List<string>();

        private void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                // Asking for the next request before answering this one keeps the listener
                // accepting. Once Dispose has closed the listener, EndGetContext throws and the
                // chain stops quietly.
                _listener.BeginGetContext(Serve, null);
            }
            catch (Exception)
            {
                return;
            }

            lock (Requests)
                Requests.Add(context.Request.Url.PathAndQuery);
            var (status, body) = _answer(context.Request);
            // A null body is sent as an empty response.
            var bytes = Encoding.UTF8.GetBytes(body ?? "");
            context.Response.StatusCode = status;
            // Paths ending in ".xml" get an XML content type and all others JSON, matching the two
            // kinds of documents the Redmine clients ask for.
            context.Response.ContentType = context.Request.Url.AbsolutePath.EndsWith(".xml") ? "application/xml" : "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
