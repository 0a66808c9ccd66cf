/*
 * Wraps the Kick public API behind static methods on Api that all forward to one private ApiImpl
 * instance, so the held access token, the PKCE verifier and the category cache are shared by every
 * caller. The OAuth steps run in order: GetAuthUrl stores the verifier and builds the authorize
 * URL carrying its S256 challenge. GetAccessTokenFromCode then sends that same verifier to
 * exchange the returned code, and RefreshAccessTokenAsNeeded later swaps in a new token using the
 * refresh token. Data calls send the held token in an Authorization header and deserialize the
 * JSON body into the response types declared at the end. ApiImpl wraps exceptions from its
 * requests in ApiException, and the static data wrappers also throw it for a failed response,
 * except GetLivestreams and, when asked, GetTokenInfo.
 */
#region

using Kick.ApiBase;
using Kick.Properties;
using static BriviRa.Quamelix.AddinFramework.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

#endregion

namespace Kick
{
    /// <summary>
    /// Provides an interface to Kick API
    /// </summary>
    public class Api
    {
        #region Static

        /// <summary>
        /// Show debugging messages
        /// </summary>
        internal static bool ShowDebugMessages
        {
            get { return ApiInstance.ShowDebugMessages; }
            set { ApiInstance.ShowDebugMessages = value; }
        }

        /// <summary>
        /// Must run before GetAccessTokenFromCode, because the verifier given here is kept on the
        /// shared instance and is what the code exchange later sends.
        /// </summary>
        internal static string GetAuthUrl(string codeVerifier)
        {
            return ApiInstance.GetAuthUrl(codeVerifier);
        }

        public static bool GetAccessTokenFromCode(string code)
        {
            return ApiInstance.GetAccessTokenFromCode(code);
        }

        /// <summary>
        /// Needs a token to be held already, since the implementation reads the refresh token from
        /// the current AccessToken.
        /// </summary>
        public static bool GetAccessTokenFromRefreshToken()
        {
            return ApiInstance.GetAccessTokenFromRefreshToken();
        }

        internal static AccessToken AccessTokenInstance => ApiInstance.AccessToken;
        /// <summary>
        /// Checks only that a token object exists and reports success; an expired token still
        /// counts, so use RefreshAccessTokenAsNeeded to handle expiry.
        /// </summary>
        public static bool HasAccessToken => AccessTokenInstance != null && AccessTokenInstance.IsSuccessful;

        /// <summary>
        /// The strings are stored unchanged; Expiry reads expiresIn as an absolute Unix timestamp
        /// in seconds, the form getAccessToken rewrites it into, not as seconds remaining.
        /// </summary>
        internal static void SetAccessToken(string access_token, string refreshToken, string expiresIn, string scope, string tokenType)
        {
            ApiInstance.AccessToken = new AccessToken
            {
                access_token = access_token,
                expires_in = expiresIn,
                refresh_token = refreshToken,
                scope = scope,
                token_type = tokenType
            };
        }

        /// <summary>
        /// Drops the token locally only, with no server call, unlike RemoveAccessToken which
        /// revokes it first.
        /// </summary>
        internal static void ClearAccessToken()
        {
            ApiInstance.AccessToken = null;
        }

        internal static bool RefreshAccessTokenAsNeeded(out bool refreshed, bool? isTokenDataExpired = null)
        {
            return ApiInstance.RefreshAccessTokenAsNeeded(out refreshed, isTokenDataExpired);
        }

        /// <summary>
        /// The bool from RevokeToken is discarded, so a call with no token held does nothing and
        /// reports nothing.
        /// </summary>
        internal static void RemoveAccessToken()
        {
            ApiInstance.RevokeToken();
        }

        /// <summary>
        /// With throwApiException false a failed introspection response is returned as it is;
        /// exceptions raised while sending still surface as ApiException from the implementation.
        /// </summary>
        public static TokenInfo GetTokenInfo(bool throwApiException = true)
        {
            var x = ApiInstance.GetTokenInfo();
            if (!x.IsSuccessful)
            {
                if (throwApiException)
                    throw new ApiBase.ApiException(x.ErrorMessage);
            }
            return x;
        }

        /// <summary>
        /// Returns the data field of whatever response came back, so with throwApiException false a
        /// failed introspection yields whatever data it carried.
        /// </summary>
        public static TokenData GetTokenData(bool throwApiException = true)
        {
            var x = GetTokenInfo(throwApiException);
            return x.data;
        }

