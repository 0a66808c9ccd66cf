/*
 * Connects a streaming channel to Twitch. It keeps an OAuth access token per profile, checks it
 * against the id.twitch.tv validate endpoint, and uses it for Helix calls that read the channel,
 * stream key, live stream, user and categories, patch channel settings and start commercials.
 * Before a stream starts, GetRtmp(StartStreamArgs, ...) resolves the ingest URL and stream key,
 * can ask the ingest client-configuration endpoint for an enhanced-broadcasting encoder setup
 * built from local hardware, canvas and registry data, and can show a pre-stream dialog whose
 * edits are patched back to the channel. Token state is shared across tokenResult, token,
 * _isAuthorized, authedUsername and authedUserId, and customHeader carries the Client-ID and
 * Bearer values that authenticated requests reuse, so a token must be applied through
 * processTokenResult or AfterRequestToken2 before those requests succeed. Many request failures
 * set tokenResult to null, which lets the next LoadToken read the saved token again.
 */
using System;
using System.Text;
using System.Web;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Linq;
using System.Runtime.InteropServices;

using QuameLix.ControlLibrary.Extensions;
using QuameLix.CommonUtils;
using QuameLix.CommonUtils.GPU;
using QuameLix.Localization.Localize;

using Microsoft.Win32;

using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using Dictionary = System.Collections.Generic.Dictionary<string, string>;
using XbcConfigTokenObject = BriviRa.Quamelix.AddinFramework.Classes.XbcConfigTokenObject;
using JSON = BriviRa.Quamelix.AddinFramework.Utils;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;
using WinApi = QuameLix.ControlLibrary.WinApi;
using System.Collections.Generic;
using Twitch;
using Twitch.Properties;
using System.Globalization;

namespace BriviRa.Quamelix.AddIn
{
  #region public class

  /// <summary>
  /// Implements IDisposable because the constructor subscribes instance handlers to static
  /// OAuthBase events; only Dispose removes them, and while they stay subscribed the static event
  /// lists keep this instance reachable.
  /// </summary>
  public class OAuthTwitch : OAuth, IDisposable
  {

    #region Fields

    public const string HomeUrl = "http://www.twitch.tv/";
    public const string ApiUrl = "https://api.twitch.tv/";
    public const string IdUrl = "https://id.twitch.tv/";
    internal const string _ApiDomain = "api.twitch.tv";
    internal const string _HomeDomain = "www.twitch.tv";
    public const string DefaultRtmpUrl = "rtmp://live.twitch.tv/app";
    internal const string INGEST_PROTOCOL_RTMP = "RTMP";
    internal const string INGEST_PROTOCOL_RTMPS = "RTMPS";
    internal const string UseAuthToken = "UseAuthToken";
    internal const string request_url = "https://api.twitch.tv/helix/";
    /// <summary>
    /// Identity base address, combined with url_token, url_validate and url_authorize.
    /// </summary>
    internal const string id_request_url = "https://id.twitch.tv/";
    internal const string url_token = "oauth2/token";
    internal const string url_validate = "oauth2/validate";
    private const string url_authorize = "oauth2/authorize";
    internal const string url_channel_noauth = "channels/{0}";
    private const string url_channel_commercial = "channels/commercial";
    internal const string url_channel = "channels";
    internal const string url_ingest_base = "https://ingest.twitch.tv/";
    internal const string url_ingest_base2 = "https://ingest.contribute.live-video.net/";
    /// <summary>
    /// Absolute ingest list address read by GetIngests; the response deserializes to
    /// OAuthTwitchIngests.
    /// </summary>
    internal const string url_ingest = "https://ingest.contribute.live-video.net/api/v2/ingests";
    /// <summary>
    /// The {0} placeholder here and in url_streamkey takes the URL-encoded broadcaster id stored
    /// under the profile key "authchannelid".
    /// </summary>
    internal const string url_stream = "streams?user_id={0}";
    internal const string url_streamkey = "streams/key?broadcaster_id={0}";
    internal const string url_games = "games";
    internal const string url_categorysearch = "search/categories?query={0}";
    /// <summary>
    /// Absolute POST target of GetClientConfiguration; it is not combined with request_url.
    /// </summary>
    internal const string url_ingest_apiv3_get_client_config = "https://ingest.twitch.tv/api/v3/GetClientConfiguration";
    internal const string url_content_classification_labels = "content_classification_labels";
    /// <summary>
    /// Comma-separated fallback scope set: CheckIfTokenValid accepts a token holding all of these
    /// when it lacks some configured scope.
    /// </summary>
    private const string scopes_legacy = "user_read,channel_read,channel_editor,channel_commercial,chat_login";
    private const string Header_Client_ID = "Client-ID";
    private const string Header_Authorization = "Authorization";
    /// <summary>
    /// The trailing space matters, because the header value is this prefix followed directly by the
    /// raw token.
    /// </summary>
    private const string Header_Authorization_Prefix = "Bearer ";

    /// <summary>
    /// Static values copied from StaticClass when the type is first used; customHeader below reads
    /// client_id during instance construction.
    /// </summary>
    private static string client_id = StaticClass.TwitchClientId;
    private static string redirect_url = StaticClass.PluginAuthCallbackUrl;

    /// <summary>
    /// Owning properties object that most methods dereference; Dispose and the finalizer set it to
    /// null, after which only members that check it for null can run.
    /// </summary>
    internal ChannelProps _parent;
    /// <summary>
    /// Snapshot written by CloneAuthValues and written back by RestoreAuthValuesFromClone.
    /// </summary>
    private OAuthTwitchToken copyOfTokenResult;
    private bool copyOfIsAuthorized;
    private string copyOfToken;
    private string copyOfAuthedUsername;
    /// <summary>
    /// Copied from the request at the start of GetRtmp and never reset there, so GetRtmpTargets can
    /// still see whether the latest GetRtmp call was a bandwidth test and skip pruning.
    /// </summary>
    private bool _isBwTestingFlagForRtmpTargets;
    private bool locationsLoaded;
    internal Channel ChannelDefaults;
    private bool _isAuthorized;
    private frmTwitchProps jtvform;
    private AutoSetup autosetup;
    private ITwitchChannelProps twitchChannelProps;
    private ChannelProps channelProps;
    /// <summary>
    /// Set from streamArgs at the start of GetRtmp and set back to false before each of its return
    /// statements; while true, GetRtmp(out, out) leaves the channel name and link alone and the
    /// stream name gains a bandwidth-test query.
    /// </summary>
    private bool _isBwTesting;
    /// <summary>
    /// Cached after the first successful stream key request; GetStreamKey returns true without a
    /// request while it is set, and no member here sets it back to null.
    /// </summary>
    private OAuthTwitchStreamKey streamKey;
    /// <summary>
    /// Both lists receive the same deserialized list on a fetch; GetIngests fetches only when
    /// forced or when unpruned_ingests is null or empty.
    /// </summary>
    private List<OAuthTwitchIngest> ingests;
    private List<OAuthTwitchIngest> unpruned_ingests;
    private string authedUsername;
    private string authedUserId;
    /// <summary>
    /// Deserialized token response. Null means LoadToken will read the saved token from profile
    /// data again, and many request failures set it to null for that reason.
    /// </summary>
    internal OAuthTwitchToken tokenResult;
    private OAuthTwitchChannel channelResult;
    private OAuthTwitchUser userInfo;
    /// <summary>
    /// The static nullable fields here cache configuration values; null means the value has not
    /// been read yet.
    /// </summary>
    private static int? ingestTopPriorityLimit;
    private static int? autoIngestSkipTime;
    private static string clientNameVersionOverride;
    private static string clientVersionOverride;
    private static string clientNameOverride;
    private IEnumerable<CultureInfo> allCultures;

    private readonly string _configXmlFile = Path.ChangeExtension(Assembly.GetExecutingAssembly().Location, ".config.xml");
    /// <summary>
    /// Lets LoadToken validate, and if needed refresh, the saved token only on its first run for
    /// this instance.
    /// </summary>
    private bool firstCheck = true;
    /// <summary>
    /// Per-instance cache of category searches keyed by the exact search text; a response that
    /// parses but carries no data is cached as null.
    /// </summary>
    private Dictionary<string, Dictionary> getCategoriesCache = new Dictionary<string, Dictionary>();
    private string client_secret = StaticClass.TwitchClientSecret;
    private string token = "";
    private string url_user = "users?login={0}";
    /// <summary>
    /// Configured scopes with commas turned into '+', the separator used in the authorize URL;
    /// CheckIfTokenValid splits on '+' again.
    /// </summary>
    private string scopes = StaticClass.TwitchOutputScope.Replace(',', '+');
    /// <summary>
    /// Headers sent with Helix, validate and ingest requests; it starts with Client-ID only, and
    /// the Authorization entry is added or replaced whenever a token is applied.
    /// </summary>
    private Dictionary customHeader = new Dictionary() { { Header_Client_ID, client_id } };

    #endregion

    #region Construction

    /// <summary>
    /// The parent is cast to each UI type it may be; fields that depend on a type that does not
    /// match stay null.
    /// </summary>
    public OAuthTwitch(ChannelProps parent)
    {
      _parent = parent;
      jtvform = parent as frmTwitchProps;
      // autosetup is tried only when the parent is not a frmTwitchProps, so at most one of jtvform
      // and autosetup is set.
      if (jtvform == null)
        autosetup = parent as AutoSetup;
      twitchChannelProps = parent as ITwitchChannelProps;
      channelProps = parent;
      RequestTimeout = 10000;
      // Static event subscriptions; Dispose is the place they are removed.
      OAuthBase.VerifyCertErrorHandler2 += VerifyCertError;
      OAuthBase.ShowCertErrorHandler2 += ShowCertError;
    }

    /// <summary>
    /// Only drops the parent references; the static event subscriptions are removed by Dispose
    /// alone.
    /// </summary>
    ~OAuthTwitch()
    {
      _parent = null;
      autosetup = null;
    }

    public void Dispose()
    {
      OAuthBase.ShowCertErrorHandler2 -= ShowCertError;
      OAuthBase.VerifyCertErrorHandler2 -= VerifyCertError;
      _parent = null;
      autosetup = null;
    }

    public override string ApiDomain { get { return _ApiDomain; } }

    public override string HomeDomain { get { return _HomeDomain; } }

    #endregion

    #region Callback/Events

    /// <summary>
    /// Handler with an empty body, so nothing is shown from here when a certificate error is
    /// reported through this event.
    /// </summary>
    private void ShowCertError(string message, string title, string icon)
    {
    }

