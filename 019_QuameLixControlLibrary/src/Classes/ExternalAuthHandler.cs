using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace QuameLix.ControlLibrary.Classes
{
    /// <summary>
    /// Receives the result of a sign-in done in the system browser: a listener on a localhost port
    /// to which the product's callback page posts what the service returned (a JSON object with the
    /// code or the error). Each post is handed to OnAuthPostHandler.
    /// </summary>
    public class ExternalAuthHandler
    {
        /// <summary>
        /// param is the path and query the post was sent to, content its body.
        /// </summary>
        public delegate void OnAuthPost(string param, string content);

        public OnAuthPost OnAuthPostHandler { get; set; }

        // One port listener at a time in the process, whichever service started it.
        private static readonly object sync = new object();
        private static ExternalAuthHandler activeHandler;

        private HttpListener listener;
        private string serviceName;
        private bool allowBrowserOrigin;
        private SynchronizationContext callbackContext;

        /// <summary>
        /// Starts listening on 127.0.0.1 and returns the port, or null when no listener could start.
        /// A null port takes a free one. With useExternalBrowser the page posting from the system
        /// browser is another origin, so its preflight is answered and the reply allows it.
        /// Any listener still running, from this or another service, is stopped first.
        /// </summary>
        public string StartPortListener(string serviceName, string port, bool useExternalBrowser)
        {
            lock (sync)
            {
                if (activeHandler != null)
                {
                    activeHandler.stop();
                }
                this.serviceName = serviceName;
                allowBrowserOrigin = useExternalBrowser;
                // The post is handed on the thread that started the listener (the UI thread, whose
                // dialog waits for it), when that thread has a context.
                callbackContext = SynchronizationContext.Current;

                int fixedPortNumber;
                bool fixedPort = int.TryParse(port, NumberStyles.Integer, CultureInfo.InvariantCulture, out fixedPortNumber);
                for (int attempt = 0; attempt < (fixedPort ? 1 : 5); attempt++)
                {
                    int p = fixedPort ? fixedPortNumber : getFreePort();
                    var l = new HttpListener();
                    l.Prefixes.Add(string.Format(CultureInfo.InvariantCulture, "http://127.0.0.1:{0}/", p));
                    try
                    {
                        l.Start();
                    }
                    catch (Exception ex) when (ex is HttpListenerException || ex is SocketException)
                    {
                        l.Close();
                        continue;
                    }
                    listener = l;
                    activeHandler = this;
                    var thread = new Thread(() => listen(l)) { IsBackground = true, Name = "ExternalAuthHandler " + serviceName };
                    thread.Start();
                    return p.ToString(CultureInfo.InvariantCulture);
                }
                return null;
            }
        }

        /// <summary>
        /// Stops this handler's listener. With onlyOwn false, the listener that any service left
        /// running is stopped as well.
        /// </summary>
        public void StopPortListener(bool onlyOwn = true)
        {
            lock (sync)
            {
                if (!onlyOwn && activeHandler != null && activeHandler != this)
                {
                    activeHandler.stop();
                }
                stop();
            }
        }

        /// <summary>
        /// Stops listening and drops the post handler.
        /// </summary>
        public void Close()
        {
            StopPortListener();
            OnAuthPostHandler = null;
        }

        private void stop()
        {
            if (listener != null)
            {
                try
                {
                    listener.Close();
                }
                catch (ObjectDisposedException)
                {
                }
                listener = null;
            }
            if (activeHandler == this)
            {
                activeHandler = null;
            }
        }

        private static int getFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void listen(HttpListener l)
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = l.GetContext();
                }
                catch (Exception)
                {
                    // Closed by StopPortListener.
                    return;
                }
                try
                {
                    handle(ctx);
                }
                catch (Exception ex)
                {
                    QuameLix.ControlLibrary.Utils.WriteToDebugView(string.Format("ExternalAuthHandler {0}: {1}", serviceName, ex.Message));
                }
            }
        }

        private void handle(HttpListenerContext ctx)
        {
            HttpListenerRequest request = ctx.Request;
            HttpListenerResponse response = ctx.Response;
            if (allowBrowserOrigin)
            {
                response.AddHeader("Access-Control-Allow-Origin", "*");
            }
            if (request.HttpMethod == "OPTIONS" && allowBrowserOrigin)
            {
                response.AddHeader("Access-Control-Allow-Methods", "POST, OPTIONS");
                response.AddHeader("Access-Control-Allow-Headers", "Content-Type");
                response.StatusCode = 204;
                response.Close();
                return;
            }
            if (request.HttpMethod != "POST")
            {
                response.StatusCode = 405;
                response.Close();
                return;
            }

            string content;
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
            {
                content = reader.ReadToEnd();
            }
            string param = request.RawUrl == null ? "" : request.RawUrl.TrimStart('/');

            // The browser's page gets its answer before the handler runs, since the handler stops
            // this listener.
            byte[] body = Encoding.UTF8.GetBytes("OK");
            response.StatusCode = 200;
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();

            OnAuthPost handler = OnAuthPostHandler;
            if (handler == null)
            {
                return;
            }
            if (callbackContext != null)
            {
                callbackContext.Post(_ => handler(param, content), null);
            }
            else
            {
                handler(param, content);
            }
        }
    }
}
