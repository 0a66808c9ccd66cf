/*
 * Connects a streaming add-in to Dailymotion through OAuth: it obtains, stores and reloads access
 * tokens, lists the user's live videos as channels and ingest servers as RTMP targets, and works
 * out the publish URL and stream name when a stream starts. Authorized requests go through
 * CallAuthorizedMethodWithRefresh, which retries after a successful token refresh and deauthorizes
 * on TLS or proxy failures; CallListMethod pages through it. Token state lives in AccessTokenJson
 * and is written by SaveUserData and read back by LoadTokenCredentials under a key made from the
 * parent's service id and the user name. During a stream start, OnBeforeGetBestLocationAsync may
 * post a game-picker dialog and OnAfterGetBestLocationAsync polls drSetGame until that dialog
 * answers, so the two must run as a pair. The class also launches ad breaks and deletes videos by
 * id or by URL.
 */
namespace DailyMotion
{
    using DailyMotion.ApiBase;
    using BriviRa.StreamingSdk;
    using BriviRa.Quamelix.AddinFramework;
    using BriviRa.Quamelix.AddinFramework.Classes;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Windows.Forms;
    using QuameLix;
    using QuameLix.ControlLibrary;
    using Utils = BriviRa.Quamelix.AddinFramework.Utils;

    internal class oAuthDailyMotion : StreamAuth
    {
        /// <summary>
        /// Key in the channel's RTMP config that holds the bandwidth-test video id, stored beside
        /// the "videoId" entry.
        /// </summary>
        const string BandwidthTestVideoIdKey = "bwtVideoId";

        /// <summary>
        /// Serialized to JSON as the storageId of the token object that ExchangeOAuthCodeToToken
        /// returns, pairing the account id with its user name.
        /// </summary>
        [Serializable]
        class StorageIdObj
        {
            public string userId = null;
            public string username = null;
        }

        /// <summary>
        /// Service name handed to OAuthBase.GenerateServiceAPIHash.
        /// </summary>
        internal const string service = "dailymotion";

        private string _apiDomain;
        public override string ApiDomain
        {
            get
            {
                // The host is parsed once and cached; with this literal the result is
                // "api.dailymotion.com".
                if (string.IsNullOrEmpty(_apiDomain))
                    _apiDomain = new Uri("https://api.dailymotion.com").Host;
                return _apiDomain;
            }
        }

        private string ProfileId
        {
            // Profile storage key: the parent's service id text followed by the user name, e.g. id
            // 7 and user "bob" give "7bob". A missing parent or user name becomes an empty string,
            // so each user of a service gets separate stored tokens.
            get { return (Parent == null ? "" : Parent.ServiceId.ToString()) + (Username ?? ""); }
        }

        /// <summary>
        /// Live videos keyed by id, replaced on each authorized GetChannels call; GetRtmpTargets
        /// takes ingests from it and ShowAds looks up VideoId in it.
        /// </summary>
        public IDictionary<string, Video> Videos = new Dictionary<string, Video>();

        private frmDailyMotion Parent;
        /// <summary>
        /// Handshake with the game dialog: None means the answer is pending, OK means a game was
        /// picked, and any other value means no update. OnAfterGetBestLocationAsync waits while
        /// this stays None.
        /// </summary>
        private DialogResult drSetGame = System.Windows.Forms.DialogResult.None;
        private string gameId;
        /// <summary>
        /// True only while GetRtmp(StartStreamArgs) runs base.GetRtmp for a bandwidth test; the
        /// out-parameter GetRtmp overload reads it to pick the video and the early return.
        /// </summary>
        private bool _BwTestFromStartStream;
        /// <summary>
        /// Video resolved by the last out-parameter GetRtmp call; OnBeforeGetBestLocationAsync
        /// reads its channel and ShowAds reuses it instead of fetching again.
        /// </summary>
        private Video activeVideo;

        public oAuthDailyMotion(frmDailyMotion parent)
        {
            // The instance starts with a fresh AuthToken, so HasSavedAuthorization depends on
            // LoadTokenCredentials or a code exchange; the certificate handlers are added to
            // static OAuthBase members, so each new instance adds another pair.
            this.Parent = parent;
            this.AccessTokenJson = new AuthToken();
            BriviRa.Quamelix.AddinFramework.OAuthBase.VerifyCertErrorHandler2 += VerifyCertError;
            BriviRa.Quamelix.AddinFramework.OAuthBase.ShowCertErrorHandler2 += ShowCertError;
        }

        private void ShowCertError(string message, string title, string icon)
        {
        }

        /// <summary>
        /// For URLs starting with the token endpoint (case-insensitive) this reports
        /// usesFailoverAuth as true and returns false; for any other URL it returns true with
        /// usesFailoverAuth false.
        /// </summary>
        private bool VerifyCertError(string url, HttpWebRequest request, out bool usesFailoverAuth)
        {
            var _usesFailoverAuth = url.StartsWith("https://api.dailymotion.com/oauth/token", StringComparison.InvariantCultureIgnoreCase);
            usesFailoverAuth = _usesFailoverAuth;
            return !_usesFailoverAuth;
        }

        ~oAuthDailyMotion()
        {
            Parent = null;
        }

        public void Dispose()
        {
            Parent = null;
        }