    private bool VerifyCertError(string url, HttpWebRequest request, out bool usesFailoverAuth)
    {
      bool tokenUrl = url.Equals(string.Format("{0}{1}", id_request_url, url_token));
      usesFailoverAuth = tokenUrl;
      return false;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the username.
    /// </summary>
    /// <value>The username.</value>
    public string Username
    {
      get { return username; }
      set
      {
        // Changing the value drops authorization and the authenticated identity; the comparison
        // uses the untrimmed new value, so assigning " bob " over "bob" also resets them.
        if (username != value) { _isAuthorized = false; authedUserId = authedUsername = null; }
        username = (value != null) ? value.Trim() : value;
      }
    }

    /// <summary>
    /// Gets or sets the password.
    /// </summary>
    /// <value>The password.</value>
    public string Password
    {
      get { return password; }
      set
      {
        // Same reset rule as Username: any different value clears authorization before the trimmed
        // value is stored.
        if (password != value) { _isAuthorized = false; authedUserId = authedUsername = null; }
        password = (value != null) ? value.Trim() : value;
      }
    }

    /// <summary>
    /// Gets the authorization status.
    /// </summary>
    /// <value>true if authorized, else, false.</value>
    internal bool IsAuthorized { get { return isUserAuthorized(Username); } }

    #endregion

    #region QuameLix Service integration

    #region IXHttpClient

    #region Streaming

    /// <summary>
    /// Any exception, including the ShowMessageException that GetRtmp(out, out) throws for
    /// credential or rate-limit errors, becomes false.
    /// </summary>
    public override bool CheckRtmp()
    {
      try
      {
        string rtmpUrl, streamName;
        return GetRtmp(out rtmpUrl, out streamName);
      }
      catch { return false; }
    }

    internal void CloneAuthValues()
    {
      // Copies the token field by field and its scope list into a new list, so later changes made
      // through tokenResult do not reach the snapshot.
      copyOfTokenResult = tokenResult == null ? null : new OAuthTwitchToken
      {
        access_token = tokenResult.access_token,
        error = tokenResult.error,
        expires_in = tokenResult.expires_in,
        message = tokenResult.message,
        refresh_token = tokenResult.refresh_token,
        scope = tokenResult.scope == null ? null : new List<string>(tokenResult.scope),
        status = tokenResult.status
      };
      copyOfIsAuthorized = this._isAuthorized;
      copyOfToken = token;
      copyOfAuthedUsername = authedUsername;
    }

    internal void RestoreAuthValuesFromClone()
    {
      // Puts the snapshot object back as it is; customHeader and authedUserId are not part of the
      // snapshot and keep their current values.
      tokenResult = copyOfTokenResult;
      this._isAuthorized = copyOfIsAuthorized;
      token = copyOfToken;
      authedUsername = copyOfAuthedUsername;
    }

    /// <summary>
    /// Processes the specified streaming details and returns the service's RTMP settings.
    /// </summary>
    /// <param name="streamArgs">Streaming details (channel config, encoder config, etc).</param>
    /// <returns>true if success, else, false.</returns>
    public override bool GetRtmp(StartStreamArgs streamArgs)
    {
      // Normal start: no forced enhanced-broadcasting or multicanvas check, and the pre-stream
      // dialog may appear.
      return GetRtmp(streamArgs, false, false, true);
    }

    /// <summary>
    /// Null unless _parent is a frmTwitchProps.
    /// </summary>
    public Channel ChannelDefaultsInt
    {
      get
      {
        var frm = _parent as frmTwitchProps;
        if (frm == null) return null;
        return frm.ChannelDefaultsInt;
      }
    }

    /// <summary>
    /// Main pre-stream path. After the base class accepts the request, a saved ingest choice is
    /// matched against the ingest list, enhanced broadcasting is probed and configured through
    /// GetClientConfiguration, query parameters are added to the stream name, audio and delay
    /// settings are normalized, and the pre-stream dialog may patch the channel. currEbNoPref and
    /// currMulticanvasNoPref force the capability checks even when preferences exist. It returns
    /// false on cancel, a missing key or a reported exception, except during a bandwidth test, when
    /// the exception is thrown.
    /// </summary>
    public bool GetRtmp(StartStreamArgs streamArgs, bool currEbNoPref, bool currMulticanvasNoPref, bool isGoingToStream = true)
    {
      // The first flag drives this call and is cleared before it returns; the second keeps the
      // value for GetRtmpTargets.
      _isBwTesting = _isBwTestingFlagForRtmpTargets = streamArgs.xsplitbwtest;

      // Set first so that every failure path below leaves the default RTMP URL in the args.
      streamArgs.RtmpUrl = DefaultRtmpUrl;
      var channel = streamArgs.Channel;      

      // Everything below runs only when the base class accepts the request; otherwise the password
      // is cleared and false is returned at the end.
      if (base.GetRtmp(streamArgs))
      {
        bool isExistingIngest = false;

        bool useRtmpsUrl = channel.GetRtmpConfig("use_rtmps_url") == "1";

        try
        {
          if (!streamArgs.SuppressPrestreamDialog)
          {
            // Storage key of the saved ingest choice, "<serviceId>-ingest-<username>", with the
            // service id taken from whichever parent type is present.
            var ingestKey = string.Format("{0}-{1}-{2}", jtvform != null ? jtvform.ServiceId : autosetup != null ? autosetup.ServiceId : _parent.ServiceId, "ingest", channel.Username);

            // The composite key is passed as the profile id; "" comes back when nothing is stored.
            string ingestName = LoadIngestServer(_parent.Host, ingestKey);
            if (!string.IsNullOrEmpty(ingestName))
            {
              // A saved name that contains "default" or the localized automatic-ingest label,
              // ignoring case, counts as existing without a list lookup.
              isExistingIngest = Regex.IsMatch(ingestName, "default|" + _parent.GetLocalizedText("AutoIngestName", Resources.AutoIngestName), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
              if (!isExistingIngest)
              {
                try
                {
                  // Cached, unpruned list with no dialog and errors thrown; the surrounding catch
                  // swallows those errors, which leaves isExistingIngest false.
                  var ingestList = GetIngests(false, false, false, true);
                  if (ingestList != null)
                  {
                    foreach (var ingest in ingestList)
                    {
                      // Accepts the bare ingest name or the name followed by its id, e.g. an
                      // ingest named "A" with _id 12 matches "A" or "A (12)".
                      if (ingestName.Equals(ingest.name, StringComparison.OrdinalIgnoreCase) ||
                          ingestName.Equals(string.Format("{0} ({1})", ingest.name, ingest._id), StringComparison.OrdinalIgnoreCase))
                      {
                        isExistingIngest = true;
                        if (!string.IsNullOrEmpty(channel.PreferredRtmpUrl))
                        {
                          var url = useRtmpsUrl ? ingest.url_template_secure : ingest.url_template;
                          channel.PreferredRtmpUrl = url.Substring(0, url.IndexOf("{stream_key}"));
                        }
                        break;
                      }
                    }
                  }
                }
                catch { }
              }
            }
          }

          // With no recognized saved ingest, the args and the preferred URL both fall back to the
          // default.
          if (!isExistingIngest)
            streamArgs.RtmpUrl = channel.PreferredRtmpUrl = DefaultRtmpUrl;
        }
        catch { streamArgs.RtmpUrl = DefaultRtmpUrl; }

        channel.RtmpUrl = streamArgs.RtmpUrl;

        // The stream key must be present by now; an empty one stops the start with a localized
        // message and clears the password.
        if (string.IsNullOrEmpty(streamArgs.StreamName))
        {
          streamArgs.Exception = new ShowMessageException(_parent.GetLocalizedText("msgStreamKeyOrPasswordEmpty"));
          _isBwTesting = false;
          channel.Password = null;
          return false;
        }
        else
          streamArgs.StreamName = channel.StreamName = streamArgs.StreamName;

        streamArgs.ShareLink = channel.Link = HomeUrl + channel.Username;

        SetDefaultX264Preset(channel);

        string currentManifestId = null;

        // Multicanvas is probed when forced, or when no multicanvas preference is stored, more
        // than one view output exists and this is output "0". ViewOutputsCount returns -1 unless
        // the count exceeds 1.
        var chkMultiCanvas = currMulticanvasNoPref || (string.IsNullOrEmpty(channel.GetRtmpConfig("enhbroadcast_multicanvas")) && ViewOutputsCount > 1 && "0".Equals(channel.OutputId));
        // Enhanced broadcasting is probed when forced or when no maximum-bitrate preference is
        // stored.
        var chkEB = currEbNoPref || string.IsNullOrEmpty(channel.GetRtmpConfig("enhbroadcast_maxbitrate"));

        if (chkEB || chkMultiCanvas)
        {
          bool canDoEB, canDoMulticanvas;
          // Runs GetClientConfiguration on a clone in test mode; the real channel only changes
          // through the flags set below.
          CheckIfCanDo(channel, chkEB, chkMultiCanvas, out canDoEB, out canDoMulticanvas);

          if (chkEB)
          {
            // A positive result turns the flag on; a negative one leaves the stored flag as it
            // was.
            if (canDoEB)
              channel.SetRtmpConfig("enhbroadcast", "1");
          }

          if (chkMultiCanvas)
          {
            if (canDoMulticanvas)
            {
              // Multicanvas also needs enhanced broadcasting, so both flags are set.
              channel.SetRtmpConfig("enhbroadcast", "1");
              channel.SetRtmpConfig("enhbroadcast_multicanvas", "1");
            }
          }
        }

        var eb = channel.GetRtmpConfig("enhbroadcast") == "1";
        if (eb) //if EB, enhanced broadcasting method
        {
          // Clears the GPU keys that GetClientConfiguration writes and reads, so values left by an
          // earlier attempt do not steer this one.
          channel.SetRtmpConfig("multitrackGpuCapabilityTest", null);
          channel.SetRtmpConfig("multitrackGpuCount", null);
          channel.SetRtmpConfig("multitrackGpuIndexUsed", null);
          channel.SetRtmpConfig("multitrackGpuIndexSet", null);
          channel.SetRtmpConfig("multitrackGpuOtherLuid", null);
          channel.SetRtmpConfig("multitrackGpuFailover", null);

          // First request for the real configuration; chex reports a failure even when a
          // configuration object is also returned.
          var clientConf = GetClientConfiguration(channel, out var chex);

          if (chex != null)
          {
            // Marks that a failover attempt happened; unlike the count and index keys, this key is
            // not cleared below.
            channel.SetRtmpConfig("multitrackGpuFailover", "1");

            var countStr = channel.GetRtmpConfig("multitrackGpuCount");
            if (!string.IsNullOrEmpty(countStr) && int.TryParse(countStr, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out var count))
            {
              if (count > 0)
              {
                var currIndexUsedStr = channel.GetRtmpConfig("multitrackGpuIndexUsed");
                if (!string.IsNullOrEmpty(currIndexUsedStr) && int.TryParse(currIndexUsedStr, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out var currIndexUsed))
                {
                  // Repeats the request once for every other GPU index, forcing it as composition
                  // GPU through multitrackGpuIndexSet; for count 3 and used index 0, indexes 1 and
                  // 2 are tried. The loop stops early only when a retry reports no exception and
                  // has stored another adapter in multitrackGpuOtherLuid. The configuration
                  // returned by a retry is not used; only that stored key carries over.
                  for (var i = 0; i < count; ++i)
                  {
                    if (i != currIndexUsed)
                    {
                      channel.SetRtmpConfig("multitrackGpuIndexSet", i.ToString());

                      GetClientConfiguration(channel, out var chex2);

                      if (chex2 == null)
                      {
                        var otherGpuToUse = channel.GetRtmpConfig("multitrackGpuOtherLuid");
                        if (!string.IsNullOrEmpty(otherGpuToUse))
                        {
                          break;
                        }
                      }
                    }
                  }
                }
              }
            }
          }

          // The count and index keys are scratch values for the loop above; multitrackGpuOtherLuid
          // and multitrackGpuFailover stay on the channel.
          channel.SetRtmpConfig("multitrackGpuCount", null);
          channel.SetRtmpConfig("multitrackGpuIndexUsed", null);
          channel.SetRtmpConfig("multitrackGpuIndexSet", null);

          if (clientConf != null)
          {
            var meta = clientConf.meta;
            if (meta != null)
            {
              // The server's config id, formatted with "D", is later appended to the stream name
              // as obsConfigId.
              currentManifestId = meta.config_id.ToString("D");
            }

            // The endpoint URL replaces the RTMP URL only when the user has no preferred URL,
            // while the endpoint's authentication value always replaces the stream key.
            var usePrefUrl = string.IsNullOrEmpty(channel.PreferredRtmpUrl);
            OAuthTwitchIngestEndpoint ingestEndpoint = null;
            // With several endpoints, the one whose protocol matches the RTMPS setting is chosen;
            // with one endpoint or no match, the first endpoint is used.
            if (clientConf.ingest_endpoints.Count > 1)
            {
              ingestEndpoint = clientConf.ingest_endpoints.Find(e => { return e.protocol == (useRtmpsUrl ? INGEST_PROTOCOL_RTMPS : INGEST_PROTOCOL_RTMP); });
            }
            if (ingestEndpoint == null && clientConf.ingest_endpoints.Count > 0)
            {
              ingestEndpoint = clientConf.ingest_endpoints[0];
              if (usePrefUrl)
              {
                if (useRtmpsUrl && ingestEndpoint.protocol != INGEST_PROTOCOL_RTMP)
                {
                  _parent.Host.ShowGrowlNotification(_parent.GetLocalizedText("msgNoRtmpsUrlAvailable"), channel.DisplayName, "warning");
                }
              }
            }
            if (ingestEndpoint != null)
            {
              if (usePrefUrl) { streamArgs.RtmpUrl = channel.RtmpUrl = channel.PreferredRtmpUrl = streamArgs.AutoIngestName = streamArgs.AutoIngestUrl = ingestEndpoint.url_template.Replace("/{stream_key}", ""); }
              streamArgs.StreamName = channel.StreamName = ingestEndpoint.authentication;
            }
          }

          if (chex != null)
          {
            // The exception is marked as needing neither deauthorization nor channel editing, and
            // is handed back through streamArgs.
            chex.Deauthorize = false;
            chex.EditChannel = false;
            streamArgs.Exception = chex;
          }
        }
        else if (!isExistingIngest)
          channel.PreferredRtmpUrl = "";

        // "1" with enhanced broadcasting, empty otherwise, for the stream-versus-stage resolution
        // and frame rate check key.
        channel.SetRtmpConfig("SkipCheckStreamVsStageResolutionFps", eb ? "1" : "");

        // Adds the bandwidth-test flag, then the config id, choosing "?" or "&" so the query stays
        // well formed: key "k" in a test with id "x" gives "k?bandwidthtest=true&obsConfigId=x",
        // outside a test "k?obsConfigId=x", and with neither just "k".
        streamArgs.StreamName = channel.StreamName = string.Format("{0}{1}{2}", streamArgs.StreamName, _isBwTesting ? "?bandwidthtest=true" : "",
          string.IsNullOrEmpty(currentManifestId) ? "" : string.Format("{0}obsConfigId={1}", _isBwTesting ? "&" : "?", currentManifestId));

        // During a bandwidth test the exception is thrown to the caller; otherwise false is
        // returned with the exception left on streamArgs.
        if (streamArgs.Exception != null)
        {
          if (_isBwTesting)
          {
            _isBwTesting = false;
            throw streamArgs.Exception;
          }
          return false;
        }

        if (!_isBwTesting)
        {
          // override some AAC settings that could have different results in
          // streaming here and actual streaming in Core's main form.
          SetAacDefaults(streamArgs);

          // Missing or unparsable rtmp_delay becomes 0.
          int delay = 0;
          int.TryParse(channel.GetRtmpConfig("rtmp_delay"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out delay);
          // Above 10000 the connect and disconnect delay keys are copied from the form defaults,
          // if available; at or below it they are removed from the channel.
          if (delay > 10000)
          {
            Channel channelDefaults = ChannelDefaultsInt;
            if (channelDefaults != null)
            {
              channel.SetRtmpConfig("rtmp_delayconn", channelDefaults.GetRtmpConfig("rtmp_delayconn"));
              channel.SetRtmpConfig("rtmp_delaydisconn", channelDefaults.GetRtmpConfig("rtmp_delaydisconn"));
            }
          }
          else
          {
            channel.SetRtmpConfig("rtmp_delayconn", null);
            channel.SetRtmpConfig("rtmp_delaydisconn", null);
          }

          if (isUsingAuthToken)
          {
            // The dialog appears only for a real stream start whose args allow it; isGoingToStream
            // set to false skips it.
            if (isGoingToStream && !streamArgs.SuppressPrestreamDialog)
            {
              var ret = showPrestreamDialog(channel, out var newTitle, out var newCategoryId, out var newTags, out var newLanguage, out var newCCLs, out var isRerun, out var isBrandedContent);

              // Closing the dialog without OK sets Cancel on the args and returns false.
              if (ret != System.Windows.Forms.DialogResult.OK)
                return !(streamArgs.Cancel = true);

              // channelResult must have been filled earlier, e.g. by GetRtmp(out, out); the PATCH
              // outcome does not change the return value.
              PatchChannel(channelResult.broadcaster_id, newTitle, newCategoryId, newTags, newLanguage, newCCLs, isBrandedContent ?? false);
            }
          }
        }

        _isBwTesting = false;
        return true;
      }

      _isBwTesting = false;
      channel.Password = null;
      return false;
    }

    /// <summary>
    /// Reads the current values from channelResult, builds the StreamPopup on the main form's UI
    /// thread, pumps messages until the popup finishes its first load, and shows it modally. On OK
    /// the edits are turned into PATCH-ready values: tags without language names, newly selected
    /// labels as ids and deselected labels as "id:0". Every out value stays null unless the result
    /// is OK.
    /// </summary>
    private DialogResult showPrestreamDialog(Channel channel, out string newTitle, out string newCategoryId, out IEnumerable<string> newTags, out string newLanguage, out IList<string> newCCLs, out bool? isRerun, out bool? isBrandedContent)
    {
      // Win32 activation message and its active flag, sent to the main form after the dialog
      // closes.
      const uint WM_ACTIVATE = 0x0006;
      const int WA_ACTIVE = 1;

      var ret = DialogResult.None;

      // The wait cursor covers the whole exchange and is reset when the using block ends.
      using (var waitCursor = new WaitCursorBackground())
      {
        string oldTitle = null, oldCategoryId = null, oldLanguage = null;
        IEnumerable<string> oldTags = null;
        IList<string> oldCCLs = null;
        var oldIsRerun = false;
        var oldIsBrandedContent = false;

        if (channelResult != null)
        {
          oldTitle = channelResult.title;
          oldCategoryId = channelResult.game_id;
          oldTags = channelResult.tags;
          oldLanguage = channelResult.broadcaster_language;
          oldCCLs = channelResult.content_classification_labels;
          oldIsBrandedContent = channelResult.is_branded_content;
        }

        // The rerun state starts true only if a tag equals "rerun" with the same case.
        if (oldTags != null && oldTags.Count() > 0)
        {
          oldIsRerun = oldTags.Any(e => e.Equals("rerun", StringComparison.InvariantCulture));
        }

        newTitle = null;
        newCategoryId = null;
        newTags = null;
        newLanguage = null;
        newCCLs = null;
        isRerun = null;
        isBrandedContent = null;

        // The main form is fetched through the host and restored if minimized before the owned
        // dialog is shown.
        var mainForm = _parent.Host.CallFunction2("getmainform", new object[] { }) as Form;
        if (mainForm.WindowState == FormWindowState.Minimized) mainForm.WindowState = FormWindowState.Normal;

        StreamPopup popup = null;
        try
        {
          // Runs on the main form's thread because StreamPopup is a form; the category name comes
          // from a Helix lookup of the current game id.
          Action uiPopup = () =>
          {
            var cat = new KeyValuePair<string, string>();
            if (!string.IsNullOrEmpty(oldCategoryId))
            {
              var cats = GetGamesByIds(oldCategoryId);
              if (cats != null)
                cat = cats.ElementAtOrDefault(0);
            }

            KeyValuePair<string, string> lang = new KeyValuePair<string, string>();
            // No language on the channel: the current culture's two-letter code paired with its
            // English name.
            if (string.IsNullOrEmpty(oldLanguage))
              lang = new KeyValuePair<string, string>(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName, System.Globalization.CultureInfo.CurrentCulture.EnglishName);
            else
            {
              // Matches the stored two-letter code among neutral cultures, e.g. "de" pairs with
              // the native name "Deutsch"; an unknown code falls back to the current culture.
              CultureInfo ci = AllCultures.FirstOrDefault(e => e.TwoLetterISOLanguageName.Equals(oldLanguage));
              if (ci == null)
                ci = System.Globalization.CultureInfo.CurrentCulture;
              lang = new KeyValuePair<string, string>(ci.TwoLetterISOLanguageName, ci.NativeName);
            }

            popup = new StreamPopup(_parent)
            {
              StreamTitle = oldTitle,
              StreamCategory = cat,
              StreamTags = oldTags,
              StreamLanguage = lang,
              StreamContentClassificationLabels = oldCCLs,
              StreamRerun = oldIsRerun,
              StreamIsBrandedContent = oldIsBrandedContent
            };

            // Copies the main form's top-most state, so the popup is not placed behind a top-most
            // main window.
            if (QuameLix.ControlLibrary.Win32.IsWindowTopMost(mainForm.Handle))
              popup.TopMost = true;

            popup.Init();
          };
          frmEx.InvokeIfRequired(mainForm, uiPopup, false, false);

          // Keeps pumping window messages while popup.firstLoadEnd is true; a true return from
          // DoEvents ends the wait early.
          while (popup.firstLoadEnd == true)
            if (QuameLix.ControlLibrary.Utils.DoEvents()) break;

          Action uiShowPopup = () => 
          {
            // The main form is enabled before the modal popup is shown over it, then WM_ACTIVATE
            // with WA_ACTIVE in the low word is sent to it after the popup closes.
            if (!mainForm.Enabled) mainForm.Enabled = true;
            ret = popup.ShowDialog(mainForm);
            if (mainForm != null)
              WinApi.SendMessage(mainForm.Handle, WM_ACTIVATE, (IntPtr)QuameLix.ControlLibrary.Utils.MakeDWord(WA_ACTIVE, 0), mainForm.Handle);
          };
          frmEx.InvokeIfRequired(mainForm, uiShowPopup, false, false);

          if (ret == System.Windows.Forms.DialogResult.OK)
          {
            newTitle = popup.StreamTitle;
            newCategoryId = popup.StreamCategory.Key;
            newLanguage = popup.StreamLanguage.Key;

            // Tags equal to a neutral culture's native name, ignoring case, such as "English", are
            // removed. newTags refers to this same list, so the "rerun" tag added to tlist below
            // also appears in newTags.
            var tlist = new List<string>(popup.StreamTags);
            tlist.RemoveAll(l => AllCultures.Any(c => c.NativeName.Equals(l, StringComparison.InvariantCultureIgnoreCase)));
            newTags = tlist;

            // Newly selected labels go out as bare ids and deselected ones with ":0", e.g. old {A,
            // B} and new {B, C} give ["C", "A:0"]; PatchChannel reads the suffix as disabled.
            newCCLs = popup.StreamContentClassificationLabels.Except(oldCCLs).ToList();

            foreach (var ccl in oldCCLs.Except(popup.StreamContentClassificationLabels).ToList())
              newCCLs.Add(ccl + ":0");

            isRerun = popup.StreamRerun;
            // Rerun adds a "rerun" tag unless one is already present in any case.
            if (popup.StreamRerun)
            {
              if (!newTags.Any(e => e.Equals("rerun", StringComparison.InvariantCultureIgnoreCase)))
                tlist.Add("rerun");
            }
            isBrandedContent = popup.StreamIsBrandedContent;
          }
        }
        finally
        {
          // The popup is disposed whether or not the dialog was shown or confirmed.
          if (popup != null)
            popup.Dispose();
        }
      }

      return ret;
    }


    #endregion IXHttpClient

    #region ISerializable

    /// <summary>
    /// Retrieves the specified plugin-specific profile property value.
    /// </summary>
    /// <typeparam name="T">The property value type</typeparam>
    /// <param name="name">Name of the property.</param>
    /// <param name="profileId">The profile id.</param>
    /// <returns>Stored property value.</returns>
    private T getProfileData<T>(string name, string profileId = null)
    {
      // An empty profile id falls back to the parent's ProfileId2; setProfileData below uses the
      // same rule.
      if (string.IsNullOrEmpty(profileId)) { profileId = _parent.ProfileId2; }
      return _parent.GetProfileData<T>(profileId, name);
    }

    /// <summary>
    /// Sets the specified plugin-specific profile property value.
    /// </summary>
    /// <param name="name">Name of the property.</param>
    /// <param name="value">The property value.</param>
    /// <param name="profileId">The profile id.</param>
    private void setProfileData(string name, object value, string profileId = null)
    {
      if (string.IsNullOrEmpty(profileId)) { profileId = _parent.ProfileId2; }
      _parent.SetProfileData(profileId, name, value);
    }

    internal void SaveIngestServer(IAddinHost host, string profileId, string ingestServerName)
    {
      // The ingest name is stored as the "Ingest Location" property of the first entry of the
      // service data under profileId; an empty list gets a new entry, and other entries are
      // written back as they were.
      var storedVals = ServicePropertiesList.Deserialize(host.LoadShareServiceData(profileId));
      if (storedVals.Count == 0) { storedVals.Add(new ServiceProperties()); }
      storedVals[0].SetStringProperty("Ingest Location", ingestServerName);
      host.StoreShareServiceData(profileId, storedVals.Serialize());

    }
    internal string LoadIngestServer(IAddinHost host, string profileId)
    {
      // Reads the same property back, returning "" when the stored list has no entry.
      var storedVals = ServicePropertiesList.Deserialize(host.LoadShareServiceData(profileId));
      var ingestLoc = "";
      if (storedVals.Count > 0)
      {
        ingestLoc = storedVals[0].GetStringProperty("Ingest Location");
      }
      return ingestLoc;

    }



    #endregion

    /// <summary>
    /// Replaces settings the form would not offer with the form defaults: a non-AAC codec, an empty
    /// CBR or key interval, an audio format not listed for the codec, or a bitrate not allowed for
    /// the format. It reads ChannelDefaultsInt and jtvform without null checks, so the parent must
    /// be a frmTwitchProps.
    /// </summary>
    private void SetAacDefaults(StartStreamArgs streamArgs)
    {
      Channel channelDefaults = ChannelDefaultsInt;

      var channel = streamArgs.Channel;

      // Any codec name containing "aac", ignoring case, is kept.
      if (string.IsNullOrEmpty(channel.ACodec) || !Regex.IsMatch(channel.ACodec, "aac", RegexOptions.IgnoreCase))
      {
        channel.ACodec = channelDefaults.ACodec;
      }

      if (string.IsNullOrEmpty(channel.CBR))
      {
        channel.CBR = channelDefaults.CBR;
      }

      if (string.IsNullOrEmpty(channel.KeyInt))
      {
        channel.KeyInt = channelDefaults.KeyInt;
      }

      // A format is kept only if some key starts with "<format>|" and contains the current codec
      // name, e.g. format "17" with a key beginning "17|" that includes the codec.
      if (!jtvform.AudioFormatsExInt.Any(kvp => kvp.Key.StartsWith(channel.AudioFormat + "|") && kvp.Key.Contains(channel.ACodec)))
      {
        channel.AudioFormat = channelDefaults.AudioFormat;
      }
      int af = 0;
      // Unparsable format or bitrate text becomes 0 and is then checked like any other value.
      int.TryParse(channel.AudioFormat, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out af);
      int ab = 0;
      int.TryParse(channel.ABitRate, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out ab);

      if (!jtvform.AudioBitrates.ContainsKey(af) || !jtvform.AudioBitrates[af].Contains(ab))
      {
        channel.ABitRate = channelDefaults.ABitRate;
      }

      var audioFormatChannels = Regex.Match(channel.AudioFormat2, @"\d+/([12])").Groups[1].Value;

      // The sample-rate part is always 44100, followed by "2" for format "17" and "1" otherwise,
      // e.g. "44100/2".
      channel.AudioFormat2 = "44100/" + (channel.AudioFormat == "17" ? "2" : "1");
    }

    private void SetDefaultX264Preset(Channel channel)
    {
      // Only with form defaults present and an empty, "veryfast" or default-labelled preset, and
      // no preset list, is the preset cleared and the list set to ["veryfast"].
      if (ChannelDefaults != null)
      {
        if (string.IsNullOrEmpty(channel.Preset) || Regex.IsMatch(channel.Preset, "QuameLix Default|veryfast", RegexOptions.IgnoreCase))
        {
          if (channel.X264Presets == null || channel.X264Presets.Length == 0)
          {
            channel.Preset = string.Empty;
            channel.X264Presets = new string[] { "veryfast" };
          }
        }
      }
    }

    #endregion QuameLix Service integration

    #region chat_xhr

    /// <summary>
    /// Retrieves the RTMP URL and stream key of the channel.
    /// </summary>
    /// <param name="rtmpUrl">The RTMP URL retrieved.</param>
    /// <param name="streamName">Stream key or password used to access your service's output.</param>
    /// <returns>false if an error or authorization is required, or you prefer manual settings, else, true.</returns>
    public override bool GetRtmp(out string rtmpUrl, out string streamName)
    {

      // Starts from the stream key already on the parent's channel, when there is one.
      if (_parent == null || _parent.Channel == null)
      {
        streamName = null;
      }
      else { streamName = _parent.Channel.StreamName; }

      // Without authorization, key or username there is nothing to look up here, so the base class
      // produces the result.
      if (!IsAuthorized && string.IsNullOrEmpty(streamName) && string.IsNullOrEmpty(username))
      {
        return base.GetRtmp(out rtmpUrl, out streamName);
      }
      rtmpUrl = DefaultRtmpUrl;
      try
      {
        // Errors are thrown rather than shown; the broadcaster id is stored as "authchannelid",
        // which GetStreamKey, GetStream and ShowAds read.
        channelResult = GetChannel(username, false, true);
        if (_parent != null && channelResult != null)
        {
          _parent.SetProfileData(ProfileId, "authchannelid", channelResult.broadcaster_id);

          var channel = _parent.Channel;
          if (channel != null)
          {
            // No dialog and errors thrown; on success the fetched key replaces both the out value
            // and the channel's key.
            if (GetStreamKey(false, true))
            {
              channel.StreamName = streamName = streamKey.stream_key;
              channel.Username = username;
              // A bandwidth test leaves the channel's display name and link as they were.
              if (!_isBwTesting)
              {
                channel.StreamChannel = channelResult.broadcaster_name;
                channel.Link = HomeUrl + channelResult.broadcaster_login;
              }
            }
          }
        }
      }
      catch (WebException f)
      {
        // Socket-level failures are rethrown unchanged; other web errors become a
        // ShowMessageException.
        var skt = f.InnerException as SocketException;
        if (skt != null) { throw; }

        using (var resp = f.Response)
        {
          if (resp != null)
          {
            using (var stream = resp.GetResponseStream())
            using (var reader = new StreamReader(stream))
            {
              var content = reader.ReadToEnd();
              // A body containing "rate limit exceeded", with any whitespace between the words,
              // gets the rate-limit message; every other web error gets the credentials message.
              if (!string.IsNullOrEmpty(content) && Regex.IsMatch(content, "rate\\slimit\\sexceeded"))
              {
                throw new ShowMessageException((_parent == null ? "API request limit exceeded. Please try again later." : _parent.GetLocalizedText("msgApiLimitExceeded")), f);
              }
            }
          }
        }
        throw new ShowMessageException((_parent == null ? "Password or stream key is not valid or server may be down. Please try to re-enter your credentials." : _parent.GetLocalizedText("msgIncorrectCredentialsOrServerDown")), f);
      }
      // Success means a non-empty key, either the one already on the channel or the one fetched.
      return (!string.IsNullOrEmpty(streamName));
    }

    #endregion chat_xhr

    #endregion

    #region Misc functions

    public override Dictionary GetChannels()
    {
      // Adds the account as login mapped to its channel page to the base list. Without token auth,
      // a failed lookup still adds the typed username as its own login.
      var dict = base.GetChannels();

      if (IsAuthorized || !string.IsNullOrEmpty(Username))
      {
        OAuthTwitchChannel account = null;
        if (!isUsingAuthToken && !string.IsNullOrEmpty(Username))
        {
          account = GetChannel(Username);
          if (account == null)
            account = new OAuthTwitchChannel { broadcaster_login = Username, broadcaster_name = Username };
        }
        else{
          // With token auth the lookup uses Username and also caches the result in channelResult.
          account = channelResult = GetChannel(isUsingAuthToken ? Username : null);
        }
        
        if (account != null)
        {
          // Dictionary.Add throws if the login is already a key in the list returned by the base
          // class.
          dict.Add(account.broadcaster_login, HomeUrl + account.broadcaster_login);
        }
      }
      return dict;
    }

    public override System.Collections.Generic.Dictionary<string, string> GetRtmpTargets()
    {
      var channel = _parent.Channel;
      var useRtmps = channel.GetRtmpConfig("use_rtmps_url") == "1";

      // Prunes the list except right after a bandwidth-test GetRtmp, and keeps the server's order
      // instead of sorting.
      var prune = !_isBwTestingFlagForRtmpTargets;

      var sorted = false;

      return GetRtmpTargets(prune, true, false, useRtmps, sorted);
    }

    /// <summary>
    /// Builds display name mapped to base URL, starting with the localized automatic-ingest entry
    /// mapped to "". Duplicate ingest names keep the first entry. Errors leave only that automatic
    /// entry, unless throwApiException is set, in which case they are rethrown.
    /// </summary>
    public Dictionary GetRtmpTargets(bool prune, bool showApiErrorDialog = true, bool throwApiException = false, bool useRtmpsUrl = false, bool sorted = false)
    {
      var dict = new Dictionary() { { _parent.GetLocalizedText("AutoIngestName", Resources.AutoIngestName), "" } };
      IDictionary<string, string> names;

      if (sorted)
        names = new SortedDictionary<string, string>();
      else
        names = new Dictionary<string, string>();

      try
      {
        var ingests = GetIngests(false, prune, showApiErrorDialog, throwApiException);
        if (ingests != null)
        {

          foreach (var ingest in ingests)
          {
            var name = ingest.name;
            if (!names.ContainsKey(name))
            {
              var url = useRtmpsUrl ? ingest.url_template_secure : ingest.url_template;
              names.Add(name, url.Substring(0, url.IndexOf("{stream_key}")));
            }
          }
        }
      }
      catch { if (throwApiException) throw; }

      foreach (var name in names)
      {
        dict.Add(name.Key, name.Value);
      }

      return dict;
    }

    /// <summary>
    /// Gets the profile id.
    /// </summary>
    /// <value>The profile id.</value>
    public string ProfileId { get { return (_parent != null && !string.IsNullOrEmpty(username)) ? _parent.ServiceId + username : null; } }

    /// <summary>
    /// Reads the saved token at most while tokenResult is null: it resets the in-memory identity,
    /// restores authedUserId from the channel's "social-uid" key, loads the token JSON and
    /// authenticated user from profile data unless dontLoadProfileToken is set or token auth is
    /// off, validates on the first call and refreshes after a 401 when a refresh token exists, then
    /// applies the token through processTokenResult.
    /// </summary>
    internal void LoadToken(bool dontLoadProfileToken = false)
    {
      if (_parent == null)
        return;

      if (tokenResult != null)
        return;

      token = null;
      _isAuthorized = false;
      authedUsername = null;
      authedUserId = _parent.Channel == null ? null : _parent.Channel.GetRtmpConfig("social-uid");

      var profileToken = dontLoadProfileToken || !isUsingAuthToken ? null : _parent.GetProfileData<string>(ProfileId, "token");

      if (!string.IsNullOrEmpty(profileToken))
      {
        try
        {
          // Stored JSON that fails to parse is logged and leaves tokenResult null, so
          // processTokenResult applies nothing.
          tokenResult = Utils.FromJson<OAuthTwitchToken>(profileToken);
        }
        catch (Exception e)
        {
          Utils.LogException(e);
        }
        authedUsername = _parent.GetProfileData<string>(ProfileId, "authuser");
      }

      if (firstCheck)
      {
        firstCheck = false;
        if (!dontLoadProfileToken && isUsingAuthToken && tokenResult != null)
        {
          var refTok = tokenResult;
          OAuthTwitchTokenValidationResult tvResult = null;
          // Validates without saving or dialogs; tvResult carries the status from the validate
          // response.
          if (!AfterRequestToken2(profileToken, false, false, false, out tvResult))
          {
            if (tvResult != null && tvResult.status == "401" && !string.IsNullOrEmpty(refTok.refresh_token))
            {
              // Exchanges the refresh token through the "refresh" grant and saves the new token if
              // it validates.
              RequestToken2(refTok.refresh_token, "refresh", true, false);
            }
          }
        }
      }

      processTokenResult();
    }

    /// <summary>
    /// Applies tokenResult: a non-empty access token makes the instance authorized, otherwise the
    /// whole identity and tokenResult are cleared. When authorized, username follows authedUsername
    /// if it is empty or differs ignoring case. The Authorization header is then set from token,
    /// which after a rejection is "Bearer " alone, and siTokenDetails is refreshed for
    /// GetTokenDetails.
    /// </summary>
    private void processTokenResult()
    {
      if (tokenResult == null) return;

      _isAuthorized = !string.IsNullOrEmpty(token = tokenResult.access_token);
      _isAuthorized = isUserAuthorized(authedUsername);

      if (!_isAuthorized)
      {
        authedUserId = authedUsername = token = null;
        tokenResult = null;
      }
      else if (string.IsNullOrEmpty(username) || !username.Equals(authedUsername, StringComparison.InvariantCultureIgnoreCase))
        username = authedUsername;

      if (customHeader.ContainsKey(Header_Authorization))
        customHeader[Header_Authorization] = Header_Authorization_Prefix + token;
      else customHeader.Add(Header_Authorization, Header_Authorization_Prefix + token);

      if (tokenResult != null)
      {
        siTokenDetails = new SocialInfo();
        siTokenDetails.expires_in = tokenResult.expires_in;
        siTokenDetails.token = tokenResult.access_token;
      }

    }

    public void SaveToken()
    {
      // Writes the token JSON and authenticated user under the current ProfileId, mirrors
      // authedUserId into the channel's "social-uid" key that LoadToken reads, and asks the parent
      // to reload. The 401 handling in GetChannel calls it with tokenResult null to overwrite the
      // saved token.
      if (_parent == null) return;

      var s = Utils.ToJson(tokenResult);
      if (_parent.Channel != null) { _parent.Channel.SetRtmpConfig("social-uid", authedUserId); }
      _parent.SetProfileData(ProfileId, "token", s);
      _parent.SetProfileData(ProfileId, "authuser", authedUsername);

      _parent.ReloadProperties(ProfileId);
    }

    public override void OnBeforeStreamStop(StartStreamArgs streamArgs)
    {
      base.OnBeforeStreamStop(streamArgs);

      // After the base handling, the host is asked to re-enable the main menu.
      if (_parent != null)
        _parent.Host.CallFunction2("enable-mainmenu");
    }

    /// <summary>
    /// Searches categories by text and returns id mapped to name. The text is decoded and then
    /// encoded, so "half life" and "half%20life" are both sent as "half+life".
    /// </summary>
    internal IDictionary<string, string> GetCategories(string search)
    {
      if (search == null)
        return null;

      Dictionary dict = null;
      // The cache is checked before the token, so a repeated search needs no network call.
      if (getCategoriesCache.Count > 0 && getCategoriesCache.TryGetValue(search, out dict))
        return dict;

      // A token that fails validation returns null without a request.
      if (!CheckIfTokenValid(Username))
        return null;

      Exception ex = null;

      string res = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}", request_url, string.Format(url_categorysearch, HttpUtility.UrlEncode(HttpUtility.UrlDecode(search)))),
        "", "GET", null, null, customHeader, out ex, UseIPv4Only);

      if (!string.IsNullOrEmpty(res))
      {
        try
        {
          var games = Utils.FromJson<Games>(res);
          if (games.data != null)
            dict = games.data.ToDictionary(g => g.id, g => g.name);

          getCategoriesCache[search] = dict;
        }
        catch (Exception e) { Utils.LogException(e, "Error in parsing game list"); }
      }
      if (ex != null)
      {
        // A request error drops the token object, which makes the next LoadToken read the saved
        // token, and shows and logs the error.
        tokenResult = null;
        Utils.ShowException(ex,
          string.Format("{0}{1}{2}", "Failure searching for games.", Environment.NewLine, ex.Message),
          "An error is preventing you from searching for games.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(ex)));

        if (_parent != null && _parent.Host != null)
          _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure searching for games.", ex.Message, null) });
      }

      return dict;

    }

    /// <summary>
    /// Looks up several categories in one request with repeated id parameters, e.g. ids "1" and "2"
    /// give "games?id=1&amp;id=2". No caching; zero ids return null before any request.
    /// </summary>
    internal IDictionary<string, string> GetGamesByIds(params string[] ids)
    {
      if (ids.Length < 1)
        return null;

      if (!CheckIfTokenValid(Username))
        return null;

      Dictionary dict = null;

      Exception ex = null;

      string res = Utils.GenerateHttpWebRequestResponse(string.Concat(request_url, url_games, "?id=" + string.Join("&id=", ids)), "", "GET", null, null, customHeader, out ex, UseIPv4Only);

      if (!string.IsNullOrEmpty(res))
      {
        try
        {
          var games = Utils.FromJson<Games>(res);
          if (games.data != null)
            dict = games.data.ToDictionary(g => g.id, g => g.name);
        }
        catch (Exception e) { Utils.LogException(e, "Error in parsing game list"); }
      }
      if (ex != null)
      {
        tokenResult = null;
        Utils.ShowException(ex,
          string.Format("{0}{1}{2}", "Failure getting searching for games.", Environment.NewLine, ex.Message),
          "An error is preventing you from searching for games.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(ex)));

        if (_parent != null && _parent.Host != null)
          _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting searching for games.", ex.Message, null) });
      }

      return dict;
    }

    #endregion

    #region Authorization Request

    internal string RedirectURI { get { return redirect_url; } }
    internal string Token { get { return token; } set { token = value; } }

    /// <summary>
    /// Query fragment "client_id=&lt;id&gt;" shared by the authorize URL and both token request
    /// forms.
    /// </summary>
    private string client_id_param { get { return string.Format("client_id={0}", client_id); } }

    private void GetToken(string username, bool showApiErrorDialog = true, bool throwApiException = false)
    {
      // Loads the saved token only when token auth is on; a non-empty username then replaces the
      // stored one before the check.
      LoadToken(!isUsingAuthToken);
      if (!string.IsNullOrEmpty(username)) this.username = username;

      if (!string.IsNullOrEmpty(token))
      {
        CheckIfTokenValid(this.username, showApiErrorDialog, throwApiException);
      }

      // Always cleared, so the next GetChannel fetches the channel again.
      channelResult = null;
    }

    internal bool isUserAuthorized(string username)
    {
      // True only with the authorized flag and a non-empty token, and either no known
      // authenticated user or a case-insensitive match: authed "Alice" accepts "alice" but not
      // "bob", and a null username passes only when authedUsername is empty.
      return _isAuthorized && !string.IsNullOrEmpty(token) &&
        (string.IsNullOrEmpty(authedUsername)
        || authedUsername.Equals(username,
        StringComparison.InvariantCultureIgnoreCase));
    }

    internal bool GetStreamKey()
    {
      bool gotStreamKey = false;

      // Fetches the channel without dialogs or exceptions, caches it, stores its broadcaster id
      // and copies the key and username onto the parent's channel; false when the parent, channel
      // or key is missing.
      var account = channelResult = GetChannel(username, false);

      if (_parent != null)
      {
        if (account != null)
        {
          _parent.SetProfileData(ProfileId, "authchannelid", account.broadcaster_id);

          var channel = _parent.Channel;

          if (channel != null)
          {
            if (gotStreamKey = GetStreamKey(false, false))
            {
              channel.StreamName = streamKey.stream_key;
              channel.Username = username;
            }
          }
        }
      }

      return gotStreamKey;
    }

    private bool GetStreamKey(bool showApiErrorDialog = true, bool throwApiException = false)
    {
      // Needs "authchannelid" stored by an earlier channel lookup; without it no request is made.
      var userid = _parent.GetProfileData<string>(ProfileId, "authchannelid");
      if (string.IsNullOrEmpty(userid))
        return false;

      if (streamKey != null)
        return true;

      // The token must validate for the current username; the key is then requested for the stored
      // broadcaster id and the first entry of data is cached.
      if (CheckIfTokenValid(this.Username, showApiErrorDialog, throwApiException))
      {
        Exception ex = null;

        string res = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}", request_url, string.Format(url_streamkey, HttpUtility.UrlEncode(userid))), "", "GET", null, null, customHeader, out ex, UseIPv4Only);

        if (ex != null)
        {
          // A request error drops the token object and is logged through the host before being
          // shown, thrown or logged according to the flags.
          tokenResult = null;
          if (_parent != null && _parent.Host != null)
            _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting stream key object.", ex.Message, null) });

          string etext = null;

          if (showApiErrorDialog)
          {
            // A status with a known message gets a message box; otherwise the generic exception
            // dialog appears.
            etext = getWebExceptionMessage(ex, false, "Failure getting stream key object.");
            bool isEtextNull = string.IsNullOrEmpty(etext);
            if (isEtextNull)
              Utils.ShowException(ex,
                string.Format("{0}{1}{2}", "Failure getting stream key object.", Environment.NewLine, ex.Message));
            else
              ShowMesage(etext);
          }
          else
          {
            if (throwApiException)
            {
              // Only this throwing path also resets token state on a 401.
              etext = getWebExceptionMessage(ex, true, "Failure getting stream key object.");
              throw new ShowMessageException(etext, ex);
            }
            etext = getWebExceptionMessage(ex, false, "Failure getting stream key object.");

            Utils.LogException(ex, etext);
          }
        }
        else if (!string.IsNullOrEmpty(res))
        {
          OAuthTwitchStreamKeys keys = null;
          try
          {
            keys = Utils.FromJson<OAuthTwitchStreamKeys>(res);
          }
          catch (Exception e)
          {
            Utils.ShowException(e,
              string.Format("{0}{1}{2}", "Failure deserializing stream key result.", Environment.NewLine, e.Message),
              "An error is preventing you from getting the stream key.");
          }

          if (keys != null)
          {
            var data = keys.data;
            if (data != null && data.Count > 0)
              streamKey = data[0];
            else
              Utils.ShowException(null, string.Format("{0}{1}{2}", "Failure deserializing stream key result.", Environment.NewLine, keys.message),
                "An error is preventing you from getting the stream key.");
          }
        }
      }

      return streamKey != null;
    }

    /// <summary>
    /// Builds a user message from the prefix and a blank line, then a localized API-error text for
    /// timeouts, name resolution failures and protocol errors whose message contains 500 or 429, or
    /// a not-authorized text for 401, which can also wipe the token state. Other errors yield only
    /// the prefix, or "" without one.
    /// </summary>
    private string getWebExceptionMessage(Exception e, bool resetTokenVarsOn401 = false, string apiErrorPrefix = null)
    {
      StringBuilder sb = new StringBuilder();
      if (!string.IsNullOrEmpty(apiErrorPrefix))
        sb.Append(apiErrorPrefix + Environment.NewLine + Environment.NewLine);

      var we = e as WebException;
      if (we != null)
      {
        if (we.Status == WebExceptionStatus.Timeout || we.Status == WebExceptionStatus.NameResolutionFailure)
        {
          sb.AppendFormat(this.channelProps.GetLocalizedText("msgApiError"), e.Message);
        }
        else if (we.Status == WebExceptionStatus.ProtocolError)
        {
          if (we.Message.Contains("500") || we.Message.Contains("429")) // error 500 - api server is down, 429 - too many requests
          {
            sb.AppendFormat(this.channelProps.GetLocalizedText("msgApiError"), e.Message);
          }
          else if (we.Message.Contains("401"))
          {
            sb.AppendFormat(this.channelProps.GetLocalizedText("msgNotAuthorized"), e.Message);
            if (resetTokenVarsOn401)
              resetTokenVars();
          }
        }
      }
      return sb.ToString();
    }

    private void resetTokenVars()
    {
      // Forgets the in-memory identity; the saved profile token and the Authorization header are
      // not touched.
      token = null;
      tokenResult = null;
      _isAuthorized = false;
      authedUserId = null;
      authedUsername = null;
    }

    private DialogResult ShowMesage(string message, string title = null, MessageBoxButtons mbb = MessageBoxButtons.OK, MessageBoxIcon mbi = MessageBoxIcon.Exclamation, MessageBoxDefaultButton mbdb = MessageBoxDefaultButton.Button1, IWin32Window owner = null)
    {
      // A message box is shown only through ITwitchChannelProps; with any other parent nothing
      // appears and None is returned, which callers treat as not Yes.
      return twitchChannelProps != null ? twitchChannelProps.ShowMessageBox(message, title == null ? twitchChannelProps.Caption : title, mbb, mbi, mbdb, owner) : DialogResult.None;
    }

    /// <summary>
    /// Sends title, category, tags, language, branded-content flag and changed content labels as a
    /// JSON PATCH to the Helix channels endpoint. A Bad Request for an invalid locale or a label
    /// the caller cannot edit asks whether to retry with "en" or without labels, and the loop
    /// repeats only after Yes. It returns false only when a request error remains and no such
    /// prompt handled it.
    /// </summary>
    private bool PatchChannel(string broadcasterId, string title, string gameId, IEnumerable<string> tags, string language, IEnumerable<string> ccls, bool isBrandedContent)
    {
      // No request without authorization for the current username.
      if (!isUserAuthorized(Username))
        return false;

      var postData = new OAuthTwitchChannelPatch{
        title = title,
        game_id = gameId,
        tags = tags,
        broadcaster_language = language,
        is_branded_content = isBrandedContent
      };

      if (ccls.Count() > 0)
      {
        var tccls = new List<ContentClassificationLabelPatch>();
        foreach (var ccl in ccls)
        {
          // Entries are "id" or "id:0": "A:0" becomes id A disabled, "B" stays enabled, and any
          // second part other than "0" also counts as enabled.
          var kv = ccl.Split(':');
          if (kv.Length > 0)
          {
            var setting = new ContentClassificationLabelPatch { id = kv[0], is_enabled = kv.Length < 2 || kv[1] != "0" };
            tccls.Add(setting);
          }
        }
        if (tccls.Count > 0)
          postData.content_classification_labels = tccls;
      }

      Exception ex = null;

      WebHeaderCollection headers = null;
      WebResponse resp = null;

      bool resetPatch;
      bool showError;
      OAuthTwitchChannel chResult = null;

      do
      {
        // Each pass starts with no retry and errors shown; either prompt below turns error display
        // off, and only Yes schedules another pass.
        resetPatch = false;
        showError = true;

        // The broadcaster id goes in the query string and the changes in a JSON body.
        var result = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}?broadcaster_id={2}", request_url, url_channel, broadcasterId), Utils.ToJson(postData), "PATCH", null, null, "application/json", customHeader, ref headers, ref resp, ref ex,
          UseIPv4Only);

        if (!string.IsNullOrEmpty(result))
        {
          try
          {
            chResult = Utils.FromJson<OAuthTwitchChannel>(result);
            // An error response body is parsed too; its error and message fields choose the
            // recovery prompt.
            if (chResult.error == "Bad Request")
            {
              switch (chResult.message)
              {
                case "The specified locale is invalid":

                  if (DialogResult.Yes == ShowMesage(string.Format(_parent.GetLocalizedText("PatchChannel_InvalidLocale_RevertToEnglish"), chResult.message),
                    null /*title*/, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, _parent.Host.CallFunction2("getmainform", new object[] { }) as Form))
                  {
                    postData.broadcaster_language = "en";
                    resetPatch = true;
                  }

                  showError = false;
                  break;
                case "ContentClassificationLabels label provided is not editable by the caller":
                  if (DialogResult.Yes == ShowMesage(string.Format(_parent.GetLocalizedText("PatchChannel_CCLNotEditable_Skip"), chResult.message),
                    null /*title*/, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, _parent.Host.CallFunction2("getmainform", new object[] { }) as Form))
                  {
                    postData.content_classification_labels = null;
                    resetPatch = true;
                  }

                  showError = false;
                  break;
              }
            }
          }
          catch (Exception e1)
          {
            // When the request itself failed, the parse error is only logged, because the request
            // error is reported after the loop.
            var etext = string.Format("{0}{1}{2}", "Failed deserializing patch-channel response.", Environment.NewLine, (ex ?? e1).Message);
            if (ex == null)
            {
              Utils.ShowException(e1, etext, "Failed deserializing patch-channel response.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(e1)));
              if (_parent != null && _parent.Host != null)
                _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failed deserializing patch-channel response.", e1.Message, null) });

            }
            else
            {
              Utils.LogException(e1, etext);
            }
          }
        }
      } while (resetPatch);


      if (ex != null && showError)
      {
        Utils.ShowException(ex,
          string.Format("{0}{1}{2}{3}", "Failed updating channel.", Environment.NewLine, ex.Message, chResult == null || string.IsNullOrEmpty(chResult.message) ? null : Environment.NewLine + chResult.message),
          "Failed updating channel.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(ex)));
        if (_parent != null && _parent.Host != null)
          _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failed updating channel.", ex.Message, null) });

        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns the cached channel when username equals its login exactly, case included. Otherwise
    /// it makes sure a token works and reads the Helix channel of authedUserId. A result is kept
    /// only if its login matches username ignoring case, or no username was given. A 401 in the
    /// body wipes and saves an empty identity.
    /// </summary>
    internal OAuthTwitchChannel GetChannel(string username, bool showApiErrorDialog = true, bool throwApiException = false)
    {
      if (channelResult == null || username != channelResult.broadcaster_login)
      {
        if (DoAuthenticatedRequest(username, showApiErrorDialog, throwApiException))
        {
          Exception ex = null;

          // Queries by the user id from token validation, not by the username.
          string res = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}?broadcaster_id={2}", request_url, url_channel, authedUserId),
                  "", "GET", null, null, customHeader, out ex, UseIPv4Only);

          if (ex != null)
          {
            tokenResult = null;

            // resetTokenVarsOn401 follows throwApiException, so only the throwing mode wipes token
            // state on a 401.
            var etext = getWebExceptionMessage(ex, throwApiException, "Failure getting channel.");

            if (showApiErrorDialog)
            {
              bool isEtextNull = string.IsNullOrEmpty(etext);
              if (isEtextNull)
                Utils.ShowException(ex,
                  string.Format("{0}{1}{2}", "Failure getting channel.", Environment.NewLine, ex.Message),
                  "An error is preventing you from authenticating.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(ex)));
              else ShowMesage(etext);
            }
            else
            {
              if (throwApiException)
                throw new ShowMessageException(etext, ex);
              else
                Utils.LogException(ex, etext);
            }

            if (_parent != null && _parent.Host != null)
              _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting channel.", ex.Message, null) });
          }

          OAuthTwitchChannels temp = null;
          try
          {
            // A body that does not parse counts as no channel.
            temp = string.IsNullOrEmpty(res) ? null : Utils.FromJson<OAuthTwitchChannels>(res);
          }
          catch { }

          // Cleared before inspection, so a failed lookup never returns an older channel.
          channelResult = null;
          if (temp != null)
          {
            var data = temp.data;
            if (data != null && data.Count > 0)
            {
              channelResult = data[0];
              if (channelResult != null)
              {
                if (!string.IsNullOrEmpty(channelResult.broadcaster_login))
                {
                  if (string.IsNullOrEmpty(username) || string.Equals(channelResult.broadcaster_login, username, StringComparison.InvariantCultureIgnoreCase))
                  {
                    // The Username and Password setters may clear the identity when the values
                    // change, so the identity and flag are assigned after them.
                    Username = channelResult.broadcaster_login;
                    Password = "";
                    authedUsername = channelResult.broadcaster_login;
                    authedUserId = channelResult.broadcaster_id;
                    _isAuthorized = true;
                  }
                  else
                    channelResult = null;
                }
                else
                  channelResult = null;
              }
            }
            else
            {
              // Empty data: the API error is logged, a 401 clears and saves the identity, and the
              // server message is shown.
              _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1} | status:{2}", temp.error, temp.message, temp.status) });
              if (temp.status == "401")
              {
                tokenResult = null;
                authedUserId = authedUsername = "";
                SaveToken();
              }
              ShowMesage(temp.message);
            }
          }
        }
        else
          if (tokenResult != null && !string.IsNullOrEmpty(tokenResult.message))
        {
          // Authentication failed with a message on the token object: the same 401 handling, then
          // that message is shown.
          var tokenMessage = tokenResult.message;
          if (tokenResult.status == "401")
          {
            tokenResult = null;
            authedUserId = authedUsername = "";
            SaveToken();
          }
          ShowMesage(tokenMessage);
        }
      }

      return channelResult;
    }

    /// <summary>
    /// Makes sure a token works for username. When not authorized, the saved token is loaded and
    /// validated, then checked again, against authedUsername when no username was given. When
    /// already authorized, the token is validated with the server on every call, and a failure
    /// clears channelResult.
    /// </summary>
    internal bool DoAuthenticatedRequest(string username, bool showApiErrorDialog = true, bool throwApiException = false)
    {
      if (!isUserAuthorized(username))
      {
        GetToken(username, showApiErrorDialog, throwApiException);

        if (string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(authedUsername))
          username = authedUsername;

        return isUserAuthorized(username);
      }
      else if (CheckIfTokenValid(username, showApiErrorDialog, throwApiException)) { return true; }
      else
      {
        channelResult = null;
        return false;
      }
    }

    internal string RequestCode2()
    {

      // Authorization-code URL with response_type=code, the client id, the '+'-joined scopes and
      // the URL-encoded redirect address.
      return string.Format("{0}{1}?response_type=code&{2}&scope={3}&redirect_uri={4}",
        id_request_url, url_authorize,
        client_id_param,
        scopes, HttpUtility.UrlEncode(redirect_url));

    }

    internal bool RequestToken2(string code)
    {
      // Authorization-code exchange that saves a valid token and shows dialogs.
      return RequestToken2(code, null, true, true);
    }

    /// <summary>
    /// Exchanges code, or a refresh token when type is "refresh", directly at the token endpoint;
    /// if that fails, the same grant is sent through the service API proxy without the client
    /// secret. A parsed token is validated and optionally saved by AfterRequestToken2, and
    /// channelResult is cleared either way.
    /// </summary>
    internal bool RequestToken2(string code, string type, bool saveIfValid, bool showApiErrorDialog)
    {
      bool ret = false;
      Exception ex = null;

      string result = exchangeOAuthCodeToToken(code, type, out ex);

      if (ex != null)
      {
          var headers = new Dictionary<string, string>();
          headers.Add("Accept", null);
          foreach (var key in customHeader.Keys)
            headers.Add(key, customHeader[key]);
          var auth = OAuthBase.CreateJSONServiceAPIProxyParams(string.Format("{0}{1}", id_request_url, url_token), headers, "POST",
            Utils.ToDictionary(
              string.Format(type != "refresh" ? "{0}&grant_type=authorization_code&code={1}&redirect_uri={2}" : "{0}&grant_type=refresh_token&refresh_token={1}", client_id_param, code, redirect_url), '&', '='));

          var apiUri = OAuthBase.GenerateServiceAPIUri("twitch", auth);

          WebHeaderCollection headerCollection = null;
          WebResponse resp = null;
          ex = null;

          result = Utils.GenerateHttpWebRequestResponse(apiUri, auth, "POST", null, "application/json", null,
            null, ref headerCollection, ref resp, ref ex);

          if (ex != null)
          {
            Utils.ShowException(ex,
              string.Format("{0}{1}{2}", "Failure getting auth token.", Environment.NewLine, ex.Message),
              "An error is preventing you from authenticating.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(ex)));

            if (_parent != null && _parent.Host != null)
              _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting auth token.", ex.Message, null) });
          }
      }

      if (!string.IsNullOrEmpty(result))
      {
        try
        {
          // A body that does not parse leaves tokenResult null, so no validation follows.
          tokenResult = Utils.FromJson<OAuthTwitchToken>(result);
        }
        catch { tokenResult = null; }
      }

      if (tokenResult != null)
      {
        ret = AfterRequestToken2(result, saveIfValid, false, showApiErrorDialog);
      }
      channelResult = null;

      return ret;
    }

    /// <summary>
    /// POSTs a form body to the token endpoint: for a code
    /// "client_id=..&amp;client_secret=..&amp;grant_type=authorization_code&amp;code=..&amp;redirect_uri=&lt;encoded&gt;",
    /// for "refresh" grant_type=refresh_token with code sent as refresh_token.
    /// </summary>
    private string exchangeOAuthCodeToToken(string code, string type, out Exception ex)
    {
      return Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}", id_request_url, url_token),
      string.Format(type != "refresh" ? "{0}&client_secret={1}&grant_type=authorization_code&code={2}&redirect_uri={3}" : "{0}&client_secret={1}&grant_type=refresh_token&refresh_token={2}", client_id_param, client_secret, code, HttpUtility.UrlEncode(redirect_url)),
      "POST", null, null, customHeader, out ex, UseIPv4Only);
    }

    /// <summary>
    /// Exchanges an authorization code to a token.
    /// </summary>
    /// <param name="code">The authorization code.</param>
    /// <returns>Returns the token and details if successful, else, null.</returns>
    public override string ExchangeOAuthCodeToToken(string code)
    {
      Exception ex = null;
      string result = exchangeOAuthCodeToToken(code, null, out ex);

      if (!string.IsNullOrEmpty(result))
      {
        try
        {
          tokenResult = Utils.FromJson<OAuthTwitchToken>(result);
        }
        catch { tokenResult = null; }
      }

      // ensureSave makes the validated login the username when none is set; the returned JSON
      // holds the token and that login as both username and storage id.
      if (tokenResult != null && AfterRequestToken2(result, true, true, false))
      {
        return Utils.ToJson<XbcConfigTokenObject>(new XbcConfigTokenObject
        {
          token = token,
          username = authedUsername,
          storageId = authedUsername
        });
      }

      return null;
    }

    public override string GetTokenDetails3(string id)
    {
      // Returns null while the channel already has a stream key. Otherwise id becomes the
      // username, resetting authorization if it differs, and JSON comes back only if the loaded
      // token is authorized for id.
      if (_parent != null && _parent.Channel != null && !string.IsNullOrEmpty(_parent.Channel.StreamName)) return null;

      Username = id;
      LoadToken(false);
      if (IsAuthorized)
        return Utils.ToJson<XbcConfigTokenObject>(new XbcConfigTokenObject { token = token, username = authedUsername, storageId = id });
      else
        return null;
    }

    //from ExchangeOAuthCodeToToken
    internal bool AfterRequestToken2(string result, bool saveIfValid, bool ensureSave, bool showApiErrorDialog)
    {
      OAuthTwitchTokenValidationResult tvResult = null;
      return AfterRequestToken2(result, saveIfValid, ensureSave, showApiErrorDialog, out tvResult);
    }

    /// <summary>
    /// Applies tokenResult.access_token as the current token and Authorization header, then
    /// validates it for any user. With saveIfValid the token is saved and Username and Password are
    /// reassigned. Returns false for an empty token or a failed validation, which resets the token
    /// state.
    /// </summary>
    internal bool AfterRequestToken2(string result, bool saveIfValid, bool ensureSave, bool showApiErrorDialog, out OAuthTwitchTokenValidationResult tvResult)
    {
      tvResult = null;

      _isAuthorized = !string.IsNullOrEmpty(token = tokenResult.access_token);

      if (_isAuthorized)
      {

        if (customHeader.ContainsKey(Header_Authorization))
          customHeader[Header_Authorization] = Header_Authorization_Prefix + token;
        else customHeader.Add(Header_Authorization, Header_Authorization_Prefix + token);

        if (CheckIfTokenValid(null, out tvResult, showApiErrorDialog))
        {
          if (saveIfValid)
          {
            // A missing username is filled from the validated login first, because SaveToken
            // writes under ProfileId, which is null without a username.
            if (ensureSave && username == null)
              username = authedUsername;
            SaveToken();

            // The user id is captured before the Username and Password setters, which can clear
            // it, and written back afterwards.
            var userId = authedUserId;
            Username = authedUsername;
            Password = "";
            _isAuthorized = true;

            authedUsername = Username;
            authedUserId = userId;
          }
        }
      }
      return _isAuthorized;
    }

    private bool CheckIfTokenValid(string username, bool showApiErrorDialog = true, bool throwApiException = false)
    {
      OAuthTwitchTokenValidationResult tvResultObj;
      return CheckIfTokenValid(username, out tvResultObj, showApiErrorDialog, throwApiException);
    }

    /// <summary>
    /// Calls the validate endpoint with the current headers. It succeeds only when the response
    /// parses, the login matches username ignoring case or username is empty, and the granted
    /// scopes include every configured scope or, failing that, every legacy scope; e.g. configured
    /// "a+b" needs both a and b. Success records the user id and login and sets the authorized
    /// flag; every other outcome, including a request error, resets all token state.
    /// </summary>
    private bool CheckIfTokenValid(string username, out OAuthTwitchTokenValidationResult tvResultObj, bool showApiErrorDialog = true, bool throwApiException = false)
    {
      Exception ex = null;

      tvResultObj = null;

      string res = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}", id_request_url, url_validate),
        "", "GET", null, null, customHeader, out ex, UseIPv4Only);

