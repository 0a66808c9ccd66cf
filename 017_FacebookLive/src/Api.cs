/*
 * Wraps the Facebook Graph API for the live-streaming add-in. It builds OAuth login URLs,
 * exchanges codes for tokens, creates and reads live videos, and reads users, permissions,
 * searches and pages of results. The static methods on Api are the entry points. Each one calls a
 * single shared ApiImpl instance, which builds the Graph URL, sends it through the ApiBase request
 * helpers and wraps transport failures in ApiException. The static method then checks
 * IsSuccessful, throws with the payload's ErrorMessage if it fails, and otherwise converts the
 * JSON type into its model with FromJsonToken. Scope strings are read from configuration on first
 * use and cached for the life of the process.
 */
using FacebookLive.ApiBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using static BriviRa.Quamelix.AddinFramework.Classes.StaticClass;

namespace FacebookLive
{
    /// <summary>
    /// Static front end over one shared ApiImpl. Every Graph URL is built from GraphAddress plus
    /// FacebookVersion, so changing the version string moves every call at once.
    /// </summary>
    class Api
    {
        /// <summary>
        /// LoginAddress is used only for the OAuth dialog. Every other request goes to
        /// GraphAddress.
        /// </summary>
        internal const string GraphAddress = "https://graph.facebook.com";
        internal const string LoginAddress = "https://www.facebook.com";
        /// <summary>
        /// These four values are copied from StaticClass when the type initializes, so later
        /// changes to the source values are not seen here.
        /// </summary>
        internal static string FacebookVersion = FacebookApiVersion;
        internal static string CallbackUrl = PluginAuthCallbackUrl;
        internal static string ClientId = FacebookAppKey;
        internal static string FacebookOutputScope = StaticClass.FacebookOutputScope;

        static Version facebookVersionNumber;
        /// <summary>
        /// Parses the version string once, dropping its first character: a hypothetical "v2.8"
        /// becomes Version 2.8. CreateLiveVideo compares against this to pick the targeting format,
        /// so the string must be one prefix character followed by a parsable version.
        /// </summary>
        internal static Version FacebookVersionNumber
        {
            get
            {
                if (facebookVersionNumber == null)
                {
                    facebookVersionNumber = new Version(FacebookVersion.Substring(1));
                }
                return facebookVersionNumber;
            }
        }

