/*
 * Manages one channel's Facebook Live session: authorization and token storage, the pre-stream
 * options dialog, creating or updating the live video through the Graph API to get the ingest URL
 * and stream key, polling it while live, ending it after the stream stops, and running the ad
 * break hotkey cycle. A broadcast runs GetRtmp, then ShowPreBroadcastDialog, then PostLiveVideo.
 * PostLiveVideo sets LiveVideoId, liveVideo and LiveVideoToken, which UpdateMonitor,
 * OnAfterStreamStop and the ad break methods then read. Credentials live in profile data under
 * Parent's two profile ids and are loaded by LoadTokenCredentials before use. Search results and
 * live video lists are cached in per-instance dictionaries keyed by query text or by the
 * "userId|targetId" post-as string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;
using System.Net;
using System.Text;
using System.Web;
using static System.Web.HttpUtility;
using BriviRa.StreamingSdk;
using QuameLix.ControlLibrary;
using System.IO.Compression;
using QuameLix.CommonUtils;
using System.Web.Script.Serialization;
using FacebookLive.ApiBase;

namespace FacebookLive
{
    partial class FacebookLiveAuth : StreamAuth
    {
        /// <summary>
        /// Both content tag id strings are matched against the comma or space separated tag list.
        /// The dialog setup strips the first one from stored tags and adds the second when the host
        /// reports a game. After the dialog the first one is always put back in.
        /// </summary>
        public const string QUAMELIX_BROADCASTER_CONTENT_TAG = "6014257998345";
        public const string VIDEO_GAMES_CONTENT_TAG = "6003940339466";

        /// <summary>
        /// This pair is serialized to JSON as the storageId of the token object returned by
        /// ExchangeOAuthCodeToToken. GetTokenDetails3 deserializes it to restore the user and to
        /// check that the saved token still belongs to that user id.
        /// </summary>
        [Serializable]
        private class StorageIdObj
        {
            public string userId;
            public string username;
        }
        private string _apiDomain;
        /// <summary>
        /// Computed once from a fixed URL, so the value is just that URL's host part; later calls
        /// return the stored string.
        /// </summary>
        public override string ApiDomain
        {
            get
            {
                if (string.IsNullOrEmpty(_apiDomain))
                {
                    Uri uri = new Uri("https://graph.facebook.com");
                    _apiDomain = uri.Host;
                }
                return _apiDomain;
            }
        }

        /// <summary>
        /// ProfileId and ProfileId2 select the two profile data stores used by GetProfileData and
        /// SetProfileData. ProfileId2 is the default target for writes and the first place searched
        /// on reads.
        /// </summary>
        private string ProfileId
        {
            get
            {
                return Parent.ProfileId;
            }
        }

        private string ProfileId2
        {
            get
            {
                return Parent.ProfileId2;
            }
        }

        /// <summary>
        /// These caches live as long as this object. cachedLiveVideos is keyed by the
        /// "userId|targetId" string, and cachedLiveVideoList by that string plus the dialog mode,
        /// for example "12|34prestream". The three search caches are keyed by the raw query text.
        /// cachedSearchIds collects every result from tag and place searches so SearchById can
        /// answer without a request.
        /// </summary>
        private Dictionary<string, LiveVideos> cachedLiveVideos = new Dictionary<string, LiveVideos>();
        private Dictionary<string, List<LiveVideo>> cachedLiveVideoList = new Dictionary<string, List<LiveVideo>>();
        private Dictionary<string, FacebookSearchResults> cachedSearchTags = new Dictionary<string, FacebookSearchResults>();
        private Dictionary<string, FacebookSearchResults> cachedSearchPlaces = new Dictionary<string, FacebookSearchResults>();
        private Dictionary<string, IDictionary<string, string>> cachedSearchGames = new Dictionary<string, IDictionary<string, string>>();
        private Dictionary<string, FacebookSearchResult> cachedSearchIds = new Dictionary<string, FacebookSearchResult>();

        /// <summary>
        /// Owning properties object that supplies profile data, localized text, the host, the
        /// monitor and the UI thread used for Invoke. The finalizer and Dispose only drop this
        /// reference.
        /// </summary>
        protected internal FacebookLiveProps Parent;

        /// <summary>
        /// Result of the last pre-stream dialog. It is set inside an invoked delegate and read
        /// after that delegate returns, so it is kept as a field.
        /// </summary>
        private DialogResult _popupResult;
        /// <summary>
        /// Dialog HTML read once from an embedded resource by GetPopupUrl; an empty value makes
        /// ShowPreBroadcastDialog give up with null.
        /// </summary>
        private string popupUrl = null;
        private static string defaultRtmpServerUrl = null;
        /// <summary>
        /// LiveVideoToken, LiveVideoId and liveVideo describe the video of the current broadcast.
        /// PostLiveVideo sets them, and monitoring, stop handling and the ad break calls read them.
        /// LiveVideoToken is a page token when posting for a page wall or an event under another
        /// identity, otherwise the user token.
        /// </summary>
        private StreamDetails _fbStreamDetails;
        public string LiveVideoToken = null;
        public string LiveVideoId = null;
        private bool isContinuous = false;
        internal LiveVideo liveVideo = null;
        /// <summary>
        /// Makes UpdateMonitor show the onboarding notice only once for this object.
        /// </summary>
        private bool AdBreakOnboardRequiredFlag = false;
        private bool endPromptTriggered = false;
        private FacebookUser currentUser = null;
        /// <summary>
        /// Position in the ad break cycle. ShowAds advances it or steps it back on each hotkey
        /// press, the timers advance it as countdowns end, and UpdateMonitor moves it from
        /// NOT_READY to READY when the service reports no failure reason.
        /// </summary>
        internal AdBreakStatus AdStatus = AdBreakStatus.NOT_READY;
        /// <summary>
        /// prepTimer and waitTimer tick once a second during the preparing phase and during the
        /// wait and play phases. abortAdProcess tells the running timer callback to stop and
        /// dispose itself on its next tick.
        /// </summary>
        private System.Threading.Timer prepTimer = null;
        private System.Threading.Timer waitTimer = null;
        private bool abortAdProcess = false;
        /// <summary>
        /// Token details rebuilt by LoadTokenCredentials whenever a user id is known, and handed
        /// out by GetTokenDetails.
        /// </summary>
        private BriviRa.Quamelix.AddinFramework.Classes.SocialInfo siTokenDetails;

        #region Constructor/Destructor
        /// <summary>
        /// AccessTokenJson starts as an empty token, so HasSavedAuthorization stays false until a
        /// token is loaded or obtained.
        /// </summary>
        public FacebookLiveAuth(FacebookLiveProps parent)
        {
            Parent = parent;
            AccessTokenJson = new AuthToken();
        }

        ~FacebookLiveAuth()
        {
            Parent = null;
        }

        public void Dispose()
        {
            Parent = null;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Current user token. Deauthorize replaces it with an empty token rather than null, so
        /// code here reads its fields without a null check.
        /// </summary>
        protected internal AuthToken AccessTokenJson
        {
            get;
            set;
        }

        /// <summary>
        /// Comes from the signed-in user, the channel's "fb-uid" setting or the stored "uid".
        /// Comparing it with the post-as user id decides whether a page token is needed.
        /// </summary>
        public string UserId { get; private set; }
        #endregion

        #region StreamAuth overrides

        /// <summary>
        /// Checks if this object has enough information to get an rtmp url to use for broadcasting.
        /// </summary>
        public override bool CheckRtmp()
        {
            // Either a stored user token or a stream key typed into the channel is enough. The
            // stream key path needs no API call and uses the default server URL.
            return (HasSavedAuthorization || HasSavedStreamKeyAuth(Channel));
        }

        /// <summary>
        /// True for any non-empty access token; the token's expiry is not consulted.
        /// </summary>
        internal bool HasSavedAuthorization
        {
            get
            {
                return AccessTokenJson != null && !string.IsNullOrEmpty(AccessTokenJson.access_token);
            }
        }

        /// <summary>
        /// Same test as CheckRtmp, but on failure it also shows the localized
        /// authorization-required error.
        /// </summary>
        internal bool CheckAuthorizationState()
        {
            if (HasSavedAuthorization || HasSavedStreamKeyAuth(Channel))
            {
                return true;
            }
            Parent.ShowError(Parent.GetLocalizedText("msgAuthorizeRequired"), null, null);
            return false;
        }

        /// <summary>
        /// This is called before getting the "Best Location".
        /// </summary>
        public override void OnBeforeGetBestLocationAsync(StartStreamArgs streamArgs)
        {
            base.OnBeforeGetBestLocationAsync(streamArgs);
            // The main menu is disabled for real broadcasts and re-enabled in
            // OnAfterGetBestLocationAsync's finally block; the xsplitbwtest case leaves it alone
            // both times.
            if (!streamArgs.xsplitbwtest)
            {
                Parent.Host.CallFunction2("disable-mainmenu");
            }
            // The auto ingest entry is always removed. The default entry is dropped when no RTMP
            // URL is known and otherwise points at that URL, so the location test only tries
            // concrete servers.
            streamArgs.IngestsRemove(Parent.AutoIngestLabel);
            if (string.IsNullOrEmpty(streamArgs.RtmpUrl))
            {
                streamArgs.IngestsRemove(Parent.DefaultIngestLabel);
            }
            else
            {
                streamArgs.Ingests[Parent.DefaultIngestLabel] = streamArgs.RtmpUrl;
            }
            // A null line is written first, as a separator, before the test heading and the
            // localized auto-select text.
            Parent.WriteLogLine(null);
            Parent.WriteLogLine(string.Format("Ingest Test - {0}", FacebookLiveProps.MenuName));
            Parent.WriteLogLine(Parent.GetLocalizedText("BwTester_Autosel"));
        }

        /// <summary>
        /// The resource content is read only while popupUrl is empty, so later dialogs reuse it;
        /// streamArgs is not used.
        /// </summary>
        public void GetPopupUrl(StartStreamArgs streamArgs)
        {
            if (string.IsNullOrEmpty(popupUrl))
            {
                popupUrl = CefControl.GetResourceFileContent(Assembly.GetAssembly(this.GetType()), "prestream_dialog.html", true);
            }
        }

        // Show Pre-Stream Options Dialog
        protected internal PreBroadcastParams ShowPreBroadcastDialog(StartStreamArgs args,
                                                                        string mode = "prestream",
                                                                        string postAs2 = null,
                                                                        string postAsLabel = null,
                                                                        Form parentWindow = null,
                                                                        PreBroadcastParams pbparams = null,
                                                                        string userId = null,
                                                                        PostOnEnum postOn = PostOnEnum.UNKNONWN,
                                                                        string targetId = null,
                                                                        StreamPopup.LiveVideoEventHandler idSavedAction = null,
                                                                        StreamPopup.LiveVideoEventHandler idDeletedAction = null)
        {
            // Without a user object, either because there is no token or because the user request
            // failed, post targets and page tokens cannot be resolved. No dialog is shown and null
            // is returned, which GetRtmp treats as failure.
            if (CurrentUser == null)
            {
                return null;
            }
            Form mainWindow = parentWindow;

            List<string> tags = new List<string>();
            string strTags;

            string privacy;
            string locations;

            FacebookUser User = CurrentUser;

            List<LiveVideo> scheduledLiveVideoList = null;

            StreamPopup popup = null;
            // The wait cursor covers reading profile data and fetching existing live videos, and
            // it ends before the modal dialog is shown.
            using (WaitCursorBackground wc = new WaitCursorBackground())
            {
                // Reset so that a result from an earlier dialog cannot carry over into this call.
                _popupResult = DialogResult.None;

                // With SuppressPrestreamDialog set, the HTML is not needed because the stored
                // parameters are used as they are.
                if (!args.SuppressPrestreamDialog)
                {
                    GetPopupUrl(args);
                    if (string.IsNullOrEmpty(popupUrl))
                    {
                        return null;
                    }
                }
                if (mainWindow == null)
                {
                    mainWindow = Parent.Host.CallFunction2("getmainform") as Form;
                }

                // If the caller does not supply all three of user id, post-on kind and target id,
                // they come from postAs2 or from the channel's "live_video_post_as" setting. For
                // example, "12|34|3" gives user "12" and target "34", and "3" is parsed as the
                // post-on kind. Group or event targets hidden by FacebookLiveProps end the call
                // with null.
                if (string.IsNullOrEmpty(userId) || postOn == PostOnEnum.UNKNONWN || string.IsNullOrEmpty(targetId))
                {
                    string _rtmpConfigKey = string.IsNullOrEmpty(postAs2) ? args.Channel.GetRtmpConfig("live_video_post_as") : postAs2;
                    postAs2 = ReadPostAsValues(_rtmpConfigKey, out userId, out postOn, out targetId);
                    if ((postOn == PostOnEnum.GROUP_WALL && FacebookLiveProps.HidePostOnGroup) ||
                        (postOn == PostOnEnum.EVENT && FacebookLiveProps.HidePostOnEvent))
                    {
                        return null;
                    }
                }
                else
                {
                    // Explicit values are turned into the same "user|target" key that the caches
                    // use.
                    postAs2 = userId + "|" + targetId;
                }

                // The list cache key includes the mode because prestream mode also lists
                // live-but-waiting videos that other modes leave out.
                scheduledLiveVideoList = cachedLiveVideoList.ContainsKey(postAs2 + mode) ? cachedLiveVideoList[postAs2 + mode] : null;

                // A caller-supplied pbparams skips all defaults and the live video lookup, so its
                // savedScheduledLive and the scheduled list stay as the caller or the cache left
                // them.
                if (pbparams == null)
                {
                    // Defaults come from the last saved dialog values. GetProfileData looks in
                    // ProfileId2 first and falls back to ProfileId.
                    pbparams = new PreBroadcastParams
                    {
                        mode = mode,
                        title = GetProfileData<string>("fblive_title") ?? "",
                        description = GetProfileData<string>("fblive_description") ?? "",
                        checkin = GetProfileData<string>("fblive_place"),
                        locations = GetProfileData<string>("fblive_included_countries"),
                    };
                    // Privacy is only filled in for the user's own wall; for other targets it
                    // stays unset.
                    if (postOn == PostOnEnum.USER_WALL)
                    {
                        pbparams.privacy = GetProfileData<string>("fblive_privacy") ?? "";
                    }
                    if (FacebookLiveProps.ShowVideoGameTag)
                    {
                        pbparams.videogame = GetProfileData<string>("fblive_videogame");
                        pbparams.game_id = GetProfileData<string>("fblive_game_id");
                    }

                    // Stored tags may be separated by commas or spaces, and empty pieces are
                    // dropped. For example, "a, b" becomes [a, b] and is later joined back as
                    // "a,b".
                    strTags = GetProfileData<string>("fblive_content_tags") ?? "";
                    tags = new List<string>();
                    if (!string.IsNullOrEmpty(strTags))
                    {
                        tags.AddRange(strTags.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    }
                    // The broadcaster tag is hidden from the dialog here and added back once the
                    // dialog closes with OK.
                    if (tags.Count > 0 && tags.Contains(QUAMELIX_BROADCASTER_CONTENT_TAG))
                    {
                        tags.Remove(QUAMELIX_BROADCASTER_CONTENT_TAG);
                    }
                    // Any non-empty game XML from the host adds the video games tag if it is not
                    // already present.
                    string videoGame = Parent.Host.CallFunction2("getgamexml", 0) as string;
                    if (!string.IsNullOrEmpty(videoGame) && !tags.Contains(VIDEO_GAMES_CONTENT_TAG))
                    {
                        tags.Add(VIDEO_GAMES_CONTENT_TAG);
                    }
                    pbparams.tags = string.Join(",", tags.ToArray());

                    switch (postOn)
                    {
                        case PostOnEnum.USER_WALL:
                            pbparams.isUserWall = true;
                            break;

                        case PostOnEnum.GROUP_WALL:
                            pbparams.isGroupWall = true;
                            break;

                        case PostOnEnum.PAGE_WALL:
                            pbparams.isPageWall = true;
                            break;

                        case PostOnEnum.EVENT:
                            pbparams.isEvent = true;
                            break;
                    }
                    // The offset is cast to int, so fractional zones lose their minutes: +5:30
                    // gives 5 and -3:30 gives -3. BaseUtcOffset does not include daylight saving.
                    pbparams.timezone = (int)TimeZoneInfo.Local.BaseUtcOffset.TotalHours;

                    // - Check for scheduled/halted live videos
                    string pageToken = null;
                    // Existing live videos are fetched only once per post-as key. Later dialogs
                    // reuse the cached object, which PostLiveVideo keeps up to date.
                    LiveVideos liveVideosObj = cachedLiveVideos.ContainsKey(postAs2) ? cachedLiveVideos[postAs2] : null;
                    if (liveVideosObj == null)
                    {
                        string token = AccessTokenJson.access_token;
                        // Posting as an identity other than the signed-in user needs that page's
                        // token for page walls and events, and the dialog is abandoned when the
                        // token is missing. A user wall with another user's id is rewritten to the
                        // signed-in user and saved back to the channel as "id|id|postOn".
                        if (userId != UserId)
                        {
                            if (postOn == PostOnEnum.PAGE_WALL)
                            {
                                pageToken = User.GetTokenFromPageId(userId);
                                if (string.IsNullOrEmpty(pageToken))
                                {
                                    return null;
                                }
                                token = pageToken;
                            }
                            else if (postOn == PostOnEnum.USER_WALL)
                            {
                                userId = targetId = UserId; // reset to valid value (self)
                                postAs2 = string.Format("{0}|{1}", userId, targetId);
                                args.Channel.SetRtmpConfig("live_video_post_as", string.Format("{0}|{1}", postAs2, (int)postOn));
                            }
                            else if (postOn == PostOnEnum.EVENT)
                            {
                                pageToken = User.GetTokenFromPageId(userId);
                                if (string.IsNullOrEmpty(pageToken))
                                {
                                    return null;
                                }
                                token = pageToken;
                            }
                        }
                        try
                        {
                            // In suppressed mode no request is made and null is cached, which
                            // leads to an empty scheduled list below. API errors are only logged
                            // and leave liveVideosObj null.
                            cachedLiveVideos[postAs2] = liveVideosObj = args.SuppressPrestreamDialog ? null : Api.GetLiveVideos(token, targetId);
                        }
                        catch (ApiBase.ApiException ex)
                        {
                            BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(ex.ToString(), "devdebug");
                        }
                    }

                    // An empty list means the dialog offers only a new broadcast, and
                    // savedScheduledLive stays unset.
                    if (liveVideosObj == null)
                    {
                        scheduledLiveVideoList = new List<LiveVideo>();
                    }
                    else
                    {
                        List<LiveVideo> videos = liveVideosObj.data;
                        // When a list is already cached for this key and mode, it becomes the
                        // source instead of the API data. Because the reference checks below then
                        // see the same object, nothing is appended to it. Otherwise a new list is
                        // filled in display order.
                        if (scheduledLiveVideoList != null)
                        {
                            videos = scheduledLiveVideoList;
                        }
                        else
                        {
                            scheduledLiveVideoList = new List<LiveVideo>();
                        }
                        IEnumerable<LiveVideo> sorted = null;
                        Dictionary<string, string> allOptions = new Dictionary<string, string>();
                        // allOptions is filled in three groups, in this order: live-but-waiting
                        // videos (prestream mode only), scheduled videos, then manual-mode videos.
                        // Each group is ordered by planned start time, then by creation time. Each
                        // label is the localized template with the start time in general format
                        // plus " - title" when a title exists, JavaScript-encoded and then
                        // data-string escaped.
                        if (mode == "prestream")
                        {
                            sorted = videos
                                                .FindAll(v => v.IsLiveButWaiting && !v.is_manual_mode)
                                                .OrderBy(v => v.PlannedStartDateTime)
                                                .ThenBy(v => v.CreationDateTime); //sort: Prestream
                            foreach (var v in sorted)
                            {
                                allOptions.Add(v.id, BriviRa.Quamelix.AddinFramework.Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(string.Format(Parent.GetLocalizedText("LiveTextTemplate"), v.PlannedStartDateTime.ToString("G"), string.IsNullOrEmpty(v.title) ? string.Empty : " - " + v.title))));
                                if (((object)scheduledLiveVideoList) != ((object)videos))
                                {
                                    scheduledLiveVideoList.Add(v);
                                }
                            }
                        }


                        sorted = videos
                                            .FindAll(v => v.IsScheduled && !v.is_manual_mode)
                                            .OrderBy(v => v.PlannedStartDateTime)
                                            .ThenBy(v => v.CreationDateTime); //sort: Scheduled
                        foreach (var v in sorted)
                        {
                            allOptions.Add(v.id, BriviRa.Quamelix.AddinFramework.Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(string.Format(Parent.GetLocalizedText("ScheduledLiveTextTemplate"), v.PlannedStartDateTime.ToString("G"), string.IsNullOrEmpty(v.title) ? string.Empty : " - " + v.title))));
                            if (((object)scheduledLiveVideoList) != ((object)videos))
                            {
                                scheduledLiveVideoList.Add(v);
                            }
                        }

                        sorted = videos
                                            .FindAll(v => v.is_manual_mode)
                                            .OrderBy(v => v.PlannedStartDateTime)
                                            .ThenBy(v => v.CreationDateTime);   //sort: Manual
                        foreach (var v in sorted)
                        {
                            allOptions.Add(v.id, BriviRa.Quamelix.AddinFramework.Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(string.Format(Parent.GetLocalizedText("ManualLiveTextTemplate"), v.PlannedStartDateTime.ToString("G"), string.IsNullOrEmpty(v.title) ? string.Empty : " - " + v.title))));
                            if (((object)scheduledLiveVideoList) != ((object)videos))
                            {
                                scheduledLiveVideoList.Add(v);
                            }
                        }

                        // The dialog receives these id/label pairs, while the list cached under
                        // key plus mode holds the same videos as objects for StreamPopup.
                        pbparams.savedScheduledLive = allOptions;
                        cachedLiveVideoList[postAs2 + mode] = scheduledLiveVideoList;
                    }
                }


                // Launch CEF dialog
                if (!args.SuppressPrestreamDialog)
                {
                    // The popup is created on Parent's thread and made topmost when the main
                    // window is topmost, so it is not hidden behind it. The caller's save and
                    // delete handlers are attached before the dialog is shown.
                    ApiBase.Utility.InvokeIfRequired(Parent, new Action(() =>
                    {
                        if (mainWindow.WindowState == FormWindowState.Minimized)
                        {
                            mainWindow.WindowState = FormWindowState.Normal;
                        }
                        popup = new StreamPopup(popupUrl, Parent, pbparams, scheduledLiveVideoList, postAs2, postAsLabel);
                        if (Win32.IsWindowTopMost(mainWindow.Handle))
                        {
                            popup.TopMost = true;
                        }
                        popup.Init(args);
                        if (idSavedAction != null)
                        {
                            popup.LiveVideoSaved += idSavedAction;
                        }
                        if (idDeletedAction != null)
                        {
                            popup.LiveVideoDeleted += idDeletedAction;
                        }
                    }));
                    // Ensure UI is loaded
                    bool dialogIsInvoked = Parent.InvokeRequired;
                    while (popup.firstLoadEnd)
                    {
                        if (!dialogIsInvoked && QuameLix.ControlLibrary.Utils.DoEvents())
                        {
                            break;
                        }
                    }
                }
            }
            // Suppressed mode behaves as if OK was pressed and returns the stored values with
            // startBroadcast set.
            if (args.SuppressPrestreamDialog)
            {
                _popupResult = DialogResult.OK;
            }
            else
            {
                // The modal dialog runs on Parent's thread with the re-enabled main window as its
                // owner. Afterwards an activate message is sent to the main window.
                ApiBase.Utility.InvokeIfRequired(Parent, new Action(() =>
                {
                    if (!mainWindow.Enabled)
                    {
                        mainWindow.Enabled = true;
                    }
                    _popupResult = popup.ShowDialog((IWin32Window)mainWindow);
                    if (mainWindow != null)
                    {
                        WinApi.SendMessage(mainWindow.Handle, WinApi.WM_ACTIVATE, (IntPtr)QuameLix.ControlLibrary.Utils.MakeDWord(1, 0), mainWindow.Handle);
                    }
                }));
            }

            // Get/set persisted parameters
            if (_popupResult == DialogResult.OK)
            {
                // Clear Profile Data
                if (args.SuppressPrestreamDialog)
                {
                    pbparams.startBroadcast = true;
                }
                else
                {
                    // Old stored values are cleared before the new ones are saved, so a field the
                    // dialog no longer sends does not linger.
                    ClearFBLiveProfileData();

                    // Update params
                    var values = HttpUtility.ParseQueryString(popup.returnParams);
                    // returnParams is a query string from the page. Each missing field becomes an
                    // empty string, except type, which stays null.
                    string title = values["title"] ?? string.Empty;
                    pbparams.title = title;
                    string description = values["description"] ?? string.Empty;
                    pbparams.description = description;
                    strTags = (pbparams.tags = values["tags"] ?? string.Empty);
                    pbparams.videogame = values["videogame"] ?? string.Empty;
                    pbparams.game_id = values["game_id"] ?? string.Empty;
                    // When the broadcast starts now, game_id is replaced by the id of the first
                    // search result whose name exactly matches the game, or null when none
                    // matches.
                    if (pbparams.startBroadcast)
                    {
                        // Always refresh game ID when broadcast starts since games ID and names can be duplicated.
                        fixGameIdAsNeeded(pbparams);
                    }

                    tags.Clear();
                    if (!string.IsNullOrEmpty(strTags))
                    {
                        tags.AddRange(strTags.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    }
                    // After the dialog the broadcaster tag is always present. For example, "x,y"
                    // becomes "x,y" plus that tag at the end.
                    if (tags.Count == 0 || !tags.Contains(QUAMELIX_BROADCASTER_CONTENT_TAG))
                    {
                        tags.Add(QUAMELIX_BROADCASTER_CONTENT_TAG);
                    }
                    pbparams.tags = string.Join(",", tags.ToArray());

                    string place = values["checkin"] ?? string.Empty;
                    pbparams.checkin = place;

                    pbparams.type = values["type"];

                    privacy = (values["privacy"] ?? string.Empty);
                    pbparams.privacy = privacy;

                    locations = (values["locations"] ?? string.Empty);
                    pbparams.locations = locations;

                    // Passing true for skipTokenData writes only the dialog fields to ProfileId2
                    // and leaves the token entries alone.
                    SaveUserData(pbparams, true);
                }
                return pbparams;
            }
            else if (_popupResult == DialogResult.Cancel)
            {
                // Cancel marks the stream args so that GetRtmp stops. Any other result returns
                // null without cancelling.
                args.Cancel = true;
            }
            return null;
        }

        /// <summary>
        /// An explicit profileId reads only that profile. Otherwise ProfileId2 wins, and ProfileId
        /// is the fallback when ProfileId2 yields null.
        /// </summary>
        private T GetProfileData<T>(string name, string profileId = null)
        {
            if (!string.IsNullOrEmpty(profileId))
            {
                return Parent.GetProfileData<T>(profileId, name);
            }
            var data = Parent.GetProfileData<T>(ProfileId2, name);
            if (data == null)
            {
                data = Parent.GetProfileData<T>(ProfileId, name);
            }
            return data;
        }

        /// <summary>
        /// Writes default to ProfileId2, so reads without a profile id see the newest value first.
        /// </summary>
        private void SetProfileData(string name, object value, string profileId = null)
        {
            if (string.IsNullOrEmpty(profileId))
            {
                profileId = ProfileId2;
            }
            Parent.SetProfileData(profileId, name, value);
        }

        /// <summary>
        /// Writing null removes each dialog field, including live support, which nothing here
        /// writes back.
        /// </summary>
        private void ClearFBLiveProfileData()
        {
            SetProfileData("fblive_title", null);
            SetProfileData("fblive_description", null);
            SetProfileData("fblive_content_tags", null);
            SetProfileData("fblive_place", null);
            SetProfileData("fblive_videogame", null);
            SetProfileData("fblive_game_id", null);
            SetProfileData("fblive_livesupport", null);
            SetProfileData("fblive_privacy", null);
            SetProfileData("fblive_included_countries", null);
        }

        /// <summary>
        /// This is called after getting the "Best Location"
        /// </summary>
        /// <param name="streamArgs">StreamArgs.</param>
        public override void OnAfterGetBestLocationAsync(ref StartStreamArgs streamArgs)
        {
            // The finally block re-enables the main menu even when the base call throws, pairing
            // with OnBeforeGetBestLocationAsync.
            try
            {
                base.OnAfterGetBestLocationAsync(ref streamArgs);
            }
            finally
            {
                if (!streamArgs.xsplitbwtest)
                {
                    Parent.Host.CallFunction2("enable-mainmenu");
                }
            }
        }

        /// <summary>
        /// Deauthorize clears Username first, so SaveUserData then writes null token, expiry and
        /// uid, erasing the stored login.
        /// </summary>
        internal void DeauthorizeAndSave()
        {
            Deauthorize();
            SaveUserData(null, false);
        }

        internal void Deauthorize()
        {
            // An empty token rather than null, so HasSavedAuthorization reports false and later
            // field reads still work.
            AccessTokenJson = new AuthToken();
            Username = null;
            UserId = null;
            CurrentUser = null;
        }

        /// <summary>
        /// Runs the external auth process with the authorization URL for the requested scopes,
        /// disposes it, and returns its saveChanges flag.
        /// </summary>
        internal bool TryAuthorizeAndSave(string scopes = null)
        {
            bool saveChanges;
            using (ExternalAuth authProc = new ExternalAuth())
            {
                authProc.DoAuthProc(this, Parent, Parent.Host, Api.GetWebServerAuthUrlForScopes(scopes), out saveChanges);
            }

            return saveChanges;
        }

        /// <summary>
        /// Stores the new token and user and copies the user id into the channel's "fb-uid" and
        /// "social-uid" settings, then saves the token data. With "fb-uid" set,
        /// LoadTokenCredentials reads from ProfileId2 afterwards.
        /// </summary>
        private void doPostAuthProc(AuthToken AccessTokenJson, FacebookUser CurrentUser)
        {
            this.AccessTokenJson = AccessTokenJson;
            this.CurrentUser = CurrentUser;
            Username = CurrentUser.name;
            UserId = CurrentUser.id;

            Channel.SetRtmpConfig("fb-uid", UserId);
            Channel.SetRtmpConfig("social-uid", UserId);

            SaveUserData();
        }

        /// <summary>
        /// Read once from configuration, with a built-in rtmps default on port 443, and kept in a
        /// static field for the rest of the process.
        /// </summary>
        internal static string DefaultRtmpServerUrl
        {
            get
            {
                if (string.IsNullOrEmpty(defaultRtmpServerUrl))
                {
                    defaultRtmpServerUrl = StaticClass.CheckConfig<string>("FACEBOOKRTMPSERVERURLDEFAULT", "facebookrtmpserverurldefault", "rtmps://live-api-s.facebook.com:443/rtmp/");
                }
                return defaultRtmpServerUrl;
            }
        }

        /// <summary>
        /// Stream key mode needs no API call and uses the default server plus the channel's key.
        /// Otherwise the values come from FbStreamDetails as filled by PostLiveVideo. API errors
        /// become ShowMessageException, which carries the service message only for
        /// FacebookApiException.
        /// </summary>
        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            rtmpUrl = null;
            streamName = null;
            if (HasSavedStreamKeyAuth(Channel))
            {
                rtmpUrl = DefaultRtmpServerUrl;
                streamName = Channel.StreamName;
            }
            else
            {
                try
                {
                    rtmpUrl = FbStreamDetails.RtmpUrl;
                    streamName = FbStreamDetails.StreamName;
                    ShareLink = FbStreamDetails.ShareLink;
                    if (Parent != null && Parent.monitor != null)
                    {
                        Parent.monitor.FacebookLiveTimeLimit = FbStreamDetails.TimeLimit;
                    }
                }
                catch (ApiBase.ApiException ex)
                {
                    string message = null;
                    if (ex is FacebookApiException)
                    {
                        message = ex.Message;
                    }
                    if (string.IsNullOrEmpty(message))
                    {
                        message = "Error getting video";
                    }
                    throw new ShowMessageException(message);
                }
            }
            // Succeeds only when both a URL and a stream name are present.
            return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
        }

        /// <summary>
        /// Created on first read so callers can set fields without a null check.
        /// </summary>
        protected StreamDetails FbStreamDetails
        {
            get
            {
                if (_fbStreamDetails == null)
                {
                    _fbStreamDetails = new StreamDetails();
                }
                return _fbStreamDetails;
            }
            set
            {
                _fbStreamDetails = value;
            }
        }

        /// <summary>
        /// Order matters: credentials are loaded first, then the dialog and PostLiveVideo fill
        /// FbStreamDetails, and only then does base.GetRtmp run.
        /// </summary>
        public override bool GetRtmp(StartStreamArgs streamArgs)
        {
            LoadTokenCredentials();
            if (!HasSavedAuthorization && !HasSavedStreamKeyAuth(Channel))
            {
                streamArgs.Exception = new ShowMessageException(Parent.GetLocalizedText("msgAuthExpiredOrInvalid"));
                return false;
            }

            bool result = true;
            bool suppressBroadcastErrorPropmt = false;

            if (!HasSavedStreamKeyAuth(Channel))
            {
                PreBroadcastParams pbparams = null;

                // The dialog only runs for real broadcasts. A null or cancelled result ends the
                // call with false.
                if (!streamArgs.xsplitbwtest)
                {
                    pbparams = ShowPreBroadcastDialog(streamArgs);
                }
                if (streamArgs.Cancel || pbparams == null)
                {
                    return false;
                }

                // The previous broadcast's video is forgotten here, so monitoring and stop
                // handling cannot act on it.
                LiveVideoId = null;
                liveVideo = null;
                isContinuous = false;

                bool isPublish = !streamArgs.xsplitbwtest;
                if (isPublish)
                {
                    try
                    {
                        // PostLiveVideo can also return false without throwing, for example when a
                        // page token is missing or when a prestream dialog only saved a video.
                        result = PostLiveVideo(streamArgs, pbparams, isPublish);
                    }
                    catch (ApiBase.ApiException ex)
                    {
                        // API errors become a visible message and set
                        // suppressBroadcastErrorPropmt, which clears the channel password below.
                        streamArgs.Exception = new ShowMessageException(ex.Message);
                        result = false;
                        suppressBroadcastErrorPropmt = true;
                    }
                }
                else
                {
                    FbStreamDetails.RtmpUrl = Channel.RtmpUrl;
                    FbStreamDetails.StreamName = Channel.StreamName;
                    FbStreamDetails.ShareLink = null;
                }
            }
            if (result && !base.GetRtmp(streamArgs))
            {
                result = false;
            }
            streamArgs.ShareLink = FbStreamDetails.ShareLink;
            // A token lost during the calls above is reported as expired, even if a URL was
            // obtained.
            if (result && !HasSavedAuthorization && !HasSavedStreamKeyAuth(Channel))
            {
                streamArgs.Exception = new ShowMessageException(Parent.GetLocalizedText("msgAuthExpiredOrInvalid"));
                result = false;
                suppressBroadcastErrorPropmt = true;
            }

            // Every failure leaves an exception on streamArgs; a blank HandledException is used
            // when none was set.
            if (!result)
            {
                if (suppressBroadcastErrorPropmt)
                {
                    streamArgs.Channel.Password = null;
                }
                if (streamArgs.Exception == null)
                    streamArgs.Exception = new HandledException("");
                return false;
            }
            return result;
        }

        /// <summary>
        /// Creates a new live video, or updates the one chosen in the dialog (pbparams.id). When
        /// the broadcast starts, it stores the ingest URL, key, share link and time limit in
        /// FbStreamDetails. When it does not start, it saves a scheduled video, updates the caches
        /// and shows a confirmation. It returns false when a needed page token is missing, or when
        /// a prestream dialog only saved a video, which also cancels the stream.
        /// </summary>
        internal bool PostLiveVideo(StartStreamArgs streamArgs, PreBroadcastParams pbparams, bool isPublish, string postAs2 = null, string postAsLabel = null)
        {
            bool success = true;
            string title = pbparams.title;
            string description = pbparams.description;
            string tags = pbparams.tags;
            string videogame = null;
            string gameid = null;
            // game_specs is a small JSON object holding the encoded game name; for example,
            // "Chess" gives {"name":"Chess"}.
            if (!string.IsNullOrEmpty(pbparams.videogame))
            {
                videogame = "{\"name\":\"" + BriviRa.Quamelix.AddinFramework.Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(pbparams.videogame)) + "\"}";

                // Refresh here iif selected a scheduled live and user hasn't chosen another game since broadcast not started.
                if (!pbparams.startBroadcast)
                {
                    // After this call game_id may be null, when no search result has exactly this
                    // name.
                    fixGameIdAsNeeded(pbparams);
                }

                gameid = pbparams.game_id;
            }
            string checkin = pbparams.checkin;
            string _rtmpConfigKey = string.IsNullOrEmpty(postAs2) ? streamArgs.Channel.GetRtmpConfig("live_video_post_as") : postAs2;

            PostOnEnum postOn;
            string userId;
            string targetId;

            // Post-as values are read the same way as in the dialog, so the token chosen below
            // matches the target whose videos were listed.
            postAs2 = ReadPostAsValues(_rtmpConfigKey, out userId, out postOn, out targetId);

            // The user token is the default. Page walls and events under another identity switch
            // to that page's token, and another user's id on a user wall is reset to the signed-in
            // user.
            LiveVideoToken = AccessTokenJson.access_token;
            if (userId != UserId)
            {
                FacebookUser User = CurrentUser;
                if (postOn == PostOnEnum.PAGE_WALL)
                {
                    string pageToken = User.GetTokenFromPageId(userId);
                    if (string.IsNullOrEmpty(pageToken))
                    {
                        return false;
                    }
                    LiveVideoToken = pageToken;
                }
                else if (postOn == PostOnEnum.USER_WALL)
                {
                    userId = targetId = UserId; // reset to valid value
                    postAs2 = string.Format("{0}|{1}", userId, targetId);
                    streamArgs.Channel.SetRtmpConfig("live_video_post_as", string.Format("{0}|{1}", postAs2, (int)postOn));
                }
                else if (postOn == PostOnEnum.EVENT)
                {
                    string pageToken = User.GetTokenFromPageId(userId);
                    if (string.IsNullOrEmpty(pageToken))
                    {
                        return false;
                    }
                    LiveVideoToken = pageToken;
                }
            }
            var privacy = pbparams.privacy;
            string latitude = null;
            string longitude = null;
            string radius = null;
            string locations = null;
            // Country targeting is only sent for page posts.
            if (postOn == PostOnEnum.PAGE_WALL)
            {
                locations = pbparams.locations;
            }

            // A non-empty id means an existing video was picked in the dialog and is updated in
            // place; an empty id creates a new one.
            LiveVideoId = pbparams.id;
            if (!string.IsNullOrEmpty(LiveVideoId))
            {
                var isScheduled = pbparams.type == "scheduled";
                var update = default(FacebookUpdateAction);
                // The dictionary form is used only when saving a scheduled video with a custom
                // cover image, because the cover travels inside event_params as JSON. Every other
                // update builds a query string by hand.
                if (pbparams.saveLiveVideo && isScheduled && !string.IsNullOrEmpty(pbparams.customProfileImage))
                {
                    var liveVideoParams = new Dictionary<string, object>()
                                        {
                                            { "privacy", "{\"value\":\"" + privacy + "\"}" },
                                        };
                    if (!string.IsNullOrEmpty(title))
                    {
                        liveVideoParams["title"] = title;
                    }
                    if (!string.IsNullOrEmpty(description))
                    {
                        liveVideoParams["description"] = description;
                    }
                    if (!string.IsNullOrEmpty(checkin))
                    {
                        liveVideoParams["place"] = checkin;
                    }
                    liveVideoParams["stream_type"] = "REGULAR";
                    if (!string.IsNullOrEmpty(tags))
                    {
                        // content_tags is sent as a JSON array of the comma list; for example,
                        // "1,2" becomes [1,2].
                        liveVideoParams["content_tags"] = "[" + tags + "]";
                    }
                    if (!string.IsNullOrEmpty(videogame))
                    {
                        liveVideoParams["game_specs"] = videogame;
                    }
                    if (!string.IsNullOrEmpty(gameid))
                    {
                        liveVideoParams["game_id"] = gameid;
                    }

                    if (pbparams.selectedLive != null)
                    {
                        // Targeting is added only for a selected video whose status ends in
                        // UNPUBLISHED, and only when countries are set. For v2.7, locations
                        // "US,GB" become "countries":["US","GB"]; for 2.8 and later they become
                        // "geo_locations":{"countries":["US","GB"]}. Any other version gets an
                        // empty {}.
                        if ((pbparams.selectedLive.status ?? "").EndsWith("UNPUBLISHED") && !string.IsNullOrEmpty(locations))
                        {
                            StringBuilder tsb = new StringBuilder();
                            if (!string.IsNullOrEmpty(locations))
                            {
                                // "countries": ["US","GB","JP"]
                                if (Api.FacebookVersion == "v2.7")
                                {
                                    tsb.AppendFormat("{0}\"countries\":[\"{1}\"]", tsb.Length > 0 ? "," : string.Empty, locations.Replace(",", "\",\""));
                                }
                                else if (Api.FacebookVersionNumber >= new Version(2, 8))
                                {
                                    tsb.AppendFormat("{0}\"geo_locations\":{{\"countries\":[\"{1}\"]}}", tsb.Length > 0 ? "," : string.Empty, locations.Replace(",", "\",\""));
                                }
                            }
                            liveVideoParams["targeting"] = "{" + tsb.ToString() + "}";
                        }
                    }

                    Dictionary<string, string> eventParams = new Dictionary<string, string>();
                    // A planned start time makes the save unpublished, and an empty description is
                    // replaced by the URL-encoded title.
                    if (pbparams.planned_start_time != null)
                    {
                        eventParams["start_time"] = pbparams.planned_start_time.Value.ToString();
                        liveVideoParams["status"] = "UNPUBLISHED";
                        if (string.IsNullOrEmpty(description))
                        {
                            liveVideoParams["description"] = UrlEncode(title);
                        }
                    }
                    eventParams["cover"] = pbparams.customProfileImage;
                    liveVideoParams["event_params"] = BriviRa.Quamelix.AddinFramework.Utils.ToJson(eventParams);
                    // ToQueryString turns the dictionary into the update parameters, and the id
                    // returned by the update is used to read the video back.
                    update = Api.UpdateFacebookObject(LiveVideoToken, LiveVideoId, ApiBase.Utility.ToQueryString(liveVideoParams));
                }
                else
                {
                    // In this form only title and description are URL-encoded; place, tags,
                    // privacy and game values go in as given. When starting, manual mode is
                    // checked before LIVE_NOW, so a manual-mode video never gets the LIVE_NOW
                    // status.
                    StringBuilder updateFilterScb = new StringBuilder();
                    updateFilterScb.AppendFormat("&title={0}", UrlEncode(title, Encoding.UTF8));
                    updateFilterScb.AppendFormat("&place={0}", checkin);
                    updateFilterScb.AppendFormat("&content_tags={0}", tags);
                    updateFilterScb.AppendFormat("&privacy={{\"value\":\"{0}\"}}", privacy);
                    if (pbparams.startBroadcast)
                    {
                        if (pbparams.isManualMode)
                        {
                            updateFilterScb.Append("&is_manual_mode=true");
                        }
                        else if (pbparams.isLiveNow)
                        {
                            updateFilterScb.Append("&status=LIVE_NOW");
                        }
                    }
                    if (isContinuous)
                    {
                        updateFilterScb.AppendFormat("&stream_type={0}", "REGULAR");
                    }
                    // Scheduled saves add the start time and UNPUBLISHED status, and an empty
                    // description falls back to the title.
                    if (isScheduled && pbparams.planned_start_time != null)
                    {
                        updateFilterScb.AppendFormat("&event_params={{start_time:{0}}}", pbparams.planned_start_time.Value);
                        updateFilterScb.AppendFormat("&status={0}", "UNPUBLISHED");
                        if (string.IsNullOrEmpty(description))
                        {
                            description = title;
                        }
                    }
                    updateFilterScb.AppendFormat("&description={0}", UrlEncode(description, Encoding.UTF8));
                    if (!string.IsNullOrEmpty(videogame))
                    {
                        updateFilterScb.AppendFormat("&game_specs={0}", videogame);
                    }
                    if (!string.IsNullOrEmpty(gameid))
                    {
                        updateFilterScb.AppendFormat("&game_id={0}", gameid);
                    }
                    update = Api.UpdateFacebookObject(LiveVideoToken, LiveVideoId, updateFilterScb.ToString());
                }

                // The video is read back with the page or user token. GetLiveVideo may return the
                // cached object when its id matches and no refresh is forced.
                liveVideo = GetLiveVideo(update.id, false, LiveVideoToken);

                if (pbparams.startBroadcast)
                {
                    SetPlaceOfVideo(liveVideo, checkin, LiveVideoToken);

                    string separator = "/rtmp/";

                    // The stream URL, the secure one when UseRtmps is set, is split at "/rtmp/".
                    // The part before it, with "/rtmp/" appended back, becomes the server URL, and
                    // the rest becomes the stream key. Any other number of parts leaves
                    // FbStreamDetails unchanged.
                    string[] p = (UseRtmps ? liveVideo.secure_stream_url : liveVideo.stream_url).Split(new string[] { separator }, StringSplitOptions.None);
                    if (p.Length == 2)
                    {
                        FbStreamDetails.RtmpUrl = p[0] + separator;
                        FbStreamDetails.StreamName = p[1];
                        FbStreamDetails.ShareLink = "https://www.facebook.com" + liveVideo.permalink_url;
                        // Manual-mode videos have no time limit, so int.MaxValue is stored;
                        // otherwise the seconds left at this moment are stored.
                        FbStreamDetails.TimeLimit = liveVideo.is_manual_mode
                            ? int.MaxValue
                            : (int)(liveVideo.seconds_left);
                    }
                    ApiBase.Utility.WriteToDebugView(string.Format("liveVideo.id={0}, seconds_left={1}", liveVideo.id, liveVideo.seconds_left));
                }
                else
                {
                    // A save from the prestream dialog must not start a stream, so the stream is
                    // cancelled and false is returned.
                    if (pbparams.mode == "prestream")
                    {
                        streamArgs.Cancel = true;
                        success = false;
                    }

                    // The saved video replaces the entry with the same id in both caches, or is
                    // appended, so reopening the dialog shows it without a new request.
                    LiveVideos liveVideosObj = cachedLiveVideos.ContainsKey(postAs2) ? cachedLiveVideos[postAs2] : null;
                    if (liveVideosObj == null)
                    {
                        cachedLiveVideos[postAs2] = liveVideosObj = new LiveVideos() { data = new List<LiveVideo>() { liveVideo } };
                        cachedLiveVideoList[postAs2 + pbparams.mode] = new List<LiveVideo>(liveVideosObj.data);
                    }
                    else
                    {
                        int index = liveVideosObj.data.FindIndex(v => v.id == liveVideo.id);
                        if (index >= 0)
                        {
                            liveVideosObj.data[index] = liveVideo;
                        }
                        else
                        {
                            liveVideosObj.data.Add(liveVideo);
                        }
                        List<LiveVideo> list = cachedLiveVideoList.ContainsKey(postAs2 + pbparams.mode) ? cachedLiveVideoList[postAs2 + pbparams.mode] : null;
                        if (list == null)
                        {
                            cachedLiveVideoList[postAs2 + pbparams.mode] = list = new List<LiveVideo>() { liveVideo };
                        }
                        else
                        {
                            index = list.FindIndex(v => v.id == liveVideo.id);
                            if (index >= 0)
                            {
                                list[index] = liveVideo;
                            }
                            else
                            {
                                list.Add(liveVideo);
                            }
                        }
                    }

                    // Ampersands in the channel name are doubled so the message box title shows
                    // them literally. BeginInvoke means this method does not wait for the box to
                    // close.
                    Form mainWindow = Parent.Host.CallFunction2("getmainform") as Form;
                    string titleText = string.IsNullOrEmpty(postAsLabel) ? streamArgs.Channel.DisplayName.Replace("&", "&&") : string.Format("{0} - {1}", Parent.GetMenuName(), postAsLabel);
                    ApiBase.Utility.BeginInvokeIfRequired(Parent, new Action(() => // Use begin invoke to gain visibility of error (messagebox) origin.
                    {
                        frmMessageBox.Show(mainWindow, Parent.GetLocalizedText("msgScheduledLiveUpdated"), titleText, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }));
                }
            }
            else
            {
                // Fill creates the video and returns it through liveVideo; its id is kept for
                // monitoring and for ending the stream.
                FbStreamDetails.Fill(LiveVideoToken, targetId, isPublish, title, description, privacy, "REGULAR", latitude, longitude, radius, locations, tags, checkin, UseRtmps, videogame, gameid, out liveVideo, pbparams.planned_start_time, pbparams.customProfileImage);
                LiveVideoId = liveVideo.id;
                SetPlaceOfVideo(liveVideo, checkin, LiveVideoToken);
                // An UNPUBLISHED result means a scheduled video was created rather than a live
                // one. It is appended to both caches and the user is told; in prestream mode the
                // stream is cancelled.
                if (liveVideo.status == "UNPUBLISHED")
                {
                    if (pbparams.mode == "prestream")
                    {
                        streamArgs.Cancel = true;
                        success = false;
                    }
                    LiveVideos liveVideosObj = cachedLiveVideos.ContainsKey(postAs2) ? cachedLiveVideos[postAs2] : null;
                    if (liveVideosObj == null)
                    {
                        cachedLiveVideos[postAs2] = liveVideosObj = new LiveVideos() { data = new List<LiveVideo>() { liveVideo } };
                        cachedLiveVideoList[postAs2 + pbparams.mode] = new List<LiveVideo>(liveVideosObj.data);
                    }
                    else
                    {
                        liveVideosObj.data.Add(liveVideo);
                        List<LiveVideo> list = cachedLiveVideoList.ContainsKey(postAs2 + pbparams.mode) ? cachedLiveVideoList[postAs2 + pbparams.mode] : null;
                        if (list == null)
                        {
                            cachedLiveVideoList[postAs2 + pbparams.mode] = list = new List<LiveVideo>() { liveVideo };
                        }
                        else
                        {
                            list.Add(liveVideo);
                        }
                    }
                    Form mainWindow = Parent.Host.CallFunction2("getmainform") as Form;
                    string titleText = string.IsNullOrEmpty(postAsLabel) ? streamArgs.Channel.DisplayName.Replace("&", "&&") : string.Format("{0} - {1}", Parent.GetMenuName(), postAsLabel);
                    ApiBase.Utility.BeginInvokeIfRequired(Parent, new Action(() => // Use begin invoke to gain visibility of error (messagebox) origin.
                    {
                        frmMessageBox.Show(mainWindow, Parent.GetLocalizedText("msgScheduledLiveCreated"), titleText, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }));
                }
            }
            return success;
        }

        /// <summary>
        /// An empty game clears the id. Otherwise the game search, cached by name, sets game_id to
        /// the key of the first entry whose name equals the game, or null if none does. If the
        /// search throws, the callback never runs and game_id keeps its old value.
        /// </summary>
        private void fixGameIdAsNeeded(PreBroadcastParams pbparams)
        {
            if (string.IsNullOrEmpty(pbparams.videogame))
            {
                pbparams.game_id = null;
            }
            else
            {
                GameTagLookup(pbparams.videogame, dic =>
                {
                    pbparams.game_id = dic.FirstOrDefault(kvp => kvp.Value.Equals(pbparams.videogame)).Key;
                });
            }
        }

        /// <summary>
        /// Does nothing without a place id. The name is looked up by id, with the given token, only
        /// when the video does not already carry one; a failed lookup leaves the name empty.
        /// </summary>
        private void SetPlaceOfVideo(LiveVideo liveVideo, string placeId, string token = null)
        {
            if (string.IsNullOrEmpty(placeId))
            {
                return;
            }

            liveVideo.SetPlace(placeId);
            if (string.IsNullOrEmpty(liveVideo.video.place.name))
            {
                FacebookSearchResult result = SearchById(placeId, "checkin", token);

                if (result != null)
                {
                    liveVideo.video.place.name = result.name;
                }
            }
        }

        /// <summary>
        /// Nothing is loaded without a Username. When the channel has an "fb-uid" setting, that id
        /// is used and the token comes from ProfileId2; otherwise uid, token and expiry come from
        /// ProfileId. siTokenDetails is rebuilt only when a user id results.
        /// </summary>
        internal void LoadTokenCredentials()
        {
            if (string.IsNullOrEmpty(Username))
            {
                return;
            }
            else
            {
                ApiBase.Utility.WriteToDebugView(string.Format("Loading {0} profile for user: {1}", FacebookLiveProps.ServiceName, Username));
            }

            string uid = Channel.GetRtmpConfig("fb-uid");
            if (string.IsNullOrEmpty(uid))
            {
                UserId = GetProfileData<string>("uid", ProfileId);
                AccessTokenJson.access_token = GetProfileData<string>("access_token", ProfileId);
                AccessTokenJson.expires_in = GetProfileData<int>("expires_in", ProfileId);
            }
            else
            {
                UserId = uid;
                AccessTokenJson.access_token = GetProfileData<string>("access_token", ProfileId2);
                AccessTokenJson.expires_in = GetProfileData<int>("expires_in", ProfileId2);
            }

            if (!string.IsNullOrEmpty(UserId))
            {
                siTokenDetails = new BriviRa.Quamelix.AddinFramework.Classes.SocialInfo();
                siTokenDetails.token = AccessTokenJson.access_token;
                siTokenDetails.expires_in = AccessTokenJson.expires_in;
                siTokenDetails.id = UserId;
            }
        }

        /// <summary>
        /// With Username empty, the token entries are written as null, which erases them; that is
        /// how DeauthorizeAndSave clears a login. Dialog values are written only when pbparams is
        /// given, and game fields only when the video game tag is enabled.
        /// </summary>
        internal void SaveUserData(PreBroadcastParams pbparams = null, bool skipTokenData = false)
        {
            if (!skipTokenData)
            {
                object access_token = null;
                object expires_in = null;
                object uid = null;
                if (!string.IsNullOrEmpty(Username))
                {
                    access_token = AccessTokenJson.access_token;
                    expires_in = AccessTokenJson.expires_in;
                    uid = UserId;
                }

                ApiBase.Utility.WriteToDebugView(string.Format("Saving {0} profile for user: {1}", FacebookLiveProps.ServiceName, Username));
                SetProfileData("access_token", access_token);
                SetProfileData("expires_in", expires_in);
                SetProfileData("uid", uid);
            }

            if (pbparams != null)
            {
                SetProfileData("fblive_title", pbparams.title);
                SetProfileData("fblive_description", pbparams.description);
                SetProfileData("fblive_content_tags", pbparams.tags);
                SetProfileData("fblive_place", pbparams.checkin);
                if (FacebookLiveProps.ShowVideoGameTag)
                {
                    SetProfileData("fblive_videogame", pbparams.videogame);
                    SetProfileData("fblive_game_id", pbparams.game_id);
                }
                SetProfileData("fblive_privacy", pbparams.privacy);
                SetProfileData("fblive_included_countries", pbparams.locations);
            }
        }

        /// <summary>
        /// Polls the current live video for viewers, seconds left and status. Without a stored
        /// token it returns true with zero viewers and int.MaxValue seconds. It returns false when
        /// the token or video id is missing or the video cannot be read.
        /// </summary>
        internal bool UpdateMonitor(out int viewers, out int secondsLeft, out string status, out string adBreakStatus)
        {
            viewers = 0;
            secondsLeft = int.MaxValue;
            status = null;
            adBreakStatus = null;
            if (!HasSavedAuthorization)
            {
                return true;
            }

            bool success = false;
            var token = LiveVideoToken ?? (AccessTokenJson == null ? null : AccessTokenJson.access_token);
            if (!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(LiveVideoId))
            {
                // The read is forced, and the fresh object replaces liveVideo so later cached
                // reads use it.
                LiveVideo video = liveVideo = GetLiveVideo(LiveVideoId, true, token);
                if (video != null)
                {
                    viewers = video.live_views;
                    secondsLeft = video.is_manual_mode ? int.MaxValue : video.seconds_left;
                    status = video.status;

                    if (Parent.SupportsAds)
                    {
                        string reason = null;
                        FacebookAdBreakConfig config;
                        // Ad status is touched only when the service returns ad break data. When
                        // breaks are not enabled, the onboarding notice is shown once if
                        // onboarding is possible; otherwise the status text is cleared and the
                        // state resets to NOT_READY.
                        if (AdBreakExists(out config, out reason))
                        {
                            BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(string.Format("Ad Break Reason: {0}, AdStatus: {1}", reason, AdStatus));
                            if (config.is_enabled)
                            {
                                // With no failure reason, NOT_READY becomes READY. READY and
                                // PREPARED then refresh the status text and restart the countdown
                                // display at one monitor interval in seconds; for example, 10000
                                // ms gives 10. Other states are left to the timers in ShowAds.
                                if (reason == "NONE")
                                {
                                    if (AdStatus == AdBreakStatus.NOT_READY)
                                    {
                                        AdStatus = AdBreakStatus.READY;
                                    }
                                    if (AdStatus == AdBreakStatus.READY)
                                    {
                                        Parent.monitor?.SetProperty<string>("PropAdsStatus", !string.IsNullOrEmpty(AdBreakHotkeyString) ? string.Format(Parent.GetLocalizedText("msgAdBreakReady"), AdBreakHotkeyString) : Parent.GetLocalizedText("msgAdBreakReadyNoHotkey"));
                                        Parent.monitor?.Properties.SetIntegerProperty("PropAdsStatusCountdown", Parent.monitor.Interval / 1000);
                                        Parent.monitor?.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);
                                    }
                                    else if (AdStatus == AdBreakStatus.PREPARED)
                                    {
                                        Parent.monitor?.SetProperty<string>("PropAdsStatus", string.IsNullOrEmpty(AdBreakHotkeyString) ? Parent.GetLocalizedText("msgAdBreakPreparedNoHotkey") : string.Format(Parent.GetLocalizedText("msgAdBreakPrepared"), AdBreakHotkeyString));
                                        Parent.monitor?.Properties.SetIntegerProperty("PropAdsStatusCountdown", Parent.monitor.Interval / 1000);
                                        Parent.monitor?.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);
                                    }
                                }
                            }
                            else
                            {
                                if (config.is_eligible_to_onboard && !AdBreakOnboardRequiredFlag)
                                {
                                    ShowGrowl(string.Format(Parent.GetLocalizedText("msgAdBreakFailNotOnboard"), Channel.DisplayName, config.onboarding_url, config.guide_url), Parent.GetLocalizedText("msgAdBreakOnboardRequiredTitle"), "info");
                                    AdBreakOnboardRequiredFlag = true;
                                }
                                else
                                {
                                    Parent.monitor.SetProperty<string>("PropAdsStatus", string.Empty);
                                    AdStatus = AdBreakStatus.NOT_READY;
                                }
                            }
                        }
                    }
                    success = true;
                }
            }
            ApiBase.Utility.WriteToDebugView(string.Format("liveVideo.id={0}, seconds_left={1}", LiveVideoId, secondsLeft), "fb mon");
            return success;
        }

        /// <summary>
        /// Ends the live video on the service after the local stream stops. This happens only when
        /// a token and a video are known, the monitor has not set StopStream, and a forced read
        /// shows status LIVE. Errors are only logged.
        /// </summary>
        public override void OnAfterStreamStop(StartStreamArgs streamArgs)
        {
            base.OnAfterStreamStop(streamArgs);
            var token = LiveVideoToken ?? (AccessTokenJson == null ? null : AccessTokenJson.access_token);
            if (string.IsNullOrEmpty(token))
            {
                return;
            }
            if (liveVideo == null && string.IsNullOrEmpty(LiveVideoId))
            {
                return;
            }

            var monitor = Parent.monitor;
            if (monitor != null && monitor.StopStream)
            {
                return;
            }

            try
            {
                liveVideo = GetLiveVideo(LiveVideoId, true, token);
                if (liveVideo != null && liveVideo.status == "LIVE")
                {
                    Api.UpdateFacebookObject(token, LiveVideoId, "&end_live_video=true");
                }
            }
            catch (Exception ex)
            {
                BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(ex.ToString(), "devdebug");
            }
        }
        #endregion

        #region Search methods

        /// <summary>
        /// Any failure returns null.
        /// </summary>
        protected internal FacebookCountries CountryLookup(string q)
        {
            try
            {
                return Api.GetCountriesBySearch(AccessTokenJson.access_token, q);
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Results are cached by query, including empty ones, and each returned item is also stored
        /// by id for SearchById. A failed request returns null and caches nothing.
        /// </summary>
        protected internal FacebookSearchResults ContentTagLookup(string q)
        {
            FacebookSearchResults cached;
            if (!cachedSearchTags.TryGetValue(q, out cached))
            {
                cached = null;
            }
            if (cached == null)
            {
                try
                {
                    cachedSearchTags[q] = cached = Api.GetSearchResults(AccessTokenJson.access_token, "adinterest", HttpUtility.UrlEncode(q));
                    if (cached.data != null && cached.data.Count > 0)
                    {
                        foreach (FacebookSearchResult r in cached.data)
                        {
                            cachedSearchIds[r.id] = r;
                        }
                    }
                }
                catch (Exception ex)
                {
                    cached = null;
                    BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(ex.ToString(), "devdebug");
                }
            }
            return cached;
        }

        /// <summary>
        /// Versions after 2.11 use the place search and keep the page of each hit; an empty result
        /// there is not cached and the method returns null. Earlier versions use the generic search
        /// with type "place". Every hit is also stored by id for SearchById.
        /// </summary>
        protected internal FacebookSearchResults PlaceTagLookup(string q)
        {
            FacebookSearchResults cached;
            if (!cachedSearchPlaces.TryGetValue(q, out cached))
            {
                cached = null;
            }
            if (cached == null)
            {
                try
                {
                    if (Api.FacebookVersionNumber > new Version(2, 11))
                    {
                        FacebookPlaceSearchResults results = Api.GetPlaceSearchResults(AccessTokenJson.access_token, HttpUtility.UrlEncode(q));
                        if (results.data != null && results.data.Count > 0)
                        {
                            var list = results.data.Select(p => p.page);
                            cached = new FacebookSearchResults();
                            cached.data = new List<FacebookSearchResult>();
                            cached.data.AddRange(list);
                            cachedSearchPlaces[q] = cached;
                        }
                    }
                    else
                    {
                        cachedSearchPlaces[q] = cached = Api.GetSearchResults(AccessTokenJson.access_token, "place", HttpUtility.UrlEncode(q));
                    }
                    if (cached.data != null && cached.data.Count > 0)
                    {
                        foreach (FacebookSearchResult r in cached.data)
                        {
                            cachedSearchIds[r.id] = r;
                        }
                    }
                }
                catch (Exception ex)
                {
                    cached = null;
                    BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(ex.ToString(), "devdebug");
                }
            }
            return cached;
        }

        /// <summary>
        /// Returns null when the query has not been looked up yet.
        /// </summary>
        internal IDictionary<string, string> GetGameSearchResultFromCache(string q)
        {
            IDictionary<string, string> cached;
            string key = q;
            if (!cachedSearchGames.TryGetValue(key, out cached))
            {
                cached = null;
            }
            return cached;
        }

        /// <summary>
        /// The callback runs synchronously, either with cached results or after a fresh search
        /// whose id-to-name dictionary is first cached under the query. On any error, including
        /// duplicate ids in the results, the callback is not called at all.
        /// </summary>
        protected internal void GameTagLookup(string q, Action<IDictionary<string, string>> onGetResults)
        {
            string key = q;
            IDictionary<string, string> cached = GetGameSearchResultFromCache(q);
            if (cached == null)
            {
                Action<IDictionary<string, string>> action = delegate (IDictionary<string, string> dic)
                {
                    cachedSearchGames[key] = dic;
                    onGetResults(dic);
                };
                try
                {
                    FacebookSearchResults results = Api.GetSearchResults(AccessTokenJson.access_token, "game", HttpUtility.UrlEncode(q));
                    cached = results.data.ToDictionary(k => k.id, v => v.name);
                    action(cached);
                }
                catch (Exception ex)
                {
                    BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(ex.ToString(), "devdebug");
                }
            }
            else
            {
                onGetResults(cached);
            }
        }

        /// <summary>
        /// Any existing cache entry, even a null one, ends the lookup. A "does not exist" error
        /// stores null so that id is never requested again, while other errors are logged and the
        /// id is retried on the next call.
        /// </summary>
        protected internal FacebookSearchResult SearchById(string id, string type = null, string token = null)
        {
            FacebookSearchResult cached;
            if (!cachedSearchIds.TryGetValue(id, out cached) && cached == null)
            {
                try
                {
                    cachedSearchIds.Add(id, cached = Api.GetSearchResultsById(token ?? AccessTokenJson.access_token, id, type));
                }
                catch (ApiBase.ApiException fapiEx)
                {
                    // The message is matched literally, with the id in single quotes, such as
                    // Object with ID '42' does not exist.
                    if (!string.IsNullOrEmpty(fapiEx.Message) && fapiEx.Message.Contains(string.Format("Object with ID '{0}' does not exist", id)))
                    {
                        cachedSearchIds.Add(id, cached);
                    }
                    cached = null;
                    BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(fapiEx.ToString(), "devdebug");
                }
                catch (Exception ex)
                {
                    cached = null;
                    BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(ex.ToString(), "devdebug");
                }
            }
            return cached;
        }

        /// <summary>
        /// Returns the cached liveVideo when it has the same id and forceGet is false. When a
        /// request fails, the cached object is still returned if its id matches, otherwise null.
        /// The first WebExceptionEx in the inner exception chain is logged with its status and URL.
        /// </summary>
        protected internal LiveVideo GetLiveVideo(string id, bool forceGet = false, string token = null)
        {
            if (liveVideo == null || liveVideo.id != id || forceGet)
            {
                try
                {
                    return Api.GetLiveVideo(token ?? AccessTokenJson.access_token, id);
                }
                catch (Exception ex)
                {
                    Exception innerEx = ex.InnerException;
                    while (innerEx != null)
                    {
                        WebExceptionEx webExEx = innerEx as WebExceptionEx;
                        if (webExEx != null)
                        {
                            WebExceptionStatus status = webExEx.Status;
                            ApiBase.Utility.WriteToDebugView(string.Format("WebException encountered (Status={0}, Url={1})", status, webExEx.Url));
                            break;
                        }
                        innerEx = innerEx.InnerException;
                    }
                    if (liveVideo == null || liveVideo.id != id)
                    {
                        return null;
                    }
                }
            }
            ApiBase.Utility.WriteToDebugView("Reusing cached video object.");
            return liveVideo;
        }
        #endregion


        /// <summary>
        /// Fetched lazily once a token exists, and kept until Deauthorize or doPostAuthProc
        /// replaces it. A failed fetch is logged and tried again on the next read.
        /// </summary>
        protected internal FacebookUser CurrentUser
        {
            get
            {
                if (currentUser == null && HasSavedAuthorization)
                {
                    try
                    {
                        currentUser = Api.GetUser(UserId, AccessTokenJson.access_token, true);
                    }
                    catch (Exception ex)
                    {
                        BriviRa.Quamelix.AddinFramework.Utils.LogException(ex, string.Format("Failed to get FB user {0}", UserId), null, null);
                    }
                }
                return currentUser;
            }
            set
            {
                currentUser = value;
            }
        }

        /// <summary>
        /// Each row of FacebookLiveProps.ResList holds [0] an fps key into ResListByFps, [1] and
        /// [2] dimensions whose product is compared with width times height, and [3] suggested, [4]
        /// maximum and [5] minimum bitrates. Rows are scanned from last to first. The first row
        /// whose area fits (row 0 always fits) and whose fps requirement closestFps meets is used
        /// and returned in ares. The audio rate is subtracted from each bitrate figure.
        /// </summary>
        internal static decimal GetNewMaxBitrate(int width, int height, decimal maxBitrate, decimal kbitAudioRateRounded, bool getSuggested, bool getMinimum, decimal closestFps, out int[] ares)
        {
            decimal value = maxBitrate;
            int[][] resArray = FacebookLiveProps.ResList.Select(a => a.ToArray()).ToArray();
            ares = new int[FacebookLiveProps.ResList[0].Count];
            int mw = width * height;
            int len = resArray.Length;
            for (int i = len - 1; i >= 0; i--)
            {
                int[] res = resArray[i];
                int rowPixels = res[2] * res[1];
                if (mw >= rowPixels || i == 0)
                {
                    // Extra condition: Cannot set fps higher than what it's capable of.
                    if (closestFps < FacebookLiveProps.ResListByFps[res[0]])
                        continue;
                    // getSuggested wins over getMinimum; otherwise maxBitrate is clamped into the
                    // row's range. For example, with audio 128, row maximum 4000 and row minimum
                    // 1000, a request of 6000 gives 3872, a request of 500 gives 872, and 2000
                    // stays 2000. If no row qualifies, maxBitrate is returned and ares stays all
                    // zeros.
                    if (getSuggested)
                    {
                        value = res[3] - kbitAudioRateRounded;
                    }
                    else if (getMinimum)
                    {
                        value = res[5] - kbitAudioRateRounded;
                    }
                    else if (maxBitrate > res[4] - kbitAudioRateRounded)
                    {
                        value = res[4] - kbitAudioRateRounded;
                    }
                    else if (maxBitrate < (res[5] - kbitAudioRateRounded))
                    {
                        value = res[5] - kbitAudioRateRounded;
                    }
                    ares = res;
                    break;
                }
                else
                {
                    continue;
                }
            }
            return value;
        }

        /// <summary>
        /// Any error, including a failed request, returns false.
        /// </summary>
        internal bool DeleteLiveVideo(string id)
        {
            bool success = false;
            try
            {
                success = Api.DeleteFacebookObject(AccessTokenJson.access_token, id, "live video");
            }
            catch { }
            return success;
        }

        /// <summary>
        /// Splits "userId|target|postOn". A third part of "1" or "5" means an event; any other
        /// third part goes through Enum.TryParse, which accepts member names and numbers. If that
        /// parse fails, postOn is reset to the enum default. When no third part was parsed and both
        /// ids are present, the kind is worked out from the user's pages, groups and events; a lone
        /// id keeps USER_WALL. The returned key is always "userId|target"; for example, "12|34|3"
        /// gives "12|34".
        /// </summary>
        internal string ReadPostAsValues(string postAs, out string userId, out PostOnEnum postOn, out string target)
        {
            string tag2 = null;
            string[] postAsParts = postAs.Split('|');
            userId = postAsParts.Length > 0 ? postAsParts[0] : "";
            target = postAsParts.Length > 1 ? postAsParts[1] : "";
            tag2 = userId + "|" + target;
            postOn = PostOnEnum.USER_WALL;
            bool readFromTarget = !string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(target);
            if (postAsParts.Length > 2)
            {
                if (postAsParts[2] == "1" || postAsParts[2] == "5")
                {
                    postOn = PostOnEnum.EVENT;
                    readFromTarget = false;
                }
                else if (Enum.TryParse(postAsParts[2], out postOn))
                {
                    readFromTarget = false;
                }
            }
            if (readFromTarget)
            {
                postOn = ReadPostOnFromTargetValue(userId, target);
            }
            return tag2;
        }

        /// <summary>
        /// A target equal to the signed-in user's id means their own wall. For the user's own
        /// identity, the target is checked against the user's events, then groups, then events of
        /// pages they manage. For a page identity, it is checked against the pages themselves (page
        /// wall), then page events. UNKNONWN is returned when nothing matches or no user is
        /// available.
        /// </summary>
        internal PostOnEnum ReadPostOnFromTargetValue(string identity, string target)
        {
            PostOnEnum postOn = PostOnEnum.UNKNONWN;
            FacebookUser User = CurrentUser;
            if (User != null)
            {
                if (identity == UserId)
                {
                    if (target == UserId)
                    {
                        postOn = PostOnEnum.USER_WALL;
                    }
                    else
                    {
                        if (User.events != null)
                        {
                            FacebookEvent matchingEvent = User.events.data.Find(e => e.id == target);
                            if (matchingEvent != null)
                            {
                                // An event in the user's own list counts unless it is page owned
                                // and has no parent group. Such events are left to the later check
                                // through the pages' event lists.
                                if (!matchingEvent.is_page_owned && matchingEvent.parent_group == null)
                                {
                                    postOn = PostOnEnum.EVENT;
                                }
                                else if (matchingEvent.parent_group != null)
                                {
                                    postOn = PostOnEnum.EVENT;
                                }
                            }
                        }

                        if (postOn == PostOnEnum.UNKNONWN)
                        {
                            if (User.groups != null && User.groups.data.Find(g => g.id == target) != null)
                            {
                                postOn = PostOnEnum.GROUP_WALL;
                            }

                            if (postOn == PostOnEnum.UNKNONWN)
                            {
                                if (User.accounts.data.Find(a => a.events != null && a.events.data.Find(e => e.id == target) != null) != null)
                                {
                                    postOn = PostOnEnum.EVENT;
                                }
                            }
                        }
                    }
                }
                else if (User.accounts != null && User.accounts.data != null && User.accounts.data.Count > 0)
                {
                    if (User.accounts.data.Find(account => account.id == target) != null)
                    {
                        postOn = PostOnEnum.PAGE_WALL;
                    }

                    if (postOn == PostOnEnum.UNKNONWN)
                    {
                        if (User.accounts.data.Find(a => a.events != null && a.events.data.Find(e => e.id == target) != null) != null)
                        {
                            postOn = PostOnEnum.EVENT;
                        }
                    }
                }
            }
            return postOn;
        }

        /// <summary>
        /// Uses the current broadcast's token and video id; any failure gives null.
        /// </summary>
        internal FacebookAdBreak GetAdBreak()
        {
            try
            {
                return GetAdBreak(LiveVideoToken, LiveVideoId);
            }
            catch (Exception) { return null; }
        }

        internal FacebookAdBreak GetAdBreak(string pageToken, string id)
        {
            try
            {
                return Api.GetAdBreak(pageToken, id);
            }
            catch (Exception) { return null; }
        }

        internal bool PostAdBreakIntent()
        {
            try
            {
                return PostAdBreakIntent(LiveVideoToken, LiveVideoId);
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// The request counts as accepted only when the returned id equals LiveVideoId, the current
        /// broadcast, whatever id was passed in.
        /// </summary>
        internal bool PostAdBreakIntent(string accessToken, string id)
        {
            var adBreakIntentParams = "&ad_break_intent=true";
            FacebookUpdateAction action = Api.UpdateFacebookObject(accessToken, id, adBreakIntentParams);
            return (action != null && action.id == LiveVideoId);
        }

        /// <summary>
        /// The offset is the StreamDuration string, and the pause flag is written as True or False.
        /// Success is judged by the returned id, as in PostAdBreakIntent.
        /// </summary>
        internal bool PostAdBreak(string accessToken, string id, bool isStreamPaused)
        {

            var adParams = string.Format("&ad_break_time_offset={0}&ad_break_encoder_drops_live_stream={1}", StreamDuration, isStreamPaused);
            FacebookUpdateAction action = Api.UpdateFacebookObject(accessToken, id, adParams);


            return (action != null && action.id == LiveVideoId);
        }

        internal void ShowGrowl(string message, string title, string icon)
        {
            Parent.Host.CallFunction2("showgrowlnotice", message, title, icon);
        }

        /// <summary>
        /// Shows a stop notice for five known failure reasons, each formatted with the channel name
        /// and the matching config value; any other reason shows nothing.
        /// </summary>
        internal void ShowAdBreakGrowl(string title, string reason, FacebookAdBreakConfig config)
        {
            switch (reason)
            {
                case "BROADCASTER_VIOLATIONS":
                    ShowGrowl(string.Format(Parent.GetLocalizedText("msgAdBreakFailBroadcasterViolations"), Channel.DisplayName, config.guide_url), title, "stop");
                    break;

                case "HAS_NOT_REACHED_MIN_VIEWERS_FOR_AD_BREAK":
                    ShowGrowl(string.Format(Parent.GetLocalizedText("msgAdBreakFailMinimumViewers"), Channel.DisplayName, config.viewer_count_threshold), title, "stop");
                    break;

                case "NOT_ENOUGH_TIME_BETWEEN_LAST_AD_BREAK":
                    ShowGrowl(string.Format(Parent.GetLocalizedText("msgAdBreakFailTimeBetweenLastBreak"), Channel.DisplayName, config.time_between_ad_breaks_secs), title, "stop");
                    break;

                case "NOT_ENOUGH_TIME_PAST_SINCE_BROADCAST_START":
                    ShowGrowl(string.Format(Parent.GetLocalizedText("msgAdBreakFailTimeSinceStart"), Channel.DisplayName, config.first_break_eligible_secs), title, "stop");
                    break;

                case "NOT_ONBOARDED":
                    ShowGrowl(string.Format(Parent.GetLocalizedText("msgAdBreakFailNotOnboard"), Channel.DisplayName, config.onboarding_url, config.guide_url), title, "stop");
                    break;
            }
        }

        /// <summary>
        /// Reads the host's stream time for this channel. A value that parses as uint is
        /// integer-divided by 10000, so "1234567" becomes "123". Anything else is returned as read,
        /// possibly null.
        /// </summary>
        internal string StreamDuration
        {
            get
            {
                string tsinms = Parent.Host.GetProperty("broadcaster:streamtime:" + Channel.Name);
                uint result;
                if (!string.IsNullOrEmpty(tsinms) && uint.TryParse(tsinms, out result))
                {
                    tsinms = (result / 10000).ToString();
                }
                return tsinms;
            }
        }

        /// <summary>
        /// Runs on each ad break hotkey press and steps the cycle. READY starts preparing, a press
        /// while PREPARING cancels back to READY, PREPARED starts the countdown to the break, and a
        /// press while WAITING cancels back to PREPARED. length receives the countdown value shown.
        /// Nothing happens while the monitor reports an ad already running, or when no ad break
        /// data comes back.
        /// </summary>
        public override bool ShowAds(Channel channel, ref ushort length, IStreamStat streamStat)
        {
            bool result = false;

            StreamMonitor monitor = streamStat as StreamMonitor;
            if (monitor.IsAdsRunning)
            {
                return result;
            }

            string reason;
            FacebookAdBreakConfig config;
            bool eligibility = AdBreakExists(out config, out reason);

            if (eligibility)
            {
                // When breaks are not enabled or the service gives a failure reason, the cycle is
                // skipped and a failure notice is shown instead.
                if (config.is_enabled && reason == "NONE")
                {
                    if (AdStatus == AdBreakStatus.NOT_READY)
                    {
                        AdStatus = AdBreakStatus.READY;
                    }
                    switch (AdStatus)
                    {
                        case AdBreakStatus.READY:
                            {
                                AdStatus = AdBreakStatus.PREPARING;
                                // The intent is posted as preparation starts, and its result is
                                // not checked.
                                PostAdBreakIntent();
                                float prepTimeElapsedSec = 0;
                                // For example, a preparing_duration of 30000 gives 30. The timer
                                // fires at once and then every second, adding one each tick, so
                                // progress reaches 100 on the thirtieth tick and the state becomes
                                // PREPARED.
                                float prepTimeDurationSec = config.preparing_duration / 1000;
                                monitor.Properties.SetIntegerProperty("PropAdsStatusCountdown", (int)(length = (ushort)prepTimeDurationSec));
                                monitor.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);
                                monitor.IsAdsRunning = false;
                                int percentProgress = 0;
                                abortAdProcess = false;
                                prepTimer = new System.Threading.Timer(_x =>
                                {
                                    prepTimeElapsedSec++;
                                    if (!abortAdProcess)
                                    {
                                        percentProgress = (int)(prepTimeElapsedSec / prepTimeDurationSec * 100F);
                                        monitor.SetProperty<string>("PropAdsStatus", string.IsNullOrEmpty(AdBreakHotkeyString) ? string.Format(Parent.GetLocalizedText("msgAdBreakPreparingNoHotkey"), percentProgress) : string.Format(Parent.GetLocalizedText("msgAdBreakPreparing"), percentProgress, AdBreakHotkeyString));
                                        if (percentProgress >= 100)
                                        {
                                            AdStatus = AdBreakStatus.PREPARED;
                                            monitor.Properties.SetIntegerProperty("PropAdsStatusCountdown", monitor.Interval / 1000);
                                            monitor.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);
                                            monitor.SetProperty<string>("PropAdsStatus", string.IsNullOrEmpty(AdBreakHotkeyString) ? Parent.GetLocalizedText("msgAdBreakPreparedNoHotkey") : string.Format(Parent.GetLocalizedText("msgAdBreakPrepared"), AdBreakHotkeyString));
                                        }
                                    }
                                    // The timer stops and disposes itself when aborted or
                                    // finished, and clears abortAdProcess so the next phase starts
                                    // clean.
                                    if (abortAdProcess || percentProgress >= 100)
                                    {
                                        monitor.IsAdsRunning = false;
                                        if (prepTimer != null)
                                        {
                                            prepTimer.Change(Timeout.Infinite, Timeout.Infinite);
                                            prepTimer.Dispose();
                                        }
                                        prepTimer = null;
                                        abortAdProcess = false;
                                    }
                                }, null, 0, 1000);
                                break;
                            }
                        case AdBreakStatus.PREPARING:
                            {
                                // Setting abortAdProcess makes the running prep timer stop at its
                                // next tick without reaching PREPARED.
                                abortAdProcess = true;
                                AdStatus = AdBreakStatus.READY;
                                monitor.Properties.SetIntegerProperty("PropAdsStatusCountdown", (int)(length = (ushort)monitor.Interval));
                                monitor.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);
                                monitor.SetProperty<string>("PropAdsStatus", string.Format(Parent.GetLocalizedText("msgAdBreakReady"), AdBreakHotkeyString));
                                monitor.IsAdsRunning = false;
                                break;
                            }
                        case AdBreakStatus.PREPARED:
                            {
                                AdStatus = AdBreakStatus.WAITING;
                                // With the default 5000 ms countdown, the wait lasts five
                                // one-second ticks. At zero the state moves to PLAYING and the ad
                                // break is posted; after that, adPlayTimeRemainingSec counts down
                                // once per tick.
                                int waitTimeRemainingSec = AdBreakCountdown / 1000;
                                int adPlayTimeRemainingSec = config.default_ad_break_duration / 1000;
                                monitor.Properties.SetIntegerProperty("PropAdsStatusCountdown", (int)(length = (ushort)waitTimeRemainingSec));
                                monitor.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);
                                monitor.SetProperty<string>("PropAdsStatus", string.IsNullOrEmpty(AdBreakHotkeyString) ? string.Format(Parent.GetLocalizedText("msgAdBreakWaitingNoHotkey"), waitTimeRemainingSec) : string.Format(Parent.GetLocalizedText("msgAdBreakWaiting"), waitTimeRemainingSec, AdBreakHotkeyString));
                                monitor.IsAdsRunning = false;
                                bool isStreamPaused = false;
                                // The host's result is kept in isStreamPaused, and the stream is
                                // toggled again after the break only when that value is true.
                                Action pauseStreamAction = delegate ()
                                {
                                    isStreamPaused = (bool)Parent.Host.CallFunction2("togglepausestream", channel.Name);
                                };
                                abortAdProcess = false;
                                waitTimer = new System.Threading.Timer(_x =>
                                {
                                    if (!abortAdProcess)
                                    {
                                        if (waitTimeRemainingSec > 0)
                                        {
                                            waitTimeRemainingSec--;
                                            monitor.SetProperty<string>("PropAdsStatus", string.IsNullOrEmpty(AdBreakHotkeyString) ? string.Format(Parent.GetLocalizedText("msgAdBreakWaitingNoHotkey"), waitTimeRemainingSec) : string.Format(Parent.GetLocalizedText("msgAdBreakWaiting"), waitTimeRemainingSec, AdBreakHotkeyString));
                                        }
                                        if (waitTimeRemainingSec <= 0)
                                        {
                                            if (AdStatus == AdBreakStatus.WAITING)
                                            {
                                                AdStatus = AdBreakStatus.PLAYING;
                                                PostAdBreak(LiveVideoToken, LiveVideoId, AdBreakPauseStream);
                                                if (AdBreakPauseStream)
                                                {
                                                    // With zero delay the pause happens immediately; a
                                                    // positive delay uses a one-shot timer that disposes
                                                    // itself after firing.
                                                    if (AdBreakPauseStreamDelayMs == 0)
                                                    {
                                                        pauseStreamAction();
                                                    }
                                                    if (AdBreakPauseStreamDelayMs > 0)
                                                    {
                                                        System.Threading.Timer delayTimer = null;
                                                        delayTimer = new System.Threading.Timer(_y =>
                                                        {
                                                            pauseStreamAction();
                                                            delayTimer.Dispose();
                                                            delayTimer = null;
                                                        }, null, AdBreakPauseStreamDelayMs, Timeout.Infinite);
                                                    }
                                                }
                                                monitor.Properties.SetIntegerProperty("PropAdsStatusCountdown", adPlayTimeRemainingSec);
                                                monitor.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);
                                                monitor.SetProperty<string>("PropAdsStatus", string.Format(Parent.GetLocalizedText("msgAdBreakPlaying"), adPlayTimeRemainingSec));
                                                monitor.IsAdsRunning = true;
                                            }
                                            else
                                            {
                                                // Once the break is playing, each tick lowers the
                                                // remaining play time. At zero the pause is undone,
                                                // the status is cleared and the cycle returns to
                                                // NOT_READY.
                                                if (adPlayTimeRemainingSec > 0 && AdStatus == AdBreakStatus.PLAYING)
                                                {
                                                    adPlayTimeRemainingSec--;
                                                    monitor.SetProperty<string>("PropAdsStatus", string.Format(Parent.GetLocalizedText("msgAdBreakPlaying"), adPlayTimeRemainingSec));
                                                    if (adPlayTimeRemainingSec <= 0)
                                                    {
                                                        if (isStreamPaused)
                                                        {
                                                            Parent.Host.CallFunction2("togglepausestream", channel.Name);
                                                        }
                                                        AdStatus = AdBreakStatus.NOT_READY;
                                                        monitor.SetProperty<string>("PropAdsStatus", string.Empty);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The wait timer stops on abort or once the play time is used
                                    // up, then resets abortAdProcess.
                                    if (abortAdProcess || adPlayTimeRemainingSec <= 0)
                                    {
                                        monitor.IsAdsRunning = false;
                                        if (waitTimer != null)
                                        {
                                            waitTimer.Change(Timeout.Infinite, Timeout.Infinite);
                                            waitTimer.Dispose();
                                        }
                                        waitTimer = null;
                                        abortAdProcess = false;
                                    }
                                }, null, 1000, 1000);
                                break;
                            }
                        case AdBreakStatus.WAITING: //waitTimer's cancel button
                            {
                                // Cancelling the countdown stops the wait timer at its next tick,
                                // before the break is posted.
                                abortAdProcess = true;
                                AdStatus = AdBreakStatus.PREPARED;
                                monitor.Properties.SetIntegerProperty("PropAdsStatusCountdown", (int)(length = (ushort)monitor.Interval));
                                monitor.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);
                                monitor.SetProperty<string>("PropAdsStatus", string.IsNullOrEmpty(AdBreakHotkeyString) ? Parent.GetLocalizedText("msgAdBreakPreparedNoHotkey") : string.Format(Parent.GetLocalizedText("msgAdBreakPrepared"), AdBreakHotkeyString));
                                monitor.IsAdsRunning = false;
                                break;
                            }
                    }
                }
                else
                {
                    // The service's reason is replaced when the config says the channel is not
                    // eligible, or is eligible but not enabled, so the notice matches that state.
                    if (!config.is_eligible_to_onboard)
                    {
                        reason = "NOT_ELIGIBLE";
                    }
                    else
                        if (!config.is_enabled)
                    {
                        reason = "NOT_ONBOARDED";
                    }
                    ShowAdBreakGrowl(Parent.GetLocalizedText("msgAdBreakFailTitle"), reason, config);
                }
            }

            return result;
        }

        /// <summary>
        /// Null when the host has no hotkey for the channel; the status texts then use their
        /// no-hotkey variants.
        /// </summary>
        internal string AdBreakHotkeyString
        {
            get
            {
                var hotkey = Parent.Host.CallFunction2("getchannelhotkey", Parent.Channel.Name) as HotKey;

                return hotkey == null ? null : hotkey.ToDisplayString();
            }
        }

        /// <summary>
        /// These configuration values are read on every access. Their defaults are a 5000 ms
        /// countdown before the break, pausing the stream during it, and no delay before pausing.
        /// </summary>
        internal int AdBreakCountdown
        {
            get
            {
                return (int)StaticClass.CheckConfig("FBLIVEADBREAKCOUNTDOWN", "fbliveadbreakcountdown", 5000);
            }
        }

        internal bool AdBreakPauseStream
        {
            get
            {
                return (bool)StaticClass.CheckConfig("FBLIVEADBREAKPAUSESTREAM", "fbliveadbreakpausestream", true);
            }
        }

        internal int AdBreakPauseStreamDelayMs
        {
            get
            {
                return (int)StaticClass.CheckConfig("FBLIVEADBREAKPAUSESTREAMDELAY", "fbliveadbreakpausestreamdelay", 0);
            }
        }

        /// <summary>
        /// True whenever ad break data came back, even if config or reason inside it is null.
        /// Errors and a null result give false.
        /// </summary>
        internal bool AdBreakExists(out FacebookAdBreakConfig config, out string reason)
        {
            config = null;
            reason = null;
            try
            {
                FacebookAdBreak adbreak = GetAdBreak();
                if (adbreak != null)
                {
                    config = adbreak.ad_break_config;
                    reason = adbreak.ad_break_failure_reason;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception) { return false; }
            return true;
        }

        /// <summary>
        /// Read once per process from configuration, default false. It decides between the secure
        /// and the plain stream URL.
        /// </summary>
        static bool? useRtmps;
        public static bool UseRtmps
        {
            get
            {
                if (useRtmps == null)
                {
                    useRtmps = (bool)StaticClass.CheckConfig("FBUSERTMPS", "fbusertmps", false);
                }
                return useRtmps.Value;
            }
        }

        /// <summary>
        /// These pass straight through to CurrentUser for paging through groups, pages and events,
        /// so a user must be available.
        /// </summary>
        internal FacebookGroups FetchNextGroups(string nextUrl)
        {
            return CurrentUser.FetchNextGroups(nextUrl);
        }

        internal FacebookAccounts FetchNextAccounts(string nextUrl = null)
        {
            return CurrentUser.FetchNextAccounts(nextUrl);
        }

        internal FacebookEvents FetchNextUserEvents(string nextUrl)
        {
            return CurrentUser.FetchNextUserEvents(nextUrl);
        }

        internal FacebookEvents FetchNextPageEvents(string accountId, string nextUrl)
        {
            return CurrentUser.FetchNextPageEvents(accountId, nextUrl);
        }

        #region Token Authenticator
        /// <summary>
        /// Reloads from profile data on every call. When no user id is found, the siTokenDetails
        /// from an earlier call is returned unchanged.
        /// </summary>
        public override BriviRa.Quamelix.AddinFramework.Classes.SocialInfo GetTokenDetails()
        {
            LoadTokenCredentials();
            return siTokenDetails;
        }

        /// <summary>
        /// A non-empty stream name on the channel means a stream key was entered, which bypasses
        /// the API entirely.
        /// </summary>
        public bool HasSavedStreamKeyAuth(Channel channel)
        {
            return channel != null && !String.IsNullOrEmpty(channel.StreamName);
        }

        /// <summary>
        /// Exchanges the code for a token, signs in with it, and returns JSON holding the token,
        /// the username and a storageId, which is itself JSON of user id and username. A Channel is
        /// created first when missing because doPostAuthProc writes channel settings. Null means no
        /// code, no token or a failed sign-in.
        /// </summary>
        public override string ExchangeOAuthCodeToToken(string code)
        {
            AuthToken tokenResponse = null;
            if (!String.IsNullOrEmpty(code))
            {
                tokenResponse = Api.ExchangeCodeToToken(code);
            }
            if (tokenResponse != null)
            {

                // try XBC Token Retrieval Method
                if (Channel == null)
                    Channel = new Channel();

                if (GetAccessToken(tokenResponse.access_token))
                {
                    return BriviRa.Quamelix.AddinFramework.Utils.ToJson(new XbcConfigTokenObject()
                    {
                        token = tokenResponse.access_token,
                        username = Username,
                        storageId = BriviRa.Quamelix.AddinFramework.Utils.ToJson(new StorageIdObj()
                        {
                            userId = UserId,
                            username = Username
                        })
                    });
                }
            }
            return null;
        }

        /// <summary>
        /// Takes the storageId produced above, restores the user id and name, and loads the saved
        /// token. The token is accepted only if the service still returns the same user id for it.
        /// Bad JSON, missing fields, request errors or a mismatch give null.
        /// </summary>
        public override string GetTokenDetails3(string id)
        {
            if (!String.IsNullOrEmpty(id))
            {
                // Lost Connection Retrieval Method
                StorageIdObj storage = null;
                try
                {
                    storage = BriviRa.Quamelix.AddinFramework.Utils.FromJson<StorageIdObj>(id);
                }
                catch { }
                if (storage != null && !String.IsNullOrEmpty(storage.username) && !String.IsNullOrEmpty(storage.userId))
                {
                    if (Channel == null)
                        Channel = new Channel();

                    Channel.SetRtmpConfig("fb-uid", storage.userId);
                    UserId = storage.userId;
                    Username = storage.username;

                    LoadTokenCredentials();
                    if (AccessTokenJson != null && !String.IsNullOrEmpty(AccessTokenJson.access_token))
                    {
                        FacebookUser User = null;
                        try
                        {
                            User = Api.GetUserFromAccessToken(AccessTokenJson.access_token); // A quick connection retrieval method in case token is valid.
                        }
                        catch { }
                        if (User != null && storage.userId.Equals(User.id))
                        {
                            return BriviRa.Quamelix.AddinFramework.Utils.ToJson(new XbcConfigTokenObject()
                            {
                                token = AccessTokenJson.access_token,
                                username = Username,
                                storageId = id
                            });
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only JSON parameters are handled. A code is exchanged and used to sign in; a missing
        /// code shows the returned error, or a generic API error message.
        /// </summary>
        internal bool ProcessAuthResult(string param)
        {
            if (param.StartsWith("{"))
            {
                BriviRa.Quamelix.AddinFramework.OAuthResultXbcBeta result = BriviRa.Quamelix.AddinFramework.Utils.FromJson<BriviRa.Quamelix.AddinFramework.OAuthResultXbcBeta>(param);
                AuthToken tokenResponse = null;
                if (!String.IsNullOrEmpty(result.code))
                {
                    tokenResponse = Api.ExchangeCodeToToken(result.code);
                }
                else
                {
                    ShowMessage((result != null && !String.IsNullOrEmpty(result.error)) ? result.error : Parent.GetLocalizedText("msgAPIError"));
                }
                if (tokenResponse != null)
                {
                    return GetAccessToken(tokenResponse.access_token);
                }
            }
            return false;
        }

        /// <summary>
        /// Fetches the user for the token and stores both. Any failure is logged with a help link
        /// and shown to the user, and false is returned.
        /// </summary>
        private bool GetAccessToken(string token)
        {
            bool success = false;
            try
            {
                doPostAuthProc(new AuthToken { access_token = token }, Api.GetUserFromAccessToken(token));
                success = true;
            }
            catch (Exception ex)
            {
                string pMessage = "An error is preventing you from authenticating.";
                string message = pMessage + Environment.NewLine +
                    string.Format("Please read this blog post to get help: [{0}]({0})", BriviRa.Quamelix.AddinFramework.Utils.GetBlogUrlForException(ex));
                BriviRa.Quamelix.AddinFramework.Utils.LogException(ex, pMessage, "", "Please read this blog post to get help: [{0}]({0})");
                ShowMessage(message, "Failure getting auth token.", MessageBoxIcon.Error);
            }
            return success;
        }

        /// <summary>
        /// The message is shown on Parent's thread through Invoke, so the caller waits for it, and
        /// it appears only when CheckPort443Int(true) is true. The title defaults to Parent.Text.
        /// </summary>
        private void ShowMessage(string message, string title = null, MessageBoxIcon? icon = null)
        {
            if (String.IsNullOrEmpty(title) && Parent != null)
                title = Parent.Text; // Set to main window title of publisher.

            Parent.Invoke((Action)(() =>
            {
                if (Parent.CheckPort443Int(true))
                {
                    frmMessageBox.Show(Parent, message, title, null, icon);
                }
            }));
        }
        #endregion

        /// <summary>
        /// Ad break cycle. NOT_READY becomes READY when the service allows a break. READY goes to
        /// PREPARING and then PREPARED through a hotkey press and the prep timer. PREPARED goes to
        /// WAITING and then PLAYING through a hotkey press and the countdown. PLAYING returns to
        /// NOT_READY when play time ends. Cancelling during PREPARING or WAITING steps back one
        /// phase.
        /// </summary>
        internal enum AdBreakStatus
        {
            NOT_READY = 0,
            READY = 1,
            PREPARING = 2,
            PREPARED = 3,
            WAITING = 4,
            PLAYING = 5,
        }
    }
}
