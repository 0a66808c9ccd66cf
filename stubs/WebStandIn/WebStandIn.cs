// Stand-in for the web services that the programs reach (the streaming services' APIs and sign-in
// pages, the product's own backend): they can't be reached from here, so the programs are pointed at
// this small proxy by the standard proxy setting (http_proxy/https_proxy=http://127.0.0.1:PORT).
// It is not the services: each answer is computed by a handler from the request and the stand-in's state.
//
// What it does:
//  - takes plain proxy requests ("GET http://host/path"), CONNECT tunnels (TLS is ended with a
//    certificate for the host asked for, signed by the local test CA that make-ca.sh makes and makes
//    trusted for Mono), and direct requests to itself (Host: 127.0.0.1:PORT);
//  - hands each request to the handler registered for its host and path (Router); an unknown host
//    answers 502, a known host's unknown path 404;
//  - the sign-in stand-in (SignIn): Authorize grants at once and redirects with a code; the product's
//    sign-in callback page (PLUGINAUTHCBURL) relays code and state to the plug-in's localhost listener
//    (Services/ProductSignInCallback.cs);
//  - the product backend that the framework calls: the social token lookups (Services/ProductBackend.cs)
//    and the service API proxy (Services/ProductServiceApiProxy.cs), which hands a proxied token request
//    on to the service's own handler with the header X-Service-Api-Proxy: <service>.
//
// Adding a service (the extension point): put one file per service in Services/ (e.g. Services/Kick.cs)
// with a class implementing IService; every such class in this assembly is created once per stand-in
// and its Register(Router) maps its handlers by host and path prefix:
//
//     public sealed class Kick : IService
//     {
//         public void Register(Router router)
//         {
//             router.Map("id.kick.com", "GET", "/oauth/authorize", r => r.StandIn.SignIn.Authorize(r, "kick", "1"));
//             router.Map("api.kick.com", "/public/v1/users", Users);  // any method
//             router.Map("api.kick.com", "/", r => Response.Json(404, ...)); // the service's own error shape
//         }
//     }
//
// A path with a variable part first (e.g. a version) takes a pattern: router.Map(host, "GET",
// new Regex("^/v[0-9.]+/dialog/oauth$"), handler); patterns are tried before prefixes.
//
// Shared helpers for handlers: request.StandIn.SignIn (Authorize, Redeem of the codes it issued, with
// PKCE), request.StandIn.Tokens (Issue, Find, Refresh, Revoke of access/refresh tokens per service),
// request.StandIn.State<T>() (a service's own state object, one per stand-in), Request (Param, Json,
// BearerToken, SegmentsAfter) and Response (Json, Text, Html, Redirect, Error).
//
// Run: mono WebStandIn.exe [--port N] (default 8899; 0 takes a free port, printed at start).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;

namespace WebStandIn
{
    public sealed class StandIn : IDisposable
    {
        public const int DefaultPort = 8899;

        private readonly ConcurrentDictionary<Type, object> states = new ConcurrentDictionary<Type, object>();
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;
        private Thread acceptThread;

        public StandIn()
        {
            Router = new Router();
            SignIn = new SignIn();
            Tokens = new Tokens();
            Certificates = new Certificates();
            foreach (Type type in typeof(StandIn).Assembly.GetTypes()
                .Where(t => typeof(IService).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => t.FullName, StringComparer.Ordinal))
            {
                ((IService)Activator.CreateInstance(type)).Register(Router);
            }
        }

        public Router Router { get; }
        public SignIn SignIn { get; }
        public Tokens Tokens { get; }
        public Certificates Certificates { get; }

        /// <summary>Where each request and its status is written (null: nowhere).</summary>
        public TextWriter Log { get; set; }

        /// <summary>The port it listens on, once started.</summary>
        public int Port { get; private set; }

        /// <summary>The proxy URL to put in http_proxy/https_proxy.</summary>
        public string ProxyUrl => "http://127.0.0.1:" + Port.ToString(CultureInfo.InvariantCulture);

        /// <summary>A service's own state object, created on first use, one per stand-in.</summary>
        public T State<T>() where T : class, new() => (T)states.GetOrAdd(typeof(T), _ => new T());

        /// <summary>Listens on 127.0.0.1:port (0 takes a free port); makes the test CA if it is missing.</summary>
        public void Start(int port)
        {
            Certificates.EnsureCa();
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            acceptThread = new Thread(acceptLoop) { IsBackground = true, Name = "WebStandIn accept" };
            acceptThread.Start();
        }

        public void Dispose()
        {
            TcpListener l = listener;
            listener = null;
            l?.Stop();
            lock (clients)
            {
                foreach (TcpClient c in clients)
                    c.Close();
                clients.Clear();
            }
        }

