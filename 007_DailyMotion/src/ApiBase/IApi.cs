/*
 * Base for HTTP API clients. Every Send*Request helper funnels into one SendHttpUploadRequest.
 * That method picks a WebClient call by request type, lets the subclass recover from a
 * WebException, and deserializes the reply through TryParseResponse. Subclasses supply Deserialize
 * and may override the preset client, the error recovery and the debug logging. Unrecovered
 * failures surface as ApiException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace DailyMotion.ApiBase
{
    /// <summary>
    /// The private parameterless constructor leaves subclasses only the protected constructor, so
    /// DisplayName and BaseUrl are always set.
    /// </summary>
    public abstract class IApi
    {
        /// <summary>
        /// Default timeout assigned by the constructor; a subclass can overwrite it afterwards.
        /// </summary>
        const int _Timeout = 20000;

        /// <summary>
        /// Returning null tells TryParseResponse that the text did not match T.
        /// </summary>
        protected abstract T Deserialize<T>(string s)
            where T : IResponse;

        protected IApi(string displayName, string baseUrl)
        {
            this.DisplayName = displayName;
            this.BaseUrl = baseUrl;

            this.Timeout = _Timeout;
        }

        #region Properties: ShowDebugMessages

        /// <summary>
        /// Gets whether to show debug messages.
        /// </summary>
        public virtual bool ShowDebugMessages
        {
            get { return BriviRa.Quamelix.AddinFramework.Classes.StaticClass.DevDebug; }
        }

        #endregion Properties: ShowDebugMessages

        #region Properties: Timeout

        /// <summary>
        /// Gets/sets the timeout for HTTP requests.
        /// </summary>
        public virtual int Timeout
        {
            get;
            set;
        }

        #endregion Properties: Timeout

        #region Properties: DisplayName

        protected string DisplayName
        {
            get;
            private set;
        }

        #endregion Properties: DisplayName

        #region Properties: BaseUrl

        protected string BaseUrl
        {
            get;
            private set;
        }

        #endregion Properties: BaseUrl

        protected virtual string PrintResponse<T>(T response)
            where T : IResponse
        {
            return (response.IsSuccessful ?
                "Request succeeded. Response Type: " + typeof(T).ToString() :
                "Request failed. Response Type: " + typeof(T).ToString())
                + "; " + response.ToString();
        }

        /// <summary>
        /// Writes only when ShowDebugMessages is on, prefixing each message with DisplayName and "
        /// :: ".
        /// </summary>
        protected virtual void WriteToDebug(string message)
        {
            if (this.ShowDebugMessages)
                Utility.WriteToDebugView(string.Format("{0} :: {1}", this.DisplayName, message), "devdebug");
        }

        /// <summary>
        /// Creates a new client per call with Timeout and BaseUrl, so relative request paths
        /// resolve against BaseUrl. A change to Timeout affects only clients created after it.
        /// </summary>
        protected virtual WebClient GetPresetWebClient()
        {
            var client = new TimedWebClient(Timeout);
            client.BaseAddress = this.BaseUrl;

            return client;
        }


        /// <summary>
        /// Returning false makes SendHttpUploadRequest rethrow the error as ApiException.
        /// </summary>
        protected virtual bool TryHandleWebException(WebException e, out string response)
        {
            // Some APIs require special treatment when there's a web exception
            response = null;
            return false;
        }

        /// <summary>
        /// Logs the verb, the relative path and the query string built from whatever dictionary
        /// reaches here.
        /// </summary>
        protected virtual void WriteHttpRequestToDebug(string request, IDictionary<string, string> queries, HttpRequestType requestType)
        {
            this.WriteToDebug(string.Format(
                "Sending {0} request. Relative URL: {1}{2}",
                requestType.Value,
                request,
                queries == null || queries.Count == 0 ? "" : "; Query string: " + Utility.ToQueryString(queries)));
        }

        protected virtual string UrlEncode(string input)
        {
            return Utility.EscapeUriDataStringRfc3986(input);
        }

        protected T SendGetRequest<T>(string request) where T : IResponse
        {
            return this.SendGetRequest<T>(request, null);
        }

        protected T SendGetRequest<T>(string request, IDictionary<string, string> queries) where T : IResponse
        {
            return this.SendHttpUploadRequest<T>(request, queries, HttpRequestType.GET);
        }

        protected T SendPostRequest<T>(string request, IDictionary<string, string> queries) where T : IResponse
        {
            return this.SendPostRequest<T>(request, queries, null);
        }

        protected T SendPostRequest<T>(string request, IDictionary<string, string> queries, WebClient client) where T : IResponse
        {
            return this.SendHttpUploadRequest<T>(request, queries, HttpRequestType.POST, client);
        }

        protected T SendPostRequest<T>(string request, string data) where T : IResponse
        {
            return this.SendPostRequest<T>(request, data, null);
        }

        /// <summary>
        /// The raw string travels in the queries dictionary under the key "data", so it fits the
        /// shared signature; the POST_STRING branch reads it back.
        /// </summary>
        protected T SendPostRequest<T>(string request, string data, WebClient client) where T : IResponse
        {
            return this.SendHttpUploadRequest<T>(request, new Dictionary<string, string>() { { "data", data } }, HttpRequestType.POST_STRING, client);
        }

        protected T SendPutRequest<T>(string request, IDictionary<string, string> queries) where T : IResponse
        { 
            return this.SendHttpUploadRequest<T>(request, queries, HttpRequestType.PUT);
        }

        protected T SendDeleteRequest<T>(string request) where T : IResponse
        {
            return this.SendHttpUploadRequest<T>(request, null, HttpRequestType.DELETE);
        }

        private T SendHttpUploadRequest<T>(string request,
            IDictionary<string, string> queries, HttpRequestType requestType)
            where T : IResponse
        {
            return SendHttpUploadRequest<T>(request, queries, requestType, null);
        }

        /// <summary>
        /// GET sets the query string and downloads. DELETE uploads an empty body with the DELETE
        /// verb. POST_STRING uploads the data entry as a raw string. Every other type uploads the
        /// queries as form values, using requestType.Value as the verb.
        /// </summary>
        private T SendHttpUploadRequest<T>(string request,
            IDictionary<string, string> queries, HttpRequestType requestType, WebClient client)
            where T : IResponse
        {
            string response;
            // Records ownership, so the finally block disposes only a client created here.
            bool clientToBeDisposed = false;

            if (client == null)
            {
                client = this.GetPresetWebClient();
                clientToBeDisposed = true;
            }

            try
            {
                this.WriteHttpRequestToDebug(request, queries, requestType);

                try
                {
                    if (requestType.Equals(HttpRequestType.GET))
                    {
                        if (queries != null)
                        {
                            // With null queries, the QueryString already on the client is left in
                            // place.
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
                        if (queries == null)
                        {
                            throw new ArgumentNullException("queries");
                        }
                        response = client.UploadString(request, queries["data"]);
                    }
                    else
                    {
                        response = Encoding.UTF8.GetString(client.UploadValues(request, requestType.Value, Utility.ToNameValueCollection(queries)));
                    }
                }
                catch (WebException e)
                {
                    // When the override recovers a response, it is parsed like a normal reply.
                    // ApiImpl returns an error Response here, so callers receive an unsuccessful
                    // object instead of an exception.
                    if (!this.TryHandleWebException(e, out response))
                    {
                        throw new ApiException(null, e);
                    }
                }

                return this.TryParseResponse<T>(response);
            }
            finally
            {
                if (clientToBeDisposed && client != null)
                {
                    client.Dispose();
                }
            }
        }

        private IApi()
        {
        }

        /// <summary>
        /// A deserialize failure, including a null result, is wrapped as ApiException over a
        /// WebException with ReceiveFailure status. A parsed reply is returned even if it reports
        /// an error, leaving IsSuccessful to the caller.
        /// </summary>
        protected T TryParseResponse<T>(string responseString) where T : IResponse
        {
            this.WriteToDebug(string.Format("Parsing response string: {0}", responseString));

            T response;

            try
            {
                // Deserialize
                response = this.Deserialize<T>(responseString);
                
                // A null result is raised here so it follows the same wrapped path as a parse
                // error.
                if (response == null) throw new ArgumentException("Response string does not match type argument", "responseType");
            }
            catch (Exception e)
            {
                throw new ApiException(null,
                    new WebException("The remote server returned an unexpected response.", e,
                    WebExceptionStatus.ReceiveFailure, null));
            }

            this.WriteToDebug(string.Format(
                "Deserialized response: {0}",
                this.PrintResponse(response)));

            return response;
        }
    }

}
