/*
 * Connects a streaming host to YouTube Live. It keeps OAuth tokens, builds a YouTubeClient from
 * them, and on each stream start finds or creates a live broadcast and a live stream bound to it,
 * then writes the ingestion URL, stream key and share link into the channel and the stream
 * arguments. The host calls it in order: GetRtmp checks credentials or a saved stream key,
 * OnBeforeGetBestLocationAsync does the API work (optionally behind a pre-stream dialog) and
 * stores a clone of the arguments, and OnAfterGetBestLocationAsync hands that clone back.
 * OnAfterStreamStop later completes the broadcast and deletes its stream. The settings chosen for
 * a stream are saved per channel and read back as defaults on the next start.
 */
using Google;
using Google.Apis.Plus.v1.Data;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using GoogleServicesAPI;
using GoogleServicesAPI.YouTube;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using static BriviRa.Quamelix.AddinFramework.PingThread;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using QuameLix.ControlLibrary;
using YouTubeLive.ApiBase;
using static GoogleServicesAPI.YouTube.YouTubeClient;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;
using Channel = BriviRa.Quamelix.AddinFramework.Channel;

namespace YouTubeLive
{
	public class oAuthYouTubeLive : StreamAuth
	{
		public class VideoIdJson
		{
			public string id;
		}

		public class RtmpJson
		{
			public string live_publish_url;
			public string url;
		}

		public class UserInfo
		{
			public string username;
		}

		public class CategoryChannel
		{
			public int page;
			public int limit;
			public int total;
			public bool has_more;
			public System.Collections.ArrayList list;
		}

		/// <summary>
		/// Pairs a broadcast with the tags and category of its video, which are fetched once in the
		/// constructor.
		/// </summary>
		public class BroadcastObject
		{
			public LiveBroadcast Broadcast;
			public string Tags;
			public string Category;

			public BroadcastObject(LiveBroadcast broadcast, YouTubeClient client)
			{
				this.Broadcast = broadcast;

				Video vid = null;
				Exception lastVidException = null;
				try {
					// A failed call can show up as an exception or as a new LastException on the
					// client with no throw, so the reference is taken before the call and compared
					// after it.
					Exception lastException = client.LastException;
					watchApiCall(LogApiTimes ? new Stopwatch() : null, "GetVideo",
					delegate() {
						vid = client.GetVideo(this.Broadcast.Id);
					});
					if (lastException != client.LastException) {
						lastVidException = client.LastException;
					}
				} catch (Exception exception) {
					lastVidException = exception;
				}
				if (null != lastVidException) {
					Utils.LogException(lastVidException, "YouTubeClient.GetVideo failed");
				}
				VideoSnippet videoSnippet = null;
				if (null != vid && null != (videoSnippet = vid.Snippet)) {
					var tags = videoSnippet.Tags;
					// The tags become one comma-joined string, e.g. ["music","live"] gives
					// "music,live". Tags and Category stay null when the video or its snippet
					// could not be read.
					this.Tags = null == tags ? null : String.Join(",", tags.ToArray());
					this.Category = videoSnippet.CategoryId;
				}
			}
		}

		/// <summary>
		/// Serialized to JSON as the storage id that ExchangeOAuthCodeToToken returns, and parsed
		/// back from it in GetTokenDetails3.
		/// </summary>
		[Serializable]
		class StorageIdObj
		{
			public string channelId;
			public string username;
		}

		/// <summary>
		/// Each line of the adjustment notice is prefixed with this separator, and the first prefix
		/// is removed before the notice is shown.
		/// </summary>
		private const string GrowlSeparator = "\r\n";

		/// <summary>
		/// These are ingestion types as the user picks them. rtmps is never sent to the CDN: the
		/// stream is created as rtmp, and the secure address is taken from the ingestion info when
		/// the stream is bound.
		/// </summary>
		internal const string RtmpIngestionType = "rtmp";
		internal const string RtmpsIngestionType = "rtmps";
		internal const string SrtIngestionType = "srt";

		/// <summary>
		/// Every SetYouTubeClient call replaces this, including ResetYouTubeClient and RevokeToken.
		/// Most members read it without a null check and rely on the constructor having created
		/// one.
		/// </summary>
		public YouTubeClient YTClient = null;
		public List<LiveBroadcast> validBroadcasts = null;
		frmYouTubeLive mParent = null;

		/// <summary>
		/// Set on each start when the chosen broadcast is the channel's default one.
		/// OnAfterStreamStop then leaves that broadcast running, and the bitrate rewrite is skipped
		/// for it.
		/// </summary>
		bool mIsDefaultBroadcast = false;
		bool isManualTransition = false;
		
		internal string _apiDomain = null;

		private Guid _serviceId = new Guid("6CAFFE7A-3C74-4eab-960E-48E944BF5CA8");

		internal static string mAppName
		{
			get { return StaticClass.YouTubeAppName; }
		}
		internal static string mDevKey
		{
			get { return StaticClass.YouTubeDevKey; }
		}
		internal static string mClientId
		{
			get { return StaticClass.YouTubeClientId; }
		}
		internal static string mClientSecret
		{
			get { return StaticClass.YouTubeClientSecret; }
		}
		internal static string mApiKey
		{
			get { return StaticClass.YouTubeApiKey; }
		}

		public override string ApiDomain
		{
			get
			{
				// Taken once from the host of the client's authorization URI and cached. It stays
				// null while no client exists.
				if (String.IsNullOrEmpty(_apiDomain) && null != YTClient) {
					Uri uri = new Uri(YTClient.GetAuthorizationUri());
					_apiDomain = uri.Host;
				}
				return _apiDomain;
			}
		}

		/// <summary>
		/// Stays None until the pre-stream dialog closes. A Cancel result stops the stream start.
		/// </summary>
		DialogResult _popupResult = DialogResult.None;
		string popupUrl = null;
		/// <summary>
		/// Holds the arguments passed to OnBeforeGetBestLocationAsync, replaced by a clone once a
		/// broadcast is bound. OnAfterGetBestLocationAsync gives it back to the host.
		/// </summary>
		StartStreamArgs _streamArgs;
		StreamPopup2 popup = null;
		/// <summary>
		/// When set, the backup ingestion addresses are used instead of the primary ones, for SRT,
		/// RTMP and RTMPS.
		/// </summary>
		bool useBackupServer = false;
		/// <summary>
		/// Guards the end-broadcast prompt in OnAfterStreamStop against a second call while the
		/// prompt is still open.
		/// </summary>
		bool endPromptTriggered = false;

		protected string PopupUrl
		{
			get
			{
				// Loaded once from an embedded resource of this assembly and kept. The popup is
				// built from this content.
				if (string.IsNullOrEmpty(popupUrl)) {
					popupUrl = CefControl.GetResourceFileContent(Assembly.GetAssembly(this.GetType()), "prestream_dialog_outputs.html", true);
				}
				return popupUrl;
			}
		}
		string accessToken = "";
		string refreshToken = "";
		string expires_in = "";
		string token_issued = "";
		string mTitle = "";
		string mChannelCategory = "";
		string mPrivacy = "";
		/// <summary>
		/// Exposed as VideoId. The value "0" marks the placeholder written by GetRtmp when no
		/// broadcast is known yet.
		/// </summary>
		string mBroadcastId = "";
		/// <summary>
		/// Id of the live stream bound at start. It is reset to an empty string on each start, so
		/// OnAfterStreamStop can test its Length without a null check.
		/// </summary>
		string mStreamId = "";

		/// <summary>
		/// Subscribes to static OAuthBase handlers. Those static events keep this instance
		/// reachable until Dispose removes the handlers, so Dispose has to run once for each
		/// instance.
		/// </summary>
		public oAuthYouTubeLive(frmYouTubeLive parent)
		{
			ResetYouTubeClient();
			mParent = parent;
			OAuthBase.VerifyCertErrorHandler2 += VerifyCertError;
			OAuthBase.ShowCertErrorHandler2 += ShowCertError;
		}
		~oAuthYouTubeLive()
		{
			mParent = null;
		}

		public void Dispose()
		{
			OAuthBase.ShowCertErrorHandler2 -= ShowCertError;
			OAuthBase.VerifyCertErrorHandler2 -= VerifyCertError;
			mParent = null;
		}

		void ShowCertError(string message, string title, string icon)
		{
		}

		bool VerifyCertError(string url, HttpWebRequest request, out bool usesFailoverAuth)
		{
			// Only the Google token endpoint sets usesFailoverAuth to true, and for it the method
			// returns false. Any other URL returns true with the flag false.
			return !(usesFailoverAuth = url.Equals("https://accounts.google.com/o/oauth2/token"));
		}

		public string AccessToken
		{
			get { return accessToken; }
			set { accessToken = value; }
		}

		public string RefreshToken
		{
			get { return refreshToken; }
			set { refreshToken = value; }
		}

		public string TokenExpiry
		{
			get { return expires_in; }
			set { expires_in = value; }
		}
		public string TokenIssued
		{
			get { return token_issued; }
			set { token_issued = value; }
		}

		public string VideoId
		{
			get { return mBroadcastId; }
			set { mBroadcastId = value; }
		}

		public string Title
		{
			get { return mTitle; }
			set { mTitle = value; }
		}

		public string ChannelCategory
		{
			get { return mChannelCategory; }
			set { mChannelCategory = value; }
		}

		public string Privacy
		{
			get { return mPrivacy; }
			set { mPrivacy = value; }
		}

		bool autoEndLive
		{
			get; set;
		}

		public void ResetYouTubeClient()
		{
			// Builds a client with no tokens, so it starts unauthorized.
			SetYouTubeClient(null, null);
		}