        /// <summary>
        /// Returns the first user of the list, or null when the list is empty.
        /// </summary>
        public static User GetUser(bool refetchIfNotNull = false)
        {
            var x = ApiInstance.GetUsers(refetchIfNotNull);
            if (!x.IsSuccessful) throw new ApiBase.ApiException(x.ErrorMessage);
            var y = x.data;
            if (y.Count <= 0) return null;
            return y[0];
        }

        public static IEnumerable<Channel> GetChannels()
        {
            var x = ApiInstance.GetChannels();
            if (!x.IsSuccessful) throw new ApiBase.ApiException(x.ErrorMessage);
            return x.data;
        }

        /// <summary>
        /// Argument order is swapped here to match the implementation's (categoryId, streamTitle)
        /// signature; the result is true whenever no exception was thrown.
        /// </summary>
        public static bool PatchChannel(string streamTitle, string categoryId)
        {
            var x = ApiInstance.PatchChannel(categoryId, streamTitle);
            if (!x.IsSuccessful) throw new ApiBase.ApiException(x.ErrorMessage);
            return true;
        }

        /// <summary>
        /// Unlike the other data wrappers this does not check IsSuccessful, so the caller must
        /// inspect the returned response.
        /// </summary>
        public static Livestreams GetLivestreams(int? broadcasterUserId = null)
        {
            return ApiInstance.GetLivestreams(broadcasterUserId);
        }

        public static Category GetCategory(string id)
        {
            var x = ApiInstance.GetCategory(id);
            if (!x.IsSuccessful) throw new ApiBase.ApiException(x.ErrorMessage);
            return x.data;
        }

        /// <summary>
        /// Results come from a per-search-string, per-page cache in the implementation, so repeated
        /// searches do not hit the network.
        /// </summary>
        internal static IEnumerable<Category> GetCategories(string searchString, int? page = null)
        {
            var x = ApiInstance.GetCategories(searchString, page);
            if (!x.IsSuccessful) throw new ApiBase.ApiException(x.ErrorMessage);
            return x.data;
        }

        #endregion

        #region ApiImpl

        /// <summary>
        /// Single shared instance; every static member reads or writes its state, so one token and
        /// one cache serve the whole process.
        /// </summary>
        private static readonly ApiImpl ApiInstance = new ApiImpl();
        private class ApiImpl : IApi
        {
            /// <summary>
            /// OAuth endpoints (authorize, token, revoke) live under this base, while data
            /// endpoints use apiBaseUrl.
            /// </summary>
            private const string idBaseUrl = "https://id.kick.com/oauth";
            private const string apiBaseUrl = "https://api.kick.com/public/v1";
            /// <summary>
            /// The same redirect value goes into the authorize URL and into the code exchange; the
            /// two must match for the exchange to succeed.
            /// </summary>
            private const string redirectUrl = "https://beta.quamelix.com/broadcaster/authorized-socials";

            #region Authorization

            /// <summary>
            /// Set by GetAuthUrl and read by GetAccessTokenFromCode, so a second GetAuthUrl call
            /// replaces the verifier used by the next exchange.
            /// </summary>
            private string codeVerifier = null;
            private string codeChallenge = null;
            /// <summary>
            /// Builds the authorize URL with client id, code response type, redirect, scope and the
            /// challenge derived from the verifier through CreateCodeChallenge, declared as S256.
            /// </summary>
            internal string GetAuthUrl(string codeVerifier)
            {
                this.codeVerifier = codeVerifier;
                var urlParams = new System.Text.StringBuilder();
                urlParams.AppendFormat("{0}/authorize", idBaseUrl);
                urlParams.AppendFormat("?client_id={0}", Resources.ClientId);
                urlParams.Append($"&response_type=code");
                urlParams.AppendFormat("&redirect_uri={0}", redirectUrl);
                urlParams.AppendFormat("&scope={0}", BriviRa.Quamelix.AddinFramework.Classes.StaticClass.KickScope);
                urlParams.AppendFormat("&code_challenge={0}", codeChallenge = Kick.ApiBase.Utility.CreateCodeChallenge(codeVerifier));
                urlParams.Append($"&code_challenge_method=S256");
                return urlParams.ToString();
            }

            #endregion

            public AccessToken AccessToken { get; set; }

            /// <summary>
            /// Default construction turns debug output off.
            /// </summary>
            public ApiImpl() : this(false)
            {

            }

