// Part of the VimeoDotNet replacement (stubs/VimeoDotNet): one HTTP request to the Vimeo API, sent
// through the system's proxy setting; an error status is an answer too (StatusCode and Body), only a
// transport failure throws (WebException).
using System;
using System.IO;
using System.Net;
using System.Text;
using VimeoDotNet.Enums;
using VimeoDotNet.Parameters;

namespace VimeoDotNet.Net
{
    public class ApiRequest
    {
        public const string DefaultHost = "https://api.vimeo.com";
        /// <summary>The API version that the requests ask for.</summary>
        public const string AcceptHeader = "application/vnd.vimeo.*+json;version=3.4";

        public ApiRequest(Method method, string path)
        {
            Method = method;
            Path = path;
            Query = new ParameterDictionary();
        }

        public Method Method { get; }
        /// <summary>Relative to DefaultHost (e.g. "/me"), or a whole URL.</summary>
        public string Path { get; }
        public ParameterDictionary Query { get; }
        /// <summary>Sent as a form body when set.</summary>
        public ParameterDictionary Form { get; set; }
        /// <summary>The Authorization header ("bearer TOKEN", "basic ...").</summary>
        public string Authorization { get; set; }

        public int StatusCode { get; private set; }
        public string Body { get; private set; }
        public bool IsSuccessStatus { get { return StatusCode >= 200 && StatusCode < 300; } }

        public string Url
        {
            get
            {
                string url = Path.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? Path : DefaultHost + Path;
                string query = Query.ToQueryString();
                return query.Length == 0 ? url : url + (url.Contains("?") ? "&" : "?") + query;
            }
        }

        /// <summary>Sends the request and keeps the status and body of the answer.</summary>
        public ApiRequest Execute()
        {
            var request = (HttpWebRequest)WebRequest.Create(Url);
            request.Method = Method.ToString();
            request.Accept = AcceptHeader;
            if (!string.IsNullOrEmpty(Authorization))
                request.Headers[HttpRequestHeader.Authorization] = Authorization;
            if (Form != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(Form.ToQueryString());
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = body.Length;
                using (Stream s = request.GetRequestStream())
                    s.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response is HttpWebResponse)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                StatusCode = (int)response.StatusCode;
                Body = reader.ReadToEnd();
            }
            return this;
        }

        /// <summary>The service's error text of a failed answer ("error", else the status).</summary>
        public string ErrorText
        {
            get
            {
                try
                {
                    var json = Newtonsoft.Json.Linq.JObject.Parse(Body);
                    string error = (string)json["error"] ?? (string)json["developer_message"];
                    if (!string.IsNullOrEmpty(error))
                        return error;
                }
                catch (Newtonsoft.Json.JsonException)
                {
                }
                return "HTTP " + StatusCode;
            }
        }

        /// <summary>The answer's body as T; an error status throws InvalidOperationException.</summary>
        public T Read<T>()
        {
            if (!IsSuccessStatus)
                throw new InvalidOperationException(string.Format("The Vimeo API refused {0} {1}: {2}", Method, Path, ErrorText));
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Body);
        }
    }
}