		public void SetYouTubeClient(string accessToken, string refreshToken, long? tokenIssued, long? tokenExpiry)
		{
			// The timestamps are Unix time, and the expiry is a duration added to the issue time,
			// e.g. issued 1700 with expiry 3600 gives an expiry at 5300. With no expiry, the
			// expiry equals the issue time. With no issue time, both stay null.
			DateTime? token_issued = default(System.DateTime?);
			DateTime? token_expiry = default(System.DateTime?);

			if (tokenIssued != null) {
				token_issued = Utility.UnixTimeStampToDateTime((long)tokenIssued);
				token_expiry = tokenExpiry != null ? Utility.UnixTimeStampToDateTime((long)tokenIssued + (long)tokenExpiry) : token_issued;
			}
			SetYouTubeClient(accessToken, refreshToken, token_issued, token_expiry);
		}

		void SetYouTubeClient(string accessToken, string refreshToken, DateTime? dtToken_issued = default(DateTime?), DateTime? dtExpires_in = default(DateTime?))
		{
			// The hash and the auth URI come from OAuthBase under fixed service keys. Each call
			// throws away the previous client along with its token state.
			string hash = OAuthBase.GenerateServiceAPIHash("google", null);
			YTClient = new YouTubeClient(mAppName, mClientId, mClientSecret, StaticClass.YouTubeOutputScopeList, accessToken, refreshToken, dtToken_issued, dtExpires_in, "google", hash, new Uri(OAuthBase.GetServiceAPIAuthUri2("youtube")), mApiKey, StaticClass.PluginAuthCallbackUrl);
		}

		/// <summary>
		/// Factor from maximum bitrate to buffer size, e.g. 2 with "6000k" gives "12000k".
		/// </summary>
		internal decimal MaxBitrateToBufferSizeMultiplier { get; set; }
		/// <summary>
		/// When set, an audio bitrate above 1000 is read as bits per second and divided by 1000
		/// before rounding, e.g. 160000 becomes 160.
		/// </summary>
		public bool UseKbitAudioRate { get; set; }

		public YouTubeVideoPrivacy GetPrivacy(string privacy) {
			// "0" or "public" gives Public, and "1" or "unlisted" gives Unlisted. Anything else,
			// including "private", falls through to Private.
			if (privacy.Equals("0") || privacy.Equals("public"))
			{
				return YouTubeVideoPrivacy.Public;
			} else if (privacy.Equals("1") || privacy.Equals("unlisted"))
			{
				return YouTubeVideoPrivacy.Unlisted;
			}
			return YouTubeVideoPrivacy.Private;
		}

		public void RevokeToken()
		{
			// Clears every token field and the username, then rebuilds a client with no tokens, so
			// YTClientAuthorized reports false afterwards.
			Username = null;
			AccessToken = null;
			RefreshToken = null;
			TokenIssued = null;
			TokenExpiry = null;
			ResetYouTubeClient();
		}

		public override bool CheckRtmp()
		{
			return true;
		}

		internal ServiceProperties CreateNewAccount(string username)
		{
			// Writes the token fields as strings under the same keys LoadToken reads back.
			ServiceProperties props = new ServiceProperties();
			props.SetStringProperty("access_token", accessToken);
			props.SetStringProperty("refresh_token", refreshToken);
			props.SetStringProperty("expires_in", expires_in);
			props.SetStringProperty("token_issued", token_issued);
			props.SetStringProperty("username", username);
			return props;
		}

		internal bool LoadToken(ServiceProperties profile)
		{
			// When the port check fails it returns false and changes no token state.
			if (!mParent.CheckPort443Int(true)) { return false; }

			accessToken = profile.GetStringProperty("access_token");
			refreshToken = profile.GetStringProperty("refresh_token");
			bool output = false;

			expires_in = profile.GetStringProperty("expires_in");
			token_issued = profile.GetStringProperty("token_issued");
			username = profile.GetStringProperty("username");

			DateTime expiry, issued;
			// An empty or unparseable string leaves DateTime.MinValue. That value is still passed
			// to the client as a date, not as null.
			DateTime.TryParse(expires_in, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out expiry);
			DateTime.TryParse(token_issued, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out issued);

			SetYouTubeClient(accessToken, refreshToken, issued, expiry);

			// If the channel details fail to load, every credential is cleared, so the stored
			// token is not reused.
			output = YTClientLoadChannelDetails();

			if (!output)
			{
				RevokeToken();
			}
			return output;
		}

		internal bool YTClientLoadChannelDetails(out bool channelNotFound)
		{
			channelNotFound = false;
			var ret = YTClientLoadChannelDetails();
			if (!ret) {
				// channelNotFound is true only when loading failed while the client still reports
				// itself authorized, that is, the token works but no channel details came back.
				channelNotFound = YTClientAuthorized;
			}
			return ret;
		}

		internal bool YTClientLoadChannelDetails()
		{
			bool ret = false;
			try {
				// Exceptions are logged and reported as false, so callers cannot tell a thrown
				// error from a plain failure.
				ret = YTClient.LoadChannelDetails();
			} catch (Exception ex) {
				Utils.LogException(ex, "", "LoadChannelDetails failed", "retry later");
			}
			return ret;
		}

		internal string getUsername()
		{
			return getUsername(false);
		}

		internal string getUsername(bool failoverChannelId)
		{
			// Tries the profile display name first, then the first email address, and only when
			// failoverChannelId is set falls back to the channel id. A failed profile call is
			// logged and falls through to that fallback.
			string result = null;

			try {
				Person googleProfile = YTClient.GetDefaultGoogleProfile();
				if (null != googleProfile) {
					result = googleProfile.DisplayName;
					if (String.IsNullOrEmpty(result) && googleProfile.Emails != null && googleProfile.Emails.Count > 0) {
						result = googleProfile.Emails[0].Value;
					}
				}
			} catch (Exception e) {
				Utils.WriteToDebugView(string.Format("GetDefaultGoogleProfile failed:\r\n{0}", e));
				Utils.LogException(e, "GetDefaultGoogleProfile failed");
			}
			if (string.IsNullOrEmpty(result)) {
				if (failoverChannelId && !string.IsNullOrEmpty(YTClient.ChannelId)) {
					// Removes a leading "UC", e.g. "UCabc123" gives "abc123".
					result = Regex.Replace(YTClient.ChannelId, @"^UC", "");
				}
			}
			return result;
		}

		public override Dictionary<string, string> GetChannels()
		{
			// Offers a single fixed channel entry.
			return new Dictionary<string, string>() {
		{ "Default", "default" }
		};
		}

		public override bool GetRtmp(out string rtmpUrl, out string streamName)
		{
			// Reads the current Channel only. It returns true when both the URL and the stream key
			// are non-empty.
			streamName = Channel.StreamName;
			rtmpUrl = Channel.RtmpUrl;

			return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
		}

		public override bool GetRtmp(StartStreamArgs streamArgs)
		{
			// Validates before streaming. A saved stream key only needs a URL and a key. Otherwise
			// credentials are restored and, when no broadcast is known, the "0" placeholder is
			// written. On success the encoder settings are brought in line with the channel
			// defaults.
			if (!mParent.CheckPort443Int(true)) { return false; }

			base.GetRtmp(streamArgs);

			bool result = true;
			bool isDefaultLive = false;

			if (Channel != streamArgs.Channel) {
				Channel = streamArgs.Channel;
			}

			// A non-empty stream key other than "0" counts as a key the user entered, and it
			// bypasses OAuth entirely.
			bool hasCustomStreamKey = HasSavedStreamKeyAuth();
			if (hasCustomStreamKey)
			{
				result = !String.IsNullOrEmpty(Channel.RtmpUrl) && !String.IsNullOrEmpty(Channel.StreamName);
			}
			else
			{
				// With no token in memory, the title, username and video id are restored from the
				// channel and the parent reloads credentials. When a token is already present,
				// result stays true with no API check.
				if (String.IsNullOrEmpty(accessToken))
				{
					Title = Channel.StreamChannel;
					Username = Channel.Username;
					VideoId = Channel.GetRtmpConfig("videoId");

					result = YTClientAuthorized;

					if (!result)
					{
						mParent.LoadTokenCredentials();
					}
					result = YTClientAuthorized;
					// A missing URL, stream key or video id leads to the placeholder branch below.
					if (String.IsNullOrEmpty(Channel.RtmpUrl)
					 || String.IsNullOrEmpty(Channel.StreamName)
					 || String.IsNullOrEmpty(VideoId))
					 {
						isDefaultLive = true;
					}
					if (result)
					{
						Channel.SetRtmpConfig("verticalStreamKey", null);
					}
				}
			}
			// Writes "0" as the broadcast id, the stream key and the share link.
			// HasSavedStreamKeyAuth treats a "0" key as no saved key, and these values are
			// overwritten when OnBeforeGetBestLocationAsync binds a broadcast. The result is true
			// here even when authorization failed.
			if (isDefaultLive) {
				result = false;
				isDefaultLive = false;
				mBroadcastId = "0";
				streamArgs.RtmpUrl = Channel.RtmpUrl;
				streamArgs.StreamName = Channel.StreamName = "0";
				streamArgs.ShareLink = "0";

				result = true;
			}
            if (!result)
			{
				if (hasCustomStreamKey){
					// With a saved key, the stream-name message is shown. Otherwise the token is
					// treated as expired or invalid and the stored password is cleared.
					streamArgs.Exception = new ShowMessageException(mParent.GetLocalizedText("StreamNameIsEmpty"));
				} else {
					streamArgs.Exception = new ShowMessageException(mParent.GetLocalizedText("msgAuthExpiredOrInvalid"));
					streamArgs.Channel.Password = null;
				}
			}
			else
			{
				string[] version = Utils.CoreAssemblyFileVersion.Split('.');
				streamArgs.FlashUserAgent = Application.ProductName + '/' + version[0] + '.' + version[1];

				Channel channel = mParent.ChannelDefaultsInt;

				Channel.CBR = channel.CBR;
				Channel.KeyInt = channel.KeyInt;

				decimal newMaxBitrate;
				decimal.TryParse(Channel.MaxBitrate.Replace("k", ""), out newMaxBitrate);

				// A missing or unparseable MaxBitrate parses as 0 and gives "0k".
				Channel.BufferSize = (MaxBitrateToBufferSizeMultiplier * newMaxBitrate).ToString("0k");

				// For x264 the numeric profile "77" is rewritten to the name "main". For the
				// h264nv, h264qs and h264vce codecs the name is rewritten back to "77".
				if (Regex.IsMatch(Channel.VCodec, @"x264", RegexOptions.IgnoreCase)){
                    Channel.CodecCommands = Channel.CodecCommands.Replace("ex:profile:77", "ex:profile:main");
                } else if (Regex.IsMatch(Channel.VCodec, @"h264(nv|qs|vce)", RegexOptions.IgnoreCase)){
					Channel.CodecCommands = Channel.CodecCommands.Replace("ex:profile:main", "ex:profile:77");
				}
				if (!Regex.IsMatch(Channel.VCodec, @"aver", RegexOptions.IgnoreCase)) {
					// Removes every "ex:name:" option when the codec is not aver, e.g.
					// "a&ex:name:foo&b" becomes "a&b".
					Channel.CodecCommands = Regex.Replace(Channel.CodecCommands, @"(&?ex:name:[^&]+)", "");
				}
				// A bandwidth test keeps its own audio codec.
				if (!streamArgs.xsplitbwtest) {
					Channel.ACodec = channel.ACodec;
				}
			}

			return result;
		}