            /// <summary>
            /// Cache keyed by search string, then page number, with a null page stored as 1; this
            /// private map has no removal path, so entries last as long as the instance.
            /// </summary>
            private Dictionary<string, Dictionary<int, CategoryList>> searchStringByPage = new Dictionary<string, Dictionary<int, CategoryList>>();

            /// <summary>
            /// Passes the service name, the data API base and the debug flag to the base class,
            /// then sets its Timeout to 10000.
            /// </summary>
            public ApiImpl(bool debug) : base(Props.ServiceName, apiBaseUrl, debug)
            {
                Timeout = 10000;
            }

            public bool GetAccessTokenFromCode(string code)
            {
                // Authorization-code grant; the code_verifier comes from the last GetAuthUrl call
                // and the redirect must equal the one in that URL.
                return getAccessToken(new Dictionary<string, string>
                        {
                            { "code", code },
                            { "redirect_uri", redirectUrl },
                            { "grant_type", "authorization_code" },
                            { "code_verifier", codeVerifier },
                        });
            }

            public bool GetAccessTokenFromRefreshToken()
            {
                return getAccessToken(new Dictionary<string, string>
                        {
                            { "refresh_token", AccessToken.refresh_token },
                            { "grant_type", "refresh_token" },
                        });
            }

            /// <summary>
            /// Adds the client id and secret to the caller's dictionary, posts it form-encoded to
            /// the token endpoint and keeps the parsed response as the current token.
            /// </summary>
            private bool getAccessToken(IDictionary<string, string> queries)
            {
                // see https://stackoverflow.com/questions/15609097/the-remote-server-returned-an-unexpected-response-the-connection-was-clos
                var headers = new Dictionary<string, string>()
                {
                    {"Content-Type", "application/x-www-form-urlencoded" }
                };

                queries["client_id"] = Resources.ClientId;
                queries["client_secret"] = Resources.ClientSecret;

                // Any ArgumentException is logged and re-thrown as ApiException around a
                // WebException with ReceiveFailure status; any other exception is wrapped in
                // ApiException directly. Every request method below repeats this pattern.
                try
                {
                    // The response replaces the held token even when it reports an error, so after
                    // a failed refresh HasAccessToken turns false and the old refresh token is
                    // gone.
                    AccessToken = SendPostRequest<AccessToken>($"{idBaseUrl}/token", queries, headers);
                    if (AccessToken.IsSuccessful)
                    {
                        int expiresIn;
                        // The parse result is ignored, so an unparsable value leaves expiresIn at
                        // 0 and the stored expiry becomes the current time, making IsExpired true
                        // almost at once.
                        int.TryParse(AccessToken.expires_in, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out expiresIn);
                        // Rewrites seconds-remaining into an absolute Unix timestamp, e.g. "3600"
                        // received at UTC time T becomes the timestamp of T plus one hour, which
                        // is what Expiry parses later.
                        AccessToken.expires_in = Utility.DateTimeToUnixTimeStamp(DateTime.UtcNow.AddSeconds(expiresIn)).ToString(NumberFormatInfo.InvariantInfo);
                    }
                    return AccessToken.IsSuccessful;
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e); // See https://stackoverflow.com/questions/15609097/the-remote-server-returned-an-unexpected-response-the-connection-was-clos
                    throw new ApiBase.ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiBase.ApiException("", e);
                }
            }

            /// <summary>
            /// Refreshes <see cref="AccessToken"/> if expired.
            /// If <paramref name="isTokenDataExpired"/> is supplied, uses that instead of <see cref="AccessToken"/>'s expiry.
            /// If <see cref="AccessToken"/> is not refreshed, then <paramref name="refreshed"/> is set to false.
            /// </summary>
            /// <returns>
            /// Returns true if refresh was successful, otherwise false. If <paramref name="refreshed"/> is false, then this
            /// method will also return false if no refreshing was done (i.e. tokenExpired was false).
            /// </returns>
            internal bool RefreshAccessTokenAsNeeded(out bool refreshed, bool? isTokenDataExpired = null)
            {
                // Returns false without touching the network when no token is held; refreshed
                // always ends equal to the return value.
                refreshed = false;
                var accessToken = AccessToken;
                if (accessToken == null) return false;

                // A supplied isTokenDataExpired wins over the stored expiry: passing true forces a
                // refresh even before expiry, and passing false skips one even after it.
                var tokenExpired = isTokenDataExpired ?? accessToken.IsExpired;
                if (tokenExpired && GetAccessTokenFromRefreshToken())
                {
                    // The assignment sets the out flag and yields true in one step.
                    return refreshed = true;
                }
                return false;
            }

