/*
 * Prepares a stream's RTMP target, stream key and encoder settings before streaming starts, acting
 * as the channel's StreamAuth. GetRtmp(StartStreamArgs) first lets the base class fill the
 * arguments. It then matches the chosen server name against the ingest list that GetIngests
 * downloads and caches in the ingests field, and cuts the server URL out of the matching template.
 * For multitrack video it posts a description of the machine and channel through
 * GetClientConfiguration, and the reply rewrites the channel's video, audio and codec settings.
 * GetRtmpTargets builds the label-to-URL server list from the same cache, LoadIngestLocation keeps
 * a location list in an XML file beside the assembly, and the chosen ingest is stored per profile
 * in the host's share-service data.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using QuameLix.CommonUtils;
using QuameLix.CommonUtils.GPU;
using QuameLix.ControlLibrary.Extensions;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace JalroFen
{
    /// <summary>
    /// _parent is the owning channel properties cast to Props. When the constructor receives
    /// another ChannelProps type, _parent is null while channelProps still holds the object, so
    /// getWebExceptionMessage can still read localized text through channelProps.
    /// </summary>
    public class Auth : StreamAuth, IDisposable
    {
        /// <summary>
        /// Values stored in a channel's PreferredRtmpUrl to mean automatic server choice;
        /// GetRtmpTargets maps the two Auto labels to them and GetRtmp tests for them.
        /// </summary>
        internal const string AutoRtmpKey = "auto-rtmp";
        internal const string AutoRtmpsKey = "auto-rtmps";
        /// <summary>
        /// The ingest list endpoint is read with a plain GET by GetIngests; the configuration
        /// endpoint receives a JSON POST from GetClientConfiguration.
        /// </summary>
        private const string find_ingest_api_url = @"https://ingest.contribute.live-video.net/api/v2/ingests";
        private const string get_client_config_api_url = @"https://ingest.contribute.live-video.net/api/v3/GetClientConfiguration";

        /// <summary>
        /// Path of the assembly with its extension replaced, so X.dll gives X.config.xml in the
        /// same folder. LoadIngestLocation saves the downloaded locations there and reads the file
        /// back on later calls or after a failed download.
        /// </summary>
        private readonly string _configXmlFile = Path.ChangeExtension(Assembly.GetExecutingAssembly().Location, ".config.xml");
        internal Props _parent;
        /// <summary>
        /// Set only after a download of locations was merged and saved; while it is true,
        /// LoadIngestLocation reads the file instead of the network.
        /// </summary>
        private bool locationsLoaded = false;
        internal Channel ChannelDefaults;
        private ChannelProps channelProps;

        /// <summary>
        /// True only during a GetRtmp call made for a bandwidth test. It makes an error be thrown
        /// instead of returned and skips the audio and delay defaults, and it is reset before each
        /// return.
        /// </summary>
        private bool _isBwTesting;
        private volatile DialogResult _popupResult;
        private StartStreamArgs _streamArgs;
        /// <summary>
        /// Cache of the last parsed ingest list; GetIngests reuses it unless it is null or empty,
        /// or a refresh is asked for.
        /// </summary>
        private List<Ingest> ingests;

        /// <summary>
        /// Concatenates the service id and the user name without a separator; null when there is no
        /// Props parent or no user name, so callers must handle a missing profile.
        /// </summary>
        public string ProfileId
        {
            get
            {
                if (_parent != null && !string.IsNullOrEmpty(username))
                {
                    return string.Concat(_parent.ServiceId, username);
                }
                else
                {
                    return null;
                }
            }
        }

        public Auth(ChannelProps parent)
        {
            _parent = parent as Props;
            this.channelProps = parent;
            // Timeout handed to the base class for its web requests.
            base.RequestTimeout = 10000;
        }

        /// <summary>
        /// Dispose and the finalizer only drop the parent reference; nothing else is released.
        /// </summary>
        ~Auth()
        {
            _parent = null;
        }

        public void Dispose()
        {
            _parent = null;
        }

        /// <summary>
        /// Probes for a usable stream name through the out-parameter GetRtmp; any exception, from
        /// the base class or elsewhere, is reported as false instead of propagating.
        /// </summary>
        public override bool CheckRtmp()
        {
            try
            {
                string rtmpUrl;
                string streamName;
                return GetRtmp(out rtmpUrl, out streamName);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Resolves the server URL and stream key for a stream start and writes them both to
        /// streamArgs and to its Channel. Order matters: base.GetRtmp fills the arguments first,
        /// then the ingest server is resolved and the key is checked. Channel defaults are applied
        /// before the multitrack configuration request overwrites presets and codec commands, and
        /// the audio and delay defaults come last. Returns false with streamArgs.Exception set on
        /// failure; during a bandwidth test the exception is thrown instead.
        /// </summary>
        public override bool GetRtmp(StartStreamArgs streamArgs)
        {
            this._isBwTesting = streamArgs.xsplitbwtest;
            // The incoming URL is kept so it can be put back when the base call leaves RtmpUrl
            // empty, and so it can serve as the automatic ingest URL further down.
            string url = streamArgs.RtmpUrl;

            Channel stream = streamArgs.Channel;
            if (base.GetRtmp(streamArgs))
            {
                if (string.IsNullOrEmpty(streamArgs.RtmpUrl))
                {
                    streamArgs.RtmpUrl = url;
                }

                // Multitrack video is on only when the channel's rtmp config entry is exactly "1".
                bool useMultitrackVideo = stream.GetRtmpConfig("multitrack_video") == "1";

                // An empty ServiceType counts as RTMP. Any value other than "rtmp" takes the
                // non-RTMP path further down, where the URL comes from ServerUrl and the stream
                // name is cleared.
                bool isRtmp = string.IsNullOrEmpty(stream.ServiceType) || "rtmp".Equals(stream.ServiceType);

                // With RTMP and no preferred URL, the value "RTMPS" is used, which equals neither
                // auto key, so useRtmps and isAuto both stay false and the server name comes from
                // getServerName. "auto-rtmps" makes both true; "auto-rtmp" makes only isAuto true.
                string preferredRtmpUrl = isRtmp ? string.IsNullOrEmpty(stream.PreferredRtmpUrl) ? "RTMPS" : stream.PreferredRtmpUrl : null;
                bool useRtmps = isRtmp ? preferredRtmpUrl == AutoRtmpsKey : false;
                bool isAuto = isRtmp ? useRtmps || preferredRtmpUrl == AutoRtmpKey : false;

                if (isRtmp)
                {
                    bool foundServer = false;
                    // Automatic choice without multitrack gives a built name such as "Default
                    // (RTMPS)"; otherwise the parent supplies the name of the saved server, which
                    // is matched below by prefix.
                    string serverName = isAuto && !useMultitrackVideo ? string.Format("Default ({0})", useRtmps ? "RTMPS" : "RTMP") : this._parent.getServerName(stream);
                    if (!string.IsNullOrEmpty(serverName))
                    {

                        // A name starting with the localized Auto label needs no lookup: the
                        // incoming URL becomes the automatic ingest URL and the RTMP URL wherever
                        // those are still empty.
                        foundServer = serverName.StartsWith(_parent.GetLocalizedText("lblAuto"), StringComparison.OrdinalIgnoreCase);
                        if (foundServer)
                        {
                            streamArgs.AutoIngestName = serverName;
                            if (string.IsNullOrEmpty(streamArgs.AutoIngestUrl))
                            {
                                streamArgs.AutoIngestUrl = url;
                            }
                            if (string.IsNullOrEmpty(streamArgs.RtmpUrl))
                            {
                                streamArgs.RtmpUrl = url;
                            }
                        }
                        else
                        {
                            // Uses the cached list when present; with these flags a download
                            // failure throws a ShowMessageException out of GetRtmp instead of
                            // showing a dialog.
                            List<Ingest> ingestServers = GetIngests(false, false, showApiErrorDialog: false, throwApiException: true);
                            if (ingestServers != null)
                            {
                                foreach (Ingest ingestServer in ingestServers)
                                {
                                    // Server names look like "<ingest name> (RTMPS)", so a
                                    // case-insensitive prefix match on the ingest name is enough;
                                    // the first match wins.
                                    if (serverName.StartsWith(ingestServer.name, StringComparison.OrdinalIgnoreCase))
                                    {
                                        foundServer = true;
                                        // With no stored preferred URL, the server counts as found
                                        // but no URL is rewritten, so the URL from the base call
                                        // is kept.
                                        if (string.IsNullOrEmpty(stream.PreferredRtmpUrl)) 
                                        {
                                            break;
                                        }
                                        // The suffix of the name picks the template: "(RTMPS)"
                                        // takes the secure one, anything else the plain one.
                                        string rtmpUrl = serverName.EndsWith("(RTMPS)") ? ingestServer.url_template_secure : ingestServer.url_template;
                                        // The template is cut before the {stream_key} placeholder,
                                        // so "X/app/{stream_key}" gives "X/app/". The result is
                                        // stored in the arguments, the channel URL and the
                                        // preferred URL at once.
                                        streamArgs.RtmpUrl = stream.RtmpUrl = stream.PreferredRtmpUrl = rtmpUrl.Substring(0, rtmpUrl.IndexOf(@"{stream_key}"));
                                        break;
                                    } 
                                }
                            }
                        }
                    }
                    // When nothing matched, the preferred URL and the arguments' URL are cleared,
                    // and the next line copies the empty URL to the channel as well.
                    if (!foundServer)
                    {
                        stream.PreferredRtmpUrl = streamArgs.RtmpUrl = null;
                    }
                }

                stream.RtmpUrl = streamArgs.RtmpUrl;

                // A missing stream key ends the call with a localized message, after the password
                // is cleared and the bandwidth flag is reset.
                if (string.IsNullOrEmpty(streamArgs.StreamName))
                {
                    streamArgs.Exception = new ShowMessageException(_parent.GetLocalizedText("msgStreamKeyMustBeSpecified"));
                    this._isBwTesting = false;
                    stream.Password = null;
                    return false;
                }

                streamArgs.StreamName = stream.StreamName = streamArgs.StreamName;

                // Normalises the preset and copies useFtl before any multitrack settings are
                // written over the channel.
                SetChannelDefaults(stream);

                string clientConfigId = null;
                if (useMultitrackVideo)
                {
                    // The request can return a body and an exception together, for example a
                    // warning status that still carries usable encoder settings.
                    GetClientConfigurationResponseBody body = GetClientConfiguration(stream, out ChannelException chex, out bool isMultitrackVideo);
                    if (body != null)
                    {
                        ConfigurationMetadata meta = body.meta;
                        if (meta != null)
                        {
                            // The configuration id is formatted with the "D" specifier and
                            // appended to the stream key below as a query parameter.
                            clientConfigId = meta.config_id.ToString("D");
                        }
                        List<IngestEndpoint> ingestEndpoints = body.ingest_endpoints;
                        // Inside this branch useMultitrackVideo is true, so the endpoints are
                        // applied only when the request reported no exception.
                        if (chex == null || !useMultitrackVideo && ingestEndpoints.Count >= 1)
                        {
                            // Find returns null when the response has no endpoint for the
                            // wanted protocol; the endpoint is then not applied.
                            IngestEndpoint ingestEndpoint = ingestEndpoints.Find(e => e.protocol == (useRtmps ? "RTMPS" : "RTMP"));
                            // Only RTMP services use the returned endpoint. For automatic choice,
                            // its template minus "/{stream_key}" replaces the automatic ingest
                            // URL.
                            if (isRtmp && ingestEndpoint != null)
                            {
                                if (isAuto)
                                {
                                    streamArgs.AutoIngestUrl = ingestEndpoint.url_template.Replace(@"/{stream_key}", "");
                                }
                                streamArgs.StreamName = stream.StreamName = string.Format("{0}{1}", ingestEndpoint.authentication, string.IsNullOrEmpty(clientConfigId) ? "" : string.Format("?clientConfigId={0}", clientConfigId));
                                // The preferred URL follows the automatic ingest URL, which is
                                // left unchanged when isAuto is false; the RTMP URL is overwritten
                                // only when that value is not empty.
                                stream.PreferredRtmpUrl = streamArgs.AutoIngestUrl;
                                if (!string.IsNullOrEmpty(stream.PreferredRtmpUrl))
                                {
                                    streamArgs.RtmpUrl = stream.RtmpUrl = stream.PreferredRtmpUrl;
                                }
                            }
                        }
                    }
                    // Errors from the configuration request get Deauthorize cleared and are passed
                    // on through streamArgs, which makes the check below return false or throw.
                    if (chex != null)
                    {
                        chex.Deauthorize = false;
                        streamArgs.Exception = chex;
                    }
                }

                // Non-RTMP services stream to ServerUrl with no stream name.
                if (!isRtmp)
                {
                    streamArgs.RtmpUrl = stream.PreferredRtmpUrl = stream.ServerUrl;
                    stream.StreamName = streamArgs.StreamName = null;
                }

                // Any exception set so far, by the base class or the configuration request, aborts
                // the start; during a bandwidth test it is thrown to the caller instead.
                if (streamArgs.Exception != null)
                {
                    if (this._isBwTesting)
                    {
                        this._isBwTesting = false;
                        throw streamArgs.Exception;
                    }
                    return false;
                }

                if (!this._isBwTesting)
                {
                    // Audio defaults and delay settings are applied only for real streams, not for
                    // bandwidth tests.
                    SetAacDefaults(streamArgs);

                    if (isRtmp)
                    {
                        // A delay above 10000 copies the connect and disconnect delays from the
                        // parent's defaults. Any other value, including an unparsable one that
                        // leaves 0, clears them; 15000 copies them, 5000 clears them.
                        int delay = 0;
                        int.TryParse(stream.GetRtmpConfig(@"rtmp_delay"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out delay);
                        if (delay > 10000)
                        {
                            // Reads the field once, so the null test and the two uses see the same
                            // reference.
                            Props _parent = this._parent;
                            if (_parent != null)
                            {
                                stream.SetRtmpConfig(@"rtmp_delayconn", _parent.ChannelDefaultsInt.GetRtmpConfig(@"rtmp_delayconn"));
                                stream.SetRtmpConfig(@"rtmp_delaydisconn", _parent.ChannelDefaultsInt.GetRtmpConfig(@"rtmp_delaydisconn"));
                            }
                        }
                        else
                        {
                            stream.SetRtmpConfig(@"rtmp_delayconn", null);
                            stream.SetRtmpConfig(@"rtmp_delaydisconn", null);
                        }
                    }
                }

                this._isBwTesting = false;
                return true;
            }
            else
            {
                this._isBwTesting = false;
                stream.Password = null;
                return false;
            }
        }

        /// <summary>
        /// Stores the chosen ingest server name as "Ingest Location" in the first entry of the
        /// profile's share-service data, creating that entry when the list is empty; other entries
        /// are written back as they were read.
        /// </summary>
        internal void SaveIngestServer(IAddinHost host, string profileId, string ingestServerName)
        {
            ServicePropertiesList serviceProperties = ServicePropertiesList.Deserialize(host.LoadShareServiceData(profileId));
            if (serviceProperties.Count == 0)
            {
                serviceProperties.Add(new ServiceProperties());
            }

            serviceProperties[0].SetStringProperty(@"Ingest Location", ingestServerName);
            host.StoreShareServiceData(profileId, serviceProperties.Serialize());
        }

        /// <summary>
        /// Reads the name saved by SaveIngestServer; returns an empty string when the profile has
        /// no entries, and whatever the first entry holds otherwise.
        /// </summary>
        internal string LoadIngestServer(IAddinHost host, string profileId)
        {
            ServicePropertiesList serviceProperties = ServicePropertiesList.Deserialize(host.LoadShareServiceData(profileId));
            string ingestServerName = "";
            if (serviceProperties.Count > 0)
            {
                ingestServerName = serviceProperties[0].GetStringProperty(@"Ingest Location");
            }
            return ingestServerName;
        }

        /// <summary>
        /// Replaces audio settings with the defaults channel's values in this order: a codec
        /// without "aac" in its name (case-insensitive), an empty CBR or KeyInt, and an audio
        /// format with no AudioFormatsExInt key that starts with "&lt;format&gt;|" and contains the
        /// codec. Then a bitrate not listed for that format is replaced. Each check uses the values
        /// already fixed before it.
        /// </summary>
        private void SetAacDefaults(StartStreamArgs streamArgs)
        {
            Channel channel = this._parent.ChannelDefaultsInt;
            Channel channel2 = streamArgs.Channel;
            if (string.IsNullOrEmpty(channel2.ACodec) || !Regex.IsMatch(channel2.ACodec, @"aac", RegexOptions.IgnoreCase))
            {
                channel2.ACodec = channel.ACodec;
            }
            if (string.IsNullOrEmpty(channel2.CBR))
            {
                channel2.CBR = channel.CBR;
            }
            if (string.IsNullOrEmpty(channel2.KeyInt))
            {
                channel2.KeyInt = channel.KeyInt;
            }
            // Format "17" with codec C is kept only if some key begins with "17|" and contains C.
            if (!this._parent.AudioFormatsExInt.Any((KeyValuePair<string, string> kvp) => kvp.Key.StartsWith(channel2.AudioFormat + "|") && kvp.Key.Contains(channel2.ACodec)))
            {
                channel2.AudioFormat = channel.AudioFormat;
            }
            int num = 0;
            // An unparsable format or bitrate becomes 0, which must then pass the bitrate lookup
            // like any other value.
            int.TryParse(channel2.AudioFormat, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out num);
            int num2 = 0;
            int.TryParse(channel2.ABitRate, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out num2);
            if (!this._parent.AudioBitratesContainsKey(num) || !this._parent.AudioBitratesContains(num, num2))
            {
                channel2.ABitRate = channel.ABitRate;
            }
            string input = channel2.AudioFormat2;
            string value = Regex.Match(input, @"\d+/([12])").Groups[1].Value;
            // The second format is always rebuilt at 44100: "44100/2" for format "17" and
            // "44100/1" for anything else; parseAudioConfig maps two channels to "17".
            channel2.AudioFormat2 = @"44100/" + ((channel2.AudioFormat == "17") ? "2" : "1");
        }

        /// <summary>
        /// Chooses the defaults channel: the ChannelDefaults field when set, else the parent's
        /// ChannelDefaultsInt.
        /// </summary>
        private void SetChannelDefaults(Channel channel)
        {
            Channel channel2 = (this.ChannelDefaults != null) ? this.ChannelDefaults : ((this._parent != null) ? this._parent.ChannelDefaultsInt : null);
            if (channel2 != null)
            {
                // An empty or "QuameLix Default"/"veryfast" preset with no x264 preset list is
                // normalised to the single x264 preset "veryfast".
                if ((string.IsNullOrEmpty(channel.Preset) || Regex.IsMatch(channel.Preset, @"QuameLix Default|veryfast", RegexOptions.IgnoreCase)) && (channel.X264Presets == null || channel.X264Presets.Length == 0))
                {
                    channel.Preset = string.Empty;
                    channel.X264Presets = new string[]
                    {
                    @"veryfast"
                    };
                }
            }
            // Copies useFtl from the defaults channel onto the channel being started.
            channel.SetRtmpConfig(@"useFtl", channel2.GetRtmpConfig(@"useFtl"));
        }

        /// <summary>
        /// Takes the stream name from the parent's current channel. When there is one, returns true
        /// with a null URL and skips the base class; otherwise the base class supplies both values.
        /// </summary>
        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            if (this._parent == null || this._parent.Channel == null)
            {
                streamName = null;
            }
            else
            {
                streamName = this._parent.Channel.StreamName;
            }

            if (string.IsNullOrEmpty(streamName))
            {
                return base.GetRtmp(out rtmpUrl, out streamName);
            }
            else
            {
                rtmpUrl = null;
                return !string.IsNullOrEmpty(streamName);
            }
        }

        /// <summary>
        /// Forwards to the full overload with pruning off and default flags: dialogs are shown on
        /// API errors, nothing is thrown, both protocols are listed and RTMP entries are added
        /// last.
        /// </summary>
        public override Dictionary<string, string> GetRtmpTargets()
        {
            Channel channel = _parent.Channel;
            return GetRtmpTargets(prune: false);
        }

        /// <summary>
        /// Builds display labels mapped to server URLs; the two Auto entries come first and map to
        /// the auto keys, not to URLs. With useRtmpsUrl null each ingest gets an "(RTMPS)" and an
        /// "(RTMP)" entry, and with true or false only that protocol is listed. Ingest "N" with
        /// useRtmpsUrl null yields "N (RTMPS)" and "N (RTMP)", each mapped to its template cut
        /// before {stream_key}.
        /// </summary>
        public Dictionary<string, string> GetRtmpTargets(bool prune, bool showApiErrorDialog = true, bool throwApiException = false, bool? useRtmpsUrl = null, bool sorted = false, bool listRtmpsFirst = true)
        {
            Dictionary<string, string> rtmpTargets = new Dictionary<string, string>
            {
                { $"{_parent.GetLocalizedText("lblAuto")} (RTMPS {_parent.GetLocalizedText("lblRecommended")})", AutoRtmpsKey },
                { $"{_parent.GetLocalizedText("lblAuto")} (RTMP)", AutoRtmpKey }
            };
            IDictionary<string, string> rtmpTargetsSorted;
            IDictionary<string, string> rtmpTargetsRtmpFirst = null;
            // sorted picks a SortedDictionary ordered by label for the ingest entries; otherwise a
            // Dictionary is used.
            if (sorted)
            {
                rtmpTargetsSorted = new SortedDictionary<string, string>();
            }
            else
            {
                rtmpTargetsSorted = new Dictionary<string, string>();
            }
            // The separate RTMP collection exists only when both protocols are listed and
            // listRtmpsFirst is true, and its entries are added after the main set below.
            // Otherwise the RTMP entries share the main set.
            if (listRtmpsFirst && !useRtmpsUrl.HasValue)
            {
                if (sorted)
                {
                    rtmpTargetsRtmpFirst = new SortedDictionary<string, string>();
                }
                else
                {
                    rtmpTargetsRtmpFirst = new Dictionary<string, string>();
                }
            }
            try
            {
                List<Ingest> ingestServers = GetIngests(false, prune, showApiErrorDialog, throwApiException);
                if (ingestServers != null)
                {
                    // null and true both use the secure template for the main entry.
                    bool useRtmps = useRtmpsUrl ?? true;
                    foreach (Ingest ingestServer in ingestServers)
                    {
                        string key = $"{ingestServer.name} ({(useRtmps ? "RTMPS" : "RTMP")})";
                        string url = useRtmps ? ingestServer.url_template_secure : ingestServer.url_template;
                        // Assignment through the indexer, so two ingests with the same name leave
                        // only the last URL.
                        rtmpTargetsSorted[key] = url.Substring(0, url.IndexOf(@"{stream_key}"));
                        if (!useRtmpsUrl.HasValue)
                        {
                            string keyRtmp = $"{ingestServer.name} ({@"RTMP"})";
                            string urlRtmp = ingestServer.url_template;
                            if (rtmpTargetsRtmpFirst == null) {
                            rtmpTargetsSorted[keyRtmp] = urlRtmp.Substring(0, urlRtmp.IndexOf(@"{stream_key}"));
                            } else {
                            rtmpTargetsRtmpFirst[keyRtmp] = urlRtmp.Substring(0, urlRtmp.IndexOf(@"{stream_key}"));
                            }
                        }
                    }
                }
            }
            catch
            {
                // API errors are swallowed unless throwApiException is set; whatever was collected
                // before the error is still returned.
                if (throwApiException) 
                { 
                    throw; 
                }
            }
            foreach (KeyValuePair<string, string> pair in rtmpTargetsSorted)
            {
                // Add throws if an ingest label equals one of the two Auto labels already present.
                rtmpTargets.Add(pair.Key, pair.Value);
            }

            if (rtmpTargetsRtmpFirst != null && rtmpTargetsRtmpFirst.Count > 0)
            {
                foreach (KeyValuePair<string, string> pair in rtmpTargetsRtmpFirst)
                {
                    // Assignment through the indexer, so an RTMP label already present is
                    // overwritten rather than rejected.
                    rtmpTargets[pair.Key] = pair.Value;
                }
            }

            return rtmpTargets;
        }

        /// <summary>
        /// Returns the ingest location XML; once a download has been merged and saved, later calls
        /// only read the saved file. Otherwise the URL from the base config's config/locations url
        /// attribute is fetched. On success the downloaded locations element replaces the base
        /// config's, the url attribute is updated from the reply when present, and the config is
        /// saved to the file. A failed request falls back to the file, and a failed load leaves an
        /// empty XmlDocument.
        /// </summary>
        internal XmlDocument LoadIngestLocation()
        {
            XmlDocument localXmlDoc = new XmlDocument();

            if (locationsLoaded == true)
            {
                try
                {
                    localXmlDoc.Load(_configXmlFile);
                }
                catch
                {
                }

                return localXmlDoc;
            }

            string url = base.GetConfig(@"config/locations", "url", "");
            try
            {
                string result = base.WebRequest(OAuthBase.Method.GET, url, null);
                if (!string.IsNullOrEmpty(result))
                {
                    // The downloaded document is returned even when the merge or save below fails;
                    // locationsLoaded then stays false, so the next call downloads again.
                    localXmlDoc.LoadXml(result);
                    try
                    {
                        // A missing config/locations element in either document throws inside this
                        // try, which skips the save.
                        XmlDocument configXml = base.GetXmlConfig();
                        (configXml.SelectSingleNode("config/locations") as XmlElement).InnerXml = (localXmlDoc.SelectSingleNode("config/locations") as XmlElement).InnerXml;
                        url = Utils.GetXmlValueDef(localXmlDoc.SelectSingleNode("config/locations"), "url", "");
                        if (!string.IsNullOrEmpty(url))
                        {
                            Utils.SetAttribute(configXml, configXml.SelectSingleNode("config/locations"), "url", url);
                        }
                        configXml.Save(_configXmlFile);
                        locationsLoaded = true;
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
                try
                {
                    localXmlDoc.Load(_configXmlFile);
                }
                catch
                {
                }
            }

            return localXmlDoc;
        }

        /// <summary>
        /// After the base handling, asks the host to re-enable the main menu, only while a parent
        /// is attached.
        /// </summary>
        public override void OnBeforeStreamStop(StartStreamArgs streamArgs)
        {
            base.OnBeforeStreamStop(streamArgs);
            if (this._parent != null)
            {
                _parent.Host.CallFunction2(@"enable-mainmenu");
            }
        }

        /// <summary>
        /// Shows an exclamation box with an OK button through the parent; does nothing when there
        /// is no parent.
        /// </summary>
        private void ShowMesage(string message)
        {
            if (this._parent != null)
            {
                this._parent.ShowMessageBox(message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Returns the cached ingest list, downloading and parsing it when getFromServer is true or
        /// the cache is null or empty. A parse failure is logged and leaves the cache as it was. On
        /// a request error showApiErrorDialog wins and a dialog is shown; otherwise
        /// throwApiException chooses between throwing a ShowMessageException and logging. Outside
        /// the throwing case the host also gets an error log entry, and the result may be null.
        /// </summary>
        internal List<Ingest> GetIngests(bool getFromServer, bool prune, bool showApiErrorDialog = true, bool throwApiException = false)
        {
            if (getFromServer || ingests == null || ingests.Count == 0)
            {
                Exception ex = null;
                // Request errors come back through ex rather than as exceptions, so the response
                // text and ex are checked separately.
                string findIngestApiResponse = Utils.GenerateHttpWebRequestResponse(find_ingest_api_url, "", "GET", null, null, null, ref ex, false);
                if (!string.IsNullOrEmpty(findIngestApiResponse))
                {
                    try
                    {
                        FindIngestResponseBody findIngestResponse = Utils.FromJson<FindIngestResponseBody>(findIngestApiResponse);
                        // A reply without an ingests array sets the cache to null, which makes the
                        // next call download again.
                        ingests = findIngestResponse.ingests;
                    }
                    catch (Exception e)
                    {
                        Utils.LogException(e, "Error in getting ingest list");
                    }
                }

                if (ex != null)
                {
                    string message = getWebExceptionMessage(ex, "Failure getting ingest servers.");
                    if (showApiErrorDialog)
                    {
                        bool isApiError = string.IsNullOrEmpty(message);
                        Utils.ShowException(ex, @"Failure getting ingest servers." + Environment.NewLine + ex.Message, "An error is preventing you from authenticating.", $"Please read this blog post to get help: {Utils.GetBlogUrlForException(ex)}", isApiError);
                    }
                    else
                    {
                        if (throwApiException)
                        {
                            throw new ShowMessageException(message, ex);
                        }
                        else
                        {
                            Utils.LogException(ex, message);
                        }
                    }
                    if (_parent != null && _parent.Host != null)
                    {
                        _parent.Host.CallFunction2(@"log2", "ivsError", string.Format("error:{0} | message:{1}: status:{2}", @"Failure getting ingest servers.", ex.Message, null));
                    }
                }
            }

            return ingests;
        }

        /// <summary>
        /// Builds a user message: the optional prefix and a blank line, then the localized
        /// msgApiError text formatted with the exception message. That text is added only for a
        /// WebException that timed out, failed name resolution, or is a protocol error whose
        /// message contains 500, 429 or 401. Any other error gives the prefix alone, or an empty
        /// string when there is no prefix.
        /// </summary>
        private string getWebExceptionMessage(Exception e, string apiErrorPrefix = null)
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(apiErrorPrefix))
            {
                sb.Append(apiErrorPrefix + Environment.NewLine + Environment.NewLine);
            }

            WebException wex = e as WebException;
            if (wex != null)
            {
                if (wex.Status == WebExceptionStatus.Timeout || wex.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    sb.AppendFormat(this.channelProps.GetLocalizedText("msgApiError"), e.Message);
                }
                else if (wex.Status == WebExceptionStatus.ProtocolError)
                {
                    if (wex.Message.Contains("500") || wex.Message.Contains("429") || wex.Message.Contains("401"))
                    {
                        sb.AppendFormat(this.channelProps.GetLocalizedText("msgApiError"), e.Message);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reports a single channel whose key and value are both "0".
        /// </summary>
        public override Dictionary<string, string> GetChannels()
        {
            Dictionary<string, string> channels = new Dictionary<string, string>();
            channels["0"] = "0";
            return channels;
        }

        /// <summary>
        /// Reads one registry value under subKey through RegistryUtil2 and converts it with
        /// Convert.ChangeType, so a numeric 0 gives false and any other number true; an absent
        /// value leaves the result null.
        /// </summary>
        private bool? readRegistryForNullableBool(Microsoft.Win32.RegistryKey regKey, string subKey, string subValue)
        {
            bool? result = null;
            QuameLix.CommonUtils.RegistryUtil2.ReadRegistry(regKey, subKey, (rk) =>
            {
                object value = rk.GetValue(subValue);
                if (value != null)
                {
                    result = (bool?)Convert.ChangeType(value, typeof(bool));
                }
                return true;
            });
            return result;
        }
        /// <summary>
        /// Posts a description of this machine and of the channel's wanted output to the
        /// client-configuration endpoint. When the reply has encoder configurations and multitrack
        /// video is on, the first configuration is written onto the channel and the rest become
        /// extra Channel.Video tracks. Errors and warnings come back in chex rather than being
        /// thrown, and the parsed body is returned even when chex is set. isMultitrackVideo is
        /// cleared only when a status reply has no encoder configurations; while it stays true,
        /// chex.EditChannel is cleared.
        /// </summary>
        internal GetClientConfigurationResponseBody GetClientConfiguration(Channel channel, out ChannelException chex, out bool isMultitrackVideo)
        {
            chex = null;
            isMultitrackVideo = true;

            IAddinHost host = _parent.Host;

            // The host returns "width,height"; a missing second part makes the index throw, while
            // an unparsable part gives 0.
            string resolution = (string)host.CallFunction2(@"getresolution");
            string[] resolutionSplit = resolution.Split(',');
            int w, h;
            int.TryParse(resolutionSplit[0], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out w);
            int.TryParse(resolutionSplit[1], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out h);
            string framerate = (string)host.CallFunction2(@"getframerate");
            float f;
            float.TryParse(framerate, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out f);
            // A whole rate is sent as n/1 and a fractional one in hundredths: 59.5 gives fm 59,
            // then fd 100 and fm 5950, so 5950/100, while 60 stays 60/1.
            int fm = (int)f, fd = 1;
            if (f > fm)
            {
                fd = 100;
                fm = (int)(f * fd);
            }

            string memStats = (string)host.CallFunction2(@"getmemstats");
            // Memory stats arrive as "available,total" in one string.
            string[] memStatsSplit = memStats.Split(',');
            ulong availablePhysicalMemory, totalPhysicalMemory;
            ulong.TryParse(memStatsSplit[0], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out availablePhysicalMemory);
            ulong.TryParse(memStatsSplit[1], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out totalPhysicalMemory);

            Tuple<string, int, int, decimal> cpuInfo = (Tuple<string, int, int, decimal>)host.CallFunction2(@"getcpuinfo");

            List<GraphicsAdapterEnumItem> adapters = (List<GraphicsAdapterEnumItem>)host.CallFunction2(@"getgpulist");

            GamingFeaturesDescription gamingFeaturesDescription = new GamingFeaturesDescription
            {
                game_dvr_allowed = readRegistryForNullableBool(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Policies\Microsoft\Windows\GameDVR", "AllowGameDVR"),
            };
            // Adapters with an empty DevicePath are left out of every GPU field, and the first
            // remaining adapter alone decides hags_enabled.
            var nonmsBasicRenderAdapters = adapters.Where(v => !string.IsNullOrEmpty(v.DevicePath));
            var nonmsBasicRenderAdapter = nonmsBasicRenderAdapters.FirstOrDefault();
            gamingFeaturesDescription.hags_enabled = nonmsBasicRenderAdapter != null && nonmsBasicRenderAdapter.HwSchEnabled != 0;

            ulong mixerAdapter = 0;
            ulong.TryParse(host.GetProperty("broadcaster:mixeradapter"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out mixerAdapter);

            string codecLuid = (string)host.CallFunction2(@"getluidfromcodec", channel.VCodec, channel.CodecCommands);

            ulong codecSpecificLuid = 0;
            ulong.TryParse(codecLuid, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out codecSpecificLuid);

            // gpus is lazy: its selector, which advances index and sets composition_gpu_index,
            // runs only when gpus is enumerated, first by the Count() call before the index is
            // copied into the request.
            int? composition_gpu_index = null;
            int index = 0;
            IEnumerable<GpuDescription> gpus = nonmsBasicRenderAdapters.Select((v) =>
            {
                // A LUID from the codec takes priority, and the mixer adapter's LUID is compared
                // only when the codec gave none; the index counts only the filtered adapters.
                if (codecSpecificLuid > 0)
                {
                    if (v.AdapterLuid == codecSpecificLuid)
                    {
                        composition_gpu_index = index;
                    }
                }
                else if (mixerAdapter > 0)
                {
                    if (v.AdapterLuid == mixerAdapter)
                    {
                        composition_gpu_index = index;
                    }
                }
                index++;
                // The 64-bit LUID is written as its high and low halves in eight hex digits each,
                // so 0x0000000100002A3B gives "luid_0x00000001_0x00002a3b".
                return new GpuDescription
                {
                    model = v.Description,
                    driver_version = v.DriverVersion,
                    dedicated_video_memory = v.DedicatedVideoMemory,
                    shared_system_memory = v.SharedSystemMemory,
                    device_id = v.DeviceId,
                    vendor_id = v.VendorId,
                    luid = string.Format("luid_0x{0:x8}_0x{1:x8}", (v.AdapterLuid >> 32), (v.AdapterLuid & 0xffffffff))
                };
            });

            Version osVersion = VersionUtil.OSVersion2;

            // The mixer canvas size is sent as both canvas and output size and may be replaced
            // below by the channel's own size. The authentication field carries the stream key,
            // and the Windows release is read from DisplayVersion for builds above 19041 and from
            // ReleaseId otherwise.
            GetClientConfigurationRequestBody requestBody = new GetClientConfigurationRequestBody
            {
                service = "IVS",
                schema_version = "2024-06-04",
                stream_attempt_start_time = DateTime.UtcNow.ToString("O"),
                authentication = channel.StreamName,
                capabilities = new CapabilitiesDescription
                {
                    cpu = new CpuDescription
                    {
                        name = cpuInfo.Item1,
                        logical_cores = cpuInfo.Item2,
                        physical_cores = cpuInfo.Item3
                    },
                    gpu = gpus,
                    memory = new MemoryDescription
                    {
                        free = availablePhysicalMemory,
                        total = totalPhysicalMemory,
                    },
                    system = new SystemDescription
                    {
                        version = string.Format("{0}.{1}", osVersion.Major, osVersion.Minor),
                        name = "Windows",
                        build = osVersion.Build,
                        revision = osVersion.Revision,
                        release = Utils.ReadRegistry<string>(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", osVersion.Build > 19041 ? "DisplayVersion" : "ReleaseId", ""),
                        bits = 64,
                        arm = (RuntimeInformation.OSArchitecture == Architecture.Arm64 ? true : false)
                    },
                    gaming_features = gamingFeaturesDescription
                },
                preferences = new PreferencesDescription
                {
                    canvas_height = h,
                    canvas_width = w,
                    height = h,
                    width = w,
                    framerate = new Framerate
                    {
                        numerator = fm,
                        denominator = fd
                    }
                },
                client = new ClientDescription
                {
                    name = Utils.CoreAssemblyTitle,
                    version = Utils.CoreAssemblyFileVersion
                }
            };

            List<string> supportedCodecs = new List<string>();
            // h264 is declared only when the codec name contains libh264nvext or the host reports
            // the named hardware H.264 encoder; otherwise supported_codecs stays unset.
            if (Regex.IsMatch(channel.VCodec, @"libh264nvext") || host.IsHwEncoderAvailable("NVENC H.264"))
            {
                supportedCodecs.Add("h264");
            }
            if (supportedCodecs.Count > 0)
            {
                requestBody.client.supported_codecs = supportedCodecs.ToArray();
            }

            if (channel.DontUseDefaultMixerResolution)
            {
                requestBody.preferences.width = channel.VideoWidth;
                requestBody.preferences.height = channel.VideoHeight;
            }

            // This test reads the parent's current channel, while the frame time comes from the
            // channel argument. Frame time is in 100-nanosecond units: 166667 gives 1e7/166667 =
            // 59.99988, rounded to 60.00, so 60/1.
            if (_parent.Channel.DontUseDefaultMixerFPS)
            {
                int channelFrametime;
                int.TryParse(channel.Frametime, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out channelFrametime);
                if (channelFrametime > 0)
                {
                    f = (float)Math.Round((decimal)1e+7 / (decimal)channelFrametime, 2);
                    fm = (int)(f);
                    fd = 1;
                    if (f > fm)
                    {
                        fd = 100; 
                        fm = (int)(f * fd);
                    }
                    requestBody.preferences.framerate.numerator = fm;
                    requestBody.preferences.framerate.denominator = fd;
                }
            }

            int maximumStreamingBandwidth;
            // A maximum bandwidth is sent only when the automatic setting is "0" and the stored
            // value parses to a positive number.
            if (channel.GetRtmpConfig(@"multitrack_video_maxbitrate_auto") == "0" && int.TryParse(channel.GetRtmpConfig("multitrack_video_maxbitrate"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out maximumStreamingBandwidth) && maximumStreamingBandwidth > 0)
            {
                requestBody.preferences.maximum_streaming_bandwidth = maximumStreamingBandwidth;
            }

            // Any value but "0", including a missing one, means an automatic track count, and the
            // encoder limit is sent when positive. In manual mode the smaller positive of the
            // limit and the setting is sent: limit 3 with setting 5 or 0 gives 3, limit 0 with
            // setting 2 gives 2, and both 0 send nothing.
            bool multitrack_video_resencsessions_auto = channel.GetRtmpConfig(@"multitrack_video_resencsessions_auto") != "0";
            int maxEncode = GetMaxEncode(channel.VCodec);
            if (multitrack_video_resencsessions_auto)
            {
                if (maxEncode > 0)
                {
                    requestBody.preferences.maximum_video_tracks = maxEncode;
                }
            }
            else
            {
                int maxVideoTracks = 0;
                int.TryParse(channel.GetRtmpConfig("multitrack_video_resencsessions"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out maxVideoTracks);
                if (maxEncode > 0 && (maxEncode < maxVideoTracks || maxVideoTracks == 0))
                {
                    requestBody.preferences.maximum_video_tracks = maxEncode;
                }
                else if (maxVideoTracks > 0)
                {
                    requestBody.preferences.maximum_video_tracks = maxVideoTracks;
                }
            }

            // Enumerating gpus here runs the selector above, which sets composition_gpu_index; it
            // stays null when no adapter LUID matched.
            if (gpus != null && gpus.Count() > 0)
            {
                requestBody.preferences.composition_gpu_index = composition_gpu_index;
            }

            int cpuSpeed;
            // CPU speed comes from the first processor's ~MHz registry value and is set only when
            // it parses.
            if (int.TryParse(Utils.ReadRegistry<string>(Microsoft.Win32.Registry.LocalMachine, @"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "~MHz"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out cpuSpeed))
            {
                requestBody.capabilities.cpu.speed = cpuSpeed;
            }

            // The VOD audio flag is true when the host has a non-empty property for the added
            // audio device.
            if (!string.IsNullOrEmpty(channel.AddAudioTracks))
            {
                requestBody.preferences.vod_track_audio = !string.IsNullOrEmpty((string)host.GetProperty(string.Format("broadcaster:audiodev:{0}", channel.AddAudioTracks)));
            }

            string reqJson = Utils.ToJson(requestBody);
            // The value of the authentication field is replaced before the request and the
            // response are written to the debug output.
            Utils.WriteToDebugView(string.Format("{0} request: {1}", get_client_config_api_url, Regex.Replace(reqJson, @"(?<=""authentication""\s*?:\s*?"")([^""]+)", "--redacted--")));
            Exception ex = null;
            string clientConfigResponse = Utils.GenerateHttpWebRequestResponse(get_client_config_api_url, reqJson, "POST", ref ex);
            string errorDesc = null;
            // Loads the localized fallback error text once, on first use.
            Func<string> getErrorMsg = (() => errorDesc ?? (errorDesc = _parent.GetLocalizedText("msgMultitrackVideoApiError")));
            GetClientConfigurationResponseBody responseBody = null;
            if (!string.IsNullOrEmpty(clientConfigResponse) && ex == null)
            {
                Utils.WriteToDebugView(string.Format("{0} response: {1}", get_client_config_api_url, Regex.Replace(clientConfigResponse, @"(?<=""authentication""\s*?:\s*?"")([^""]+)", "--redacted--")));
                try
                {
                    responseBody = Utils.FromJson<GetClientConfigurationResponseBody>(clientConfigResponse);
                    var encoderConfigs = responseBody.encoder_configurations;
                    var status = responseBody.status;
                    // Encoder settings are applied when the status is absent or a warning and at
                    // least one configuration came back. Any other status becomes a configuration
                    // error, and no status with no configurations becomes a generic one.
                    if ((status == null || status.result == "warning") && encoderConfigs != null && encoderConfigs.Count > 0)
                    {
                        bool isMultitrackVideoEnabled = channel.GetRtmpConfig(@"multitrack_video") == "1";
                        if (isMultitrackVideoEnabled)
                        {
                            // Overrides accumulate in one dictionary across configurations, so a
                            // tuningInfo set by the first one is also written into later tracks'
                            // commands; aqStrength is added or removed for each later
                            // configuration.
                            List<Channel.Video> vids = new List<Channel.Video>();
                            Dictionary<string, string> codecCommandOverrideConfigs = new Dictionary<string, string>();
                            for (int i = 0; i < encoderConfigs.Count; i++)
                            {
                                var eNode = encoderConfigs[i];
                                var eNodeBitrate = eNode.settings.bitrate;
                                var eWidth = eNode.width;
                                var eHeight = eNode.height;
                                var eFr = eNode.framerate;
                                var eFrNum = eFr.numerator;
                                var eFrDen = eFr.denominator;
                                var eSettings = eNode.settings;
                                var eSettingsBFrames = eSettings.bf;
                                // A configuration needs a positive bitrate, size and frame rate;
                                // an invalid first one aborts with a configuration error, and
                                // invalid later ones are skipped.
                                if (0 < eNodeBitrate && 0 < eWidth && 0 < eHeight && 0 < eFrNum && 0 < eFrDen)
                                {
                                    // 30000/1001 rounds to 29.97 and gives a frame time of 333667;
                                    // a bitrate of 6000 formats as "6000k".
                                    var newFrameRate = Math.Round(((decimal)eFrNum / eFrDen), 2);
                                    var newFrametime = (int)Math.Round(1e+7M / newFrameRate, 0);
                                    string newEBitrate = eNodeBitrate.ToString("0k", NumberFormatInfo.InvariantInfo);
                                    int newEWidth = eWidth;
                                    int newEHeight = eHeight;
                                    if (i == 0)
                                    {
                                        channel.AdaptiveBR = false;
                                        if (eNode.settings.rate_control == "CBR")
                                        {
                                            channel.CBR = "2";
                                        }
                                        codecCommandOverrideConfigs["ex:profile"] = Channel.GetNVProfileFromName(eNode.settings.profile);
                                        channel.SpatialAQ = channel.TemporalAQ = eNode.settings.psycho_aq;
                                        if (eNode.settings.psycho_aq)
                                        {
                                            codecCommandOverrideConfigs["ex:aqStrength"] = "8";
                                        }
                                        string tuningInfo = eSettings.tune;
                                        if (!string.IsNullOrEmpty(tuningInfo))
                                        {
                                            codecCommandOverrideConfigs["ex:tuningInfo"] = Channel.GetNVTuningInfo(tuningInfo);
                                        }
                                        string codecCommands = channel.CodecCommands;
                                        // Any ADAPTERID entry in the existing commands is kept and
                                        // appended after the server's overrides; all other
                                        // commands are replaced.
                                        string adapterIdCodecCommandConfig = new Regex(@"(&ex:ADAPTERID:[^&]+)", RegexOptions.IgnoreCase).Match(codecCommands).Groups[1].Value;
                                        channel.CodecCommands = string.Format("{0}{1}", codecCommandOverrideConfigs.ToString(@"&", @":"), adapterIdCodecCommandConfig ?? "");
                                        if (eSettingsBFrames != null)
                                        {
                                            channel.BFrames = eSettingsBFrames.Value;
                                        }
                                        channel.BufferTime = null;
                                        channel.Framerate = newFrameRate.ToString("0.##", NumberFormatInfo.InvariantInfo);
                                        channel.Frametime = newFrametime.ToString("0", NumberFormatInfo.InvariantInfo);
                                        channel.LookAhead = eSettings.lookahead;
                                        channel.KeyInt = eSettings.keyint_sec.ToString(NumberFormatInfo.InvariantInfo);
                                        channel.MaxBitrate = channel.BufferSize = newEBitrate;
                                        channel.NVENCPresets = new string[] { eSettings.preset2 };
                                        channel.Preset = eSettings.preset2;
                                        channel.TwoPass = true;
                                        // A size equal to the mixer canvas clears the explicit
                                        // size so the channel follows the mixer; a different size
                                        // is stored and DontUseDefaultMixerResolution is set.
                                        if (newEWidth != w || newEHeight != h)
                                        {
                                            channel.VideoWidth = newEWidth;
                                            channel.VideoHeight = newEHeight;
                                            channel.DontUseDefaultMixerResolution = true;
                                        }
                                        else
                                        {
                                            channel.VideoHeight = channel.VideoWidth = 0;
                                            channel.DontUseDefaultMixerResolution = false;
                                        }
                                        AudioConfiguration audioConfigurations = responseBody.audio_configurations;
                                        bool hasLiveAudioConfig = false;
                                        // The first live audio configuration sets the channel's
                                        // codec, bitrate and both format fields.
                                        if (hasLiveAudioConfig = audioConfigurations.live.Count > 0)
                                        {
                                            string audioCodecCopy = channel.ACodec;
                                            string bitrate;
                                            string format;
                                            parseAudioConfig(audioConfigurations.live[0], ref audioCodecCopy, out bitrate, out format);
                                            channel.ACodec = audioCodecCopy;
                                            channel.ABitRate = bitrate;
                                            channel.AudioFormat = channel.AudioFormat2 = format;
                                        } 
                                        var vods = audioConfigurations.vod;
                                        if (vods != null && vods.Count > 0)
                                        {
                                            string codecCopy = channel.ACodec;
                                            string bitrate;
                                            string format;
                                            parseAudioConfig(vods[0], ref codecCopy, out bitrate, out format);
                                            // A VOD audio track is added only when a live
                                            // configuration exists and the first VOD configuration
                                            // differs from it in codec, bitrate or format;
                                            // otherwise Audios is left as it was.
                                            if (hasLiveAudioConfig && (codecCopy != channel.ACodec || bitrate != channel.ABitRate || format != channel.AudioFormat))
                                            {
                                                channel.Audios = new List<Channel.Audio>() {
                                                        new Channel.Audio(){
                                                        IsVodTrack = true,
                                                        Codec = codecCopy,
                                                        BitRate = bitrate,
                                                        Format = format,
                                                        Format2 = format
                                                    }
                                                };
                                            }
                                        }
                                    }
                                    else
                                    {
                                        codecCommandOverrideConfigs["ex:profile"] = Channel.GetNVProfileFromName(eNode.settings.profile);
                                        if (eNode.settings.psycho_aq)
                                        {
                                            codecCommandOverrideConfigs["ex:aqStrength"] = "8";
                                        } else
                                        {
                                            codecCommandOverrideConfigs.Remove("ex:aqStrength");
                                        }

                                        // Later tracks copy the mode and buffer fields from the
                                        // channel as already rewritten by the first configuration,
                                        // and take their own size, rate, bitrate and preset.
                                        Channel.Video video = new Channel.Video()
                                        {
                                            AdaptiveBR = channel.AdaptiveBR,
                                            AspectMode = channel.AspectMode,
                                            BufferTime = channel.BufferTime,
                                            CBR = eNode.settings.rate_control == "CBR" ? "2" : channel.CBR,
                                            CodecCommands = codecCommandOverrideConfigs.ToString(@"&", @":"),
                                            Framerate = newFrameRate.ToString("0.##", NumberFormatInfo.InvariantInfo),
                                            Frametime = newFrametime.ToString("0", NumberFormatInfo.InvariantInfo),
                                            FrametimeMode = channel.FrametimeMode,
                                            LookAhead = eSettings.lookahead,
                                            KeyInt = eSettings.keyint_sec.ToString(NumberFormatInfo.InvariantInfo),
                                            MaxBitrate = newEBitrate,
                                            BufferSize = newEBitrate,
                                            NVENCPresets = new string[] { eSettings.preset2 },
                                            Preset = eSettings.preset2,
                                            SpatialAQ = eSettings.psycho_aq,
                                            TemporalAQ = eSettings.psycho_aq,
                                            TwoPass = true,
                                            VCodec = channel.VCodec,
                                            VideoHeight = newEHeight,
                                            VideoWidth = newEWidth
                                        };
                                        vids.Add(video);
                                        if (eSettingsBFrames != null)
                                        {
                                            video.BFrames = eSettingsBFrames.Value;
                                        }

                                    }
                                }
                                else if (i == 0)
                                {
                                    chex = new ShowMessageException(string.Format(_parent.GetLocalizedText("msgMissingMultitrackVideoConfig"), Props.MenuName))
                                    {
                                        ExceptionType = ExceptionTypes.Configuration
                                    };
                                    break;
                                }
                            }
                            // Videos is replaced even when no extra track was valid, which drops
                            // any earlier list.
                            channel.Videos = vids;
                            // A warning status keeps the applied settings but still returns an
                            // Unavailable exception carrying the server's message or a localized
                            // fallback.
                            if (status != null && status.result == "warning")
                            {
                                string statusResult = status.result;
                                string statusMessage = status.html_en_us;
                                string errorMessage = string.IsNullOrEmpty(statusMessage) ? _parent.GetLocalizedText("msgMultitrackVideoConfigMayHaveIssues") : statusMessage;
                                host.CallFunction2(@"log2", "ivsError", string.Format(@"error-message: {0}; type:{1}", errorMessage, statusResult));
                                chex = new ShowMessageException(errorMessage)
                                {
                                    ExceptionType = ExceptionTypes.Unavailable
                                };
                            }
                        }
                    }
                    else if (status != null)
                    {
                        string statusResult = status.result;
                        string statusMessage = status.html_en_us;
                        string errorMessage = string.IsNullOrEmpty(statusMessage) ? getErrorMsg() : statusMessage;
                        // isMultitrackVideo becomes false only here, when the failing reply has no
                        // encoder configurations; EditChannel is then left unchanged.
                        if (encoderConfigs == null || encoderConfigs.Count < 1)
                        {
                            isMultitrackVideo = false;
                        }
                        host.CallFunction2(@"log2", "ivsError", string.Format(@"error-message: {0}; type: {1}", errorMessage, clientConfigResponse));
                        chex = new ShowMessageException(errorMessage)
                        {
                            ExceptionType = ExceptionTypes.Configuration
                        };
                    }
                    else
                    {
                        string errorMessage = getErrorMsg();
                        host.CallFunction2(@"log2", "ivsError", string.Format(@"error-message: {0}; type: {1}", errorMessage, clientConfigResponse));
                        chex = new ShowMessageException(errorMessage)
                        {
                            ExceptionType = ExceptionTypes.Configuration
                        };
                    }
                }
                catch (Exception se)
                {
                    // Any parse or apply failure, including a missing field in the reply, becomes
                    // a ChannelException wrapping the cause; settings written before the failure
                    // stay on the channel.
                    Utils.LogException(se, getErrorMsg());
                    chex = new ChannelException(getErrorMsg(), se);
                }
            }
            else if (ex != null)
            {
                // A request error is logged to the host and returned as a ShowMessageException
                // whose text starts with the localized fallback.
                host.CallFunction2(@"log2", "ivsError", string.Format(@"error:{0} | message:{1}: status:{2}", getErrorMsg(), ex.Message, null));
                Utils.LogException(ex, getErrorMsg());
                string message = getWebExceptionMessage(ex, getErrorMsg());

                chex = new ShowMessageException(message, ex);
            }
            if (chex != null)
            {
                if (isMultitrackVideo)
                {
                    chex.EditChannel = false;
                }
            }
            return responseBody;
        }

        /// <summary>
        /// Picks the local codec name for a server codec. The current codec is kept when it
        /// contains the server's name; otherwise libw7aac or libopus is chosen when its name
        /// contains the server's, and nothing changes when neither does. Server "aac" with current
        /// "libopus" gives "libw7aac". The bitrate gets "000" appended (160 gives "160000"), and
        /// two channels map to format "17", any other count to "18".
        /// </summary>
        private void parseAudioConfig(AudioTrackConfiguration audNode, ref string codec, out string bitrate, out string format)
        {
            string codec2 = audNode.codec;
            if (codec.IndexOf(codec2) < 0)
            {
                if ("libw7aac".IndexOf(codec2) >= 0)
                {
                    codec = "libw7aac";
                }
                else if ("libopus".IndexOf(codec2) >= 0)
                {
                    codec = "libopus";
                }
            }
            bitrate = audNode.settings.bitrate + "000";
            format = (audNode.channels == 2 ? "17" : "18");
        }

        /// <summary>
        /// A cancelled request skips the location search and hands the arguments straight back to
        /// the callback, when one is given.
        /// </summary>
        public override void GetBestLocationAsync(Action<StartStreamArgs> asyncCallback, StartStreamArgs args)
        {
            if (args.Cancel)
            {
                if (asyncCallback != null)
                {
                    asyncCallback(args);
                }
            }
            else
            {
                base.GetBestLocationAsync(asyncCallback, args);
            }
        }
    }
}