      OAuthTwitchTokenValidationResult tvResult = null;

      if (!string.IsNullOrEmpty(res))
      {
        try
        {
          tvResultObj = tvResult = Utils.FromJson<OAuthTwitchTokenValidationResult>(res);
        }
        catch { }
      }

      if (ex != null)
      {
        // resetTokenVarsOn401 follows throwApiException, as in GetChannel.
        var etext = getWebExceptionMessage(ex, throwApiException, "Failure validating auth token.");

        if (showApiErrorDialog)
        {
          bool isEtextNull = string.IsNullOrEmpty(etext);
          if (isEtextNull)
            Utils.ShowException(ex,
              string.Format("{0}{1}{2}", "Failure validating auth token.", Environment.NewLine, ex.Message),
              "An error is preventing you from authenticating.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(ex)));
          else ShowMesage(etext);
        }
        else
        {
          if (throwApiException)
            throw new ShowMessageException(etext, ex);
          else Utils.LogException(ex, etext);
        }

        if (_parent != null && _parent.Host != null)
          _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure validating auth token.", ex.Message, null) });
      }
      else
      {
        // This local array hides the field of the same name within the block.
        string[] scopes = this.scopes.Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
        if (tvResult != null && tvResult != null)
        {
          if (string.IsNullOrEmpty(username) || string.Equals(tvResult.login, username, StringComparison.InvariantCultureIgnoreCase))
          {
            if (tvResult.scopes != null)
            {
              bool hasScopes = Array.TrueForAll(scopes, (item) =>
              {
                return tvResult.scopes.Contains(item);
              });

              if (!hasScopes)
              {
                var scopesLegacy = scopes_legacy;
                var scopesLegacyList = scopesLegacy.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                hasScopes = Array.TrueForAll(scopesLegacyList, (item) =>
                {
                  return tvResult.scopes.Contains(item);
                });
              }

              if (hasScopes)
              {
                authedUserId = tvResult.user_id;
                authedUsername = tvResult.login;
                _isAuthorized = true;

                return true;
              }
            }
          }
        }
      }
      resetTokenVars();
      return false;
    }

