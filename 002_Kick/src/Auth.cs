/*
 * Handles Kick authorization and stream setup for one channel. OAuth token fields are saved to and
 * loaded from profile data, and tokens are validated or refreshed through Api. The user and
 * channels are fetched to fill the RTMP URL and stream key. Before a normal stream the code must
 * load the token, confirm one exists, read the channels, and optionally show the title and
 * category dialog and patch the channel, all before the base GetRtmp runs. Username and
 * Channel.Username are kept in step with the user name the API returns, and a mismatch
 * deauthorizes locally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Kick.ApiBase;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.Extensions;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace Kick {
    public class Auth : StreamAuth, IDisposable {
        internal Props _parent = null;

        private const string homeUrl = "https://kick.com";

        private ChannelProps channelProps;

        private bool _isBwTesting;

        /// <summary>
        /// Path of the assembly's location with its extension replaced by ".config.xml".
        /// </summary>
        private readonly string _configXmlFile = Path.ChangeExtension(Assembly.GetExecutingAssembly().Location, ".config.xml");

        public Auth(ChannelProps parent) {
            _parent = parent as Props;
            channelProps = parent;
            // Request timeout inherited from StreamAuth, set to 10000 here.
            this.RequestTimeout = 10000;
        }
        ~Auth() {
            _parent = null;
        }

        public void Dispose() {
            _parent = null;
        }

        public override bool CheckRtmp() {
            // Succeeds only when Channel already holds both an RTMP URL and a stream name; it also
            // refreshes the share link as a side effect.
            return GetRtmp(out string rtmpUrl, out string streamName);
        }

        /// <summary>
        /// Fills streamArgs with the RTMP URL and stream name; returns false and sets Cancel when
        /// the user backs out of the dialog or the channel update.
        /// </summary>
        public override bool GetRtmp(StartStreamArgs streamArgs) {
            if (Channel == null)
                Channel = streamArgs.Channel;

            // When xsplitbwtest is true, the token check, channel lookup and dialog are all
            // skipped, and only the base call and the values Channel already holds are used.
            if (streamArgs.xsplitbwtest == false) { // Normal stream.
                // Loads the saved token, or reloads it when the channel's user changed, before
                // HasAuthToken is tested.
                LoadTokenInfoAsNeeded(false);
                if (!HasAuthToken) {
                    streamArgs.Exception = new ShowMessageException(_parent.GetLocalizedText("msgAuthExpiredOrInvalid"));
                    return false;
                }

                // Errors here are logged rather than shown; the first channel's stream URL and key
                // become the RTMP target, and a null result leaves Channel's existing values in
                // place.
                IEnumerable<Api.Channel> channels = getChannels(false);
                if (channels != null) {
                    Api.Stream stream = channels.FirstOrDefault().stream;
                    Channel.RtmpUrl = stream.url;
                    Channel.StreamName = stream.key;
                }

                if (streamArgs.SuppressPrestreamDialog == false) {
                    DialogResult dialogResult = showPrestreamDialog(out string streamTitle, out string categoryId);
                    if (dialogResult != DialogResult.OK)
                        return !(streamArgs.Cancel = true);

                    // The chosen title and category are pushed to the channel, and cancelling the
                    // error prompt also cancels the stream.
                    dialogResult = patchChannel(streamTitle, categoryId);
                    if (dialogResult != DialogResult.OK)
                        return !(streamArgs.Cancel = true);
                }
            }

            base.GetRtmp(streamArgs);

            if (!string.IsNullOrEmpty(Channel.Username) && !string.IsNullOrEmpty(Channel.Username)) {
                // Username may have changed, Chat client may need an update on the username.
                Username = Channel.Username;
            }

            // Success requires both a non-empty RTMP URL and a non-empty stream name.
            streamArgs.RtmpUrl = Channel.RtmpUrl;
            streamArgs.StreamName = Channel.StreamName;

            return !string.IsNullOrEmpty(Channel.RtmpUrl)
                && !string.IsNullOrEmpty(Channel.StreamName);
        }

        #region Prestream

        private const string PROFILE_DATA_STREAM_TITLE = "stream_title";
        private const string PROFILE_DATA_CATEGORY_ID = "category_id";

        /// <summary>
        /// Reads per-profile settings, defaulting to the parent's ProfileId2 when no profile id is
        /// given.
        /// </summary>
        private T getProfileData<T>(string name, string profileId = null) {
            if (string.IsNullOrEmpty(profileId))
                profileId = _parent.ProfileId2;
            return _parent.GetProfileData<T>(profileId, name);
        }

        private void setProfileData(string name, object value, string profileId = null) {
            if (string.IsNullOrEmpty(profileId))
                profileId = _parent.ProfileId2;
            _parent.SetProfileData(profileId, name, value);
        }

        /// <summary>
        /// Seeds the popup with the saved title and category, shows it modally over the main form,
        /// and saves the new values only on OK; on any other result the out values are the
        /// previously saved ones.
        /// </summary>
        private DialogResult showPrestreamDialog(out string streamTitle, out string categoryId) {
            string title = getProfileData<string>(PROFILE_DATA_STREAM_TITLE);
            string catId = getProfileData<string>(PROFILE_DATA_CATEGORY_ID);

            DialogResult dialogResult = DialogResult.None;

            using (new WaitCursorBackground()) {
                var iw = (Form)_parent.Host.CallFunction2("getmainform");

                // A minimized owner is restored so the modal popup has a visible parent.
                if (iw.WindowState == FormWindowState.Minimized)
                    iw.WindowState = FormWindowState.Normal;

                // The popup is built on the main form's thread, and it mirrors the main window's
                // topmost state so it does not open behind it.
                StreamPopup popup = null;
                iw.InvokeIfRequired(() => {
                    popup = new StreamPopup(_parent) {
                        Title = title,
                        CategoryId = catId
                    };

                    if (Win32.IsWindowTopMost(iw.Handle)) {
                        popup.TopMost = true;
                    }

                    popup.Init();
                });

                // Pumps UI messages while the popup's firstLoadEnd flag is true, stopping early
                // when DoEvents returns true.
                while (popup.firstLoadEnd == true) {
                    if (QuameLix.ControlLibrary.Utils.DoEvents()) {
                        break;
                    }
                }

                iw.InvokeIfRequired(() => {
                    // The owner is re-enabled before ShowDialog, since the modal popup is shown
                    // against it.
                    if (iw.Enabled == false) {
                        iw.Enabled = true;
                    }

                    dialogResult = popup.ShowDialog(iw);

                    // After the dialog closes, an activation message is sent to the main window so
                    // it regains activation.
                    if (iw != null)
                        WinApi.SendMessage(iw.Handle, WinApi.WM_ACTIVATE, (IntPtr)QuameLix.ControlLibrary.Utils.MakeDWord(1, 0), iw.Handle);
                });

                if (dialogResult == DialogResult.OK) {
                    title = popup.Title;
                    catId = popup.CategoryId;

                    setProfileData(PROFILE_DATA_STREAM_TITLE, title);
                    setProfileData(PROFILE_DATA_CATEGORY_ID, catId);
                }
            }

            streamTitle = title;
            categoryId = catId;

            return dialogResult;
        }
        #endregion Prestream

        public override bool GetRtmp(out string rtmpUrl, out string streamName) {
            streamName = Channel.StreamName;
            rtmpUrl = Channel.RtmpUrl;
            Channel.Link = ShareLink = string.Format("{0}/{1}", homeUrl, Channel.StreamChannel);

            return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
        }

        public override void OnBeforeStreamStop(StartStreamArgs streamArgs) {
            base.OnBeforeStreamStop(streamArgs);
            if (_parent != null) {
                // Asks the host to re-enable the main menu, guarded in case the parent was already
                // released by Dispose.
                _parent.Host.CallFunction2("enable-mainmenu");
            }
        }

        public override Dictionary<string, string> GetChannels() {

            var channels = new Dictionary<string, string>();
            IEnumerable<Api.Channel> resp = getChannels();
            if (resp != null) {
                foreach (Api.Channel c in resp) {
                    Api.Stream stream = c.stream;
                    channels[c.slug] = string.Format("{0}|{1}", stream.url, stream.key);
                }
            }
            return channels;
        }

        private IEnumerable<Api.Channel> getChannels() {
            return getChannels(true);
        }
        /// <summary>
        /// Returns null with no token or on ApiException; showError chooses between an error
        /// dialog, with the message padded by two blank lines on each side, and a log entry.
        /// </summary>
        private IEnumerable<Api.Channel> getChannels(bool showError) {
            IEnumerable<Api.Channel> ret = null;
            if (HasAuthToken) {
                try {
                    ret = Api.GetChannels();
                } catch (ApiBase.ApiException ex) {
                    if (showError) {
                        _parent.ShowError(string.Format(_parent.GetLocalizedText("msgGetChannels_APIError"), string.Format("{1}{1}{0}{1}{1}", ex.Message, Environment.NewLine)));
                    } else {
                        Utils.LogException(ex, "Get-channels had an error");
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// With revokeOnApi, the token is first revoked on the API and then cleared locally;
        /// SaveTokenInfo then writes the resulting state into profile data.
        /// </summary>
        internal void DeauthorizeAndSave(bool revokeOnApi = true) {
            if (revokeOnApi) {
                Api.RemoveAccessToken();
            }
            Api.ClearAccessToken();
            SaveTokenInfo();
        }

        #region Authentication

        internal void ToggleAuthorization(IWin32Window caller) {
            // The account counts as signed in only with both a token and a known Username;
            // otherwise the authorization flow runs.
            if (HasAuthToken && !string.IsNullOrEmpty(Username)) {
                DeauthorizeAndSave();
            } else {
                authorizeAndSave(caller);
            }
        }

        private bool authorizeAndSave(IWin32Window caller) {
            bool authorized;
            using (ExternalAuth extAuth = new ExternalAuth()) {
                // Runs the external auth process against an auth URL built from a freshly
                // generated code verifier, and reports success through authorized.
                extAuth.DoAuthProc(this, _parent, _parent.Host, Api.GetAuthUrl(Utility.GenerateCodeVerifier()), out authorized);
            }

            return authorized;
        }

        internal bool HasAuthToken {
            get { return Api.HasAccessToken; }
        }

        internal bool CheckAuthorizationState() {
            return CheckAuthorizationState(_parent, _parent.Text);
        }

        internal bool CheckAuthorizationState(IWin32Window owner, string text) {
            if (!HasAuthToken) {
                _parent.ShowError(owner, _parent.GetLocalizedText("msgAuthorizeRequired"), text);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stored token data is rewritten only when the refresh succeeded and a new token was
        /// actually issued; the optional flag passes along whether the token is known to be
        /// expired.
        /// </summary>
        internal bool RefreshAuthTokenAsNeeded(bool? isTokenDataExpired = null) {
            bool tokenWasRefreshed;
            bool result = Api.RefreshAccessTokenAsNeeded(out tokenWasRefreshed, isTokenDataExpired);
            if (result && tokenWasRefreshed) {
                // Token was refreshed.
                // Update stored authentication data.
                SaveTokenInfo();
            }

            return result;
        }

        internal bool ProcessAuthResult(string param) {
            Utility.WriteToDebugView("ProcessAuthResult triggered", "pvdebug");
            // Only JSON object text is parsed; any other param returns false without an error.
            if (param.StartsWith("{")) {
                OAuthResultXbcBeta result = Utils.FromJson<OAuthResultXbcBeta>(param);
                if (!string.IsNullOrEmpty(result.code)) {
                    // Returns true once a code is present, whatever the exchange result; a missing
                    // code shows the returned error, or a generic message when there is none.
                    ExchangeOAuthCodeToToken(result.code);
                    return true;
                }

                _parent.ShowError(result != null && !string.IsNullOrEmpty(result.error) ? result.error : _parent.GetLocalizedText("msgAPIError"));

            }
            return false;
        }

        public override string ExchangeOAuthCodeToToken(string code) {
            Utility.WriteToDebugView("ExchangeOAuthCodeToToken triggered", "pvdebug");
            // On success, the user is reloaded and the token saved; the JSON result carries the
            // token, the username and a nested JSON storageId, and is returned only when the user
            // has a name and a non-zero id.
            if (!string.IsNullOrEmpty(code) && Api.GetAccessTokenFromCode(code)) {
                // Token updated, save details.
                doPostAuthProc();
                return (User != null && !string.IsNullOrEmpty(User.name) && User.user_id != 0)
                    ? Utils.ToJson(new XbcConfigTokenObject() {
                        token = Api.AccessTokenInstance.access_token,
                        username = Username,
                        storageId = Utils.ToJson(new StorageIdObj() {
                            userId = User.user_id.ToString(),
                            username = Username
                        }),
                    })
                    : null;
            }

            return null;
        }

        private void doPostAuthProc() {
            // Both usernames are cleared so that getUser adopts the name from the API instead of
            // comparing it against a stale one and deauthorizing.
            Channel.Username = Username = null;
            getUser();

            SaveTokenInfo();
        }

        [Serializable]
        private class StorageIdObj {
            public string userId;
            public string username;
        }

        public Api.User User { get; private set; }

        internal bool GetUserAsNeeded(bool showErrorOnApiException = true) {
            return HasAuthToken && getUser(showErrorOnApiException);
        }
        /// <summary>
        /// Fetches the user and makes sure Channel exists, taking the parent's channel or a stored
        /// clone of the defaults. If Channel.Username is set and differs from the API name, the
        /// token is cleared locally without revoking and the method returns false; otherwise
        /// Username is filled from the channel.
        /// </summary>
        private bool getUser(bool showErrorOnApiException = true) {
            try {
                User = Api.GetUser();
            } catch (ApiException ex) {
                if (showErrorOnApiException) {
                    _parent.ShowError(string.Format(_parent.GetLocalizedText("msgGetUsers_APIError"), string.Format("{1}{1}{0}{1}{1}", ex.Message, Environment.NewLine)));
                } else {
                    Utils.LogException(ex, "Get-user had an error");
                }
                return false;
            }

            if (User == null)
                return false;

            if (Channel == null) {
                Channel = _parent.Channel ?? (_parent.Channel = _parent.ChannelDefaultsInt.Clone());
            }

            if (string.IsNullOrEmpty(Channel.Username)) {
                Channel.Username = User.name;
            } else if (Channel.Username != User.name) {
                DeauthorizeAndSave(false);
                return false;
            }

            if (string.IsNullOrEmpty(Username)) {
                Username = Channel.Username;
            }
            return true;
        }

        /// <summary>
        /// Writes the five token fields into profile data, storing nulls when no token instance
        /// exists.
        /// </summary>
        internal void SaveTokenInfo() {
            Api.AccessToken token = Api.AccessTokenInstance;
            string accessToken, expiresIn, refreshToken, scope, tokenType;
            accessToken = expiresIn = refreshToken = scope = tokenType = null;
            if (token != null) {
                accessToken = token.access_token;
                expiresIn = token.expires_in;
                refreshToken = token.refresh_token;
                scope = token.scope;
                tokenType = token.token_type;
            }

            // The debug line logs only the service name and the channel username, not the token
            // values.
            Utility.WriteToDebugView(string.Format("Saving {0} token for user: {1}", Props.ServiceName, Channel == null ? null : Channel.Username));

            setProfileData("access_token", accessToken);
            setProfileData("expires_in", expiresIn);
            setProfileData("refresh_token", refreshToken);
            setProfileData("scope", scope);
            setProfileData("token_type", tokenType);
        }

        internal void LoadTokenInfoAsNeeded(bool isAdding = false) {
            bool tokenAuthSucceeded;
            bool tokenExpired;

            LoadTokenInfoAsNeeded(out tokenAuthSucceeded, out tokenExpired, isAdding);
        }

        /// <summary>
        /// When isAdding is true, any loaded token is cleared and nothing is loaded. Otherwise the
        /// stored token is loaded when none is held or the channel's username differs from the
        /// loaded user's name, and both access and refresh tokens must be present before it is set
        /// and checked.
        /// </summary>
        internal void LoadTokenInfoAsNeeded(out bool tokenCheckedAndSucceeded, out bool tokenExpired, bool isAdding = false) {
            tokenCheckedAndSucceeded = tokenExpired = false;

            if (isAdding) {
                if (HasAuthToken)
                    Api.ClearAccessToken();
                return;
            }

            Channel channel = Channel ?? (Channel = _parent.Channel);
            string username = channel == null ? null : channel.Username;
            if (!HasAuthToken || username != (User == null ? null : User.name)) { // Not loaded, or the channels are different.
                Utility.WriteToDebugView(string.Format("Loading {0} token for user: {1}", Props.ServiceName, username));

                string accessToken = getProfileData<string>("access_token");
                string refreshToken = getProfileData<string>("refresh_token");

                if (!string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(refreshToken)) {
                    string expiresIn = getProfileData<string>("expires_in");
                    string scope = getProfileData<string>("scope");
                    string tokenType = getProfileData<string>("token_type");

                    Api.SetAccessToken(accessToken, refreshToken, expiresIn, scope, tokenType);
                    tokenCheckedAndSucceeded = CheckToken(out tokenExpired);
                }
            }
        }

        /// <summary>
        /// Queries token info and clears the token when the result is null or an ApiException
        /// occurs. An "Unauthorized" error, compared case-insensitively, triggers a refresh that is
        /// given the expiry flag; otherwise expired reports the data's expiry and the result is the
        /// call's success.
        /// </summary>
        internal bool CheckToken(out bool expired) {
            expired = false;
            Api.TokenInfo info = null;
            try {
                info = Api.GetTokenInfo(false);

                if (info == null) {
                    Api.ClearAccessToken();
                    return false;
                }

                if ("Unauthorized".Equals(info.ErrorMessage, StringComparison.InvariantCultureIgnoreCase)) {
                    return RefreshAuthTokenAsNeeded(info.data.IsExpired);
                }

                expired = info.data.IsExpired;

                return info.IsSuccessful;
            } catch (ApiException e) {
                Utility.WriteException(e);
                Api.ClearAccessToken();

                return false;
            }
        }

        /// <summary>
        /// Returns the first live stream's viewer_count, or -1 when no user can be loaded, the call
        /// fails, or no streams are listed.
        /// </summary>
        internal int GetViewerCount() {
            bool loaded = User != null
                || GetUserAsNeeded(false);

            if (!loaded) {
                bool tokenChecked;
                // The fallback path needs a valid and unexpired token before it loads the user.
                loaded = HasAuthToken
                    && CheckToken(out tokenChecked)
                    && !tokenChecked
                    && (User != null || GetUserAsNeeded(false));
            }

            if (loaded) {
                var resp = Api.GetLivestreams(User.user_id);

                bool tokenChecked;
                // After an "Unauthorized" reply, the token is checked, and possibly refreshed, and
                // the request is retried once.
                if ("Unauthorized".Equals(resp.ErrorMessage, StringComparison.InvariantCultureIgnoreCase)
                    && CheckToken(out tokenChecked) && !tokenChecked) {
                    resp = Api.GetLivestreams(User.user_id);
                }

                if (resp.IsSuccessful) {
                    var streams = resp.data;
                    if (streams != null && streams.Count > 0) {
                        return streams[0].viewer_count;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns null when the API call throws, after logging the exception.
        /// </summary>
        internal string GetCategory(string id) {
            Api.Category ret = null;
            try {
                ret = Api.GetCategory(id);
            } catch (ApiException ex) {
                Utils.LogException(ex);
                return null;
            }

            return ret.name;
        }

        internal IEnumerable<Api.Category> GetCategories(string searchString, int? page = null) {
            IEnumerable<Api.Category> ret = null;

            try {
                ret = Api.GetCategories(searchString, page);
            } catch (ApiException ex) {
                Utils.LogException(ex);
                return null;
            }

            return ret;
        }

        /// <summary>
        /// On ApiException, the user sees an OK/Cancel error over the main form and their choice is
        /// returned; OK lets the stream continue even though the update failed.
        /// </summary>
        private DialogResult patchChannel(string streamTitle, string categoryId) {
            try {
                Api.PatchChannel(streamTitle, categoryId);
            } catch (ApiException ex) {
                Form mainForm = (Form)_parent.Host.CallFunction2("getmainform");
                return _parent.ShowError(mainForm,
                    string.Format(_parent.GetLocalizedText("msgPatchChannels_APIError"), ex.Message),
                    Channel.DisplayName,
                    MessageBoxButtons.OKCancel,
                    null,
                    null,
                    null,
                    "convert=1");
            }

            return DialogResult.OK;
        }

        #endregion Authentication
    }
}
