// Part of the web stand-in (stubs/WebStandIn): the product backend's service API proxy (OAuthBase's
// GetServiceAPIAuthUri/GenerateServiceAPIUri, at XSBaseURL's default api.quamelix.example, and at
// 127.0.0.1): POST api/serviceapi/auth/?service=S&hash=H with the JSON that CreateJSONServiceAPIProxyParams
// makes ({url, method, headers, params}). The hash must be GenerateServiceAPIHash's (SHA-256 hex of
// "S|body"), else 403. The request is handed on to the stand-in's handler for url, with the params as a
// form (as the query for GET) and the header X-Service-Api-Proxy: S where the real proxy would add the
// service's secret (the stand-in holds none); the handler's answer is passed back as it is.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace WebStandIn.Services
{
    public sealed class ProductServiceApiProxy : IService
    {
        public const string ApiHost = "api.quamelix.example";
        private const string Path = "/api/serviceapi/auth";

        public void Register(Router router)
        {
            router.Map(ApiHost, "POST", Path, Forward);
            router.Map("127.0.0.1", "POST", Path, Forward);
        }

        private static Response error(int status, string message)
        {
            return Response.Json(status, new JObject { ["statusCode"] = status, ["errors"] = new JArray(message) });
        }

        private static string hash(string service, string json)
        {
            using (var sha = SHA256.Create())
            {
                byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes(service + "|" + json));
                return BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
            }
        }

        private Response Forward(Request r)
        {
            string service = r.Query["service"];
            if (string.IsNullOrEmpty(service))
                return error(400, "service is required");
            string body = r.BodyText;
            if (!string.Equals(r.Query["hash"], hash(service, body), StringComparison.OrdinalIgnoreCase))
                return error(403, "hash does not match the parameters");
            var json = r.Json() as JObject;
            Uri target;
            if (json == null || !Uri.TryCreate((string)json["url"], UriKind.Absolute, out target) || (target.Scheme != "https" && target.Scheme != "http"))
                return error(400, "url is required");
            string method = ((string)json["method"] ?? "GET").ToUpperInvariant();

            var headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            if (json["headers"] is JObject given)
            {
                foreach (JProperty h in given.Properties())
                {
                    if (h.Value.Type != JTokenType.Null && !string.IsNullOrEmpty((string)h.Value))
                        headers[h.Name] = (string)h.Value;
                }
            }
            headers["X-Service-Api-Proxy"] = service;

            string form = json["params"] is JObject parameters
                ? string.Join("&", parameters.Properties().Select(p => Uri.EscapeDataString(p.Name) + "=" + Uri.EscapeDataString((string)p.Value ?? "")))
                : "";
            string pathAndQuery = target.PathAndQuery;
            byte[] forwarded = null;
            if (method == "GET" || method == "DELETE")
            {
                if (form.Length > 0)
                    pathAndQuery += (target.Query.Length > 0 ? "&" : "?") + form;
            }
            else
            {
                forwarded = Encoding.UTF8.GetBytes(form);
                headers["Content-Type"] = "application/x-www-form-urlencoded";
            }
            var inner = new Request(r.StandIn, method, target.Scheme, target.Host, target.Port, pathAndQuery, headers, forwarded);
            return r.StandIn.Dispatch(inner);
        }
    }
}