    /// <summary>
    /// Fetches the public ingest list when forced or when none is cached and stores it in both
    /// fields. Any request error also drops tokenResult and is shown, thrown or logged according to
    /// the flags.
    /// </summary>
    internal List<OAuthTwitchIngest> GetIngests(bool getFromServer, bool prune, bool showApiErrorDialog = true, bool throwApiException = false)
    {
      if (getFromServer || unpruned_ingests == null || unpruned_ingests.Count == 0)
      {
        Exception ex = null;

        string res = Utils.GenerateHttpWebRequestResponse(url_ingest,
          "", "GET", null, null, customHeader, out ex, UseIPv4Only);
        Utils.WriteToDebugView(string.Format("ingest call {0} results: {1}", url_ingest, res), "devdebug");

        if (!string.IsNullOrEmpty(res))
        {
          try
          {
            var resUnserialized = Utils.FromJson<OAuthTwitchIngests>(res);
            ingests = unpruned_ingests = resUnserialized.ingests;
          }
          catch (Exception e) { Utils.LogException(e, "Error in getting ingest list"); }
        }
        if (ex != null)
        {
          tokenResult = null;

          var etext = getWebExceptionMessage(ex, false, "Failure getting ingest servers.");

          if (showApiErrorDialog)
          {
            bool isEtextNull = string.IsNullOrEmpty(etext);
            Utils.ShowException(ex,
              string.Format("{0}{1}{2}", "Failure getting ingest servers.", Environment.NewLine, ex.Message),
              "An error is preventing you from authenticating.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(ex)), isEtextNull);
          }
          else
          {
            if (throwApiException)
              throw new ShowMessageException(etext, ex);
            else Utils.LogException(ex, etext);
          }

          if (_parent != null && _parent.Host != null)
            _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting ingest servers.", ex.Message, null) });
        }
      }

      if (prune)
      {
        // The full list is copied first, because PruneIngestList clears and refills the list that
        // ingests refers to.
        unpruned_ingests = new List<OAuthTwitchIngest>(ingests);
        PruneIngestList(ingests);
      }

      return ingests;
    }

    private void PruneIngestList(List<OAuthTwitchIngest> list)
    {
      // Sorts by ascending priority and keeps the first IngestTopPriorityLimit entries, e.g.
      // priorities 3, 1, 2 with limit 2 leave 1 and 2. OrderBy is stable, so equal priorities keep
      // their order, and ToList runs before Clear empties the source.
      var orderedList = list.OrderBy(i => { return i.priority; }).Take(IngestTopPriorityLimit).ToList();
      list.Clear();
      list.AddRange(orderedList);
    }

    private static int? minIngestNumberTwitch = null;
    internal static int MinIngestNumberTwitch
    {
      get
      {
        if (!minIngestNumberTwitch.HasValue)
        {
          // Read once from configuration with a default of 5.
          minIngestNumberTwitch = StaticClass.CheckConfig<int>("MININGESTNUMBERTWITCH", "miningestnumbertwitch", 5);
        }
        return minIngestNumberTwitch.Value;
      }
    }

    internal int GetViewerCount()
    {
      // 0 when the channel is offline or the lookup fails.
      var viewerCt = 0;
      var stream = GetStream();
      if (stream != null)
        viewerCt = stream.viewer_count;
      return viewerCt;
    }

    /// <summary>
    /// Needs a stored broadcaster id, a non-empty token and a validation that passes without
    /// dialogs. Returns the first stream entry, or null when the data list is empty, a request
    /// fails or the data cannot be read. Failures are logged through the host, and a request error
    /// also drops tokenResult.
    /// </summary>
    private OAuthTwitchStream GetStream()
    {
      OAuthTwitchStream stream = null;

      var userid = _parent.GetProfileData<string>(ProfileId, "authchannelid");

      if (!string.IsNullOrEmpty(userid) && !string.IsNullOrEmpty(token) && CheckIfTokenValid(this.Username, false))
      {
        Exception ex = null;

        string res = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}", request_url, string.Format(url_stream, HttpUtility.UrlEncode(userid))), "", "GET", null, null, customHeader, out ex, UseIPv4Only);

        Utils.WriteToDebugView(string.Format("Twitch GetStream result: {0}", res));

        if (ex != null)
        {
          tokenResult = null;
          _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting stream object.", ex.Message, null) });
        }
        else if (!string.IsNullOrEmpty(res))
        {
          OAuthTwitchStreams streams = null;
          try
          {
            streams = Utils.FromJson<OAuthTwitchStreams>(res);
          }
          catch (Exception ex2)
          {
            _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure deserializing stream result.", ex2.Message, null) });
          }

          if (streams != null)
          {
            var data = streams.data;
            if (data != null)
              stream = data.Count > 0 ? data[0] : null;
            else
            {
              _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure stream result data is empty.", null, null) });
            }
          }
        }
      }

      return stream;
    }

