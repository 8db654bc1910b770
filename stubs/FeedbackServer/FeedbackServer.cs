// Stand-in for the game's feedback server: a local HTTP server that takes the feedback form's
// POST /newfeedback (form field "feedback"), prints each message and keeps it for inspection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace FeedbackServerStandIn
{
    public sealed class FeedbackServer : IDisposable
    {
        private const string FeedbackPath = "/newfeedback";
        private const string FeedbackField = "feedback";

        private readonly HttpListener _listener;
        private readonly List<string> _messages = new List<string>();
        private readonly Task _loop;

        /// <summary>
        /// The port the server listens on, on 127.0.0.1.
        /// </summary>
        public int Port { get; }

        /// <summary>
        /// Full address of the feedback endpoint, e.g. "http://127.0.0.1:5000/newfeedback".
        /// </summary>
        public string Url => $"http://127.0.0.1:{Port}{FeedbackPath}";

        /// <summary>
        /// A snapshot of the messages received so far, oldest first.
        /// </summary>
        public IReadOnlyList<string> Messages
        {
            get
            {
                lock (_messages)
                    return _messages.ToArray();
            }
        }

        private FeedbackServer(HttpListener listener, int port)
        {
            _listener = listener;
            Port = port;
            _loop = Task.Run(Serve);
        }

        /// <summary>
        /// Starts listening on 127.0.0.1 at the given port; 0 picks a free one.
        /// </summary>
        public static FeedbackServer Start(int port = 0)
        {
            // A free port is found by binding a socket to port 0; another process could take it
            // before the listener does, so a few ports are tried.
            for (var attempt = 0; ; attempt++)
            {
                var chosen = port != 0 ? port : FindFreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add($"http://127.0.0.1:{chosen}/");
                try
                {
                    listener.Start();
                    return new FeedbackServer(listener, chosen);
                }
                catch (HttpListenerException) when (port == 0 && attempt < 5)
                {
                    listener.Close();
                }
            }
        }

        private static int FindFreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    // The listener was stopped by Dispose.
                    return;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"[feedback server] request failed: {e.Message}");
                    try { context.Response.Abort(); } catch (Exception) { }
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            if (request.Url.AbsolutePath != FeedbackPath || request.HttpMethod != "POST")
            {
                Respond(response, 404, "not found");
                return;
            }

            string body;
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
                body = reader.ReadToEnd();

            var text = ReadFormField(body, FeedbackField) ?? string.Empty;
            Console.WriteLine($"[feedback server] {text}");
            lock (_messages)
                _messages.Add(text);
            Respond(response, 200, "ok");
        }

        /// <summary>
        /// The first value of a field in an application/x-www-form-urlencoded body, or null.
        /// </summary>
        private static string ReadFormField(string body, string field)
        {
            foreach (var pair in body.Split('&'))
            {
                var separator = pair.IndexOf('=');
                var name = separator < 0 ? pair : pair.Substring(0, separator);
                if (Decode(name) != field)
                    continue;
                return separator < 0 ? string.Empty : Decode(pair.Substring(separator + 1));
            }

            return null;
        }

        private static string Decode(string value) => WebUtility.UrlDecode(value);

        private static void Respond(HttpListenerResponse response, int status, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        /// <summary>
        /// Stops listening and waits for the request loop to end.
        /// </summary>
        public void Dispose()
        {
            if (!_listener.IsListening)
                return;
            _listener.Stop();
            _listener.Close();
            try
            {
                _loop.Wait(TimeSpan.FromSeconds(5));
            }
            catch (AggregateException)
            {
            }
        }
    }
}
