/*
 * Provides the shared HTTP plumbing for service wrappers. Subclasses supply a display name, a base
 * URL and a Deserialize implementation, then call the typed Send helpers. Every helper funnels
 * into the string SendHttpUploadRequest. That method picks the WebClient call by HttpRequestType
 * and lets the subclass turn a WebException into a response body. TryParseResponse then
 * deserializes the text and converts any parse failure into ApiException. Debug output goes
 * through WriteToDebug, which writes only when ShowDebugMessages is true.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;

namespace Vimeo.ApiBase
{
    public abstract class IApi
    {
        private const int _Timeout = 20000;

        protected abstract T Deserialize<T>(string s) where T : IResponse;

        /// <summary>
        /// Sets the 20000 ms default timeout. A subclass may overwrite it in its own constructor
        /// after this runs.
        /// </summary>
        protected IApi(string displayName, string baseUrl)
        {
            BaseUrl = baseUrl;
            DisplayName = displayName;
            Timeout = _Timeout;
        }

        /// <summary>
        /// Being private, this constructor cannot be chained to by subclasses, so each subclass
        /// must pass a display name and a base URL.
        /// </summary>
        private IApi()
        {
        }

        public string BaseUrl { get; set; }

        public virtual bool ShowDebugMessages { get { return StaticClass.DevDebug; } }

        public virtual int Timeout { get; set; }

        protected string DisplayName { get; private set; }

        protected T SendGetRequest<T>(string request, IDictionary<string, string> queries, IDictionary<string, string> headers) where T : IResponse
        {
            return SendHttpUploadRequest<T>(request, queries, headers, HttpRequestType.GET);
        }

        protected T SendPostRequest<T>(string request, IDictionary<string, string> queries, IDictionary<string, string> headers) where T : IResponse
        {
            return SendHttpUploadRequest<T>(request, queries, headers, HttpRequestType.POST_STRING);
        }

        /// <summary>
        /// Sends the request, then deserializes the reply into T. Parse failures surface as
        /// ApiException, not as a null result.
        /// </summary>
        protected T SendHttpUploadRequest<T>(string request, IDictionary<string, string> queries, IDictionary<string, string> headers, HttpRequestType requestType, WebClient client = null) where T : IResponse
        {
            var responseString = SendHttpUploadRequest(request, queries, headers, requestType, client);
            return TryParseResponse<T>(responseString);
        }

        /// <summary>
        /// The caller owns a WebClient it passes in. A client created here is disposed in the
        /// finally block, even when the request throws.
        /// </summary>
        protected string SendHttpUploadRequest(string request, IDictionary<string, string> queries, IDictionary<string, string> headers, HttpRequestType requestType, WebClient client = null)
        {
            bool disposeClient = false;
            if (client == null)
            {
                client = GetPresetWebClient();
                disposeClient = true;
            }
            try
            {
                WriteHttpRequestToDebug(request, queries, requestType);
                string response;
                try
                {
                    // Headers are added only to a client that has none yet. A passed-in client
                    // that already has headers keeps them and ignores this argument.
                    if (headers != null && client.Headers.Count == 0)
                    {
                        foreach (var header in headers)
                        {
                            client.Headers.Add(header.Key, header.Value);
                        }
                    }
                    if (requestType.Equals(HttpRequestType.GET))
                    {
                        // For GET, the queries become the URL query string instead of a body.
                        if (queries != null)
                        {
                            client.QueryString = Utility.ToNameValueCollection(queries);
                        }
                        response = client.DownloadString(request);
                    }
                    else if (requestType.Equals(HttpRequestType.DELETE))
                    {
                        response = client.UploadString(request, requestType.Value, string.Empty);
                    }
                    else if (requestType.Equals(HttpRequestType.POST_STRING))
                    {
                        string data;
                        // POST_STRING sends only the "data" entry as the body. Missing queries, or
                        // no "data" key, send an empty string.
                        if (queries == null || queries.Count < 1 || !queries.TryGetValue("data", out data))
                        {
                            data = string.Empty;
                        }
                        response = client.UploadString(request, data);
                    }
                    else if (requestType.Equals(HttpRequestType.PATCH))
                    {
                        if (queries == null)
                        {
                            throw new ArgumentNullException("queries");
                        }
                        // PATCH requires a "data" entry. A dictionary without it makes the indexer
                        // throw.
                        response = client.UploadString(request, requestType.Value, queries["data"]);
                    }
                    else
                    {
                        // Any other request type sends all queries form-encoded and decodes the
                        // reply bytes as UTF-8.
                        response = Encoding.UTF8.GetString(client.UploadValues(request, requestType.Value, Utility.ToNameValueCollection(queries)));
                    }
                }
                catch (WebException e)
                {
                    // The subclass may recover an error body as the response. Otherwise the
                    // WebException is wrapped in ApiException.
                    if (!TryHandleWebException(e, out response))
                    {
                        throw new ApiException(null, e);
                    }
                }
                return response;
            }
            finally
            {
                if (disposeClient && client != null)
                {
                    client.Dispose();
                }
            }
        }

        protected virtual WebClient GetPresetWebClient()
        {
            // Each client gets the current Timeout value. Relative request strings resolve against
            // BaseUrl.
            WebClient client = new TimedWebClient(Timeout);
            client.BaseAddress = BaseUrl;
            return client;
        }

        protected virtual string PrintResponse<T>(T response) where T : IResponse
        {
            return (response.IsSuccessful ? "Request succeeded. Response Type: " + typeof(T).ToString() : "Request failed. Response Type: " + typeof(T).ToString()) + "; " + response.ToString();
        }

        protected internal virtual void WriteToDebug(string message)
        {
            if (ShowDebugMessages)
            {
                Utility.WriteToDebugView(string.Format("{0} :: {1}", DisplayName, message), "devdebug");
            }
        }

        protected virtual bool TryHandleWebException(WebException e, out string response)
        {
            response = null;
            return false;
        }

        protected virtual void WriteHttpRequestToDebug(string request, IDictionary<string, string> queries, HttpRequestType requestType)
        {
            WriteToDebug(string.Format("Sending {0} request. Relative URL: {1}{2}", requestType.Value, request, queries == null || queries.Count == 0 ? "" : "; Query string: " + Utility.ToQueryString(queries)));
        }

        protected virtual string UrlEncode(string input)
        {
            return Utility.EscapeUriDataStringRfc3986(input);
        }

        /// <summary>
        /// All failures, including a null deserialization result, are caught here and rethrown as
        /// ApiException wrapping a receive-failure WebException. An ArgumentException therefore
        /// never escapes this method.
        /// </summary>
        protected T TryParseResponse<T>(string responseString) where T : IResponse
        {
            WriteToDebug(string.Format("Parsing response string: {0}", responseString));
            T result;
            try
            {
                result = Deserialize<T>(responseString);
                if (result == null)
                {
                    // Thrown so that the null case takes the same catch path as a deserializer
                    // exception.
                    throw new ArgumentException("Response string does not match type argument", "responseType");
                }
            }
            catch (Exception e)
            {
                throw new ApiException(null, new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
            }
            WriteToDebug(string.Format("Deserialized response: {0}", PrintResponse(result)));
            return result;
        }
    }
}