        static List<string> facebookOutputScopeList;
        /// <summary>
        /// Splits the output scope string on commas and spaces and drops empty entries, so "a, b"
        /// and "a,b" both give ["a","b"]. The list is built on first read and cached, and callers
        /// share the same List instance.
        /// </summary>
        internal static List<string> FacebookOutputScopeList
        {
            get
            {
                if(facebookOutputScopeList == null)
                {
                    facebookOutputScopeList = new List<string>(FacebookOutputScope.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
                }
                return facebookOutputScopeList;
            }
        }

        static List<string> eventScopeList;
        internal static List<string> EventScopeList
        {
            get
            {
                if (eventScopeList == null)
                {
                    // Same split rule as the other scope lists. For the default "user_events" the
                    // list has one entry.
                    eventScopeList = new List<string>(EventScopes.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
                }
                return eventScopeList;
            }
        }

        static string eventScopes;
        static string EventScopes
        {
            get
            {
                if (eventScopes == null)
                {
                    // Calls CheckConfig with two keys and the default "user_events". The result is
                    // cached, so it is read only once per process.
                    eventScopes = CheckConfig("FBEVENTSCOPE", "fbeventscope", "user_events");
                }
                return eventScopes;
            }
        }

        static List<string> groupScopeList;
        internal static List<string> GroupScopeList
        {
            get
            {
                if (groupScopeList == null)
                {
                    groupScopeList = new List<string>(GroupScopes.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
                }
                return groupScopeList;
            }
        }

        static string groupScopes;
        static string GroupScopes
        {
            get
            {
                if (groupScopes == null)
                {
                    // Default group scope when neither key gives a value. The result is cached
                    // after the first read.
                    groupScopes = CheckConfig("FBGROUPSCOPE", "fbgroupscope", "publish_to_groups");
                }
                return groupScopes;
            }
        }

        static List<string> pageScopeList;
        internal static List<string> PageScopeList
        {
            get
            {
                if (pageScopeList == null)
                {
                    // With the default "manage_pages,publish_pages", this list has two entries.
                    pageScopeList = new List<string>(PageScopes.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
                }
                return pageScopeList;
            }
        }

        static string pageScopes;
        static string PageScopes
        {
            get
            {
                if (pageScopes == null)
                {
                    // The default holds two comma-separated scopes, which PageScopeList splits
                    // apart.
                    pageScopes = CheckConfig("FBPAGESCOPE", "fbpagescope", "manage_pages,publish_pages");
                }
                return pageScopes;
            }
        }

        static List<string> userScopeList;
        internal static List<string> UserScopeList
        {
            get
            {
                if (userScopeList == null)
                {
                    userScopeList = new List<string>(UserScopes.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
                }
                return userScopeList;
            }
        }

        static string userScopes;
        static string UserScopes
        {
            get
            {
                if (userScopes == null)
                {
                    // The default user scope is a single permission. It is cached after the first
                    // read, like the other scope strings.
                    userScopes = CheckConfig("FBUSERSCOPE", "fbuserscope", "publish_video");
                }
                return userScopes;
            }
        }

        internal readonly int MaxListResponseLimit = 100;

        /// <summary>
        /// Forwards to the shared ApiImpl, so this flag and the instance's logging stay in step.
        /// </summary>
        internal static bool ShowDebugMessages
        {
            get
            {
                return ApiInstance.ShowDebugMessages;
            }
        }

        /// <summary>
        /// Builds the Facebook OAuth dialog URL for a popup that returns an authorization code. A
        /// null or empty scopes argument falls back to FacebookOutputScope. The redirect URI here
        /// must match the one ExchangeCodeToToken later sends, and both use CallbackUrl.
        /// </summary>
        internal static string GetWebServerAuthUrlForScopes(string scopes = null)
        {
            // The values are inserted as given, with no encoding, so scopes must already be in URL
            // form, such as a comma-separated list.
            return string.Format(
                "{0}/{1}/dialog/oauth?scope={2}&display=popup&response_type=code&client_id={3}&redirect_uri={4}",
                LoginAddress,
                FacebookVersion,
                string.IsNullOrEmpty(scopes) ? FacebookOutputScope : scopes,
                ClientId,
                CallbackUrl
            );
        }

        #region ApiImplementation
        /// <summary>
        /// The single ApiImpl that every static method uses. It is created when the type
        /// initializes.
        /// </summary>
        static readonly ApiImpl ApiInstance = new ApiImpl();

        /// <summary>
        /// Does the HTTP work. It builds each Graph URL, calls the base Send*Request helpers and
        /// overrides deserialization, client setup, error-body handling and request logging.
        /// </summary>
        class ApiImpl : FacebookLive.ApiBase.IApi
        {
            /// <summary>
            /// Passes the service name and the Graph base address to the base class.
            /// </summary>
            public ApiImpl() : base(FacebookLiveProps.ServiceName, GraphAddress)
            {
            }

            #region Properties
            public string AccessToken { get; set; }
            #endregion

            #region Public API Functions
            /// <summary>
            /// Sends DELETE to /{userId}/permissions, which removes the app's grants for that user
            /// on the Graph API.
            /// </summary>
            public Response RevokeToken(string accessToken, string userId)
            {
                try
                {
                    return this.SendDeleteRequest<Response>(string.Format("{0}/{1}/{2}/permissions?access_token={3}", GraphAddress, FacebookVersion, userId, accessToken));
                }
                catch (ArgumentException ex)
                {
                    // An ArgumentException from the request helper is logged and converted into
                    // ApiException wrapping a WebException with ReceiveFailure status. Callers
                    // then deal with a single exception type.
                    Utility.WriteToDebugView("ArgumentException RevokeToken");
                    Utility.WriteException(ex);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response. C",
                        ex, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (WebException ex)
                {
                    // Transport errors are rewrapped without extra logging.
                    throw new ApiException("", ex);
                }
            }

            /// <summary>
            /// type is used only in the debug text. When it is null, the message reads "Deleting
            /// object...".
            /// </summary>
            public FacebookDeleteActionJson DeleteFacebookObject(string accessToken, string objectId, string type = null)
            {
                WriteToDebug(string.Format("Deleting {0} object...", type));
                FacebookDeleteActionJson deleteFacebookObjectResult = null;
                try
                {
                    // The format arguments are out of order on purpose: {3} is objectId in the
                    // path and {2} is the token in the query.
                    deleteFacebookObjectResult =
                        this.SendDeleteRequest<FacebookDeleteActionJson>(string.Format("{0}/{1}/{3}?access_token={2}", GraphAddress, FacebookVersion, accessToken, objectId));
                    WriteToDebug(string.Format("Deleting {0} object... done", type));
                }
                catch (ArgumentException ex)
                {
                    Utility.WriteToDebugView("ArgumentException DeleteFacebookObject");
                    Utility.WriteException(ex);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response. D",
                        ex, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (WebException ex)
                {
                    WriteToDebug(string.Format("Deleting {0} object... failed", type));
                    throw new ApiException("", ex);
                }
                return deleteFacebookObjectResult;
            }

            /// <summary>
            /// Sends the update fields in the query string with an empty POST body.
            /// </summary>
            public FacebookUpdateActionJson UpdateFacebookObject(string accessToken, string objectId, string updateString)
            {
                FacebookUpdateActionJson updateFacebookObjectResult = null;
                try
                {
                    updateFacebookObjectResult =
                        this.SendPostRequest<FacebookUpdateActionJson>(
                            string.Format("{0}/{1}/{3}?access_token={2}{4}", GraphAddress, FacebookVersion, accessToken, objectId,
                                string.IsNullOrEmpty(updateString) || updateString[0] == '&' ? updateString : '&' + updateString
                            ), string.Empty
                        );
                }
                catch (ArgumentException ex)
                {
                    Utility.WriteToDebugView("ArgumentException UpdateFacebookObject");
                    Utility.WriteException(ex);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response. D",
                        ex, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (WebException ex)
                {
                    throw new ApiException("", ex);
                }
                return updateFacebookObjectResult;
            }

            /// <summary>
            /// This overload sends updateParams as a JSON body. The token stays in the query
            /// string.
            /// </summary>
            public FacebookUpdateActionJson UpdateFacebookObject(string accessToken, string objectId, Dictionary<string, object> updateParams)
            {
                FacebookUpdateActionJson updateFacebookObjectResult = null;

                try
                {
                    // Here {2} is objectId and {3} is the token. This is the reverse of the string
                    // overload's argument order, but the URL has the same shape.
                    updateFacebookObjectResult =
                        this.SendPostRequest<FacebookUpdateActionJson>(
                            string.Format("{0}/{1}/{2}?access_token={3}", GraphAddress, FacebookVersion, objectId, accessToken),
                            updateParams.ToJson()
                        );
                }
                catch (ArgumentException ex)
                {
                    Utility.WriteToDebugView("ArgumentException UpdateFacebookObject");
                    Utility.WriteException(ex);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response. D",
                        ex, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (WebException ex)
                {
                    throw new ApiException("", ex);
                }
                return updateFacebookObjectResult;
            }

            /// <summary>
            /// Delegates to GetUser with "me", which the Graph API resolves to the owner of the
            /// token. The full user field set is requested.
            /// </summary>
            public FacebookUserJson GetUserFromAccessToken(string accessToken)
            {
                FacebookUserJson result = null;
                try
                {
                    result = GetUser("me", accessToken, true);
                }
                catch (ArgumentException ex)
                {
                    Utility.WriteToDebugView("ArgumentException GetUserFromAccessToken");
                    Utility.WriteException(ex);
                    throw new ApiException("", new WebException("The remote server returned an unexpected response. D",
                        ex, WebExceptionStatus.ReceiveFailure, null));
                }
                catch (WebException ex)
                {
                    throw new ApiException("", ex);
                }
                return result;
            }

            /// <summary>
            /// isPublish, minAge, maxAge and gender do not change the request body. The age and
            /// gender values only decide whether a targeting entry is added.
            /// </summary>
            public LiveVideoJson CreateLiveVideo
                (
                    string accessToken, string sourceId,
                    bool isPublish,
                    string title, string description, string privacy,
                    string streamType, string minAge, string maxAge, string gender, string location, string contentTags, string game_specs, 
                    string game_id, int? planned_start_time = null, string customProfileImage=null
                )
            {
                WriteToDebug("Creating live video...");
                LiveVideoJson result = null;

                try
                {
                    // The token goes into the URL. Every other field is appended below as query
                    // parameters, and the POST body is empty.
                    string url = string.Format("{0}/{1}/{2}/live_videos?access_token={3}",
                        GraphAddress, FacebookVersion, sourceId, accessToken);

                    // Only non-empty inputs become parameters, so a field left empty is omitted
                    // and not sent as blank.
                    Dictionary<string, object> param = new Dictionary<string, object>();
                    if (!string.IsNullOrEmpty(privacy))
                        param["privacy"] = "{\"value\":\"" + privacy + "\"}";
                    if (!string.IsNullOrEmpty(title))
                        param["title"] = title;
                    if (!string.IsNullOrEmpty(description))
                        param["description"] = description;
                    if (!string.IsNullOrEmpty(streamType))
                        param["stream_type"] = streamType;
                    if (!string.IsNullOrEmpty(contentTags))
                        param["content_tags"] = "[" + contentTags + "]";
                    if (!string.IsNullOrEmpty(game_specs))
                        param["game_specs"] = game_specs;
                    if (!string.IsNullOrEmpty(game_id))
                        param["game_id"] = game_id;
                    // Any of the four targeting inputs causes a targeting parameter to be sent.
                    // Only location adds content, so with age or gender alone the value is "{}".
                    if (
                        !string.IsNullOrEmpty(minAge) ||
                        !string.IsNullOrEmpty(maxAge) ||
                        !string.IsNullOrEmpty(gender) ||
                        !string.IsNullOrEmpty(location))
                    {
                        StringBuilder sb = new StringBuilder();
                        if (!string.IsNullOrEmpty(location))
                        {
                            // Each comma in location is turned into a quoted separator. For
                            // "US,CA" the result is "countries":["US","CA"] on v2.7, and
                            // "geo_locations":{"countries":["US","CA"]} on 2.8 and later. Other
                            // versions append nothing.
                            if (FacebookVersion == "v2.7")
                                sb.AppendFormat("{0}\"countries\":[\"{1}\"]",
                                    sb.Length > 0 ? "," : string.Empty, location.Replace(",", "\",\""));
                            else if (FacebookVersionNumber >= new Version(2, 8))
                                sb.AppendFormat("{0}\"geo_locations\":{{\"countries\":[\"{1}\"]}}",
                                    sb.Length > 0 ? "," : string.Empty, location.Replace(",", "\",\""));
                        }
                        // The JSON fragments are wrapped in braces to form one targeting object.
                        param["targeting"] = "{" + sb.ToString() + "}";
                    }

                    // Scheduled-start and cover values go into a nested event_params JSON object,
                    // which is added only when at least one of them is set.
                    Dictionary<string, string> eventParams = new Dictionary<string, string>();
                    if (planned_start_time.HasValue)
                    {
                        eventParams["start_time"] = planned_start_time.Value.ToString();
                        // A planned start time makes the video UNPUBLISHED, so it is scheduled and
                        // not live at once. If there is no description, the URL-encoded title is
                        // used as the description.
                        param["status"] = "UNPUBLISHED";
                        if (string.IsNullOrEmpty(description))
                            param["description"] = UrlEncode(title);
                    }
                    if (!string.IsNullOrEmpty(customProfileImage))
                        eventParams["cover"] = customProfileImage;
                    if(eventParams.Count > 0)
                        param["event_params"] = eventParams.ToJson();

                    // The whole parameter dictionary is appended to the URL after '&' and the POST
                    // body is left empty. Only WebException is wrapped here, so other exceptions
                    // reach the caller unchanged.
                    result = this.SendPostRequest<LiveVideoJson>(url + '&' + param.ToQueryString(), string.Empty);
                    WriteToDebug("Creating live video... done");
                }
                catch (WebException ex)
                {
                    WriteToDebug("Creating live video... failed");
                    throw new ApiException("", ex);
                }
                return result;
            }

            /// <summary>
            /// Reads one live video with a fixed field list, including stream URLs and nested video
            /// details.
            /// </summary>
            public LiveVideoJson GetLiveVideo(string accessToken, string id)
            {
                WriteToDebug("Getting live video...");
                LiveVideoJson result = null;
                try
                {
                    // The doubled braces in the format string become literal braces, so the
                    // request asks for video{id,place{id,name},privacy{value},content_tags}.
                    string url = string.Format("{0}/{1}/{2}?access_token={3}" + "&fields=id,title,description,seconds_left,status,live_views,permalink_url,stream_url,secure_stream_url,creation_time,is_manual_mode,planned_start_time,video{{id,place{{id,name}},privacy{{value}},content_tags}}", GraphAddress, FacebookVersion, id, accessToken);
                    result = this.SendGetRequest<LiveVideoJson>(url);
                    WriteToDebug("Getting live video... done");
                }
                catch (WebException ex)
                {
                    WriteToDebug(string.Format("Getting live video... failed\r\n{0}", ex));
                    throw new ApiException("", ex);
                }
                catch(ApiException ex)
                {
                    // The helper can throw ApiException itself. Its inner WebException, if there
                    // is one, is logged and the exception is wrapped again.
                    var webEx = ex.InnerException != null ? ex.InnerException as WebException : null;
                    WriteToDebug(string.Format("Getting live video... failed\r\n{0}", webEx));
                    throw new ApiException("", ex);
                }
                
                return result;
            }

            /// <summary>
            /// Reads only the ad break configuration and failure reason for the given object.
            /// </summary>
            public FacebookAdBreakJson GetAdBreak(string accessToken, string id)
            {
                FacebookAdBreakJson result = null;
                try
                {
                    string url = string.Format("{0}/{1}/{2}?access_token={3}" + "&fields=ad_break_config,ad_break_failure_reason", GraphAddress, FacebookVersion, id, accessToken);
                    result = this.SendGetRequest<FacebookAdBreakJson>(url);
                }
                catch (WebException ex)
                {
                    throw new ApiException("", ex);
                }

                return result;
            }

            /// <summary>
            /// filter is inserted raw right after the token, so it must start with '&amp;'. A null
            /// filter adds nothing.
            /// </summary>
            public LiveVideosJson GetLiveVideos(string accessToken, string id, string filter = null)
            {
                WriteToDebug("Getting live video list...");
                LiveVideosJson result = null;
                try
                {
                    // Uses the same field list as GetLiveVideo, so the single and list results
                    // have the same fields.
                    string url = string.Format("{0}/{1}/{2}/live_videos?access_token={3}{4}" +
                        "&fields=id,title,description,seconds_left,status,live_views,permalink_url,stream_url,secure_stream_url,creation_time,is_manual_mode,planned_start_time,video{{id,place{{id,name}},privacy{{value}},content_tags}}",
                        GraphAddress, FacebookVersion, id, accessToken, filter);
                    result = this.SendGetRequest<LiveVideosJson>(url);
                    WriteToDebug("Getting live video list... done");
                }
                catch (WebException ex)
                {
                    WriteToDebug("Getting live video list... failed");
                    throw new ApiException("", ex);
                }
                return result;
            }

            /// <summary>
            /// isUser picks the field set: the full user profile with pages, or just id and name,
            /// for example for a page.
            /// </summary>
            public FacebookUserJson GetUser(string id, string accessToken, bool isUser)
            {
                WriteToDebug("Getting user...");
                FacebookUserJson result = null;
                try
                {
                    // Builds the base address from a literal and not from GraphAddress. Both hold
                    // the same host.
                    StringBuilder urlBuilder = new StringBuilder("https://graph.facebook.com/" + FacebookVersion + "/" + id + "?access_token=" + accessToken);
                    if (isUser)
                    {
                        // With both hide flags false, the fields become
                        // id,name,timezone,groups{id,name},events{…},accounts{id,name,access_token,events{…}},permissions.
                        // Each hide flag removes its part.
                        urlBuilder.Append("&fields=id,name,timezone");
                        if (!FacebookLiveProps.HidePostOnGroup)
                        {
                            urlBuilder.Append(",groups{id,name}");
                        }
                        if (!FacebookLiveProps.HidePostOnEvent)
                        {
                            urlBuilder.Append(",events{id,name,is_page_owned,parent_group}");
                        }
                        // The accounts block is opened here and closed by the next Append. Page
                        // tokens come back nested inside each account, and the optional events are
                        // nested there too.
                        urlBuilder.Append(",accounts{id,name,access_token");
                        if (!FacebookLiveProps.HidePostOnEvent)
                        {
                            urlBuilder.Append(",events{id,name,is_page_owned,parent_group}");
                        }
                        urlBuilder.Append("},permissions");
                    }
                    else
                    {
                        // Non-user objects get only id, name and their events, unless events are
                        // hidden.
                        urlBuilder.Append("&fields=id,name");
                        if (!FacebookLiveProps.HidePostOnEvent)
                        {
                            urlBuilder.Append(",events{id,name}");
                        }
                    }

                    result = this.SendGetRequest<FacebookUserJson>(urlBuilder.ToString());
                    WriteToDebug("Getting user... done");
                }
                catch (WebException ex)
                {
                    WriteToDebug("Getting user... failed");
                    throw new ApiException("", ex);
                }
                return result;
            }

            /// <summary>
            /// Reads the friends edge. How the count is taken from the response is up to
            /// FacebookFriendsJson.
            /// </summary>
            public FacebookFriendsJson GetFriendsCount(string id, string accessToken)
            {
                WriteToDebug("Getting friends count...");
                FacebookFriendsJson result = null;
                try
                {
                    string url = "https://graph.facebook.com/" + FacebookVersion + "/" + id + "/friends?access_token=" + accessToken;
                    result = this.SendGetRequest<FacebookFriendsJson>(url);
                    WriteToDebug("Getting friends count... done");
                }
                catch (WebException ex)
                {
                    WriteToDebug("Getting friends count... failed");
                    throw new ApiException("", ex);
                }
                return result;
            }

            /// <summary>
            /// Reads the permissions edge, which lists each permission and its status on the Graph
            /// API.
            /// </summary>
            public FacebookPermissionsJson GetPermissions(string id, string accessToken)
            {
                WriteToDebug("Getting permissions list...");
                FacebookPermissionsJson result = null;
                try
                {
                    string url = "https://graph.facebook.com/" + FacebookVersion + "/" + id + "/permissions?access_token=" + accessToken;
                    result = this.SendGetRequest<FacebookPermissionsJson>(url);
                    WriteToDebug("Getting permissions list... done");
                }
                catch (WebException ex)
                {
                    WriteToDebug("Getting permissions list... failed");
                    throw new ApiException("", ex);
                }
                return result;
            }

            public FacebookCountriesJson GetCountriesBySearch(string accessToken, string q)
            {
                WriteToDebug("Getting country list...");
                FacebookCountriesJson result = null;
                try
                {
                    // With an empty q, the request asks for up to 1000 countries with no filter.
                    // Otherwise q filters by name, and it is appended without encoding.
                    string url = "https://graph.facebook.com/" + FacebookVersion + "/search?access_token=" + accessToken +
                        "&type=adgeolocation&location_types=country" + (String.IsNullOrEmpty(q) ? "&limit=1000" : "&q=" + q);
                    result = this.SendGetRequest<FacebookCountriesJson>(url);
                    WriteToDebug("Getting country list... done");
                }
                catch (WebException ex)
                {
                    WriteToDebug("Getting country list... failed");
                    throw new ApiException("", ex);
                }
                return result;
            }

            public FacebookPlaceSearchResultsJson GetPlaceSearchResults(string accessToken, string q)
            {
                WriteToDebug("Getting place list...");
                FacebookPlaceSearchResultsJson result = null;
                try
                {
                    // Searches places by q and asks for each result's name and page.
                    string url = "https://graph.facebook.com/" + FacebookVersion + "/search?access_token=" + accessToken + "&type=place&fields=name,page&q=" + q;
                    result = this.SendGetRequest<FacebookPlaceSearchResultsJson>(url);
                    WriteToDebug("Getting place list... done");
                }
                catch (WebException ex)
                {
                    WriteToDebug("Getting place list... failed");
                    throw new ApiException("", ex);
                }
                return result;
            }

            /// <summary>
            /// type and q are passed straight into the search query, and type also labels the debug
            /// messages.
            /// </summary>
            public FacebookSearchResultsJson GetSearchResults(string accessToken, string type, string q)
            {
                WriteToDebug(string.Format("Getting {0} list...", type));
                FacebookSearchResultsJson result = null;
                try
                {
                    string url = "https://graph.facebook.com/" + FacebookVersion + "/search?access_token=" + accessToken + "&type=" + type + "&q=" + q;
		            result = this.SendGetRequest<FacebookSearchResultsJson>(url);
		            WriteToDebug(string.Format("Getting {0} list... done", type));
                }
                catch (WebException ex)
                {
                    WriteToDebug(string.Format("Getting {0} list... failed", type));
                    throw new ApiException("", ex);
                }
                return result;
            }

            /// <summary>
            /// Reads an object by id with default fields. type is used only in the debug text.
            /// </summary>
            public FacebookSearchResultJson GetSearchResultsById(string accessToken, string id, string type = null)
            {
		        WriteToDebug(string.Format("Getting {0} by id...", type));
                FacebookSearchResultJson result = null;
                try
                {
                    string url = String.Format("{0}/{1}/{2}?access_token={3}",
                        GraphAddress, FacebookVersion, id, accessToken);
                    result = this.SendGetRequest<FacebookSearchResultJson>(url);
                    WriteToDebug(string.Format("Getting {0} by id... done", type));
                }
                catch (WebException ex)
                {
                    WriteToDebug(string.Format("Getting {0} by id... failed", type));
                    throw new ApiException("", ex);
                }
                return result;
            }

            /// <summary>
            /// Finishes the OAuth flow. It sends the code together with the app id, the app secret
            /// and the same CallbackUrl used by GetWebServerAuthUrlForScopes, and the Graph API
            /// rejects a redirect_uri that does not match.
            /// </summary>
            public AuthTokenJson ExchangeCodeToToken(string code)
            {
                AuthTokenJson result = null;
                string url = null;
                try
                {
                    url = string.Format("{0}/{1}/oauth/access_token?client_id={2}&redirect_uri={3}&client_secret={4}&code={5}",
                        GraphAddress, FacebookVersion, ClientId, CallbackUrl, FacebookAppSecret, code);
                    result = this.SendGetRequest<AuthTokenJson>(url);
                }
                catch (WebException ex)
                {
                    throw new ApiException("", ex);
                }
                return result;
            }

            #endregion

            /// <summary>
            /// Responses are parsed as JSON into the requested type.
            /// </summary>
            protected override T Deserialize<T>(string s)
            {
                return s.FromJson<T>();
            }

            protected override WebClient GetPresetWebClient()
            {
                WebClient webClient = base.GetPresetWebClient();
                // UTF-8 makes titles and names with non-ASCII characters read and send correctly.
                webClient.Encoding = Encoding.UTF8;
                return webClient;
            }

            /// <summary>
            /// Decides whether a failed request still yields usable output. An error body that
            /// parses as Response is returned in response with true. A protocol error with no
            /// parsable body returns true with response null. Anything else returns false.
            /// </summary>
            protected override bool TryHandleWebException(WebException e, out string response)
            {
                response = null;
                // With no response, for example on a connection failure, there is no body to read.
                if(e.Response == null)
                {
                    return false;
                }
                string responseString;
                using (var stream = e.Response.GetResponseStream())
                {
                    responseString = Utility.GenerateStringFromStream(stream);
                }
                if (responseString != null && responseString.Trim() != "")
                {
                    Utility.WriteToDebugView("WebException response stream: " + responseString);
                    try
                    {
                        // Used only as a check: if the body parses as Response, it is passed back
                        // as is. If parsing throws, the exception is swallowed and the status
                        // check below decides.
                        this.TryParseResponse<Response>(responseString);
                        response = responseString;
                        return true;
                    }
                    catch
                    {
                    }
                }
                // An HTTP error status counts as handled even when the body was empty or not
                // parsable.
                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    var httpWebResponse = (HttpWebResponse)e.Response;
                    var responseStatusCode = httpWebResponse.StatusCode;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Removes client_id, client_secret and code from the logged query pairs before the
            /// base class writes the request.
            /// </summary>
            protected override void WriteHttpRequestToDebug(string request, IDictionary<string, string> queries, HttpRequestType requestType)
            {
                if(queries != null && queries.Any())
                {
                    string[] allQueryKeysToHide = new string[] {"client_id", "client_secret", "code" };
                    // Where and ToDictionary build a new dictionary, so the caller's query
                    // dictionary is left unchanged.
                    queries = queries.Where(kvp => !allQueryKeysToHide.Contains(kvp.Key)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                }
                base.WriteHttpRequestToDebug(request, queries, requestType);
            }

            /// <summary>
            /// Same filtering for queries whose values are objects.
            /// </summary>
            protected override void WriteHttpRequestToDebug(string request, IDictionary<string, object> queries, HttpRequestType requestType)
            {
                if (queries != null && queries.Any())
                {
                    string[] allQueryKeysToHide = new string[] { "client_id", "client_secret", "code" };
                    queries = queries.Where(kvp => !allQueryKeysToHide.Contains(kvp.Key)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                }
                base.WriteHttpRequestToDebug(request, queries, requestType);
            }

            /// <summary>
            /// Fetches a paging URL exactly as given. No token or fields are added, so the URL must
            /// already carry everything the request needs.
            /// </summary>
            public T FetchNext<T>(string nextUrl) where T: IResponse
            {
                WriteToDebug(string.Format("Getting next via {0}...", nextUrl));
                T result = default(T);
                try
                {
                    result = this.SendGetRequest<T>(nextUrl);
                    WriteToDebug(string.Format("Getting next via {0}... done", nextUrl));
                }
                catch (WebException ex)
                {
                    WriteToDebug(string.Format("Getting next via {0}...failed", nextUrl));
                    throw new ApiException("", ex);
                }
                return result;
            }
        }
        #endregion
                
        /// <summary>
        /// Revokes token.
        /// </summary>
        /// <param name="accessToken">token string</param>
        /// <param name="userId"> User ID</param>
        public static void RevokeToken(string accessToken, string userId)
        {
            // The response is not checked here, so only an exception signals failure.
            ApiInstance.RevokeToken(accessToken, userId);
        }

        /// <summary>
        /// Deletes Facebook Object.
        /// </summary>
        /// <param name="accessToken">token string</param>
        /// <param name="objectId">Object type ID</param>
        /// <param name="type">Object type name</param>
        public static bool DeleteFacebookObject(string accessToken, string objectId, string type = null)
        {
            // Returns the success flag from the parsed payload, or false when FromJsonToken gives
            // null.
            bool response = false;
            FacebookDeleteActionJson responseToken = ApiInstance.DeleteFacebookObject(accessToken, objectId, type);
            // An unsuccessful payload becomes ApiException carrying the Graph error message, and
            // the wrappers below do the same.
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            FacebookDeleteAction deleteAction = FacebookDeleteAction.FromJsonToken(responseToken);
            return deleteAction?.success ?? response;
        }

        public static FacebookUpdateAction UpdateFacebookObject(string accessToken, string objectId, string updateString)
        {
            FacebookUpdateActionJson responseToken = ApiInstance.UpdateFacebookObject(accessToken, objectId, updateString);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            FacebookUpdateAction updateAction = FacebookUpdateAction.FromJsonToken(responseToken);
            // Returns the converted model as is, null included.
            return updateAction ?? null;
        }

        public static FacebookUpdateAction UpdateFacebookObject(string accessToken, string objectId, Dictionary<string, object> updateParams)
        {
            FacebookUpdateActionJson responseToken = ApiInstance.UpdateFacebookObject(accessToken, objectId, updateParams);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            FacebookUpdateAction updateAction = FacebookUpdateAction.FromJsonToken(responseToken);
            return updateAction ?? null;
        }

        public static FacebookUser GetUserFromAccessToken(string accessToken)
        {
            // Goes through the static GetUser so the result is checked and converted like any
            // other user lookup.
            return GetUser("me", accessToken, true);
        }

        /// <summary>
        /// Tells Facebook that the live video is going to start.
        /// </summary>
        /// <param name="accessToken">Access Token</param>
        /// <param name="sourceId">User ID/Event ID/Page ID</param>
        /// <param name="title">Live Stream Title</param>
        /// <param name="description">Live Stream Description</param>
        /// <param name="privacy">Privacy</param>
        /// <param name="streamType">Stream Type</param>
        /// <param name="minAge">(Not Used) Min Age</param>
        /// <param name="maxAge">(Not Used) Max Age</param>
        /// <param name="gender">(Not Used)Gender</param>
        /// <param name="location">Location</param>
        /// <param name="contentTags">Content Tags</param>
        /// <returns>LiveVideo Object</returns>
        public static LiveVideo CreateLiveVideo
        (
                string accessToken, string sourceId,
                bool isPublish,
                string title, string description, string privacy,
                string streamType, string minAge, string maxAge, string gender,
                string location, string contentTags,
                string game_specs = null, string game_id = null,
                int? planned_start_time = null, string customProfileImage = null
        )
        {
            // All arguments are passed through unchanged, and the optional game and schedule
            // values default to null here.
            LiveVideoJson responseToken = ApiInstance.CreateLiveVideo(accessToken, sourceId, isPublish, title, description, privacy, streamType, minAge, maxAge, gender, location, contentTags, game_specs, game_id, planned_start_time, customProfileImage);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            return LiveVideo.FromJsonToken(responseToken);
        }

        /// <summary>
        /// Retrieve Live Video
        /// </summary>
        /// <param name="accessToken">Access Token</param>
        /// <param name="id">Video ID</param>
        /// <returns>LiveVideo Object</returns>
        public static LiveVideo GetLiveVideo(string accessToken, string id)
        {
            LiveVideoJson responseToken = ApiInstance.GetLiveVideo(accessToken, id);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            return LiveVideo.FromJsonToken(responseToken);
        }
        public static FacebookAdBreak GetAdBreak
            (
                string accessToken,
                string id
            )
        {
            FacebookAdBreakJson responseToken = ApiInstance.GetAdBreak(accessToken, id);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            return FacebookAdBreak.FromJsonToken(responseToken);
        }             

        /// <summary>
        /// Retrieve list of Live Videos.
        /// </summary>
        /// <param name="accessToken">Access Token</param>
        /// <param name="id">User ID/Event ID/Page ID</param>
        /// <returns>LiveVideos Object</returns>
        public static LiveVideos GetLiveVideos(string accessToken, string id)
        {
            // Limits the list to videos the owner created that are LIVE, UNPUBLISHED or
            // SCHEDULED_LIVE. The filter text starts with '&' because ApiImpl inserts it raw.
            LiveVideosJson responseToken = ApiInstance.GetLiveVideos(accessToken, id, string.Format("&source=owner&broadcast_status=['{0}','{1}','{2}']", "LIVE", "UNPUBLISHED", "SCHEDULED_LIVE"));
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            return LiveVideos.FromJsonToken(responseToken);
        }

        /// <summary>
        /// Retrieves the permissions, User's information and Groups and Event list joined by the account.
        /// </summary>
        /// <param name="id">User ID</param>
        /// <param name="accessToken">Access Token</param>
        /// <returns>FacebookUser Object</returns>
        public static FacebookUser GetUser(string id, string accessToken, bool isUser)
        {
            // isUser picks between the full user field set and the id-and-name set in
            // ApiImpl.GetUser.
            FacebookUserJson responseToken = ApiInstance.GetUser(id, accessToken, isUser);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            return FacebookUser.FromJsonToken(responseToken);
        }

        /// <summary>
        /// Retrieves Friends count of the specified user,
        /// </summary>
        /// <param name="id">User ID</param>
        /// <param name="accessToken">Access Token</param>
        /// <returns>FacebookFriends object</returns>
        public static FacebookFriends GetFriendsCount(string id, string accessToken)
        {
            FacebookFriendsJson responseToken = ApiInstance.GetFriendsCount(id, accessToken);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            return FacebookFriends.FromJsonToken(responseToken);
        }

        /// <summary>
        /// Retrieves permissions related to Facebook page/account.
        /// </summary>
        /// <param name="id">User ID</param>
        /// <param name="accessToken">Access Token</param>
        /// <returns>FacebookPermissions object</returns>
        public static FacebookPermissions GetPermissions(string id, string accessToken)
        {
            FacebookPermissionsJson responseToken = ApiInstance.GetPermissions(id, accessToken);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            return FacebookPermissions.FromJsonToken(responseToken);
        }

        public static FacebookCountries GetCountriesBySearch(string accessToken, string q)
        {
            FacebookCountriesJson responseToken = ApiInstance.GetCountriesBySearch(accessToken, q);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            return FacebookCountries.FromJsonToken(responseToken);
        }

        public static FacebookSearchResults GetSearchResults(string accessToken, string type, string q)
        {
            FacebookSearchResultsJson responseToken = ApiInstance.GetSearchResults(accessToken, type, q);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            return FacebookSearchResults.FromJsonToken(responseToken);
        }

        public static FacebookPlaceSearchResults GetPlaceSearchResults(string accessToken, string q)
        {
            FacebookPlaceSearchResultsJson responseToken = ApiInstance.GetPlaceSearchResults(accessToken, q);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            return FacebookPlaceSearchResults.FromJsonToken(responseToken);
        }

        public static FacebookSearchResult GetSearchResultsById(string accessToken, string id, string type = null)
        {
            FacebookSearchResultJson responseToken = ApiInstance.GetSearchResultsById(accessToken, id, type);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            return FacebookSearchResult.FromJsonToken(responseToken);
        }

        /// <summary>
        /// Exchanges CODE to acess token.
        /// </summary>
        /// <param name="code">The code</param>
        /// <returns>AuthToken object</returns>
        public static AuthToken ExchangeCodeToToken(string code)
        {
            // The code must come from the dialog built by GetWebServerAuthUrlForScopes, because
            // both sides must send the same redirect URI.
            AuthTokenJson responseToken = ApiInstance.ExchangeCodeToToken(code);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            return AuthToken.FromJsonToken(responseToken);
        }

        #region Next Functions
        /// <summary>
        /// Pages through groups by following a next URL taken from an earlier result. The accounts
        /// and events versions below work the same way, each with its own JSON type.
        /// </summary>
        internal static FacebookGroups FetchNextGroups(string nextUrl)
        {
            FacebookGroupsJson responseToken = ApiInstance.FetchNext<FacebookGroupsJson>(nextUrl);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            return FacebookGroups.FromJsonToken(responseToken);
        }

        internal static FacebookAccounts FetchNextAccounts(string nextUrl)
        {
            FacebookAccountsJson responseToken = ApiInstance.FetchNext<FacebookAccountsJson>(nextUrl);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            return FacebookAccounts.FromJsonToken(responseToken);
        }

        internal static FacebookEvents FetchNextEvents(string nextUrl)
        {
            FacebookEventsJson responseToken = ApiInstance.FetchNext<FacebookEventsJson>(nextUrl);
            if (!responseToken.IsSuccessful)
                throw new ApiException(responseToken.ErrorMessage);
            return FacebookEvents.FromJsonToken(responseToken);
        }

        #endregion
    }
}