            /// <summary>
            /// Posts the access token to the revoke endpoint and clears it locally only after the
            /// request returns without an exception; on failure the token stays held.
            /// </summary>
            public bool RevokeToken()
            {
                if (AccessToken == null) return false;
                var headers = new Dictionary<string, string>()
                {
                    {"Content-Type", "application/x-www-form-urlencoded" }
                };
                var queries = new Dictionary<string, string>
                {
                    { "token", AccessToken.access_token },
                    { "token_hint_type", "access_token" },
                };
                try
                {
                    SendHttpUploadRequest($"{idBaseUrl}/revoke", queries, headers, HttpRequestType.POST);
                    AccessToken = null;
                    return true;
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e); // See https://stackoverflow.com/questions/15609097/the-remote-server-returned-an-unexpected-response-the-connection-was-clos
                    throw new ApiBase.ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiBase.ApiException("", e);
                }
            }

            public TokenInfo GetTokenInfo()
            {
                try
                {
                    // Introspection posts an empty form; the token being checked is the one sent
                    // in the Authorization header.
                    return SendPostRequest<TokenInfo>($"{apiBaseUrl}/token/introspect", new Dictionary<string, string>(), getAuthorizationHeader());
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e); // See https://stackoverflow.com/questions/15609097/the-remote-server-returned-an-unexpected-response-the-connection-was-clos
                    throw new ApiBase.ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiBase.ApiException("", e);
                }
            }

            public Users GetUsers(bool refetchIfNotNull = false)
            {
                try
                {
                    return SendGetRequest<Users>($"{apiBaseUrl}/users", null, getAuthorizationHeader());
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e); // See https://stackoverflow.com/questions/15609097/the-remote-server-returned-an-unexpected-response-the-connection-was-clos
                    throw new ApiBase.ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiBase.ApiException("", e);
                }
            }
            public Channels GetChannels()
            {
                try
                {
                    return SendGetRequest<Channels>($"{apiBaseUrl}/channels", null, getAuthorizationHeader());
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e); // See https://stackoverflow.com/questions/15609097/the-remote-server-returned-an-unexpected-response-the-connection-was-clos
                    throw new ApiBase.ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiBase.ApiException("", e);
                }
            }
            /// <summary>
            /// Sends stream_title and, when categoryId parses as an integer, category_id as a JSON
            /// body: "123" adds category_id 123, while "" or "abc" leaves it out so only the title
            /// changes.
            /// </summary>
            public Response PatchChannel(string categoryId, string streamTitle)
            {
                var queryParams = new Dictionary<string, object>()
                {
                    { "stream_title", streamTitle }
                };
                int catInt;
                if (!string.IsNullOrEmpty(categoryId) && int.TryParse(categoryId, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out catInt))
                {
                    queryParams["category_id"] = catInt;
                }
                var queries = new Dictionary<string, string>
                {
                    { "data", queryParams.ToJson() },
                };

                // getAuthorizationHeader returns a new dictionary each call, so adding
                // Content-Type here does not affect other requests.
                IDictionary<string, string> headers = getAuthorizationHeader();
                headers["Content-Type"] = "application/json";

                string sendResult = null;
                try
                {
                    // Responses always sends back an empty body but a non-error status code (204 at the time of this writing).
                    // See: https://docs.kick.com/apis/channels#patch-channels
                    sendResult = SendHttpUploadRequest($"{apiBaseUrl}/channels", queries, headers, HttpRequestType.PATCH);
                    Response response;
                    // An empty body is treated as success by building a Response with message
                    // "OK"; a non-empty body is parsed as an API response.
                    if (!string.IsNullOrEmpty(sendResult))
                    {
                        response = this.TryParseResponse<Response>(sendResult);
                    }
                    else
                    {
                        response = new Response();
                        response.message = "OK";
                    }
                    return response;
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e); // See https://stackoverflow.com/questions/15609097/the-remote-server-returned-an-unexpected-response-the-connection-was-clos
                    throw new ApiBase.ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiBase.ApiException("", e);
                }
            }

            /// <summary>
            /// Each filter is added only when given; null or empty values leave the parameter out
            /// entirely.
            /// </summary>
            public Livestreams GetLivestreams(int? broadcasterUserId = null, int? categoryId = null, string language = null, int? limit = null, string sort = null)
            {
                var queries = new Dictionary<string, string>();
                if (broadcasterUserId != null)
                {
                    queries["broadcaster_user_id"] = broadcasterUserId.Value.ToString();
                }
                if (categoryId != null)
                {
                    queries["category_id"] = categoryId.Value.ToString();
                }
                if (!string.IsNullOrEmpty(language))
                {
                    queries["language"] = language;
                }
                if (limit != null)
                {
                    queries["limit"] = limit.Value.ToString();
                }
                if (!string.IsNullOrEmpty(sort))
                {
                    queries["sort"] = sort;
                }
                try
                {
                    return SendGetRequest<Livestreams>($"{apiBaseUrl}/livestreams", queries, getAuthorizationHeader());
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e); // See https://stackoverflow.com/questions/15609097/the-remote-server-returned-an-unexpected-response-the-connection-was-clos
                    throw new ApiBase.ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiBase.ApiException("", e);
                }
            }

            public CategoryData GetCategory(string id)
            {
                try
                {
                    return SendGetRequest<CategoryData>($"{apiBaseUrl}/categories/{id}", null, getAuthorizationHeader());
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e); // See https://stackoverflow.com/questions/15609097/the-remote-server-returned-an-unexpected-response-the-connection-was-clos
                    throw new ApiBase.ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiBase.ApiException("", e);
                }
            }

            public CategoryList GetCategories(string searchString, int? page = null)
            {
                Dictionary<int, CategoryList> dict = null;
                CategoryList cached;
                // A cached page is served without a request; a null page and page 1 share the key
                // 1, though only an explicit page adds the page parameter.
                if (searchStringByPage.TryGetValue(searchString, out dict) && dict.TryGetValue(page ?? 1, out cached))
                {
                    return cached;
                }

                var queries = new Dictionary<string, string>
                {
                    { "q", searchString },
                };
                if (page != null)
                {
                    queries["page"] = page.Value.ToString();
                }
                try
                {
                    var x = SendGetRequest<CategoryList>($"{apiBaseUrl}/categories", queries, getAuthorizationHeader());
                    // When the search string has no entry yet a new page map is created; otherwise
                    // the existing map is reused, so caching page 2 for "chess" keeps its cached
                    // page 1.
                    if (dict == null || dict.Count == 0)
                    {
                        dict = new Dictionary<int, CategoryList>();
                    }
                    // Only a successful response is stored, and later identical calls return it
                    // without a request.
                    if (x.IsSuccessful)
                    {
                        dict[page ?? 1] = x;
                        searchStringByPage[searchString] = dict;
                    }
                    return x;
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e); // See https://stackoverflow.com/questions/15609097/the-remote-server-returned-an-unexpected-response-the-connection-was-clos
                    throw new ApiBase.ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiBase.ApiException("", e);
                }
            }

            private IDictionary<string, string> getAuthorizationHeader()
            {
                // Produces a value such as "Bearer abc" from the held token's type and access
                // token; it reads AccessToken directly, so a token must be held.
                return new Dictionary<string, string>() { { "Authorization", $"{AccessToken.token_type} {AccessToken.access_token}" } };
            }

            /// <summary>
            /// Every response body is deserialized from JSON into the requested type.
            /// </summary>
            protected override T Deserialize<T>(string s)
            {
                return s.FromJson<T>();
            }

            /// <summary>
            /// Reads the error response body of a failed request; when it is non-blank and parses
            /// as a Response, the raw text is handed back and true is returned, otherwise false.
            /// </summary>
            protected override bool TryHandleWebException(WebException e, out string response)
            {
                response = null;
                if (e.Response == null) return false;

                var resp = Utility.GenerateStringFromStream(e.Response.GetResponseStream());
                if (resp != null && resp.Trim() != string.Empty)
                {
                    Utility.WriteToDebugView($"WebException response stream: {resp}");
                    // The response is expected to be some JSON IF ANY, so try parse it as it will throw an exception if
                    // it's not. Failure to handle this might cause the error handler to fail and report a generic error
                    // message instead of the actual message (if any)
                    try
                    {
                        TryParseResponse<Response>(resp);
                        response = resp;
                        return true;
                    }
                    catch { }
                }
                return false;
            }

            /// <summary>
            /// Filters into a new dictionary before logging, so the request itself still sends the
            /// hidden keys; the comparison is exact, so keys are matched case-sensitively.
            /// </summary>
            protected override void WriteHttpRequestToDebug(string request, IDictionary<string, string> queries, HttpRequestType requestType)
            {
                if (queries != null && queries.Any())
                {
                    var allQueryKeysToHide = new[] { "client_id", "client_secret", "code", "code_verifier", "refresh_token", "token" };
                    queries = queries.Where(kvp => !allQueryKeysToHide.Contains(kvp.Key))
                        .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                }
                base.WriteHttpRequestToDebug(request, queries, requestType);
            }
        }

        #endregion

        #region ApiTypes

        /// <summary>
        /// Token endpoint response; expires_in holds seconds remaining when parsed and an absolute
        /// Unix timestamp after getAccessToken rewrites it.
        /// </summary>
        public class AccessToken : Response
        {
            public string access_token;
            public string token_type;
            public string refresh_token;

            /// <summary>
            /// The time when the token expires. In API response, this value is formatted as the number of
            /// seconds until expiration.
            /// Setting it will cause <see cref="Expiry"/> and <see cref="IsExpired"/> to return new values.
            /// </summary>
            public string expires_in;
            public string scope;
            public string error;
            public string error_description;

            /// <summary>
            /// UTC
            /// </summary>
            public DateTime Expiry
            {
                get
                {
                    long expiry;
                    // An unparsable or missing expires_in gives DateTime.MinValue, which makes
                    // IsExpired true.
                    if (!long.TryParse(expires_in, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out expiry))
                        return DateTime.MinValue;
                    return Utility.UnixTimeStampToDateTime(expiry);
                }
            }

            /// <summary>
            /// Returns true if the difference between <see cref="Expiry"/> and now is smaller or equal to 0, otherwise false.
            /// </summary>
            internal bool IsExpired { get { return (Expiry - DateTime.UtcNow).TotalSeconds <= 0; } }

            /// <summary>
            /// A body carrying an error field counts as failure even if the base message check
            /// passes.
            /// </summary>
            public override bool IsSuccessful => base.IsSuccessful && string.IsNullOrEmpty(error);

            public override string ErrorMessage
            {
                get
                {
                    // Prefers error_description, falling back to the base message or its default
                    // text.
                    if (IsSuccessful) return null;
                    if (String.IsNullOrEmpty(error_description)) return base.ErrorMessage;
                    return error_description;
                }
            }
        }

        public class TokenInfo : Response
        {
            public TokenData data;
        }
        /// <summary>
        /// Payload of token introspection; exp is a Unix timestamp in seconds converted by Expiry.
        /// </summary>
        public class TokenData
        {
            /// <summary>
            /// A boolean Value indicates whether or not the tokenData is still valid according to the database.
            /// </summary>
            public bool active;
            public string client_id;
            public int exp;
            public string scope;
            public string token_type;

            /// <summary>
            /// UTC
            /// </summary>
            public DateTime Expiry
            {
                get
                {
                    return Utility.UnixTimeStampToDateTime(exp);
                }
            }

            /// <summary>
            /// Expiry here follows only the active flag, not exp: an inactive token counts as
            /// expired whatever its timestamp says.
            /// </summary>
            internal bool IsExpired { get { return !active; } }
        }

        public class Users : Response
        {
            public List<User> data;
        }
        public class User
        {
            public string email;
            public string name;
            public string profile_picture;
            public int user_id;
        }

        public class Channels : Response
        {
            public List<Channel> data;
        }
        public class Channel
        {
            public string banner_picture;
            public int broadcaster_user_id;
            public Category category;
            public string channel_description;
            public string slug;
            public Stream stream;
            public string stream_title;
        }
        public class Category
        {
            public int id;
            public string name;
            public string thumbnail;
        }
        public class Stream
        {
            public bool is_live;
            public bool is_mature;
            public string key;
            public string language;
            public string start_time;
            public string thumbnail;
            public string url;
            public int viewer_count;
        }

        public class Livestreams : Response
        {
            public List<Livestream> data;
        }
        public class Livestream
        {
            public int broadcaster_user_id;
            public Category category;
            public int channel_id;
            public bool has_mature_content;
            public string language;
            public string slug;
            public string started_at;
            public string stream_title;
            public string thumbnail;
            public int viewer_count;
        }

        public class CategoryData : Response
        {
            public Category data;
        }

        public class CategoryList : Response
        {
            public List<Category> data;
        }
        #endregion
    }
}
