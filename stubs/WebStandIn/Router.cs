// Part of the web stand-in (stubs/WebStandIn): hands each request to the handler registered for its
// host and path.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WebStandIn
{
    public delegate Response Handler(Request request);

    /// <summary>
    /// A service's handlers: each class implementing it is created once per stand-in and registers its
    /// routes (see WebStandIn.cs).
    /// </summary>
    public interface IService
    {
        void Register(Router router);
    }

    public sealed class Router
    {
        private sealed class Route
        {
            public string Host;
            public string Method;
            public string Prefix;
            public Regex Pattern;
            public Handler Handler;
            public int Order;
        }

        private readonly List<Route> routes = new List<Route>();

        /// <summary>
        /// Requests to host whose path is prefix or lies under it ("/a" takes "/a", "/a/b", not "/ab"),
        /// with any method when method is null. The longest matching prefix wins; "/" makes a
        /// handler for all of the host's other paths (a service's own error shape).
        /// </summary>
        public void Map(string host, string prefix, Handler handler) => Map(host, null, prefix, handler);

        public void Map(string host, string method, string prefix, Handler handler)
        {
            if (string.IsNullOrEmpty(prefix) || prefix[0] != '/')
                throw new ArgumentException("A path prefix starts with '/'", nameof(prefix));
            add(new Route { Host = host.ToLowerInvariant(), Method = method?.ToUpperInvariant(), Prefix = prefix, Handler = handler });
        }

        /// <summary>
        /// Requests to host whose whole path matches pattern (for paths with a variable part first,
        /// e.g. a version). Patterns are tried before prefixes.
        /// </summary>
        public void Map(string host, string method, Regex pattern, Handler handler)
        {
            add(new Route { Host = host.ToLowerInvariant(), Method = method?.ToUpperInvariant(), Pattern = pattern, Handler = handler });
        }

        private void add(Route route)
        {
            lock (routes)
            {
                route.Order = routes.Count;
                routes.Add(route);
            }
        }

        /// <summary>
        /// The handler for the request; an unknown host answers 502 and a known host's unknown path
        /// 404 (a wrong method on a known path 405).
        /// </summary>
        public Response Dispatch(Request request)
        {
            List<Route> hostRoutes;
            lock (routes)
                hostRoutes = routes.Where(r => r.Host == request.Host).ToList();
            if (hostRoutes.Count == 0)
                return Response.Error(502, "unknown_host", "The web stand-in has no service at " + request.Host);

            var matches = hostRoutes.Where(r => r.Pattern != null ? r.Pattern.IsMatch(request.Path) : underPrefix(request.Path, r.Prefix))
                .OrderBy(r => r.Pattern != null ? 0 : 1)
                .ThenByDescending(r => r.Prefix?.Length ?? 0)
                .ThenBy(r => r.Order)
                .ToList();
            Route route = matches.FirstOrDefault(r => r.Method == null || r.Method == request.Method);
            if (route != null)
                return route.Handler(request);
            if (matches.Count > 0 && matches[0].Prefix != "/")
                return Response.Error(405, "method_not_allowed", request.Method + " is not served at " + request.Path);
            return Response.Error(404, "not_found", "No handler for " + request.Host + request.Path);
        }

        private static bool underPrefix(string path, string prefix)
        {
            if (!path.StartsWith(prefix, StringComparison.Ordinal))
                return false;
            return path.Length == prefix.Length || prefix.EndsWith("/", StringComparison.Ordinal) || path[prefix.Length] == '/';
        }
    }
}
