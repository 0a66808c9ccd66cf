// Part of the web stand-in (stubs/WebStandIn): a request as the proxy received it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace WebStandIn
{
    public sealed class Request
    {
        public Request(StandIn standIn, string method, string scheme, string host, int port, string pathAndQuery, NameValueCollection headers, byte[] body)
        {
            StandIn = standIn;
            Method = method.ToUpperInvariant();
            Scheme = scheme;
            Host = host.ToLowerInvariant();
            Port = port;
            int q = pathAndQuery.IndexOf('?');
            Path = q < 0 ? pathAndQuery : pathAndQuery.Substring(0, q);
            if (Path.Length == 0)
                Path = "/";
            QueryString = q < 0 ? "" : pathAndQuery.Substring(q + 1);
            Query = HttpUtility.ParseQueryString(QueryString);
            Headers = headers ?? new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            Body = body ?? new byte[0];
            string contentType = Header("Content-Type") ?? "";
            Form = contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase)
                ? HttpUtility.ParseQueryString(BodyText)
                : new NameValueCollection();
        }

        /// <summary>The stand-in that received the request, with the state its services share.</summary>
        public StandIn StandIn { get; }
        public string Method { get; }
        /// <summary>"http", or "https" for a request that came through a CONNECT tunnel.</summary>
        public string Scheme { get; }
        /// <summary>Lower case, without the port.</summary>
        public string Host { get; }
        public int Port { get; }
        /// <summary>The path as sent (still URL-encoded), without the query.</summary>
        public string Path { get; }
        public string QueryString { get; }
        public NameValueCollection Query { get; }
        public NameValueCollection Headers { get; }
        public byte[] Body { get; }
        public NameValueCollection Form { get; }

        public string BodyText => Encoding.UTF8.GetString(Body);

        public string Url => string.Format("{0}://{1}{2}{3}", Scheme, Host,
            (Scheme == "https" && Port == 443) || (Scheme == "http" && Port == 80) ? "" : ":" + Port,
            Path + (QueryString.Length > 0 ? "?" + QueryString : ""));

        public string Header(string name) => Headers[name];

        /// <summary>A value from the query, else from a form body.</summary>
        public string Param(string name) => Query[name] ?? Form[name];

        /// <summary>The JSON body, or null when the body is empty or no JSON.</summary>
        public JToken Json()
        {
            string text = BodyText;
            if (string.IsNullOrWhiteSpace(text))
                return null;
            try
            {
                return JToken.Parse(text);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }

        /// <summary>The token of an "Authorization: Bearer|OAuth|token X" header, or null.</summary>
        public string BearerToken
        {
            get
            {
                string auth = Header("Authorization");
                if (string.IsNullOrEmpty(auth))
                    return null;
                int space = auth.IndexOf(' ');
                string token = space < 0 ? null : auth.Substring(space + 1).Trim();
                return string.IsNullOrEmpty(token) ? null : token;
            }
        }

        /// <summary>The path segments after prefix, URL-decoded ("/a/b/c" after "/a" gives b, c).</summary>
        public string[] SegmentsAfter(string prefix)
        {
            string rest = Path.StartsWith(prefix, StringComparison.Ordinal) ? Path.Substring(prefix.Length) : Path;
            var parts = new List<string>();
            foreach (string s in rest.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                parts.Add(HttpUtility.UrlDecode(s));
            return parts.ToArray();
        }
    }
}