        public AuthToken AccessTokenJson
        {
            get;
            private set;
        }

        public string UserId
        {
            get;
            private set;
        }

        /// <summary>
        /// Stored in the channel's RTMP config; with no channel the getter returns null and the
        /// setter does nothing, so Deauthorize can clear it without a channel.
        /// </summary>
        public string VideoId
        {
            get { return Channel == null ? null : Channel.GetRtmpConfig("videoId"); }
            set { if (Channel != null) Channel.SetRtmpConfig("videoId", value); }
        }

        /// <summary>
        /// Unlike VideoId there is no null check here, so Channel must be set before this is read
        /// or written.
        /// </summary>
        public string BandwidthTestVideoId
        {
            get { return Channel.GetRtmpConfig(BandwidthTestVideoIdKey); }
            set { Channel.SetRtmpConfig(BandwidthTestVideoIdKey, value); }
        }


        public override bool CheckRtmp()
        {
            return HasSavedAuthorization;
        }

        internal bool HasSavedAuthorization
        {
            get
            {
                // Only a non-empty access token counts; the refresh token and expiry are not
                // checked, so an expired token still reports true until an API call fails.
                return AccessTokenJson != null && AccessTokenJson.access_token != null && AccessTokenJson.access_token != "";
            }
        }


        internal bool CheckAuthorizationState()
        {
            // Uses the parent form as both the dialog owner and the title source, so Parent must
            // be set.
            return CheckAuthorizationState(Parent, Parent.Text);
        }