    public override bool ShowAds(Channel channel, ushort length)
    {
      return ShowAds(channel, length, null);
    }

    /// <summary>
    /// Starts a commercial only for a licensed host, a token that validates, a stored broadcaster
    /// id and a user whose broadcaster_type is "partner". Each reported outcome also goes to the
    /// PropAdsStatus property of the stream monitor, when one is given.
    /// </summary>
    public override bool ShowAds(Channel channel, ushort length, IStreamStat streamStat)
    {
      var statsUi = streamStat == null ? null : streamStat as StreamMonitor;

      if (_parent != null && _parent.Host != null && !_parent.Host.HasLicense())
      {
        Utils.WriteToDebugView(string.Format("Twitch ShowCommercial result: {0}", "not a licensed user"));
        if (statsUi != null)
          statsUi.SetProperty<string>("PropAdsStatus", "Ad failed: not a licensed user");

        return false;
      }

      if (CheckIfTokenValid(this.Username))
      {
        var userid = _parent.GetProfileData<string>(ProfileId, "authchannelid");
        if (!string.IsNullOrEmpty(userid))
        {
          OAuthTwitchUser account = GetUser(Username);
          // No user data for the username is reported as the stream not being live yet.
          if (account == null)
          {
            if (statsUi != null)
              statsUi.SetProperty<string>("PropAdsStatus", "Ad failed: stream is not yet live");

            return false;
          }
          else if (account.broadcaster_type != "partner")
          {
            Utils.WriteToDebugView(string.Format("Twitch ShowCommercial result: {0}", "not a partner"));

            if (statsUi != null)
              statsUi.SetProperty<string>("PropAdsStatus", "Ad failed: not a partner");

            return false;
          }

          Exception ex = null;

          // Lengths below 30 are raised to 30, e.g. 15 becomes 30 and 60 stays 60.
          string res = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}", request_url, url_channel_commercial),
            string.Format("broadcaster_id={0}&length={1}", userid, length >= 30 ? length : 30), "POST", null, null, customHeader, out ex, UseIPv4Only);

          Utils.WriteToDebugView(string.Format("Twitch ShowCommercial result: {0}", res));

          OAuthTwitchError temp = null;

          if (ex != null)
          {
            tokenResult = null;

            try
            {
              // On a request error the body is read for a 400 message; a body that does not parse
              // ends with false.
              temp = Utils.FromJson<OAuthTwitchError>(res);
            }
            catch (Exception e)
            {
              Utils.ShowException(e,
                string.Format("{0}{1}{2}", "Failure deserializing error result.", Environment.NewLine, e.Message),
                "An error is preventing you from starting ad break.");
              return false;
            }

            if (temp != null && temp.status == "400" && !string.IsNullOrEmpty(temp.message))
            {
              if (statsUi != null)
                statsUi.SetProperty<string>("PropAdsStatus", "Ad failed: " + temp.message);
              return false;
            }
            else
            {
              Utils.ShowException(ex,
                string.Format("{0}{1}{2}", "Failure triggering ad.", Environment.NewLine, ex.Message),
                "An error is preventing you from starting ad break.",
                string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(ex)));

              if (_parent != null && _parent.Host != null)
                _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure triggering ad.", ex.Message, null) });
            }
          }

