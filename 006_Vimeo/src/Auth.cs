/*
 * Connects the host's streaming add-in to Vimeo live events using a stored OAuth access token.
 * GetRtmp drives a stream start: it loads and verifies the token, checks the owner's live
 * capabilities, optionally shows the pre-stream popup, then creates, updates or fetches an event
 * and copies its ingest URL and key onto the Channel. LoadOwnerId resolves the owner id that the
 * event calls use, from channel config, the signed-in user or team membership, and caches it in a
 * field. Per-profile values such as titles, event id, ingestion type and the token are read and
 * written through the parent Props.
 */
namespace Vimeo {
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using VimeoDotNet;
    using System.Web;
    using System.Windows.Forms;
    using QuameLix.ControlLibrary.Extensions;
    using QuameLix.ControlLibrary.Controls;
    using System.Linq;
    using QuameLix.ControlLibrary;
    using VimeoDotNet.Net;
    using VimeoDotNet.Parameters;
    using VimeoDotNet.Enums;
    using VimeoDotNet.Models;
    using BriviRa.Quamelix.AddinFramework;
    using BriviRa.Quamelix.AddinFramework.Classes;
    using BriviRa.StreamingSdk;

    /// <summary>
    /// Keeps per-instance state across a stream: the verified user, the resolved owner id, a team
    /// lookup cache, the current live event id and the bandwidth-test event ids that still await
    /// deletion.
    /// </summary>
    public class Auth : StreamAuth {
        Api.User user = null;
        const string PROFILE_DATA_STREAM_TITLE = "stream_title", PROFILE_DATA_EVENT_TITLE = "event_title", PROFILE_DATA_EVENT_ID = "event_id", PROFILE_DATA_ACCESS_TOKEN = "access_token", PROFILE_DATA_INGESTION_TYPE = "ingestion_type", PROFILE_DATA_SRT_ENCRYPTED = "srt_encrypted";
        /// <summary>
        /// GetRtmp adds to this queue on bandwidth-test runs, and DeleteBwTestEvent removes one id
        /// per call, first in first out.
        /// </summary>
        Queue<string> bwTestEventIds = new Queue<string>();
        /// <summary>
        /// Nullable so each config value is read only on first access and is then shared by all
        /// instances, because the fields are static.
        /// </summary>
        static Nullable<bool> _autoStopLiveEvent, _autoEndLiveEventOnStop;
        const string RTMP_CONFIG_OWNER_ID = "owner_id";
        const uint WM_ACTIVATE = 6;
        /// <summary>
        /// Team lists keyed by user id, so repeated GetTeamMembership calls for the same user skip
        /// the API.
        /// </summary>
        Dictionary<string, List<Api.Team>> teamsDictionary = new Dictionary<string, List<Api.Team>>();
        /// <summary>
        /// Once non-empty, LoadOwnerId returns this value without resolving it again; SaveOwnerId
        /// replaces it.
        /// </summary>
        string ownerId;
        static bool autoStopLiveEvent
        {
            get
            {
                // Read once, with true passed to CheckConfig as the default value.
                if (_autoStopLiveEvent == null)
                    _autoStopLiveEvent = StaticClass.CheckConfig<bool>("VIMEOAUTOSTOPLIVEEVENT", "vimeoautostopliveevent", true);
                return _autoStopLiveEvent.Value;
            }
        }
        static bool autoEndLiveEventOnStop
        {
            get
            {
                // Read once, with false passed to CheckConfig as the default value.
                if (_autoEndLiveEventOnStop == null)
                    _autoEndLiveEventOnStop = StaticClass.CheckConfig<bool>("VIMEOAUTOENDLIVEEVENTONSTOP", "vimeoautoendliveeventonstop", false);
                return _autoEndLiveEventOnStop.Value;
            }
        }
        Props parent;
        /// <summary>
        /// Event of the current non-test stream; OnBeforeStreamStop ends it and clears it.
        /// </summary>
        string liveEventId = null;
        public Auth(Props parent) {
            this.parent = parent;
        }
        /// <summary>
        /// Checks only that a token is present, not that Vimeo still accepts it.
        /// </summary>
        public override bool CheckRtmp() {
            return HasAccessToken;
        }
        public override bool GetRtmp(StartStreamArgs streamArgs) {
            // An existing Channel is kept; the one in the args is adopted only when none is set
            // yet.
            if (Channel == null)
                Channel = streamArgs.Channel;
            string streamTitle = null, eventTitle = null, eventId = null, ingestionType = null;
            bool loaded = false, srtEncrypted = false;
 
            try {
                // Blocks on the async check; ConfigureAwait(false) keeps the continuation off the
                // captured context, so blocking here on a UI thread does not wait on itself.
                loaded = LoadTokenAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch (Exception exc) {
                string message = Utility.GetExceptionMessages(exc);
                streamArgs.Exception = new ShowMessageException(
                    string.Format(parent.GetLocalizedText("msgLoadToken_APIError"), (Environment.NewLine + Environment.NewLine + message + Environment.NewLine + Environment.NewLine)));
                return false;
            }

            // False means either no stored token or a token that the verification rejected.
            if (!loaded) {
                streamArgs.Exception = new ShowMessageException(parent.GetLocalizedText("msgAuthExpiredOrInvalid"));
                return false;
            }

            string errorMessage;
            Nullable<bool> hasLiveSubscription, canCreateLive;
            loaded = GetUserCapabilities(out errorMessage, out hasLiveSubscription, out canCreateLive);
            if (!loaded) {
                streamArgs.Exception = new ShowMessageException(
                    string.Format(parent.GetLocalizedText("msgAPIError"), (Environment.NewLine + Environment.NewLine + errorMessage + Environment.NewLine + Environment.NewLine)));
                return false;
            }
            bool uhls = hasLiveSubscription ?? false, ucl = canCreateLive ?? false;
            // Null capability values count as false; when neither is present, one combined message
            // is shown.
            if (!uhls && !ucl) {
                streamArgs.Exception = new ShowMessageException(parent.GetLocalizedText("UserHasNoLiveSubscriptionAndRoleCantCreateLive"));
                return false;
            }

            if (!(loaded = uhls ? true : ucl)) {
                streamArgs.Exception = new ShowMessageException(parent.GetLocalizedText("UserHasNoLiveSubscription"));
                return false;
            }
            // A live subscription alone does not pass: the stream goes ahead only when the owner's
            // role can create live events.
            if (!(loaded = ucl)) {
                streamArgs.Exception = new ShowMessageException(parent.GetLocalizedText("UserRoleCantCreateLive"));
                return false;
            }

            // Bandwidth tests skip the dialog and get a generated title, while eventId stays null,
            // so a new event is always created below.
            if (streamArgs.xsplitbwtest)
                eventTitle = "QuameLix bandwidth test - " + DateTime.UtcNow.ToString("u");
            else if (!streamArgs.SuppressPrestreamDialog) {
                // When the dialog is suppressed outside a test, every value stays null, so a new
                // event is created with null titles and the non-SRT branch uses rtmp_link.
                DialogResult dialogRes = showPrestreamDialog(Channel, out streamTitle, out eventTitle, out eventId,
                    out ingestionType, out srtEncrypted);
                if (dialogRes != DialogResult.OK) {
                    // Sets Cancel and returns true, so a dismissed dialog is reported as a
                    // cancellation rather than as an error.
                    return !(streamArgs.Cancel = true);
                }
            }
            Api.Event e = null;
            try {
                // throwException is true so that a team lookup failure while resolving the owner
                // reaches the ApiException handler below.
                LoadOwnerId(null, true);
                // An existing id is updated when a title is given (the dialog clears the title
                // when nothing changed), and otherwise only fetched; an empty id or "new" creates
                // an event.
                if (!string.IsNullOrEmpty(eventId) && eventId != "new") {
                    if (!string.IsNullOrEmpty(eventTitle))
                        e = Api.UpdateEvent(ownerId, eventId, streamTitle, eventTitle, autoStopLiveEvent, ingestionType, srtEncrypted);
                    else
                        e = Api.GetEvent(ownerId, eventId, ingestionType);
                } else {
                    e = Api.CreateEvent(ownerId, streamTitle, eventTitle, autoStopLiveEvent, !streamArgs.xsplitbwtest,
                        ingestionType, srtEncrypted);
                    // The new id is saved to the profile, which the next dialog preselects;
                    // bandwidth-test runs also save it here.
                    setProfileData(PROFILE_DATA_EVENT_ID, e.Id);
                }
            }
            catch (ApiBase.ApiException exc) {
                streamArgs.Exception =
                    new ShowMessageException(string.Format(parent.GetLocalizedText("msgCreateEvent_APIError"), (Environment.NewLine + Environment.NewLine + exc.Message + Environment.NewLine + Environment.NewLine)));
                return false;
            }
            if (ingestionType == IngestionTypes.SRT) {
                Channel.ServiceType = "srt";
                // SRT puts the key, and the passphrase when encryption is on, into the URL query.
                // For link L, key K and passphrase P this gives "L?streamid=K&passphrase=P";
                // unencrypted it gives "L?streamid=K", because a null argument formats as empty.
                // StreamName is null because the key is inside the URL, and the delay is forced to
                // 0.
                Channel.RtmpUrl = Channel.PreferredRtmpUrl = string.Format("{0}?streamid={1}{2}", e.srt_link, e.stream_key,
                    e.srt_encryption_enabled ? string.Format("&passphrase={0}", e.srt_passphrase) : null);
                Channel.StreamName = null;
                Channel.Delay = 0;
                Channel.SetRtmpConfig("rtmp_delay", "0");
            } else {
                Channel.ServiceType = "rtmp";
                // The RTMPS link is used only when it was chosen explicitly; null or "rtmp" falls
                // back to rtmp_link.
                Channel.RtmpUrl = Channel.PreferredRtmpUrl = ingestionType != null && ingestionType == IngestionTypes.RTMPS ?
                    e.rtmps_link : e.rtmp_link;
                Channel.StreamName = e.stream_key;
            }
            streamArgs.RtmpUrl = Channel.RtmpUrl;
            streamArgs.StreamName = Channel.StreamName;

            // Test event ids only join the deletion queue and never set liveEventId, so
            // OnBeforeStreamStop does not end them.
            if (streamArgs.xsplitbwtest) {
                string id = e.Id;
                if (!string.IsNullOrEmpty(id))
                    bwTestEventIds.Enqueue(id);
            } else {
                liveEventId = e.Id;
                streamArgs.ShareLink = Channel.Link = e.streamable_clip.link;
            }

            // Called after the Channel and args hold the final URL and stream name.
            base.GetRtmp(streamArgs);
            return true;
        }
        public override bool GetRtmp(out string rtmpUrl, out string streamName) {
            rtmpUrl = Channel.RtmpUrl;
            streamName = Channel.StreamName;
            // Needs both values, so an SRT channel, whose StreamName is null, returns false here.
            return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
        }
        public override void OnBeforeStreamStop(StartStreamArgs streamArgs) {
            //stop live event on vimeo
            if (!autoEndLiveEventOnStop || string.IsNullOrEmpty(liveEventId))
                return;
            LoadOwnerId(null, true);
            Api.EndEvent(ownerId, liveEventId);
            // Cleared so that a second stop does not end the same event again.
            liveEventId = null;
        }
        private DialogResult showPrestreamDialog(Channel channel, out string streamTitle, out string eventTitle,
            out string eventId, out string ingestionType, out bool srtEncrypted) {
            // The dialog starts from the values saved in the profile last time.
            string stitle = getProfileData<string>(PROFILE_DATA_STREAM_TITLE),
                etitle = getProfileData<string>(PROFILE_DATA_EVENT_TITLE),
                eid = getProfileData<string>(PROFILE_DATA_EVENT_ID),
                eingesttype = getProfileData<string>(PROFILE_DATA_INGESTION_TYPE);
            bool esrtenc = getProfileData<bool>(PROFILE_DATA_SRT_ENCRYPTED);
            DialogResult drslt = DialogResult.None;

            using (var waitScr = new WaitCursorBackground()) {
                // The main form comes from the host and is restored when minimized, so the modal
                // popup has a visible owner.
                Form form = (Form)(parent.Host.CallFunction2("getmainform"));
                if (form.WindowState == FormWindowState.Minimized)
                    form.WindowState = FormWindowState.Normal;
                StreamPopup popup = null;
                try {
                    bool mInv = form.InvokeRequired;
                    // The popup is built on the form's UI thread through InvokeIfRequired.
                    System.Action act = () => {
                        popup = new StreamPopup(parent);
                        popup.StreamTitle = stitle;
                        popup.EventTitle = etitle;
                        popup.EventId = eid;
                        popup.IngestionType = eingesttype;
                        int delay;
                        // HasDelay is true only when channel.Delay is nonzero and rtmp_delay
                        // parses as a positive invariant-culture integer: "15" gives true, while
                        // "0" or "abc" gives false.
                        popup.HasDelay = channel.Delay != 0 &&
                            int.TryParse(channel.GetRtmpConfig("rtmp_delay"), System.Globalization.NumberStyles.Integer,
                            System.Globalization.NumberFormatInfo.InvariantInfo, out delay) && delay > 0;
                        if (Win32.IsWindowTopMost(form.Handle)) {
                            popup.TopMost = true;
                        }
                        popup.Init();
                    };
                    form.InvokeIfRequired(act, false);
                    // Pumps messages while popup.firstLoadEnd stays true; the loop also stops when
                    // DoEvents returns true.
                    while (popup.firstLoadEnd) {
                        if (QuameLix.ControlLibrary.Utils.DoEvents())
                            break;
                    }
                    act = () => {
                        if (!form.Enabled)
                            form.Enabled = true;

                        drslt = popup.ShowDialog(form);

                        if (form != null) {
                            // After the dialog closes, sends WM_ACTIVATE to the main form with a
                            // word pair built by MakeDWord(1, 0).
                            WinApi.SendMessage(form.Handle, WM_ACTIVATE, (IntPtr)QuameLix.ControlLibrary.Utils.MakeDWord(1, 0), form.Handle);
                        }
                    };
                    form.InvokeIfRequired(act, false);
                    // Values are read back and saved only on OK; any other result returns the
                    // profile values unchanged.
                    if (drslt == DialogResult.OK) {
                        stitle = popup.StreamTitle;
                        etitle = popup.EventTitle;
                        eid = popup.EventId;
                        eingesttype = popup.IngestionType;
                        esrtenc = popup.SrtEncrypted;
                        // Empty values never overwrite saved ones.
                        if (!string.IsNullOrEmpty(etitle))
                            setProfileData(PROFILE_DATA_EVENT_TITLE, etitle);
                        if (!string.IsNullOrEmpty(stitle))
                            setProfileData(PROFILE_DATA_STREAM_TITLE, stitle);
                        if (!string.IsNullOrEmpty(eingesttype)) {
                            setProfileData(PROFILE_DATA_INGESTION_TYPE, eingesttype);
                            // The encryption flag is saved only together with a non-empty
                            // ingestion type.
                            setProfileData(PROFILE_DATA_SRT_ENCRYPTED, esrtenc);
                        }
                        // "new" is not saved as an event id; GetRtmp creates the event and then
                        // saves its real id.
                        if (!eid.Equals("new")) {
                            setProfileData(PROFILE_DATA_EVENT_ID, eid);
                            // For SRT, this applies only when the popup has an SRT link.
                            if (eingesttype != IngestionTypes.SRT || !string.IsNullOrEmpty(popup.SrtLink)) {
                                // Clears the event title when nothing changed: the encryption flag
                                // matches whether a passphrase exists, and both titles equal the
                                // originals. GetRtmp then fetches the event instead of updating
                                // it.
                                if (esrtenc == !string.IsNullOrEmpty(popup.SrtPassphrase) && etitle.Equals(popup.OriginalEventTitle) &&
                                    stitle.Equals(popup.OriginalStreamTitle))
                                    etitle = null;
                            }
                        }
                    }
                }
                finally {
                    // Disposed in finally, so the popup is released even when showing it throws.
                    if (popup != null)
                        popup.Dispose();
                }
            }
            streamTitle = stitle;
            eventTitle = etitle;
            eventId = eid;
            ingestionType = eingesttype;
            srtEncrypted = esrtenc;
            return drslt;
        }
        /// <summary>
        /// An empty profileId falls back to parent.ProfileId2; setProfileData follows the same
        /// rule.
        /// </summary>
        T getProfileData<T>(string name, string profileId = null) {
            if (string.IsNullOrEmpty(profileId))
                profileId = parent.ProfileId2;
            return parent.GetProfileData<T>(profileId, name);
        }
        void setProfileData(string name, object value, string profileId = null) {
            if (string.IsNullOrEmpty(profileId))
                profileId = parent.ProfileId2;
            parent.SetProfileData(profileId, name, value);
        }
        /// <summary>
        /// The token is stored on Api, so every Api call made afterwards uses the value set here.
        /// </summary>
        string accessToken {
            get { return Api.AccessToken; }
            set { Api.AccessToken = value; }
        }
        /// <summary>
        /// isAdding returns false without touching the current token.
        /// </summary>
        internal async Task<bool> LoadTokenAsync(bool isAdding = false) {
            if (isAdding)
                return false;
            accessToken = getProfileData<string>(PROFILE_DATA_ACCESS_TOKEN);
            if (!HasAccessToken)
                return false;

            // User and Username are refreshed only for a valid token; an invalid one stays set on
            // Api.
            bool valid = await Api.VerifyAccessTokenAsync();
            if (valid) {
                user = Api.GetUser(null);
                Username = getApiUsername();
            }
            return valid;
        }

        private string getApiUsername() {
            if (user == null)
                return null;
            return user.GetUsername();
        }

        /// <summary>
        /// Returns the cancelled flag from the auth procedure, not whether authorization succeeded.
        /// </summary>
        internal bool Authorize() {
            bool cancelled;
            using (var extAuth = new ExternalAuth()) {
                extAuth.DoAuthProc(this, parent, out cancelled);
            }
            return cancelled;
        }

        internal bool ProcessAuthResult(string param) {
            // Only strings starting with "{" are parsed; anything else returns false without
            // showing an error.
            if (param.StartsWith("{")) {
                OAuthResultXbcBeta oauthResult = param.FromJson<OAuthResultXbcBeta>();
                if (!string.IsNullOrEmpty(oauthResult.code)) {
                    ExchangeOAuthCodeToToken(oauthResult.code);
                    return true;
                } else {
                    parent.ShowError(oauthResult != null && !string.IsNullOrEmpty(oauthResult.error)
                        ? oauthResult.error : parent.GetLocalizedText("msgAPIError"));
                }
            }
            return false;
        }

        /// <summary>
        /// An empty code gives null. Otherwise it sets the token, loads the user, syncs the channel
        /// username, saves the token to the profile, and returns JSON holding the token, username
        /// and a nested storageId JSON string. The return is null when the user lacks a name or id,
        /// but the token stays saved.
        /// </summary>
        public override string ExchangeOAuthCodeToToken(string code) {
            if (string.IsNullOrEmpty(code))
                return null;

            AccessTokenResponse accToken = Api.GetAccessToken(code);
            string token = accToken.AccessToken;
            accessToken = token;
            user = Api.GetUser(null);
            ensureChannelAndUsername();
            setProfileData(PROFILE_DATA_ACCESS_TOKEN, token);
            if (user != null && !string.IsNullOrEmpty(user.name) && !string.IsNullOrEmpty(user.Id))
                return new XbcConfigTokenObject() {
                    token = accessToken,
                    username = Username = user.GetUsername(),
                    storageId = new StorageIdObj() {
                        userId = user.Id,
                        username = Username
                    }.ToJson()
                }.ToJson();
            return null;
        }

        /// <summary>
        /// Adds one entry per team to the base list, keyed by team name and role, with the owner id
        /// as value. On an API error the message is shown and the base list is still returned.
        /// </summary>
        public override Dictionary<string, string> GetChannels() {
            Dictionary<string, string> list = base.GetChannels();
            if (HasAccessToken) {
                ensureChannelAndUsername();
                List<Api.Team> teams = null;
                try {
                    teams = GetTeamMembership();
                }
                catch (ApiBase.ApiException exc) {
                    parent.ShowError(string.Format(parent.GetLocalizedText("msgAPIError"),
                        (Environment.NewLine + Environment.NewLine + exc.Message + Environment.NewLine + Environment.NewLine)));
                }
                if (teams != null)
                    teams.ForEach(t => list[t.GetTeamNameAndRole()] = t.team_data.owner_id.ToString());
            }
            return list;
        }

        /// <summary>
        /// Channel comes from the parent, or else a clone of the defaults, which is also stored
        /// back on the parent.
        /// </summary>
        private void ensureChannelAndUsername() {
            if (Channel == null)
                Channel = parent.Channel ?? (parent.Channel = parent.ChannelDefaultsInt.Clone());
            string channelUsername = Channel.Username, apiUsername = null;
            // When the channel username is empty, the short circuit leaves apiUsername null, so
            // the ?? on the next line fetches it. When the channel has "old" and the API has
            // "new", both the channel and Username become "new".
            if (string.IsNullOrEmpty(channelUsername) || !channelUsername.Equals(apiUsername = getApiUsername()))
                Channel.Username = channelUsername = apiUsername ?? getApiUsername();
            if (string.IsNullOrEmpty(Username) || !Username.Equals(channelUsername))
                Username = channelUsername;
        }

        /// <summary>
        /// Presence only: an empty string also counts as having a token.
        /// </summary>
        public bool HasAccessToken {
            get { return accessToken != null; }
        }
        /// <summary>
        /// Removes one id per call and does nothing when the queue is empty.
        /// </summary>
        internal void DeleteBwTestEvent() {
            if (bwTestEventIds.Count <= 0)
                return;
            string id = bwTestEventIds.Dequeue();
            if (string.IsNullOrEmpty(id))
                return;
            LoadOwnerId(null, true);
            Api.DeleteEvent(ownerId, id);
        }
        internal List<Api.Team> GetTeamMembership() {
            string userId = getApiUserId();
            List<Api.Team> teams = null;
            // A null API result is cached too, so later calls for that user return null without
            // calling the API again.
            if (teamsDictionary.Count == 0 || !teamsDictionary.TryGetValue(userId, out teams)) {
                teamsDictionary[userId] = teams = Api.GetTeamMembership(userId);
            }
            return teams;
        }
        private string getApiUserId() {
            Api.WriteToDebug("getApiUserId: user = " + user);
            if (user == null)
                return null;
            return user.Id;
        }

        /// <summary>
        /// A failure to resolve the owner comes back as an Events object with error set, not as an
        /// exception.
        /// </summary>
        internal Api.Events GetAllEvents() {
            try {
                LoadOwnerId(null, true);
            }
            catch (ApiBase.ApiException exc) {
                return new Api.Events() { error = exc.Message };
            }
            return Api.GetAllEvents(ownerId);
        }

        internal class IngestionTypes {
            internal const string SRT = "srt", RTMPS = "rtmps", RTMP = "rtmp";
        }

        /// <summary>
        /// Resolution order: cached value, then the owner_id rtmp config, then the user's own id
        /// when StreamChannel equals the user's name or username, then a team whose name and role
        /// equals StreamChannel or whose owner name starts it. A null result is not cached, so the
        /// next call tries again.
        /// </summary>
        internal string LoadOwnerId(Channel channel = null, bool throwException = false) {
            if (string.IsNullOrEmpty(ownerId)) {
                if (Channel == null)
                    Channel = channel;
                ownerId = Channel.GetRtmpConfig(RTMP_CONFIG_OWNER_ID);
                if (string.IsNullOrEmpty(ownerId) && user != null) {
                    if (Channel.StreamChannel == user.name || Channel.StreamChannel == user.GetUsername()) {
                        ownerId = user.Id;
                    } else {
                        List<Api.Team> teams = null;
                        try {
                            teams = GetTeamMembership();
                        }
                        catch (ApiBase.ApiException exc) {
                            // With throwException set, team errors go to the caller; otherwise
                            // they are logged and resolution continues with no teams, which leaves
                            // the owner id null.
                            if (throwException)
                                throw;
                            BriviRa.Quamelix.AddinFramework.Utils.LogException(exc, "Error in getting team membership info.", "", "Upload log and send to Support.");
                        }
                        Api.Team team = teams?.Count > 0
                            ? teams.Find(t => t.GetTeamNameAndRole() == Channel.StreamChannel || Channel.StreamChannel.StartsWith(t.owner.name))
                            : null;
                        ownerId = team == null ? null : team.team_data.owner_id.ToString();
                    }
                }
            }
            return ownerId;
        }

        /// <summary>
        /// Also written to the channel config, so later LoadOwnerId calls with an empty cache read
        /// it from there.
        /// </summary>
        internal void SaveOwnerId(Channel channel, string ownerId) {
            channel.SetRtmpConfig(RTMP_CONFIG_OWNER_ID, ownerId);
            this.ownerId = ownerId;
        }

        /// <summary>
        /// Clears the token both on Api and in the profile, so LoadTokenAsync then finds none.
        /// </summary>
        internal void Deauthorize() {
            accessToken = null;
            setProfileData(PROFILE_DATA_ACCESS_TOKEN, null);
            Username = null;
        }

        /// <summary>
        /// Returns true only when an owner id is resolved and its user is fetched successfully.
        /// Owner resolution errors are captured in errorMessage and lead to false.
        /// </summary>
        internal bool GetUserCapabilities(out string errorMessage, out Nullable<bool> hasLiveSubscription, out Nullable<bool> canCreateLive) {
            errorMessage = null;
            hasLiveSubscription = null;
            canCreateLive = null;

            if (!HasAccessToken)
                return false;

            try {
                LoadOwnerId(null, true);
            }
            catch (ApiBase.ApiException exc) {
                errorMessage = exc.Message;
            }
            bool ok = false;
            if (!string.IsNullOrEmpty(ownerId)) {
                Api.User ownUser = Api.GetUser(ownerId);
                ok = ownUser.IsSuccessful;
                if (!ok) {
                    errorMessage = ownUser.ErrorMessage;
                    return false;
                }
                Api.Capabilities caps = ownUser.capabilities;
                if (caps != null) {
                    hasLiveSubscription = caps.hasLiveSubscription;
                }
                // True only when a team entry has this owner id and CanCreateLive; null when the
                // membership list is null. Even the user's own account needs a matching team entry
                // here.
                canCreateLive = GetTeamMembership()?.Exists(t => t.team_data.owner_id.ToString() == ownerId && t.CanCreateLive);
            }
            return ok;
        }
        /// <summary>
        /// Serialized to JSON and embedded as the storageId string in ExchangeOAuthCodeToToken's
        /// result.
        /// </summary>
        [Serializable]
        private class StorageIdObj {
            public string userId, username;
        }
    }
}
