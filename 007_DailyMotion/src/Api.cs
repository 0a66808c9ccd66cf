/*
 * Wraps the Dailymotion REST API. Static entry points on Api forward to one shared private
 * ApiImpl, which builds on the IApi request base. Most calls wrap the HTTP verb and resource path
 * into a JSON call object that is posted to the base address. CallMethod2 instead sends the body
 * straight to the resource URL with a Bearer header. The token methods post form fields to
 * oauth/token and, when that yields no usable token, retry through a service proxy. The shared
 * instance keeps the last token passed to a call, and every later request through it, from any
 * caller, sends that token as an OAuth header.
 */
namespace DailyMotion
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using ApiBase;

    internal class Api
    {
        internal const string BaseAddress = "https://api.dailymotion.com";
        /// <summary>
        /// Sent as the limit argument of list calls. GetCategoryList asks for at most this many
        /// channels and returns that single page without following has_more.
        /// </summary>
        internal const int MaxListResponseLimit = 100;

        /// <summary>
        /// Cache for ClientId and ClientSecret. Null means the value has not been resolved yet.
        /// </summary>
        static string clientId;
        static string clientSecret;

        internal static string ClientId
        {
            get
            {
                if (clientId == null)
                {
                    // Resolved through CheckConfig with two key names and the embedded resource
                    // value as arguments. A non-null result is cached, so later reads skip the
                    // lookup. A null result is looked up again on the next read.
                    clientId = BriviRa.Quamelix.AddinFramework.Classes.StaticClass.CheckConfig<string>("DMAPIKEY", "dmapikey", DailyMotion.Properties.Resources.ApiKey);
                }
                return clientId;
            }
        }

        internal static string ClientSecret
        {
            get
            {
                if (clientSecret == null)
                {
                    // Same lazy lookup and caching rule as ClientId, with its own key names and
                    // resource value.
                    clientSecret = BriviRa.Quamelix.AddinFramework.Classes.StaticClass.CheckConfig<string>("DMAPISECRET", "dmapisecret", DailyMotion.Properties.Resources.ApiSecret);
                }
                return clientSecret;
            }
        }

        internal static bool ShowDebugMessages
        {
            get { return ApiInstance.ShowDebugMessages; }
        }

        /// <summary>
        /// Posts a channels call with limit 100 and the current UI language. CallMethod&lt;T&gt;
        /// throws when the wrapper has no result, so categories is not null here, but its list
        /// field can still be null and is passed on as is.
        /// </summary>
        public static IEnumerable<Category> GetCategoryList()
        {
            ListObject<Category> categories = CallPublicMethod<ListObject<Category>>("channels", new { limit = MaxListResponseLimit, localization = Localization }, "GET");
            return categories.list;
        }

        /// <summary>
        /// The argument is used as the video id in the path. For "abc" the posted call string is
        /// "GET /video/abc". Only the audience and views_total fields are requested.
        /// </summary>
        public static VideoStats GetVideoStats(string ChannelID)
        {
            VideoStats stats = CallPublicMethod<VideoStats>(string.Format("video/{0}", ChannelID), new { fields = "audience,views_total", localization = Localization }, "GET");
            return stats;
        }

        /// <summary>
        /// The JSON reply is converted by AuthToken.FromJsonToken. A reply that came back from the
        /// proxy retry is converted even if it reports an error.
        /// </summary>
        public static AuthToken GetAccessTokenFromCode(string code)
        {
            AuthTokenJson token = ApiInstance.GetAccessTokenFromCode(code);
            return AuthToken.FromJsonToken(token);
        }

        public static AuthToken GetAccessTokenFromRefreshToken(string refreshToken)
        {
            AuthTokenJson token = ApiInstance.GetAccessTokenFromRefreshToken(refreshToken);
            return AuthToken.FromJsonToken(token);
        }

        /// <summary>
        /// The Response returned by the instance is dropped; failures arrive only as exceptions.
        /// </summary>
        public static void RevokeToken(string accessToken)
        {
            ApiInstance.RevokeToken(accessToken);
        }

        /// <summary>
        /// Passes a null token, so the shared instance clears any stored AccessToken and the
        /// request goes out without an Authorization header.
        /// </summary>
        public static void CallPublicMethod(string resourceUri, object arguments, string method)
        {
            ApiInstance.CallMethod(resourceUri, arguments, method, null);
        }

        public static T CallPublicMethod<T>(string resourceUri, object arguments, string method)
        {
            return ApiInstance.CallMethod<T>(resourceUri, arguments, method, null);
        }

        public static T CallAuthorizedMethod<T>(string resourceUri, object arguments, string method, string accessToken)
        {
            // Null and empty tokens both throw here, before the shared stored token is changed. A
            // valid token becomes the stored AccessToken until a later call passes a different
            // one.
            if (string.IsNullOrEmpty(accessToken)) throw new ArgumentNullException("accessToken");

            return ApiInstance.CallMethod<T>(resourceUri, arguments, method, accessToken);
        }

        /// <summary>
        /// Unlike CallAuthorizedMethod, the dictionary is sent as a JSON body directly to the
        /// resource URL, using the caller's verb. It is not wrapped in a call object.
        /// </summary>
        public static T CallAuthorizedMethod2<T>(string resourceUri, IDictionary<string, object> arguments, string method, string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken)) throw new ArgumentNullException("accessToken");

            return ApiInstance.CallMethod2<T>(resourceUri, arguments, method, accessToken);
        }

        /// <summary>
        /// Read on every call, so each request uses the UI culture of the thread that makes it. For
        /// example, fr-FR gives "fr".
        /// </summary>
        public static string Localization
        {
            get { return Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName; }
        }

        /// <summary>
        /// Must stay declared above WebServerAuthUrl. Static field initializers run in textual
        /// order, and the authorize URL reads this field.
        /// </summary>
        static string redirectUrl = BriviRa.Quamelix.AddinFramework.Classes.StaticClass.PluginAuthCallbackUrl;
        static readonly ApiImpl ApiInstance = new ApiImpl();

        /// <summary>
        /// Built once, during class initialization, from ClientId (resolved here on first use) and
        /// redirectUrl. It asks for the same manage_videos and userinfo scope that both token
        /// requests send.
        /// </summary>
        internal static string WebServerAuthUrl = "https://api.dailymotion.com/oauth/authorize?scope=manage_videos userinfo&response_type=code&client_id=" + ClientId + "&redirect_uri=" + redirectUrl + "&display=popup";

        /// <summary>
        /// Concrete client for the API. It supplies JSON deserialization, the OAuth header,
        /// recovery of error bodies from failed HTTP responses, and redaction of debug output to
        /// the IApi base.
        /// </summary>
        private class
        ApiImpl : IApi
        
        {
            // https://api.dailymotion.com/oauth/authorize?
            // scope=manage_videos userinfo&
            // response_type=TOKENMETHODTYPE&
            // client_id=APIKEY&
            // redirect_uri=AUTHCALLBACK&
            // display=popup
            private class MethodObject
            {
                public string call;
                public object args;

                /// <summary>
                /// Builds the call string as "&lt;method&gt; /&lt;resource&gt;". For example,
                /// "POST" with "me/videos" gives "POST /me/videos", and an empty method gives
                /// "/me/videos". The arguments object is carried unchanged for JSON serialization.
                /// </summary>
                public static MethodObject Create(string method, string resourceUri, object arguments)
                {
                    string call = string.Format("{0}/{1}", string.IsNullOrEmpty(method) ? "" : method + " ", resourceUri);
                    return new MethodObject {call = call, args = arguments};
                }
            }
            public ApiImpl()
            : base(frmDailyMotion.ServiceName, BaseAddress)
            {
                // Replaces the default of 20000 that the base constructor assigned first.
                // GetPresetWebClient passes Timeout to each client it creates.
                this.Timeout = 10000;
            }

            #region Properties: AccessToken

            /// <summary>
            /// Holds the last token passed to a CallMethod variant. GetPresetWebClient reads it for
            /// every request made through this instance, including the token and logout requests.
            /// </summary>
            public string AccessToken
            {
                get;
                set;
            }

            #endregion Properties: AccessToken



            /// <summary>
            /// Tries a direct form POST first. Only when that returns no usable token does it
            /// rebuild the same fields as JSON proxy parameters and post them to the proxy address.
            /// ArgumentException and WebException raised in either attempt are rethrown as
            /// ApiException.
            /// </summary>
            public AuthTokenJson GetAccessTokenFromCode(string code)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>()
                {
                    {"scope",           "manage_videos userinfo"}
                    , {"grant_type",    "authorization_code"}
                    , {"client_id",     Api.ClientId}
                    , {"client_secret", Api.ClientSecret}
                    , {"redirect_uri",  Api.redirectUrl}
                    , {"code",          code }
                };

                AuthTokenJson result = null;
                try
                {
                    result = SendPostRequest<AuthTokenJson>("oauth/token", dic);
                    // An exception from the direct attempt is not retried through the proxy; only
                    // a null or unsuccessful parsed reply triggers the fallback.
                    if (ApiBase.ResponseHelper.IsNullOrUnsuccessful(result))
                    {
                        using (WebClient client = GetPresetWebClient())
                        {
                            // The direct token URL is captured before BaseAddress is switched to
                            // the proxy, because the proxy parameters name this URL as the target.
                            string _url = client.BaseAddress + "/" + "oauth/token";
                            client.BaseAddress = oAuthDailyMotion.ServiceAPIAuthUri + "/";
                            dic.Remove("client_secret");//remove client_secret as per new policy by DailyMotion regarding this aspect.
                            string serviceAPIParam = BriviRa.Quamelix.AddinFramework.OAuthBase.CreateJSONServiceAPIProxyParams(
                                _url, Utility.ToDictionary(client.Headers), "POST",
                                dic);
                            // The hash is computed from the same serviceAPIParam string that is
                            // posted on the next line.
                            string serviceAPIUrl = string.Format("?service={0}&hash={1}", "dailymotion", oAuthDailyMotion.GenerateServiceAPIHash(serviceAPIParam));

                            // The preset client is passed in so its proxy BaseAddress and headers
                            // are used. SendHttpUploadRequest leaves a supplied client open, so
                            // the using block disposes it.
                            result = SendPostRequest<AuthTokenJson>(serviceAPIUrl, serviceAPIParam, client);
                        }
                    }
                }
                catch (System.ArgumentException excep)
                {
                    Utility.WriteToDebugView("ArgumentException GetAccessTokenFromCode :: " + code);
                    Utility.WriteException(excep);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response.", excep, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (WebException e)
                {
                    throw new ApiException("", e);
                }

                return result;
            }

            /// <summary>
            /// Same two-step direct-then-proxy flow as GetAccessTokenFromCode, using the
            /// refresh_token grant and without redirect_uri.
            /// </summary>
            public AuthTokenJson GetAccessTokenFromRefreshToken(string refreshToken)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>()
                {
                    {"scope",           "manage_videos userinfo"}
                    , {"grant_type",    "refresh_token"}
                    , {"client_id",     Api.ClientId}
                    , {"client_secret", Api.ClientSecret}
                    , {"refresh_token", refreshToken}
                };

                AuthTokenJson result = null;
                try
                {
                    result = SendPostRequest<AuthTokenJson>("oauth/token", dic);
                    if (ApiBase.ResponseHelper.IsNullOrUnsuccessful(result))
                    {
                        using (WebClient client = GetPresetWebClient())
                        {
                            string _url = client.BaseAddress + "/" + "oauth/token";
                            client.BaseAddress = oAuthDailyMotion.ServiceAPIAuthUri + "/";
                            dic.Remove("client_secret");//remove client_secret as per new policy by DailyMotion regarding this aspect.
                            string serviceAPIParam = BriviRa.Quamelix.AddinFramework.OAuthBase.CreateJSONServiceAPIProxyParams(
                                _url, Utility.ToDictionary(client.Headers), "POST",
                                dic);
                            string serviceAPIUrl = string.Format("?service={0}&hash={1}", "dailymotion", oAuthDailyMotion.GenerateServiceAPIHash(serviceAPIParam));

                            result = SendPostRequest<AuthTokenJson>(serviceAPIUrl, serviceAPIParam, client);
                        }
                    }
                }
                catch (System.ArgumentException excep)
                {
                    Utility.WriteToDebugView("ArgumentException GetAccessTokenFromRefreshToken :: " + refreshToken);
                    Utility.WriteException(excep);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response.", excep, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (WebException e)
                {
                    throw new ApiException("", e);
                }

                return result;
            }

            /// <summary>
            /// Sends GET logout with an empty query. The Authorization header comes from the stored
            /// AccessToken; the argument appears only in the debug message.
            /// </summary>
            public Response RevokeToken(string accessToken)
            {
                try
                {
                    return SendGetRequest<Response>("logout", new Dictionary<string, string>());
                }
                catch (System.ArgumentException excep)
                {
                    Utility.WriteToDebugView("ArgumentException RevokeToken :: " + accessToken);
                    Utility.WriteException(excep);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response.", excep, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (WebException e)
                {
                    throw new ApiException("", e);
                }
            }

            /// <summary>
            /// Posts the serialized call object as the raw body to the base address, using an empty
            /// relative path. An error in the reply raises DMApiException, which passes through
            /// both catch blocks because it is neither an ArgumentException nor a WebException.
            /// </summary>
            public void CallMethod(string resourceUri, object arguments, string method, string accessToken)
            {
                if (string.IsNullOrEmpty(resourceUri)) throw new ArgumentNullException();
                if (string.IsNullOrEmpty(method)) throw new ArgumentNullException();

                MethodObject obj = MethodObject.Create(method, resourceUri, arguments);

                // A null token also overwrites the stored one. So a public call made after an
                // authorized call is sent without authorization.
                if (accessToken != this.AccessToken) this.AccessToken = accessToken;

                try
                {
                    Response result = this.SendPostRequest<Response>("", BriviRa.Quamelix.AddinFramework.Utils.ToJson(obj));

                    if (!result.IsSuccessful) throw new DMApiException(result);
                }
                catch (System.ArgumentException excep)
                {
                    Utility.WriteToDebugView("ArgumentException CallMethod :: " + resourceUri + " :: " + method);
                    Utility.WriteException(excep);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response.", excep, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (WebException e)
                {
                    throw new ApiException("", e);
                }
            }

            /// <summary>
            /// Same flow as CallMethod, but the reply is read as Response&lt;T&gt; and its result
            /// field is returned.
            /// </summary>
            public T CallMethod<T>(string resourceUri, object arguments, string method, string accessToken)
            {
                if (string.IsNullOrEmpty(resourceUri)) throw new ArgumentNullException();
                if (string.IsNullOrEmpty(method)) throw new ArgumentNullException();

                MethodObject obj = MethodObject.Create(method, resourceUri, arguments);

                if (accessToken != this.AccessToken) this.AccessToken = accessToken;

                try
                {
                    Response<T> result = this.SendPostRequest<Response<T>>("", BriviRa.Quamelix.AddinFramework.Utils.ToJson(obj));

                    // Response<T> also fails when result is null. A reply with neither error nor
                    // result therefore throws DMApiException, and its error text is "An unknown
                    // error occurred."
                    if (!result.IsSuccessful) throw new DMApiException(result);

                    return result.result;
                }
                catch (System.ArgumentException excep)
                {
                    Utility.WriteToDebugView("ArgumentException CallMethod :: " + resourceUri + " :: " + method);
                    Utility.WriteException(excep);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response.", excep, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (WebException e)
                {
                    throw new ApiException("", e);
                }
            }

            /// <summary>
            /// Goes around the IApi pipeline. The URL is BaseAddress plus resourceUri, the JSON of
            /// the arguments is the body, and the token goes in a Bearer header instead of the
            /// OAuth header. The stored AccessToken is still updated, which affects later pipeline
            /// calls.
            /// </summary>
            public T CallMethod2<T>(string resourceUri, IDictionary<string, object> arguments, string method, string accessToken)
            {
                if (string.IsNullOrEmpty(resourceUri)) throw new ArgumentNullException();
                if (string.IsNullOrEmpty(method)) throw new ArgumentNullException();

                MethodObject.Create(method, resourceUri, arguments);

                if (accessToken != this.AccessToken) this.AccessToken = accessToken;

                try
                {
                    string url = string.Format("{0}/{1}", BaseAddress, resourceUri);
                    string postData = BriviRa.Quamelix.AddinFramework.Utils.ToJson(arguments);
                    string httpMethod = method;
                    string contentType = null;
                    string userAgent = null;
                    var authHeader = new Dictionary<string, string>(); 
                    authHeader.Add("Authorization", "Bearer " + accessToken);
                    string response = BriviRa.Quamelix.AddinFramework.Utils.GenerateHttpWebRequestResponse(url, postData, httpMethod, contentType, userAgent, authHeader);

                    // An empty reply gives default(T), for example null for a class type. A
                    // non-empty reply is parsed with no success check.
                    return !String.IsNullOrEmpty(response)
                           ? BriviRa.Quamelix.AddinFramework.Utils.FromJson<T>(response)
                           : default(T);
                }
                catch (System.ArgumentException excep)
                {
                    Utility.WriteToDebugView("ArgumentException CallMethod :: " + resourceUri + " :: " + method);
                    Utility.WriteException(excep);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response.", excep, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (WebException e)
                {
                    throw new ApiException("", e);
                }
            }

            /// <summary>
            /// Called by TryParseResponse, which treats a null result as a reply that does not
            /// match T.
            /// </summary>
            protected override T Deserialize<T>(string s)
            {
                return BriviRa.Quamelix.AddinFramework.Utils.FromJson<T>(s);
            }

            /// <summary>
            /// UTF-8 applies to the strings sent and received. The OAuth header is added only when
            /// a token is stored.
            /// </summary>
            protected override WebClient GetPresetWebClient()
            {
                WebClient client = base.GetPresetWebClient();
                client.Encoding = System.Text.Encoding.UTF8;

                string at = this.AccessToken;
                if (!string.IsNullOrEmpty(at))
                {
                    client.Headers.Add(HttpRequestHeader.Authorization, "OAuth " + at);
                }
                return client;
            }

            /// <summary>
            /// Turns an HTTP error into a response string so that the caller parses it instead of
            /// throwing. A body that parses as Response is returned as is. Otherwise, for protocol
            /// errors, a synthetic error reply carrying the status code is returned.
            /// </summary>
            protected override bool TryHandleWebException(WebException e, out string response)
            {
                response = null;

                // With no server response there is nothing to read, so false lets the base rethrow
                // the error as ApiException.
                if (e.Response == null) return false;

                string responseString;

                using (var stream = e.Response.GetResponseStream())
                {
                    responseString = Utility.GenerateStringFromStream(stream);
                }

                if (responseString != null && responseString.Trim() != "")
                {
                    Utility.WriteToDebugView("WebException response stream: " + responseString);

                    // The parse result is discarded; this only checks that the body is valid
                    // Response JSON. Any failure falls through to the status-code path below.
                    try
                    {
                        // Try parsing the response
                        TryParseResponse<Response>(responseString);
                        response = responseString;
                        return true;
                    }
                    catch
                    {
                    }
                }
                // The HTTP status code is cast straight to ErrorCode, so a 404 becomes error.code
                // 404 in the serialized reply.
                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    var raw = ((HttpWebResponse)e.Response).StatusCode;
                    response = Utility.SerializeToJson(new Response
                        {
                            error = new DMError
                                {
                                    code = (ErrorCode?)raw
                                }
                        });
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Only the logged copy is filtered. The dictionary sent on the request is untouched
            /// because ToDictionary builds a new one.
            /// </summary>
            protected override void WriteHttpRequestToDebug(string request, IDictionary<string, string> queries, HttpRequestType requestType)
            {
                // A null or empty query set is passed on unchanged.
                if (queries != null && queries.Any())
                {
                    // Hide sensitive information
                    string[] allQueryKeysToHide = new[]
                        {
                            "client_id"
                            , "client_secret"
                            , "code",
                        };

                    queries = queries
                              .Where(kvp => !allQueryKeysToHide.Contains(kvp.Key))
                              .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                }

                base.WriteHttpRequestToDebug(request, queries, requestType);
            }
        }
    }
}