        public static int Main(string[] args)
        {
            int port = DefaultPort;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port))
                    i++;
                else
                {
                    Console.Error.WriteLine("usage: mono WebStandIn.exe [--port N]");
                    return 2;
                }
            }
            var standIn = new StandIn { Log = Console.Out };
            standIn.Start(port);
            Console.WriteLine("WebStandIn listening on {0} (http_proxy/https_proxy)", standIn.ProxyUrl);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>Hands a request to its handler; a handler's exception answers 500.</summary>
        public Response Dispatch(Request request)
        {
            Response response;
            try
            {
                response = Router.Dispatch(request);
            }
            catch (Exception ex)
            {
                response = Response.Error(500, "server_error", ex.GetType().Name + ": " + ex.Message);
            }
            Log?.WriteLine("{0} {1} -> {2}", request.Method, request.Url, response.Status);
            return response;
        }

        private void acceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    TcpListener l = listener;
                    if (l == null)
                        return;
                    client = l.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (clients)
                    clients.Add(client);
                new Thread(() => serve(client)) { IsBackground = true, Name = "WebStandIn connection" }.Start();
            }
        }

        private void serve(TcpClient client)
        {
            try
            {
                Stream stream = client.GetStream();
                var reader = new HttpReader(stream);
                string tunnelHost = null;
                int tunnelPort = 0;
                string scheme = "http";
                while (true)
                {
                    HttpHead head = reader.ReadHead();
                    if (head == null)
                        return;

                    if (head.Method == "CONNECT")
                    {
                        if (!splitHostPort(head.Target, 443, out tunnelHost, out tunnelPort))
                        {
                            write(stream, Response.Error(400, "bad_request", "CONNECT needs host:port"), false, head.Method);
                            return;
                        }
                        writeAscii(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
                        // A TLS handshake starts with byte 0x16; anything else is plain HTTP in the tunnel.
                        var first = new byte[1];
                        if (client.Client.Receive(first, 0, 1, SocketFlags.Peek) == 1 && first[0] == 0x16)
                        {
                            var ssl = new SslStream(stream, false);
                            ssl.AuthenticateAsServer(Certificates.For(tunnelHost), false, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
                            stream = ssl;
                            scheme = "https";
                        }
                        reader = new HttpReader(stream);
                        continue;
                    }

                    string host, pathAndQuery;
                    int port;
                    string reqScheme = scheme;
                    Uri absolute;
                    if (head.Target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || head.Target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!Uri.TryCreate(head.Target, UriKind.Absolute, out absolute))
                        {
                            write(stream, Response.Error(400, "bad_request", "Bad request target"), false, head.Method);
                            return;
                        }
                        reqScheme = absolute.Scheme;
                        host = absolute.Host;
                        port = absolute.Port;
                        pathAndQuery = absolute.PathAndQuery;
                    }
                    else
                    {
                        pathAndQuery = head.Target;
                        if (tunnelHost != null)
                        {
                            host = tunnelHost;
                            port = tunnelPort;
                        }
                        else if (!splitHostPort(head.Headers["Host"] ?? "", 80, out host, out port))
                        {
                            write(stream, Response.Error(400, "bad_request", "No Host header"), false, head.Method);
                            return;
                        }
                    }
                    // Requests to the stand-in itself are answered by its local routes.
                    if (host == "localhost")
                        host = "127.0.0.1";

                    if (string.Equals(head.Headers["Expect"], "100-continue", StringComparison.OrdinalIgnoreCase))
                        writeAscii(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                    byte[] body = reader.ReadBody(head);
                    var request = new Request(this, head.Method, reqScheme, host, port, pathAndQuery, head.Headers, body);
                    Response response = Dispatch(request);

                    bool keepAlive = head.Version != "HTTP/1.0"
                        && !string.Equals(head.Headers["Connection"], "close", StringComparison.OrdinalIgnoreCase)
                        && !string.Equals(head.Headers["Proxy-Connection"], "close", StringComparison.OrdinalIgnoreCase);
                    write(stream, response, keepAlive, head.Method);
                    if (!keepAlive)
                        return;
                }
            }
            catch (Exception ex)
            {
                // The client went away, the stand-in stopped, or the client spoke no HTTP/TLS: the
                // connection ends (handlers' own exceptions were answered by Dispatch).
                if (!(ex is IOException || ex is SocketException || ex is ObjectDisposedException || ex is AggregateException))
                    Log?.WriteLine("connection ended: {0}: {1}", ex.GetType().Name, ex.Message);
            }
            finally
            {
                lock (clients)
                    clients.Remove(client);
                client.Close();
            }
        }

        private static bool splitHostPort(string value, int defaultPort, out string host, out int port)
        {
            host = null;
            port = defaultPort;
            if (string.IsNullOrWhiteSpace(value))
                return false;
            value = value.Trim();
            int colon = value.LastIndexOf(':');
            if (colon > 0 && value.IndexOf(']') < colon)
            {
                if (!int.TryParse(value.Substring(colon + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
                    return false;
                value = value.Substring(0, colon);
            }
            host = value.Trim('[', ']').ToLowerInvariant();
            return host.Length > 0;
        }

        private static void writeAscii(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        private static void write(Stream stream, Response response, bool keepAlive, string method)
        {
            var head = new StringBuilder();
            head.AppendFormat(CultureInfo.InvariantCulture, "HTTP/1.1 {0} {1}\r\n", response.Status, Response.Reason(response.Status));
            foreach (string name in response.Headers.AllKeys)
                head.Append(name).Append(": ").Append(response.Headers[name]).Append("\r\n");
            head.AppendFormat(CultureInfo.InvariantCulture, "Content-Length: {0}\r\n", response.Body.Length);
            head.Append(keepAlive ? "Connection: keep-alive\r\n" : "Connection: close\r\n");
            head.Append("\r\n");
            byte[] bytes = Encoding.UTF8.GetBytes(head.ToString());
            stream.Write(bytes, 0, bytes.Length);
            if (method != "HEAD" && response.Body.Length > 0)
                stream.Write(response.Body, 0, response.Body.Length);
            stream.Flush();
        }
    }
}
