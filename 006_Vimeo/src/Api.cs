/*
 * Wraps the Vimeo REST API for live events, teams and users behind a static facade, backed by one
 * shared ApiImpl instance. Each static method forwards to ApiImpl. ApiImpl builds the URL with a
 * fields filter, adds bearer-token headers, sends the request through the base class and
 * deserializes the JSON into the nested response types. Failures arrive in two forms: transport
 * and parse errors as ApiException, and server error bodies as a response whose IsSuccessful is
 * false. CreateEvent, UpdateEvent, DeleteEvent, GetEvent and GetTeamMembership turn that false
 * result into an ApiException. AccessToken must be set before any authenticated call, because
 * every request header is built from it at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Text;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using VimeoDotNet;
using VimeoDotNet.Authorization;
using VimeoDotNet.Models;
using Utility = Vimeo.ApiBase.Utility;

using Vimeo.ApiBase;

namespace Vimeo
{
    /// <summary>
    /// Static facade over the single ApiImpl. The wrappers that check IsSuccessful throw an
    /// ApiException carrying the response's ErrorMessage. The others hand the raw response back, or
    /// only log it.
    /// </summary>
    public class Api
    {
        /// <summary>
        /// One instance for the whole process, so the access token and the cached VimeoDotNet
        /// clients are shared by every caller of the static members.
        /// </summary>
        private static readonly ApiImpl ApiInstance = new ApiImpl();

        /// <summary>
        /// Adds the Vimeo-specific pieces to the shared HTTP base: URL and field construction, auth
        /// headers, JSON deserialization, error-body recovery and redaction of credentials from
        /// request logs.
        /// </summary>
        private class ApiImpl : ApiBase.IApi
        {
            private const string apiBaseUrl = "https://api.vimeo.com";
            /// <summary>
            /// Field filter appended to event URLs so that only these properties are returned. The
            /// per-call methods add the SRT fields when ingestType is "srt".
            /// </summary>
            private const string eventFields = "fields=link,uri,rtmps_link,rtmp_link,stream_key,streamable_clip.link,title,stream_title,created_time,parent_folder,stream_privacy";
            private const string teamFields = "fields=team_data.id,team_data.owner_id,owner.name,owner.account,owner.uri,user_role,untranslated_user_role";
            private const string userFields = "fields=name,id,account,capabilities.hasLiveSubscription,live_quota,uri";
            public ApiImpl()
                : base(Props.ServiceName, apiBaseUrl)
            {
                // Replaces the 20000 ms default that the base constructor has just set, so
                // requests from this client time out after 10000 ms.
                this.Timeout = 10000;
            }

            static readonly string redirectUrl = StaticClass.PluginAuthCallbackUrl;
            static readonly string clientId = Properties.Resources.ClientId;
            static readonly string clientSecret = Properties.Resources.ClientSecret;
            static IEnumerable<string> _scopes;
            /// <summary>
            /// Lazily resolved once and then cached in _scopes for the rest of the process, so
            /// later configuration changes are not picked up.
            /// </summary>
            static IEnumerable<string> scopes
            {
                get
                {
                    if (_scopes == null)
                    {
                        var scopeString = StaticClass.CheckConfig("VIMEOSCOPES", "vimeoscopes", "public,private,create,upload,edit,delete");
                        // An empty configuration value yields an empty scope list, not a single
                        // empty scope.
                        if (string.IsNullOrEmpty(scopeString))
                        {
                            _scopes = new List<string>();
                        }
                        else
                        {
                            // Splits on commas without trimming. "public,private" gives two
                            // scopes, but "public, private" keeps a leading space on the second
                            // one.
                            _scopes = scopeString.Split(',');
                        }
                    }
                    return _scopes;
                }
            }

            string accessToken;

            public string AccessToken
            {
                get { return accessToken; }
                set 
                {
                    // A new token invalidates the cached token client, so the next
                    // GetClientWithAccessToken builds one for the new token. Assigning the same
                    // value keeps the existing client.
                    if (value != accessToken)
                    {
                        vimeoClientWithAccessToken = null;
                    }
                    accessToken = value;
                }
            }

            VimeoDotNet.IVimeoClient vimeoClientWithClientIdAndSecret;
            internal VimeoDotNet.IVimeoClient GetClientWithClientIdAndSecret()
            {
                // Created on first use and reused afterwards. It needs no token, so it is never
                // invalidated.
                return vimeoClientWithClientIdAndSecret ?? (vimeoClientWithClientIdAndSecret = new VimeoClient(clientId, clientSecret));
            }

            VimeoDotNet.IVimeoClient vimeoClientWithAccessToken;
            internal VimeoDotNet.IVimeoClient GetClientWithAccessToken()
            {
                // Captures the token current at first use. Only the AccessToken setter clears this
                // cache.
                return vimeoClientWithAccessToken ?? (vimeoClientWithAccessToken = new VimeoClient(this.AccessToken));
            }

            IAuthorizationClient vimeoAuthClient;
            internal IAuthorizationClient GetAuthClient()
            {
                return vimeoAuthClient ?? (vimeoAuthClient = new AuthorizationClient(clientId, clientSecret));
            }

            /// <summary>
            /// The state value is embedded in the authorization URL so that it comes back with the
            /// callback. redirectUrl and scopes come from the static fields above.
            /// </summary>
            internal string GetOauthUrl(string state)
            {
                return GetClientWithClientIdAndSecret().GetOauthUrl(redirectUrl, scopes, state);
            }

            internal System.Threading.Tasks.Task<bool> VerifyAccessTokenAsync()
            {
                return GetAuthClient().VerifyAccessTokenAsync(AccessToken);
            }

            internal System.Threading.Tasks.Task<VimeoDotNet.Models.User> GetAccountInformationAsync()
            {
                return GetClientWithAccessToken().GetAccountInformationAsync();
            }

            /// <summary>
            /// Exchanges an authorization code for a token. It uses the same redirectUrl as
            /// GetOauthUrl, so the two redirect values always match.
            /// </summary>
            internal AccessTokenResponse GetAccessToken(string code)
            {
                return GetAuthClient().GetAccessToken(code, redirectUrl);
            }

            /// <summary>
            /// Serializes the event settings to JSON and POSTs them to the user's live_events
            /// collection. The created event is returned, including stream links and keys chosen by
            /// the fields filter. Server error bodies come back as an Event with error set, not as
            /// an exception.
            /// </summary>
            internal Api.Event CreateEvent(string userId, string streamTitle, string eventTitle, bool autoStop = true, bool isPublic = true, string ingestType = "rtmps", bool srtEncrypted = false)
            {
                var json = new Dictionary<string, object>()
                {
                    { "title", eventTitle },
                    { "streaming_auto_stop", autoStop },
                };
                // When isPublic is false, no stream_privacy key is sent at all.
                if (isPublic)
                {
                    json["stream_privacy"] = new Dictionary<string, object>() { { "view", "anybody"} };
                }
                // With no stream title, the server is asked to title streams itself. Otherwise the
                // given title is sent and automatic titling is turned off.
                if (string.IsNullOrEmpty(streamTitle))
                {
                    json["automatically_title_stream"] = true;
                }
                else
                {
                    json["stream_title"] = streamTitle;
                    json["automatically_title_stream"] = false;
                }
                var builder = new StringBuilder(eventFields);
                // Only for SRT ingest are the encryption flag sent and the SRT link, encryption
                // state and passphrase requested back. For any other ingestType string, the
                // request is treated like RTMPS.
                if (ingestType == "srt")
                {
                    json["srt_encryption_enabled"] = srtEncrypted;
                    builder.Append(",srt_link,srt_encryption_enabled,srt_passphrase");
                }
                // The JSON is carried under the "data" key. The POST_STRING and PATCH branches of
                // the base class send that entry as the request body.
                var queries = new Dictionary<string, string>()
                {
                    { "data", Utils.ToJson(json) },
                };
                try
                {
                    var response = SendPostRequest<Event>(string.Format("{0}/users/{1}/live_events?{2}", apiBaseUrl, userId, builder.ToString()), queries, getHeadersForAuthenticatedRequest());
                    return response;
                }
                catch (ArgumentException e)
                {
                    // An ArgumentException is logged and rewrapped as a receive-failure
                    // WebException inside ApiException. Other exceptions are passed to a new
                    // ApiException with an empty message. The other request methods below repeat
                    // this same pattern.
                    Utility.WriteException(e);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiException("", e);
                }
            }

            /// <summary>
            /// Sends the same title and stream-title settings as CreateEvent with PATCH to the
            /// event's own URL. Unlike CreateEvent, it sends no stream_privacy key.
            /// </summary>
            internal Api.Event UpdateEvent(string userId, string eventId, string streamTitle, string eventTitle, bool autoStop = true, string ingestType = "rtmps", bool srtEncrypted = false)
            {
                var json = new Dictionary<string, object>()
                {
                    { "title", eventTitle },
                    { "streaming_auto_stop", autoStop },
                };
                if (string.IsNullOrEmpty(streamTitle))
                {
                    json["automatically_title_stream"] = true;
                }
                else
                {
                    json["stream_title"] = streamTitle;
                    json["automatically_title_stream"] = false;
                }
                var builder = new StringBuilder(eventFields);
                if (ingestType == "srt")
                {
                    json["srt_encryption_enabled"] = srtEncrypted;
                    builder.Append(",srt_link,srt_encryption_enabled,srt_passphrase");
                }
                var queries = new Dictionary<string, string>()
                {
                    { "data", Utils.ToJson(json) },
                };
                try
                {
                    // The PATCH branch of the base class throws when queries is null and reads
                    // queries["data"]. Both are always satisfied here.
                    var response = SendHttpUploadRequest<Event>(string.Format("{0}/users/{1}/live_events/{2}?{3}", apiBaseUrl, userId, eventId, builder.ToString()), queries, getHeadersForAuthenticatedRequest(), HttpRequestType.PATCH);
                    return response;
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiException("", e);
                }
            }

            /// <summary>
            /// Sends a DELETE with an empty body. The reply is parsed only when it has content.
            /// </summary>
            internal Response DeleteEvent(string userId, string eventId)
            {
                try
                {
                    var responseString = SendHttpUploadRequest(string.Format("{0}/users/{1}/live_events/{2}", apiBaseUrl, userId, eventId), null, getHeadersForAuthenticatedRequest(), HttpRequestType.DELETE);
                    // An empty reply has no error field, so the Response built here counts as
                    // successful.
                    if (string.IsNullOrEmpty(responseString))
                    {
                        return new Response() { developer_message = "Returned blank string - no error." };
                    }
                    return TryParseResponse<Response>(responseString);
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiException("", e);
                }
            }

            /// <summary>
            /// Reads one event. The SRT fields are requested only when ingestType is "srt",
            /// mirroring CreateEvent.
            /// </summary>
            internal Api.Event GetEvent(string userId, string eventId, string ingestType = "rtmps")
            {
                var builder = new StringBuilder(eventFields);
                if (ingestType == "srt")
                {
                    builder.Append(",srt_link,srt_encryption_enabled,srt_passphrase");
                }
                try
                {
                    // The URL has "/?" before the field filter, unlike the create and update URLs.
                    var result = SendGetRequest<Event>(string.Format("{0}/users/{1}/live_events/{2}/?{3}", apiBaseUrl, userId, eventId, builder.ToString()), null, getHeadersForAuthenticatedRequest());
                    return result;
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiException("", e);
                }
            }

            /// <summary>
            /// Lists the user's events and always requests the SRT fields, whatever ingest type
            /// each event uses.
            /// </summary>
            internal Api.Events GetAllEvents(string userId)
            {
                try
                {
                    var builder = new StringBuilder(eventFields);
                    builder.Append(",srt_link,srt_encryption_enabled,srt_passphrase");
                    var result = SendGetRequest<Events>(string.Format("{0}/users/{1}/live_events?{2}", apiBaseUrl, userId, builder.ToString()), null, getHeadersForAuthenticatedRequest());
                    return result;
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiException("", e);
                }
            }

            internal Api.Video EndEvent(string userId, string eventId)
            {
                try
                {
                    // POSTs an empty body, because queries is null. The raw reply string goes
                    // straight to the Video constructor, which deserializes it without passing
                    // through TryParseResponse.
                    var response = SendHttpUploadRequest(string.Format("{0}/users/{1}/live_events/{2}/end", apiBaseUrl, userId, eventId), null, getHeadersForAuthenticatedRequest(), HttpRequestType.POST_STRING);
                    return new Api.Video(response);
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiException("", e);
                }
            }

            /// <summary>
            /// Reads the teams the user belongs to, limited by teamFields to team ids, owner
            /// details and the user's role.
            /// </summary>
            internal Api.Teams GetTeamMembership(string userId)
            {
                try
                {
                    var response = SendGetRequest<Teams>(string.Format("{0}/users/{1}/teams?{2}", apiBaseUrl, userId, teamFields), null, getHeadersForAuthenticatedRequest());
                    return response;
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiException("", e);
                }
            }

            /// <summary>
            /// A null or empty userId targets the authenticated account through /me. Otherwise the
            /// given user is fetched.
            /// </summary>
            internal Api.User GetUser(string userId = null)
            {
                try
                {
                    if (string.IsNullOrEmpty(userId))
                    {
                        return SendGetRequest<Api.User>(string.Format("{0}/me?{1}", apiBaseUrl, userFields), null, getHeadersForAuthenticatedRequest());
                    }
                    else
                    {
                        return SendGetRequest<Api.User>(string.Format("{0}/users/{1}?{2}", apiBaseUrl, userId, userFields), null, getHeadersForAuthenticatedRequest());
                    }
                }
                catch (ArgumentException e)
                {
                    Utility.WriteException(e);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response.", e, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (Exception e)
                {
                    throw new ApiException("", e);
                }
            }

            /// <summary>
            /// A new dictionary is built on each call, so a token change takes effect on the next
            /// request. The Accept header pins the API to version 3.4.
            /// </summary>
            IDictionary<string, string> getHeadersForAuthenticatedRequest()
            {
                return new Dictionary<string, string>()
                {
                    { "Authorization", string.Format("bearer {0}", AccessToken) }
                          , { "Content-Type", "application/json" }
                          , { "Accept", "application/vnd.vimeo.*+json;version=3.4" },
                };
            }

            /// <summary>
            /// Supplies the JSON deserializer that the base class's TryParseResponse relies on.
            /// </summary>
            protected override T Deserialize<T>(string s)
            {
                return Utils.FromJson<T>(s);
            }

            /// <summary>
            /// Turns an HTTP error into a response string when the server sent a body. The error
            /// JSON can then be parsed into a Response with error set, instead of being thrown.
            /// Selected diagnostic headers are logged along the way.
            /// </summary>
            protected override bool TryHandleWebException(WebException e, out string response)
            {
                response = null;
                var webResponse = e.Response;
                if (webResponse == null)
                {
                    return false;
                }
                var headers = webResponse.Headers;
                foreach (var key in headers.AllKeys)
                {
                    // The comparisons are case-sensitive against lower-case names, so these
                    // headers are logged only when the server returns them in that exact case.
                    if (key == "www-authenticate")
                    {
                        WriteToDebug(string.Format("{0}: {1}", key, headers[key]));
                    }
                    else if (key == "x-ratelimit-limit" || key == "x-ratelimit-remaining" || key == "x-ratelimit-reset" || key == "request-hash")
                    {
                        // Rate-limit and request-hash headers go to a different logger from the
                        // WWW-Authenticate header above.
                        Utils.WriteToDebugView(string.Format("{0}: {1}", key, headers[key]));
                    }
                }
                using (var webResponseStream = webResponse.GetResponseStream())
                {
                    var responseString = Utility.GenerateStringFromStream(webResponseStream);
                    // A missing or whitespace-only body returns false, and the base class then
                    // throws ApiException with the original WebException.
                    if (responseString != null && responseString.Trim() != "")
                    {
                        WriteToDebug("WebException response stream: " + responseString);
                        response = responseString;
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Strips client_id, client_secret and code from the logged query values before the
            /// base class formats the log line.
            /// </summary>
            protected override void WriteHttpRequestToDebug(string request, IDictionary<string, string> queries, HttpRequestType requestType)
            {
                if (queries != null && queries.Any())
                {
                    // hide the client credentials and auth code in the debug message that gets logged
                    var allQueryKeysToHide = new string[] { "client_id", "client_secret", "code" };
                    // Replaces only the local reference with a filtered copy. The caller's
                    // dictionary, which is used for the actual request, is left unchanged.
                    queries = queries.Where(kvp => !allQueryKeysToHide.Contains(kvp.Key)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                }
                base.WriteHttpRequestToDebug(request, queries, requestType);
            }
        }

        internal static bool ShowDebugMessages { get { return ApiInstance.ShowDebugMessages; } }

        internal static void WriteToDebug(string message)
        {
            ApiInstance.WriteToDebug(message);
        }

        /// <summary>
        /// Must be set before any authenticated call, because each request header reads it at send
        /// time.
        /// </summary>
        internal static string AccessToken
        {
            get
            {
                return ApiInstance.AccessToken;
            }
            set
            {
                ApiInstance.AccessToken = value;
            }
        }

        internal static string GetOauthUrl(string state)
        {
            return ApiInstance.GetOauthUrl(state);
        }

        internal static AccessTokenResponse GetAccessToken(string code)
        {
            return ApiInstance.GetAccessToken(code);
        }

        internal static System.Threading.Tasks.Task<bool> VerifyAccessTokenAsync()
        {
            return ApiInstance.VerifyAccessTokenAsync();
        }

        internal static System.Threading.Tasks.Task<VimeoDotNet.Models.User> GetAccountInformationAsync()
        {
            return ApiInstance.GetAccountInformationAsync();
        }

        /// <summary>
        /// Converts an unsuccessful Event, meaning the server returned an error body, into an
        /// ApiException carrying the composed error message.
        /// </summary>
        internal static Api.Event CreateEvent(string userId, string streamTitle, string eventTitle, bool autoStop = true, bool isPublic = true, string ingestType = "rtmps", bool srtEncrypted = false)
        {
            var response = ApiInstance.CreateEvent(userId, streamTitle, eventTitle, autoStop, isPublic, ingestType, srtEncrypted);
            if (!response.IsSuccessful)
            {
                throw new ApiException(response.ErrorMessage);
            }
            return response;
        }

        internal static Api.Event UpdateEvent(string userId, string eventId, string streamTitle, string eventTitle, bool autoStop = true, string ingestType = "rtmps", bool srtEncrypted = false)
        {
            var response = ApiInstance.UpdateEvent(userId, eventId, streamTitle, eventTitle, autoStop, ingestType, srtEncrypted);
            if (!response.IsSuccessful)
            {
                throw new ApiException(response.ErrorMessage);
            }
            return response;
        }

        internal static void DeleteEvent(string userId, string eventId)
        {
            // DeleteEvent returns a Response with no error when the server's reply is empty, so
            // that case never throws here.
            var response = ApiInstance.DeleteEvent(userId, eventId);
            if (!response.IsSuccessful)
            {
                throw new ApiException(response.ErrorMessage);
            }
        }

        internal static Api.Event GetEvent(string userId, string eventId, string ingestType = "rtmps")
        {
            var response = ApiInstance.GetEvent(userId, eventId, ingestType);
            if (!response.IsSuccessful)
            {
                throw new ApiException(response.ErrorMessage);
            }
            return response;
        }

        /// <summary>
        /// Returns the response without checking IsSuccessful, so callers must inspect it
        /// themselves.
        /// </summary>
        internal static Api.Events GetAllEvents(string userId)
        {
            return ApiInstance.GetAllEvents(userId);
        }

        /// <summary>
        /// Never throws for an unsuccessful end. Both the success and the failure paths only write
        /// debug messages, though transport errors still surface as ApiException from ApiImpl.
        /// </summary>
        internal static void EndEvent(string userId, string eventId)
        {
            ApiInstance.WriteToDebug(string.Format("Ending event '{0}'", eventId));
            var response = ApiInstance.EndEvent(userId, eventId);
            if (response.IsSuccessful)
            {
                var video = response.result;
                // The logged link is the response's own link when it is non-empty, otherwise the
                // video's Link, and null when there is no video.
                ApiInstance.WriteToDebug(string.Format("Ending event '{0}'... Done.\r\nName: {1}\r\nLink: {2}", eventId, video == null ? "" : video.Name, string.IsNullOrEmpty(response.link) ? video == null ? null : video.Link : response.link));
            }
            else
            {
                ApiInstance.WriteToDebug(string.Format("Ending event '{0}'... Failed. Error: {1}", eventId, response.ErrorMessage));
            }
        }

        internal static List<Team> GetTeamMembership(string userId)
        {
            var result = ApiInstance.GetTeamMembership(userId);
            if (!result.IsSuccessful)
            {
                throw new ApiException(result.ErrorMessage);
            }
            // Returns only the data list from the first page that comes back. The paging links are
            // not followed.
            return result.data;
        }

        /// <summary>
        /// Returns the response without checking IsSuccessful. Null or empty targets the
        /// authenticated account.
        /// </summary>
        internal static Api.User GetUser(string userId = null)
        {
            return ApiInstance.GetUser(userId);
        }

        public class Events : PagedResponse<Event>
        {
        }

        public class Event : Response
        {
            public string uri;
            string _id;

            /// <summary>
            /// Derives the id from uri by splitting on "/" and "live_events" and taking the last
            /// piece. For example, "/users/42/live_events/7" splits into "users", "42", "7" and
            /// gives "7".
            /// </summary>
            public string Id
            {
                get
                {
                    if (!string.IsNullOrEmpty(uri))
                    {
                        var splitString = uri.Split(new string[] { "/", "live_events" }, StringSplitOptions.RemoveEmptyEntries);
                        if (splitString.Length > 0)
                        {
                            _id = splitString[splitString.Length - 1];
                        }
                    }
                    // When uri is empty, this returns the id computed on an earlier call, or null
                    // if none was ever computed.
                    return _id;
                }
            }

            public StreamableClip streamable_clip;
            public Privacy stream_privacy;
            public string rtmps_link;
            public string rtmp_link;
            public string srt_link;
            public bool srt_encryption_enabled;
            public string srt_passphrase;
            public string stream_key;
            public string title;
            public string stream_title;
        }

        public class Privacy
        {
            public string view;
        }
        public class StreamableClip
        {
            public string link;
        }

        public class Video : Response<VimeoDotNet.Models.Video>
        {
            public Video(string response)
                : base(response)
            {
            }
        }

        public class Teams : PagedResponse<Team>
        {
        }

        public class Team
        {
            public string user_role;
            public string untranslated_user_role;
            public TeamData team_data;
            internal string GetTeamNameAndRole()
            {
                // A missing owner formats as empty, so user_role "Admin" with no owner gives "
                // (Admin)".
                return string.Format("{0} ({1})", owner == null ? null : owner.name, user_role);
            }
            internal bool CanCreateLive
            {
                get
                {
                    // Uses the untranslated role name, so the check does not depend on display
                    // language. It is an exact, case-sensitive match against three values.
                    return untranslated_user_role == "Admin" || untranslated_user_role == "Contributor Plus" || untranslated_user_role == "Owner";
                }
            }
            public User owner;
        }

        public class TeamData
        {
            /// <summary>
            /// Nullable so that a missing team id can be told apart from zero.
            /// </summary>
            public long? id;
            public long owner_id;
        }

        public class User : Response
        {
            public string uri;
            string _id;
            /// <summary>
            /// Splits uri on "/" and "users" and keeps the last piece. For example, "/users/42"
            /// gives "42". Each read also writes the uri, the piece count and the result to the
            /// debug log.
            /// </summary>
            public string Id
            {
                get
                {
                    ApiInstance.WriteToDebug("User.Id: uri = " + uri);
                    if (!string.IsNullOrEmpty(uri))
                    {
                        var splitString = uri.Split(new string[] { "/", "users" }, StringSplitOptions.RemoveEmptyEntries);
                        ApiInstance.WriteToDebug("User.Id: a.Length = " + splitString.Length);
                        if (splitString.Length > 0)
                        {
                            _id = splitString[splitString.Length - 1];
                        }
                    }
                    ApiInstance.WriteToDebug("User.Id: _id = " + _id);
                    return _id;
                }
            }
            public string name;
            public string account;
            public Capabilities capabilities;
            public LiveQuota live_quota;
            internal string GetUsername()
            {
                // For example, name "Studio" with uri "/users/42" gives "Studio (42)".
                return string.Format("{0} ({1})", name, Id);
            }
        }

        public class Capabilities
        {
            /// <summary>
            /// Nullable so that a capability left out of the response stays null instead of reading
            /// as false.
            /// </summary>
            public bool? hasLiveSubscription;
        }

        public class LiveQuota
        {
            public string status;
            public int studio_seats;
            public LiveQuotaTime time;
            public LiveQuotaStreams streams;
        }

        public class LiveQuotaTime
        {
            /// <summary>
            /// Both monthly fields are long, while event_maximum is an int.
            /// </summary>
            public long monthly_remaining;
            public long monthly_maximum;
            public int event_maximum;
        }

        public class LiveQuotaStreams
        {
            public int remaining;
            public int maximum;
        }
    }
}