          // An empty body counts as success.
          if (string.IsNullOrEmpty(res)) { return true; }

          OAuthTwitchAd adObj = null;

          try
          {
            adObj = Utils.FromJson<OAuthTwitchAd>(res);
          }
          catch (Exception e)
          {
            Utils.ShowException(e,
              string.Format("{0}{1}{2}", "Failure deserializing ad result.", Environment.NewLine, e.Message),
              "An error is preventing you from starting ad break.");
          }

          // A returned ad with a positive length counts as started, and its message becomes the
          // status.
          if (adObj != null && adObj.Length > 0)
          {
            if (statsUi != null)
              statsUi.SetProperty<string>("PropAdsStatus", adObj.Message);
            return true;
          }
          else
          {
            if (statsUi != null && temp != null && !string.IsNullOrEmpty(temp.message))
            {
              _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1} | status:{2}", temp.error, temp.message, temp.status) });
              statsUi.SetProperty<string>("PropAdsStatus", "Ad failed: " + temp.message);
            }
          }
        }

        return false;
      }

      Utils.WriteToDebugView(string.Format("Twitch ShowCommercial result: {0}", "failed to authenticate"));

      if (statsUi != null)
        statsUi.SetProperty<string>("PropAdsStatus", "Ad failed: failed to authenticate");

      return false;
    }

    public override bool ShowAds(Channel channel, string triggerName, out ushort length)
    {
      // Trigger-based ads always ask for 30 and report that length through the out value.
      length = 30;
      bool ret = false;
      ret = ShowAds(channel, length);

      return ret;
    }

    internal OAuthTwitchUser GetUser(string username)
    {
      // Needs a non-empty login and a token that validates for it; the first entry of data is also
      // cached in userInfo, and missing or malformed data gives null.
      if (string.IsNullOrEmpty(username) || !CheckIfTokenValid(username))
        return null;

      Exception ex = null;

      string res = Utils.GenerateHttpWebRequestResponse(request_url + string.Format(url_user, username),
        "", "GET", null, null, customHeader, out ex, UseIPv4Only);

      Utils.WriteToDebugView(string.Format("GetUser result: {0}", res));

      if (ex != null)
      {
        Utils.ShowException(ex,
          string.Format("{0}{1}{2}", "Failure getting user info.", Environment.NewLine, ex.Message),
          "An error is preventing you from authenticating.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(ex)));

        if (_parent != null && _parent.Host != null)
          _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting user info.", ex.Message, null) });
      }

      if (string.IsNullOrEmpty(res))
        return null;

      OAuthTwitchUser account;
      try
      {
        var users = Utils.FromJson<OAuthTwitchUsers>(res);
        account = userInfo = users.data[0];
      }
      catch { account = null; }

      return account;
    }

    internal bool isUsingAuthToken
    {
      get
      {
        // A value set through the setter wins; otherwise the channel's UseAuthToken key decides,
        // with empty or "1" meaning true, so token auth is on when nothing is stored.
        if (_isUsingAuthToken.HasValue)
          return _isUsingAuthToken.Value;

        string val = _parent.Channel == null ? null : _parent.Channel.GetRtmpConfig(UseAuthToken);
        return string.IsNullOrEmpty(val) || val == "1";
      }
      set
      {
        // The setter also stores "1" or "0" on the channel when there is one.
        _isUsingAuthToken = value;
        if (_parent.Channel != null)
          _parent.Channel.SetRtmpConfig(UseAuthToken, _isUsingAuthToken.Value ? "1" : "0");
      }
    }

    internal bool? _isUsingAuthToken = null;
    internal string authTokenRequiredUsername = null;

    private static bool? useIPv4Only;
    internal static bool UseIPv4Only
    {
      get
      {
        // Read once from configuration with a default of false, and passed to the Helix, validate
        // and ingest-list requests.
        if (!useIPv4Only.HasValue)
          useIPv4Only = StaticClass.CheckConfig<bool>("TWUSEIPV4ONLY", "twuseipv4only", false);

        return useIPv4Only.Value;
      }
    }

    internal bool SetTokenResult(OAuthSocialWindowUserObj socialInfo)
    {
      // Only access_token is filled, so the saved token carries no refresh token; it is validated,
      // saved and shown errors in dialogs.
      tokenResult = new OAuthTwitchToken
      {
        access_token = socialInfo.access_token
      };

      return AfterRequestToken2(tokenResult.access_token, true, false, true);
    }

    private SocialInfo siTokenDetails;

    public override SocialInfo GetTokenDetails()
    {
      // Same stream-key guard as GetTokenDetails3; otherwise the token is loaded and the details
      // captured by processTokenResult are returned, or null if none were ever captured.
      if (_parent != null && _parent.Channel != null && !string.IsNullOrEmpty(_parent.Channel.StreamName)) return null;

      LoadToken(false);
      return siTokenDetails;
    }



    #endregion

    #region Enhanced Broadcasting / Extended Broadcasting

    private Nullable<bool> readRegistryForNullableBool(RegistryKey regKey, string subKey, string subValue)
    {
      // Null when the callback does not run or the value is missing; otherwise the value is
      // converted to bool, so a DWORD 0 gives false and 1 gives true.
      Nullable<bool> ret = null;
      RegistryUtil2.ReadRegistry(regKey, subKey, rk =>
      {
        object v = rk.GetValue(subValue);
        if (v != null)
          ret = (bool)Convert.ChangeType(v, typeof(bool));
        return true;
      });
      return ret;
    }

    private int ViewOutputsCount
    {
      get
      {
        var host = _parent.Host;
        string stringInt = (string)host.CallFunction2("getproperty", new object[] { "broadcaster:viewoutputscount" });
        int retInt;
        // Values of 1 or less and unparsable text become -1, so callers only need to test for more
        // than 1.
        if (int.TryParse(stringInt, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out retInt) && retInt > 1)
          return retInt;
        return -1;
      }
    }

    /// <summary>
    /// Builds the enhanced-broadcasting request from host data (canvas size and frame rate, memory,
    /// CPU, GPU list), registry gaming flags, the OS version and channel preferences, POSTs it, and
    /// turns the response into channel settings: the first encoder sets the channel's main video
    /// and audio, later ones become extra Videos. When multitrackGpuIndexSet holds an index it runs
    /// in GPU-check mode, forcing that index as composition GPU and keeping channel.Videos.
    /// Failures come back through chex, and the parsed response is returned even then.
    /// </summary>
    internal OAuthTwitchGetClientConfigurationResponseBody GetClientConfiguration(Channel channel, out ChannelException chex)
    {
      chex = null;

      var host = _parent.Host;

      string res = (string)host.CallFunction2("getresolution", new object[] { });

      // The host returns "width,height", e.g. "1920,1080"; unparsable parts become 0.
      var resolutionSplit = res.Split(',');

      int width;
      int height;
      int.TryParse(resolutionSplit[0], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out width);
      int.TryParse(resolutionSplit[1], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out height);

      string strFpsNumerator = (string)host.CallFunction2("getframerate");
      float fpsNumerator;
      float.TryParse(strFpsNumerator, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out fpsNumerator);

      int fpsNumeratorInt = (int)fpsNumerator;
      int fpsDenom = 1;
      // A fractional rate is sent in hundredths, e.g. 59.5 becomes 5950/100, while 60 stays 60/1.
      if (fpsNumerator > fpsNumeratorInt)
      {
        fpsDenom = 100;
        fpsNumeratorInt = (int)(fpsNumerator * fpsDenom);
      }

      string memStats = (string)host.CallFunction2("getmemstats");
      // The host returns "free,total" memory figures, parsed as unsigned integers.
      var memStatsSplit = memStats.Split(',');

      ulong free, total;
      ulong.TryParse(memStatsSplit[0], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out free);
      ulong.TryParse(memStatsSplit[1], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out total);

      var cpu = (Tuple<string, int, int, decimal>)host.CallFunction2("getcpuinfo");

      var gpuList = (List<GraphicsAdapterEnumItem>)host.CallFunction2("getgpulist");

      RegistryKey hkcu = Registry.CurrentUser;

      // Each gaming flag is null when its registry value is missing.
      var features = new OAuthTwitchFeaturesDescription
      {
        game_dvr_allowed = readRegistryForNullableBool(hkcu, @"SOFTWARE\Policies\Microsoft\Windows\GameDVR", "AllowGameDVR"),
        game_dvr_enabled = readRegistryForNullableBool(hkcu, @"System\GameConfigStore", "GameDVR_Enabled"),        
        game_mode_enabled = readRegistryForNullableBool(hkcu, @"Software\Microsoft\GameBar", "AutoGameModeEnabled")
      };
      RegistryUtil2.ReadRegistry(hkcu, @"Software\Microsoft\Windows\CurrentVersion\GameDVR", rk =>
      {
        object v = rk.GetValue("AppCaptureEnabled");
        if (v != null)
          features.game_bar_enabled = (bool)Convert.ChangeType(v, typeof(bool));
        v = rk.GetValue("HistoricalCaptureEnabled");
        if (v != null)
          features.game_dvr_bg_recording = (bool)Convert.ChangeType(v, typeof(bool));
        return true;
      });

      // Only adapters with a device path are described, and every GPU index below counts positions
      // in this filtered order.
      var filteredGpus = gpuList.Where(v => !string.IsNullOrEmpty(v.DevicePath));

      var gpu1 = filteredGpus.FirstOrDefault();

      // Hardware scheduling is reported from the first listed adapter only.
      features.hags_enabled = gpu1 != null && gpu1.HwSchEnabled != 0;

      ulong mixerAdapter;
      ulong.TryParse(host.GetProperty("broadcaster:mixeradapter"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out mixerAdapter);

      int? composition_gpu_index = null;
      bool notCheckOnly = true;
      ulong otherGpuLuid = 0;
      ushort otherGpuVid = 0;

      // Select is lazy: this lambda runs whenever gpus is enumerated, first by Count below, so it
      // sees the notCheckOnly and composition_gpu_index values assigned after it. In normal mode
      // the adapter whose LUID equals the mixer adapter becomes the composition GPU; in check mode
      // the forced adapter's LUID and vendor id are captured.
      var gpus = filteredGpus.Select((v, i) =>
      {
        //get composition gpu index and gpu luid                
        if (!composition_gpu_index.HasValue && mixerAdapter > 0 && v.AdapterLuid == mixerAdapter)
          composition_gpu_index = i;

        if (!notCheckOnly)
        {
          if(composition_gpu_index.HasValue && composition_gpu_index.Value == i)
          {
            otherGpuLuid = v.AdapterLuid;
            otherGpuVid = v.VendorId;
          }
        }

        // The LUID is written as two 32-bit hex halves, e.g. 0x0000000100002A3B gives
        // "luid_0x00000001_0x00002a3b".
        return new OAuthTwitchGpuDescription 
        { 
          model = v.Description, 
          driver_version = v.DriverVersion,
          dedicated_video_memory = v.DedicatedVideoMemory,
          shared_system_memory = v.SharedSystemMemory,
          device_id = v.DeviceId,          
          vendor_id = v.VendorId,
          luid = string.Format("luid_0x{0:x8}_0x{1:x8}", (v.AdapterLuid >> 32), (v.AdapterLuid & 0x00000000ffffffff))
        };
      });

      int newGpuIndex = -1;
      var chanGpuIndex = channel.GetRtmpConfig("multitrackGpuIndexSet");
      // Check mode is active when multitrackGpuIndexSet parses as an integer; that index then
      // overrides the detected composition GPU.
      notCheckOnly = string.IsNullOrEmpty(chanGpuIndex) || !int.TryParse(chanGpuIndex,NumberStyles.Integer,NumberFormatInfo.InvariantInfo,out newGpuIndex);

      if (notCheckOnly)
        newGpuIndex = -1;
      else
        composition_gpu_index = newGpuIndex;

      var osVer = VersionUtil.OSVersion2;

      var postData = new OAuthTwitchGetClientConfigurationRequestBody()
      {
        service = "IVS",
        schema_version = "2025-01-25"
      };

      // Round-trip ISO 8601 UTC time of this attempt.
      postData.stream_attempt_start_time = DateTime.UtcNow.ToString("O");
      // The stream key authenticates the request, and it is hidden in the debug log below.
      postData.authentication = channel.StreamName;

      // The Windows release comes from DisplayVersion on builds above 19041 and from ReleaseId
      // otherwise; bits is fixed at 64, and arm reflects the OS architecture.
      postData.capabilities = new OAuthTwitchCapabilitiesDescription
      {
        cpu = new OAuthTwitchCpuDescription
        {
          name = cpu.Item1,
          logical_cores = cpu.Item2,
          physical_cores = cpu.Item3
        },
        gpu = gpus,
        memory = new OAuthTwitchMemoryDescription
        {
          free = free,
          total = total
        },
        system = new OAuthTwitchSystemDescription
        {
          version = string.Format("{0}.{1}", osVer.Major, osVer.Minor),
          name = "Windows",
          build = osVer.Build,
          revision = string.Format("{0}", osVer.Revision),
          release = Utils.ReadRegistry<string>(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", (osVer.Build > 19041) ? "DisplayVersion" : "ReleaseId", ""),
          bits = 64,
          arm = RuntimeInformation.OSArchitecture == Architecture.Arm64
        },
        gaming_features = features
      };

      // The first canvas uses the mixer size and frame rate; the channel overrides below can
      // replace its output size and frame rate.
      postData.preferences = new OAuthTwitchPreferencesDescription
      {
        canvases = new List<OAuthGCCCanvasDesc> { 
          new OAuthGCCCanvasDesc {
            canvas_height = height,
            canvas_width = width,
            height = height,
            width = width,
            framerate = new OAuthTwitchFramerate {
              numerator = fpsNumeratorInt,
              denominator = fpsDenom
            }
          }
        }
      };

      postData.client = new OAuthTwitchClientDescription
      {
        name = ClientNameOverride ?? Utils.CoreAssemblyTitle,
        version = ClientVersionOverride ?? Utils.CoreAssemblyFileVersion,
        supported_codecs = new string[] { "h264", "h265" },
      };
      
      if (channel.DontUseDefaultMixerResolution)
      {
        // Only the output width and height change; canvas_width and canvas_height keep the mixer
        // size.
        postData.preferences.canvases[0].width = channel.VideoWidth;
        postData.preferences.canvases[0].height = channel.VideoHeight;
      }

      if (_parent.Channel.DontUseDefaultMixerFPS)
      {
        int framesPerSecond = 0;
        int.TryParse(channel.Frametime, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out framesPerSecond);
        if (framesPerSecond > 0)
        {
          // The channel's frame time is turned into a rate by 10000000 divided by it, rounded to
          // two decimals, e.g. 333333 gives 30.00, sent as 30/1, and 400000 gives 25/1.
          fpsNumerator = (float)Math.Round(10000000L /(decimal)framesPerSecond, 2);

          fpsNumeratorInt = (int)fpsNumerator;
          fpsDenom = 1;
          if (fpsNumerator > fpsNumeratorInt)
          {
            fpsDenom = 100;
            fpsNumeratorInt = (int)(fpsNumerator * fpsDenom);
          }

          postData.preferences.canvases[0].framerate.numerator = fpsNumeratorInt;
          postData.preferences.canvases[0].framerate.denominator = fpsDenom;
        }
      }

      var multiCanvas = channel.GetRtmpConfig("enhbroadcast_multicanvas");
      // A second canvas is added for multicanvas. With more than one view output it uses the
      // host's second output resolution; otherwise, in capability-test mode only, it is a portrait
      // copy of the first with width and height swapped, e.g. 1920x1080 becomes 1080x1920.
      if (!string.IsNullOrEmpty(multiCanvas) && !"0".Equals(multiCanvas))
      {
        var isTestCheck = false;
        if (ViewOutputsCount > 1 || (isTestCheck = "1".Equals(channel.GetRtmpConfig("multitrackGpuCapabilityTest"))))
        {
          if (isTestCheck)
          {
            //add only the portrait/vertical orientation
            postData.preferences.canvases.Add(new OAuthGCCCanvasDesc
            {
              canvas_height = postData.preferences.canvases[0].canvas_width,
              canvas_width = postData.preferences.canvases[0].canvas_height,
              height = postData.preferences.canvases[0].width,
              width = postData.preferences.canvases[0].height,
              framerate = new OAuthTwitchFramerate
              {
                numerator = fpsNumeratorInt,
                denominator = fpsDenom
              }
            });
          }
          else
          {
            //add an alternate landscape/horizontal canvas
            var strOut2 = (string)host.CallFunction2("getproperty", new object[] { "broadcaster:resolution:1" });
            if (!string.IsNullOrEmpty(strOut2))
            {
              string[] resolutionSplit2 = strOut2.Split(',');

              int width2;
              int height2;
              if (int.TryParse(resolutionSplit2[0], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out width2) &&
                int.TryParse(resolutionSplit2[1], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out height2))
              {
                postData.preferences.canvases.Add(new OAuthGCCCanvasDesc
                {
                  canvas_height = height2,
                  canvas_width = width2,
                  height = height2,
                  width = width2,
                  framerate = new OAuthTwitchFramerate
                  {
                    numerator = fpsNumeratorInt,
                    denominator = fpsDenom
                  }
                });
              }
            }
          }
        }
      }

      // A manual maximum bitrate is sent only when auto is explicitly "0" and the value is a
      // positive integer.
      if (channel.GetRtmpConfig("enhbroadcast_maxbitrate_auto") == "0")
      {
        int maxBitrate;
        if (int.TryParse(channel.GetRtmpConfig("enhbroadcast_maxbitrate"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out maxBitrate) && maxBitrate > 0)
          postData.preferences.maximum_aggregate_bitrate = maxBitrate;
      }

      // The track count is automatic unless the key is explicitly "0".
      var autoResEncSessions = channel.GetRtmpConfig("enhbroadcast_resencsessions_auto") != "0";

      var getMaxResEnc = GetMaxEncode(channel.VCodec);
      if (autoResEncSessions)
      {
        if (getMaxResEnc > 0)
          postData.preferences.maximum_video_tracks = getMaxResEnc;
      }
      else
      {
        int maxResEnc;
        int.TryParse(channel.GetRtmpConfig("enhbroadcast_resencsessions"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out maxResEnc);
        // Manual mode sends the smaller of the positive encoder limit and the user value, treating
        // a user 0 as unset: limit 4 with user 6 gives 4, with user 2 gives 2, with user 0 gives
        // 4. Without a positive limit, a positive user value is sent as it is.
        if (getMaxResEnc > 0)
        {
          if (getMaxResEnc < maxResEnc || maxResEnc == 0)
            postData.preferences.maximum_video_tracks = getMaxResEnc;
          else
            postData.preferences.maximum_video_tracks = maxResEnc;
        }
        else
          if (maxResEnc > 0)
          postData.preferences.maximum_video_tracks = maxResEnc;
      }

      int numGpus = gpus != null ? gpus.Count() : 0;

      if (numGpus > 0)
      {
        // A composition GPU index is sent only when at least one GPU is described.
        postData.preferences.composition_gpu_index = composition_gpu_index;
      }

      // The GPU count and the index actually used feed the failover loop in GetRtmp.
      channel.SetRtmpConfig("multitrackGpuCount", numGpus.ToString());
      if (composition_gpu_index.HasValue)
        channel.SetRtmpConfig("multitrackGpuIndexUsed", composition_gpu_index.ToString());

      // CPU speed from the first processor's "~MHz" registry value; unparsable text leaves 0.
      int.TryParse(Utils.ReadRegistry<string>(Registry.LocalMachine, @"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "~MHz", null), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out postData.capabilities.cpu.speed);

      // An extra audio track is reported as a VOD track when the host has an audio device property
      // for it.
      if (!string.IsNullOrEmpty(channel.AddAudioTracks))
      {
        // has VOD track
        postData.preferences.vod_track_audio = !string.IsNullOrEmpty(host.GetProperty(string.Format("broadcaster:audiodev:{0}",channel.AddAudioTracks)));
      }

      var postBody = Utils.ToJson(postData);

      // Replaces the value after "authentication": in the logged JSON, e.g. "authentication":"abc"
      // is logged as "authentication":"--redacted--".
      Utils.WriteToDebugView(string.Format("{0} request: {1}", url_ingest_apiv3_get_client_config, Regex.Replace(postBody, @"(?<=\""authentication\""\s*?:\s*?\"")([^\""]+)", "--redacted--")));

      Exception exRequest = null;
      string result = Utils.GenerateHttpWebRequestResponse(url_ingest_apiv3_get_client_config, postBody, "POST", null, null, "application/json", customHeader, ref exRequest);

      string etext = _parent.GetLocalizedText("msgEBAPIError");
      OAuthTwitchGetClientConfigurationResponseBody clientConfiguration = null;      

      if (!string.IsNullOrEmpty(result) && exRequest == null)
      {
        Utils.WriteToDebugView(string.Format("{0} response: {1}", url_ingest_apiv3_get_client_config, Regex.Replace(result, @"(?<=\""authentication\""\s*?:\s*?\"")([^\""]+)", "--redacted--")));

        try
        {
          clientConfiguration = Utils.FromJson<OAuthTwitchGetClientConfigurationResponseBody>(result);

          var vidEncs = clientConfiguration.encoder_configurations;
          
          var status = clientConfiguration.status;
          // Settings are applied when the status is absent, empty or a warning and at least one
          // encoder is offered; any other status becomes a fatal exception.
          if ((status == null || string.IsNullOrEmpty(status.result) || status.result == "warning") && vidEncs != null && vidEncs.Count > 0)
          {
            var tvideos = new List<Channel.Video>();

            var ebVcodec = channel.VCodec;

            for (int v = 0; v < vidEncs.Count; ++v)
            {
              var vidEnc = vidEncs[v];

              int? bitrate = vidEnc.settings.bitrate;
              int? width2 = vidEnc.width;
              int? height2 = vidEnc.height;
              var fps = vidEnc.framerate;
              int? numerator = null, denominator = null;
              if (fps != null)
              {
                numerator = fps.numerator;
                denominator = fps.denominator;
              }

              // An encoder entry is used only with positive bitrate, width, height and frame-rate
              // parts; an incomplete first entry is fatal, and incomplete later ones are skipped.
              if (bitrate > 0 && height2 > 0 && width2 > 0 && fps != null && numerator > 0 && denominator > 0)
              {
                // A non-empty encoder type that Channel cannot map stops processing with a fatal
                // exception.
                if (Channel.ProcessEBVideoCodecName(vidEnc.type) == null && !string.IsNullOrEmpty(vidEnc.type))
                {
                  chex = new ShowMessageException(string.Format(_parent.GetLocalizedText("msgUnsupportedEBEncoder"), _parent.GetServiceName()));
                  chex.ExceptionType = ExceptionTypes.Fatal;

                  break;
                }

                // In check mode with a captured adapter, only "luid|vendorId" is stored and the
                // channel settings are left as they were.
                if (!notCheckOnly && otherGpuLuid > 0 && otherGpuVid > 0)
                {
                  channel.SetRtmpConfig("multitrackGpuOtherLuid", string.Format("{0}|{1}",otherGpuLuid,otherGpuVid));
                  continue;
                }

                // Frame rate and frame time come from the fraction, e.g. 30000/1001 gives 29.97
                // and frame time 333667, while 60/1 gives 60 and 166667.
                var fps2 = Math.Round((decimal)numerator.Value / (decimal)denominator.Value, 2);

                var frametime = (int)Math.Round(10000000L / fps2, 0);

                // The bitrate text gets a literal "k", e.g. 6000 becomes "6000k".
                var strMaxBitrate = vidEnc.settings.bitrate.Value.ToString("0k", NumberFormatInfo.InvariantInfo);

                var vheight = vidEnc.height.Value;
                var vwidth = vidEnc.width.Value;

                // set first video encode to the main plugin channel settings
                if (v == 0)
                {
                  channel.AdaptiveBR = false;

                  // CBR becomes "2" for a CBR rate control; any other mode keeps the channel's
                  // value.
                  if (vidEnc.settings.rate_control == "CBR")
                    channel.CBR = "2";
                  
                  channel.VCodec = Channel.ProcessEBVideoCodecName(vidEnc.type) ?? ebVcodec;

                  var profile = Channel.GetVCodecProfileValueFromName(channel.VCodec, vidEnc.settings.profile);

                  Dictionary advParams = new Dictionary();
                  if (!string.IsNullOrEmpty(profile))
                  {
                    advParams[Channel.GetVCodecProfileKeyName(channel.VCodec)] = profile;
                  }

                  var preset = Channel.GetVCodecPresetValueFromName(channel.VCodec, vidEnc.settings.preset);
                  if (!string.IsNullOrEmpty(preset))
                  {
                    var presetKeyName = Channel.GetVCodecPresetKeyName(channel.VCodec);
                    if (!string.IsNullOrEmpty(presetKeyName))
                    {
                      advParams[presetKeyName] = preset;
                    }
                  }

                  channel.TemporalAQ = channel.SpatialAQ = vidEnc.settings.adaptive_quantization;

                  if (vidEnc.settings.adaptive_quantization)
                  {
                    advParams["ex:aqStrength"] = "8";
                  }

                  var tune = vidEnc.settings.tune;
                  if (!string.IsNullOrEmpty(tune)) {
                    advParams["ex:tuningInfo"] = Channel.GetNVTuningInfo(tune);
                  }
                  
                  var priorCodecCommands = channel.CodecCommands;

                  // Keeps an existing "&ex:ADAPTERID:..." segment of the old codec commands so the
                  // adapter choice survives the rebuild; with no match the group value is "" and
                  // nothing is appended.
                  Regex r = new Regex(@"(&ex:ADAPTERID:[^&]+)", RegexOptions.IgnoreCase);
                  var m = r.Match(priorCodecCommands);
                  var adapParam = m.Groups[1].Value;

                  channel.CodecCommands = advParams.ToString(@"&",":")+(adapParam ?? "");
                  
                  channel.BFrames = (decimal)vidEnc.settings.bf;
                  channel.BufferTime = null;

                  channel.Framerate = fps2.ToString(@"0.##", NumberFormatInfo.InvariantInfo);
                  channel.Frametime = frametime.ToString(@"0", NumberFormatInfo.InvariantInfo);
                  channel.LookAhead = vidEnc.settings.lookahead;
                  channel.KeyInt = vidEnc.settings.keyint_sec.ToString(NumberFormatInfo.InvariantInfo);
                  channel.BufferSize = channel.MaxBitrate = strMaxBitrate;

                  channel.NVENCPresets = new string[1] { vidEnc.settings.preset };

                  channel.Preset = vidEnc.settings.preset;
                  channel.TwoPass = true;

                  // An output size is stored only when it differs from the mixer canvas; otherwise
                  // both sizes are 0 and the mixer size is used.
                  if (vheight != height || vwidth != width)
                  {
                    channel.VideoWidth = vwidth;
                    channel.VideoHeight = vheight;
                    channel.DontUseDefaultMixerResolution = true;
                  }
                  else
                  {
                    channel.VideoHeight = channel.VideoWidth = 0;
                    channel.DontUseDefaultMixerResolution = false;
                  }

                  bool convertedAudios = false;

                  // The first live audio configuration sets the main codec, bitrate and format.
                  if (clientConfiguration.audio_configurations != null && clientConfiguration.audio_configurations.live != null && clientConfiguration.audio_configurations.live.Count > 0)
                  {
                    var cod = channel.ACodec;
                    parseAudioConfig(clientConfiguration.audio_configurations.live[0], ref cod, out var br, out var af);
                    channel.ACodec = cod;
                    channel.ABitRate = br;
                    channel.AudioFormat = channel.AudioFormat2 = af;
                    convertedAudios = true;
                  }

                  // A VOD audio configuration that differs from the live one replaces Audios with
                  // a single VOD track; a matching one leaves Audios unchanged.
                  if (clientConfiguration.audio_configurations != null && clientConfiguration.audio_configurations.vod != null && clientConfiguration.audio_configurations.vod.Count > 0)
                  {
                    var cod = channel.ACodec;
                    parseAudioConfig(clientConfiguration.audio_configurations.vod[0], ref cod, out var br, out var af);
                    if (convertedAudios && (cod != channel.ACodec || br != channel.ABitRate || af != channel.AudioFormat))
                    {
                      channel.Audios = new List<Channel.Audio>();
                      channel.Audios.Add(new Channel.Audio()
                      {
                        IsVodTrack = true,
                        Codec = cod,
                        BitRate = br,
                        Format = af,
                        Format2 = af
                      });
                    }
                  }

                  continue;
                }

                var vcodec = Channel.ProcessEBVideoCodecName(vidEnc.type) ?? ebVcodec;

                var vprofile = Channel.GetVCodecProfileValueFromName(vcodec, vidEnc.settings.profile);

                Dictionary vadvParams = new Dictionary();
                if (!string.IsNullOrEmpty(vprofile))
                {
                  vadvParams[Channel.GetVCodecProfileKeyName(vcodec)] = vprofile;
                }

                var vpreset = Channel.GetVCodecPresetValueFromName(vcodec, vidEnc.settings.preset);
                if (!string.IsNullOrEmpty(vpreset))
                {
                  var presetKeyName = Channel.GetVCodecPresetKeyName(vcodec);
                  if (!string.IsNullOrEmpty(presetKeyName))
                  {
                    vadvParams[presetKeyName] = vpreset;
                  }
                }

                var vtune = vidEnc.settings.tune;
                if (!string.IsNullOrEmpty(vtune))
                {
                  vadvParams["ex:tuningInfo"] = Channel.GetNVTuningInfo(vtune);
                }

                if (vidEnc.settings.adaptive_quantization)
                {
                  vadvParams["ex:aqStrength"] = "8";
                }
                else
                {
                  vadvParams.Remove("ex:aqStrength");
                }

                // Each later encoder becomes an extra video on its canvas index, copying some
                // fields from the channel and the rest from the server settings.
                tvideos.Add(new Channel.Video()
                {
                  AdaptiveBR = channel.AdaptiveBR,
                  AspectMode = channel.AspectMode,
                  BFrames = (decimal)vidEnc.settings.bf,
                  BufferTime = channel.BufferTime,
                  CBR = vidEnc.settings.rate_control == "CBR" ? "2" : channel.CBR,
                  CodecCommands = vadvParams.ToString(@"&", ":"),
                  Framerate = fps2.ToString(@"0.##", NumberFormatInfo.InvariantInfo),
                  Frametime = frametime.ToString(@"0", NumberFormatInfo.InvariantInfo),
                  FrametimeMode = channel.FrametimeMode,
                  LookAhead = vidEnc.settings.lookahead,
                  KeyInt = vidEnc.settings.keyint_sec.ToString(NumberFormatInfo.InvariantInfo),
                  MaxBitrate = strMaxBitrate,
                  BufferSize = strMaxBitrate,
                  NVENCPresets = new string[] { vidEnc.settings.preset },
                  Preset = vidEnc.settings.preset,
                  SpatialAQ = vidEnc.settings.adaptive_quantization,
                  TemporalAQ = vidEnc.settings.adaptive_quantization,
                  TwoPass = true,
                  VCodec = vcodec,
                  VideoHeight = vheight,
                  VideoWidth = vwidth,
                  CanvasIndex = vidEnc.canvas_index
                });

                continue;
              }

              if (v == 0)
              {
                chex = new ShowMessageException(string.Format(_parent.GetLocalizedText("msgMissingEBConfig"), _parent.GetServiceName()));
                chex.ExceptionType = ExceptionTypes.Fatal;

                break;
              }
            }

            // Only a full run replaces channel.Videos; a GPU-check run keeps the existing list.
            if (notCheckOnly)
            {
              channel.Videos = tvideos;
            }

            // A warning still applies the settings but returns a RecordingOnly exception with the
            // server's HTML text or a localized fallback.
            if (status != null && status.result == "warning")
            {
              var serverIssueMsg = string.IsNullOrEmpty(status.html_en_us) ? _parent.GetLocalizedText("msgEBConfigMayHaveIssues") : status.html_en_us;
              _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error-message: {0}; type:{1}", serverIssueMsg, status.result) });

              chex = new ShowMessageException(serverIssueMsg);
              chex.ExceptionType = ExceptionTypes.RecordingOnly;
            }
          }
          else
          {
            // A rejecting status is logged with the raw response and returned as a fatal
            // exception.
            var statusMsg = status == null ? etext : (string.IsNullOrEmpty(status.html_en_us) ? etext : status.html_en_us);
            _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error-message: {0}; type: {1}", statusMsg, result) });

            chex = new ShowMessageException(statusMsg);
            chex.ExceptionType = ExceptionTypes.Fatal;
          }
        }
        catch (Exception e)
        {
          // Parse or mapping errors become a ChannelException carrying the generic localized
          // message.
          Utils.LogException(e, etext);
          chex = new ChannelException(etext, e);
        }
      }
      else if (exRequest != null)
      {
        // Request errors are logged and returned as a ShowMessageException whose text depends on
        // the web error status.
        _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", etext, exRequest.Message, null) });
        Utils.LogException(exRequest, etext);
        var msg = getWebExceptionMessage(exRequest, false, etext);
        chex = new ShowMessageException(msg, exRequest);
      }

      return clientConfiguration;
    }

    /// <summary>
    /// Keeps the current codec if its name contains the server's codec; otherwise switches to
    /// "libw7aac" or "libopus" when that name contains it, e.g. server "opus" with current
    /// "libw7aac" gives "libopus". The bitrate gets "000" appended, e.g. 160 becomes "160000", and
    /// 2 channels give format "17", any other count "18".
    /// </summary>
    private void parseAudioConfig(OAuthTwitchAudioEncoderConfiguration audNode, ref string codec, out string bitrate, out string format)
    {
      var a_codec = audNode.codec;

      if (codec.IndexOf(a_codec) < 0)
      {
        if ("libw7aac".IndexOf(a_codec) >= 0) { codec = "libw7aac"; }
        else if ("libopus".IndexOf(a_codec) >= 0) { codec = "libopus"; }
      }

      bitrate = string.Concat(audNode.settings.bitrate, "000");
      format = audNode.channels == 2 ? "17" : "18";
    }

    public bool ShowEnhancedBroadcastUI
    {
      get
      {
        // True when the add-in's config key is "1" or the configuration flag read through
        // StaticClass.CheckConfig is true.
        var enhancedBroadcastingUI = GetConfig("config", "enhancedBroadcastingUI", "0");
        return enhancedBroadcastingUI == "1" || StaticClass.CheckConfig<bool>("TWITCHENHANCEDBROADCASTINGUI", "twitchenhancedbroadcastingui", false);
      }
    }

    #endregion

    #region Ingest default List

    internal static int IngestTopPriorityLimit
    {
      get
      {
        if (!ingestTopPriorityLimit.HasValue)
        {
          // Read once from configuration with a default of 5; PruneIngestList keeps this many
          // ingests.
          ingestTopPriorityLimit = StaticClass.CheckConfig<int>("TWITCHTINGESTTOPPRIORITYLIMIT", "twitchtingesttopprioritylimit", 5);
        }
        return ingestTopPriorityLimit.Value;
      }
    }

    public int AutoIngestSkipTime
    {
      get
      {
        if (!autoIngestSkipTime.HasValue)
        {
          // Read once from configuration with a default of 100.
          autoIngestSkipTime = StaticClass.CheckConfig<int>("TWITCHAUTOINGESTSKIPTIME", "twitchautoingestskiptime", 100);
        }
        return autoIngestSkipTime.Value;
      }
    }

    public override void GetBestLocationAsync(Action<StartStreamArgs> asyncCallback, StartStreamArgs args)
    {
      // A cancelled start skips the base location search but still invokes the callback with the
      // same args.
      if (args.Cancel)
      {
        if (asyncCallback != null)
        {
          asyncCallback.Invoke(args);
        }
        return;
      }

      base.GetBestLocationAsync(asyncCallback, args);
    }

    private static void getClientNameVersionOverride()
    {
      // Reads "name|version" once, e.g. "App|1.2" sets name "App" and version "1.2". An empty
      // setting leaves both overrides null, and later calls then return at once because the
      // combined value is no longer null.
      if (clientNameVersionOverride == null)
      {
        clientNameVersionOverride = StaticClass.CheckConfig<string>("CLIENTNAMEVERSIONOVERRIDE", "clientnameversionoverride", "");
        if (!string.IsNullOrEmpty(clientNameVersionOverride))
        {
          var sets = clientNameVersionOverride.Split(new char[] { '|' }, 2);
          clientNameOverride = sets[0];
          clientVersionOverride = sets[1];
        }
      }
    }

    /// <summary>
    /// Null when no override is configured; GetClientConfiguration then falls back to the core
    /// assembly title.
    /// </summary>
    internal static string ClientNameOverride
    {
      get
      {
        if (clientNameOverride == null) getClientNameVersionOverride();
        if (!string.IsNullOrEmpty(clientNameOverride)) return clientNameOverride;
        return null;
      }
    }
    /// <summary>
    /// Null when no override is configured; GetClientConfiguration then falls back to the core
    /// assembly file version.
    /// </summary>
    internal static string ClientVersionOverride
    {
      get
      {
        if (clientVersionOverride == null) getClientNameVersionOverride();
        if (!string.IsNullOrEmpty(clientVersionOverride)) return clientVersionOverride;
        return null;
      }
    }

    /// <summary>
    /// Works on a clone, so the real channel is never touched. Clearing the auto keys makes the
    /// test use automatic bitrate and track limits, and the test flag selects the portrait second
    /// canvas. Enhanced broadcasting is tested with a single canvas first; multicanvas is tested
    /// only if that check was not requested or passed. Both results go to the debug view.
    /// </summary>
    internal void CheckIfCanDo(Channel c, bool checkEB, bool checkMulticanvas, out bool canDoEB, out bool canDoMulticanvas)
    {
      canDoEB = canDoMulticanvas = false;

      var chan = c.Clone();

      chan.SetRtmpConfig("enhbroadcast_maxbitrate_auto", null);
      chan.SetRtmpConfig("enhbroadcast_resencsessions_auto", null);
      chan.SetRtmpConfig("multitrackGpuCapabilityTest", "1");

      chan.SetRtmpConfig("multitrackGpuCount", null);
      chan.SetRtmpConfig("multitrackGpuIndexUsed", null);
      chan.SetRtmpConfig("multitrackGpuIndexSet", null);
      chan.SetRtmpConfig("multitrackGpuOtherLuid", null);
      chan.SetRtmpConfig("multitrackGpuFailover", null);

      if (checkEB)
      {
        chan.SetRtmpConfig("enhbroadcast_multicanvas", "0");
        canDoEB = checkIfCanDo(chan);
      }

      if (checkMulticanvas)
      {        
        if (!checkEB || canDoEB)
        {
          chan.SetRtmpConfig("enhbroadcast_multicanvas", "1");
          canDoMulticanvas = checkIfCanDo(chan);
        }
      }

      var logmsg = new StringBuilder();
      logmsg.AppendLine("Check Enhanced Broadcasting capabilities");
      logmsg.AppendLine(string.Format("   check EB: {0}", checkEB));
      logmsg.AppendLine(string.Format("   can do EB: {0}", canDoEB));
      logmsg.AppendLine(string.Format("   check Multicanvas: {0}", checkMulticanvas));
      logmsg.AppendLine(string.Format("   can do Multicanvas: {0}", canDoMulticanvas));

      Utils.WriteToDebugView(logmsg.ToString());
    }

    /// <summary>
    /// Capable means a response with no exception, a status that is neither "warning" nor "error",
    /// and at least one encoder configuration.
    /// </summary>
    private bool checkIfCanDo(Channel c)
    {
      ChannelException chex;
      var gcc = GetClientConfiguration(c, out chex);
      if (gcc != null && chex == null)
      {
        if (gcc.status == null || string.IsNullOrEmpty(gcc.status.result) || (gcc.status.result != "warning" && gcc.status.result != "error"))
        {
          if (gcc.encoder_configurations != null)
          {
            return gcc.encoder_configurations.Count > 0;
          }
        }
      }
      return false;
    }

    #endregion

    #region Twitch extra

    /// <summary>
    /// Neutral cultures, read once per instance; used to match languages and to drop language-name
    /// tags.
    /// </summary>
    internal IEnumerable<CultureInfo> AllCultures
    {
      get
      {
        if (allCultures == null)
          allCultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures);
        
        return allCultures;
      }
    }

    private IEnumerable<ContentClassificationLabel> ccls;
    /// <summary>
    /// Content classification labels in the UI locale, fetched once after the token validates. A
    /// failure leaves the field null, so the next access requests them again, and a request error
    /// also drops tokenResult.
    /// </summary>
    internal IEnumerable<ContentClassificationLabel> CCLs
    {
      get
      {
        if (ccls == null)
        {
          if (!CheckIfTokenValid(Username))
            return null;

          Exception ex = null;

          string res = Utils.GenerateHttpWebRequestResponse(string.Format("{0}{1}?locale={2}", request_url, url_content_classification_labels, Localizer.CultureJS), "", "GET", null, null, customHeader, out ex, UseIPv4Only);

          if (!string.IsNullOrEmpty(res))
          {
            try
            {
              var concl = Utils.FromJson<ContentClassificationLabels>(res);
              if (concl != null && concl.data != null)
              {
                ccls = concl.data;
              }

            }
            catch (Exception e) { Utils.LogException(e, "Error in parsing game list"); }
          }
          if (ex != null)
          {
            tokenResult = null;
            Utils.ShowException(ex,
              string.Format("{0}{1}{2}", "Failure getting content classification labels.", Environment.NewLine, ex.Message),
              "An error is preventing you from getting content classification labels.", string.Format("Please read this blog post to get help: {0}", Utils.GetBlogUrlForException(ex)));

            if (_parent != null && _parent.Host != null)
              _parent.Host.CallFunction2("log2", new object[] { "twitchError", string.Format("error:{0} | message:{1}: status:{2}", "Failure getting content classification labels.", ex.Message, null) });
          }
        }

        return ccls;
      }
    }
    #endregion
  }
  #endregion
}