        internal bool CheckAuthorizationState(IWin32Window owner, string text)
        {
            if (!HasSavedAuthorization)
            {
                Parent.ShowError(owner, this.Parent.GetLocalizedText("msgAuthorizeRequired"), text);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Calls the API with the current token; on an ApiException a TLS or proxy failure
        /// deauthorizes and rethrows, an expired token that refreshes successfully retries the
        /// call, and anything else rethrows the original exception.
        /// </summary>
        public T CallAuthorizedMethodWithRefresh<T>(string resourceUri, object arguments, string method)
        {
            T tOut;

            while (true)
            {
                try
                {
                    // The token is read again on each pass, so a retry uses the token stored by
                    // TryRefreshAccessToken.
                    tOut = Api.CallAuthorizedMethod<T>(resourceUri, arguments, method, AccessTokenJson.access_token);
                }
                catch (ApiBase.ApiException ae)
                {
                    if (IsSecurityError(ae))
                        DeauthorizeAndSave();
                    else if (IsTokenExpiredError(ae) && TryRefreshAccessToken())
                        continue;
                    throw;
                }
                break;
            }

            return tOut;
        }

        /// <summary>
        /// True only when the ApiException wraps a WebException whose status is a trust failure, a
        /// secure-channel failure or a proxy prohibition; null input or any other inner exception
        /// gives false.
        /// </summary>
        static private bool IsSecurityError(ApiBase.ApiException e)
        {
            if (e == null)
                return false;

            WebException we = e.InnerException as WebException;

            if (we == null)
                return false;

            return (we.Status == WebExceptionStatus.TrustFailure || we.Status == WebExceptionStatus.SecureChannelFailure || we.Status == WebExceptionStatus.RequestProhibitedByProxy);
        }

        /// <summary>
        /// True only for a DMApiException whose error response carries the AccessTokenExpired code;
        /// any other exception type gives false.
        /// </summary>
        static private bool IsTokenExpiredError(ApiBase.ApiException e)
        {
            if (e == null)
                return false;

            DMApiException de = e as DMApiException;

            if (de == null)
                return false;

            var errorCode = de.ErrorResponse.error.code;

            return errorCode == ErrorCode.AccessTokenExpired;
        }

        /// <summary>
        /// Replaces the whole token with one obtained from the refresh token and persists it. If
        /// the refresh itself fails with an expired-token error the account is deauthorized; other
        /// failures leave the token as it was. False makes the caller rethrow its original
        /// exception.
        /// </summary>
        private bool TryRefreshAccessToken()
        {
            try
            {
                AccessTokenJson = Api.GetAccessTokenFromRefreshToken(AccessTokenJson.refresh_token);
                SaveUserData();
                return true;
            }
            catch (Exception e)
            {
                if (IsTokenExpiredError(e as ApiBase.ApiException))
                    DeauthorizeAndSave();

                return false;
            }
        }

        /// <summary>
        /// Returns null when not authorized; otherwise it maps unique video titles to video URLs,
        /// refreshing Videos on the way.
        /// </summary>
        public override Dictionary<string, string> GetChannels()
        {
            Dictionary<string, string> channels = null;

            if (HasSavedAuthorization)
            {
                // ToDictionary throws if the API returns two videos with the same id.
                Videos = (from v in GetAllLiveVideos() select v).ToDictionary(v => v.id);

                channels = new Dictionary<string, string>();

                foreach (var video in Videos.Values)
                {
                    var title = Parent.GetUniqueTitle(video);
                    channels[title] = video.url;
                }

                // With no live videos a single placeholder entry with an empty URL is added, so
                // the result below is null only when there is no saved authorization.
                if (channels.Count == 0)
                    channels.Add(Parent.CreateNewVideoLabel, "");

            }

            channels = channels == null || channels.Count == 0 ? null : channels;

            return channels;
        }

        /// <summary>
        /// Fetches every page of the user's videos with the "all-live" filter, then keeps those
        /// whose mode is "live".
        /// </summary>
        private IEnumerable<Video> GetAllLiveVideos()
        {
            IEnumerable<Video> videos = new List<Video>();
            try
            {
                videos = CallListMethod<Video>(
                    "me/videos",
                    new Dictionary<string, object> { { "fields", "access_error,channel,created_time,id,live_ingests,live_publish_url,mode,private,title,url,live_auto_record" }, { "filters", "all-live" } },
                    "GET");
            }
            catch (ApiBase.ApiException ae)
            {
                var we = ae.InnerException as WebException;
                // Only timeouts are absorbed: they are logged, an error is shown and an empty list
                // is returned; every other API failure propagates.
                if (we == null || we.Status != WebExceptionStatus.Timeout)
                    throw;
                if (Parent.DevDebug)
                    Utility.WriteException(ae);
                Utils.LogException(ae, "Error in getting live videos", "", "");
                Parent.ShowError(this.Parent.GetLocalizedText("msgAPIError"));
            }

            return videos.Where(v => v.mode == "live");
        }

        /// <summary>
        /// Used when the user has no live videos: fetches one page of up to 10 public videos and
        /// collects their ingest servers.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> GetFirstPublicIngests()
        {
            IEnumerable<Video> videos = new List<Video>();
            try
            {
                videos = CallListMethod<Video>(
                    "videos",
                    new Dictionary<string, object> { { "fields", "access_error,live_ingests" } },
                    "GET", 1, 10);
            }
            catch (ApiBase.ApiException ae)
            {
                var we = ae.InnerException as WebException;
                if (we == null || we.Status != WebExceptionStatus.Timeout)
                    throw;
                if (Parent.DevDebug)
                    Utility.WriteException(ae);
                Utils.LogException(ae, "Error in getting ingest servers", "", "");
                // Unlike GetAllLiveVideos, a timeout here becomes a ShowMessageException instead
                // of an empty result.
                throw new ShowMessageException(this.Parent.GetLocalizedText("msgAPIError"));
            }

            // Distinct compares key and value together, so one name with two URLs stays as two
            // pairs.
            var ret = videos.SelectMany(v => v.live_ingests).Distinct();
            return ret;
        }

        private IEnumerable<T> CallListMethod<T>(string resourceUri, IDictionary<string, object> arguments, string method)
        {
            // A maxPages of 0 means no page limit, with 100 items per page.
            return CallListMethod<T>(resourceUri, arguments, method, 0, 100);
        }

        /// <summary>
        /// Requests pages starting at 1 until the server reports no more or the page limit is
        /// passed, then concatenates the lists in page order.
        /// </summary>
        private IEnumerable<T> CallListMethod<T>(string resourceUri, IDictionary<string, object> arguments, string method, int maxPages, int maxResponsesPerPage)
        {
            // Copying the arguments keeps the caller's dictionary free of the limit and page
            // entries.
            IDictionary<string, object> args = new Dictionary<string, object>(arguments);
            args["limit"] = maxResponsesPerPage;
            var responses = new List<IList<T>>();

            bool unlimited = maxPages <= 0;

            args["page"] = 1;

            // Example: maxPages 1 and has_more true sets page to 2, and 2 <= 1 fails, so only the
            // first page is returned.
            while (unlimited || (int)args["page"] <= maxPages)
            {
                var listObj = CallAuthorizedMethodWithRefresh<ListObject<T>>(resourceUri, args, method);

                responses.Add(listObj.list);
                if (!listObj.has_more)
                    break;

                // The next page number comes from the page the server reports, plus one, not from
                // a local counter.
                args["page"] = listObj.page == null ? null : (int?)listObj.page + 1;
            }

            // The flattening is lazy and enumerates the already collected lists.
            return from list in responses from obj in list select obj;
        }

        /// <summary>
        /// Always contains the auto-ingest label mapped to itself; when authorized, it adds valid
        /// ingest URLs by name and makes sure the default ingest URL appears under some label.
        /// </summary>
        public override Dictionary<string, string> GetRtmpTargets()
        {
            Dictionary<string, string> rtmpTargets = new Dictionary<string, string>()
            {
                {Parent.AutoIngestLabel, Parent.AutoIngestLabel}
            };

            IEnumerable<KeyValuePair<string, string>> ingests;

            if (HasSavedAuthorization)
            {
                string defaultIngestUrl = null;

                if (Parent.ActiveVideo != null)
                    defaultIngestUrl = Parent.ActiveVideo.GetDefaultRtmpUrl();

                // Default URL chain: the active video's default RTMP URL, then the channel's
                // RtmpUrl, then an empty string.
                if (string.IsNullOrEmpty(defaultIngestUrl))
                    defaultIngestUrl = this.Channel.RtmpUrl ?? "";

                // Ingests come from the cached live videos when there are any, otherwise from
                // public videos via an API call.
                ingests = Videos.Any() ?
                    Videos.Values.SelectMany(v => v.live_ingests).Distinct() :
                    GetFirstPublicIngests();

                foreach (var kvp in ingests)
                {
                    Uri url;
                    // Ingests whose URL is not absolute are dropped, and a later ingest with the
                    // same name overwrites an earlier one.
                    if (Uri.TryCreate(kvp.Value, UriKind.Absolute, out url))
                    {
                        rtmpTargets[kvp.Key] = url.AbsoluteUri;
                    }
                }

                // A default KeyValuePair has a null Key, so a null key means no entry holds the
                // default URL.
                var kvp2 = rtmpTargets.FirstOrDefault(kvp => kvp.Value.Equals(defaultIngestUrl));

                // Without a match, the default URL is added under the default label; with a match
                // the default label is renamed to that entry's name, e.g. an ingest named "Paris"
                // holding the same URL becomes the default label.
                if (kvp2.Key == null)
                {
                    rtmpTargets[Parent.DefaultIngestLabel] = defaultIngestUrl;
                }
                else
                {
                    Parent.DefaultIngestLabel = kvp2.Key;
                }
            }

            rtmpTargets = rtmpTargets == null || rtmpTargets.Count == 0 ? null : rtmpTargets;

            return rtmpTargets;
        }

        public override bool IsAutoSelectLocation(StartStreamArgs streamArgs)
        {
            return IsAutoSelectLocation(streamArgs.Channel);
        }

        /// <summary>
        /// Location is auto-selected when there is no preferred URL or when either URL is the
        /// "dummy" placeholder.
        /// </summary>
        static private bool IsAutoSelectLocation(Channel channel)
        {
            return string.IsNullOrEmpty(channel.PreferredRtmpUrl) || channel.RtmpUrl == "dummy" || channel.PreferredRtmpUrl == "dummy";
        }

        /// <summary>
        /// Trims the ingest candidates before the best-location test and decides whether a game
        /// prompt is needed.
        /// </summary>
        public override void OnBeforeGetBestLocationAsync(StartStreamArgs streamArgs)
        {
            base.OnBeforeGetBestLocationAsync(streamArgs);

            // The auto entry is not a real server, so it is removed; the default entry is removed
            // when there is no RTMP URL and repointed at a valid one, while an invalid non-empty
            // URL leaves it untouched.
            streamArgs.IngestsRemove(Parent.AutoIngestLabel);


            if (string.IsNullOrEmpty(streamArgs.RtmpUrl))
            {
                streamArgs.IngestsRemove(Parent.DefaultIngestLabel);
            }
            else if (streamArgs.RtmpUrl.IsValidRtmpUrl())
            {
                streamArgs.Ingests[Parent.DefaultIngestLabel] = streamArgs.RtmpUrl;
            }

            Parent.WriteLogLine(null);
            Parent.WriteLogLine(string.Format("Ingest Test - {0}", frmDailyMotion.MenuName));
            Parent.WriteLogLine(Parent.GetLocalizedText("BwTester_Autosel"));

            // Reads activeVideo, so GetRtmp must have resolved it first; for any other case
            // drSetGame is set to Cancel so the later wait ends at once.
            if (frmDailyMotion.AskForGameName && activeVideo.channel == "videogames")
            {
                // Resetting to None before posting keeps the wait from seeing an answer left over
                // from an earlier stream.
                drSetGame = System.Windows.Forms.DialogResult.None;
                gameId = null;
                AskToSetGameName();
            }
            else
            {
                drSetGame = System.Windows.Forms.DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Posts the dialog to the add-in's synchronization context so it opens there rather than
        /// on the calling thread; it writes its answer to drSetGame and gameId.
        /// </summary>
        private void AskToSetGameName()
        {
            base.Context.Post(delegate
            {
                using (SetGame frmSetGame = new SetGame(Parent))
                {
                    // The dialog becomes topmost when the host's main form is, so it stays above
                    // that form.
                    System.Windows.Forms.Form mainForm = (Form)Parent.Host.CallFunction2("getmainform", new object[0]);
                    if (Win32.IsWindowTopMost(mainForm.Handle))
                        frmSetGame.TopMost = true;

                    drSetGame = frmSetGame.ShowDialog(mainForm);

                    // gameId is set only for OK, so cancelling never sends a game.
                    gameId = drSetGame == System.Windows.Forms.DialogResult.OK ? frmSetGame.GameId : null;
                }
            }, null);
        }

        /// <summary>
        /// Runs the base step and, even if it throws, waits for the game dialog's answer before
        /// applying it.
        /// </summary>
        public override void OnAfterGetBestLocationAsync(ref StartStreamArgs streamArgs)
        {
            try
            {
                base.OnAfterGetBestLocationAsync(ref streamArgs);
            }
            finally
            {
                // Polls every 25 ms until AskToSetGameName or OnBeforeGetBestLocationAsync sets a
                // value other than None.
                while (drSetGame == System.Windows.Forms.DialogResult.None)
                {
                    Thread.Sleep(25);
                }

                if (drSetGame == System.Windows.Forms.DialogResult.OK)
                {
                    UpdateVideo(VideoId, new Game() { id = gameId });
                }
            }
        }

        /// <summary>
        /// POSTs the given fields to the video; it returns false when the API returns null or any
        /// exception occurs, after logging it.
        /// </summary>
        private bool UpdateVideo(string videoId, object args)
        {
            try
            {
                var video = Api.CallAuthorizedMethod<Video>("video/" + Utility.UrlEncode(videoId), args, "POST", AccessTokenJson.access_token);
                if (video == null)
                {
                    Utility.WriteToDebugView("Video update failed (please check the log)", "Dailymotion :: ");
                    return false;
                }
            }
            catch (Exception e)
            {
                Utility.WriteException(e);
                Utility.WriteToDebugView("Video update failed:" + e, "Dailymotion :: ");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deauthorize runs first so the emptied state is what gets saved, and Username is cleared
        /// only after SaveUserData, so the write goes to the key that includes the user name.
        /// </summary>
        internal void DeauthorizeAndSave()
        {
            Deauthorize();
            SaveUserData();
            Username = null;
        }

        /// <summary>
        /// Revoking is best effort: any error is swallowed so local state is always cleared,
        /// including the channel's VideoId.
        /// </summary>
        internal void Deauthorize()
        {
            try
            {
                // Same test as HasSavedAuthorization.
                if (AccessTokenJson != null && AccessTokenJson.access_token != null && AccessTokenJson.access_token != "")
                    Api.RevokeToken(AccessTokenJson.access_token);
            }
            catch { }

            VideoId = null;
            AccessTokenJson = new AuthToken();
            UserId = null;
        }

        /// <summary>
        /// Signs out when a token is held, otherwise starts the sign-in flow.
        /// </summary>
        internal void ToggleAuthorization(ChannelProps caller)
        {
            if (HasSavedAuthorization)
                DeauthorizeAndSave();
            else
                AuthorizeAndSave(caller);
        }

        /// <summary>
        /// ExternalAuth runs the flow against the web-server auth URL and reports success through
        /// its out parameter; it is disposed before the result is returned.
        /// </summary>
        private bool AuthorizeAndSave(ChannelProps caller)
        {
            bool bAuthenticated;

            using (var extAuth = new ExternalAuth())
            {
                extAuth.DoAuthProc(this, caller, caller.Host, Api.WebServerAuthUrl, out bAuthenticated);
            }

            return bAuthenticated;
        }

        internal static string ServiceAPIAuthUri
        {
            get { return BriviRa.Quamelix.AddinFramework.OAuthBase.GetServiceAPIAuthUri(); }
        }

        /// <summary>
        /// Works out the RTMP URL and stream name for the current video, starting from "dummy"
        /// placeholders.
        /// </summary>
        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            streamName = "dummy";
            string preferredRtmpUrl = Channel.PreferredRtmpUrl;
            // True when the user picked the default ingest label as the preferred location.
            bool flag = Parent.DefaultIngestLabel.Equals(preferredRtmpUrl);
            bool isAutoSelectLocation = IsAutoSelectLocation(Channel);
            rtmpUrl = isAutoSelectLocation ? "dummy" : Channel.RtmpUrl;

            // The default label with no RTMP URL gives nothing to stream to.
            if (flag && String.IsNullOrEmpty(rtmpUrl))
            {
                return false;
            }
            // For a bandwidth test under the host's new test, the placeholders are accepted
            // without fetching a video.
            if (_BwTestFromStartStream && Parent.Host.UseNewBWTest())
            {
                return true;
            }

            // A normal start needs a selected video; a bandwidth test can go on without one.
            if (!_BwTestFromStartStream && String.IsNullOrEmpty(VideoId))
            {
                return false;
            }

            // A bandwidth test uses its own video when one is stored, otherwise the selected one;
            // GetVideo errors surface as ShowMessageException.
            activeVideo = GetVideo((_BwTestFromStartStream && !string.IsNullOrEmpty(BandwidthTestVideoId)) ? BandwidthTestVideoId : VideoId);

            string defaultUrl;
            activeVideo.SplitPublishUrl(out defaultUrl, out streamName);

            // Default label takes the video's publish base URL, auto selection keeps "dummy", and
            // any other choice uses the preferred URL; both parts must be non-empty for success.
            rtmpUrl = flag ? defaultUrl : isAutoSelectLocation ? "dummy" : Channel.PreferredRtmpUrl;

            return !String.IsNullOrEmpty(rtmpUrl) && !String.IsNullOrEmpty(streamName);
        }

        /// <summary>
        /// API failures become a ShowMessageException carrying the Dailymotion message, or a
        /// generic text when there is none.
        /// </summary>
        private Video GetVideo(string videoId)
        {
            Video v = null;
            try
            {
                v = CallAuthorizedMethodWithRefresh<Video>("video/" + Utility.UrlEncode(videoId), new { fields = "access_error,channel,created_time,id,live_ingests,live_publish_url,title,url,partner" }, "GET");
            }
            catch (ApiBase.ApiException ae)
            {
                string dmError = null;
                if (ae is DMApiException)
                    dmError = (ae as DMApiException).Message;
                if (string.IsNullOrEmpty(dmError))
                    dmError = "Error getting video";
                throw new ShowMessageException(dmError);
            }
            return v;
        }

        /// <summary>
        /// Loads the stored credentials, then validates through the base class with the
        /// bandwidth-test flag set only for that call.
        /// </summary>
        public override bool GetRtmp(StartStreamArgs streamArgs)
        {
            bool fullValidation = true;
            bool invalidTokens = false;

            LoadTokenCredentials();

            _BwTestFromStartStream = streamArgs.xsplitbwtest;

            try
            {
                if (!base.GetRtmp(streamArgs))
                {
                    fullValidation = false;
                }
            }
            finally
            {
                // Clearing the flag in finally keeps later GetRtmp calls from acting as bandwidth
                // tests even if the base call throws.
                _BwTestFromStartStream = false;
            }

            // A missing token is reported as expired or invalid and also clears the channel
            // password.
            if (!HasSavedAuthorization)
            {
                streamArgs.Exception = new ShowMessageException(Parent.GetLocalizedText("msgAuthExpiredOrInvalid"));

                fullValidation = false;
                invalidTokens = true;
            }

            if (!fullValidation)
            {
                if (invalidTokens)
                    streamArgs.Channel.Password = null;

                // Every failure leaves an exception on the arguments; an empty HandledException
                // stands in when no specific error was set.
                if (streamArgs.Exception == null)
                    streamArgs.Exception = new HandledException("");

                return false;
            }

            return fullValidation;
        }

        internal void OnAfterTestBandwidth()
        {
            TryDeleteBandwidthTestVideo();
        }

        /// <summary>
        /// Deletes the bandwidth-test video if one is recorded; delete failures are only logged.
        /// </summary>
        private void TryDeleteBandwidthTestVideo()
        {
            var videoId = BandwidthTestVideoId;

            if (string.IsNullOrEmpty(videoId))
                return;

            try
            {
                try
                {
                    CallAuthorizedMethodWithRefresh<Video>("video/" + Utility.UrlEncode(videoId), null, "DELETE");
                }
                catch (Exception e)
                {
                    Utility.WriteException(e);
                }
            }
            finally
            {
                // The id is cleared in finally, so a failed delete is not retried on the next
                // test.
                BandwidthTestVideoId = null;
            }
        }

        /// <summary>
        /// Reads the token parts and user id for the current profile key into the existing
        /// AccessTokenJson.
        /// </summary>
        internal void LoadTokenCredentials()
        {
            // Without a user name there is no profile to load, so the account is deauthorized and
            // that state saved.
            if (!this.Username.NotNullOrEmpty())
            {
                DeauthorizeAndSave();
                return;
            }

            Utility.WriteToDebugView(string.Format("Loading {0} profile for user: {1}", frmDailyMotion.ServiceName, this.Username));

            AccessTokenJson.access_token = Parent.GetProfileData<string>(ProfileId, "access_token");
            AccessTokenJson.refresh_token = Parent.GetProfileData<string>(ProfileId, "refresh_token");
            AccessTokenJson.expires_in = Parent.GetProfileData<int>(ProfileId, "expires_in");
            UserId = Parent.GetProfileData<string>(ProfileId, "uid");
        }

        /// <summary>
        /// Writes all four keys on every call, so a save without a user name overwrites them with
        /// null.
        /// </summary>
        internal void SaveUserData()
        {
            object _access_token = null;
            object _refresh_token = null;
            object _expires_in = null;
            object _uid = null;

            // Without a user name the stored values are cleared.
            if (this.Username.NotNullOrEmpty())
            {
                _access_token = AccessTokenJson.access_token;
                _refresh_token = AccessTokenJson.refresh_token;
                _expires_in = AccessTokenJson.expires_in;
                _uid = this.UserId;
            }

            Utility.WriteToDebugView(string.Format("Saving {0} profile for user: {1}", frmDailyMotion.ServiceName, this.Username));

            // The key is computed from the current Username, so callers must change Username only
            // after saving.
            Parent.SetProfileData(ProfileId, "access_token", _access_token);
            Parent.SetProfileData(ProfileId, "refresh_token", _refresh_token);
            Parent.SetProfileData(ProfileId, "expires_in", _expires_in);
            Parent.SetProfileData(ProfileId, "uid", _uid);
        }

        internal static string GenerateServiceAPIHash(string json)
        {
            return BriviRa.Quamelix.AddinFramework.OAuthBase.GenerateServiceAPIHash(service, json);
        }

        /// <summary>
        /// Does nothing when no id can be read from the URL; delete failures are logged and not
        /// rethrown.
        /// </summary>
        internal void DeleteVideoByUrl(string url)
        {
            string videoId = GetVideoIdFromUrl(url);
            if (!string.IsNullOrEmpty(videoId))
            {
                try
                {
                    CallAuthorizedMethodWithRefresh<Video>("video/" + Utility.UrlEncode(videoId), null, "DELETE");
                }
                catch (Exception e)
                {
                    Utility.WriteException(e);
                }
            }
        }

        /// <summary>
        /// Splits on "/video/" and "_" and returns the second piece, e.g. "host/video/abc_title"
        /// gives "host", "abc", "title" and so "abc"; a URL with neither separator gives null.
        /// </summary>
        private string GetVideoIdFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return null;

            string[] fragments = url.Split(new[] { "/video/", "_" }, StringSplitOptions.None);

            if (fragments.Length < 2)
                return null;

            return fragments[1];
        }

        /// <summary>
        /// Starts a live ad break on the selected video and reports its length in seconds; each
        /// failed check sets the ad status on the stream monitor and returns false.
        /// </summary>
        public override bool ShowAds(Channel channel, ref ushort length, IStreamStat streamStat)
        {
            var monitor = streamStat == null ? null : streamStat as StreamMonitor;

            // Only a StreamMonitor with no ad already running can start one; any other case falls
            // through to false.
            bool adPending = (monitor != null && !monitor.IsAdsRunning);

            if (adPending)
            {
                // A host without a license blocks ads.
                if (Parent != null && Parent.Host != null && !Parent.Host.HasLicense())
                {
                    Utility.WriteToDebugView("Ad failed: No QuameLix license", "Dailymotion :: ");
                    monitor.SetProperty("PropAdsStatus", "Ad failed: No QuameLix license");
                    return false;
                }

                // Credentials are loaded once if missing and checked again.
                if (!HasSavedAuthorization)
                    LoadTokenCredentials();
                if (!HasSavedAuthorization)
                {
                    Utility.WriteToDebugView("Not authenticated", "Dailymotion :: ");
                    monitor.SetProperty("PropAdsStatus", "Ad failed: Not authenticated");
                    return false;
                }

                // Reuses the cached video before calling the API for it.
                if (activeVideo == null && Videos.ContainsKey(VideoId))
                {
                    activeVideo = Videos[VideoId];
                }

                if (activeVideo == null)
                {
                    try
                    {
                        activeVideo = GetVideo(VideoId);
                    }
                    catch (Exception e)
                    {
                        Utility.WriteException(e);
                        Utility.WriteToDebugView("Ad failed (please check the log)", "Dailymotion :: ");
                        monitor.SetProperty("PropAdsStatus", "Ad failed (please check the log)");
                        return false;
                    }
                }

                // Partner status decides ad eligibility, so a video must be known.
                if (activeVideo == null)
                    return false;

                if (!activeVideo.partner)
                {
                    Utility.WriteToDebugView("Not a partner", "Dailymotion :: ");
                    monitor.SetProperty("PropAdsStatus", "Ad failed: not a partner");
                    return false;
                }

                // Default ad count offered to the user when the host input box is shown.
                int numAd = 2;

                if (Parent != null && Parent.Host != null)
                {
                    string sValue;
                    // A null answer means the prompt was cancelled.
                    sValue = (string)Parent.Host.CallFunction2("inputbox", new object[] { Parent.Text, Parent.GetLocalizedText("lblNumAds"), numAd.ToString() });

                    // The countdown flag is turned off while ads are set up and restored on both
                    // early exits below.
                    monitor.SetProperty("PropAdsReadCountdownTextFromStatus", false);

                    if (sValue == null)
                    {
                        monitor.SetProperty("PropAdsReadCountdownTextFromStatus", true);
                        return false;
                    }

                    // A failed parse sets numAd to 0, which takes the exit below; e.g. "abc" gives
                    // 0 and "25" is cut to 10.
                    Int32.TryParse(sValue, System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo, out numAd);

                    if (numAd < 1)
                    {
                        monitor.SetProperty("PropAdsReadCountdownTextFromStatus", true);
                        return false;
                    }

                    if (numAd > 10)
                    {
                        numAd = 10;
                    }
                }

                try
                {
                    // The POST requests the ad break and asks for its end time in the same call.
                    var v = Api.CallAuthorizedMethod<Video>("video/" + Utility.UrlEncode(VideoId),
                        new Dictionary<string, object> { { "fields", "access_error,live_ad_break_end_time" }, { "live_launch_ad_break", numAd } },
                        "POST", AccessTokenJson.access_token);

                    if (v == null)
                    {
                        Utility.WriteToDebugView("Ad failed (please check the log)", "Dailymotion :: ");
                        monitor.SetProperty("PropAdsStatus", "Ad failed (please check the log)");
                        return false;
                    }

                    long? live_ad_break_end_time = v.live_ad_break_end_time;

                    // No end time means the ad break did not start; the API's access error message
                    // is logged when present.
                    if (!live_ad_break_end_time.HasValue)
                    {
                        Utility.WriteToDebugView("Ad failed: not ready, retry later", "Dailymotion :: ");
                        if (v.access_error.ContainsKey("message"))
                        {
                            Utility.WriteToDebugView(v.access_error["message"]);
                        }
                        monitor.SetProperty("PropAdsStatus", "Ad failed: not ready, retry later");
                        return false;
                    }

                    DateTime now, adEndTime;
                    now = DateTime.Now;
                    // The Unix end time is converted so it can be compared with the local clock.
                    adEndTime = live_ad_break_end_time.Value.UnixTimeStampToDateTime();

                    Utility.WriteToDebugView(string.Format("now: {0}, end: {1}", now, adEndTime), "Dailymotion :: ");

                    var timeSpan = (TimeSpan)(adEndTime - now);
                    // The cast drops fractions, e.g. an end 90.7 s after now gives a length of 90.
                    length = (ushort)timeSpan.TotalSeconds;

                    return true;
                }
                catch (Exception e)
                {
                    Utility.WriteException(e);
                    Utility.WriteToDebugView("Ad failed:" + e, "Dailymotion :: ");
                    monitor.SetProperty("PropAdsStatus", "Ad failed (please check the log)");
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Searches suggested games and maps id to title for the game picker.
        /// </summary>
        internal IDictionary<string, string> GetGames(string search)
        {
            // Searches shorter than three characters return null without calling the API.
            if (search == null || search.Length < 3)
                return null;

            IEnumerable<Game> games = null;
            try
            {
                // One page of at most 100 games; failures are logged and give null.
                games = CallListMethod<Game>(
                    "games",
                    new Dictionary<string, object> { { "search", search }, { "fields", "title,id" }, { "flags", "suggested" } },
                    "GET", 1, 100);
            }
            catch (Exception e)
            {
                Utility.WriteException(e);
                Utility.WriteToDebugView("GetGames failed:" + e, "Dailymotion :: ");
            }

            // ToDictionary throws if two games share an id.
            if (games != null)
                return games.ToDictionary(g => g.id, g => g.title);

            return null;
        }

        /// <summary>
        /// Handles the JSON result of the external auth flow; a string not starting with "{" is
        /// ignored and returns false.
        /// </summary>
        internal bool ProcessAuthResult(string param)
        {
            if (param.StartsWith("{"))
            {
                var authResult2 = Utils.FromJson<OAuthResultXbcBeta>(param);
                // A code is exchanged for a token and true is returned whatever the exchange
                // produced.
                if (!string.IsNullOrEmpty(authResult2.code))
                {
                    ExchangeOAuthCodeToToken(authResult2.code);
                    return true;
                }
                else
                {
                    // Without a code the API's error text is shown, or a generic message when
                    // there is none.
                    Parent.ShowError(
                        (authResult2 != null && !string.IsNullOrEmpty(authResult2.error)) ?
                        authResult2.error : this.Parent.GetLocalizedText("msgAPIError"));
                }
            }

            return false;
        }

        /// <summary>
        /// Exchanges a code for a token, loads and saves the user profile, and returns a JSON token
        /// object for the host.
        /// </summary>
        public override string ExchangeOAuthCodeToToken(string code)
        {
            // Starting from an empty token means a failed exchange leaves no earlier credentials
            // behind.
            AccessTokenJson = new AuthToken();

            if (!string.IsNullOrEmpty(code) && getAccessToken(code))
            {
                // Get user profile
                doPostAuthProc();

                if (this.Channel == null)
                {
                    this.Channel = new Channel();
                }

                this.Channel.Username = this.Username;

                // The token object is built only when the profile set both user name and id, which
                // getUserProfile skips for accounts that are inactive or cannot go live; otherwise
                // null is returned.
                if (this.Username.NotNullOrEmpty() && UserId.NotNullOrEmpty())
                {
                    var token = new XbcConfigTokenObject()
                    {
                        token = AccessTokenJson.access_token,
                        username = this.Username,
                        storageId = new StorageIdObj() { userId = UserId, username = this.Username }.ToJson()
                    };

                    return token.ToJson();
                }
            }

            return null;
        }

        /// <summary>
        /// Exchange failures are logged and shown with a help link for the exception, and false is
        /// returned.
        /// </summary>
        private bool getAccessToken(string code)
        {
            bool success = false;
            try
            {
                AccessTokenJson = Api.GetAccessTokenFromCode(code);
                success = true;
            }
            catch (Exception e)
            {
                string message = string.Format("{1}{0}{2}",
                                    Environment.NewLine,
                                    "An error is preventing you from authenticating.",
                                    string.Format("Please read this blog post to get help: [{0}]({0})", Utils.GetBlogUrlForException(e)));

                Utils.LogException(e, "An error is preventing you from authenticating.", "", "Please read this blog post to get help: [{0}]({0})");

                Parent.ShowError(message, "Failure getting auth token.", null, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return success;
        }

        /// <summary>
        /// The profile is read before saving so SaveUserData uses the new user name and id for both
        /// the key and the stored values.
        /// </summary>
        private void doPostAuthProc()
        {
            getUserProfile();
            SaveUserData();
        }


        /// <summary>
        /// Reads the account and accepts it only when its status is Active and it may create live
        /// streams; in any other case it shows an error and clears the token.
        /// </summary>
        private void getUserProfile()
        {
            var user = Api.CallAuthorizedMethod<User>("user/me", new { fields = "can_create_live,id,limits,screenname,status,type,username" }, "GET", AccessTokenJson.access_token);

            string errorMessage = null;

            switch (user.Status)
            {
                case UserStatus.Disabled:
                    errorMessage = this.Parent.GetLocalizedText("msgAccountIsDisabled", "Your account is disabled.");
                    break;
                case UserStatus.PendingActivation:
                    errorMessage = this.Parent.GetLocalizedText("msgAccountIsPendingActivation", "Your account is pending activation.");
                    break;
                default:
                // Statuses not listed share the Unknown branch and are rejected.
                case UserStatus.Unknown:
                    errorMessage = this.Parent.GetLocalizedText("msgAccountStatusIsUnknown", "Cannot get your account status.");
                    break;
                case UserStatus.Active:
                    break;
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                Parent.ShowError(errorMessage, null, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                AccessTokenJson = new AuthToken();
                return;
            }

            // A missing can_create_live value counts as not allowed.
            if (!user.can_create_live.GetValueOrDefault(false))
            {
                Parent.ShowError(this.Parent.GetLocalizedText("msgNotAllowedToCreateLiveStreams", "You are not allowed to create live streams."), null, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                AccessTokenJson = new AuthToken();
                return;
            }

            // Username and UserId are set only after every check has passed.
            this.Username = user.username;
            UserId = user.id;
        }
    }
}
