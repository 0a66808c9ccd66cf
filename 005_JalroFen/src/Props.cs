/*
 * A channel properties dialog for one streaming service, built on the shared channel properties
 * form. The user picks RTMP with an ingest server list or SRT with a full server URL, enters a
 * stream key and sets up multitrack video. Channel data enters the controls through SetChannelToUi
 * and returns through OnBeforeValidate, SetChannelFromUi and Save. OnBeforeFixChannelSettings
 * forces buffer size and audio settings into values the service accepts. The Auth instance made in
 * the constructor supplies ingest targets, remembered server names and the client configuration
 * read before a bandwidth test. Keys and server URLs are masked in their text boxes, and channel
 * names show only a shortened key part.
 */
namespace JalroFen
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization.Json;
    using System.Text.RegularExpressions;
    using System.Web.Script.Serialization;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using BriviRa.StreamingSdk;
    using BriviRa.Quamelix.AddinFramework;
    using BriviRa.Quamelix.AddinFramework.Classes;

    using QuameLix.CommonUtils;
    using QuameLix.ControlLibrary;
    using QuameLix.ControlLibrary.Extensions;

    using WaitCursor = BriviRa.Quamelix.AddinFramework.WaitCursor;
    using ChannelProps = BriviRa.Quamelix.AddinFramework.ChannelProps;
    using VideoEncodingConfig = QuameLix.ControlLibrary.VideoEncodingConfig;
    using WaitCursor2 = BriviRa.StreamingSdk.WaitCursor;
    using ChannelPropsForm1 = BriviRa.StreamingSdk.ChannelPropsForm1;
    using Utils = BriviRa.Quamelix.AddinFramework.Utils;
    using MessageBox = QuameLix.ControlLibrary.frmMessageBox;

    using JalroFen.Properties;

    public sealed class Props : ChannelPropsForm1
    {
        /// <summary>
        /// Exposes the fixed serviceId Guid to the base form, which also combines it with the
        /// username as a storage key in RemoveSavedToken.
        /// </summary>
        public override Guid _serviceId
        {
            get
            {
                return serviceId;
            }
        }

        protected override bool SkipRepositionForRequiresLoginProperty
        {
            get
            {
                return true;
            }
        }

        private const string ValidSrtUrlPattern = @"^srt://[-A-Z0-9+&@#/%?=~_|$!:,.;]*[A-Z0-9+&@#/%=~_|$]";
        /// <summary>
        /// Matches a zero-width split point just before an underscore, preceded by "sk" or "rt_…"
        /// and then "_" plus at least one character; getStreamKeyPart splits there to keep the
        /// key's prefix.
        /// </summary>
        private const string streamKeySplitPattern = @"(?<=(sk|rt_.+?)_.+?)(?=_)";
        /// <summary>
        /// Detects an SRT URL whose query string carries a passphrase, streamid or srt_streamid
        /// value; such URLs are masked in txtRtmpUrl when it loses focus.
        /// </summary>
        private const string ServerUrlObfuscationPattern = @"[?&](passphrase|(srt_)?streamid)=[^&\s]+";
        /// <summary>
        /// Captures only the streamid or srt_streamid value, up to the next '&amp;' or whitespace,
        /// so it can be copied into the stream key box.
        /// </summary>
        private const string StreamKeyPattern = @"(?<=[?&]((srt_)?streamid)=)[^&\s]*";

        private Guid serviceId = new Guid("13C23615-7245-4B61-BC1B-D798ACD29D46");
        private Auth auth;
        /// <summary>
        /// Maps ingest server display names to their URL values. FillServerDropdown fills it and
        /// binds it to cboIngestServer, and SetChannelToUi looks up remembered names in it.
        /// </summary>
        private Dictionary<string, string> _ingests;

        /// <summary>
        /// Lazily filled cache for StreamNameUnmaskedLength, shared by all instances.
        /// </summary>
        private static int? streamNameUnmaskedLength;
        private string lastUsernameTxt = "";
        private float x1f = Utils.DpiScaleX;
        /// <summary>
        /// Bitrate in kbps, without the "k" suffix, that OnBeforeTestBandwidth3 applies to the
        /// channel for the test.
        /// </summary>
        private string multitrackMaxBitrate;
        /// <summary>
        /// The channel's MaxBitrate before OnBeforeTestBandwidth3 replaced it;
        /// OnAfterTestBandwidth3 writes it back.
        /// </summary>
        private string savedMaxBitrate;

        public static string MenuName = "JalroFen";
        public static string ServiceName = "JalroFen";
        public static Bitmap ServiceIcon = Resources.icon_16x16;
        private VideoEncodingConfig _vec;
        private static bool? _devDebug;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblStreamKey;
        private QuameLix.ControlLibrary.BorderlessTextField txtStreamKey;
        private System.Windows.Forms.CheckBox chkMultitrackVideo;
        private System.Windows.Forms.CheckBox chkMaximumBitrateAuto;
        private System.Windows.Forms.FlowLayoutPanel flpMaximumBitrate;
        private System.Windows.Forms.FlowLayoutPanel flpReservedEncoderSessions;
        private System.Windows.Forms.CheckBox chkReservedEncoderSessionsAuto;
        private System.Windows.Forms.NumericUpDown numReservedEncoderSessions;
        private System.Windows.Forms.Label lblMaximumBitrate;
        private System.Windows.Forms.Label lblReservedEncoderSessions;
        private System.Windows.Forms.NumericUpDown numMaximumBitrate;
        private System.Windows.Forms.Panel pnlMultitrackVideo;
        private System.Windows.Forms.FlowLayoutPanel flpMultitrackVideo;
        private System.Windows.Forms.Button btnTestBW;
        private System.Windows.Forms.ComboBox cboIngestServer;
        private System.Windows.Forms.Label lblMaximumBitrateUnit;
        private System.Windows.Forms.FlowLayoutPanel flpServiceType;
        private System.Windows.Forms.RadioButton rbRtmp;
        private System.Windows.Forms.RadioButton rbSrt;
        private System.Windows.Forms.Label lblServiceType;

        public Props()
        {
            InitializeComponent();

            _serviceName = ServiceName;

            // In the designer, no Auth object is created and the AudioFormatsEx and AudioBitrates
            // tables are not pruned.
            if (DesignMode)
                return;

            ShowLoadingIndicator();

            // The base form's OAuth slot and this class's auth field point at the same instance.
            _oAuth = auth = new Auth(this);

            postInit();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the controls and auth exist before the host,
        /// channel and debug flags are applied; a null args leaves them unset.
        /// </summary>
        public Props(ChannelPropsArgs args) : this()
        {
            if (args != null)
            {
                isAdding = args.ShowWizardOnLoad;
                Host = args.AddinHost;
                Channel = args.Channel;
                devDebug = args.GetIntegerProperty("devDebug") == 1;
                pvDebug = args.GetIntegerProperty("pvDebug") == 1;
            }
        }

        private void postInit()
        {
            // As Kick's output: the 44.1 KHz formats 0 and 1 are dropped, with their bitrates, so that
            // 44.1 KHz audio is 17 (stereo) or 18 (mono), the formats that the AAC defaults use. This
            // walks backwards because entries are removed while indexing by position.
            for (int i = AudioFormatsEx.Count - 1; i >= 0; i--)
            {
                var item = AudioFormatsEx.ElementAt(i);

                if (Regex.IsMatch(item.Key, @"^[01]\|"))
                    AudioFormatsEx.Remove(item.Key);
            }

            AudioBitrates.Remove(0);
            AudioBitrates.Remove(1);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (DesignMode)
                return;

            // auth needs the service defaults before FillServerDropdown asks it for ingest
            // targets.
            auth.ChannelDefaults = ChannelDefaults2;

            if (Channel == null)
                Channel = ChannelDefaults2.Clone();

            // Raises programmaticChange while the dropdown is filled and base.OnLoad pushes the
            // channel into the controls, so cboCodec1_SelectedIndexChanged ignores those changes;
            // the caller's own value is restored at the end.
            var shouldNotifyProgrammaticChanges = programmaticChange;
            if (!shouldNotifyProgrammaticChanges)
                programmaticChange = true;

            FillServerDropdown();

            base.OnLoad(e);

            LinkColors = new LinkColors
            {
                ActiveLinkColor = Color.SteelBlue,
                LinkColor = Color.SteelBlue,
                DisabledLinkColor = Color.CornflowerBlue,
                VisitedLinkColor = Color.LightSteelBlue
            };

            HideLoadingIndicator();

            programmaticChange = shouldNotifyProgrammaticChanges;
        }

        /// <summary>
        /// Storage key for the remembered ingest server, built as
        /// "&lt;ServiceId&gt;-ingest-&lt;UserName&gt;", so each username keeps its own choice.
        /// </summary>
        internal string ingestProfileId
        {
            get
            {
                return $"{ServiceId.ToString()}-{"ingest"}-{UserName}";
            }
        }

        /// <summary>
        /// Uses the third " - " separated part of the channel name when there are at least three
        /// parts. Save writes names as "JalroFen - keyPart", which normally have two parts, so the
        /// name stored under ingestProfileId is loaded instead. Returns null when there is no
        /// channel, auth or host.
        /// </summary>
        internal string getServerName(Channel channel = null)
        {
            var ch = channel == null ? Channel : channel;
            if (ch == null || auth == null || Host == null)
            {
                return null;
            }
            var nameParts = ch.Name.Split(new[] { " - " }, StringSplitOptions.None);
            if (nameParts.Length >= 3)
            {
                return nameParts[2];
            }
            return auth.LoadIngestServer(Host, ingestProfileId);
        }

        internal void setIngestServer(string serverName)
        {
            if (auth == null || Host == null)
            {
                return;
            }
            auth.SaveIngestServer(Host, ingestProfileId, serverName);
        }

        protected override void SetChannelToUi()
        {
            base.SetChannelToUi();

            txtStreamName.Text = Channel.StreamName;
            // An empty or missing ServiceType counts as RTMP, so older channels open in RTMP mode.
            rbRtmp.Checked = string.IsNullOrEmpty(Channel.ServiceType) || "rtmp".Equals(Channel.ServiceType);
            rbSrt.Checked = "srt".Equals(Channel.ServiceType);
            string serverName = null;
            if (rbRtmp.Checked)
            {
                var prevValue = cboIngestServer.SelectedValue;
                // Looks up the remembered server name in _ingests first, then falls back to
                // PreferredRtmpUrl, then RtmpUrl. If the value matches no list item, the combo
                // shows no text, and the next line selects the previous value or "auto-rtmps"
                // instead.
                cboIngestServer.SelectedValue = !string.IsNullOrEmpty(getServerName()) && _ingests.TryGetValue(getServerName(), out serverName) ? serverName : (string.IsNullOrEmpty(Channel.PreferredRtmpUrl) ? Channel.RtmpUrl : Channel.PreferredRtmpUrl);
                if (string.IsNullOrEmpty(cboIngestServer.Text))
                    cboIngestServer.SelectedValue = prevValue == null ? "auto-rtmps" : prevValue;
            }
            else
            {
                txtRtmpUrl.Text = Channel.ServerUrl;
            }
            // Called directly so that read-only, visibility and masking states follow the radio
            // buttons even when Checked did not change.
            rbRtmp_CheckedChanged(null, null);

            chkMultitrackVideo_CheckedChanged(null, null);
            // Any value other than "0", including a missing one, counts as Auto;
            // SetMultitrackVideoConfig writes null for Auto and "0" otherwise.
            chkMaximumBitrateAuto.Checked = Channel.GetRtmpConfig("multitrack_video_maxbitrate_auto") != "0";
            // A missing or unparsable value leaves numTmp at 0.
            decimal.TryParse(Channel.GetRtmpConfig("multitrack_video_maxbitrate"), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out decimal numTmp);
            numMaximumBitrate.Value = numTmp;
            chkReservedEncoderSessionsAuto.Checked = Channel.GetRtmpConfig("multitrack_video_resencsessions_auto") != "0";
            decimal.TryParse(Channel.GetRtmpConfig("multitrack_video_resencsessions"), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out numTmp);
            numReservedEncoderSessions.Value = numTmp;
        }

        protected override void SetChannelFromUi()
        {
            // The text of lblNVKeyint becomes the channel's KeyInt below; empty text or any casing
            // of "default" is stored as "default".
            var streamKey = lblNVKeyint.Text;

            var multitrack = chkMultitrackVideo.Checked;
            // With multitrack on, MaxBitrate is saved before base.SetChannelFromUi and restored
            // after it, so the base copy from the disabled bitrate controls cannot replace it.
            string preMtMbr = null;
            if (multitrack)
            {
                preMtMbr = Channel.MaxBitrate;
            }

            string serviceType = null;
            // SRT keeps the full URL in ServerUrl and clears RtmpUrl; RTMP clears ServerUrl.
            // ServiceType is set before the base call runs.
            if (rbSrt.Checked)
            {
                serviceType = "srt";
                Channel.ServerUrl = txtRtmpUrl.Text;
                Channel.RtmpUrl = "";
            }
            else
            {
                serviceType = "rtmp";
                Channel.ServerUrl = "";
            }
            Channel.ServiceType = serviceType;

            base.SetChannelFromUi();

            if (!string.IsNullOrEmpty(preMtMbr))
                Channel.MaxBitrate = preMtMbr;

            Channel.KeyInt =
                string.IsNullOrEmpty(streamKey) ||
                streamKey.Equals("default", StringComparison.InvariantCultureIgnoreCase) ?
                "default" : streamKey;

            SetMultitrackVideoConfig(multitrack);
        }

        /// <summary>
        /// Writes the multitrack settings into the channel's RTMP config. The "multitrack_video"
        /// and "opt_bpmvideo" flags are "1" when on and null when off. The bitrate and session
        /// counts are always written with invariant formatting, even when Auto is set.
        /// </summary>
        private void SetMultitrackVideoConfig(bool isOn)
        {
            Channel.SetRtmpConfig("multitrack_video", isOn ? "1" : null);
            Channel.SetRtmpConfig("multitrack_video_maxbitrate_auto", chkMaximumBitrateAuto.Checked ? null : "0");
            Channel.SetRtmpConfig("multitrack_video_maxbitrate", numMaximumBitrate.Value.ToString(NumberFormatInfo.InvariantInfo));
            Channel.SetRtmpConfig("multitrack_video_resencsessions_auto", chkReservedEncoderSessionsAuto.Checked ? null : "0");
            Channel.SetRtmpConfig("multitrack_video_resencsessions", numReservedEncoderSessions.Value.ToString(NumberFormatInfo.InvariantInfo));
            Channel.SetRtmpConfig("opt_bpmvideo", isOn ? "1" : null);
        }

        /// <summary>
        /// Rebinds the ingest list from auth while keeping the current selection by display name.
        /// DataSource is cleared first so DisplayMember ("Key", the name) and ValueMember ("Value",
        /// the URL) can be set before the new binding. When the old name is no longer in the list,
        /// "auto-rtmps" is selected.
        /// </summary>
        private void FillServerDropdown()
        {
            bool multitrackSupported = chkMultitrackVideo.Checked;

            using (var wc = new WaitCursor())
            {
                var serverName = cboIngestServer.Text;

                _ingests = auth.GetRtmpTargets(false, true, false, null, false, true);

                var bs = new BindingSource { DataSource = _ingests };

                cboIngestServer.DataSource = null;

                cboIngestServer.BeginUpdate();

                cboIngestServer.DisplayMember = "Key";
                cboIngestServer.ValueMember = "Value";
                cboIngestServer.DataSource = bs;

                cboIngestServer.EndUpdate();

                if (_ingests.TryGetValue(serverName, out string val))
                {
                    cboIngestServer.SelectedValue = val;
                }

                if (cboIngestServer.SelectedValue == null)
                {
                    cboIngestServer.SelectedValue = "auto-rtmps";
                }
            }
        }

        protected override void Save(bool isBwTesting)
        {
            if (Channel == null)
                Channel = new Channel();

            // The useFtl setting always comes from the service defaults, whatever the channel
            // held.
            Channel.SetRtmpConfig("useFtl", ChannelDefaults2.GetRtmpConfig("useFtl"));
            if (rbRtmp.Checked)
            {
                // The URL is stored in the channel, and the display name is remembered under
                // ingestProfileId; both happen before base.Save runs.
                Channel.PreferredRtmpUrl = Convert.ToString(cboIngestServer.SelectedValue);
                String selectedIngestServer = (cboIngestServer.Text == null) ? "" : cboIngestServer.Text;
                setIngestServer(selectedIngestServer);
            }

            base.Save(isBwTesting);

            // Name and DisplayName are rebuilt after base.Save from the masked key part;
            // forceReset makes the display name change even when one already exists.
            Channel.Name = string.Format("{0} - {1}", ServiceName, getStreamKeyPart(Channel.StreamName));
            var preferredRtmpUrl = Convert.ToString(cboIngestServer.SelectedValue);
            setChannelDisplayName(MenuName, Channel, false, null, true);
            // Stream delays above 10 restore the default connect and disconnect delay options;
            // shorter delays remove them.
            if (numStreamDelay.Value > 10)
            {
                Channel.SetRtmpConfig("rtmp_delayconn", ChannelDefaultsInt.GetRtmpConfig("rtmp_delayconn"));
                Channel.SetRtmpConfig("rtmp_delaydisconn", ChannelDefaultsInt.GetRtmpConfig("rtmp_delaydisconn"));
            }
            else
            {
                Channel.SetRtmpConfig("rtmp_delayconn", null);
                Channel.SetRtmpConfig("rtmp_delaydisconn", null);
            }
        }

        protected override bool OnBeforeValidate(bool isBwTesting)
        {
            // Trimmed text is written back, so the stored stream key never has surrounding spaces.
            var text = txtStreamName.Text.Trim();
            txtStreamName.Text = text;

            if (rbRtmp.Checked)
            {
                if (text.Length == 0)
                {
                    MessageBox.Show(this, GetLocalizedText("msgStreamKeyMustBeSpecified"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    txtStreamName.Focus();
                    return false;
                }
            }
            else
            {
                // In SRT mode the stream key box is read-only and filled from the URL, so only the
                // URL is checked.
                var txt = txtRtmpUrl.Text;
                if (txt.Length == 0)
                {
                    MessageBox.Show(this, GetLocalizedText("msgServerUrlMustBeSpecified"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    txtRtmpUrl.Focus();
                    return false;
                }
                if (!Regex.IsMatch(txt, ValidSrtUrlPattern, RegexOptions.IgnoreCase))
                {
                    MessageBox.Show(this, GetLocalizedText("msgServerUrlIsInvalid"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    txtRtmpUrl.Focus();
                    return false;
                }
            }

            // The hidden username and password boxes get the masked key part and "0" before base
            // validation runs; OnAfterValidate empties the password again.
            Channel.StreamName = text;
            txtUsername.Text = getStreamKeyPart(text);
            txtPassword.Text = "0";

            return base.OnBeforeValidate(isBwTesting);
        }

        protected override bool OnAfterValidate(bool isBwTesting)
        {
            txtPassword.Text = "";

            return base.OnAfterValidate(isBwTesting);
        }

        /// <summary>
        /// Builds a short, partly hidden label from a stream key. Regex.Split with count 2 splits
        /// at most once, and text captured by the pattern's group may also appear in the result, so
        /// the prefix is element 0 and the tail is the last element. Example with an unmasked
        /// length of 4: "sk_aa_bb_cccc" gives "sk_aa" and "_bb_cccc", so the result is
        /// "sk_aa**cccc". A key with no split point keeps only its last characters: "abcdefghij"
        /// gives "ghij", while "abc" keeps l/2 = 1 character, "c". An empty result is replaced by
        /// the current local time.
        /// </summary>
        private static string getStreamKeyPart(string streamKey)
        {
            var re = new Regex(streamKeySplitPattern);
            var streamKeyParts = re.Split(streamKey, 2);

            string keyPart = null;

            var count = streamKeyParts.Length;
            if (count > 1)
            {
                var last = count - 1;
                var l = streamKeyParts[last].Length;
                var length = StreamNameUnmaskedLength >= l ? l / 2 : StreamNameUnmaskedLength;
                keyPart = streamKeyParts[0] + "**" + streamKeyParts[last].Substring(l - length);
            }
            else
            {
                var l = streamKey.Length;
                var length = StreamNameUnmaskedLength >= l ? l / 2 : StreamNameUnmaskedLength;
                keyPart = streamKey.Substring(l - length);
            }

            return string.IsNullOrEmpty(keyPart) ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : keyPart;
        }

        /// <summary>
        /// Read once from configuration with a default of 4, then cached for the whole process.
        /// </summary>
        private static int StreamNameUnmaskedLength
        {
            get
            {
                if (streamNameUnmaskedLength == null)
                    streamNameUnmaskedLength = StaticClass.CheckConfig("IVSSTREAMKEYUNMASKEDLENGTH", "ivsstreamkeyunmaskedlength", 4);

                return streamNameUnmaskedLength.Value;
            }
        }

        protected override bool UseKbitAudioRate
        {
            get
            {
                return true;
            }
        }

        protected override bool OnBeforeTestBandwidth3(TestBandwidthDialogOptions options)
        {
            // Holds the selected ingest value, which is either a URL or one of the "auto-rtmps" or
            // "auto-rtmp" markers.
            var serviceType = Convert.ToString(cboIngestServer.SelectedValue);
            bool useRtmps = serviceType == "auto-rtmps";
            bool isAutoIngest = useRtmps || serviceType == "auto-rtmp";
            bool useMultitrack = Channel.GetRtmpConfig("multitrack_video") == "1";

            // Auto ingest needs endpoints from the client configuration, and multitrack needs that
            // configuration to succeed. When neither applies, the channel goes to the test
            // unchanged.
            if (isAutoIngest || useMultitrack)
            {
                var resp = auth.GetClientConfiguration(Channel, out var exc, out bool isMtEnabled);
                var endpoints = resp.ingest_endpoints;
                // An error stops the test when multitrack is on or no endpoints arrived;
                // multitrack is also unchecked when the configuration reports it is not enabled.
                if (exc != null && (useMultitrack || endpoints.Count < 1))
                {
                    ShowMessageBox(exc.Message, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    if (!isMtEnabled)
                    {
                        chkMultitrackVideo.Checked = isMtEnabled;
                    }
                    return false;
                }

                if (!isAutoIngest)
                {
                    Channel.PreferredRtmpUrl = Channel.RtmpUrl = serviceType;
                }
                else if (endpoints.Count > 0)
                {
                    var endpoint = endpoints.Find(e => e.protocol == (useRtmps ? "RTMPS" : "RTMP"));
                    if (endpoint != null)
                        Channel.PreferredRtmpUrl = Channel.RtmpUrl = endpoint.url_template.Replace("/{stream_key}", "");
                }

                savedMaxBitrate = Channel.MaxBitrate;

                var mt_autoBitrate = useMultitrack ? Channel.GetRtmpConfig("multitrack_video_maxbitrate_auto") : null;
                // With Auto bitrate, or without multitrack, the test rate is the channel's
                // MaxBitrate plus, under multitrack, each video's MaxBitrate. For example, "6000k"
                // plus videos of "3000k" and "1500k" gives "10500k". Unparsable values add 0.
                if (string.IsNullOrEmpty(mt_autoBitrate) || mt_autoBitrate == "1")
                {
                    int.TryParse(Channel.MaxBitrate.Replace("k", ""), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out int mbr);
                    var sumMbr = mbr;
                    if (useMultitrack)
                    {
                        var v = Channel.Videos;
                        if (v != null && v.Count > 0)
                        {
                            foreach (var vc in Channel.Videos)
                            {
                                int.TryParse(vc.MaxBitrate.Replace("k", ""), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out mbr);
                                sumMbr += mbr;
                            }
                        }
                    }
                    multitrackMaxBitrate = sumMbr.ToString(NumberFormatInfo.InvariantInfo);
                }
                else
                {
                    multitrackMaxBitrate = Channel.GetRtmpConfig("multitrack_video_maxbitrate");
                }
                // This is a temporary value for the test; OnAfterTestBandwidth3 restores
                // savedMaxBitrate.
                Channel.MaxBitrate = multitrackMaxBitrate + "k";
            }

            options.UseChannelPropsFromParentForm = true;

            return base.OnBeforeTestBandwidth3(options);
        }

        protected override bool OnAfterTestBandwidth3(TestBandwidthDialogOptions options)
        {
            if (!string.IsNullOrEmpty(savedMaxBitrate))
            {
                Channel.MaxBitrate = savedMaxBitrate;
            }

            return base.OnAfterTestBandwidth3(options);
        }

        public override void SetChannelDisplayName(string menuName, bool escapeAmpersand)
        {
            SetChannelDisplayName(menuName, Channel, escapeAmpersand);
        }

        public override void SetChannelDisplayName(string menuName, Channel channel, bool escapeAmpersand)
        {
            setChannelDisplayName(menuName, channel, escapeAmpersand, null);
        }

        /// <summary>
        /// Leaves an existing DisplayName unless forceReset is set. The name is "menu - keyPart"
        /// plus the suffix, e.g. "JalroFen - sk_aa**cccc". Ampersands are doubled on request
        /// because WinForms menu text treats a single '&amp;' as a mnemonic marker.
        /// </summary>
        private void setChannelDisplayName(string menuName, Channel channel, bool escapeAmpersand, string suffix, bool forceReset = false)
        {
            if (!string.IsNullOrEmpty(channel.DisplayName) && !forceReset)
                return;

            string keyPart = string.IsNullOrEmpty(channel.StreamName) ? "" : getStreamKeyPart(channel.StreamName);

            channel.DisplayName = string.Format("{0} - {1}{2}", menuName, keyPart, suffix);

            if (escapeAmpersand)
                channel.DisplayName = channel.DisplayName.Replace("&", "&&");
        }
    
        /// <summary>
        /// Keeps a reference to the encoding dialog and disables its preset, buffer, aspect, CBR,
        /// quality, keyframe, B-frame, look-ahead and extra-option controls, so those values cannot
        /// be edited there for this service.
        /// </summary>
        protected override void OnVideoEncodingConfigBeforeShowDialog(VideoEncodingConfig vec)
        {
            base.OnVideoEncodingConfigBeforeShowDialog(vec);

            this._vec = vec;

            vec.cboPreset.Enabled = false;
            vec.numBuffer.Enabled = false;
            vec.numBuffer2.Enabled = false;
            vec.cboAspectMode.Enabled = false;
            vec.chkCBR.Enabled = false;
            vec.txtExtra.Enabled = false;
            vec.cboQuality.Enabled = false;
            vec.numKeyInt.Enabled = false;
            vec.cbAdaptiveBitrate.Enabled = false;
            vec.numBFrames.Enabled = false;
            vec.cbExtraOption.Enabled = false;
            vec.cbEnableLookAhead.Enabled = false;

            vec.pnlDefault.Enabled = false;
            vec.lblDefault.Enabled = false;
        }

        /// <summary>
        /// Gives internal callers the base form's audio format table, which postInit has already
        /// pruned.
        /// </summary>
        internal Dictionary<string, string> AudioFormatsExInt
        {
            get
            {
                return base.AudioFormatsEx;
            }
        }

        /// <summary>
        /// True for any of the three NVENC codec flags; multitrack video is allowed only when this
        /// is true.
        /// </summary>
        bool isNvenc
        {
            get
            {
                return isNV || isNV2 || isNVHevc;
            }
        }

        protected override void OnBeforeFixChannelSettings(bool isEditing)
        {
            // Checked only for an NVENC codec with "multitrack_video" set to "1", and this runs
            // before the base fix-up sees the channel.
            chkMultitrackVideo.Checked = isNvenc && Channel.GetRtmpConfig("multitrack_video") == "1";

            base.OnBeforeFixChannelSettings(isEditing);

            if (Channel == null)
                return;

            if (Channel.IsPreInstalled)
                Channel.CopyFrom2(ChannelDefaultsInt);

            decimal.TryParse(Channel.MaxBitrate.Replace("k", ""), out decimal maxBitrate);
            decimal.TryParse(Channel.BufferSize.Replace("k", ""), out decimal bufferSize);

            // Raises the buffer to at least MaxBitrateToBufferSizeMultiplier times the max
            // bitrate, written with a "k" suffix; a larger buffer is kept. Values that fail to
            // parse count as 0.
            var minBufferSize = MaxBitrateToBufferSizeMultiplier * maxBitrate;
            if (bufferSize < minBufferSize)
                Channel.BufferSize = minBufferSize.ToString("0k");

            if (string.IsNullOrEmpty(Channel.ACodec) || !Regex.IsMatch(Channel.ACodec, "aac", RegexOptions.IgnoreCase))
                Channel.ACodec = ChannelDefaults2.ACodec;

            if (string.IsNullOrEmpty(Channel.CBR))
                Channel.CBR = ChannelDefaultsInt.CBR;

            if (string.IsNullOrEmpty(Channel.KeyInt))
                Channel.KeyInt = ChannelDefaultsInt.KeyInt;

            // The format is kept only when some AudioFormatsEx key starts with "<format>|" and
            // contains the codec name; otherwise the default format is used. The bitrate is then
            // checked against the list for that format.
            if (!AudioFormatsEx.Any(kvp => kvp.Key.StartsWith(Channel.AudioFormat + "|") &&
                                      kvp.Key.Contains(Channel.ACodec)))
                Channel.AudioFormat = ChannelDefaults2.AudioFormat;

            int.TryParse(Channel.AudioFormat, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out int iaf);
            int.TryParse(Channel.ABitRate, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out int iabr);

            if (!AudioBitrates.ContainsKey(iaf) || !AudioBitrates[iaf].Contains(iabr))
                Channel.ABitRate = ChannelDefaults2.ABitRate;

            var samplingRate = Regex.Match(Channel.AudioFormat2, @"\d+/([12])").Groups[1].Value;
            // Always 44100 Hz. The channel count is "2" when the format text contains "17" or "0"
            // and "1" otherwise, so "17" gives "44100/2" and "18" gives "44100/1".
            Channel.AudioFormat2 = $"44100/{(Regex.IsMatch(Channel.AudioFormat, @"17|0") ? "2" : "1")}";
        }

        protected override void OnAfterFixChannelSettings(bool isEditing)
        {
            base.OnAfterFixChannelSettings(isEditing);

            // Copies the username to auth only after the base fix-up has finished with the
            // channel.
            auth.Username = Channel.Username;
        }

        /// <summary>
        /// Internal alias for ChannelDefaults2, the same object given to auth in OnLoad.
        /// </summary>
        internal Channel ChannelDefaultsInt
        {
            get
            {
                return ChannelDefaults2;
            }
        }

        protected override void OnAudioBitrateChanged(object sender, System.ComponentModel.CancelEventArgs e)
        {
            base.OnAudioBitrateChanged(sender, e);
        }

        /// <summary>
        /// Ignores changes made while programmaticChange is set. When the user picks a non-NVENC
        /// codec, multitrack is unchecked, the dependent controls are refreshed, and the checkbox
        /// is enabled only for NVENC.
        /// </summary>
        private void cboCodec1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (programmaticChange)
                return;

            if (chkMultitrackVideo.Enabled && chkMultitrackVideo.Checked && !isNvenc)
                chkMultitrackVideo.Checked = false;

            chkMultitrackVideo_CheckedChanged(null, null);
            chkMultitrackVideo.Enabled = isNvenc;
        }

        /// <summary>
        /// Empties the stored service profiles and saves the empty set under the service id plus
        /// the username shown in txtUsername.
        /// </summary>
        public void RemoveSavedToken()
        {
            if (ServiceProfiles != null)
            {
                ServiceProfiles.Clear();
            }
            Host.StoreShareServiceData(_serviceId + txtUsername.Text, ServiceProfiles.Serialize());
        }

        public DialogResult ShowMessageBox(string text, MessageBoxButtons mbb = MessageBoxButtons.OK, MessageBoxIcon mbi = MessageBoxIcon.Information, MessageBoxDefaultButton mbdb = MessageBoxDefaultButton.Button1)
        {
            return ShowMessageBox(text, Text, mbb, mbi, mbdb);
        }

        /// <summary>
        /// Runs the message box through frmEx.InvokeIfRequired and returns the result captured in
        /// the closure; dr stays None unless the delegate has run by the time this returns.
        /// </summary>
        public DialogResult ShowMessageBox(string text, string caption,  MessageBoxButtons mbb, MessageBoxIcon mbi, MessageBoxDefaultButton mbdb)
        {
            var dr = DialogResult.None;
            frmEx.InvokeIfRequired(this, () =>
            {
                dr = MessageBox.Show(this, text, caption, mbb, mbi, mbdb);
            });
            return dr;
        }

        /// <summary>
        /// Read once from the AppDomain "devDebug" data slot and cached in a static field.
        /// </summary>
        internal static bool DevDebug
        {
            get
            {
                if (!_devDebug.HasValue)
                    _devDebug = (bool)AppDomain.CurrentDomain.GetData("devDebug");

                return _devDebug.Value;
            }
        }

        /// <summary>
        /// Whether cboAudioCodec was enabled before multitrack disabled it, so turning multitrack
        /// off restores the codec box only when it was enabled before.
        /// </summary>
        private bool cboAudioCodecCanBeEnabled;
        /// <summary>
        /// Set while multitrack holds cboAudioCodec disabled, so the disabled state is not recorded
        /// as the original one. For example, check multitrack with the codec enabled, then uncheck
        /// it, and the codec box becomes enabled again.
        /// </summary>
        private bool cboAudioCodecDisabledByMultitrack;

        private void chkMultitrackVideo_CheckedChanged(object sender, EventArgs e)
        {
            if (!cboAudioCodecDisabledByMultitrack)
                cboAudioCodecCanBeEnabled = cboAudioCodec.Enabled;

            var chk = chkMultitrackVideo.Checked;

            lblMaximumBitrate.Enabled =
                chkMaximumBitrateAuto.Enabled =
                lblReservedEncoderSessions.Enabled =
                chkReservedEncoderSessionsAuto.Enabled =
                chk;

            // Recomputes both numeric boxes, since each depends on the multitrack checkbox as well
            // as its own Auto box.
            chkMaximumBitrateAuto_CheckedChanged(null, null);
            chkReservedEncoderSessionsAuto_CheckedChanged(null, null);

            // Under multitrack the single-track bitrate, CBR, quality, keyframe, preset, buffer,
            // extra and audio bitrate and format controls are disabled.
            numMaxBitrate.Enabled =
                numMaxBitrate2.Enabled =
                lblVStrictCBR.Enabled =
                lblVAdaptiveCBR.Enabled =
                lblNVQuality.Enabled =
                lblNVKeyint.Enabled =
                lblNVPreset.Enabled =
                lblNVBuffer.Enabled =
                lblNVExtra.Enabled =
                cboAudioBitrate.Enabled =
                cboAudioFormat.Enabled = !chk;

            if (cboAudioCodecCanBeEnabled)
            {
                cboAudioCodec.Enabled = !chk;
                cboAudioCodecDisabledByMultitrack = chk;
            }
        }

        /// <summary>
        /// The manual bitrate box is editable only with multitrack on and Auto off.
        /// </summary>
        private void chkMaximumBitrateAuto_CheckedChanged(object sender, EventArgs e)
        {
            numMaximumBitrate.Enabled = chkMultitrackVideo.Checked && !chkMaximumBitrateAuto.Checked;
        }

        private void chkReservedEncoderSessionsAuto_CheckedChanged(object sender, EventArgs e)
        {
            numReservedEncoderSessions.Enabled = chkMultitrackVideo.Checked && !chkReservedEncoderSessionsAuto.Checked;
        }

        internal bool AudioBitratesContainsKey(int iaf)
        {
            return AudioBitrates.ContainsKey(iaf);
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unknown format, so callers check
        /// AudioBitratesContainsKey first.
        /// </summary>
        internal bool AudioBitratesContains(int iaf, int iabr)
        {
            return AudioBitrates[iaf].Contains(iabr);
        }

        /// <summary>
        /// Wired to both radio buttons, so it runs twice per switch and reads only their current
        /// state. In SRT mode the key box becomes read-only, because the key comes from the URL.
        /// The URL box is shown, and stream delay is unchecked and disabled. The ingest list and
        /// bandwidth test stay available only for RTMP.
        /// </summary>
        private void rbRtmp_CheckedChanged(object sender, EventArgs e)
        {
            var isEnabled = rbSrt.Checked;
            txtStreamName.ReadOnly =
                txtRtmpUrl.Enabled =
                txtRtmpUrl.Visible = isEnabled;
            lblStreamName.ForeColor = isEnabled ? Color.Silver : Color.White;
            if (isEnabled && chkStreamDelay.Checked)
                chkStreamDelay.Checked = false;

            // Each text box is unmasked and then re-masked by its Leave handler, so masking
            // follows the new mode. Enter casts its sender, so the matching box is passed.
            txtRtmpUrl_Enter(txtRtmpUrl, null);
            txtRtmpUrl_Leave(null, null);

            txtRtmpUrl_Enter(txtStreamName, null);
            txtStreamName_Leave(null, null);

            cboIngestServer.Enabled =
                cboIngestServer.Visible =
                btnTestBW.Enabled =
                chkStreamDelay.Enabled = rbRtmp.Checked;
        }

        private readonly char passwordChar = '•'; // Bullet passwordChar (0x2022)

        /// <summary>
        /// Shared Enter handler for both boxes: it removes only the bullet mask. A box still
        /// showing the designer's '*' keeps it until a Leave replaces it with the bullet.
        /// </summary>
        private void txtRtmpUrl_Enter(object sender, EventArgs e)
        {
            var txt = sender as BorderlessTextField;
            if (txt.PasswordChar == passwordChar)
               txt.PasswordChar = default(char);
        }

        private void txtRtmpUrl_Leave(object sender, EventArgs e)
        {
            if (Regex.IsMatch(txtRtmpUrl.Text, ServerUrlObfuscationPattern, RegexOptions.IgnoreCase))
            {
                txtRtmpUrl.PasswordChar = passwordChar;
                var m = Regex.Match(txtRtmpUrl.Text, StreamKeyPattern, RegexOptions.IgnoreCase);
                if (m.Success)
                    txtStreamName.Text = m.Value;
            }
        }

        private void txtStreamName_Leave(object sender, EventArgs e)
        {
            txtStreamName.PasswordChar = passwordChar;
        }

        /// <summary>
        /// Builds and places this dialog's own controls and wires their events. Base-form fields
        /// this service does not use are hidden and disabled, and most of them are moved to
        /// negative coordinates. Layout is suspended at the start and resumed at the end, so all
        /// changes apply in one pass.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Props));
            this.lblStreamKey = new System.Windows.Forms.Label();
            this.txtStreamKey = new QuameLix.ControlLibrary.BorderlessTextField();
            this.chkMultitrackVideo = new System.Windows.Forms.CheckBox();
            this.chkMaximumBitrateAuto = new System.Windows.Forms.CheckBox();
            this.flpMaximumBitrate = new System.Windows.Forms.FlowLayoutPanel();
            this.lblMaximumBitrate = new System.Windows.Forms.Label();
            this.numMaximumBitrate = new System.Windows.Forms.NumericUpDown();
            this.lblMaximumBitrateUnit = new System.Windows.Forms.Label();
            this.flpReservedEncoderSessions = new System.Windows.Forms.FlowLayoutPanel();
            this.lblReservedEncoderSessions = new System.Windows.Forms.Label();
            this.chkReservedEncoderSessionsAuto = new System.Windows.Forms.CheckBox();
            this.numReservedEncoderSessions = new System.Windows.Forms.NumericUpDown();
            this.pnlMultitrackVideo = new System.Windows.Forms.Panel();
            this.flpMultitrackVideo = new System.Windows.Forms.FlowLayoutPanel();
            this.btnTestBW = new System.Windows.Forms.Button();
            this.cboIngestServer = new System.Windows.Forms.ComboBox();
            this.flpServiceType = new System.Windows.Forms.FlowLayoutPanel();
            this.rbRtmp = new System.Windows.Forms.RadioButton();
            this.rbSrt = new System.Windows.Forms.RadioButton();
            this.lblServiceType = new System.Windows.Forms.Label();
            this.grpChannelCustom.SuspendLayout();
            this.grpChannel.SuspendLayout();
            this.grpVideoEncoding.SuspendLayout();
            this.grpAudioEncoding.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlBwTest.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate)).BeginInit();
            this.pnlNConfigure.SuspendLayout();
            this.pnlNExtra.SuspendLayout();
            this.pnlNBuffer.SuspendLayout();
            this.pnlNResolution.SuspendLayout();
            this.pnlNPreset.SuspendLayout();
            this.pnlNMaxKeyint.SuspendLayout();
            this.pnlNQuality.SuspendLayout();
            this.pnlStrictCBR.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate2)).BeginInit();
            this.flpStreamDelay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numStreamDelay)).BeginInit();
            this.pnlNFPS.SuspendLayout();
            this.grpNetworkConnection.SuspendLayout();
            this.flpMultitrack.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbMultitrack)).BeginInit();
            this.flpMaximumBitrate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaximumBitrate)).BeginInit();
            this.flpReservedEncoderSessions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numReservedEncoderSessions)).BeginInit();
            this.flpMultitrackVideo.SuspendLayout();
            this.flpServiceType.SuspendLayout();
            this.SuspendLayout();

            this.grpChannelCustom.Controls.Add(this.flpServiceType);
            this.grpChannelCustom.Controls.Add(this.lblServiceType);
            this.grpChannelCustom.Controls.Add(this.cboIngestServer);
            this.grpChannelCustom.Controls.Add(this.btnTestBW);
            this.grpChannelCustom.Location = new System.Drawing.Point(79, 17);
            this.grpChannelCustom.Size = new System.Drawing.Size(517, 100);
            this.grpChannelCustom.Visible = false;
            this.grpChannelCustom.Controls.SetChildIndex(this.txtRtmpUrl, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.txtStreamName, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblRtmpUrl, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblLink, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.txtDescription, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.txtLink, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblDescription, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblName, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblStreamName, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblFlashUserAgent2, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.cboFlashUserAgent2, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.txtName, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblChannelCustom, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.btnTestBW, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.cboIngestServer, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblServiceType, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.flpServiceType, 0);

            this.txtName.Enabled = false;
            this.txtName.Location = new System.Drawing.Point(79, -159);
            this.txtName.Size = new System.Drawing.Size(432, 20);
            this.txtName.TabStop = false;
            this.txtName.Visible = false;

            this.cboFlashUserAgent2.Enabled = false;
            this.cboFlashUserAgent2.Location = new System.Drawing.Point(79, -52);
            this.cboFlashUserAgent2.TabStop = false;
            this.cboFlashUserAgent2.Visible = false;

            this.lblFlashUserAgent2.Enabled = false;
            this.lblFlashUserAgent2.Location = new System.Drawing.Point(5, -44);
            this.lblFlashUserAgent2.Visible = false;

            this.lblStreamName.Location = new System.Drawing.Point(1, 48);
            this.lblStreamName.TabIndex = 0;
            this.lblStreamName.Text = "Stream Key:";

            this.lblName.Enabled = false;
            this.lblName.Location = new System.Drawing.Point(5, -159);
            this.lblName.Visible = false;

            this.lblDescription.Enabled = false;
            this.lblDescription.Location = new System.Drawing.Point(5, -136);
            this.lblDescription.Visible = false;

            this.txtLink.Enabled = false;
            this.txtLink.Location = new System.Drawing.Point(79, -67);
            this.txtLink.Size = new System.Drawing.Size(432, 20);
            this.txtLink.TabStop = false;
            this.txtLink.Visible = false;

            this.txtDescription.Enabled = false;
            this.txtDescription.Location = new System.Drawing.Point(79, -136);
            this.txtDescription.Size = new System.Drawing.Size(432, 20);
            this.txtDescription.TabStop = false;
            this.txtDescription.Visible = false;

            this.lblLink.Enabled = false;
            this.lblLink.Location = new System.Drawing.Point(5, -67);
            this.lblLink.Visible = false;

            this.lblRtmpUrl.Location = new System.Drawing.Point(1, 73);
            this.lblRtmpUrl.TabIndex = 3;
            this.lblRtmpUrl.Text = "Server:";

            this.txtStreamName.Location = new System.Drawing.Point(75, 48);
            this.txtStreamName.PasswordChar = '*';
            this.txtStreamName.Size = new System.Drawing.Size(441, 20);
            this.txtStreamName.TabIndex = 1;
            this.txtStreamName.Enter += new System.EventHandler(this.txtRtmpUrl_Enter);
            this.txtStreamName.Leave += new System.EventHandler(this.txtStreamName_Leave);

            this.txtRtmpUrl.Enabled = false;
            this.txtRtmpUrl.Location = new System.Drawing.Point(75, 73);
            this.txtRtmpUrl.Size = new System.Drawing.Size(345, 20);
            this.txtRtmpUrl.TabIndex = 4;
            this.txtRtmpUrl.Visible = false;
            this.txtRtmpUrl.Enter += new System.EventHandler(this.txtRtmpUrl_Enter);
            this.txtRtmpUrl.Leave += new System.EventHandler(this.txtRtmpUrl_Leave);

            this.lblIngest.Location = new System.Drawing.Point(-85, 151);
            this.lblIngest.Size = new System.Drawing.Size(77, 21);
            this.lblIngest.TabIndex = 2;
            this.lblIngest.Text = "Server:";

            this.cboIngest.Location = new System.Drawing.Point(-23, 53);
            this.cboIngest.MaxDropDownItems = 20;
            this.cboIngest.Size = new System.Drawing.Size(339, 21);
            this.cboIngest.TabIndex = 3;

            this.grpChannel.Controls.Add(this.lblStreamKey);
            this.grpChannel.Controls.Add(this.txtStreamKey);
            this.grpChannel.Location = new System.Drawing.Point(78, -80);
            this.grpChannel.Margin = new System.Windows.Forms.Padding(4);
            this.grpChannel.Padding = new System.Windows.Forms.Padding(4);
            this.grpChannel.Size = new System.Drawing.Size(519, 72);
            this.grpChannel.TabIndex = 1;
            this.grpChannel.Controls.SetChildIndex(this.txtStreamKey, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLivePassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtPassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblStreamKey, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.pnlBwTest, 0);

            this.chkRecordStream.Location = new System.Drawing.Point(75, 383);
            this.chkRecordStream.Margin = new System.Windows.Forms.Padding(4);

            this.btnCancel.Location = new System.Drawing.Point(530, 487);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.TabIndex = 14;

            this.btnOK.Location = new System.Drawing.Point(449, 487);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4);
            this.btnOK.TabIndex = 13;

            this.lblStreamChannel.Enabled = false;
            this.lblStreamChannel.Location = new System.Drawing.Point(5, -43);
            this.lblStreamChannel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStreamChannel.TabIndex = 0;
            this.lblStreamChannel.Visible = false;

            this.txtUsername.Enabled = false;
            this.txtUsername.Location = new System.Drawing.Point(71, -42);
            this.txtUsername.Margin = new System.Windows.Forms.Padding(5);
            this.txtUsername.ReadOnly = true;
            this.txtUsername.Size = new System.Drawing.Size(350, 20);
            this.txtUsername.TabIndex = 0;
            this.txtUsername.TabStop = false;

            this.lblLiveUsername.Enabled = false;
            this.lblLiveUsername.Location = new System.Drawing.Point(5, -42);
            this.lblLiveUsername.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);

            this.txtPassword.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.txtPassword.Enabled = false;
            this.txtPassword.Location = new System.Drawing.Point(71, -42);
            this.txtPassword.Margin = new System.Windows.Forms.Padding(5);
            this.txtPassword.Size = new System.Drawing.Size(74, 20);
            this.txtPassword.TabIndex = 0;
            this.txtPassword.TabStop = false;
            this.txtPassword.Visible = false;

            this.lblLivePassword.Enabled = false;
            this.lblLivePassword.Location = new System.Drawing.Point(5, -42);
            this.lblLivePassword.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLivePassword.TabIndex = 0;
            this.lblLivePassword.Visible = false;

            this.cboStreamChannel.Location = new System.Drawing.Point(71, -41);
            this.cboStreamChannel.Margin = new System.Windows.Forms.Padding(4);
            this.cboStreamChannel.Size = new System.Drawing.Size(443, 21);
            this.cboStreamChannel.TabIndex = 0;
            this.cboStreamChannel.Visible = false;

            this.grpVideoEncoding.Controls.Add(this.flpReservedEncoderSessions);
            this.grpVideoEncoding.Controls.Add(this.flpMaximumBitrate);
            this.grpVideoEncoding.Controls.Add(this.flpMultitrackVideo);
            this.grpVideoEncoding.Controls.Add(this.pnlMultitrackVideo);
            this.grpVideoEncoding.Location = new System.Drawing.Point(78, 118);
            this.grpVideoEncoding.Margin = new System.Windows.Forms.Padding(4);
            this.grpVideoEncoding.Padding = new System.Windows.Forms.Padding(4);
            this.grpVideoEncoding.Size = new System.Drawing.Size(519, 155);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlMultitrackVideo, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.cboCodec1, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.lblNCodec, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.flpMultitrackVideo, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.lblNMaxBitrate, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.flpMaximumBitrate, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.numMaxBitrate, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.flpReservedEncoderSessions, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.lblQMode, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.cboMode, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.txtnumBitrate, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlStrictCBR, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNQuality, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNMaxKeyint, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNPreset, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNResolution, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNBuffer, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNExtra, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNConfigure, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.lblVideoEncoding, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.numMaxBitrate2, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNFPS, 0);

            this.grpAudioEncoding.Location = new System.Drawing.Point(78, 274);
            this.grpAudioEncoding.Margin = new System.Windows.Forms.Padding(4);
            this.grpAudioEncoding.Padding = new System.Windows.Forms.Padding(4);
            this.grpAudioEncoding.Size = new System.Drawing.Size(519, 48);

            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(3, 11);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBox1.Size = new System.Drawing.Size(66, 67);

            this.lnkSignUpHere.LinkArea = new System.Windows.Forms.LinkArea(0, 32);
            this.lnkSignUpHere.Location = new System.Drawing.Point(75, 460);
            this.lnkSignUpHere.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lnkSignUpHere.Size = new System.Drawing.Size(176, 13);
            this.lnkSignUpHere.TabIndex = 10;
            this.lnkSignUpHere.Tag = "https://signup.example/ivs-getstarted";
            this.lnkSignUpHere.Text = "No Amazon account? Sign up here.";

            this.pnlBwTest.Location = new System.Drawing.Point(424, 43);
            this.pnlBwTest.TabIndex = 4;

            this.txtnumBitrate.Margin = new System.Windows.Forms.Padding(4);
            this.txtnumBitrate.TabIndex = 3;

            this.cboMode.Margin = new System.Windows.Forms.Padding(2);
            this.cboMode.TabIndex = 5;

            this.lblQMode.TabIndex = 4;

            this.cboAudioCodec.Margin = new System.Windows.Forms.Padding(2);
            this.cboAudioBitrate.Margin = new System.Windows.Forms.Padding(2);
            this.cboAudioFormat.Margin = new System.Windows.Forms.Padding(2);

            this.pnlMainBorder.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pnlMainBorder.Location = new System.Drawing.Point(75, 12);
            this.pnlMainBorder.Margin = new System.Windows.Forms.Padding(4);
            this.pnlMainBorder.Size = new System.Drawing.Size(525, 367);
            this.pnlMainBorder.TabIndex = 0;

            this.lblNVQuality.BackColor = System.Drawing.Color.Transparent;
            this.lblVStrictCBR.BackColor = System.Drawing.Color.Transparent;
            this.lblChannel.TabIndex = 0;

            this.lblVersion.Location = new System.Drawing.Point(488, 383);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);

            this.lblNVExtra.BackColor = System.Drawing.Color.Transparent;
            this.lblNVBuffer.BackColor = System.Drawing.Color.Transparent;
            this.lblNVResolution.BackColor = System.Drawing.Color.Transparent;
            this.lblNVPreset.BackColor = System.Drawing.Color.Transparent;
            this.lblNVKeyint.BackColor = System.Drawing.Color.Transparent;

            this.cboCodec1.SelectedIndexChanged += new System.EventHandler(this.cboCodec1_SelectedIndexChanged);

            this.flpStreamDelay.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpStreamDelay.Location = new System.Drawing.Point(72, 427);
            this.flpStreamDelay.Margin = new System.Windows.Forms.Padding(4);
            this.flpStreamDelay.Size = new System.Drawing.Size(226, 20);

            this.numStreamDelay.Maximum = new decimal(new int[] { 1999, 0, 0, 0 });

            this.lblNVFPS.BackColor = System.Drawing.Color.Transparent;

            this.grpNetworkConnection.Location = new System.Drawing.Point(78, 328);
            this.grpNetworkConnection.Margin = new System.Windows.Forms.Padding(4);
            this.grpNetworkConnection.Padding = new System.Windows.Forms.Padding(4);
            this.grpNetworkConnection.Size = new System.Drawing.Size(519, 47);

            this.cboAdapter.Margin = new System.Windows.Forms.Padding(2);

            this.btnDeleteChannel.Location = new System.Drawing.Point(75, 487);
            this.btnDeleteChannel.Margin = new System.Windows.Forms.Padding(2);
            this.btnDeleteChannel.TabIndex = 11;

            this.flpMultitrack.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpMultitrack.Location = new System.Drawing.Point(93, 406);
            this.flpMultitrack.Size = new System.Drawing.Size(319, 17);

            this.lblStreamKey.BackColor = System.Drawing.Color.Black;
            this.lblStreamKey.ForeColor = System.Drawing.Color.White;
            this.lblStreamKey.Location = new System.Drawing.Point(5, 20);
            this.lblStreamKey.Name = "lblStreamKey";
            this.lblStreamKey.Size = new System.Drawing.Size(77, 20);
            this.lblStreamKey.TabIndex = 0;
            this.lblStreamKey.Text = "Stream Key:";
            this.lblStreamKey.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.txtStreamKey.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtStreamKey.BackColor = System.Drawing.SystemColors.Window;
            this.txtStreamKey.Location = new System.Drawing.Point(83, 20);
            this.txtStreamKey.Margin = new System.Windows.Forms.Padding(4);
            this.txtStreamKey.Name = "txtStreamKey";
            this.txtStreamKey.PasswordChar = '\0';
            this.txtStreamKey.ReadOnly = false;
            this.txtStreamKey.Size = new System.Drawing.Size(432, 20);
            this.txtStreamKey.TabIndex = 1;

            this.chkMultitrackVideo.AutoSize = true;
            this.chkMultitrackVideo.BackColor = System.Drawing.Color.Transparent;
            this.chkMultitrackVideo.ForeColor = System.Drawing.Color.White;
            this.chkMultitrackVideo.Location = new System.Drawing.Point(0, 0);
            this.chkMultitrackVideo.Margin = new System.Windows.Forms.Padding(0);
            this.chkMultitrackVideo.Name = "chkMultitrackVideo";
            this.chkMultitrackVideo.Size = new System.Drawing.Size(138, 17);
            this.chkMultitrackVideo.TabIndex = 7;
            this.chkMultitrackVideo.Text = "Enable Multitrack Video";
            this.chkMultitrackVideo.UseVisualStyleBackColor = false;
            this.chkMultitrackVideo.CheckedChanged += new System.EventHandler(this.chkMultitrackVideo_CheckedChanged);

            this.chkMaximumBitrateAuto.AutoSize = true;
            this.chkMaximumBitrateAuto.BackColor = System.Drawing.Color.Transparent;
            this.chkMaximumBitrateAuto.ForeColor = System.Drawing.Color.White;
            this.chkMaximumBitrateAuto.Location = new System.Drawing.Point(160, 4);
            this.chkMaximumBitrateAuto.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.chkMaximumBitrateAuto.Name = "chkMaximumBitrateAuto";
            this.chkMaximumBitrateAuto.Size = new System.Drawing.Size(48, 17);
            this.chkMaximumBitrateAuto.TabIndex = 1;
            this.chkMaximumBitrateAuto.Text = "Auto";
            this.chkMaximumBitrateAuto.UseVisualStyleBackColor = false;
            this.chkMaximumBitrateAuto.CheckedChanged += new System.EventHandler(this.chkMaximumBitrateAuto_CheckedChanged);

            this.flpMaximumBitrate.AutoSize = true;
            this.flpMaximumBitrate.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpMaximumBitrate.Controls.Add(this.lblMaximumBitrate);
            this.flpMaximumBitrate.Controls.Add(this.chkMaximumBitrateAuto);
            this.flpMaximumBitrate.Controls.Add(this.numMaximumBitrate);
            this.flpMaximumBitrate.Controls.Add(this.lblMaximumBitrateUnit);
            this.flpMaximumBitrate.Location = new System.Drawing.Point(21, 96);
            this.flpMaximumBitrate.Name = "flpMaximumBitrate";
            this.flpMaximumBitrate.Size = new System.Drawing.Size(325, 26);
            this.flpMaximumBitrate.TabIndex = 8;

            this.lblMaximumBitrate.AutoSize = true;
            this.lblMaximumBitrate.BackColor = System.Drawing.Color.Transparent;
            this.lblMaximumBitrate.ForeColor = System.Drawing.Color.White;
            this.lblMaximumBitrate.Location = new System.Drawing.Point(3, 5);
            this.lblMaximumBitrate.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
            this.lblMaximumBitrate.Name = "lblMaximumBitrate";
            this.lblMaximumBitrate.Size = new System.Drawing.Size(151, 13);
            this.lblMaximumBitrate.TabIndex = 0;
            this.lblMaximumBitrate.Text = "Maximum streaming bandwidth";

            this.numMaximumBitrate.Location = new System.Drawing.Point(214, 3);
            this.numMaximumBitrate.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.numMaximumBitrate.Name = "numMaximumBitrate";
            this.numMaximumBitrate.Size = new System.Drawing.Size(72, 20);
            this.numMaximumBitrate.TabIndex = 2;

            this.lblMaximumBitrateUnit.AutoSize = true;
            this.lblMaximumBitrateUnit.BackColor = System.Drawing.Color.Transparent;
            this.lblMaximumBitrateUnit.ForeColor = System.Drawing.Color.White;
            this.lblMaximumBitrateUnit.Location = new System.Drawing.Point(292, 5);
            this.lblMaximumBitrateUnit.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
            this.lblMaximumBitrateUnit.Name = "lblMaximumBitrateUnit";
            this.lblMaximumBitrateUnit.Size = new System.Drawing.Size(30, 13);
            this.lblMaximumBitrateUnit.TabIndex = 3;
            this.lblMaximumBitrateUnit.Text = "kbps";

            this.flpReservedEncoderSessions.AutoSize = true;
            this.flpReservedEncoderSessions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpReservedEncoderSessions.Controls.Add(this.lblReservedEncoderSessions);
            this.flpReservedEncoderSessions.Controls.Add(this.chkReservedEncoderSessionsAuto);
            this.flpReservedEncoderSessions.Controls.Add(this.numReservedEncoderSessions);
            this.flpReservedEncoderSessions.Location = new System.Drawing.Point(21, 123);
            this.flpReservedEncoderSessions.Name = "flpReservedEncoderSessions";
            this.flpReservedEncoderSessions.Size = new System.Drawing.Size(226, 26);
            this.flpReservedEncoderSessions.TabIndex = 9;

            this.lblReservedEncoderSessions.AutoSize = true;
            this.lblReservedEncoderSessions.BackColor = System.Drawing.Color.Transparent;
            this.lblReservedEncoderSessions.ForeColor = System.Drawing.Color.White;
            this.lblReservedEncoderSessions.Location = new System.Drawing.Point(3, 5);
            this.lblReservedEncoderSessions.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
            this.lblReservedEncoderSessions.Name = "lblReservedEncoderSessions";
            this.lblReservedEncoderSessions.Size = new System.Drawing.Size(112, 13);
            this.lblReservedEncoderSessions.TabIndex = 0;
            this.lblReservedEncoderSessions.Text = "Maximum video tracks";

            this.chkReservedEncoderSessionsAuto.AutoSize = true;
            this.chkReservedEncoderSessionsAuto.BackColor = System.Drawing.Color.Transparent;
            this.chkReservedEncoderSessionsAuto.ForeColor = System.Drawing.Color.White;
            this.chkReservedEncoderSessionsAuto.Location = new System.Drawing.Point(121, 4);
            this.chkReservedEncoderSessionsAuto.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.chkReservedEncoderSessionsAuto.Name = "chkReservedEncoderSessionsAuto";
            this.chkReservedEncoderSessionsAuto.Size = new System.Drawing.Size(48, 17);
            this.chkReservedEncoderSessionsAuto.TabIndex = 1;
            this.chkReservedEncoderSessionsAuto.Text = "Auto";
            this.chkReservedEncoderSessionsAuto.UseVisualStyleBackColor = false;
            this.chkReservedEncoderSessionsAuto.CheckedChanged += new System.EventHandler(this.chkReservedEncoderSessionsAuto_CheckedChanged);

            this.numReservedEncoderSessions.Location = new System.Drawing.Point(175, 3);
            this.numReservedEncoderSessions.Name = "numReservedEncoderSessions";
            this.numReservedEncoderSessions.Size = new System.Drawing.Size(48, 20);
            this.numReservedEncoderSessions.TabIndex = 2;

            this.pnlMultitrackVideo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlMultitrackVideo.Location = new System.Drawing.Point(5, 70);
            this.pnlMultitrackVideo.Name = "pnlMultitrackVideo";
            this.pnlMultitrackVideo.Size = new System.Drawing.Size(511, 82);
            this.pnlMultitrackVideo.TabIndex = 50;

            this.flpMultitrackVideo.AutoSize = true;
            this.flpMultitrackVideo.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpMultitrackVideo.Controls.Add(this.chkMultitrackVideo);
            this.flpMultitrackVideo.Location = new System.Drawing.Point(8, 78);
            this.flpMultitrackVideo.Name = "flpMultitrackVideo";
            this.flpMultitrackVideo.Size = new System.Drawing.Size(138, 17);
            this.flpMultitrackVideo.TabIndex = 6;

            this.btnTestBW.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnTestBW.ForeColor = System.Drawing.Color.White;
            this.btnTestBW.Location = new System.Drawing.Point(422, 73);
            this.btnTestBW.Name = "btnTestBW";
            this.btnTestBW.Size = new System.Drawing.Size(95, 23);
            this.btnTestBW.TabIndex = 5;
            this.btnTestBW.Text = "Test bandwidth";
            this.btnTestBW.UseVisualStyleBackColor = false;
            this.btnTestBW.Click += new System.EventHandler(this.btnTestBW_Click);

            this.cboIngestServer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cboIngestServer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboIngestServer.FormattingEnabled = true;
            this.cboIngestServer.Location = new System.Drawing.Point(75, 73);
            this.cboIngestServer.MaxDropDownItems = 20;
            this.cboIngestServer.Name = "cboIngestServer";
            this.cboIngestServer.Size = new System.Drawing.Size(345, 21);
            this.cboIngestServer.TabIndex = 4;

            this.flpServiceType.AutoSize = true;
            this.flpServiceType.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpServiceType.Controls.Add(this.rbRtmp);
            this.flpServiceType.Controls.Add(this.rbSrt);
            this.flpServiceType.Location = new System.Drawing.Point(75, 23);
            this.flpServiceType.Margin = new System.Windows.Forms.Padding(0);
            this.flpServiceType.Name = "flpServiceType";
            this.flpServiceType.Size = new System.Drawing.Size(160, 23);
            this.flpServiceType.TabIndex = 1;

            this.rbRtmp.AutoSize = true;
            this.rbRtmp.Checked = true;
            this.rbRtmp.Location = new System.Drawing.Point(3, 3);
            this.rbRtmp.Name = "rbRtmp";
            this.rbRtmp.Padding = new System.Windows.Forms.Padding(0, 0, 20, 0);
            this.rbRtmp.Size = new System.Drawing.Size(76, 17);
            this.rbRtmp.TabIndex = 0;
            this.rbRtmp.TabStop = true;
            this.rbRtmp.Text = "RTMP";
            this.rbRtmp.UseVisualStyleBackColor = true;
            this.rbRtmp.CheckedChanged += new System.EventHandler(this.rbRtmp_CheckedChanged);

            this.rbSrt.AutoSize = true;
            this.rbSrt.Location = new System.Drawing.Point(85, 3);
            this.rbSrt.Name = "rbSrt";
            this.rbSrt.Padding = new System.Windows.Forms.Padding(0, 0, 25, 0);
            this.rbSrt.Size = new System.Drawing.Size(72, 17);
            this.rbSrt.TabIndex = 1;
            this.rbSrt.Text = "SRT";
            this.rbSrt.UseVisualStyleBackColor = true;
            this.rbSrt.CheckedChanged += new System.EventHandler(this.rbRtmp_CheckedChanged);

            this.lblServiceType.BackColor = System.Drawing.Color.Black;
            this.lblServiceType.ForeColor = System.Drawing.Color.White;
            this.lblServiceType.Location = new System.Drawing.Point(1, 23);
            this.lblServiceType.Name = "lblServiceType";
            this.lblServiceType.Size = new System.Drawing.Size(74, 20);
            this.lblServiceType.TabIndex = 0;
            this.lblServiceType.Text = "Service Type:";
            this.lblServiceType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(616, 521);
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Props";
            this.SignUpLinkText = "No Amazon account? Sign up here.";
            this.SignUpLinkUrl = "https://signup.example/ivs-getstarted";
            this.Text = "JalroFen Properties";
            this.grpChannelCustom.ResumeLayout(false);
            this.grpChannelCustom.PerformLayout();
            this.grpChannel.ResumeLayout(false);
            this.grpChannel.PerformLayout();
            this.grpVideoEncoding.ResumeLayout(false);
            this.grpVideoEncoding.PerformLayout();
            this.grpAudioEncoding.ResumeLayout(false);
            this.grpAudioEncoding.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlBwTest.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate)).EndInit();
            this.pnlNConfigure.ResumeLayout(false);
            this.pnlNExtra.ResumeLayout(false);
            this.pnlNExtra.PerformLayout();
            this.pnlNBuffer.ResumeLayout(false);
            this.pnlNBuffer.PerformLayout();
            this.pnlNResolution.ResumeLayout(false);
            this.pnlNResolution.PerformLayout();
            this.pnlNPreset.ResumeLayout(false);
            this.pnlNPreset.PerformLayout();
            this.pnlNMaxKeyint.ResumeLayout(false);
            this.pnlNMaxKeyint.PerformLayout();
            this.pnlNQuality.ResumeLayout(false);
            this.pnlNQuality.PerformLayout();
            this.pnlStrictCBR.ResumeLayout(false);
            this.pnlStrictCBR.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate2)).EndInit();
            this.flpStreamDelay.ResumeLayout(false);
            this.flpStreamDelay.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numStreamDelay)).EndInit();
            this.pnlNFPS.ResumeLayout(false);
            this.pnlNFPS.PerformLayout();
            this.grpNetworkConnection.ResumeLayout(false);
            this.grpNetworkConnection.PerformLayout();
            this.flpMultitrack.ResumeLayout(false);
            this.flpMultitrack.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbMultitrack)).EndInit();
            this.flpMaximumBitrate.ResumeLayout(false);
            this.flpMaximumBitrate.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaximumBitrate)).EndInit();
            this.flpReservedEncoderSessions.ResumeLayout(false);
            this.flpReservedEncoderSessions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numReservedEncoderSessions)).EndInit();
            this.flpMultitrackVideo.ResumeLayout(false);
            this.flpMultitrackVideo.PerformLayout();
            this.flpServiceType.ResumeLayout(false);
            this.flpServiceType.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