		public override bool IsAutoSelectLocation(StartStreamArgs streamArgs)
		{
			// Automatic location selection happens only when there is no saved stream key and no
			// bandwidth test is running.
			return !HasSavedStreamKeyAuth(streamArgs.Channel) && !streamArgs.xsplitbwtest;
		}

		public override void OnBeforeGetBestLocationAsync(StartStreamArgs streamArgs)
		{
			// Stored before any early return, so OnAfterGetBestLocationAsync always has arguments
			// to hand back, even when no broadcast gets bound.
			_streamArgs = streamArgs;

			// Skipped for bandwidth tests, for copy-to-clipboard, when the last port check had
			// failed, and when a new check fails.
			if ((streamArgs.xsplitbwtest || streamArgs.CopyToClipboard) || (null != mParent.PreviousCheck443Result && (bool)mParent.PreviousCheck443Result == false) || !mParent.CheckPort443Int(false)) {
				return;
			}

			LiveBroadcast liveBroadcast = null;
			LiveStream liveStream = null;
			string streamTitle = "";

			bool suppressPrestreamDialog = streamArgs.SuppressPrestreamDialog;
			bool isStreaming = Convert.ToBoolean(mParent.Host.GetProperty("isstreaming"));
			// Key for the per-channel profile data. The same key is used when the settings are
			// written back after binding.
			string id = mParent.ServiceId + YTClient.ChannelId;

			Privacy = mParent.GetProfileData<string>(id, "privacy");
			if (String.IsNullOrEmpty(Privacy)){
				// in streampopup 2, when unchecking the prestream dialog for the first time, "privacy" will still be null, that's why we get the last used privacy setting from the channel here
				Privacy = Channel.GetRtmpConfig("privacy");
				if (String.IsNullOrEmpty(Privacy))
				{
					Privacy = "public";
				}
				else
				{
					// Maps the channel's numeric value, e.g. "1" gives "unlisted". Any value other
					// than "0" or "1" gives "private".
					Privacy = Privacy == "0" ? "public" : Privacy == "1" ? "unlisted" : "private";
				}
			}
			YouTubeVideoPrivacy privacyFlag = GetPrivacy(Privacy);
			string description = mParent.GetProfileData<string>(id, "description");
			ChannelCategory = mParent.GetProfileData<string>(id, "category");
			if (string.IsNullOrEmpty(ChannelCategory)) {
				ChannelCategory = Channel.GetRtmpConfig("channel_category");
			}
			string tags = mParent.GetProfileData<string>(id, "tags");
			string latencyPreference = mParent.GetProfileData<string>(id, "latencyPreference");
			Title = mParent.GetProfileData<string>(id, "title");
			string value = mParent.GetProfileData<string>(id, "useBackupServer");
			// Priority order: the profile value ("1" or "True" means on, anything else off), then
			// the channel config parsed as a bool, then off.
			if (string.IsNullOrEmpty(value)){
				if (!bool.TryParse(Channel.GetRtmpConfig("useBackupServer"), out useBackupServer)) {
					useBackupServer = false;
				}
			} else {
				useBackupServer = value == "1" || value == "True";
			}
			bool enable360video = mParent.GetProfileData<bool>(id, "enable360video");
			bool enableDvr = mParent.GetProfileData<bool>(id, "enableDvr");
			isManualTransition = mParent.GetProfileData<bool>(id, "manualTransition");

			// Priority order: a config override, then the profile's ingestionType, then the older
			// useRtmps flag choosing rtmps or rtmp.
			string ingestionType = StaticClass.CheckConfig("YTINGESTTYPE", "ytingesttype", (string)null);
			if (string.IsNullOrEmpty(ingestionType)) {
				ingestionType = mParent.GetProfileData<string>(id, "ingestionType");
				if (string.IsNullOrEmpty(ingestionType)) {
					ingestionType = mParent.GetProfileData<bool>(id, "useRtmps") ? RtmpsIngestionType : RtmpIngestionType;
				}
			}
			// The CDN only ever gets rtmp for an RTMPS choice. ingestionType keeps "rtmps" so the
			// secure address is chosen when binding.
			string cdnIngestionType = ingestionType == RtmpsIngestionType ? RtmpIngestionType : ingestionType;

			bool showGrowlNotice = true;
			mStreamId = ""; // Not null
			popup = null;

			var channel = streamArgs.Channel;
			string mixerResolution = mParent.Host.GetProperty("resolution");
			string adjustedResolution = mixerResolution;
			// The host resolution arrives as "width,height", e.g. "1920,1080". Both parts must
			// parse as integers.
			string[] resParts = mixerResolution.Split(',');
			int mixerWidth = Convert.ToInt32(resParts[0]);
			int mixerHeight = Convert.ToInt32(resParts[1]);
			decimal mixerFps = Convert.ToDecimal(mParent.Host.GetProperty("framerate"));
			var supportFps = frmYouTubeLive.SupportedFps;
			// Picks the supported rate nearest to the mixer rate. On a tie the later one wins
			// because the comparison is strict, e.g. with 30 and 60 a rate of 45 gives 60.
			decimal closestFps = supportFps.Aggregate((n1, n2) => Math.Abs(n1 - mixerFps) < Math.Abs(n2 - mixerFps) ? n1 : n2);
			bool is60fps = (closestFps >= 60);
			decimal kbitAudioRateRounded, kbitAudioRateValue;
			decimal.TryParse(channel.ABitRate.Replace("k", ""), NumberStyles.Float, NumberFormatInfo.CurrentInfo, out kbitAudioRateValue);
			if (kbitAudioRateValue > 1000 && UseKbitAudioRate)
			{
				kbitAudioRateValue /= 1000;
			}
			// Rounds the audio bitrate up to a multiple of ten, e.g. "128k" gives 130.
			kbitAudioRateRounded = (Math.Ceiling(kbitAudioRateValue / 10) * 10);
			decimal channelMaxBitrate, newMaxBitrate;
			decimal.TryParse(channel.MaxBitrate.Replace("k", ""),  NumberStyles.Float, NumberFormatInfo.CurrentInfo, out channelMaxBitrate);
			newMaxBitrate = channelMaxBitrate;
			int[] ares;
			// The row picked by area in ares supplies the CDN resolution proposed when the mixer
			// size does not match a listed row exactly.
			newMaxBitrate = GetNewMaxBitrate(mixerWidth, mixerHeight, channelMaxBitrate, kbitAudioRateRounded, false, false, closestFps, out ares);
			var cdnResWidth = 0;
			var cdnResHeight = 0;

			// A custom channel resolution takes priority over the proposed row.
			if (channel.DontUseDefaultMixerResolution) {
				mixerWidth = channel.VideoWidth;
				mixerHeight = channel.VideoHeight;
				adjustedResolution = mixerWidth.ToString() + "," + mixerHeight.ToString();
			} else {
				if (mixerWidth != ares[1] || mixerHeight != ares[2]) {
					cdnResWidth = ares[1];
					cdnResHeight = ares[2];
					adjustedResolution = cdnResWidth.ToString() + "," + cdnResHeight.ToString();
				}
			}

			string padYNeeded = channel.GetRtmpConfig("padYNeeded");
			int cropHeight = 0;
			if (!string.IsNullOrEmpty(padYNeeded)) {
				int.TryParse(padYNeeded, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out cropHeight);
			}
			// The CDN height is the mixer height minus any padding stored in padYNeeded, e.g. 1080
			// with padding 0 stays 1080.
			int cdnCropHeight = mixerHeight;
			if (cropHeight > 0) {
				cdnCropHeight -= cropHeight;
			}
			// A height that is the integer value of a defined enum member becomes that resolution.
			// Any other height becomes _variable.
			LiveStreamCdnResolution cdnResolution = (Enum.IsDefined(typeof(LiveStreamCdnResolution), cdnCropHeight)) ? (LiveStreamCdnResolution)cdnCropHeight : LiveStreamCdnResolution._variable;
			// A variable resolution forces a variable frame rate. Otherwise 60 fps is requested
			// when the closest supported rate is at least 60.
			LiveStreamCdnFrameRate cdnFramerate = (cdnResolution == LiveStreamCdnResolution._variable) ? LiveStreamCdnFrameRate._variable : (is60fps ? LiveStreamCdnFrameRate._60fps : LiveStreamCdnFrameRate._30fps);

			StringBuilder sbGrowlMessage = new StringBuilder();
			bool isAver = channel.VCodec.Contains("aver");
			// Reloads stored credentials before any API call when the client is not authorized.
			if (!YTClientAuthorized) {
				mParent.LoadTokenCredentials();
			}
			mIsDefaultBroadcast = false;
			bool inLoadLiveBroadcast = false;

			Stopwatch tempStopWatch = null;
			if (LogApiTimes) {
				tempStopWatch = new Stopwatch();
			}

			if (suppressPrestreamDialog) {

				// The default broadcast is fetched only when that option is on. Its own privacy
				// then replaces the one from the profile.
				if (frmYouTubeLive.YoutubeListDefaultStream) {
					try {
						watchApiCall(tempStopWatch, "GetDefaultLiveBroadcast",
						delegate() {
							liveBroadcast = YTClient.GetDefaultLiveBroadcast();
							privacyFlag = GetPrivacy(liveBroadcast.Status.PrivacyStatus);
						});
					} catch (Exception ex) {
						inLoadLiveBroadcast = true;
						Utils.LogException(ex, "", "", "retry later");
					}
				}

				bool skipGetLiveStreams = false;
				// With no broadcast, the bound-stream lookup is skipped.
				if (null == liveBroadcast) {
					skipGetLiveStreams = true;
				} else {
					LiveBroadcastSnippet liveBroadcastSnippet = liveBroadcast.Snippet;
					mIsDefaultBroadcast = (null != liveBroadcastSnippet && null != liveBroadcastSnippet.IsDefaultBroadcast) ?
						(bool)liveBroadcastSnippet.IsDefaultBroadcast : false;
					try {
						var boundStreamId = liveBroadcast.ContentDetails.BoundStreamId;
						watchApiCall(tempStopWatch, "GetLiveStreams",
						delegate() {
							var liveStreamIds = new string[] {
							boundStreamId
						};
							IEnumerable<LiveStream> liveStreams = YTClient.GetLiveStreams(liveStreamIds);
							if (null != liveStreams) {
								liveStream = liveStreams.ElementAtOrDefault(0);
								// An existing stream with a different CDN type wins. Only non-rtmp
								// types replace ingestionType, so an RTMPS choice over an rtmp CDN
								// stream is kept.
								if (null != liveStream && liveStream.Cdn.IngestionType != cdnIngestionType) {
									cdnIngestionType = liveStream.Cdn.IngestionType;
									if (!cdnIngestionType.StartsWith(RtmpIngestionType)) {
										ingestionType = cdnIngestionType;
									}
								}
							}
						});
					} catch (Exception ex) {
						Utils.WriteToDebugView(string.Format("GetLiveStreams failed:\r\n{0}", ex));
						Utils.LogException(ex, "GetLiveStreams failed");
					}
				}
				// A new broadcast is inserted unless the default-broadcast call threw after
				// liveBroadcast had already been set (e.g. while reading its privacy). In that
				// case the fetched broadcast is kept.
				if (!(inLoadLiveBroadcast && !skipGetLiveStreams)) {
					Action act = null;
					DateTime time = DateTime.UtcNow;
					try {
						watchApiCall(tempStopWatch, "InsertLiveBroadcast",
						act = delegate() {
							// The broadcast starts now and is scheduled to end three hours later,
							// in UTC.
							liveBroadcast = YTClient.InsertLiveBroadcast(Title, description,
								time,
								time.AddHours(3),
								privacyFlag, ChannelCategory, tags, false, null, null,
								null, null, null, null, null, null, null, null);
						});
						if (null != liveBroadcast) {
							// The stream title includes the mixer height and the broadcast id,
							// e.g. "... 1080p abc". It is matched exactly when an owned stream is
							// looked up.
							streamTitle = "QuameLixBroadcaster " + mixerHeight + "p " + liveBroadcast.Id;

							// Looking up owned streams by title is optional and controlled by
							// config. Without it a new stream is always inserted.
							if (ListLivestreamsAfterInsertingBroadcast) {
								watchApiCall(tempStopWatch, "GetOwnedLiveStreams loop 1",
								delegate() {
									foreach (LiveStream aStream in YTClient.GetOwnedLiveStreams()) {
										if (aStream.Snippet.Title.Equals(streamTitle)) {
											liveStream = aStream;
											break;
										}
									}
								});
							}
							if (null == liveStream) {
								liveStream = insertLivestreamAndHandleInsufficientLivePermissions(ref cdnIngestionType, ref ingestionType, tempStopWatch,
									streamTitle, cdnResolution, cdnFramerate, streamArgs);
								// The helper sets Cancel when the user declines the RTMPS
								// fallback. The start stops here without an error dialog.
								if (streamArgs.Cancel) { return; }
							}
						}
					} catch (Exception ex) {
						inLoadLiveBroadcast = true;
						Utils.LogException(ex, "", "", "retry later");
					}
				}
			} else {
                _popupResult = DialogResult.None;

                Form parent = null;
				using (var Wait = new WaitCursorBackground()) {
					if (suppressPrestreamDialog) {
						// do nothing
					} else {
						// The dialog is owned by the host's main form, which is restored first if
						// it is minimized.
						parent = (Form)mParent.Host.CallFunction2("getmainform");

						if (parent.WindowState == FormWindowState.Minimized) {
							parent.WindowState = FormWindowState.Normal;
						}
						popup = new StreamPopup2(PopupUrl, mParent);

						popup.Category = ChannelCategory;
						popup.Description = description;
						popup.Enable360Video = enable360video;
						popup.EnableDvr = enableDvr;
						popup.LatencyPreference = latencyPreference;
						popup.ManualTransition = isManualTransition;
						popup.Privacy = Privacy;
						popup.Tags = tags;
						popup.Title = Title;
						popup.UseBackupServer = useBackupServer;
						popup.IngestionType = ingestionType;
						popup.AutoEndLive = StaticClass.CheckConfig<bool>("YTAUTOENDLIVE", "ytautoendlive", true);
						int rtmpDelay;
						// Delay is flagged only when the channel has a nonzero delay and
						// rtmp_delay parses as a positive integer.
						popup.HasDelay = (channel.Delay != 0 && Int32.TryParse(channel.GetRtmpConfig("rtmp_delay"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out rtmpDelay) && rtmpDelay > 0);
						if (Win32.IsWindowTopMost(parent.Handle)) {
							popup.TopMost = true;
						}
						popup.Init(streamArgs);
						// Pumps messages until the popup finishes its first load, or until
						// DoEvents returns true.
						while (popup.firstLoadEnd) {
							if (QuameLix.ControlLibrary.Utils.DoEvents()) {
								break;
							}
						}
					}
				}
				if (!parent.Enabled) {
					parent.Enabled = true;
				}
				_popupResult = popup.ShowDialog(parent);
				if (parent != null) {
					WinApi.SendMessage(parent.Handle, 0x006, (IntPtr)QuameLix.ControlLibrary.Utils.MakeDWord(1, 0), parent.Handle);
				}

				if (_popupResult == DialogResult.OK) {

					ChannelCategory = popup.Category;
					description = popup.Description;
					enable360video = popup.Enable360Video;
					enableDvr = popup.EnableDvr;
					useBackupServer = popup.UseBackupServer;
					isManualTransition = popup.ManualTransition;
					latencyPreference = popup.LatencyPreference;
					Title = popup.Title;
					Privacy = popup.Privacy;
					privacyFlag = GetPrivacy(Privacy);
					tags = popup.Tags;
					// An empty ingestion type from the popup keeps the earlier value. The CDN type
					// is then derived again with rtmps mapped to rtmp.
					ingestionType = string.IsNullOrEmpty(popup.IngestionType) ? ingestionType : popup.IngestionType;
					cdnIngestionType = ingestionType == RtmpsIngestionType ? RtmpIngestionType : ingestionType;

					autoEndLive = popup.AutoEndLive;
					
					string thumbnailFile = popup.ThumbnailFile;
					// Taking the previous exception lets a failure of the lookup below be told
					// apart from an older one.
					Exception exPrev = LastYtException;
					// An id of "0" or an empty id means the user chose to create a new broadcast.
					if (!string.IsNullOrEmpty(popup.Id) && popup.Id != "0") {
						var broadcastIds = new string[] {
							popup.Id
						};
						IEnumerable<LiveBroadcast> broadcasts = YTClient.GetLiveBroadcasts(broadcastIds);
						if (null != broadcasts)
							liveBroadcast = broadcasts.ElementAtOrDefault(0);
					}
					// A lookup that came back empty with a new exception is only logged. The
					// touchdown block is then skipped and the API error dialog appears.
					if (null == liveBroadcast && null != LastYtException && exPrev != LastYtException) {
						var gx = LastYtException as GoogleApiException;
						string reason = GetGoogleApiExceptionReason(gx);
						bool isSoft = false;
						// With no API reason, an expired token that cannot be refreshed, a
						// cancelled task and an HTTP request failure count as soft. With a reason,
						// only the listed reasons do. The logger receives the negation of isSoft.
						if (String.IsNullOrEmpty(reason)) {
							var ioe = LastYtException as InvalidOperationException;
							// InvalidOperationException: https://stackoverflow.com/a/37010707
							if (null != ioe) {
								isSoft = ioe.Message.Equals("The access token has expired but we can't refresh it");
							}
							var tce = LastYtException as TaskCanceledException;
							if (null != tce) {
								isSoft = true;
							}
							var hre = LastYtException as HttpRequestException;
							if (null != hre) {
								isSoft = true;
							}
						} else {
							isSoft = Regex.IsMatch(reason, @"liveStreamingNotEnabled|dailyLimitExceeded|backendError|insufficientLivePermissions|authError");
						}
						Utils.LogException(new Exception("GetLiveBroadcasts: " + popup.Id, LastYtException), "", "", "", !isSoft);
					} else if (null == liveBroadcast) {
						Action act = null;
						// Treats the run as if the dialog had been suppressed. Later this selects
						// the first set of resolution messages and skips the bitrate rewrite.
						suppressPrestreamDialog = true;
						adjustedResolution = mixerResolution;
						channel.StreamChannel = Title;
						DateTime now = DateTime.UtcNow;
						try {
							// An empty end date from the popup makes the end equal to the start.
							// Tags are URL-decoded before they are sent.
							watchApiCall(tempStopWatch, "InsertLiveBroadcast",
							act = delegate() {
								liveBroadcast = YTClient.InsertLiveBroadcast(Title, description,
									now,
									String.IsNullOrEmpty(popup.DateEnd) ? now : popup.DateEnd2.ToUniversalTime(),
									privacyFlag, ChannelCategory, HttpUtility.UrlDecode(tags), isManualTransition, null, enableDvr,
									null, null, null, null, null, latencyPreference,
									enable360video ? "360" : "rectangular",
									thumbnailFile);
							});
							if (null != liveBroadcast) {
								streamTitle = "QuameLixBroadcaster " + mixerHeight + "p " + liveBroadcast.Id;

								if (ListLivestreamsAfterInsertingBroadcast) {
									watchApiCall(tempStopWatch, "GetOwnedLiveStreams loop 2",
									delegate() {
										foreach (LiveStream aStream in YTClient.GetOwnedLiveStreams()) {
											if (aStream.Snippet.Title.Equals(streamTitle)) {
												liveStream = aStream;
												break;
											}
										}
									});
								}
								if (null == liveStream) {
									liveStream = insertLivestreamAndHandleInsufficientLivePermissions(ref cdnIngestionType, ref ingestionType, tempStopWatch,
										streamTitle, cdnResolution, cdnFramerate, streamArgs);
									if (streamArgs.Cancel) { return; }
								}
							}
						} catch (Exception ex) {
							inLoadLiveBroadcast = true;
							Utils.LogException(ex, "", "", "retry later");
						}
					} else {
						LiveBroadcastSnippet liveBroadcastSnippet = liveBroadcast.Snippet;
						mIsDefaultBroadcast = (null != liveBroadcastSnippet && null != liveBroadcastSnippet.IsDefaultBroadcast) ?
							(bool)liveBroadcastSnippet.IsDefaultBroadcast : false;

						// A default broadcast keeps the mixer resolution unchanged.
						if (mIsDefaultBroadcast) {
							adjustedResolution = mixerResolution;
						}
						channel.StreamChannel = Title;
						try {
							if (null != liveBroadcast.ContentDetails) {
								watchApiCall(tempStopWatch, "GetLiveStreams",
								delegate() {
									var liveStreamIds = new string[] {
										liveBroadcast.ContentDetails.BoundStreamId
									};
									IEnumerable<LiveStream> liveStreams = YTClient.GetLiveStreams(liveStreamIds);
									if (null != liveStreams) {
										liveStream = liveStreams.ElementAtOrDefault(0);
										if (null != liveStream && liveStream.Cdn.IngestionType != cdnIngestionType) {
											cdnIngestionType = liveStream.Cdn.IngestionType;
											if (!cdnIngestionType.StartsWith(RtmpIngestionType)) {
												ingestionType = cdnIngestionType;
											}
										}
									}
								});
							}
						} catch (Exception ex) {
							Utils.WriteToDebugView(string.Format("GetLiveStreams failed:\r\n{0}", ex));
							Utils.LogException(ex, "GetLiveStreams failed");
						}

						mIsDefaultBroadcast = (null != liveBroadcastSnippet && null != liveBroadcastSnippet.IsDefaultBroadcast) ?
							(bool)liveBroadcastSnippet.IsDefaultBroadcast : false;
						// A non-default broadcast without a bound stream gets a new stream. Errors
						// are logged and leave liveStream null, which leads to the error dialog.
						if (!mIsDefaultBroadcast && null == liveStream) {
							try {
								streamTitle = "QuameLixBroadcaster " + mixerHeight + "p " + liveBroadcast.Id;
								liveStream = insertLivestreamAndHandleInsufficientLivePermissions(ref cdnIngestionType, ref ingestionType, tempStopWatch, 
									streamTitle, cdnResolution, cdnFramerate, streamArgs);
								if (streamArgs.Cancel) { return; }
							} catch (Exception ex) {
								Utils.WriteToDebugView(string.Format("InsertLiveStream failed:\r\n{0}", ex));
								Utils.LogException(ex, "InsertLiveStream failed");
							}
						} else { // either (mIsDefaultBroadcast) or (null != liveStream)
							try {
								if (!mIsDefaultBroadcast) {
									// Adopts the resolution of the existing stream, e.g. "720p"
									// gives 1280x720 and a 720p CDN resolution. Unknown labels
									// leave every value unchanged.
									switch (liveStream.Cdn.Resolution) {
										case "240p":
											mixerWidth = 426;
											mixerHeight = cdnCropHeight = 240;
											cdnResolution = LiveStreamCdnResolution._240p;
											break;
										case "360p":
											mixerWidth = 640;
											mixerHeight = cdnCropHeight = 360;
											cdnResolution = LiveStreamCdnResolution._360p;
											break;
										case "480p":
											mixerWidth = 854;
											mixerHeight = cdnCropHeight = 480;
											cdnResolution = LiveStreamCdnResolution._480p;
											break;
										case "720p":
											mixerWidth = 1280;
											mixerHeight = cdnCropHeight = 720;
											cdnResolution = LiveStreamCdnResolution._720p;
											break;
										case "1080p":
											mixerWidth = 1920;
											mixerHeight = cdnCropHeight = 1080;
											cdnResolution = LiveStreamCdnResolution._1080p;
											break;
										case "1440p":
											mixerWidth = 2560;
											mixerHeight = cdnCropHeight = 1440;
											cdnResolution = LiveStreamCdnResolution._1440p;
											break;
										case "2160p":
											mixerWidth = 3840;
											mixerHeight = cdnCropHeight = 2160;
											cdnResolution = LiveStreamCdnResolution._2160p;
											break;
									}
									adjustedResolution = mixerWidth.ToString() + "," + mixerHeight.ToString();
								}
								// Clearing this flag skips the bind step later: the stream fetched
								// through the broadcast's bound id is used as it is.
								showGrowlNotice = false;
							} catch (Exception ex) {
								Utils.WriteToDebugView(string.Format("liveStream.Cdn.Resolution failed:\r\n{0}", ex));
								Utils.LogException(ex, "liveStream.Cdn.Resolution failed");
							}
							try {
								watchApiCall(tempStopWatch, "UpdateLiveBroadcast",
								delegate() {
									// Pushes the dialog values to the existing broadcast. Tags are
									// URL-decoded and split on commas with empty entries dropped,
									// e.g. "a,,b" gives ["a","b"].
									YTClient.UpdateLiveBroadcast(liveBroadcast,
									new LiveBroadcastProperties {
										Title = Title,
										Description = description,
										EnableDvr = enableDvr,
										LatencyPreference = latencyPreference,
										Projection = enable360video ? "360" : "rectangular",
										Tags = (HttpUtility.UrlDecode(tags) ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries),
										Category = ChannelCategory,
										PrivacyStatus = privacyFlag
									},
									thumbnailFile);
								});
							} catch (Exception ex) {
								Utils.WriteToDebugView(string.Format("UpdateLiveBroadcast failed:\r\n{0}", ex));
								Utils.LogException(ex, "UpdateLiveBroadcast failed");
							}
						}
					}

				} else if (!mParent.Host.GetProperty("resolution").Equals(mixerResolution) && !isStreaming && !isAver) {
					// On Cancel or any other non-OK result, the host resolution is set back to the
					// value read at the start if it changed in the meantime, nothing is streaming
					// and the codec is not aver.
					mParent.Host.CallFunction2("setresolution", adjustedResolution = mixerResolution);
					sbGrowlMessage.Append(GrowlSeparator + String.Format(mParent.GetLocalizedText("msgStageResolutionAdjusted"), mixerHeight));
				}


				if (!popup.IsDisposed) {
					popup.Dispose();
				}
				// Clearing popup lets the error dialog below be shown after the dialog path as
				// well.
				popup = null;

				if (_popupResult == DialogResult.Cancel) {
					streamArgs.Cancel = true;
					return;
				}
			}

			bool inApiexcpetionErrorDialog = false;

			// touchdown
			if (null != liveBroadcast && null != liveStream) {
				// Reached only with both a broadcast and a stream. Otherwise the else branch shows
				// the API error and cancels.
				Action act = null;

				// Ultra-low latency caps the output at 1920x1080 and sets the host to that size.
				if (!String.IsNullOrEmpty(latencyPreference) && latencyPreference.Equals("ultraLow")) {
					int maxWidthForUltraLowLatency = 1920;
					int maxHeightForUltraLowLatency = 1080;
					if ((mixerWidth > maxWidthForUltraLowLatency || mixerHeight > maxHeightForUltraLowLatency)) {
						mixerWidth = maxWidthForUltraLowLatency;
						mixerHeight = maxHeightForUltraLowLatency;
						adjustedResolution = "1920,1080";
						mParent.Host.CallFunction2("setresolution", adjustedResolution);
						mParent.Host.CallFunction2("showgrowlnotice",
							mParent.GetLocalizedText("msgUltraLowLatencyResolutionDownscale"),
							mParent.GetLocalizedText("msgAdjustmentTitle"),
							"info");
					}
				}
				// Acts when the target resolution differs from the host's, or when a custom
				// channel size differs from the chosen one. The aver codec is left alone.
				if (!mixerResolution.Equals(adjustedResolution) || channel.DontUseDefaultMixerResolution && (channel.VideoWidth != mixerWidth || channel.VideoHeight != mixerHeight)) {
					if (!isAver) {
						bool ytsdkChangedResolution = false;
						bool ignoreYtsdkSetResolution = false;

						// The host resolution read at the start is the limit. A larger target
						// area, or else an aspect ratio that differs after rounding to two places,
						// leaves the host untouched. E.g. 1280x720 and 1920x1080 both round to
						// 1.78 and match, while 640x480 rounds to 1.33 and does not.
						int limitWidth = Convert.ToInt32(resParts[0]);
						int limitHeight = Convert.ToInt32(resParts[1]);
						if (mixerWidth * mixerHeight > limitWidth * limitHeight) {
							// resolution overflow
							ytsdkChangedResolution = true;
						}
						if (!ytsdkChangedResolution) {
							var aspRatio = Math.Round((((decimal)mixerWidth) / ((decimal)mixerHeight)), 2);
							var otherAspRatio = Math.Round((((decimal)limitWidth) / ((decimal)limitHeight)), 2);
							if (aspRatio != otherAspRatio) {
								// unmatched aspect ratios which means unintended blank screen background
								ignoreYtsdkSetResolution = true;
							}
						}
						var oldDontUseDefaultMixerResolution = channel.DontUseDefaultMixerResolution;
						channel.DontUseDefaultMixerResolution = true;
						channel.VideoWidth = mixerWidth;
						channel.VideoHeight = mixerHeight;
						// The host resolution changes only when nothing is streaming, the target
						// fits and keeps the aspect ratio, and the channel had no custom size
						// before. Otherwise only the channel's output size changes and the
						// stream-resolution message is used.
						if (!isStreaming && !ytsdkChangedResolution && !ignoreYtsdkSetResolution && !adjustedResolution.Equals(mixerResolution) && !oldDontUseDefaultMixerResolution) {
							mParent.Host.CallFunction2("setresolution", adjustedResolution);
							if (suppressPrestreamDialog) {
								sbGrowlMessage.Append(GrowlSeparator + String.Format(mParent.GetLocalizedText("msgStageResolutionAdjusted"), mixerHeight));
							} else {
								sbGrowlMessage.Append(GrowlSeparator + String.Format(mParent.GetLocalizedText("msgStageResolutionAdjusted1"), mixerHeight));
							}
						} else {
							// A config switch appends a suffix that selects alternative message
							// texts.
							string opt1 = StaticClass.RestructureMainMenuForXbc5003 ? "Xbc5003" : "";
							if (suppressPrestreamDialog || mIsDefaultBroadcast) {
								sbGrowlMessage.Append(GrowlSeparator + String.Format(mParent.GetLocalizedText("msgStreamResolutionAdjusted" + opt1), mixerHeight));
							} else {
								sbGrowlMessage.Append(GrowlSeparator + String.Format(mParent.GetLocalizedText("msgStreamResolutionAdjusted1" + opt1), mixerHeight));
							}
						}
					}
				}
				// An unsupported mixer rate is switched to the closest supported rate unless a
				// stream is running. While streaming it only adds a notice.
				if (!supportFps.Contains(mixerFps)) {
					if (isStreaming) {
						sbGrowlMessage.Append(GrowlSeparator + mParent.GetLocalizedText("msgStageFramerateNotAdjusted"));
					} else {
						mParent.Host.CallFunction2("setframerate", closestFps);
						channel.Framerate = closestFps.ToString();
						// The frame time is ten million divided by the rate, rounded, e.g. 30
						// gives 333333 and 60 gives 166667.
						channel.Frametime = ((int)System.Math.Round(10000000m / closestFps)).ToString();
						sbGrowlMessage.Append(GrowlSeparator + String.Format(mParent.GetLocalizedText("msgStageFramerateAdjusted"), closestFps));
					}
				}

				// Recomputed with the final size, which may have changed since the first estimate.
				// The channel is rewritten only for a dialog-created broadcast that is not the
				// default one.
				newMaxBitrate = GetNewMaxBitrate(mixerWidth, mixerHeight, channelMaxBitrate, kbitAudioRateRounded, false, false, closestFps, out ares);
				if (channelMaxBitrate != newMaxBitrate && !suppressPrestreamDialog && !mIsDefaultBroadcast) {
					channel.MaxBitrate = newMaxBitrate.ToString("0k");
					channel.BufferSize = (newMaxBitrate * MaxBitrateToBufferSizeMultiplier).ToString("0k");
					sbGrowlMessage.Append(GrowlSeparator + String.Format(mParent.GetLocalizedText("msgVideoBitrateAdjusted"), newMaxBitrate.ToString("0 kbps")));
				}
				if (sbGrowlMessage.Length > 0) {
					// Removes the leading separator, e.g. "\r\nA\r\nB" becomes "A\r\nB".
					sbGrowlMessage.Remove(0, GrowlSeparator.Length);
					mParent.Host.CallFunction2("showgrowlnotice",
											sbGrowlMessage.ToString(),
											mParent.GetLocalizedText("msgAdjustmentTitle"),
											"info");
				}

				channel.DisplayName = string.Format("{0} - {1}{2}", "YouTube Live", Channel.Username, 
					String.IsNullOrEmpty(Title) ? "" : (" - " + Title));
				LiveBroadcast bindLiveBroadcast = null;
				if (showGrowlNotice) {
					try {
						// A failed bind is logged and marks the error dialog. A null result
						// without an exception leaves both flags unset.
						watchApiCall(tempStopWatch, "BindLiveBroadcast",
						act = delegate() {
							bindLiveBroadcast = YTClient.BindLiveBroadcast(liveBroadcast.Id, liveStream.Id);
						});
					} catch (Exception ex) {
						inLoadLiveBroadcast = true;
						inApiexcpetionErrorDialog = true;
						Utils.LogException(ex, "", "", "retry later");
					}
				}
				// Proceeds after a successful bind, or when binding was skipped for an existing
				// stream.
				if (null != bindLiveBroadcast || !showGrowlNotice) {
					channel.SetRtmpConfig("videoId", VideoId = liveBroadcast.Id);

					mStreamId = liveStream.Id;
					IngestionInfo ingestionInfo = liveStream.Cdn.IngestionInfo;

					// SRT packs the address, passphrase and stream name into one URL of the form
					// "address?passphrase=P&streamid=#!::u=NAME". The separate stream name is
					// cleared.
					if (cdnIngestionType == SrtIngestionType) {
						channel.ServiceType = SrtIngestionType;
						streamArgs.RtmpUrl = channel.PreferredRtmpUrl = channel.RtmpUrl =
							string.Format("{0}?passphrase={1}&streamid=#!::u={2}",
								useBackupServer ? ingestionInfo.BackupIngestionAddress : ingestionInfo.IngestionAddress,
								ingestionInfo.Passphrase, ingestionInfo.StreamName);
						streamArgs.StreamName = channel.StreamName = null;
						// SRT Listener mode doesn't support rtmp delay
						channel.Delay = 0;
						channel.SetRtmpConfig("rtmp_delay", "0");
					} else {
						// RTMPS uses the secure primary or backup address. Anything else uses the
						// plain ones. The stream key comes from the ingestion info in both cases.
						streamArgs.RtmpUrl = channel.RtmpUrl = channel.PreferredRtmpUrl =
							ingestionType == RtmpsIngestionType ?
							useBackupServer ? ingestionInfo.RtmpsBackupIngestionAddress : ingestionInfo.RtmpsIngestionAddress :
							useBackupServer ? ingestionInfo.BackupIngestionAddress : ingestionInfo.IngestionAddress;
						streamArgs.StreamName = channel.StreamName = ingestionInfo.StreamName;
					}

					// A public default broadcast with a known channel id links to the channel's
					// live page. Every other case links to the watch page of the video id.
					streamArgs.ShareLink = channel.Link = (mIsDefaultBroadcast && !String.IsNullOrEmpty(YTClient.ChannelId) && privacyFlag == YouTubeVideoPrivacy.Public) ? string.Format("https://www.youtube.com/channel/{0}/live", YTClient.ChannelId) : string.Format("https://www.youtube.com/watch?v={0}", VideoId);

					streamArgs.IngestsClear();
					// Only the primary address is listed, even when the backup server is used.
					streamArgs.IngestsAdd(liveStream.Snippet.Title, ingestionInfo.IngestionAddress);

					// Starts monitoring the bound broadcast. A missing monitor-stream setting
					// counts as disabled.
					mParent.YTMonitor.Init(YTClient,
						liveBroadcast.Id,
						liveBroadcast.ContentDetails.MonitorStream.EnableMonitorStream.GetValueOrDefault(false),
						mIsDefaultBroadcast,
						isManualTransition);
					
					// Saves the settings actually used under the key read at the start, so they
					// become the next run's defaults.
					mParent.SetProfileData(id, "privacy", Privacy);
					mParent.SetProfileData(id, "description", description);
					mParent.SetProfileData(id, "category", ChannelCategory);
					mParent.SetProfileData(id, "tags", tags);
					mParent.SetProfileData(id, "latencyPreference", latencyPreference);
					mParent.SetProfileData(id, "title", Title);
					mParent.SetProfileData(id, "useBackupServer", useBackupServer ? "1" : "0");
					mParent.SetProfileData(id, "enable360video", enable360video);
					mParent.SetProfileData(id, "enableDvr", enableDvr);
					mParent.SetProfileData(id, "manualTransition", isManualTransition);
					mParent.SetProfileData(id, "ingestionType", ingestionType);
					// This clone is what OnAfterGetBestLocationAsync later hands back to the host.
					_streamArgs = streamArgs.Clone();
					if (mParent != null) {
						// Disables the main menu. OnAfterGetBestLocationAsync enables it again.
						mParent.Host.CallFunction2("disable-mainmenu");
					}
				}
			} else {
				inApiexcpetionErrorDialog = true;
			}
			if (inApiexcpetionErrorDialog) {
				if (null == popup) {
					// Shows the client's last exception. The ingestion type is passed along unless
					// it is plain rtmp.
					mParent.ShowApiError((mParent.Visible ? mParent : (IWin32Window)mParent.Host.CallFunction2("getmainform")), LastYtException,
						mParent.GetLocalizedText("msgAPIError1", YouTubeLive.Properties.Resources.msgAPIError1),
						mParent.Text,
						MessageBoxButtons.OK,
						MessageBoxIcon.Exclamation,
						cdnIngestionType == RtmpIngestionType ? null : cdnIngestionType
					);
				}
				streamArgs.Cancel = true;
			}
		}
		LiveStream insertLivestreamAndHandleInsufficientLivePermissions(ref string cdnIngestionType, ref string ingestionType,  
			Stopwatch stopWatch, string streamTitle, LiveStreamCdnResolution cdnResolution, 
			LiveStreamCdnFrameRate cdnFramerate, StartStreamArgs streamArgs) {
			// Inserts a live stream. SRT gets a second attempt, because an
			// insufficientLivePermissions reply can switch it to RTMPS with the user's consent.
			// The ref parameters carry that switch back to the caller.
			LiveStream liveStream = null;
			var isSrt =	cdnIngestionType == SrtIngestionType;
			// SRT allows two attempts and RTMP one.
			int loop = isSrt ? 2 : 1;
			string opt1 = cdnIngestionType;
			for (int i = 0; i < loop; i++) {
				// The delegate reads opt1 each time it runs, so changing opt1 below changes the
				// type of the next attempt. A config switch picks the call that also passes the
				// resolution.
				watchApiCall(stopWatch, "InsertLiveStream",
				delegate() {
					liveStream = frmYouTubeLive.SetFpsInApiCall ?
						YTClient.InsertLiveStream(streamTitle, "Autogenerated by QuameLix Broadcaster",
						cdnResolution, cdnFramerate, opt1)
						: YTClient.InsertLiveStream(streamTitle, "Autogenerated by QuameLix Broadcaster",
						cdnFramerate, opt1);
				});
				if (null != liveStream) {
					break;
				}
				var lastException = LastYtException;
				if (null != lastException) {
					// Only an SRT failure whose first API reason is insufficientLivePermissions
					// asks the user. Other failures simply retry or end the loop.
					if (isSrt) {
					var gx = lastException as GoogleApiException;
					if (null != gx) {
						var reason = GetGoogleApiExceptionReason(gx);
						if (reason == "insufficientLivePermissions") {
							var r = mParent.ShowApiError(
								mParent.Visible ? mParent : (IWin32Window)mParent.Host.CallFunction2("getmainform"),
								null,
								mParent.GetLocalizedText("msgInsufficientLivePermissionsSrtTryRtmps"),
								mParent.Text,
								MessageBoxButtons.OKCancel,
								MessageBoxIcon.Exclamation,
								cdnIngestionType.ToUpper()
							);
							// OK keeps RTMPS for the address and rtmp for the CDN, and the next
							// iteration inserts that kind of stream.
							if (DialogResult.OK == r) {
								ingestionType = RtmpsIngestionType;
								isSrt = false;
								opt1 = cdnIngestionType = RtmpIngestionType;
							} else {
								// Cancel leaves the result null and sets Cancel, which every
								// caller checks before continuing.
								streamArgs.Cancel = true;
								break;
							}
						}
					}
					}
				}
			}
			return liveStream;
		}

		internal static decimal GetNewMaxBitrate(int width, int height, decimal maxBitrate,
			decimal kbitAudioRateRounded, bool getSuggested, decimal closestFps) {
			// Convenience overload: no minimum mode, and the chosen row is discarded.
			int[] ares;
			return GetNewMaxBitrate(width, height, maxBitrate,
				kbitAudioRateRounded, getSuggested, false, closestFps, out ares);
		}

		/// <summary>
		/// Looks up a row of frmYouTubeLive.ResList by area. Columns 1 and 2 give its area, column
		/// 0 keys its minimum rate in ResListByFps, and columns 3, 4 and 5 are the suggested, upper
		/// and lower bitrates. The audio bitrate is subtracted from whichever applies. ares returns
		/// the row used.
		/// </summary>
		internal static decimal GetNewMaxBitrate(int width, int height, decimal maxBitrate,
			decimal kbitAudioRateRounded, bool getSuggested, bool getMinimum, decimal closestFps, out int[] ares) {
			var newMaxBitrate = maxBitrate;
			// Works on copies, so the rate boost below never changes the shared list.
			var ResListSets = frmYouTubeLive.ResList.Select(a => a.ToArray()).ToArray();
			// change optimum bitrates for certain fps
			if (frmYouTubeLive.Allow60FpsForYouTubeLive) {
				for (int j = 0; j < ResListSets.Length; j++) {
					// Rows for more than 30 fps are scaled to value*(1+FpsFactor) and truncated to
					// int.
					if (frmYouTubeLive.ResListByFps[ResListSets[j][0]] > 30) {
						ResListSets[j][3] = (int)((decimal)ResListSets[j][3] / 30
							* 30 * frmYouTubeLive.FpsFactor
							+ ResListSets[j][3]);
						ResListSets[j][4] = (int)((decimal)ResListSets[j][4] / 30
							* 30 * frmYouTubeLive.FpsFactor
							+ ResListSets[j][4]);
						ResListSets[j][5] = (int)((decimal)ResListSets[j][5] / 30
							* 30 * frmYouTubeLive.FpsFactor
							+ ResListSets[j][5]);
					}
				}
			}
			// Starts as an all-zero row. It stays that way when no row qualifies, and the bitrate
			// is then returned unchanged.
			ares = new int[frmYouTubeLive.ResList[0].Count];
			var val = width * height;
			// Scans from the last row down and takes the first row whose area is at most the
			// requested area. Row 0 also qualifies whatever its area.
			for (int j = ResListSets.Length - 1; j >= 0; j--) {
				int[] curRes = ResListSets[j];
				var curVal = curRes[2] * curRes[1];
				if (val >= curVal || j == 0) {
					// A row whose rate key needs more than closestFps is skipped. If that happens
					// at row 0, the loop ends with no match.
					if (closestFps < frmYouTubeLive.ResListByFps[curRes[0]]) {
						continue;
					}
					// The bitrate is clamped into the row's range minus audio, e.g. 9000 with an
					// upper bound of 6000 and audio 160 gives 5840. The suggested or minimum modes
					// return those values directly.
					if (getSuggested) {
						newMaxBitrate = (decimal)curRes[3] - kbitAudioRateRounded;
					} else if (getMinimum){
						newMaxBitrate = (decimal)curRes[5] - kbitAudioRateRounded;
					} else if (maxBitrate > ((decimal)curRes[4] - kbitAudioRateRounded)) {
						newMaxBitrate = (decimal)curRes[4] - kbitAudioRateRounded;
					} else if (maxBitrate < ((decimal)curRes[5] - kbitAudioRateRounded)) {
						newMaxBitrate = (decimal)curRes[5] - kbitAudioRateRounded;
					}
					ares = curRes;
					break;
				}
			}
			return newMaxBitrate;
		}

		public override void GetBestLocationAsync(Action<StartStreamArgs> asyncCallback, StartStreamArgs args)
		{
			// Shows the initiating status with the channel's display name before the base lookup
			// starts.
			string msg = String.Format(mParent.GetLocalizedText("BroadcastStatus_InitiatingStream"), " - " + args.Channel.DisplayName);
			mParent.SetBroadcastStatusText("BroadcastStatus_GettingBestServer", msg);

			base.GetBestLocationAsync(asyncCallback, args);
		}

		public override void OnGetBestLocation(GetBestLocationArgs gbla)
		{
			// No server probing happens here: the callback runs at once with the arguments
			// unchanged.
			gbla.Callback(gbla);
		}

		public override void OnAfterGetBestLocationAsync(ref StartStreamArgs streamArgs)
		{
			if (streamArgs.xsplitbwtest)
			{
				return;
			}
			// Replaces the caller's arguments with the ones stored in
			// OnBeforeGetBestLocationAsync, which hold the bound ingestion details.
			streamArgs = _streamArgs;
			if( mParent != null ){
				mParent.Host.CallFunction2("enable-mainmenu");
            }
		}

		public override void OnAfterStreamStop(StartStreamArgs streamArgs)
		{
			// Default broadcasts, an unknown video id and saved stream keys are left alone. Only
			// broadcasts created or chosen through OAuth are ended.
			if (mIsDefaultBroadcast) {
				return;
			}
			if (string.IsNullOrEmpty(VideoId)) {
				return;
			}
			if (HasSavedStreamKeyAuth(streamArgs.Channel)) {
				return;
			}
			LiveBroadcastListResponse ytBroadcastResponse = null;

			try {
				ytBroadcastResponse = YTClient.ListLiveBroadcasts(VideoId, null, null, null);
			} catch (Exception ex) {
				Utils.LogException(ex, string.Format("Error listing live broadcasts w/ id '{0}'", VideoId), "", "retry later");
			}
			if (null == ytBroadcastResponse || null == ytBroadcastResponse.Items || ytBroadcastResponse.Items.Count == 0) {
				Utils.WriteToDebugView(string.Format("No live broadcasts associated w/ id '{0}'", VideoId), "devdebug");
				return;
			}

			LiveBroadcast ytBroadcast = ytBroadcastResponse.Items[0];
			if (null == ytBroadcast) {
				Utils.WriteToDebugView(string.Format("Live broadcast id '{0}' item 1 is null", VideoId), "devdebug");
				return;
			}
			string lifeCycleStatus = ytBroadcast.Status.LifeCycleStatus;
			Utils.WriteToDebugView(string.Format("Live broadcast id '{0}' status is '{1}'", VideoId, lifeCycleStatus), "devdebug");
			// Matches ready, live, liveStarting, created, testing and testStarting, ignoring case.
			// The pattern is not anchored, so a status that contains one of these also matches.
			if (!Regex.IsMatch(lifeCycleStatus, @"ready|live(Starting)?|created|test(Start)?ing", RegexOptions.IgnoreCase)) {
				Utils.WriteToDebugView(string.Format("Skipping transitioning live broadcasts '{0}'", VideoId), "devdebug");
				return;
			}
			bool endBroadcast = false;
			// Ends without asking for suppressed-dialog starts or when auto-end was chosen in the
			// popup. Otherwise the user is asked, with No as the default button.
			if (streamArgs.SuppressPrestreamDialog || autoEndLive) {
				endBroadcast = true;
			} else {
				Utils.WriteToDebugView("YouTubeLive - Prompt for YouTubeLive complete broadcast", "devdebug");
				// While the modal prompt is open, a second call sees the flag set, does not prompt
				// and does not end the broadcast.
				if (!endPromptTriggered) {
					endPromptTriggered = true;
					var mainFrm = mParent.Host.CallFunction2("getmainform") as Form;
					endBroadcast = DialogResult.Yes == frmMessageBox.Show(mainFrm,
						mParent.GetLocalizedText("msgEndContinuousLiveVideo"), streamArgs.Channel.DisplayName,
						MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2
					);
					endPromptTriggered = false;
				}
			}
			// The stream is deleted only after a successful transition to Complete and only when a
			// stream id was recorded.
			if (endBroadcast) {
				bool transitioned = false;
				LiveBroadcastsResource.TransitionRequest.BroadcastStatusEnum transition
				  = LiveBroadcastsResource.TransitionRequest.BroadcastStatusEnum.Complete;
				try {
					Utils.WriteToDebugView(string.Format("Transitioning live broadcasts id '{0}' to '{1}'...", VideoId, transition), "devdebug");
					YTClient.TransitionLiveBroadcast(VideoId, transition);
					transitioned = true;
					Utils.WriteToDebugView(string.Format("Transitioning live broadcasts id '{0}' to '{1}'... Done.", VideoId, transition), "devdebug");
				} catch (Exception ex) {
					Utils.LogException(ex, string.Format("Error transitioning live broadcast '{0}' to '{1}'", VideoId, transition), "", "retry later");
				}
				// for instant reusability of the same stream key
				if (transitioned && mStreamId.Length > 0) {
					try {
						Utils.WriteToDebugView(string.Format("Deleting live stream '{0}' of live broadcasts id '{1}'...", mStreamId, VideoId), "devdebug");
						YTClient.DeleteLiveStream(mStreamId);
						Utils.WriteToDebugView(string.Format("Deleting live stream '{0}' of live broadcasts id '{1}'... Done.", mStreamId, VideoId), "devdebug");
					} catch (Exception ex) {
						Utils.LogException(ex, string.Format("Error deleting live stream '{0}' of live broadcast '{1}'", mStreamId, VideoId), "", "retry later");
					}
				}
			}
		}

		internal static string GenerateServiceAPIHash(string code)
		{
			return OAuthBase.GenerateServiceAPIHash("google", code);
		}

		internal Exception LastYtException {
			get {
				// Callers compare this reference before and after a call to detect a new failure.
				// It is null while no client exists.
				return (null != YTClient) ? YTClient.LastException : null;
			}
		}

		bool ytClientAuthorized = false;
		public bool YTClientAuthorized
		{
			// Refreshed on every read. If the check throws, the last known value is returned.
			get {
				try {
					ytClientAuthorized = (null != YTClient) && YTClient.Authorized;
				} catch (Exception ex) {
					Utils.LogException(ex, "", "", "retry later");
				}
				return ytClientAuthorized;
			}
		}
		
		IDictionary<string, string> categories = null;
		public IDictionary<string, string> YTCategories
		{
			// Refreshed on every read. If fetching fails, the previous map is returned, or an
			// empty map when there is none, so it is never null.
			get {
				try {
					categories = YTClient.Categories;
				} catch (Exception ex) {
					Utils.LogException(ex, "", "", "retry later");
				}
				return categories ?? (categories = new Dictionary<string, string>());
			}
		}

		static bool? logApiTimes = null;

		internal static bool LogApiTimes
		{
			// Read from config once per process and cached in a static field.
			get {
				if (null == logApiTimes) {
					logApiTimes = StaticClass.CheckConfig<bool>("YTLLOGAPICALLTIMES", "ytllogapicalltimes", false);
				}
				return (bool)logApiTimes;
			}
		}

		static bool? listLivestreamsAfterInsertingBroadcast = null;
		
		internal static bool ListLivestreamsAfterInsertingBroadcast
		{
			// Read from config once per process. It decides whether owned streams are searched by
			// title after a broadcast is inserted.
			get {
				if (null == listLivestreamsAfterInsertingBroadcast) {
					listLivestreamsAfterInsertingBroadcast = StaticClass.CheckConfig<bool>("YTLLISTLIVESTREAMSAFTERINSERTINGBROADCAST", "ytllistlivestreamsafterinsertingbroadcast", false);
				}
				return (bool)listLivestreamsAfterInsertingBroadcast;
			}
		}

		internal static Action<Stopwatch, string, Action> watchApiCall =
			delegate(Stopwatch stopWatch, string label, Action action) {
				if (null != stopWatch) {
					stopWatch.Restart();
				}
				action();
				if (null != stopWatch) {
					stopWatch.Stop();
					Utils.WriteToDebugView(string.Format("elapsed = {0}", stopWatch.ElapsedMilliseconds), "YTL API: " + label);
				}
			};

		internal string GetAuthorizationUri()
		{
			// Replaces the scope parameter with the configured scopes, turning commas into spaces,
			// e.g. "a,b" becomes "a b". The other query values are kept.
			string url = YTClient.GetAuthorizationUri();
			UriBuilder uriBuilder = new UriBuilder(url);
			NameValueCollection queryStringDictionary = HttpUtility.ParseQueryString(uriBuilder.Query);
			queryStringDictionary["scope"] = StaticClass.YouTubeOutputScope.Replace(',', ' ');
			uriBuilder.Query = queryStringDictionary.ToString();
			return uriBuilder.ToString();
		}

		public override SocialInfo GetTokenDetails()
		{
			// Delegates to the parent form, and returns null once the parent has been released.
			if (null != mParent) {
				return mParent.GetTokenDetails();
			}
			return null;
		}

		internal static string GetGoogleApiExceptionReason(GoogleApiException gx) {
			// Returns the reason of the first error in the API error list, or null when there is
			// no exception or the list is empty.
			if (null == gx) {
				return null;
			}
			string result = null;
			var errors = ((null != gx.Error) ? gx.Error.Errors : null);
			if (null != errors && errors.Count > 0 ) {
				var error = errors[0];
				if (null != error) {
					result = error.Reason;
				} else {
					result = error.Message;
				}
			}
			return result;
		}

		/// <summary>
		/// The id is the StorageIdObj JSON returned by ExchangeOAuthCodeToToken. Malformed JSON is
		/// ignored, and both the username and the channel id must be present. Credentials are
		/// reloaded for that channel, and the token is returned only when the client is authorized.
		/// </summary>
		public override string GetTokenDetails3(string id)
		{
			// A saved stream key means there is no token to hand out.
			if (HasSavedStreamKeyAuth()) {
				return null;
			}
			if (!string.IsNullOrEmpty(id)) {
				StorageIdObj idObj = null;
				try {
					idObj = Utils.FromJson<StorageIdObj>(id);
				} catch { }
				if (null != mParent && null != idObj && !string.IsNullOrEmpty(idObj.username) && !string.IsNullOrEmpty(idObj.channelId)) {
					if (null == mParent.Channel) {
						mParent.Channel = new Channel();
					}
					mParent.Channel.SetRtmpConfig("channel_id", idObj.channelId);
					mParent.Channel.Username = Username = idObj.username;
					mParent.LoadTokenCredentials();
					if (YTClient.Authorized) {
						return Utils.ToJson(new XbcConfigTokenObject {
							token = YTClient.AccessToken,
							username = idObj.username,
							storageId = id
						});
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Trades the code for tokens, copies them into this object and runs the parent's post-auth
		/// step. JSON is returned only when both a username and a channel id are known at that
		/// point. The channel id and username are also packed into the storage id.
		/// </summary>
		public override string ExchangeOAuthCodeToToken(string code)
		{
			if (!string.IsNullOrEmpty(code) && null != mParent && YTClient.Authorize(code)) {
				AccessToken = YTClient.AccessToken;
				RefreshToken = YTClient.RefreshToken;
				if (null == mParent.Channel) {
					mParent.Channel = new Channel();
				}
				mParent.postAuthProc(true);

				if (!String.IsNullOrEmpty(Username)
					&& !String.IsNullOrEmpty(YTClient.ChannelId))
				{
					return Utils.ToJson(new XbcConfigTokenObject
					{
						token = YTClient.AccessToken,
						username = Username,
						storageId = Utils.ToJson(new StorageIdObj {
							channelId = YTClient.ChannelId,
							username = Username
						})
					});
				}
			}
			return null;
		}

		internal bool HasSavedStreamKeyAuth(Channel channel = null)
		{
			// check if streamKey was supplied
			if (null == channel) {
				channel = Channel;
			}
			if (null == channel) { return false; }
			if (String.IsNullOrEmpty(channel.StreamName)) { return false; }
			return channel.StreamName != "0";
		}
	}
}
