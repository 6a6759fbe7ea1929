/*
 * Serves files from a local folder over HTTP so the updater can download a release without a real
 * server. The constructor finds a free port by binding a TcpListener to port 0, reads the port it
 * got and releases it, then starts the HttpListener on that URL. Serve runs on the thread pool and
 * answers one request at a time. Dispose closes the listener, which makes the pending
 * GetContextAsync throw and ends the loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace AutoUpdater.Tests
{
    // A static HTTP server on loopback serving a folder, answering GET and HEAD with Last-Modified.
    sealed class StaticServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly string _root;

        public string Url { get; }

        public StaticServer(string root)
        {
            _root = root;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }

                // The path is unescaped and its leading slash dropped so that Path.Combine keeps
                // it under the root. For example, "/new%20folder/a.dll" becomes root/new
                // folder/a.dll.
                var path = Path.Combine(_root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
                var response = context.Response;
                if (File.Exists(path))
                {
                    var bytes = File.ReadAllBytes(path);
                    // The "R" format gives the RFC 1123 date form the Last-Modified header uses.
                    response.Headers[HttpResponseHeader.LastModified] = File.GetLastWriteTimeUtc(path).ToString("R");
                    // The length is set for HEAD too, so HEAD reports the size while only GET
                    // writes the body.
                    response.ContentLength64 = bytes.Length;
                    if (context.Request.HttpMethod == "GET")
                    {
                        await response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    }
                }
                else
                {
                    // A missing file gets an empty 404, which the missing-manifest test expects to
                    // see in the error.
                    response.StatusCode = 404;
                }
                // Closing sends the response and frees the context before the loop waits for the
                // next request.
                response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
