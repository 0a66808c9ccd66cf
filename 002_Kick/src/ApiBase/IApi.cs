/*
 * Abstract base for REST clients in which the typed GET and POST helpers feed
 * SendHttpUploadRequest, which picks a WebClient call by request type and returns the raw body.
 * TryParseResponse then hands that body to the subclass's Deserialize. Unless the caller passes a
 * WebClient, each call builds one from GetPresetWebClient and disposes it afterwards. A
 * WebException becomes an ApiException unless TryHandleWebException recovers a body, and a parse
 * failure also becomes an ApiException. Debug text is written only while ShowDebugMessages is
 * true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Script.Serialization;
using System.Text;
using BriviRa.Quamelix.AddinFramework;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;

namespace Kick.ApiBase {
    /// <summary>
    /// Used to make HTTP calls to a REST API and deserialize the result.
    /// </summary>
    public abstract class IApi {
        /// <summary>
        /// Default value the constructors assign to Timeout; GetPresetWebClient passes it to each
        /// new TimedWebClient.
        /// </summary>
        private const int _Timeout = 20000;

        #region constructors

        protected IApi(string displayName, string baseUrl)
            : this(displayName, baseUrl, false) {
            }

        /// <summary>
        /// Timeout starts at the default here, and can be changed afterwards through the virtual
        /// property before clients are created.
        /// </summary>
        protected IApi(string displayName, string baseUrl, bool showDebugMessages) {
            BaseUrl = baseUrl;
            DisplayName = displayName;
            Timeout = _Timeout;
            ShowDebugMessages = showDebugMessages;
        }

        #endregion

        #region properties

        public string BaseUrl { get; set; }

        /// <summary>
        /// Shows debug messages in the debug view
        /// </summary>
        public virtual bool ShowDebugMessages { get; set; }


        /// <summary>
        /// The Api communication Timeout property
        /// </summary>
        public virtual int Timeout { get; set; }

        /// <summary>
        /// The class name of the api
        /// </summary>
        protected string DisplayName { get; private set; }

        #endregion

        #region methods

        #region http methods

        protected T SendGetRequest<T>(string request, IDictionary<string, string> queries, IDictionary<string, string> headers) where T : IResponse {
            return SendHttpUploadRequest<T>(request, queries, headers, HttpRequestType.GET);
        }

        protected T SendPostRequest<T>(string request, IDictionary<string, string> queries, IDictionary<string, string> headers) where T : IResponse {
            return SendHttpUploadRequest<T>(request, queries, headers, HttpRequestType.POST);
        }

        /// <summary>
        /// Sends the request, then deserializes the body into T; transport and parse failures both
        /// surface as ApiException.
        /// </summary>
        protected T SendHttpUploadRequest<T>(string request, IDictionary<string, string> queries
                                             , IDictionary<string, string> headers
                                             , HttpRequestType requestType
                                             , WebClient client = null) where T : IResponse {
            var responseString = SendHttpUploadRequest(request, queries, headers, requestType, client);
            return TryParseResponse<T>(responseString);
        }

        /// <summary>
        /// Returns the raw response body; queries act as the query string for GET, the form fields
        /// for POST-style calls, or hold the raw body under the key "data" for POST_STRING and
        /// PATCH.
        /// </summary>
        protected string SendHttpUploadRequest(string request
                                               , IDictionary<string, string> queries, IDictionary<string, string> headers
                                               , HttpRequestType requestType, WebClient client = null) {
            string responseString;

            // Only a client created here is disposed in the finally block, so a caller-supplied
            // client stays usable after the call.
            bool disposeClient = false;
            if (client == null) {
                client = GetPresetWebClient();
                disposeClient = true;
            }
            try {
                WriteHttpRequestToDebug(request, queries, requestType);

                #region GET
                try {
                    // Headers are copied only onto a client with no headers yet, so a passed-in
                    // client that already carries headers keeps them and the headers argument is
                    // ignored.
                    if (headers != null && client.Headers.Count == 0)
                        foreach (KeyValuePair<string, string> pair in headers)
                            client.Headers.Add(pair.Key, pair.Value);

                    if (requestType.Equals(HttpRequestType.GET)) {
                        if (queries != null) {
                            // Only GET applies queries as a query string; the other branches use
                            // queries differently or not at all.
                            client.QueryString = queries.ToNameValueCollection();
                        }

                        responseString = client.DownloadString(request);
                    } else if (requestType.Equals(HttpRequestType.DELETE)) {
                        // requestType.Value is the HTTP verb string, sent here with an empty body.
                        responseString = client.UploadString(request, requestType.Value, string.Empty);
                    } else if (requestType.Equals(HttpRequestType.POST_STRING)) {
                        if (queries == null) throw new ArgumentNullException("queries");

                        // The value under "data" is posted as the raw request body; a dictionary
                        // without that key throws KeyNotFoundException, which this method does not
                        // catch.
                        responseString = client.UploadString(request, queries["data"]);
                    } else if (requestType.Equals(HttpRequestType.PATCH)) {
                        if (queries == null) throw new ArgumentNullException("queries");

                        // Same raw body as POST_STRING but sent with the PATCH verb.
                        responseString = client.UploadString(request, requestType.Value, queries["data"]);
                    } else
                        responseString = Encoding.UTF8.GetString(client.UploadValues(request, requestType.Value, queries.ToNameValueCollection()));
                } catch (WebException e) {
                    // Attempt to extract response from exception.
                    if (!TryHandleWebException(e, out responseString))
                        throw new ApiException(null, e);
                }
                #endregion

                // Reached with either the normal body or a body recovered by
                // TryHandleWebException.
                return responseString;
            } finally {
                if (disposeClient && client != null)
                    client.Dispose();
            }
        }

        /// <summary>
        /// Each client gets the configured Timeout and BaseUrl, so request paths can be relative to
        /// BaseUrl.
        /// </summary>
        protected virtual WebClient GetPresetWebClient() {
            return new TimedWebClient(Timeout) {
                BaseAddress = BaseUrl
            };
        }

        /// <summary>
        /// Used only for debug output after a successful parse, prefixing the response's ToString
        /// with its outcome and type name.
        /// </summary>
        protected virtual string PrintResponse<T>(T response) where T : IResponse {
            return ((response.IsSuccessful) ? "Request succeeded. Response Type: " + typeof(T).ToString() : "Request failed. Response Type: " + typeof(T).ToString()) + "; " + response.ToString();
        }

        protected virtual void WriteToDebug(string message) {
            if (ShowDebugMessages)
                Utility.WriteToDebugView(string.Format("{0} :: {1}", DisplayName, message), "devdebug");
        }

        /// <summary>
        /// Subclasses turn the body into T; returning null is treated as a mismatch by
        /// TryParseResponse.
        /// </summary>
        protected abstract T Deserialize<T>(string s) where T : IResponse;

        /// <summary>
        /// Override point for pulling a usable body from an error response; the base version always
        /// declines, so every WebException becomes an ApiException.
        /// </summary>
        protected virtual bool TryHandleWebException(WebException e, out string response) {
            response = null;
            return false;
        }

        protected virtual void WriteHttpRequestToDebug(string request, IDictionary<string, string> queries, HttpRequestType requestType) {
            // Appends the query string only when queries is non-null and has entries.
            WriteToDebug(string.Format("Sending {0} request. Relative URL: {1}{2}", requestType.Value, request, (queries == null || queries.Count == 0) ? "" : "; Query string: " + queries.ToQueryString()));
        }

        #endregion http methods

        /// <summary>
        /// Escapes the input with the RFC 3986 helper extension.
        /// </summary>
        protected virtual string UrlEncode(string input) {
            return input.EscapeUriDataStringRfc3986();
        }

        #endregion methods
        private IApi() { }

        /// <summary>
        /// Logs the raw string, deserializes it, rejects a null result, then logs the parsed
        /// response.
        /// </summary>
        protected T TryParseResponse<T>(string responseString) where T : IResponse {
            WriteToDebug(string.Format("Parsing response string: {0}", responseString));

            T response;
            try {
                response = Deserialize<T>(responseString);
                if (response == null) {
                    throw new ArgumentException("Response string does not match type argument", "responseType");
                }
            } catch (Exception ex) {
                // Both Deserialize errors and the null check end up here, so callers see one
                // ApiException whose Message is the WebException text "The remote server returned
                // an unexpected response."
                throw new ApiException(null, new WebException("The remote server returned an unexpected response.", ex, WebExceptionStatus.ReceiveFailure, null));
            }

            WriteToDebug(string.Format("Deserialized response: {0}", PrintResponse<T>(response)));

            return response;
        }
    }
}
