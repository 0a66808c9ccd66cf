// Part of the web stand-in (stubs/WebStandIn): the answer a handler gives.
using System;
using System.Collections.Specialized;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebStandIn
{
    public sealed class Response
    {
        public Response(int status, string contentType, byte[] body)
        {
            Status = status;
            Body = body ?? new byte[0];
            if (contentType != null)
                Headers["Content-Type"] = contentType;
        }

        public int Status { get; }
        public byte[] Body { get; }
        public NameValueCollection Headers { get; } = new NameValueCollection(StringComparer.OrdinalIgnoreCase);

        public string BodyText => Encoding.UTF8.GetString(Body);

        public Response WithHeader(string name, string value)
        {
            Headers[name] = value;
            return this;
        }

        /// <summary>body serialized as JSON (a JToken, a dictionary or any object).</summary>
        public static Response Json(int status, object body)
        {
            string text = body is JToken token ? token.ToString(Formatting.None) : JsonConvert.SerializeObject(body);
            return new Response(status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        public static Response Text(int status, string text, string contentType = "text/plain; charset=utf-8")
        {
            return new Response(status, contentType, Encoding.UTF8.GetBytes(text ?? ""));
        }

        public static Response Html(int status, string html) => Text(status, html, "text/html; charset=utf-8");

        public static Response Redirect(string location, int status = 302)
        {
            return Text(status, "Redirecting to " + location).WithHeader("Location", location);
        }

        public static Response Empty(int status = 204) => new Response(status, null, null);

        /// <summary>The stand-in's own error shape, for services that have none.</summary>
        public static Response Error(int status, string error, string message)
        {
            return Json(status, new JObject { ["error"] = error, ["message"] = message, ["status"] = status });
        }

        public static string Reason(int status)
        {
            switch (status)
            {
                case 100: return "Continue";
                case 200: return "OK";
                case 201: return "Created";
                case 202: return "Accepted";
                case 204: return "No Content";
                case 301: return "Moved Permanently";
                case 302: return "Found";
                case 303: return "See Other";
                case 304: return "Not Modified";
                case 307: return "Temporary Redirect";
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                case 405: return "Method Not Allowed";
                case 409: return "Conflict";
                case 410: return "Gone";
                case 413: return "Payload Too Large";
                case 422: return "Unprocessable Entity";
                case 429: return "Too Many Requests";
                case 500: return "Internal Server Error";
                case 502: return "Bad Gateway";
                case 503: return "Service Unavailable";
                default: return "Status " + status;
            }
        }
    }
}
