/*
 * Serves as a Windows Forms base dialog for editing a streaming Channel: it builds the video codec
 * list from software and host-reported hardware encoders, builds audio codec, format and bitrate
 * lists from XML config or built-in tables, and normalises a Channel's codec, preset and audio
 * settings so they fit what is available. Channel, cboCodec, vCodecs and several lazily cached
 * tables (defaults, audio formats, bitrates, resolutions) are shared by nearly every method, so
 * Host and Channel must be set before InitializeCodecs, FixChannelSettings or the list-filling
 * helpers run. OnLoad applies defaults, localisation and layout tweaks in that order. The class
 * also persists per-profile data through the host, launches bandwidth tests, checks TCP port 443
 * through the host and writes a bandwidth-test log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Resources;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

using Newtonsoft.Json;
using RCM;
using BriviRa.Quamelix.AddinFramework.Classes;
using BriviRa.Quamelix.AddinFramework.OAuthUtils;
using QuameLix.ControlLibrary;
using QuameLix.Localization.Localize;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace BriviRa.Quamelix.AddinFramework
{
    public class ChannelProps : Form, IChannelProps
    {
        /// <summary>
        /// Video codec table behind the codec combo box: the key is a codec key, optionally
        /// followed by "|" and a device id such as "libh264nvext|0", and the value is the text
        /// shown to the user. Its order is also the combo's item order, which selectSpecificCodec
        /// and the custom-preset helpers depend on.
        /// </summary>
        [Obsolete("Use VideoCodecs instead")]
        protected Dictionary<string, string> vCodecs;
        /// <summary>
        /// Created in the constructor before InitializeComponent, so it exists even for subclasses
        /// that never add it to their layout; all codec flags below read its selection.
        /// </summary>
        protected ComboBox cboCodec;
        protected string _codec;
        protected bool _adaptiveBr;
        protected bool _twopass;
        protected bool _lookahead;
        protected bool _spatialaq;
        protected bool _temporalaq;
        protected decimal _bufferVal;
        /// <summary>
        /// Placeholder written to _quality when a constant-bitrate mode makes the quality value
        /// meaningless.
        /// </summary>
        protected const string NotSet = "Not set";
        /// <summary>
        /// Lazily computed by DefaultVCodec; it becomes "" once computed with no recommended
        /// encoder, so the host is queried only once.
        /// </summary>
        private string defaultVCodec;
        private Channel _channel;
        protected bool _changed;
        private bool useDefaultStageResolution;
        private bool useDefaultStageFPS;
        /// <summary>
        /// Integer audio-format id to label table, built on first use by AudioFormats.
        /// </summary>
        private Dictionary<int, string> _formats;
        /// <summary>
        /// Audio formats keyed "format|codec1,codec2", loaded from config or from a built-in
        /// fallback by AudioFormatsEx.
        /// </summary>
        private Dictionary<string, string> _formatsEx;
        /// <summary>
        /// Audio-format id to allowed bitrates (bits per second), sorted ascending once loaded.
        /// </summary>
        private Dictionary<int, int[]> _abitrates;
        private Channel _channelDefaults;
        private Channel _channelDefaults2;
        private List<KeyValuePair<string, string>> _presetList;
        /// <summary>
        /// Static, so the external probe behind HasWin7Aac runs at most once per AppDomain and its
        /// answer is shared by every dialog instance.
        /// </summary>
        private static bool? _hasWin7Aac;
        private Dictionary<string, string> _audioCodecs;
        protected IAuth _oAuth;
        /// <summary>
        /// Divisor for turning bits per second into kilobits.
        /// </summary>
        protected const float KbitDiv = 1000f;
        protected cRCM _cRcm;
        protected ToolTip TooltipControl;
        private List<ResourceManager> _resMgrs;
        protected ResourceManager _resourceManager;
        protected const int Rtmp2Ch = 1;
        /// <summary>
        /// Format string in the "rate in Hz/channels" shape that FixAudioFormat produces; used
        /// whenever a channel is forced to Speex.
        /// </summary>
        public const string SpeexAudioFormat = "16000/1";
        public const string Aac = "aac";
        /// <summary>
        /// Audio bitrate captured in OnBeforeFixChannelSettings, before audio normalisation snaps
        /// it; OnAfterFixChannelSettings uses it to restore a 192000 bit/s choice.
        /// </summary>
        private int abr;
        /// <summary>
        /// Set when a new channel is created or a pre-installed one is assigned; it later decides
        /// whether the widgets offer is shown on save.
        /// </summary>
        protected bool isAdding;
        protected bool isEditing;
        protected ServicePropertiesList _serviceProfiles;
        private PictureBox _loadingIndicator;
        private WaitCursor _waitCursor;
        private ComboBox _cboMode;
        private Label _lblNMaxBitrate;
        /// <summary>
        /// Gates the verbose debug-view traces in this class.
        /// </summary>
        protected internal bool devDebug;
        protected internal bool pvDebug;
        private string _className;
        protected string _bwtLogFile;
        private StreamWriter _logwriter;
        public static string ServiceName;
        public static string MenuName;
        public static Bitmap ServiceIcon;
        /// <summary>
        /// Records that the one-time width nudge in OnShown has been applied; later shows re-skin
        /// instead.
        /// </summary>
        private bool _wrkapplied;
        private bool? supportsSegDur;
        private int? fileSegmentType;
        private ulong? fileSegmentValue;
        /// <summary>
        /// Raised while cboCodec's DataSource is being replaced in InitializeCodecs and then
        /// restored to its previous value, so the selection changes caused by rebinding can be told
        /// apart from user changes.
        /// </summary>
        protected internal bool isDataBindingCodecList;
        private bool? dontShowWidgetsOffer;
        private BaseForm2 bs2;
        private List<KeyValuePair<string, string>> aspectModeList;
        /// <summary>
        /// Per-codec custom extra parameters, indexed in parallel with cboCodec's items.
        /// </summary>
        protected string[] _customPreset;
        protected bool _averAllowed = false;
        protected bool _av1Allowed = false;
        protected bool _av1NVAllowed = false;
        protected bool _qsAllowed = false;
        protected bool _vceAllowed = false;
        protected bool _nvAllowed = false;
        protected string _cbrmode = "";
        protected string _keyint = "";
        protected string _preset = "";
        protected string _quality = "";
        protected decimal _gopsec = -1m;
        protected decimal _bframes = 2m;
        /// <summary>
        /// Culture name used as the base name of the first file-based ResourceManager.
        /// </summary>
        protected string ResourceName = Localizer.Culture;
        /// <summary>
        /// Maps each original label to the button that replaced it in AdjustForBwTestButtonsEtc;
        /// used to mirror text changes and to unhook handlers on dispose.
        /// </summary>
        private Dictionary<Label, Button> swapped = new Dictionary<Label, Button>();
        /// <summary>
        /// Resolution lists cached per codec combo value by SupportedResolutions.
        /// </summary>
        private Dictionary<string, ResolutionList> supportedResolutions = new Dictionary<string, ResolutionList>();
        protected int portCheckTimeout = 1000;
        private int? maxAllowedResHeight;
        private int? maxAllowedResWidth;
        /// <summary>
        /// Profile id under which the custom extra parameters were last read or written, either the
        /// base ProfileId or ProfileId plus the channel name.
        /// </summary>
        private string currentProfileId;

        /// <summary>
        /// VideoCodecs is reset through its setter, which is ignored in the designer, and the
        /// designer check returns before the type name is cached and the skin is applied, because
        /// the skinner needs a real window handle.
        /// </summary>
        internal ChannelProps()
        {
            cboCodec = new ComboBox();
            InitializeComponent();
            VideoCodecs = null;
            HideFramerateSetting = true;
            HideResolutionSetting = false;
            if (IsDesignerHosted) return;
            _className = GetType().Name;
            ApplyTheme();
        }

        /// <summary>
        /// Chains to the parameterless constructor; only the wizard flag is taken from args, and a
        /// null args leaves isAdding false.
        /// </summary>
        internal ChannelProps(ChannelPropsArgs args)
            : this()
        {
            if (args != null)
                isAdding = args.ShowWizardOnLoad;
        }

        /// <summary>
        /// Virtual bitrate limits, probably kbit/s given the "1000k" defaults, that subclasses can
        /// override per service.
        /// </summary>
        protected virtual int DefaultMaxBitrate { get; set; } = 51000;
        protected virtual int DefaultHighestBitrate { get; set; } = 20000;
        protected virtual int DefaultMinBitrate { get; set; } = 200;

        [Browsable(false)]
        public Dictionary<string, string> VideoCodecs
        {
            get
            {
                // Lazy: the first read outside the designer builds the table from the host's
                // encoders, so Host must already be set.
                if (vCodecs == null && !IsDesignerHosted) InitializeCodecsInt();
                return vCodecs;
            }
            set
            {
                if (!IsDesignerHosted)
                    vCodecs = value;
            }
        }

        /// <summary>
        /// Audio codec keys and two AppDomain-wide switches for the 64-bit codec variants.
        /// </summary>
        public class CodecKeys
        {
            public static bool Use64bitCodecs
            {
                get
                {
                    // The AppDomain slot may hold any object; its string form is parsed, and a
                    // missing or unparseable value leaves the result false.
                    object data = AppDomain.CurrentDomain.GetData("Use64bitCodecs");
                    bool ret = false;
                    if (data != null)
                        bool.TryParse(data.ToString(), out ret);

                    return ret;
                }
            }

            public static bool Use64bitHwCodecs
            {
                get
                {
                    object data = AppDomain.CurrentDomain.GetData("Use64bitHwCodecs");
                    bool ret = false;
                    if (data != null)
                        bool.TryParse(data.ToString(), out ret);

                    return ret;
                }
            }

            /// <summary>
            /// The text after "&amp;" is part of the key itself, so keys are compared whole or by
            /// substring, never split.
            /// </summary>
            public const string AacLc = "libfaacext&profile:aac_low";
            public const string AacLc64 = "libfaacext64&profile:aac_low";
            public const string Mp3 = "libmp3lame";
            public const string Speex = "libspeexext";
            public const string Speex64 = "libspeexext64";
            public const string AacW7 = "libw7aac";
            public const string Opus = "libopus";

        }

        /// <summary>
        /// Convenience overload that always rebuilds the codec table.
        /// </summary>
        public void InitializeCodecs()
        {
            InitializeCodecs(true);
        }

        /// <summary>
        /// Rebuilds the codec list, binds it to cboCodec, selects the entry matching Channel.VCodec
        /// (falling back to the first entry and default codec commands), selects the exact device
        /// entry from CodecCommands and installs the owner-draw handlers. Channel and
        /// Channel.VCodec must be non-null, since StartsWith is called on it.
        /// </summary>
        public void InitializeCodecs(bool reInit)
        {
            // Snapshot taken before the table is rebuilt; it only feeds the free-text fallback
            // when no list entry ends up selected.
            var videoCodec = Channel.VCodec;
            cboCodec.Enabled = false;

            // All hardware-encoder permission flags share one answer: true only when the host
            // property is exactly "1".
            _averAllowed = _av1NVAllowed = _av1Allowed = _qsAllowed = _vceAllowed = _nvAllowed =
                Host.GetProperty("subscription:EnableHWEncoders") == "1";

            InitializeCodecsInt(reInit);

            // An empty combo text means nothing has been shown yet, so the fallback text becomes
            // the default codec.
            if (string.IsNullOrEmpty(cboCodec.Text))
                videoCodec = DefaultCodec;

            // Any stored codec containing "264" is shown as "x264" in the free-text fallback.
            if (videoCodec != null && videoCodec.Contains("264"))
                videoCodec = "x264";

            var dict = VideoCodecs;
            // The previous flag value is saved and restored rather than cleared, so a nested call
            // does not lower a flag set by a caller.
            var obic = isDataBindingCodecList;
            isDataBindingCodecList = true;
            cboCodec.BeginUpdate();
            cboCodec.DataSource = new BindingSource {DataSource = dict};
            cboCodec.ValueMember = "Key";
            cboCodec.DisplayMember = "Value";
            cboCodec.EndUpdate();
            isDataBindingCodecList = obic;

            // First table key that Channel.VCodec starts with, so "libh264nvext" picks the first
            // "libh264nvext|…" device entry. The extra clauses map stored codec names onto list
            // keys of the same family even when they differ; for example a stored "libh264qs2ext"
            // matches the key "libh264qsext", and "libh264vce2ext" matches "libh264vceext".
            var chosen = dict.FirstOrDefault(kvp => Channel.VCodec.StartsWith(kvp.Key) || (Channel.VCodec.StartsWith("libav1qs2ext") && kvp.Key.StartsWith("libav1qs2ext")) || (Channel.VCodec.StartsWith("libav1nvext") && kvp.Key.StartsWith("libav1nvext")) || (Channel.VCodec.StartsWith("libav1vce2ext") && kvp.Key.StartsWith("libav1vce2ext")) || (Channel.VCodec.StartsWith("libh264qs2ext") && kvp.Key.StartsWith("libh264qsext")) || (Channel.VCodec.StartsWith("libh264qsext") && kvp.Key.StartsWith("libh264qsext")) || (Channel.VCodec.StartsWith("libhevcqs2ext") && kvp.Key.StartsWith("libhevcqs2ext")) || (Channel.VCodec.StartsWith("libh264vceext") && kvp.Key.StartsWith("libh264vceext")) || (Channel.VCodec.StartsWith("libh264vce2ext") && kvp.Key.StartsWith("libh264vceext")) || (Channel.VCodec.StartsWith("libhevcvce2ext") && kvp.Key.StartsWith("libhevcvce2ext")) || (Channel.VCodec.StartsWith("libh264nvext") && kvp.Key.StartsWith("libh264nvext")) || (Channel.VCodec.StartsWith("libhevcnvext") && kvp.Key.StartsWith("libhevcnvext")) || (Channel.VCodec.StartsWith("libh264aver") && kvp.Key.StartsWith("libh264aver")));
            // A default KeyValuePair has a null key, so this detects "no match"; the channel is
            // then reset to the first listed codec with the default codec commands.
            if (string.IsNullOrEmpty(chosen.Key))
            {
                chosen = dict.FirstOrDefault();
                Channel.VCodec = chosen.Key;
                Channel.CodecCommands = ChannelDefaults2.CodecCommands;
            }

            cboCodec.SelectedValue = chosen.Key;
            // The family match above may have landed on the first device of a family; this
            // re-selects the device named in CodecCommands.
            SetCodecCommandsToUi();
            if (cboCodec.SelectedIndex<0)
                cboCodec.Text = videoCodec;
            // A single-entry list stays disabled because there is nothing to choose.
            cboCodec.Enabled = cboCodec.Items.Count > 1;

            cboCodec.DrawMode = DrawMode.OwnerDrawFixed;
            // Removing before adding keeps exactly one subscription no matter how often
            // InitializeCodecs runs.
            cboCodec.DrawItem -= PresetComboBox_DrawItem;
            cboCodec.DrawItem += PresetComboBox_DrawItem;
            cboCodec.DropDownClosed -= PresetComboBox_DropDownClosed;
            cboCodec.DropDownClosed += PresetComboBox_DropDownClosed;
        }

        /// <summary>
        /// Chooses which CodecCommands parameter names the device for the channel's encoder family:
        /// "name" for libh264aver, "ADAPTERID" for the other hardware families. Software codecs
        /// leave the selection unchanged.
        /// </summary>
        private void SetCodecCommandsToUi()
        {
            if (Channel.VCodec.StartsWith("libh264aver"))
                selectSpecificCodec("name", "libh264aver");
            else if (Channel.VCodec.StartsWith("libh264nvext"))
                selectSpecificCodec("ADAPTERID", "libh264nvext");
            else if (Channel.VCodec.StartsWith("libhevcnvext"))
                selectSpecificCodec("ADAPTERID", "libhevcnvext");
            else if (Channel.VCodec.StartsWith("libav1qs2ext"))
                selectSpecificCodec("ADAPTERID", "libav1qs2ext");
            else if (Channel.VCodec.StartsWith("libh264qsext"))
                selectSpecificCodec("ADAPTERID", "libh264qsext");
            else if (Channel.VCodec.StartsWith("libhevcqs2ext"))
                selectSpecificCodec("ADAPTERID", "libhevcqs2ext");
            else if (Channel.VCodec.StartsWith("libav1nvext"))
                selectSpecificCodec("ADAPTERID", "libav1nvext");
            else if (Channel.VCodec.StartsWith("libh264vceext"))
                selectSpecificCodec("ADAPTERID", "libh264vceext");
            else if (Channel.VCodec.StartsWith("libhevcvce2ext"))
                selectSpecificCodec("ADAPTERID", "libhevcvce2ext");
            else if (Channel.VCodec.StartsWith("libav1vce2ext"))
                selectSpecificCodec("ADAPTERID", "libav1vce2ext");
        }

        /// <summary>
        /// Scans vCodecs from the last entry to the first, remembering each entry of the codecKey
        /// family, and stops early only on the exact "codecKey|device" key. Example: entries
        /// [libx264ext, libh264nvext|0, libh264nvext|1] with "&amp;ex:ADAPTERID:1" stops at index
        /// 2; with "&amp;ex:ADAPTERID:5" it ends on index 1, the family's first entry. With no
        /// family entry the current index is kept.
        /// </summary>
        private void selectSpecificCodec(string paramKey, string codecKey)
        {
            // Captures "&ex:KEY:value" up to the next "&"; Match.Value is "" when the parameter is
            // absent, so the exact-key comparison then tests against "codecKey|".
            var regEx = new Regex(string.Format("&ex:{0}:([^&]+)", paramKey), RegexOptions.IgnoreCase);
            var specificEncoder = regEx.Match(Channel.CodecCommands).Value;
            var ind = cboCodec.SelectedIndex;
            // Works only because cboCodec is bound to this same dictionary, so dictionary
            // positions equal combo item indexes.
            for (var i = vCodecs.Count - 1; i >= 0; i--)
            {
                var kvp = vCodecs.ElementAt(i);
                if (kvp.Key.StartsWith(codecKey))
                {
                    ind = i;
                    if (kvp.Key.Equals(codecKey + "|" + specificEncoder.Replace(string.Format("&ex:{0}:", paramKey), "")))
                    {
                        break;
                    }
                }
            }

            // Guards against a combo bound to fewer items than vCodecs.
            if (cboCodec.Items.Count > ind)
                cboCodec.SelectedIndex = ind;
        }

        /// <summary>
        /// Builds the table only when it is missing or when reInit is set. libx264ext is offered
        /// first, then the libh264aver devices, then each hardware family that the host reports.
        /// For a hardware family, each device "id:name" becomes the key "family|id" with the text
        /// "Family (name)", while a family with no device list becomes its bare key with the family
        /// name as text.
        /// </summary>
        private void InitializeCodecsInt(bool reInit = false)
        {
            if (vCodecs != null && !reInit)
                return;

            vCodecs = new Dictionary<string, string>();

            // key and value are shared locals captured by every lambda below, so each lambda
            // overwrites them before adding.
            string key = "libx264ext", value = "x264";
            if (OnBeforeAddEachVideoCodec(key, value))
                vCodecs.Add(key, value);

            // An empty device name gives the bare key, whose text is the family literal without "
            // Encoder"; any other name becomes a "libh264aver|name" key shown as the name itself.
            if (Host.IsHwEncoderAvailable("AVerMedia H.264 Encoder", out string[] deviceNames))
            {
                foreach (var deviceName in deviceNames)
                {
                    if (string.IsNullOrEmpty(deviceName))
                    {
                        key = "libh264aver";
                        value = "AVerMedia H.264 Encoder".Replace(" Encoder", "");
                    }
                    else
                    {
                        key = "libh264aver|" + deviceName;
                        value = deviceName;
                    }

                    // Dictionary.Add throws if the same key is produced twice, for example when
                    // two devices report the same id.
                    if (OnBeforeAddEachVideoCodec(key, value))
                        vCodecs.Add(key, value);
                }
            }

            // keyName equals the bare codec key only in doEncoderCheck's no-device branch, where
            // gpuName already holds the family name, so it is used as is; device entries get
            // "Family (gpu)".
            doEncoderCheck((keyName, gpuName) =>
            {
                key = keyName;
                if (!keyName.Equals("libav1qs2ext"))
                    value = string.Format("{0} ({1})", "Quick Sync AV1", gpuName);
                else
                    value = gpuName;
                if (OnBeforeAddEachVideoCodec(key, value))
                    vCodecs.Add(key, value);
            }, false, "Quick Sync AV1", "libav1qs2ext");

            doEncoderCheck((keyName, gpuName) =>
            {
                key = keyName;
                if (!keyName.Equals("libav1vce2ext"))
                    value = string.Format("{0} ({1})", "AMD VCE AV1", gpuName);
                else
                    value = gpuName;
                if (OnBeforeAddEachVideoCodec(key, value))
                    vCodecs.Add(key, value);
            }, false, "AMD VCE AV1", "libav1vce2ext");

            doEncoderCheck((keyName, gpuName) =>
            {
                key = keyName;
                if (!keyName.Equals("libav1nvext"))
                    value = string.Format("{0} ({1})", "NVENC AV1", gpuName);
                else
                    value = gpuName;
                if (OnBeforeAddEachVideoCodec(key, value))
                    vCodecs.Add(key, value);
            }, false, "NVENC AV1", "libav1nvext");

            doEncoderCheck((keyName, gpuName) =>
            {
                key = keyName;
                if (!keyName.Equals("libh264qsext"))
                    value = string.Format("{0} ({1})", "Quick Sync H.264", gpuName);
                else
                    value = gpuName;
                if (OnBeforeAddEachVideoCodec(key, value))
                    vCodecs.Add(key, value);
            }, false, "Quick Sync H.264", "libh264qsext");

            doEncoderCheck((keyName, gpuName) =>
            {
                key = keyName;
                if (!keyName.Equals("libhevcqs2ext"))
                    value = string.Format("{0} ({1})", "Quick Sync H.265", gpuName);
                else
                    value = gpuName;
                if (OnBeforeAddEachVideoCodec(key, value))
                    vCodecs.Add(key, value);
            }, false, "Quick Sync H.265", "libhevcqs2ext");

            doEncoderCheck((keyName, gpuName) =>
            {
                key = keyName;
                if (!keyName.Equals("libh264vceext"))
                    value = string.Format("{0} ({1})", "AMD VCE H.264", gpuName);
                else
                    value = gpuName;
                if (OnBeforeAddEachVideoCodec(key, value))
                    vCodecs.Add(key, value);
            }, false, "AMD VCE H.264", "libh264vceext");

            doEncoderCheck((keyName, gpuName) =>
            {
                key = keyName;
                if (!keyName.Equals("libhevcvce2ext"))
                    value = string.Format("{0} ({1})", "AMD VCE H.265", gpuName);
                else
                    value = gpuName;
                if (OnBeforeAddEachVideoCodec(key, value))
                    vCodecs.Add(key, value);
            }, false, "AMD VCE H.265", "libhevcvce2ext");

            doNvencEncoderCheck((keyName, gpuName) =>
            {
                key = keyName;
                if (!keyName.Equals("libh264nvext"))
                    value = string.Format("{0} ({1})", "NVENC H.264", gpuName);
                else
                    value = gpuName;
                if (OnBeforeAddEachVideoCodec(key, value))
                    vCodecs.Add(key, value);
            }, false);

            doEncoderCheck((keyName, gpuName) =>
            {
                key = keyName;
                if (!keyName.Equals("libhevcnvext"))
                    value = string.Format("{0} ({1})", "NVENC H.265", gpuName);
                else
                    value = gpuName;
                if (OnBeforeAddEachVideoCodec(key, value))
                    vCodecs.Add(key, value);
            }, false, "NVENC H.265", "libhevcnvext");

            // The first surviving key becomes DefaultCodec, which is libx264ext unless
            // OnBeforeAddEachVideoCodec rejected it; with an empty table it is null.
            DefaultCodec = vCodecs.Keys.FirstOrDefault();
        }

        /// <summary>
        /// Hook letting a subclass veto any video codec before it is added; returning false leaves
        /// it out of both the table and the combo.
        /// </summary>
        protected virtual internal bool OnBeforeAddEachVideoCodec(string key, string value)
        {
            return true;
        }

        /// <summary>
        /// Calls action once for each host-reported device. Each name is split at its first ":"
        /// into id and GPU name, giving the key "codecKey|id"; names without a colon, or with an
        /// empty part, are skipped. onlyOne stops after the first device used. With an empty device
        /// list the action gets the bare key and the family name. A null Host or an unavailable
        /// encoder adds nothing.
        /// </summary>
        private void doEncoderCheck(Action<string, string> action, bool onlyOne, string codecName, string codecKey)
        {
            if (Host != null && Host.IsHwEncoderAvailable(codecName, out string[] deviceNames))
            {
                if (deviceNames.Length > 0)
                {
                    foreach (var aDevName in deviceNames)
                    {
                        // Example: "1:GPU B" gives parts ["1", "GPU B"] and the key
                        // "libh264nvext|1"; splitting into at most 2 keeps any further colons
                        // inside the GPU name.
                        var parts = aDevName.Split(new[] {":"}, 2, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length == 2)
                        {
                            var aGpuName = parts[1];
                            var codKeyName = codecKey + "|" + parts[0];
                            action.Invoke(codKeyName, aGpuName);
                            if (onlyOne)
                                break;
                        }
                    }
                }
                else
                    action.Invoke(codecKey, codecName);
            }
        }

        /// <summary>
        /// Shortcut for the H.264 family whose key is libh264nvext, reused by DefaultVCodec.
        /// </summary>
        private void doNvencEncoderCheck(Action<string, string> action, bool onlyOne)
        {
            doEncoderCheck(action, onlyOne, "NVENC H.264", "libh264nvext");
        }

        /// <summary>
        /// Only the first reported device of the libh264nvext family is considered (onlyOne is
        /// true); if IsNvencCodecRecommended accepts it, its device key becomes the default video
        /// codec, which ChannelDefaults2 then copies into the defaults.
        /// </summary>
        protected string DefaultVCodec
        {
            get
            {
                if (defaultVCodec == null)
                {
                    doNvencEncoderCheck((keyName, gpuName) =>
                    {
                        if (IsNvencCodecRecommended(keyName, gpuName))
                            defaultVCodec = keyName;

                    }, true);
                }
                return defaultVCodec ?? (defaultVCodec = "");
            }
        }

        /// <summary>
        /// The bare "libh264nvext" key is never recommended, only device-suffixed keys such as
        /// "libh264nvext|0", and only when the GPU name matches the shared pattern in StaticClass.
        /// </summary>
        public bool IsNvencCodecRecommended(string keyName, string gpuName)
        {
            return !keyName.Equals("libh264nvext") && Regex.IsMatch(gpuName, StaticClass.NvencAsDefaultMatchRegex);
        }

        /// <summary>
        /// Display text of the selected pair, or the typed text when nothing is selected; the cast
        /// assumes every item is a KeyValuePair&lt;string,string&gt;, as InitializeCodecs binds
        /// them.
        /// </summary>
        protected string cboCodecText
        {
            get
            {
                object o = cboCodec.SelectedItem;
                return o != null ? ((KeyValuePair<string,string>)o).Value : cboCodec.Text;
            }
        }

        /// <summary>
        /// Selected codec key including any "|device" suffix; Convert.ToString turns a null
        /// selection into "".
        /// </summary>
        protected string cboCodecValue
        {
            get
            {
                return Convert.ToString(cboCodec.SelectedValue);
            }
            set
            {
                cboCodec.SelectedValue = value;
            }
        }

        /// <summary>
        /// Writes the selected codec into Channel.
        /// </summary>
        protected void SetCodecCommandsFromUi()
        {
            SetCodecCommandsFromUi(Channel);
        }

        /// <summary>
        /// Splits the selected value "codec|device", stores the bare codec in VCodec and records
        /// the device in CodecCommands under "name" (libh264aver) or "ADAPTERID" (other hardware
        /// families). Software codecs leave the channel untouched; a null channel means the
        /// dialog's own Channel.
        /// </summary>
        protected void SetCodecCommandsFromUi(Channel channel)
        {
            if (channel == null)
                channel = Channel;
            if (isHw)
            {
                var aCodec = Convert.ToString(cboCodec.SelectedValue).Split(new[] {'|'});
                channel.VCodec = aCodec[0];

                // A missing device part gives an empty name, so the parameter is written with no
                // value.
                var encName = aCodec.Length > 1 && !string.IsNullOrEmpty(aCodec[1]) ? aCodec[1] : "";
                SetHwEncoderNameToCodecCommands(channel, encName);
            }
            if (isNV || isQS2 || isQS2Hevc || isAV1 || isAV1NV || isNVHevc || isVCE2 || isVceHevc || isAV1AMD)
            {
                var aCodec = Convert.ToString(cboCodec.SelectedValue).Split(new[] { '|' });
                channel.VCodec = aCodec[0];
                var encName = aCodec.Length > 1 && !string.IsNullOrEmpty(aCodec[1]) ? aCodec[1] : "";
                SetHwEncoderNameToCodecCommands(channel, encName, "ADAPTERID");
            }
        }

        /// <summary>
        /// Records the device for the dialog's own channel under the "name" parameter.
        /// </summary>
        protected void SetHwEncoderNameToCodecCommands(string specificEncoder)
        {
            SetHwEncoderNameToCodecCommands(Channel, specificEncoder);
        }

        protected internal static void SetHwEncoderNameToCodecCommands(Channel channel, string specificEncoder)
        {
            SetHwEncoderNameToCodecCommands(channel, specificEncoder, "name");
        }

        /// <summary>
        /// Removes any existing "ex:KEY:value" entry (with its leading "&amp;", case-insensitive)
        /// and then appends a fresh one. Example: "ex:bitrate:500&amp;ex:ADAPTERID:0" with device
        /// "1" becomes "ex:bitrate:500&amp;ex:ADAPTERID:1". A null CodecCommands gives just
        /// "&amp;ex:ADAPTERID:1", since concatenating null with a string yields the string.
        /// </summary>
        protected internal static void SetHwEncoderNameToCodecCommands(Channel channel, string specificEncoder, string paramKey)
        {
            var regEx = new Regex(string.Format(@"(&?ex:{0}:[^&]+)", paramKey), RegexOptions.IgnoreCase);
            if (!string.IsNullOrEmpty(channel.CodecCommands) && regEx.IsMatch(channel.CodecCommands))
                channel.CodecCommands = regEx.Replace(channel.CodecCommands, "");

            channel.CodecCommands = channel.CodecCommands + string.Format("&ex:{0}:", paramKey) + specificEncoder;
        }

        /// <summary>
        /// Maps the selected display text, not the value, to a bare family key by looking for each
        /// family literal, most specific first. Text with no family literal, such as the software
        /// entry, maps to DefaultCodec. The literals are regex patterns, so "." matches any
        /// character.
        /// </summary>
        protected string vCodecKey
        {
            get
            {
                return
                    cboCodecText.Contains("AVerMedia H.264 Encoder") ? "libh264aver"
                    : Regex.IsMatch(cboCodecText, "NVENC AV1") ? "libav1nvext"
                    : Regex.IsMatch(cboCodecText, "Quick Sync AV1") ? "libav1qs2ext"
                    : Regex.IsMatch(cboCodecText, "AMD VCE AV1") ? "libav1vce2ext"
                    : Regex.IsMatch(cboCodecText, "Quick Sync H.264") ? "libh264qsext"
                    : Regex.IsMatch(cboCodecText, "Quick Sync H.265") ? "libhevcqs2ext"
                    : Regex.IsMatch(cboCodecText, "AMD VCE H.264") ? "libh264vceext"
                    : Regex.IsMatch(cboCodecText, "AMD VCE H.265") ? "libhevcvce2ext"
                    : Regex.IsMatch(cboCodecText, "NVENC H.264") ? "libh264nvext"
                    : Regex.IsMatch(cboCodecText, "NVENC H.265") ? "libhevcnvext"
                    : DefaultCodec;
            }
        }

        /// <summary>
        /// True for any libh264aver entry, bare or device-suffixed. An empty combo yields false
        /// rather than reading a selection.
        /// </summary>
        protected bool isHw
        {
            get
            {
                return cboCodec.Items.Count > 0 && Convert.ToString(cboCodec.SelectedValue).StartsWith("libh264aver");
            }
        }

        /// <summary>
        /// True when the selected key mentions the literal "C353" anywhere, which can only be a
        /// device-suffixed key.
        /// </summary>
        protected bool isHwC353
        {
            get
            {
                return cboCodec.Items.Count > 0 && Convert.ToString(cboCodec.SelectedValue).Contains("C353");
            }
        }

        /// <summary>
        /// This and the following flags come from the display-text mapping in vCodecKey, whereas
        /// isHw, isQS, isVCE and isNV read the selected key directly.
        /// </summary>
        protected bool isAV1
        {
            get
            {
                return vCodecKey != null && vCodecKey.Equals("libav1qs2ext");
            }
        }

        protected bool isAV1NV
        {
            get
            {
                return vCodecKey != null && vCodecKey.Equals("libav1nvext");
            }
        }

        /// <summary>
        /// Exact match only, so the device-suffixed keys built by doEncoderCheck ("libh264qsext|0")
        /// make this false; isQS2 covers those through the display text.
        /// </summary>
        protected bool isQS
        {
            get
            {
                return cboCodec.Items.Count > 0 && Convert.ToString(cboCodec.SelectedValue).Equals("libh264qsext");
            }
        }

        protected bool isQS2
        {
            get
            {
                // Broader form of isQS: also true when the display text maps to the libh264qsext
                // family.
                return isQS || (vCodecKey != null && vCodecKey.Contains("h264qs"));
            }
        }

        protected bool isQS2Hevc
        {
            get
            {
                return vCodecKey != null && vCodecKey.Equals("libhevcqs2ext");
            }
        }

        protected bool isVCE
        {
            get
            {
                return cboCodec.Items.Count > 0 && Convert.ToString(cboCodec.SelectedValue).Equals("libh264vceext");
            }
        }

        protected bool isVCE2
        {
            get
            {
                // Broader form of isVCE: also true when the display text maps to the libh264vceext
                // family.
                return isVCE || (vCodecKey != null && vCodecKey.Contains("h264vce"));
            }
        }

        protected bool isVceHevc
        {
            get
            {
                return vCodecKey != null && vCodecKey.Equals("libhevcvce2ext");
            }
        }

        protected bool isAV1AMD
        {
            get
            {
                return vCodecKey != null && vCodecKey.Equals("libav1vce2ext");
            }
        }

        protected bool isNV
        {
            get
            {
                // Prefix match, so both the bare key and every "libh264nvext|id" device entry
                // count.
                return cboCodec.Items.Count > 0 && Convert.ToString(cboCodec.SelectedValue).StartsWith("libh264nvext");
            }
        }

        protected bool isNV2
        {
            get
            {
                // Also true when only the display text maps to libh264nvext.
                return isNV || (vCodecKey != null && vCodecKey.Contains("h264nv"));
            }
        }

        protected bool isNVHevc
        {
            get
            {
                return vCodecKey != null && vCodecKey.Equals("libhevcnvext");
            }
        }

        /// <summary>
        /// Services whose names contain the LocalStreaming, CustomRTMP or LocalRecording literals,
        /// or the empty name, get the full preset list and keep their own rtmp_2ch setting; a null
        /// ServiceName throws.
        /// </summary>
        protected bool isAdvanced
        {
            get
            {
                return Channel.ServiceName.Contains("LocalStreaming") ||
                        Channel.ServiceName.Contains("CustomRTMP") ||
                        Channel.ServiceName.Contains("LocalRecording") ||
                        Channel.ServiceName.Equals("");
            }
        }

        /// <summary>
        /// Replaces preset with a default when it is not valid for the selected encoder and returns
        /// whether it did. The test is a substring check against the literal list, so "P6" passes
        /// for the P1–P7 list and "HQ" does not. "a || b || c &amp;&amp; d" groups as a || b || (c
        /// &amp;&amp; d), so only the H.264 case needs the SDK-12 flag. The replacement is the
        /// first preset saved in the defaults, else "P6", "DEFAULT" or "veryfast".
        /// </summary>
        protected bool GetDefaultPreset(ref string preset, Channel channelDefaults)
        {
            bool presetChanged = false;

            if (isNV || isAV1NV || isNV2 || isNVHevc)
            {
                if ((isNVHevc || isAV1NV || isNV2 && StaticClass.IsNVENCSDK12PresetAvail) &&
                     StaticClass.CanUseNVENC12Preset(Channel))
                {
                    // "|=" inside the condition both records the change and decides whether to
                    // replace; once true, presetChanged stays true.
                    if (presetChanged |= !("(P1,P1|P2,P2|P3,P3|P4,P4|P5,P5|P6,P6|P7,P7)".Contains(preset)))
                    {
                        preset = (channelDefaults.NVENCPresets == null || channelDefaults.NVENCPresets.Length == 0)
                            ? "P6"
                            : channelDefaults.NVENCPresets[0];
                    }
                }
                else
                {
                    // The older named-preset list is enforced only for the H.264 family (isNV2);
                    // other hardware families reaching this branch keep their preset.
                    if (presetChanged |= (isNV2 && !("(Default,DEFAULT|High Performance,HP|High Quality,HQ|Low Latency,LOW_LATENCY_DEFAULT|Low Latency High Performance,LOW_LATENCY_HP|Low Latency High Quality,LOW_LATENCY_HQ|Bluray,BD)".Contains(preset))))
                    {
                        preset = (channelDefaults.NVENCPresets == null || channelDefaults.NVENCPresets.Length == 0)
                            ? "DEFAULT"
                            : channelDefaults.NVENCPresets[0];
                    }
                }
            }
            else
            {
                // Software presets are checked only when the codec maps exactly to libx264ext;
                // other codecs keep whatever preset they have.
                if (presetChanged |= (vCodecKey == "libx264ext" && !("^(ultrafast,ultrafast|superfast,superfast|veryfast,veryfast|faster,faster|fast,fast|medium,medium|slow,slow|slower,slower|veryslow,veryslow|placebo,placebo)$".Contains(preset))))
                {
                    preset = (channelDefaults.X264Presets == null || channelDefaults.X264Presets.Length == 0)
                        ? "veryfast"
                        : channelDefaults.X264Presets[0];
                }
            }

            return presetChanged;
        }

        /// <summary>
        /// Same choice of default as GetDefaultPreset, but unconditional and without checking a
        /// current preset.
        /// </summary>
        protected string GetDefaultPreset2(Channel channelDefaults)
        {
            string preset = null;
            if (isNVHevc || isAV1NV || isNV2)
            {
                if ((isNVHevc || isAV1NV || isNV2 && StaticClass.IsNVENCSDK12PresetAvail) && StaticClass.CanUseNVENC12Preset(Channel))
                {
                    preset = (channelDefaults.NVENCPresets == null || channelDefaults.NVENCPresets.Length == 0)
                        ? "P6"
                        : channelDefaults.NVENCPresets[0];
                }
                else
                {
                    preset = (channelDefaults.NVENCPresets == null || channelDefaults.NVENCPresets.Length == 0)
                        ? "DEFAULT"
                        : channelDefaults.NVENCPresets[0];
                }
            }
            else
            {
                preset = (channelDefaults.X264Presets == null || channelDefaults.X264Presets.Length == 0) ? "veryfast" : channelDefaults.X264Presets[0];
            }

            return preset;
        }

        /// <summary>
        /// Releases cached resources of every manager. The list keeps its length with null slots,
        /// and _resourceManager keeps its reference after being released.
        /// </summary>
        public void UnloadResourceManager()
        {
            if (_resourceManager != null)
            {
                _resourceManager.ReleaseAllResources();
            }
            if (_resMgrs != null)
            {
                for (var i = 0; i < _resMgrs.Count; i++)
                {
                    if (_resMgrs[i] == null) continue;
                    _resMgrs[i].ReleaseAllResources();
                    _resMgrs[i] = null;
                }
            }
        }

        /// <summary>
        /// Unhooks every handler this class attached, disposes the skinner, clears the static
        /// Localizer tooltip reference shared with other forms, releases the resource managers and
        /// closes the bandwidth log. Errors while closing the log are swallowed so base.Dispose
        /// always runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (var kvp in swapped)
            {
                kvp.Key.TextChanged -= lbl_TextChanged;
            }

            if (cboCodec != null)
            {
                cboCodec.DrawItem -= PresetComboBox_DrawItem;
                cboCodec.DropDownClosed -= PresetComboBox_DropDownClosed;
            }

            if (_cRcm != null)
            {
                _cRcm.Dispose();
                _cRcm = null;
            }
            TooltipControl = Localizer.TooltipControl = null;
            UnloadResourceManager();
            if (_cboMode != null)
            {
                _cboMode.SelectedIndexChanged -= _cboMode_SelectedIndexChanged;
            }
            _cboMode = null;
            _lblNMaxBitrate = null;
            try
            {
                if (_logwriter != null)
                {
                    try
                    {
                        _logwriter.Flush();
                        _logwriter.Close();
                    }
                    catch
                    {
                    }
                    _logwriter = null;
                }
            }
            catch
            {
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Setting a pre-installed channel marks the dialog as adding, which affects the widgets
        /// offer on save.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        public virtual Channel Channel
        {
            get
            {
                return _channel;
            }
            set
            {
                _channel = value;
                if (value != null && value.IsPreInstalled) isAdding = true;
            }
        }

        [Browsable(false)]
        public virtual string ProfileId
        {
            // Key for per-service profile data: the ServiceId text followed by the AppDomain user
            // name, which adds nothing when no user name is stored.
            get
            {
                return ServiceId + UserName;
            }
        }

        [Browsable(false)]
        public virtual string ProfileId2
        {
            get
            {
                // Adds the channel's own user name so NIC choices can be stored per account;
                // Channel must be non-null.
                return ServiceId + UserName + Channel.Username;
            }
        }

        [Browsable(false)]
        public string DefaultCodec
        {
            get;
            set;
        }

        /// <summary>
        /// A null icon is ignored, so the form keeps its current icon.
        /// </summary>
        public Icon FormIcon
        {
            set
            {
                if (value == null)
                    return;
                Icon = value;
            }
        }

        /// <summary>
        /// Accepted and ignored here; a subclass can override it to apply link colours.
        /// </summary>
        public virtual LinkColors LinkColors
        {
            set
            {
                // no op
            }
        }

        [Browsable(false)]
        public IAddinHost Host { get; set; }

        [DefaultValue(true)]
        [Category("Channel Properties")]
        public bool HideFramerateSetting { get; set; }

        [DefaultValue(false)]
        [Category("Channel Properties")]
        public bool HideResolutionSetting { get; set; }

        [DefaultValue(true)]
        [Browsable(false)]
        public virtual bool UseDefaultStageResolution
        {
            // True only when the channel does not save its own video size and the field is false;
            // for example, setting the property to true makes it read false.
            get { return !Channel.SaveVideoSize && !useDefaultStageResolution; }
            set { useDefaultStageResolution = value; }
        }

        [DefaultValue(true)]
        [Browsable(false)]
        public bool UseDefaultStageFPS
        {
            // Same pattern as UseDefaultStageResolution, based on the channel's SaveVideoFps flag.
            get { return !Channel.SaveVideoFps && !useDefaultStageFPS; }
            set { useDefaultStageFPS = value; }
        }

        /// <summary>
        /// Built-in id-to-label table; FixAudioFormat, RebindAudioFormatList and
        /// GetClosestAacAudioFormat parse the leading number and the mono/stereo word from these
        /// labels.
        /// </summary>
        protected Dictionary<int, string> AudioFormats
        {
            get
            {
                return _formats ??
                       (_formats = new Dictionary<int, string>
                       {
                           {4, "11.025 KHz stereo"}, {5, "11.025 KHz mono"}, {12, "16 KHz mono"}, {2, "22.05 KHz stereo"}, {3, "22.05 KHz mono"},
                           {10, "32 KHz stereo"}, {11, "32 KHz mono"}, {0, "44.1 KHz stereo"}, {1, "44.1 KHz mono"}, {8, "48 KHz stereo"}, {9, "48 KHz mono"}
                       });
            }
        }

        /// <summary>
        /// Reads audio formats from the auth provider's XML config into "key|codecs" entries. Nodes
        /// with a missing, negative or unparseable key or an empty value are skipped, duplicate
        /// keys are ignored, and an empty result becomes null so callers fall back to built-in
        /// tables. Example: key 0 with codecs "libmp3lame" gives "0|libmp3lame".
        /// </summary>
        public Dictionary<string, string> GetAudioFormatsEx(string parentNodePath, string childNodePath)
        {
            if (OAuth == null)
                return null;

            var xmlDoc = OAuth.GetXmlConfig(parentNodePath);
            if (xmlDoc == null)
                return null;

            var formats = xmlDoc.SelectNodes(childNodePath);
            if (formats == null)
                return null;

            var ret = new Dictionary<string, string>();
            foreach (XmlNode format in formats)
            {
                int key;
                try
                {
                    key = int.Parse(Utils.GetXmlValueDef(format, "key", "-1"));
                    if (key < 0) continue;
                }
                catch { continue; }

                var value = Utils.GetXmlValueDef(format, "value", null);
                if (string.IsNullOrEmpty(value)) continue;

                var codecs = Utils.GetXmlValueDef(format, "codecs", "");
                try { ret.Add(string.Format("{0}|{1}", key, codecs), value); }
                catch { }
            }

            if (ret.Count == 0)
                ret = null;

            return ret;
        }

        /// <summary>
        /// Config-driven table when available, otherwise the built-in one, cached on first read.
        /// Codec support is matched later by searching the key for codec key substrings, so the
        /// comma-separated codec list after "|" must contain the exact codec keys.
        /// </summary>
        protected internal Dictionary<string, string> AudioFormatsEx
        {
            get
            {
                if (_formatsEx == null)
                {
                    _formatsEx = GetAudioFormatsEx("config/audioFormats", "audioFormats/audioFormat");
                    if (_formatsEx == null)
                    {
                        // In the fallback, formats 17 and 18 repeat the 44.1 kHz labels but belong
                        // only to the libw7aac codec.
                        _formatsEx = new Dictionary<string, string>
                        {
                            {string.Format("4|{0},{1}", CodecKeys.AacLc, CodecKeys.Mp3), "11.025 KHz stereo"}, {string.Format("5|{0},{1}", CodecKeys.AacLc, CodecKeys.Mp3), "11.025 KHz mono"},
                            {string.Format("12|{0}", CodecKeys.Speex), "16 KHz mono"}, {string.Format("2|{0},{1}", CodecKeys.AacLc, CodecKeys.Mp3), "22.05 KHz stereo"}, {string.Format("3|{0},{1}", CodecKeys.AacLc, CodecKeys.Mp3), "22.05 KHz mono"},
                            {string.Format("10|{0}", CodecKeys.AacLc), "32 KHz stereo"}, {string.Format("11|{0}", CodecKeys.AacLc), "32 KHz mono"}, {string.Format("0|{0},{1}", CodecKeys.AacLc, CodecKeys.Mp3), "44.1 KHz stereo"}, {string.Format("1|{0},{1}", CodecKeys.AacLc, CodecKeys.Mp3), "44.1 KHz mono"},
                            {string.Format("17|{0}", CodecKeys.AacW7), "44.1 KHz stereo"}, {string.Format("18|{0}", CodecKeys.AacW7), "44.1 KHz mono"},
                        };
                    }
                }
                return _formatsEx;
            }
        }

        /// <summary>
        /// Reads "format → comma/space separated bitrates" from config. A non-integer bitrate makes
        /// ConvertAll throw, and that whole format is skipped. Formats 17 and 18 get 192000
        /// appended when 160000 is offered and 192000 is not; for example "96000,128000,160000"
        /// gives [96000, 128000, 160000, 192000]. An empty result is returned as null.
        /// </summary>
        public Dictionary<int, int[]> GetAudioBitrates(string parentNodePath, string childNodePath)
        {
            if (OAuth == null) return null;

            var xmlDoc = OAuth.GetXmlConfig(parentNodePath);
            if (xmlDoc == null) return null;

            var bitrates = xmlDoc.SelectNodes(childNodePath);
            if (bitrates == null) return null;

            var ret = new Dictionary<int, int[]>();
            foreach (XmlNode bitrate in bitrates)
            {
                int key;
                try
                {
                    key = int.Parse(Utils.GetXmlValueDef(bitrate, "format", "-1"));
                    if (key < 0) continue;
                }
                catch { continue; }

                var value = Utils.GetXmlValueDef(bitrate, "bitrates", null);
                if (string.IsNullOrEmpty(value)) continue;

                var bits = value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (bits.Length == 0)
                    continue;
                try
                {
                    var aRete = Array.ConvertAll(bits, Convert.ToInt32);
                    if ((key == 17 || key == 18) && aRete.Contains(160000) && !aRete.Contains(192000))
                    {
                        var l = aRete.Length;
                        Array.Resize(ref aRete, l + 1);
                        aRete[l] = 192000;
                    }
                    ret.Add(key, aRete);
                }
                catch {}
            }

            if (ret.Count == 0)
                ret = null;

            return ret;
        }

        // <summary>
        // constant 0 = VBR, 1 = CBR, 2 = Strict CBR
        // </summary>
        protected enum BitrateEncoding : byte
        {
            VBR, CBR, StrictCBR
        }

        /// <summary>
        /// Config or built-in bitrate table, cached on first read. Every array is then sorted
        /// ascending in place, which GetClosestAudioBitrate2 relies on to prefer the lower of two
        /// equally near bitrates.
        /// </summary>
        protected internal Dictionary<int, int[]> AudioBitrates
        {
            get
            {
                if (_abitrates == null)
                {
                    _abitrates = GetAudioBitrates("config/audioBitrates", "audioBitrates/audioBitrate");
                    if (_abitrates == null)
                    {
                        _abitrates = new Dictionary<int, int[]>
                        {
                            {0, new[] {64000, 72000, 80000, 96000, 128000, 160000, 192000}}, {1, new[] {32000, 40000, 48000, 56000, 64000, 72000, 80000, 96000, 128000, 160000, 192000}},
                            {2, new[] {32000, 40000, 48000, 56000, 64000, 72000, 80000, 96000, 112000, 128000}}, {3, new[] {16000, 20000, 24000, 28000, 32000, 40000, 48000, 56000, 64000}},
                            {4, new[] {16000, 20000, 24000, 28000, 32000, 40000, 48000, 56000, 64000}}, {5, new[] {8000, 12000, 16000, 20000, 24000, 28000, 32000}},
                            {8, new[] {64000, 72000, 80000, 96000, 112000, 128000, 144000, 160000, 192000, 224000, 256000, 288000, 320000}}, {9, new[] {32000, 40000, 48000, 56000, 64000, 72000, 80000, 96000, 112000, 128000, 144000, 160000, 192000, 224000, 256000}},
                            {10, new[] {48000, 56000, 64000, 72000, 80000, 96000, 112000, 128000, 144000, 160000, 192000}}, {11, new[] {24000, 28000, 32000, 40000, 48000, 56000, 64000, 72000, 80000, 96000}},
                            {12, new[] {3950, 5750, 7750, 9800, 12800, 16800, 20600, 23800, 27800, 34200, 42200}}
                        };
                    }

                    foreach (var kvp in _abitrates)
                    {
                        Array.Sort(kvp.Value);
                    }
                }

                return _abitrates;
            }
        }

        /// <summary>
        /// Defaults seen by most callers; subclasses can override it, while ChannelDefaults2 stays
        /// the base-class version.
        /// </summary>
        protected virtual Channel ChannelDefaults
        {
            get { return ChannelDefaults2; }
        }

        /// <summary>
        /// Starts from hard-coded defaults, overlays the config file's default channel and then its
        /// current channel, and rolls back to the hard-coded clone if either overlay fails to parse
        /// (dropping any earlier overlay too). It then applies the recommended default video codec
        /// and tunes libh264nvext defaults. The object is cached, but ACodec is forced to
        /// "libw7aac" on every read.
        /// </summary>
        protected internal virtual Channel ChannelDefaults2
        {
            get
            {
                if (_channelDefaults2 == null)
                {
                    _channelDefaults2 = new Channel
                    {
                        MaxBitrate = "1000k",
                        BufferSize = "1000k",
                        Quality = "29",
                        AudioFormat = "0",
                        ABitRate = "128000",
                        ACodec = DefaultAudioCodec,
                        DontUseDefaultMixerResolution = true,
                        Preset = "veryfast"
                    };

                    // Kept as the rollback copy for a failed parse below.
                    var cDefault = _channelDefaults2.Clone();

                    // config\channel.xml
                    if (OAuth != null)
                    {
                        // default
                        var xDoc = OAuth.GetXmlConfigDefault("config/channel");
                        // A missing default config yields an empty builder, so the default overlay
                        // is skipped.
                        var sb = xDoc == null ? new StringBuilder() : new StringBuilder(xDoc.OuterXml);
                        if (sb.Length > 0)
                        {
                            var cl = new ChannelList();
                            try
                            {
                                // The config fragment is a bare channel element, so it is wrapped
                                // in a root element before parsing; only the first parsed channel
                                // is used.
                                cl.FromXml(string.Format("<channels>{0}</channels>", sb), true);
                                if (cl.Count > 0)
                                    _channelDefaults2.CopyFrom2(cl[0]);
                            }
                            catch
                            {
                                _channelDefaults2 = cDefault;
                            }
                        }

                        // current
                        sb.Length = 0;
                        sb.Append(OAuth.GetConfig("config/channel", false));
                        if (sb.Length > 0)
                        {
                            var cl = new ChannelList();
                            try
                            {
                                cl.FromXml(string.Format("<channels>{0}</channels>", sb), true);
                                if (cl.Count > 0)
                                    _channelDefaults2.CopyFrom2(cl[0]);
                            }
                            catch
                            {
                                _channelDefaults2 = cDefault;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(DefaultVCodec))
                        _channelDefaults2.VCodec = DefaultVCodec;

                    // The libh264nvext family defaults to CBR "2" with spatial, temporal and
                    // look-ahead AQ on and no B-frames.
                    if (_channelDefaults2.VCodec.StartsWith("libh264nvext"))
                    {
                        _channelDefaults2.CBR = "2";
                        _channelDefaults2.SpatialAQ = _channelDefaults2.TemporalAQ = _channelDefaults2.LookAhead = true;
                        _channelDefaults2.BFrames = 0;
                    }

                    // A non-x264 codec should not carry the x264 "veryfast" preset, so it is
                    // cleared when no explicit x264 preset list exists; X264Presets must be
                    // non-null here.
                    if (!_channelDefaults2.VCodec.StartsWith("libx264ext") && _channelDefaults2.Preset == "veryfast" && _channelDefaults2.X264Presets.Length == 0)
                        _channelDefaults2.Preset = "";
                }

                _channelDefaults2.ACodec = "libw7aac";
                return _channelDefaults2;
            }
            set { _channelDefaults2 = value; }
        }

        /// <summary>
        /// Rebuilt on every read from a literal list of "Display,Value" pairs. Example: "High
        /// Performance,HP" becomes Key "High Performance", Value "HP". The P1–P7 list is used when
        /// the encoder supports it, the long named list for advanced services and the short
        /// three-entry list otherwise; software encoders get the ten x264 speeds.
        /// </summary>
        protected List<KeyValuePair<string, string>> PresetList
        {
            get
            {
                _presetList = new List<KeyValuePair<string, string>>();
                if (isNV || isAV1NV || isNVHevc)
                {
                    string presetsArray =
                        ((isNVHevc || isAV1NV || StaticClass.IsNVENCSDK12PresetAvail) &&
                         StaticClass.CanUseNVENC12Preset(Channel))
                            ? "(P1,P1|P2,P2|P3,P3|P4,P4|P5,P5|P6,P6|P7,P7)"
                            : (isAdvanced)
                                  ? "(Default,DEFAULT|High Performance,HP|High Quality,HQ|Low Latency,LOW_LATENCY_DEFAULT|" +
                                    "Low Latency High Performance,LOW_LATENCY_HP|Low Latency High Quality,LOW_LATENCY_HQ|Bluray,BD)"
                                  : "(Performance,HP|Quality,DEFAULT|Max Quality,HQ)";

                    // Splitting on the bracket, anchor and "|" characters leaves only the pairs,
                    // so the same parser works for every literal.
                    var presets = presetsArray.Split(new[] { '^', '(', ')', '$', '|' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var preset in presets)
                    {
                        _presetList.Add(new KeyValuePair<string, string>(preset.Split(new[] { ',' }).GetValue(0).ToString(), preset.Split(new[] { ',' }).GetValue(1).ToString()));
                    }
                }
                else
                {
                    const string presetsArray = "^(ultrafast,ultrafast|superfast,superfast|veryfast,veryfast|faster,faster|fast,fast|medium,medium|slow,slow|slower,slower|veryslow,veryslow|placebo,placebo)$";
                    var presets = presetsArray.Split(new[] { '^', '(', ')', '$', '|' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var preset in presets)
                    {
                        _presetList.Add(new KeyValuePair<string, string>(preset.Split(new[] { ',' }).GetValue(0).ToString(), preset.Split(new[] { ',' }).GetValue(1).ToString()));
                    }
                }
                return _presetList;
            }
        }

        /// <summary>
        /// Shows the Key and stores the Value; DataSource is cleared first so the old binding does
        /// not react to the new member names.
        /// </summary>
        protected void FillPresetList(ComboBox comboBox)
        {
            if (IsDesignerHosted)
                return;

            var dataBindingSource = new BindingSource { DataSource = PresetList };
            comboBox.DataSource = null;
            comboBox.BeginUpdate();
            comboBox.DisplayMember = "Key";
            comboBox.ValueMember = "Value";
            comboBox.DataSource = dataBindingSource;
            comboBox.EndUpdate();
        }

        /// <summary>
        /// Runs the helper executable once with the probe argument and reports true only if its
        /// output contains "succeeded" (case-insensitive); empty output means false.
        /// </summary>
        protected internal virtual bool HasWin7Aac
        {
            get
            {
                if (_hasWin7Aac == null)
                {
                    // test VHMultiWriterExt2.exe for w7aac
                    var s = Utils.RunCmd(@"VHMultiWriterExt2.exe", "w7aacenc_probe", true);
                    _hasWin7Aac = !string.IsNullOrEmpty(s) &&
                                  Regex.IsMatch(s, "succeeded", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                }
                return _hasWin7Aac.GetValueOrDefault(true);
            }
        }

        /// <summary>
        /// Without a Host the switch is read from the AppDomain slot "EnableMp3"; with a Host it
        /// comes from the subscription property, and only a non-zero integer enables MP3.
        /// </summary>
        protected internal bool Mp3Enabled
        {
            get
            {
                bool enabled = false;
                if (Host == null)
                {
                    var o = AppDomain.CurrentDomain.GetData("EnableMp3");
                    if (o != null) bool.TryParse(o.ToString(), out enabled);
                }
                else
                {
                    int i;
                    enabled = int.TryParse(Host.GetProperty("subscription:EnableMp3"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out i) && i != 0;
                }
                return enabled;
            }

            // Only the AppDomain slot is written, which the getter reads only while Host is null.
            internal set { AppDomain.CurrentDomain.SetData("EnableMp3", value); }
        }

        /// <summary>
        /// MP3 when enabled, otherwise the libw7aac AAC key; used for the hard-coded ACodec in
        /// ChannelDefaults2.
        /// </summary>
        protected string DefaultAudioCodec
        {
            get
            {
                return Mp3Enabled
                           ? CodecKeys.Mp3
                           : CodecKeys.AacW7;
            }
        }

        /// <summary>
        /// Built on first read: AAC always first, then Opus and MP3 if enabled at that moment;
        /// later changes to those switches do not rebuild it unless the setter replaces it.
        /// </summary>
        protected internal Dictionary<string, string> AudioCodecs
        {
            get
            {
                if (_audioCodecs == null)
                {
                    _audioCodecs = new Dictionary<string, string>();
                    _audioCodecs.Add(CodecKeys.AacW7, "AAC LC HQ");
                    if (OpusEnabled)
                        _audioCodecs.Add(CodecKeys.Opus, "Opus");
                    if (Mp3Enabled)
                        _audioCodecs.Add(CodecKeys.Mp3, "MP3");
                }
                return _audioCodecs;
            }
            internal set { _audioCodecs = value; }
        }

        /// <summary>
        /// Converts a "max:buffer" ratio from config into buffer size divided by max bitrate; for
        /// example "2:3" gives 3 / 2 = 1.5. With no OAuth, an empty value or a malformed ratio the
        /// result is 1. The isAV1, isQS, isQS2 and isQS2Hevc encoders always get 2.
        /// </summary>
        protected internal decimal MaxBitrateToBufferSizeMultiplier
        {
            get
            {
                if (OAuth == null)
                    return 1m;
                var multipleRatio = OAuth.GetConfig("config/channel/configuration/video", "maxBitrateToBufferSizeRatio", "1:1");
                if (string.IsNullOrEmpty(multipleRatio))
                    return 1m;
                var valueSplit = multipleRatio.Split(new[] { ':' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (valueSplit.Length < 2)
                    return 1m;
                try
                {
                    return (!isAV1 && !isQS && !isQS2 && !isQS2Hevc) ? Convert.ToDecimal(valueSplit[1]) / Convert.ToDecimal(valueSplit[0]) : 2;
                }
                catch
                {
                    return (!isAV1 && !isQS && !isQS2 && !isQS2Hevc) ? 1 : 2;
                }
            }
        }

        [Browsable(false)]
        internal virtual IAuth OAuth
        {
            get
            {
                // Created lazily; once the form is disposed no new instance is made, so a null is
                // returned if none existed.
                return _oAuth ?? (_oAuth = IsDisposed ? _oAuth : new OAuth());
            }
        }

        /// <summary>
        /// Hook for subclasses to clear their input controls.
        /// </summary>
        internal virtual void ClearInputs()
        {
            // no op
        }

        /// <summary>
        /// Rebinds the audio codec list while keeping the previous selection when it still exists.
        /// The list is disabled when it has fewer than two entries or the host reports no licence,
        /// so Host must be set. The owner-draw and drop-down handlers are removed before being
        /// re-added to keep one subscription each.
        /// </summary>
        protected void FillAudioCodecList(ComboBox comboBox)
        {
            if (IsDesignerHosted)
                return;

            var currentSelection = comboBox.SelectedValue;
            var dataBindingSource = new BindingSource { DataSource = AudioCodecs };
            comboBox.DataSource = null;
            comboBox.BeginUpdate();
            comboBox.DisplayMember = "Value";
            comboBox.ValueMember = "Key";
            comboBox.DataSource = dataBindingSource;
            if (currentSelection != null) comboBox.SelectedValue = currentSelection;
            comboBox.DrawItem -= AudioCodecComboBox_DrawItem;
            comboBox.DropDownClosed -= PresetComboBox_DropDownClosed;
            comboBox.Enabled = true;
            if (comboBox.Items.Count < 2 || !Host.HasLicense())
            {
                comboBox.Enabled = false;
            }
            comboBox.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox.DrawItem += AudioCodecComboBox_DrawItem;
            comboBox.DropDownClosed += PresetComboBox_DropDownClosed;
            comboBox.EndUpdate();
        }

        /// <summary>
        /// Owner-draws an audio codec item. With general sample rates on, the quality suffix after
        /// "AAC LC" is dropped, so "AAC LC HQ" reads "AAC LC". Disabled combos are drawn grey on
        /// light grey. For the selected item, the localized text under "&lt;item text&gt;_Tooltip"
        /// is shown as a tooltip, but only while the list is dropped down.
        /// </summary>
        protected void AudioCodecComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            var cbo = sender as ComboBox;
            if (cbo == null || cbo.Items.Count == 0 || e.Index < 0 || e.Index > cbo.Items.Count - 1) return;
            var itemText = new StringBuilder(cbo.GetItemText(cbo.Items[e.Index]));
            if (UseGeneralSampleRate)
                itemText = new StringBuilder(Regex.Replace(itemText.ToString(), @"(AAC\sLC)\s[LH]Q", "$1", RegexOptions.IgnoreCase));
            var r = e.Bounds;
            var g = e.Graphics;
            if (cbo.Enabled)
            {
                e.DrawBackground();
                using (var brush = new SolidBrush(e.ForeColor))
                {
                    g.DrawString(itemText.ToString(), e.Font, brush, r.Location);
                }
            }
            else
            {
                g.FillRectangle(Brushes.WhiteSmoke, r);
                g.DrawString(itemText.ToString(), e.Font, Brushes.Gray, r.Location);
            }
            e.DrawFocusRectangle();
            if (TooltipControl != null && (e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                var ttText = new StringBuilder(itemText.ToString());
                var ttLookup = ttText.Append("_Tooltip").ToString();
                ttText.Length = 0;

                // The builder is refilled with the localized tooltip, falling back to the item
                // text, so its length is normally non-zero.
                if ((ttText = ttText.Append(GetLocalizedText(ttLookup, itemText.ToString()))).Length > 0)
                    if (cbo.DroppedDown)
                        TooltipControl.Show(ttText.ToString(), cbo, e.Bounds.Right, e.Bounds.Bottom);
            }
        }

        /// <summary>
        /// Keeps only AudioFormatsEx entries whose key contains codecKey; for example "libw7aac"
        /// keeps "17|libw7aac" and "18|libw7aac". The combo stores the full "format|codecs" key.
        /// For the AAC or Opus keys with general sample rates on, an owner-draw handler hides the
        /// kHz part.
        /// </summary>
        protected void RebindAudioFormatListEx(ComboBox comboBox, string codecKey)
        {
            var audioFormats = new Dictionary<string, string>();
            var enumerator = AudioFormatsEx.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var currKey = enumerator.Current.Key;
                if (currKey.Contains(codecKey))
                {
                    audioFormats.Add(currKey, AudioFormatsEx[currKey]);
                }
            }

            var bindingSource = new BindingSource
            {
                DataSource = audioFormats,
            };

            comboBox.DataSource = null;
            comboBox.BeginUpdate();
            comboBox.DisplayMember = "Value";
            comboBox.ValueMember = "Key";
            comboBox.DataSource = bindingSource;
            comboBox.DrawItem -= AudioFormatComboBox_DrawItemNoKhz;
            if ((codecKey == CodecKeys.AacW7 || codecKey == CodecKeys.Opus) && UseGeneralSampleRate)
            {
                comboBox.DrawMode = DrawMode.OwnerDrawFixed;
                comboBox.DrawItem += AudioFormatComboBox_DrawItemNoKhz;
            }
            comboBox.EndUpdate();
        }

        /// <summary>
        /// Draws a format label without its rate; for example "44.1 KHz stereo" is drawn as
        /// "stereo".
        /// </summary>
        protected void AudioFormatComboBox_DrawItemNoKhz(object sender, DrawItemEventArgs e)
        {
            var cbo = sender as ComboBox;
            if (cbo == null || cbo.Items.Count == 0 || e.Index < 0 || e.Index > cbo.Items.Count - 1) return;
            var itemText = Regex.Replace(cbo.GetItemText(cbo.Items[e.Index]), @"[0-9.]+\skhz\s(.+)", "$1",
                RegexOptions.IgnoreCase);

            e.DrawBackground();
            using (var brush = new SolidBrush(e.ForeColor))
            {
                e.Graphics.DrawString(itemText, e.Font, brush, e.Bounds.Location);
            }
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Filters the integer format table for a codec. MP3 keeps only the 11.025, 22.05 and 44.1
        /// kHz rates, AAC drops the 48 kHz ids 8 and 9, and Speex keeps only id 12, which every
        /// other codec loses. codecKey is matched as a case-insensitive regex pattern, so "aac"
        /// matches both AAC keys.
        /// </summary>
        protected void RebindAudioFormatList(ComboBox comboBox, string codecKey)
        {
            if (IsDesignerHosted)
                return;

            var formats = new Dictionary<int, string>(AudioFormats);
            if (Regex.IsMatch(codecKey, @"mp3", RegexOptions.IgnoreCase))
            {
                foreach (var kvp in AudioFormats)
                {
                    if (!Regex.IsMatch(kvp.Value, @"11.025 KHz|22.05[0]? KHz|44.1[0]{0,2} KHz"))
                    {
                        formats.Remove(kvp.Key);
                    }
                }
            }
            else if (Regex.IsMatch(codecKey, Aac, RegexOptions.IgnoreCase))
            {
                var stereo48 = formats.Remove(8);
                var mono48 = formats.Remove(9);
            }

            if (!Regex.IsMatch(codecKey, CodecKeys.Speex, RegexOptions.IgnoreCase))
            {
                formats.Remove(12);
            }
            else
            {
                var d0 = formats.Remove(0);
                var d1 = formats.Remove(1);
                var d2 = formats.Remove(2);
                var d3 = formats.Remove(3);
                var d4 = formats.Remove(4);
                var d5 = formats.Remove(5);
                var d6 = formats.Remove(6);
                var d7 = formats.Remove(7);
                var d8 = formats.Remove(8);
                var d9 = formats.Remove(9);
                var d10 = formats.Remove(10);
                var d11 = formats.Remove(11);
            }

            var bindingSource = new BindingSource
            {
                DataSource = formats,
            };

            comboBox.DataSource = null;
            comboBox.BeginUpdate();
            comboBox.DisplayMember = "Value";
            comboBox.ValueMember = "Key";
            comboBox.DataSource = bindingSource;
            comboBox.EndUpdate();
        }

        /// <summary>
        /// When true, audio bitrates are listed as localized kilobit strings instead of raw
        /// integers.
        /// </summary>
        protected virtual bool UseKbitAudioRate
        {
            get { return false; }
        }

        /// <summary>
        /// Refills the bitrate combo for an audio format and selects the channel's bitrate or the
        /// nearest allowed one. An unknown format falls back to the default channel's format, then
        /// 17, then the first AudioFormatsEx key. A boxed int never equals a string in
        /// Items.IndexOf, which is why the lookups retry with different types. Example, integer
        /// mode, format 0, bitrate "100000": no exact match, so the nearest, 96000, is selected at
        /// index 3.
        /// </summary>
        protected void RebindAudioBitrateList(ComboBox comboBox, string codecKey, int audioFormat)
        {
            if (AudioBitrates == null)
                return;

            var savedValue = comboBox.Text;
            // "cleared" marks the very first fill: no items yet and no typed text.
            var cleared = comboBox.Items.Count == 0 && string.IsNullOrEmpty(savedValue);
            comboBox.Items.Clear();

            try
            {
                if (!AudioBitrates.ContainsKey(audioFormat))
                {
                    if (!int.TryParse(ChannelDefaults2.AudioFormat, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out audioFormat))
                    {
                        if (AudioBitrates.ContainsKey(17))
                            audioFormat = 17;
                        else
                        {
                            // The first Ex key looks like "17|libw7aac", which is not an integer,
                            // so TryParse leaves audioFormat at 0.
                            try { int.TryParse(AudioFormatsEx.First().Key, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out audioFormat); }
                            catch { }
                        }
                    }
                }

                if (UseKbitAudioRate)
                {
                    foreach (var bitRate in AudioBitrates[audioFormat])
                    {
                        // Example: 128000 formats as "128.000", loses its trailing zeros and then
                        // the separator, giving "128"; 3950 becomes "3.95".
                        var bitIndex = comboBox.Items.Add((bitRate / 1000F).ToString("N3", NumberFormatInfo.CurrentInfo).TrimEnd('0').TrimEnd(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0]));
                    }
                }
                else
                {
                    foreach (var bitRate in AudioBitrates[audioFormat])
                    {
                        var bitIndex = comboBox.Items.Add(bitRate);
                    }
                }
            }
            catch {}

            // The channel's stored bitrate wins over whatever the combo showed.
            var bitrate = Channel != null ? Channel.ABitRate : comboBox.Text;
            var bitrateFloat = 0F;
            string bitrateString2 = null;
            if (cleared)
            {
                if (UseKbitAudioRate)
                {
                    var p = float.TryParse(bitrate, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out bitrateFloat);
                    bitrateFloat /= 1E3F;
                    bitrateString2 = bitrateFloat.ToString("N3", NumberFormatInfo.CurrentInfo).TrimEnd('0').TrimEnd(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0]);
                }
            }
            int idx = -1;
            if (cleared)
            {
                idx = UseKbitAudioRate ?
                    (String.IsNullOrEmpty(bitrateString2) ? 0 : comboBox.Items.IndexOf(bitrateString2)) :
                    (String.IsNullOrEmpty(bitrate) ? 0 : comboBox.Items.IndexOf(bitrate));
            }
            else
            {
                idx = UseKbitAudioRate ?
                    (String.IsNullOrEmpty(savedValue) ? 0 : comboBox.Items.IndexOf(savedValue)) :
                    (String.IsNullOrEmpty(bitrate) ? 0 : comboBox.Items.IndexOf(bitrate));
            }

            // Fallback chain: exact value, then the nearest allowed bitrate, then its string form,
            // then the default channel's bitrate, and finally the first item.
            if (idx < 0)
            {
                int bitrateInt;
                int.TryParse(bitrate, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out bitrateInt);
                idx = UseKbitAudioRate ? comboBox.Items.IndexOf(bitrateFloat) : comboBox.Items.IndexOf(bitrateInt);
                if (idx < 0)
                {
                    bitrateInt = GetClosestAudioBitrate(bitrateInt, audioFormat);
                    if (UseKbitAudioRate)
                    {
                        bitrateFloat = bitrateInt / 1E3F;
                        idx = comboBox.Items.IndexOf(bitrateFloat);
                    }
                    else
                    {
                        idx = comboBox.Items.IndexOf(bitrateInt);
                    }

                    if (idx < 0)
                    {
                        if (UseKbitAudioRate)
                        {
                            bitrateString2 = bitrateFloat.ToString("N3", NumberFormatInfo.CurrentInfo).TrimEnd('0')
                                .TrimEnd(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0]);
                            idx = comboBox.Items.IndexOf(bitrateString2);
                        }
                        else
                        {
                            idx = comboBox.Items.IndexOf(bitrateInt.ToString());
                        }
                        if (idx < 0)
                        {
                            int.TryParse(ChannelDefaults.ABitRate, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out bitrateInt);
                            if (UseKbitAudioRate)
                            {
                                bitrateFloat = bitrateInt / 1E3F;
                                idx = comboBox.Items.IndexOf(bitrateFloat);
                            }
                            else
                            {
                                idx = comboBox.Items.IndexOf(bitrateInt);
                            }


                            idx = Math.Max(idx, 0);
                        }
                    }
                }
            }

            comboBox.SelectedIndex = idx;
        }

        /// <summary>
        /// Recreates the skinner on this form's window handle, which forces the handle to exist,
        /// registers the control images and starts it; nothing is done when skinning is turned off.
        /// </summary>
        protected void ApplyTheme()
        {
            if (Utils.NoSkin)
                return;

            if (_cRcm != null)
            {
                _cRcm.Dispose();
            }
            _cRcm = new cRCM(Handle);
            _cRcm.TitleFont = Font.Clone() as Font;
            _cRcm.SkinChildControls = true;
            _cRcm.CenterTitle = true;
            _cRcm.UseCustomTips = true;
            // Set Images
            SetThemeImages();
            _cRcm.Start();
        }

        /// <summary>
        /// Images must be registered before the skinner starts.
        /// </summary>
        private void SetThemeImages()
        {
            if (Utils.NoSkin) return;
            _cRcm.Add(ControlType.Button, Properties.Resources.command_button);
            _cRcm.Add(ControlType.CheckBox, Properties.Resources.checkbox2);
            _cRcm.Add(ControlType.RadioButton, Properties.Resources.radiobutton2);
            _cRcm.Add(ControlType.TabControl, Properties.Resources.tab);
        }

        /// <summary>
        /// Re-registers the control images with drawing suspended; the button image is removed
        /// first so it is registered only once.
        /// </summary>
        protected void ResetControlSkins(Control control)
        {
            if (_cRcm == null) return;

            DrawingControl.SuspendDrawing(control);
            _cRcm.Remove(ControlType.Button);
            _cRcm.Add(ControlType.Button, Properties.Resources.command_button);
            _cRcm.Add(ControlType.CheckBox, Properties.Resources.checkbox2);
            _cRcm.Add(ControlType.RadioButton, Properties.Resources.radiobutton2);
            _cRcm.Add(ControlType.TabControl, Properties.Resources.tab);
            DrawingControl.ResumeDrawing(control);
        }

        /// <summary>
        /// Created and filled on first access.
        /// </summary>
        public List<ResourceManager> ResMgrs
        {
            get
            {
                if (_resMgrs == null)
                {
                    _resMgrs = new List<ResourceManager>();
                    LoadResourceManagers();
                }
                return _resMgrs;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual ResourceManager ResourceManager
        {
            // Returns null in the designer; otherwise loads the managers on demand and returns the
            // culture-specific one at index 0.
            get
            {
                if (IsDesignerHosted)
                    return null;
                if (_resourceManager != null)
                    return _resourceManager;
                LoadResourceManagers();
                return _resourceManager;
            }
        }

        /// <summary>
        /// Index 0 is a file-based manager named after the culture in the host's localisation
        /// folder (Host must be set), and it is also stored as _resourceManager. Index 1 is named
        /// after the concrete form's assembly and reads from that assembly's folder.
        /// </summary>
        protected virtual void LoadResourceManagers()
        {
            ResMgrs.Clear();
            ResMgrs.Add(ResourceManager.CreateFileBasedResourceManager(ResourceName, Host.LocalizationPath, null));
            _resourceManager = ResMgrs[0];
            var assembly = Assembly.GetAssembly(GetType());
            var assemblyName = assembly.GetName().Name;
            var directoryName = Path.GetDirectoryName(assembly.Location);
            ResMgrs.Add(ResourceManager.CreateFileBasedResourceManager(assemblyName, directoryName, null));
        }

        /// <summary>
        /// Localizes the whole form and points the shared Localizer at this form's tooltip control.
        /// </summary>
        protected void ApplyCulture()
        {
            if (IsDesignerHosted)
                return;
            Localizer.TooltipControl = TooltipControl;
            Localizer.LocalizeControls(this, ResMgrs);
        }

        public string GetLocalizedText(string name)
        {
            return Localizer.GetLocalizedText(name, ResMgrs);
        }

        public string GetLocalizedText(string name, string defaultText)
        {
            return Localizer.GetLocalizedText(name, defaultText, ResMgrs);
        }

        protected void LocalizeControl(Control control)
        {
            Localizer.TooltipControl = TooltipControl;
            Localizer.LocalizeControl(control, ResMgrs);
        }

        public void LocalizeControls(Control.ControlCollection controls)
        {
            Localizer.TooltipControl = TooltipControl;
            Localizer.LocalizeControls(controls, ResMgrs);
        }

        /// <summary>
        /// Defaults come first so the channel exists, localisation comes next, and the layout
        /// helpers run last so they measure and copy the localized text.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (IsDesignerHosted)
                return;
            Refresh();
            SetChannelDefaults(false);
            ApplyCulture();
            AdjustForMaxbitrate();
            AdjustForBwTestButtonsEtc();
        }

        /// <summary>
        /// Skipped in the designer.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (IsDesignerHosted) return;
            Refresh();
            if (!_wrkapplied)
            {
                // Wrok-arround that force controls to be skin. This is a bug on .NET although it was supposedly fix on FW 4.6
                Width++;
                _wrkapplied = true;
            }
            else
            {
                ResetControlSkins(this);
            }
        }

        /// <summary>
        /// Lays out the max-bitrate row by control name, searching child containers too. The label
        /// gets at least 92 px, numMaxBitrate follows it, lblQMode sits 3 px after the number box,
        /// and cboMode follows lblQMode and is shrunk so its right edge stays 4 px inside
        /// grpVideoEncoding. Example: right edge 300, group width 290 → limit 286, overflow 14, so
        /// the width is reduced by 14.
        /// </summary>
        private void AdjustForMaxbitrate()
        {
            Control[] c;
            c = Controls.Find("lblNMaxBitrate", true);
            if (c.Length > 0)
            {
                var lblNMaxBitrate = c[0];
                _lblNMaxBitrate = lblNMaxBitrate as Label;
                if (lblNMaxBitrate.Width<92)
                    lblNMaxBitrate.Width = 92;
                var partner = Controls.Find("numMaxBitrate", true);
                if (partner.Length > 0)
                {
                    partner[0].Left = lblNMaxBitrate.Right;
                    c = Controls.Find("txtnumBitrate", true);
                    if (c.Length > 0)
                        c[0].Left = partner[0].Left+3;
                }

                partner = Controls.Find("lblQMode", true);
                if (partner.Length>0)
                {
                    var lblQMode = partner[0];
                    var numMaxBitrate = Controls.Find("numMaxBitrate", true);
                    if (numMaxBitrate.Length > 0)
                    {
                        lblQMode.Left = numMaxBitrate[0].Right+3;
                    }
                        
                    var rightMostControls = Controls.Find("cboMode", true);
                    if (rightMostControls.Length > 0)
                    {
                        var rightMostControl = rightMostControls[0];

                        rightMostControl.Left = lblQMode.Right;
                        var grpVideoEncoding = Controls.Find("grpVideoEncoding", true);
                        if (grpVideoEncoding.Length > 0)
                        {
                            var controlRight = rightMostControl.Right;
                            var groupRight = grpVideoEncoding[0].Width - 4;
                            var overflowWidth = controlRight - groupRight;
                            rightMostControl.Width -= overflowWidth;
                        }

                        _cboMode = rightMostControl as ComboBox;
                        if (_cboMode != null && _lblNMaxBitrate != null)
                        {
                            _cboMode.SelectedIndexChanged += _cboMode_SelectedIndexChanged;
                            // Runs once with skipSettingQuality so only the label caption is
                            // updated and the channel's quality is left alone.
                            _cboMode_SelectedIndexChanged(null, null, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the labels named lblTestBW and lblAuthorize with buttons in the same place and
        /// tab order. Each label's Click handlers move to its button through the non-public Events
        /// list, and the label's TextChanged keeps the button caption in sync after localisation.
        /// The buttons are then registered with the skinner.
        /// </summary>
        private void AdjustForBwTestButtonsEtc()
        {
            var names = new[] { "lblTestBW", "lblAuthorize" };
            foreach (var name in names)
            {
                Control[] c;
                c = Controls.Find(name, true);
                if (c.Length > 0)
                {
                    var lbl1 = c[0] as Label;
                    if (lbl1 != null)
                    {
                        var indx = lbl1.TabIndex;
                        var btn1 = new Button
                        {
                            BackColor = SystemColors.ControlDarkDark,
                            Dock = lbl1.Dock,
                            ForeColor = lbl1.ForeColor,
                            Location = lbl1.Location,
                            Name = lbl1.Name,
                            Size = lbl1.Size,
                            TabIndex = lbl1.TabIndex,
                            Text = lbl1.Text,
                            UseVisualStyleBackColor = false
                        };

                        // make button to have same events as label
                        Type lbltype = lbl1.GetType();
                        var controltype = typeof (Control);
                        var componenttype = typeof (Component);
                        // The click event's key is Control.EventClick on .NET and Control.ClickEvent on Mono.
                        var eventnames = new[] {"EventClick", "ClickEvent"};
                        foreach (var eventname in eventnames)
                        {
                            var eventkeyfieldinfo = controltype.GetField(eventname,
                                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.IgnoreCase);
                            if (eventkeyfieldinfo == null)
                                continue;
                            // The event key is a static field, so it is read with a null instance.
                            var eventkeyvalue = eventkeyfieldinfo.GetValue(null);
                            if (eventkeyvalue == null)
                                continue;
                            var eventspropinfo = componenttype.GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.IgnoreCase);
                            if (eventspropinfo == null)
                                continue;
                            var eventlist = eventspropinfo.GetValue(lbl1, null) as EventHandlerList;
                            if (eventlist == null)
                                continue;
                            var eventdelegate = eventlist[eventkeyvalue];
                            if (eventdelegate == null)
                                continue;
                            // The handler is removed from the label so the detached label can no
                            // longer raise it.
                            eventlist.RemoveHandler(eventkeyvalue, eventdelegate);
                            eventlist = eventspropinfo.GetValue(btn1, null) as EventHandlerList;
                            if (eventlist == null)
                                continue;
                            eventlist.AddHandler(eventkeyvalue, eventdelegate);
                        }

                        lbl1.TextChanged += lbl_TextChanged;

                        // swap them
                        var lblParent = lbl1.Parent ?? this;
                        lblParent.Controls.Remove(lbl1);
                        lblParent.Controls.Add(btn1);
                        // Placing the button at the label's tab index keeps the z-order aligned
                        // with the original layout.
                        lblParent.Controls.SetChildIndex(btn1, btn1.TabIndex);

                        swapped.Add(lbl1, btn1);
                    }
                }
            }

            if (swapped.Count > 0 && _cRcm != null)
            {
                foreach (var kvp in swapped)
                {
                    _cRcm.AddControl(ControlType.Button.ToString().ToLower(), kvp.Value.Handle, null);
                }
            }
        }

        /// <summary>
        /// Copies a replaced label's new text onto its button; labels that were not swapped are
        /// ignored.
        /// </summary>
        private void lbl_TextChanged(object sender, EventArgs e)
        {
            var lbl1 = sender as Label;
            if (lbl1 == null) return;
            if (!swapped.ContainsKey(lbl1))
            {
                return;
            }

            var btn1 = swapped[lbl1];
            if (btn1 == null) return;
            btn1.Text = lbl1.Text;
        }

        private void _cboMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            _cboMode_SelectedIndexChanged(sender, e, false);
        }

        /// <summary>
        /// Mode "cbr" or "vbr" clears the channel's quality and marks _quality as not set. Any
        /// other mode copies the default quality when the default CBR mode is "0", storing 35 minus
        /// it in _quality; for example "29" gives "6", and an unparseable value counts as 25,
        /// giving "10". The label caption is then localized from "lblNMaxBitrate_" plus the mode
        /// text.
        /// </summary>
        private void _cboMode_SelectedIndexChanged(object sender, EventArgs e, bool skipSettingQuality = false)
        {
            if (_cboMode == null)
                return;

            if (!skipSettingQuality)
            {
                var vbrtype = _cboMode.Text.ToLower();
                var is_pure_cbr = vbrtype.Equals("cbr");
                var is_vbr_cbr = vbrtype.Equals("vbr");

                if (is_pure_cbr || is_vbr_cbr)
                {
                    Channel.Quality = "";
                    _quality = NotSet;
                }
                else if (ChannelDefaults2.CBR == "0")
                {
                    Channel.Quality = ChannelDefaults2.Quality;
                    int quality;
                    if (!int.TryParse(Channel.Quality, out quality)) quality = 25;
                    _quality = (35 - quality).ToString();
                }
            }

            if (_lblNMaxBitrate == null)
                return;
            _lblNMaxBitrate.Text = GetLocalizedText("lblNMaxBitrate_" + _cboMode.Text);
        }

        /// <summary>
        /// Services with stream statistics override this; the base returns none.
        /// </summary>
        public virtual IStreamStat CreateStreamMonitor(string channelName)
        {
            return null;
        }

        [Obsolete(".ffpreset files are no longer use")]
        protected bool CheckPresetsInput(string presetsInput, out string message)
        {
            message = "";
            return true;
        }

        /// <summary>
        /// Splits a user preset/commands string into the channel's fields. Tokens naming an
        /// existing .ffpreset file go to Preset, the first x264 speed goes to X264Presets, the
        /// first hardware preset goes to NVENCPresets, further presets become "ex:preset:" commands
        /// and everything else stays a raw command. Example: "veryfast&amp;ex:bitrate:500" gives
        /// X264Presets ["veryfast"] and CodecCommands "ex:bitrate:500".
        /// </summary>
        protected void SplitPresetsAndCommandsFiles(string presetsInput, Channel channel)
        {
            var presets = presetsInput.Split(new[] { "+", "&", "ex:preset:" }, StringSplitOptions.RemoveEmptyEntries);
            var ffPresets = new List<string>();
            var xPresets = new List<string>();
            var nvPresets = new List<string>();
            var newCodecCommands = new List<string>();

            for (var i = 0; i < presets.Length; i++)
            {
                var preset = presets[i].Trim();

                // Tokens with characters invalid in file names are never treated as file presets.
                if (!Regex.IsMatch(preset, string.Format("[{0}]", Utils.InvalidFilenameChars)))
                {
                    var absPath = Path.Combine(Application.StartupPath, string.Format("ffpresets\\libx264ext-{0}.ffpreset", preset));
                    var exists = File.Exists(absPath);
                    if (exists && !ffPresets.Contains(preset))
                    {
                        ffPresets.Add(preset);
                        continue;
                    }
                }

                // Substring test against the literal list, so any fragment of it counts as an x264
                // speed.
                if (
                    "^(ultrafast,ultrafast|superfast,superfast|veryfast,veryfast|faster,faster|fast,fast|medium,medium|slow,slow|slower,slower|veryslow,veryslow|placebo,placebo)$"
                        .Contains(preset))
                {
                    if (xPresets.Count == 0)
                        xPresets.Add(preset);
                    else
                        newCodecCommands.Add("ex:preset:" + preset);
                }
                else if (((isNVHevc || isAV1NV || (isNV && StaticClass.IsNVENCSDK12PresetAvail)) && "(P1,P1|P2,P2|P3,P3|P4,P4|P5,P5|P6,P6|P7,P7)".Contains(preset)) ||
                         "(Default,DEFAULT|High Performance,HP|High Quality,HQ|Low Latency,LOW_LATENCY_DEFAULT|Low Latency High Performance,LOW_LATENCY_HP|Low Latency High Quality,LOW_LATENCY_HQ|Bluray,BD)".Contains(preset))
                {
                    if (nvPresets.Count == 0)
                        nvPresets.Add(preset);
                    else
                        newCodecCommands.Add("ex:preset:" + preset);
                }
                else
                {
                    newCodecCommands.Add(preset);
                }
            }

            channel.Preset = String.Join("&", ffPresets.ToArray());
            channel.X264Presets = xPresets.ToArray();
            channel.NVENCPresets = nvPresets.ToArray();
            channel.CodecCommands = String.Join("&", newCodecCommands.ToArray());

            // Re-appends the selected hardware device parameter, which the rebuilt CodecCommands
            // would otherwise lack.
            SetCodecCommandsFromUi(channel);
        }

        /// <summary>
        /// Inverse of SplitPresetsAndCommandsFiles: merges Preset, the saved preset arrays and
        /// CodecCommands back into one string, stores it in channel.Preset and returns it. File
        /// presets and commands are joined with "&amp;", preset arrays with "+". Example: Preset
        /// "", X264Presets ["veryfast"], CodecCommands "ex:bitrate:500" gives
        /// "veryfast&amp;ex:bitrate:500". channel.Preset must be non-null.
        /// </summary>
        protected string CombinePresetsAndCommandsFiles(Channel channel)
        {
            var presets = channel.Preset.Split(new[] { "+", "&", "ex:preset:" }, StringSplitOptions.RemoveEmptyEntries);
            var ffPresets = new List<string>();
            var xPresets = new List<string>();
            var nvPresets = new List<string>();
            var newCodecCommands = new List<string>();

            for (var i = 0; i < presets.Length; i++)
            {
                var preset = presets[i].Trim();

                if (!Regex.IsMatch(preset, string.Format("[{0}]", Utils.InvalidFilenameChars)))
                {
                    var absPath = Path.Combine(Application.StartupPath, string.Format("ffpresets\\libx264ext-{0}.ffpreset", preset));
                    var exists = File.Exists(absPath);
                    if (exists && !ffPresets.Contains(preset))
                    {
                        ffPresets.Add(preset);
                        continue;
                    }
                }

                // For the libh264nvext, libav1nvext and libhevcnvext encoders only hardware preset
                // names are recognized, and any other token falls through to the command list.
                if (isNV || isAV1NV || isNVHevc)
                {
                    if (((isNVHevc || isAV1NV || StaticClass.IsNVENCSDK12PresetAvail) && "(P1,P1|P2,P2|P3,P3|P4,P4|P5,P5|P6,P6|P7,P7)".Contains(preset)) ||
                        "(Default,DEFAULT|High Performance,HP|High Quality,HQ|Low Latency,LOW_LATENCY_DEFAULT|Low Latency High Performance,LOW_LATENCY_HP|Low Latency High Quality,LOW_LATENCY_HQ|Bluray,BD)".Contains(preset))
                    {
                        if (nvPresets.Count == 0)
                            nvPresets.Add(preset);
                        else
                            newCodecCommands.Add("ex:preset:" + preset);
                        continue;
                    }
                }
                else if (
                    "^(ultrafast,ultrafast|superfast,superfast|veryfast,veryfast|faster,faster|fast,fast|medium,medium|slow,slow|slower,slower|veryslow,veryslow|placebo,placebo)$"
                        .Contains(preset))
                {
                    if (xPresets.Count == 0)
                        xPresets.Add(preset);
                    else
                        newCodecCommands.Add("ex:preset:" + preset);
                    continue;
                }

                // Duplicate raw commands from Preset are dropped here, but commands appended from
                // CodecCommands below are not checked again.
                if (!newCodecCommands.Contains(preset))
                {
                    newCodecCommands.Add(preset);
                }
            }

            if (isNV || isAV1NV || isNVHevc)
            {
                if (channel.NVENCPresets != null && channel.NVENCPresets.Length != 0)
                {
                    foreach (var oldPreset in channel.NVENCPresets)
                    {
                        if (!nvPresets.Contains(oldPreset))
                        {
                            nvPresets.Add(oldPreset);
                        }
                    }
                }
            }
            else
            {
                if (channel.X264Presets != null && channel.X264Presets.Length != 0)
                {
                    foreach (var oldPreset in channel.X264Presets)
                    {
                        if (!xPresets.Contains(oldPreset))
                        {
                            xPresets.Add(oldPreset);
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(channel.CodecCommands))
            {
                newCodecCommands.AddRange(channel.CodecCommands.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries));
            }

            var presetInputs = new StringBuilder();
            presetInputs.Append(ffPresets.Count == 0 ? "" : "&" + string.Join("&", ffPresets.ToArray()));
            presetInputs.Append(xPresets.Count == 0 ? "" : "&" + string.Join("+", xPresets.ToArray()));
            presetInputs.Append(nvPresets.Count == 0 ? "" : "&" + string.Join("+", nvPresets.ToArray()));
            presetInputs.Append(newCodecCommands.Count == 0 ? "" : "&" + string.Join("&", newCodecCommands.ToArray()));

            // Every group starts with "&", so the first character is removed; shorter results are
            // kept as they are (empty).
            channel.Preset = presetInputs.Length < 2 ? presetInputs.ToString() : presetInputs.ToString().Substring(1);

            return channel.Preset;
        }

        [Browsable(false)]
        protected internal virtual string FlashUserAgent
        {
            get { return Channel==null ? null : Channel.FlashUserAgent; }
        }

        /// <summary>
        /// Applies the config's rtmp_2ch default to ChannelDefaults, clones the defaults when no
        /// channel exists, and resolves rtmp_2ch as the channel's own value or else the default (1
        /// when unparseable). With nullIfEqualsDefault, a value equal to the default is cleared so
        /// only differences are stored; for example default 1 and channel 1 give null. Extra RTMP
        /// settings from the defaults fill only keys the channel has left empty.
        /// </summary>
        protected void SetChannelDefaults(bool nullIfEqualsDefault)
        {
            if (OAuth != null) OAuth.SetRtmp2ChFromConfigFile(ChannelDefaults);

            if (Channel == null)
            {
                Channel = ChannelDefaults.Clone();
                if (isNV) Channel.Preset = "DEFAULT";
            }

            int rtmp_2ch;
            if (!int.TryParse(ChannelDefaults.GetRtmpConfig("rtmp_2ch"), out rtmp_2ch)) rtmp_2ch = 1;

            int rtmp_2ch2;
            try
            {
                rtmp_2ch2 = int.Parse(Channel.GetRtmpConfig("rtmp_2ch"));
            }
            catch
            {
                rtmp_2ch2 = rtmp_2ch;
            }
            Channel.SetRtmpConfig("rtmp_2ch", rtmp_2ch2 == rtmp_2ch && nullIfEqualsDefault ? null : rtmp_2ch2.ToString());
            // ExtraConfig is non-public, so it is read by reflection; a missing property or
            // another type gives null and the copy is skipped.
            var extraConfig = typeof(Channel).InvokeMember("ExtraConfig", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty, null, ChannelDefaults, null) as Dictionary<string, string>;
            if (extraConfig != null && extraConfig.Count > 0)
            {
                // Keys are copied to an array first so the loop does not enumerate the live key
                // collection.
                var keys = new string[extraConfig.Keys.Count];
                extraConfig.Keys.CopyTo(keys, 0);
                foreach (var key in keys)
                {
                    if (string.IsNullOrEmpty(Channel.GetRtmpConfig(key)))
                        Channel.SetRtmpConfig(key, extraConfig[key]);
                }
            }
        }

        /// <summary>
        /// Places the bandwidth-test button 20 px left of OK on the same row, gives it OK's tab
        /// index and anchors it bottom-right.
        /// </summary>
        protected virtual void AlignBandwidthTesterButton(Control btnTestBW, Control btnOK)
        {
            SuspendLayout();
            btnTestBW.Location = new Point(btnOK.Left - btnTestBW.Width - 20, btnOK.Top);
            btnTestBW.TabIndex = btnOK.TabIndex;
            btnTestBW.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ResumeLayout();
        }

        /// <summary>
        /// Aligns the resize-method row with the codec column and the resolution row, and anchors
        /// the preset, audio-format and max-bitrate controls so they follow the form's right edge.
        /// </summary>
        protected virtual void AlignResizeControls(
            Control lblResizeMethod,
            Control cboResizeMethod,
            Control lblResolution,
            Control cboResolution,
            Control cboPreset,
            Control lblCodec,
            Control txtCodec,
            Control lblMaxBitrate,
            Control numMaxBitrate,
            Control cboAudioFormat
            )
        {
            SuspendLayout();
            cboResolution.Width = cboPreset.Width;
            lblResizeMethod.Location = new Point(lblCodec.Right - lblResizeMethod.Width, lblResolution.Top);
            cboResizeMethod.Location = new Point(txtCodec.Left, cboResolution.Top);
            cboPreset.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cboAudioFormat.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblMaxBitrate.Anchor = numMaxBitrate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            ResumeLayout();
        }

        /// <summary>
        /// Binds resize methods from config as int value → name. Negative, unparseable or duplicate
        /// values and empty names are skipped; without config the list is left as it was.
        /// </summary>
        protected void FillResizeMethodList(ListControl listControl)
        {
            if (OAuth != null)
            {
                var xmlDoc = OAuth.GetXmlConfig("config/resizeMethods");
                if (xmlDoc != null)
                {
                    var resizeMethods = xmlDoc.SelectNodes("resizeMethods/resizeMethod");
                    if (resizeMethods != null)
                    {
                        var methods = new Dictionary<int, string>();
                        foreach (var item in resizeMethods)
                        {
                            var node = (XmlNode)item;

                            int value;
                            try
                            {
                                value = int.Parse(Utils.GetXmlValueDef(node, "value", "-1"));
                                if (value < 0) continue;
                            }
                            catch { continue; }

                            var name = Utils.GetXmlValueDef(node, "name", null);
                            if (string.IsNullOrEmpty(name)) continue;

                            try { methods.Add(value, name); }
                            catch { }
                        }

                        var dataBindingSource = new BindingSource { DataSource = methods };
                        listControl.DataSource = null;
                        listControl.DisplayMember = "Value";
                        listControl.ValueMember = "Key";
                        listControl.DataSource = dataBindingSource;
                    }
                }
            }
        }

        /// <summary>
        /// Computed once per codec value and kept for the form's lifetime;
        /// MergeSupportedResolutions lets a subclass add or remove entries.
        /// </summary>
        protected internal virtual ResolutionList SupportedResolutions
        {
            get
            {
                ResolutionList ret;
                if (!supportedResolutions.TryGetValue(cboCodecValue, out ret))
                    supportedResolutions[cboCodecValue] = ret = MergeSupportedResolutions(GetSupportedResolutions(cboCodecValue));

                return ret;
            }
        }

        /// <summary>
        /// LongDesc serves as both display text and value.
        /// </summary>
        protected void FillResolutionList(ComboBox cbo)
        {
            cbo.DataSource = null;
            cbo.BeginUpdate();
            cbo.DataSource = SupportedResolutions;
            cbo.DisplayMember = "LongDesc";
            cbo.ValueMember = "LongDesc";
            cbo.EndUpdate();
        }

        /// <summary>
        /// Hook returning the codec's list unchanged; subclasses can merge service-specific
        /// resolutions.
        /// </summary>
        protected internal virtual ResolutionList MergeSupportedResolutions(ResolutionList codecSupportedResolutions)
        {
            return codecSupportedResolutions;
        }

        /// <summary>
        /// Shows the Key (label) and stores the Value (fps as decimal), where 0 means the stage
        /// rate.
        /// </summary>
        protected void FillFpsList(ComboBox cbo)
        {
            var dataBindingSource = new BindingSource { DataSource = GetSupportedFramerates(vCodecKey) };
            cbo.BeginUpdate();
            cbo.DataSource = null;
            cbo.DisplayMember = "Key";
            cbo.ValueMember = "Value";
            cbo.DataSource = dataBindingSource;
            cbo.EndUpdate();
        }

        /// <summary>
        /// Both device-specific libh264aver names share one resolution list. A config list is
        /// sorted and prefixed with a localized "current stage" entry; when the auth provider has
        /// none, the host's selected resolutions are returned without that entry. OAuth must be
        /// non-null.
        /// </summary>
        protected ResolutionList GetSupportedResolutions(string codec)
        {
            if (codec != null && (codec.Contains("AVerMedia H.264 Encoder") || codec.Contains("AVerMedia C875 H264 Encoder")))
                codec = "AVerMedia H.264 Encoder";
            var resolutions = OAuth.GetSupportedResolutions(codec);
            if (resolutions == null)
                resolutions = Host.SelectedResolutions;
            else
            {
                resolutions.Sort();
                resolutions.Insert(0, new Resolution { LongDesc = GetLocalizedText("DefaultStageResolution", "Current Stage Resolution") });
            }
            return resolutions;
        }

        /// <summary>
        /// The first entry, value 0, stands for the stage frame rate. Without config only "30" is
        /// added; duplicate labels in config make Add throw.
        /// </summary>
        protected Dictionary<string, decimal> GetSupportedFramerates(string codec)
        {
            var stageFrameRates = new Dictionary<string, decimal> { { GetLocalizedText("CurrentStageFps", "Current Stage FPS"), 0M } };
            var supportedFrameRates = OAuth.GetSupportedFramerates2(codec);
            if (supportedFrameRates == null)
                stageFrameRates.Add("30", 30);
            else
            {
                foreach (var framerate in supportedFrameRates) stageFrameRates.Add(framerate.Key, framerate.Value);
            }
            return stageFrameRates;
        }

        /// <summary>
        /// Convenience overloads for a channel that is not being edited or added.
        /// </summary>
        public void FixChannelSettings()
        {
            FixChannelSettings(false);
        }

        public void FixChannelSettings(bool isEditing)
        {
            FixChannelSettings(isEditing, false);
        }

        /// <summary>
        /// Normalises Channel for the current host. The before-hook runs first (it may create the
        /// channel and rebuilds the codec list); then the preset is checked against PresetList,
        /// unavailable hardware codecs fall back to DefaultCodec, the libh264nvext and libhevcnvext
        /// families query their capabilities for the chosen GPU, and audio settings are fixed. The
        /// argument assignment stores isAdding before the hook sees it.
        /// </summary>
        public void FixChannelSettings(bool isEditing, bool isAdding)
        {
            OnBeforeFixChannelSettings(isEditing, this.isAdding = isAdding);
            if (Channel == null)
            {
                Channel = ChannelDefaults.Clone();
                if (isNV || isAV1NV || isNVHevc)
                {
                    if (isNVHevc || isAV1NV || StaticClass.IsNVENCSDK12PresetAvail)
                    {
                        Channel.NVENCPresets = new[] { "P6" };
                        Channel.Preset = "P6";
                    }
                    else
                    {
                        Channel.NVENCPresets = new[] {"DEFAULT"};
                        Channel.Preset = "DEFAULT";
                    }
                }
            }
            else if (!string.IsNullOrEmpty(Channel.Preset) && PresetList.IndexOf(PresetList.SingleOrDefault(x => x.Value == Channel.Preset.Split('&')[0])) == -1)
            {
                Channel.Preset = string.Empty;
                if (isNV || isAV1NV || isNVHevc)
                {
                    if (isNVHevc || isAV1NV || StaticClass.IsNVENCSDK12PresetAvail)
                        Channel.NVENCPresets = new[] { "P6" };
                    else
                        Channel.NVENCPresets = new[] {"DEFAULT"};
                }
                else
                    Channel.X264Presets = new[] { "veryfast" };
            }

            // Each hardware family is kept only if the host still reports that encoder; the two
            // "vce" H.264 keys share one check. Channel.VCodec must be non-null for Regex.IsMatch.
            if ((Regex.IsMatch(Channel.VCodec, "libh264aver") && !Host.IsHwEncoderAvailable("AVerMedia H.264 Encoder")) ||
                (Regex.IsMatch(Channel.VCodec, "libav1nvext") && !Host.IsHwEncoderAvailable("NVENC AV1")) ||
                (Regex.IsMatch(Channel.VCodec, "libav1qs2ext") && !Host.IsHwEncoderAvailable("Quick Sync AV1")) ||
                (Regex.IsMatch(Channel.VCodec, "libav1vce2ext") && !Host.IsHwEncoderAvailable("AMD VCE AV1")) ||
                (Regex.IsMatch(Channel.VCodec, "libh264qsext") && !Host.IsHwEncoderAvailable("Quick Sync H.264")) ||
                (Regex.IsMatch(Channel.VCodec, "libhevcqs2ext") && !Host.IsHwEncoderAvailable("Quick Sync H.265")) ||
                (Regex.IsMatch(Channel.VCodec, "libh264vce2ext|libh264vceext") && !Host.IsHwEncoderAvailable("AMD VCE H.264")) ||
                (Regex.IsMatch(Channel.VCodec, "libhevcvce2ext") && !Host.IsHwEncoderAvailable("AMD VCE H.265")))
            {
                Channel.VCodec = DefaultCodec;
            }

            if (Regex.IsMatch(Channel.VCodec, "libh264nvext|libhevcnvext"))
            {
                // This pattern always has three groups even when it fails, so a missing or
                // non-numeric ADAPTERID leaves an empty group 2 and gpuIndex 0. Example:
                // "ex:ADAPTERID:1" gives 1.
                var regEx = new Regex(string.Format(@"(&?ex:{0}):([^&]+)", "ADAPTERID"), RegexOptions.IgnoreCase);

                var gpuIndex = 0;
                var regExParts = regEx.Match(Channel.CodecCommands ?? "");
                if (regExParts.Groups.Count < 3 || !int.TryParse(regExParts.Groups[2].Value, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out gpuIndex))
                    gpuIndex = 0;

                Channel.CodecCaps.MaxBFrames = Host.GetCodecCapValue(Channel.VCodec, gpuIndex, "NUM_MAX_BFRAMES");

                Channel.CodecCaps.SupportTemporalAQ = Host.GetCodecCapValue(Channel.VCodec, gpuIndex, "SUPPORT_TEMPORAL_AQ");

                Channel.CodecCaps.SupportLookahead = Host.GetCodecCapValue(Channel.VCodec, gpuIndex, "SUPPORT_LOOKAHEAD");
            }

            // Returns true when the Opus or AAC path handled the audio. The callback runs after
            // ACodec was set to libw7aac, so a new channel without that codec is switched to the
            // other AAC key while keeping the format ids chosen for it.
            if (FixChannelSettingsAud(true, () =>
            {
                if (!isEditing)
                {
                    if (!HasWin7Aac)
                        Channel.ACodec = CodecKeys.AacLc;
                }

                if (devDebug) Utils.WriteToDebugView(string.Format("HasWin7Aac={0}, ACodec={1}", HasWin7Aac, Channel.ACodec));
            }))
            {
                // no op
            }
            else if (Channel.ACodec == CodecKeys.Speex || !Mp3Enabled)
            {
                Channel.ACodec = CodecKeys.Speex;
                Channel.AudioFormat = SpeexAudioFormat;
                var abr = 12;
                var p = int.TryParse(Channel.ABitRate, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out abr);
                Channel.ABitRate = GetClosestAudioBitrate(abr, 12).ToString();

                OnAfterFixChannelSettings(isEditing);
            }
            else if (Mp3Enabled && Channel.ACodec.Equals(CodecKeys.Mp3))
            {
                // just fix the format

                string useFormat = null;

                // match acodec && audioformat settings
                foreach (var kvp in AudioFormatsEx)
                {
                    if (!Regex.IsMatch(kvp.Key, CodecKeys.Mp3)) continue;
                    // The pattern is unanchored and built from the stored format, so it matches
                    // any key containing "<format>|".
                    if (Regex.IsMatch(kvp.Key, Channel.AudioFormat + @"\|"))
                    {
                        useFormat = kvp.Key.Substring(0, kvp.Key.IndexOf('|'));
                        break;
                    }
                }

                // match acodec only 
                if (string.IsNullOrEmpty(useFormat))
                {
                    foreach (var kvp in AudioFormatsEx)
                    {
                        if (!Regex.IsMatch(kvp.Key, CodecKeys.Mp3)) continue;
                        useFormat = kvp.Key.Substring(0, kvp.Key.IndexOf('|'));
                        break;
                    }
                }

                // match audiofromat only 
                if (string.IsNullOrEmpty(useFormat))
                {
                    foreach (var kvp in AudioFormats)
                    {
                        if (kvp.Key == 12) continue;
                        if (kvp.Key.ToString() == Channel.AudioFormat)
                        {
                            useFormat = kvp.Key.ToString();
                            break;
                        }
                    }
                }

                // first available 
                if (string.IsNullOrEmpty(useFormat))
                {
                    foreach (var kvp in AudioFormats)
                    {
                        if (kvp.Key == 12) continue;
                        useFormat = kvp.Key.ToString();
                        break;
                    }
                }
                Channel.AudioFormat = useFormat;

                int abr;
                int af;
                var p = int.TryParse(Channel.ABitRate, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out abr);
                var p2 = int.TryParse(Channel.AudioFormat, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out af);
                // The bitrate is snapped to the list of whichever format was chosen.
                Channel.ABitRate = GetClosestAudioBitrate(abr, af).ToString();

                OnAfterFixChannelSettings(isEditing);
            }
            else
                OnAfterFixChannelSettings(isEditing);
        }
        /// <summary>
        /// Normalises audio for Opus or AAC. With Opus enabled and the channel's "useFtl" config
        /// "1", or for a WHIP service, formats use keys 20 (mono) and 19 (stereo), and WHIP always
        /// gets Opus. An ACodec containing "aac", or any codec while MP3 is disabled, is forced to
        /// libw7aac with 18/17. Returns false when neither applies, leaving MP3 and Speex to the
        /// caller.
        /// </summary>
        public bool FixChannelSettingsAud(bool doAfterFix, Action postAacAction)
        {
            if ((OpusEnabled && Channel.GetRtmpConfig("useFtl") == "1") || Channel.IsWhipServiceTypeNow)
            {
                fixChannelSettingsAudInt(Channel.IsWhipServiceTypeNow?CodecKeys.Opus:Channel.ACodec, 20, 19);
                if (doAfterFix)
                    OnAfterFixChannelSettings(isEditing);
                return true;
            }
            else if (Regex.IsMatch(Channel.ACodec, Aac, RegexOptions.IgnoreCase) || !Mp3Enabled)
            {
                fixChannelSettingsAudInt(CodecKeys.AacW7, 18, 17);

                if (doAfterFix)
                    OnAfterFixChannelSettings(isEditing);

                if (postAacAction != null)
                    postAacAction();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same codec, format and bitrate fix to the channel's main audio settings and
        /// then to every extra audio entry.
        /// </summary>
        private void fixChannelSettingsAudInt(string acodecFixed, int monoKey, int stereoKey)
        {
            var abitrate = Channel.ABitRate;
            var format = Channel.AudioFormat;
            string abitrate2;
            string format2;
            string format3;

            fixChannelSettingsInt(acodecFixed, monoKey, stereoKey,
                ref abitrate, ref format, out format2);

            Channel.ACodec = acodecFixed;
            Channel.AudioFormat = format;
            Channel.AudioFormat2 = format2;
            Channel.ABitRate = abitrate;

            Channel.ForEachAudios((aud) =>
            {
                abitrate2 = aud.BitRate;
                format3 = aud.Format;
                fixChannelSettingsInt(acodecFixed, monoKey, stereoKey,
                    ref abitrate2, ref format3, out format2);
                aud.Codec = acodecFixed;
                aud.Format = format3;
                aud.Format2 = format2;
                aud.BitRate = abitrate2;
            });
        }

        /// <summary>
        /// Picks the nearest AAC/Opus format for the codec, converts it to "Hz/channels", then maps
        /// mono or stereo to the given key and snaps the bitrate. Example with the fallback tables:
        /// format "0", codec libw7aac, bitrate "160000" gives format "17", format2 "44100/2" and
        /// bitrate 160000, kept unchanged because the fallback bitrate table has no entry 17.
        /// </summary>
        private void fixChannelSettingsInt(string codec, int monoKey, int stereoKey, ref string bitrate, ref string format, out string format2)
        {
            var closestAacFormat = GetClosestAacAudioFormatEx(format, codec);
            if (string.IsNullOrEmpty(closestAacFormat))
            {
                int formatNumber;
                if (int.TryParse(format, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out formatNumber))
                {
                    closestAacFormat = GetClosestAacAudioFormat(formatNumber).ToString();
                }
            }

            if (string.IsNullOrEmpty(closestAacFormat))
            {
                // When no related format can be found, the defaults' format is used.
                closestAacFormat = ChannelDefaults.AudioFormat;
            }

            var use = closestAacFormat;
            var use2 = FixAudioFormat(use);

            int abrisn;
            var abp = int.TryParse(use, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out abrisn);

            int abr2;
            var testParse = int.TryParse(bitrate, NumberStyles.Integer, CultureInfo.InvariantCulture, out abr2);
            var use3 = GetClosestAudioBitrate(abr2, abrisn);

            // The final format depends only on channel count; the rate chosen above survives only
            // in the bitrate snapping.
            abrisn = use2.EndsWith("/1") ? monoKey : stereoKey;
            use = abrisn.ToString();
            use2 = FixAudioFormat(use);
            use3 = GetClosestAudioBitrate(use3, abrisn);

            format = use;
            format2 = use2;
            bitrate = use3.ToString();
        }

        /// <summary>
        /// Queries capabilities with GPU index -1 for the main codec and for each extra video
        /// output.
        /// </summary>
        public void FixChannelSettings_CodecCapsHwCodec()
        {
            Channel.CodecCaps.MaxBFrames = Host.GetCodecCapValue(Channel.VCodec, -1, "NUM_MAX_BFRAMES");

            Channel.CodecCaps.SupportTemporalAQ = Host.GetCodecCapValue(Channel.VCodec, -1, "SUPPORT_TEMPORAL_AQ");

            Channel.CodecCaps.SupportLookahead = Host.GetCodecCapValue(Channel.VCodec, -1, "SUPPORT_LOOKAHEAD");

            Channel.CodecCaps.SupportBFrames = Host.GetCodecCapValue(Channel.VCodec, -1, "BFrames");

            if (Channel.Videos != null)
            {
                foreach (var vid in Channel.Videos)
                {
                    var v = vid;
                    v.CodecCaps.MaxBFrames = Host.GetCodecCapValue(v.VCodec, -1, "NUM_MAX_BFRAMES");

                    v.CodecCaps.SupportTemporalAQ = Host.GetCodecCapValue(v.VCodec, -1, "SUPPORT_TEMPORAL_AQ");

                    v.CodecCaps.SupportLookahead = Host.GetCodecCapValue(v.VCodec, -1, "SUPPORT_LOOKAHEAD");

                    v.CodecCaps.SupportBFrames = Host.GetCodecCapValue(v.VCodec, -1, "BFrames");
                }
            }
        }

        /// <summary>
        /// Hook for subclasses, called at the end of the two-argument version.
        /// </summary>
        protected virtual void OnBeforeFixChannelSettings(bool isEditing)
        {
            // no op
        }

        /// <summary>
        /// A missing channel is created from defaults, marked as added, and only the one-argument
        /// hook runs, without rebuilding codecs. Otherwise the editing flag is stored, the audio
        /// bitrate is captured (licensed hosts only), quality is cleared for CBR modes "1" and "2",
        /// the codec list is rebuilt, and when editing, a frame rate not in the supported list is
        /// cleared along with its frame time. Services that are not isAdvanced take rtmp_2ch from
        /// the defaults.
        /// </summary>
        protected virtual void OnBeforeFixChannelSettings(bool isEditing, bool isAdding)
        {
            if (Channel == null)
            {
                this.isAdding = true;
                Channel = ChannelDefaults.Clone();
                if (isNV) Channel.Preset = "DEFAULT";

                OnBeforeFixChannelSettings(isEditing);
                return;
            }

            this.isEditing = isEditing;

            if (Host.HasLicense())
                int.TryParse(Channel.ABitRate, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out abr);

            if (Channel.CBR == "1" || Channel.CBR == "2") Channel.Quality = "";
            Utils.WriteToDebugView("InitializeCodecs... start", "devdebug");
            InitializeCodecs();
            Utils.WriteToDebugView("InitializeCodecs... end", "devdebug");

            if (isEditing)
            {
                if (!string.IsNullOrEmpty(Channel.Framerate))
                {
                    decimal fps;
                    // Example: "29.97" must equal a listed value exactly; otherwise both rate and
                    // frame time are cleared.
                    if (decimal.TryParse(Channel.Framerate, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out fps))
                    {
                        var supported = GetSupportedFramerates(vCodecKey);
                        if (supported.FirstOrDefault(kvp => kvp.Value == fps).Key == null)
                        {
                            Channel.Framerate = null;
                            Channel.Frametime = null;
                        }
                    }
                    else
                    {
                        Channel.Framerate = null;
                        Channel.Frametime = null;
                    }
                }
                else
                    Channel.Frametime = null;
            }

            if (!isAdvanced)
            {
                var rtmp_2ch = ChannelDefaults2.GetRtmpConfig("rtmp_2ch");
                Channel.SetRtmpConfig("rtmp_2ch", rtmp_2ch);
            }

            OnBeforeFixChannelSettings(isEditing);
        }

        /// <summary>
        /// For new channels on hosts that allow a chosen network adapter, the adapter saved for
        /// this account (ProfileId2), or else for the service user (ProfileId), is applied and
        /// forced unless the host picks adapters itself. A 192000 bit/s bitrate captured before
        /// normalisation is restored when the format is 17 or 18 and that format's list contains
        /// 192000.
        /// </summary>
        protected virtual void OnAfterFixChannelSettings(bool isEditing)
        {
            if (Channel == null)
                return;

            // bind NIC?
            if (!isEditing && Host != null && Host.AllowCustomNIC)
            {
                var rtmp_nic = GetProfileData<string>(ProfileId2, "rtmp_nic");
                if (string.IsNullOrEmpty(rtmp_nic)) rtmp_nic = GetProfileData<string>(ProfileId, "rtmp_nic");
                if (!string.IsNullOrEmpty(rtmp_nic))
                {
                    Channel.SetRtmpConfig("rtmp_nic", rtmp_nic);
                    if (!Host.AutoSelectNIC)
                        Channel.SetRtmpConfig("rtmp_forcenic", "1");
                }
            }

            if (abr == 192000)
            {
                int af;
                if (int.TryParse(Channel.AudioFormat, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out af) &&
                    (af == 17 || af == 18))
                {
                    var found = false;
                    foreach (var kvp in AudioBitrates)
                    {
                        if (kvp.Key == af)
                        {
                            found = kvp.Value.Contains(192000);
                            if (found) break;
                        }
                    }
                    if (found)
                        Channel.ABitRate = abr.ToString();
                }
            }
        }

        /// <summary>
        /// Runs a bandwidth test on a copy of the channel tuned for testing. Channel, Host and
        /// OAuth must be set or an ApplicationException is thrown. With the host's UI the host runs
        /// the test, Cancel counts as failure and null is returned; while streaming a message is
        /// shown instead. Otherwise a BandwidthTester is started and returned, or null if setup
        /// throws, the exception being logged.
        /// </summary>
        public virtual BandwidthTester TestBandwidthEx(TestBandwidthDialogOptions options)
        {
            if (Channel == null) throw new ApplicationException("Channel is not set.");
            if (Host == null) throw new ApplicationException("Host is not set.");
            if (OAuth == null) throw new ApplicationException("OAuth is not set.");

            int streamStarted;
            if (options.UseCoreBwTestUi)
            {
                var coreRet = Host.TestBandwidth3(Channel, OnTestBwSuccess, OnTestBwFailure, OnTestBwProgressChanged, options);
                if (coreRet == DialogResult.Cancel)
                    OnTestBwFailure(null);
                return null;
            }

            if (int.TryParse(Host.GetProperty("isstreaming"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out streamStarted) && streamStarted == 1)
            {
                var dlgret = frmMessageBox.Show("msgCantTestBandwidthWhileStreaming", GetLocalizedText("lblLoginTitle"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return null;
            }

            BandwidthTester ret = null;
            try
            {
                // The test always uses the software encoder with the "superfast" speed and no
                // quality target, regardless of the channel's codec.
                var use = Channel.Clone();
                use.VCodec = "libx264ext";
                use.Preset = "";
                use.X264Presets = new[] { "superfast" };
                use.Quality = "";

                int videoBitrate, audioBitrate, maxBitrate;
                // Without an explicit limit, video "1000k" and audio 128000 bit/s give 1000 + 128
                // = 1128 kbit/s. With one, 5 is subtracted, so "3000" gives 2995, and the audio
                // figure stays in bits per second.
                if (string.IsNullOrEmpty(options.MaxBitrate) || !int.TryParse(options.MaxBitrate, out videoBitrate))
                {
                    var valid = int.TryParse(use.MaxBitrate.Replace("k", ""), out videoBitrate);
                    var valid2 = int.TryParse(use.ABitRate, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out audioBitrate);
                    audioBitrate = audioBitrate / 1000;
                    maxBitrate = videoBitrate + audioBitrate;
                }
                else
                {
                    var valid = int.TryParse(use.ABitRate, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out audioBitrate);
                    maxBitrate = videoBitrate - 5;
                }
                use.MaxBitrate = string.Format("{0}", maxBitrate);

                var getFps = Convert.ToString(Host.CallFunction2("getframerate"));
                var fps = 0F;
                if (!string.IsNullOrEmpty(getFps))
                {
                    var fpsParsed = float.TryParse(getFps, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out fps);
                }

                // Example: 1128 kbit/s at 30 fps is 37.6 kbit per frame; times 3 is 112.8, rounded
                // up to a "113k" buffer. Holding Ctrl lets BandwidthTester choose another
                // multiplier.
                var kbitsPerFrame = 1F * maxBitrate / fps;
                var mult = 3f;
                if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                {
                    mult = BandwidthTester.GetBufSizeMultiplier(mult);
                }
                use.BufferSize = string.Format("{0}k", (int)Math.Ceiling(kbitsPerFrame * mult));

                var sb = new StringBuilder();
                sb.AppendFormat("ex:bitrate:{0}", maxBitrate);
                sb.Append("&ex:filler:1");
                sb.Append("&ex:slice-max-size:1500");
                sb.Append("&ex:tune:zerolatency");
                sb.Append("&ex:fps&ex:intra-refresh:1");

                use.CodecCommands = sb.ToString();

                use.ACodec = CodecKeys.Speex;
                use.AudioFormat = SpeexAudioFormat;
                decimal gopSecs;
                bool bFrames;
                string bInput;
                int bRef;
                bool enableAq, lookaheadEnabled, temporalAqEnabled;
                use.GetSpeexParams(out gopSecs, out bFrames, out bInput, out bRef, out enableAq, out lookaheadEnabled,
                    out temporalAqEnabled);
                // The test stream uses Speex mono audio and a one-second GOP; the other encoder
                // parameters are copied back unchanged.
                gopSecs = 1;
                use.SetSpeexParams(gopSecs, bFrames, "5750", bRef, enableAq, lookaheadEnabled, temporalAqEnabled);

                ret = new BandwidthTester(this, use, maxBitrate, OnTestBandwidthExSuccess, OnTestBandwidthExFailure, OnTestBandwidthExProgressChanged)
                {
                    OriginalVideoBitrate = videoBitrate,
                    OriginalAudioBitrate = audioBitrate,
                    DialogOptions = options
                };
                ret.Start();
            }
            catch (Exception ex)
            {
                Utils.WriteToDebugView("Bandwidth tester failed.\r\n" + ex);
                Utils.LogException(ex, "Bandwidth tester failed.", "", "");
            }

            return ret;
        }

        /// <summary>
        /// Services that support ad triggering override this.
        /// </summary>
        public virtual bool SupportsAds
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a single HotKey element whose name is "Broadcaster_TriggerAds_" plus the channel
        /// name and whose description is the localized text with the channel name inserted.
        /// </summary>
        public virtual string GetAdsHotkeysXml(Channel channel)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<HotKey/>");
            Xml.SetAttribute(doc, doc.FirstChild, "name", Xml.XmlEscape("Broadcaster_TriggerAds_" + channel.Name));
            Xml.SetAttribute(doc, doc.FirstChild, "desc", Xml.XmlEscape(string.Format(GetLocalizedText("BroadcasterTriggerAds"), channel.Name)));
            return doc.InnerXml;
        }

        protected virtual void OnTestBwProgressChanged(TestBandwidthProgressEventArgs obj)
        {
            if (devDebug) Utils.WriteToDebugView(string.Format("{0}.OnTestBwProgressChanged", _className));
        }

        protected virtual void OnTestBwFailure(TestBandwidthEventArgs obj)
        {
            if (devDebug) Utils.WriteToDebugView(string.Format("{0}.OnTestBwFailure", _className));
        }

        protected virtual void OnTestBwSuccess(TestBandwidthEventArgs obj)
        {
            if (devDebug) Utils.WriteToDebugView(string.Format("{0}.OnTestBwSuccess", _className));
        }

        /// <summary>
        /// The BandwidthTester callbacks below stop the tester on success and on failure;
        /// subclasses override them to use the results.
        /// </summary>
        protected virtual void OnTestBandwidthExProgressChanged(BandwidthTester sender, TestBandwidthProgressEventArgs obj)
        {
            if (devDebug) Utils.WriteToDebugView(string.Format("{0}.OnTestBandwidthExProgressChanged", _className));
        }

        protected virtual void OnTestBandwidthExFailure(BandwidthTester sender, TestBandwidthEventArgs obj)
        {
            if (devDebug) Utils.WriteToDebugView(string.Format("{0}.OnTestBandwidthExFailure", _className));
            sender.Stop();
        }

        protected virtual void OnTestBandwidthExSuccess(BandwidthTester sender, TestBandwidthEventArgs obj)
        {
            if (devDebug) Utils.WriteToDebugView(string.Format("{0}.OnTestBandwidthExSuccess", _className));
            sender.Stop();
        }

        /// <summary>
        /// Converts a format key to "rate in Hz/channels", looking first in AudioFormatsEx and then
        /// in the integer table. Example: "0" → "44.1 KHz stereo" → "44100/2"; "48 KHz 16 bit mono"
        /// → "48000/1". A key found in neither table is returned unchanged.
        /// </summary>
        public string FixAudioFormat(string key)
        {
            return FixAudioFormat(key, AudioFormatsEx);
        }

        public string FixAudioFormat(string key, Dictionary<string, string> audioFormats)
        {
            string val = null;
            foreach (var kvp in audioFormats)
            {
                if (kvp.Key.StartsWith(key + "|"))
                {
                    val = kvp.Value;
                    break;
                }
            }

            if (string.IsNullOrEmpty(val))
            {
                int format;
                // A non-numeric key parses as 0, so the integer-table lookup then uses format 0's
                // label.
                int.TryParse(key, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out format);
                var ret = AudioFormats.TryGetValue(format, out val);
            }

            if (string.IsNullOrEmpty(val))
                return key;

            var match2 = val.IndexOf(" KHz 16 bit ") > -1 ? " KHz 16 bit " : " KHz";
            var items = val.Split(new[] { match2 }, 2, StringSplitOptions.None);

            decimal rate;
            var r = decimal.TryParse(items[0], NumberStyles.Currency, NumberFormatInfo.InvariantInfo, out rate);

            return string.Format("{0:0}/{1}", rate * 1000, items[1].ToLower().Contains("mono") ? 1 : 2);
        }

        /// <summary>
        /// Snaps to the nearest bitrate allowed for a format; a format missing from the table
        /// returns the input unchanged.
        /// </summary>
        private int GetClosestAudioBitrate(int fromBitrate, int toFormat)
        {
            return GetClosestAudioBitrate2(fromBitrate, toFormat, AudioBitrates);
        }

        /// <summary>
        /// Ties keep the earlier, lower value because the arrays are sorted and equal differences
        /// are skipped; an exact match ends the scan. Example: 88000 in format 0 lies 8000 from
        /// both 80000 and 96000, giving 80000.
        /// </summary>
        public int GetClosestAudioBitrate2(int fromBitrate, int toFormat, Dictionary<int, int[]> audioBitrates)
        {
            if (!audioBitrates.ContainsKey(toFormat))
                return fromBitrate;

            var diff = int.MaxValue;
            var bitrate = fromBitrate;
            foreach (var br in audioBitrates[toFormat])
            {
                var currDiff = Math.Abs(br - fromBitrate);
                if (currDiff >= diff)
                    continue;

                diff = currDiff;
                bitrate = br;
                if (bitrate == fromBitrate)
                    break;
            }

            return bitrate;
        }

        private string GetClosestAacAudioFormatEx(string fromFormat, string fromCodec)
        {
            return GetClosestAacAudioFormatEx2(fromFormat, fromCodec, AudioFormatsEx);
        }

        /// <summary>
        /// Returns the format number of the AAC/Opus entry closest to fromFormat for fromCodec, or
        /// "" when no AAC/Opus key starts with fromFormat. The first pass wants the same format and
        /// codec; the second accepts the same format for any AAC/Opus codec and then picks, among
        /// fromCodec's entries with the same channel count, the nearest rate. Example: "0" with
        /// libw7aac lands on "0|libfaacext…" and then picks "17".
        /// </summary>
        public string GetClosestAacAudioFormatEx2(string fromFormat, string fromCodec, Dictionary<string, string> audioFormats)
        {
            var kvp = new KeyValuePair<string, string>();
            var found = false;
            foreach (var kvp1 in audioFormats)
            {
                if (!Regex.IsMatch(kvp1.Key, string.Format("{0}|{1}", Aac, CodecKeys.Opus), RegexOptions.IgnoreCase)) continue;
                // fromFormat and fromCodec are inserted into the pattern as they are; an anchored
                // "<format>|" prefix stops "1" from matching "10|".
                var m = Regex.Match(kvp1.Key, string.Format("^{0}\\|.*{1}", fromFormat, fromCodec), RegexOptions.IgnoreCase);
                if (!m.Success)
                    continue;
                kvp = kvp1;
                found = true;
                break;
            }

            if (string.IsNullOrEmpty(kvp.Key))
            {
                foreach (var kvp1 in audioFormats)
                {
                    if (!Regex.IsMatch(kvp1.Key, string.Format("{0}|{1}", Aac, CodecKeys.Opus), RegexOptions.IgnoreCase)) continue;
                    if (!Regex.IsMatch(kvp1.Key, "^" + fromFormat + @"\|", RegexOptions.IgnoreCase))
                        continue;
                    kvp = kvp1;
                    break;
                }
            }

            if (string.IsNullOrEmpty(kvp.Key))
                return string.Empty;

            var format = kvp.Key;
            var isMono = Regex.IsMatch(kvp.Value, "mono", RegexOptions.IgnoreCase);
            var stereo = isMono ? string.Empty : format;
            var mono = isMono ? format : string.Empty;

            if (!found)
            {
                var match = Regex.Match(kvp.Value, @"(.+)\sKHz", RegexOptions.IgnoreCase);
                var parsed = match.Groups[1].Value;
                var khz = Convert.ToDecimal(parsed, CultureInfo.InvariantCulture);

                var minDiff = decimal.MaxValue;
                foreach (var kvp2 in audioFormats)
                {
                    if (!Regex.IsMatch(kvp2.Key, fromCodec, RegexOptions.IgnoreCase))
                        continue;

                    var match2 = Regex.Match(kvp2.Value, @"(.+)\sKHz" + (isMono ? @"\smono" : @"\sstereo"),
                                             RegexOptions.IgnoreCase);
                    if (!match2.Success)
                        continue;
                    var parsed2 = match2.Groups[1].Value;
                    var khz2 = Math.Abs(Convert.ToDecimal(parsed2, CultureInfo.InvariantCulture) - khz);
                    if (!(khz2 < minDiff))
                        continue;

                    minDiff = khz2;
                    format = kvp2.Key;
                    if (Regex.IsMatch(kvp2.Value, "mono", RegexOptions.IgnoreCase))
                        mono = format;
                    else
                        stereo = format;
                    // Stops as soon as the candidate is the original format itself.
                    if (fromFormat == format.Substring(0, format.IndexOf('|')))
                        break;
                }
            }

            // Only the number before "|" is returned. If no candidate matched, the original
            // format's own number is kept.
            return isMono ? mono.Substring(0, mono.IndexOf('|')) : stereo.Substring(0, stereo.IndexOf('|'));
        }

        /// <summary>
        /// Nearest integer format by kHz, leaving out 48 kHz (8, 9) and Speex (12). Ties go to the
        /// first entry in table order. Example: 12 (16 kHz) gives 4, since 11.025 kHz is 4.975 away
        /// and 22.05 kHz is 6.05 away.
        /// </summary>
        private int GetClosestAacAudioFormat(int fromFormat)
        {
            var formats = new Dictionary<int, string>(AudioFormats);
            var rm8 = formats.Remove(8);
            var rm9 = formats.Remove(9);

            var ret = fromFormat;
            string fromKhzText = formats.ContainsKey(fromFormat) ? Regex.Match(formats[fromFormat], @"(.+)\sKHz", RegexOptions.IgnoreCase).Groups[1].Value : null;
            decimal fromKhz = Convert.ToDecimal(fromKhzText, CultureInfo.InvariantCulture);
            var minDiff = decimal.MaxValue;

            foreach (var kvp in formats)
            {
                if (kvp.Key == 12) continue; // skip speex
                string khzText = Regex.Match(kvp.Value, @"(.+)\sKHz", RegexOptions.IgnoreCase).Groups[1].Value;
                var khzDiff = Math.Abs(Convert.ToDecimal(khzText, CultureInfo.InvariantCulture) - fromKhz);
                if (khzDiff >= minDiff)
                    continue;
                minDiff = khzDiff;
                ret = kvp.Key;
                if (ret == fromFormat)
                    break;
            }

            return ret;
        }

        /// <summary>
        /// These three change handlers are hooks; the base does nothing.
        /// </summary>
        protected void OnAudioCodecChanged(object sender, CancelEventArgs cancelEventArgs)
        {
            // no op. handled in codec props
        }

        protected virtual void OnAudioFormatChanged(object sender, CancelEventArgs e)
        {
            // no op
        }

        protected virtual void OnAudioBitrateChanged(object sender, CancelEventArgs e)
        {
            // no op
        }

        /// <summary>
        /// Each prompt asks the host to show the licence offer identified by its second argument.
        /// </summary>
        private void PromptAacLicenseOffer()
        {
            Host.ShowPrompt(Utils.CoreAssemblyTitle, "AAC");
        }

        protected void PromptLicenseOfferForAvermedia()
        {
            Host.ShowPrompt(Utils.CoreAssemblyTitle, "libh264aver");
        }

        protected void PromptLicenseOffer(string ppid, string reqLicCode)
        {
            var promptRet = Host.ShowPrompt(Utils.CoreAssemblyTitle, ppid);
        }

        /// <summary>
        /// An AppDomain value overrides the built-in purchase page address.
        /// </summary>
        protected internal static string BuyPageUrl
        {
            get
            {
                object data = AppDomain.CurrentDomain.GetData("BuyPageUrl");
                return data == null ? "https://store.example/bc/buy#form" : data.ToString();
            }
        }

        /// <summary>
        /// Not assigned anywhere in this class, so it stays Guid.Empty unless a subclass overrides
        /// it.
        /// </summary>
        public virtual Guid ServiceId { get; private set; }

        /// <summary>
        /// Loads on first access; if that still yields nothing, a list with one empty entry is
        /// created, so callers always get at least one element.
        /// </summary>
        [Browsable(false)]
        public virtual ServicePropertiesList ServiceProfiles
        {
            get
            {
                if (_serviceProfiles == null)
                    ReloadProperties();
                if (_serviceProfiles == null)
                {
                    _serviceProfiles = new ServicePropertiesList { Id = ServiceId.ToString() };
                    _serviceProfiles.Add(new ServiceProperties());
                }
                return _serviceProfiles;
            }
        }

        /// <summary>
        /// Deserialises the host's stored data for ServiceId; without a Host or stored data a
        /// one-entry list is used, and the Id is always set.
        /// </summary>
        protected virtual void ReloadProperties()
        {
            if (Host!=null) _serviceProfiles = ServicePropertiesList.Deserialize(Host.LoadShareServiceData(ServiceId));
            if (_serviceProfiles == null)
                _serviceProfiles = new ServicePropertiesList { new ServiceProperties() };
            _serviceProfiles.Id = ServiceId.ToString();
        }

        /// <summary>
        /// Loads the named service's data only when a Host is set; unlike the parameterless version
        /// it adds no empty entry as a fallback.
        /// </summary>
        public virtual void ReloadProperties(string serviceId)
        {
            if (Host!=null)
            {
                _serviceProfiles = ServicePropertiesList.Deserialize(Host.LoadShareServiceData(serviceId));
                _serviceProfiles.Id = serviceId;
            }
        }

        public virtual void LoadServiceProfile(string serviceId)
        {
            ReloadProperties(serviceId);
        }

        /// <summary>
        /// Ensures at least one entry exists, then stores the serialised list under serviceId;
        /// errors are logged and not rethrown.
        /// </summary>
        public virtual void SaveServiceProfile(IAddinHost host, string serviceId)
        {
            try
            {
                if (host != null)
                {
                    if (ServiceProfiles.Count == 0)
                    {
                        ServiceProfiles.Add(new ServiceProperties());
                    }

                    host.StoreShareServiceData(serviceId, ServiceProfiles.Serialize());
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "error saving ServiceProfiles", "", "");
            }
        }

        /// <summary>
        /// Switches the cached profiles to profileId when they are missing, empty or belong to
        /// another id, stores the value (binary-serialised) in the first entry and saves it through
        /// Host right away. A null value is stored as null bytes.
        /// </summary>
        public void SetProfileData(string profileId, string name, object value)
        {
            if (_serviceProfiles == null || _serviceProfiles.Count == 0 || (!string.IsNullOrEmpty(_serviceProfiles.Id) && profileId != _serviceProfiles.Id))
                LoadServiceProfile(profileId);

            if (_serviceProfiles == null)
                _serviceProfiles = new ServicePropertiesList { Id = profileId };

            if (_serviceProfiles.Count == 0)
                _serviceProfiles.Add(new ServiceProperties());

            var scp = _serviceProfiles[0];

            Utils.WriteToDebugView(string.Format("serviceProperties is {0}null\r\nname = {1}\r\nvalue = {2}", scp != null ? "not " : "", (name != null ? (!string.IsNullOrEmpty(name) ? name : "empty") : "null"), value == null ? "null" : value.ToString()), "devdebug");

            var dat = ObjectToBytes(value);
            Utils.WriteToDebugView(string.Format("b is {0}null", dat == null ? "" : "not "), "devdebug");

            scp.SetDataProperty(name, dat);

            SaveServiceProfile(Host, profileId);
        }

        public T GetProfileData<T>(string profileId, string name)
        {
            return GetProfileData<T>(profileId, name, true);
        }

        /// <summary>
        /// Uses the same reload rule as SetProfileData and reads from the first entry. The stored
        /// object is converted with Convert.ChangeType, and a missing value or failed conversion
        /// returns default(T); for example a missing flag read as bool gives false. createProfile
        /// adds an empty list or entry when none exists.
        /// </summary>
        public T GetProfileData<T>(string profileId, string name, bool createProfile)
        {
            var retO = default(T);
            if (_serviceProfiles == null || _serviceProfiles.Count == 0 || (!string.IsNullOrEmpty(_serviceProfiles.Id) && profileId != _serviceProfiles.Id))
                LoadServiceProfile(profileId);

            if (_serviceProfiles == null && createProfile)
                _serviceProfiles = new ServicePropertiesList { Id = profileId };

            if (_serviceProfiles.Count == 0 && createProfile)
                _serviceProfiles.Add(new ServiceProperties());

            var serviceProperties = _serviceProfiles != null && _serviceProfiles.Count > 0 ? _serviceProfiles[0] : null;
            if (serviceProperties != null)
            {
                var databytes = serviceProperties.GetDataProperty(name);

                object o = databytes == null ? null : BytesToObject(databytes);
                if (o != null)
                {
                    try { retO = (T)Convert.ChangeType(o, typeof(T)); }
                    catch { }
                }
            }

            return retO;
        }

        /// <summary>
        /// Base64 form of the binary serialisation, or null for a null value.
        /// </summary>
        public static string ObjectToBase64String(object value)
        {
            if (value == null)
                return null;
            byte[] bytes = ObjectToBytes(value);
            return Convert.ToBase64String(bytes);
        }

        public static object Base64StringToObject(string value)
        {
            if (value == null)
                return null;
            byte[] bytes = Convert.FromBase64String(value);
            return BytesToObject(bytes);
        }

        /// <summary>
        /// Rebuilds an object from bytes written by ObjectToBytes; null bytes give null.
        /// </summary>
        public static object BytesToObject(byte[] data)
        {
            if (data == null)
                return null;
            var stream = new MemoryStream();
            var fmt = new BinaryFormatter();

            stream.Write(data, 0, data.Length);
            stream.Seek(0, SeekOrigin.Begin);
            var o = fmt.Deserialize(stream);
            return o;
        }

        /// <summary>
        /// Binary-serialises value, which must be of a serialisable type; null gives null.
        /// </summary>
        public static byte[] ObjectToBytes(object value)
        {
            if (value == null)
                return null;
            var fmt = new BinaryFormatter();
            var stream = new MemoryStream();

            fmt.Serialize(stream, value);

            byte[] ret = stream.ToArray();

            stream.Dispose();
            stream = null;

            return ret;
        }

        [Category("Channel Properties")]
        public virtual string ChannelLink { get; set; }

        /// <summary>
        /// Covers the whole form with a centred animated image and a dark background, and sets the
        /// wait cursor; repeated calls reuse both.
        /// </summary>
        protected virtual void ShowLoadingIndicator()
        {
            if (_loadingIndicator == null)
            {
                BackColor = Color.FromArgb(33, 33, 33);
                _loadingIndicator = new PictureBox();
                _loadingIndicator.Image = Properties.Resources.download;
                _loadingIndicator.SizeMode = PictureBoxSizeMode.CenterImage;
                Controls.Add(_loadingIndicator);
                _loadingIndicator.Dock = DockStyle.Fill;
            }

            if (_waitCursor == null)
                _waitCursor = new WaitCursor();

            _loadingIndicator.BringToFront();
            _loadingIndicator.Show();
        }

        /// <summary>
        /// Disposes the image and the picture box and removes it from the form, then disposes the
        /// wait cursor.
        /// </summary>
        protected virtual void HideLoadingIndicator()
        {
            if (_loadingIndicator != null)
            {
                _loadingIndicator.Image.Dispose();
                _loadingIndicator.Image = null;
                Controls.Remove(_loadingIndicator);
                _loadingIndicator.Hide();
                _loadingIndicator.Dispose();
                _loadingIndicator = null;
            }

            if (_waitCursor != null)
                _waitCursor.Dispose();
        }

        /// <summary>
        /// Draws each preset item in its localized text. For the selected item, a tooltip is shown
        /// while the list is dropped down, keyed "&lt;item&gt;_Tooltip". Any item containing
        /// "DEFAULT" (libh264nvext codecs) or "veryfast" (other codecs) uses the shared
        /// "Default_Tooltip" or "veryfast_Tooltip" key.
        /// </summary>
        protected void PresetComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            var cbo = sender as ComboBox;
            if (cbo == null || cbo.Items.Count == 0 || e.Index < 0 || e.Index > cbo.Items.Count - 1) return;

            var itemText = cbo.GetItemText(cbo.Items[e.Index]);
            var fromVeryFast = Regex.IsMatch(itemText, "veryfast", RegexOptions.IgnoreCase);
            var fromDefault = Regex.IsMatch(itemText, "DEFAULT", RegexOptions.IgnoreCase);

            e.DrawBackground();
            using (var brush = new SolidBrush(e.ForeColor))
            {
                e.Graphics.DrawString(GetLocalizedText(itemText, itemText), e.Font, brush, e.Bounds.Location);
            }

            if (TooltipControl != null && (e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                var ttText = new StringBuilder(itemText);
                if (isNV)
                {
                    if (fromDefault)
                    {
                        ttText.Length = 0;
                        ttText.Append("Default");
                    }
                }
                else
                {
                    if (fromVeryFast)
                    {
                        ttText.Length = 0;
                        ttText.Append("veryfast");
                    }
                }

                var ttLookup = ttText.Append("_Tooltip").ToString();
                ttText.Length = 0;
                if ((ttText = ttText.Append(GetLocalizedText(ttLookup, itemText))).Length > 0)
                    if (cbo.DroppedDown)
                        TooltipControl.Show(ttText.ToString(), cbo, e.Bounds.Right, e.Bounds.Bottom);
            }

            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Hides any tooltip left by the owner-draw handlers once the list closes.
        /// </summary>
        protected void PresetComboBox_DropDownClosed(object sender, EventArgs e)
        {
            if (TooltipControl == null) return;
            var cbo = sender as ComboBox;
            if (cbo == null) return;
            TooltipControl.Hide(cbo);
        }

        /// <summary>
        /// Reads the assembly file's version; a null location gives null, and a lookup failure
        /// gives "0.0".
        /// </summary>
        protected internal string FileVersion
        {
            get
            {
                var assemblyPath = GetType().Assembly.Location;
                string version;
                try
                {
                    var fvi = assemblyPath == null ? null : FileVersionInfo.GetVersionInfo(assemblyPath);
                    version = fvi == null ? null : fvi.FileVersion;
                }
                catch
                {
                    version = new Version().ToString();
                }

                return version;
            }
        }

        /// <summary>
        /// True when this form or any parent sits in a design-mode site; otherwise the
        /// LicenseManager usage mode covers construction inside the designer, before a site is
        /// assigned.
        /// </summary>
        public bool IsDesignerHosted
        {
            get
            {
                for (Control aControl = this; aControl != null; aControl = aControl.Parent)
                {
                    if (aControl.Site != null && aControl.Site.DesignMode)
                        return true;
                }
                return LicenseManager.UsageMode == LicenseUsageMode.Designtime;
            }
        }

        /// <summary>
        /// Minimal base form: fixed border, no minimize or maximize, double-buffered.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            ClientSize = new Size(284, 262);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ChannelProps";
            ResumeLayout(false);
        }

        /// <summary>
        /// Opens the channel's bandwidth-test log for appending with read/write sharing so other
        /// readers can follow it, with auto-flush on. Any failure returns null and the next
        /// WriteLogLine tries again.
        /// </summary>
        private StreamWriter GetLogWriter()
        {
            StreamWriter ret = null;
            try
            {
                var fi = new FileInfo(Channel.BandwidthTestLogfile);
                var s = fi.Open(FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                ret = new StreamWriter(s);
                ret.AutoFlush = true;
            }
            catch
            {
            }
            return ret;
        }

        /// <summary>
        /// Calls from other threads are queued onto the UI thread with BeginInvoke and return at
        /// once. Each line gets a "yyyy-MM-dd HH:mm:ss" timestamp; an empty message writes a blank
        /// line. Write errors are ignored.
        /// </summary>
        public void WriteLogLine(string message)
        {
            if (InvokeRequired) BeginInvoke(new Action<string>(WriteLogLine), message);
            else
            {
                if (_logwriter == null)
                {
                    _logwriter = GetLogWriter();
                }

                if (_logwriter != null)
                {
                    try
                    {
                        if (string.IsNullOrEmpty(message)) _logwriter.WriteLine();
                        else _logwriter.WriteLine("[{0}] {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), message);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Reflection without FlattenHierarchy finds only a public static MenuName declared on the
        /// runtime type itself, so a subclass must declare its own field or null is returned.
        /// </summary>
        public string GetMenuName()
        {
            var type = GetType();
            var menuNameField = type.GetField("MenuName", BindingFlags.Static | BindingFlags.Public);
            return menuNameField == null ? null : menuNameField.GetValue(type) as string;
        }

        public virtual void SetChannelDisplayName(string menuName, bool escapeAmpersand)
        {
            SetChannelDisplayName(menuName, Channel, escapeAmpersand);
        }

        /// <summary>
        /// Uses the runtime type's static MenuName, escaping "&amp;" for menus; nothing changes
        /// when it is absent or empty.
        /// </summary>
        public virtual void SetChannelDisplayName(Channel channel)
        {
            var menuNameField = GetType().GetField("MenuName", BindingFlags.Static | BindingFlags.Public);
            if (menuNameField != null)
            {
                var defaultDisplayName = (string)menuNameField.GetValue(this);
                if (!string.IsNullOrEmpty(defaultDisplayName))
                    SetChannelDisplayName(defaultDisplayName, channel, true);
            }
        }

        /// <summary>
        /// Builds the channel's display name from the menu name and the service. CustomRTMP uses
        /// the channel name, NicoVideo the user name, the local services just the menu name, and
        /// the JustinTV/Twitch pattern the stream channel. Other services use "menu - user -
        /// stream" (for example "Svc - u1 - ch1"), just the stream when user and stream are equal,
        /// or the channel name without a stream. escapeAmpersand doubles "&amp;" so menus show it
        /// literally.
        /// </summary>
        public virtual void SetChannelDisplayName(string menuName, Channel channel, bool escapeAmpersand)
        {
            // With no menu name and escaping off, an already escaped display name is turned back
            // to single ampersands.
            if (string.IsNullOrEmpty(menuName) && !string.IsNullOrEmpty(channel.DisplayName) && !escapeAmpersand)
            {
                channel.DisplayName = channel.DisplayName.Replace("&&", "&");
            }
            else if (!string.IsNullOrEmpty(menuName))
            {
                if (Regex.IsMatch(channel.ServiceName, "CustomRTMP", RegexOptions.IgnoreCase))
                    channel.DisplayName = string.Format("{0} - {1}", menuName,
                        channel.Name);
                else if (Regex.IsMatch(channel.ServiceName, "NicoVideo", RegexOptions.IgnoreCase))
                    channel.DisplayName = string.Format("{0} - {1}", menuName,
                        channel.Username);
                else if (Regex.IsMatch(channel.ServiceName, "LocalRecording|LocalStreaming|QuameLixNet",
                    RegexOptions.IgnoreCase))
                    channel.DisplayName = menuName;
                else if (Regex.IsMatch(channel.ServiceName, "JustinTV|Twitch", RegexOptions.IgnoreCase))
                    channel.DisplayName = string.Format("{0} - {1}", menuName, channel.StreamChannel);
                else
                    channel.DisplayName = string.Format("{0}",
                        !string.IsNullOrEmpty(channel.StreamChannel)
                            ? string.Format("{0} - {1}", menuName,
                                !string.Equals(channel.Username, channel.StreamChannel)
                                    ? string.Format("{0}{1}",
                                        !string.IsNullOrEmpty(channel.Username)
                                            ? channel.Username + " - "
                                            : "",
                                        channel.StreamChannel)
                                    : channel.StreamChannel)
                            : channel.Name);
            }
            else
            {
                channel.DisplayName = string.Format("{0}", channel.Name);
            }

            if (escapeAmpersand) channel.DisplayName = channel.DisplayName.Replace("&", "&&");
        }

        /// <summary>
        /// The user name is read from the AppDomain slot; null when nothing is stored.
        /// </summary>
        public string UserName
        {
            get
            {
                return (string)AppDomain.CurrentDomain.GetData("UserName");
            }
        }

        public bool Use64bitCodecs
        {
            get
            {
                return CodecKeys.Use64bitCodecs;
            }
        }

        public bool Use64bitHwCodecs
        {
            get
            {
                return CodecKeys.Use64bitHwCodecs;
            }
        }

        /// <summary>
        /// A null owner means this form; when the owner's control cannot be found or is hidden, the
        /// host's main form is used instead so prompts are not parented to an invisible window.
        /// </summary>
        private IWin32Window GetValidOwner(IWin32Window owner)
        {
            if (owner == null) owner = this;
            Control ownerCtrl = null;
            if (owner != null)
                ownerCtrl = Control.FromHandle(owner.Handle);

            // if owner is not visible use main form
            if (ownerCtrl == null || !ownerCtrl.Visible)
            {
                if (Host != null)
                    owner = (IWin32Window)Host.CallFunction2("getmainform");
            }
            return owner;
        }

        /// <summary>
        /// Prefers a static ServiceName field declared on the runtime type (public or not), then
        /// the channel's service name, then the static ServiceName field as seen from this class,
        /// then a generic phrase.
        /// </summary>
        protected internal string GetServiceName()
        {
            var type = GetType();
            var serviceNameField = type.GetField("ServiceName", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            string serviceName = null;
            if (serviceNameField != null) serviceName = serviceNameField.GetValue(type) as string;
            if (string.IsNullOrEmpty(serviceName))
            {
                serviceName = Channel != null && !string.IsNullOrEmpty(Channel.ServiceName) ? Channel.ServiceName : string.IsNullOrEmpty(ServiceName) ? "this service provider" : ServiceName;
            }
            return serviceName;
        }

        /// <summary>
        /// These overloads resolve an owner and a service name and then show the port-443 message.
        /// </summary>
        protected internal virtual void ShowPrompt_Port443Blocked()
        {
            ShowPrompt_Port443Blocked(this);
        }

        protected internal virtual void ShowPrompt_Port443Blocked(string serviceName)
        {
            ShowPrompt_Port443Blocked(this, serviceName);
        }

        protected internal virtual void ShowPrompt_Port443Blocked(IWin32Window owner)
        {
            ShowPrompt_Port443Blocked(GetValidOwner(this), GetMenuName());
        }

        protected internal virtual void ShowPrompt_Port443Blocked(IWin32Window owner, string serviceName)
        {
            ShowPrompt_Port443BlockedInt(GetValidOwner(owner), serviceName);
        }

        /// <summary>
        /// Static so it can be shown without a dialog instance; the service name is inserted into
        /// the message text.
        /// </summary>
        internal static void ShowPrompt_Port443BlockedInt(IWin32Window owner, string serviceName)
        {
            var ret = frmMessageBox.Show(owner, string.Format("QuameLix Broadcaster has detected that port TCP/443 is blocked. Authenticating to {0} requires unblocking of port TCP/443. Please click [here](http://help.example/how-to-unblock-port-443) to learn more." + Environment.NewLine + Environment.NewLine + "If you are unable to open port TCP/443 you may still be able to stream using 'CustomRTMP' and stream key.", serviceName), "Port 443 is blocked", null, MessageBoxIcon.Stop);
        }

        protected internal virtual void ShowPrompt_CantConnect(IWin32Window owner, string serviceName)
        {
            ShowPrompt_CantConnectInt(GetValidOwner(owner), serviceName);
        }

        protected internal virtual void ShowPrompt_CantConnect(IWin32Window owner)
        {
            ShowPrompt_CantConnectInt(GetValidOwner(this), GetMenuName());
        }

        /// <summary>
        /// Static counterpart for connection failures; the service name appears in both text and
        /// title.
        /// </summary>
        internal static void ShowPrompt_CantConnectInt(IWin32Window owner, string serviceName)
        {
            var dlgret = frmMessageBox.Show(owner,
                string.Format("QuameLix Broadcaster cannot seem to connect to {0}. Authenticating to {0} requires an internet connection and unblocking of port TCP/443."
                    , serviceName), string.Format("Cannot connect to {0}", serviceName),
                    null,
                    MessageBoxIcon.Stop);
        }

        /// <summary>
        /// Timeout passed to the host's port check; subclasses can change it.
        /// </summary>
        protected internal virtual int PortCheckTimeout
        {
            get
            {
                return portCheckTimeout;
            }
        }

        /// <summary>
        /// Overloads fill in the API domain, the timeout, this form as owner and no service name,
        /// then delegate to the full version.
        /// </summary>
        protected internal bool CheckPort443(bool showPromptIfClosed)
        {
            return CheckPort443(showPromptIfClosed, OAuth.ApiDomain, PortCheckTimeout);
        }

        protected internal bool CheckPort443(bool showPromptIfClosed, string domain)
        {
            return CheckPort443(showPromptIfClosed, domain, PortCheckTimeout);
        }

        protected internal bool CheckPort443(bool showPromptIfClosed, string domain, int checkTimeout)
        {
            return CheckPort443(showPromptIfClosed, domain, checkTimeout, this, null);
        }

        protected internal bool CheckPort443(bool showPromptIfClosed, string domain, int checkTimeout, IWin32Window owner, string serviceName)
        {
            return CheckPort443(showPromptIfClosed, domain, checkTimeout, false, false, owner, serviceName);
        }

        /// <summary>
        /// True only when the host reports the port open (a result above 0).
        /// </summary>
        protected internal bool CheckPort443(bool showPromptIfClosed, string domain, int checkTimeout, bool throwException, bool assumeClosedOnTimeout, IWin32Window owner, string serviceName)
        {
            return CheckPort443New(showPromptIfClosed, domain, checkTimeout, throwException, assumeClosedOnTimeout, owner, serviceName, true) > 0;
        }

        /// <summary>
        /// Asks the host to check TCP 443 on domain. Result -1 means no connection at all, 0 means
        /// the port is blocked, and each has its own prompt when showPrompt is set; without a
        /// service name the menu name is used. The host must return an int, which the cast
        /// requires.
        /// </summary>
        protected internal int CheckPort443New(bool showPrompt, string domain, int checkTimeout, bool throwException, bool assumeClosedOnTimeout, IWin32Window owner, string serviceName, bool checkConnection)
        {
            var res = (int)Host.CallFunction2("checkport", new object[] { domain, 443, checkTimeout, throwException, assumeClosedOnTimeout, checkConnection });
            if (res == -1)
            {
                if (showPrompt)
                {
                    if (serviceName == null) ShowPrompt_CantConnect(owner);
                    else ShowPrompt_CantConnect(owner, serviceName);
                }
            }
            else if (res == 0)
            {
                if (showPrompt)
                {
                    if (serviceName == null) ShowPrompt_Port443Blocked(owner);
                    else ShowPrompt_Port443Blocked(owner, serviceName);
                }
            }
            return res;
        }

        /// <summary>
        /// Queried once a Host exists and then cached; without a Host it reports false and asks
        /// again next time.
        /// </summary>
        public bool SupportsSegDur
        {
            get
            {
                if (supportsSegDur == null && Host != null)
                {
                    supportsSegDur = Host.GetProperty("SupportsSegDur") == "1";
                }
                return supportsSegDur.GetValueOrDefault(false);
            }
        }

        /// <summary>
        /// Cached after the first host read; missing data gives 0. The setter updates both the
        /// cache and the host's local data, and does nothing without a Host.
        /// </summary>
        public int FileSegmentType
        {
            get
            {
                if (fileSegmentType == null && Host != null)
                {
                    var resF = Host.CallFunction2("getlocaldata", "FileSegmentType");
                    int ret;
                    if (resF == null) ret = 0;
                    else int.TryParse((string)resF, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out ret);
                    fileSegmentType = ret;
                }
                return fileSegmentType.GetValueOrDefault(0);
            }

            set
            {
                if (Host != null)
                    Host.CallFunction2("setlocaldata", "FileSegmentType", (fileSegmentType = value).ToString());
            }
        }

        /// <summary>
        /// Type 0 means the value is the host's maximum file size; other types read it from the
        /// host's local data. Setting it with type 0 also updates the host's maximum file size, and
        /// the value is always saved to local data.
        /// </summary>
        public ulong FileSegmentValue
        {
            get
            {
                if (fileSegmentValue == null && Host != null)
                {
                    if (FileSegmentType == 0)
                        fileSegmentValue = (ulong)Host.GetMaxFileSize();
                    else
                    {
                        var resF = Host.CallFunction2("getlocaldata", "FileSegmentValue");
                        ulong ret;
                        if (resF == null) ret = 0;
                        else ulong.TryParse((string)resF, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out ret);
                        fileSegmentValue = ret;
                    }
                }
                return fileSegmentValue.GetValueOrDefault(0);
            }

            set
            {
                if (Host != null)
                {
                    if (FileSegmentType == 0)
                        Host.SetMaxFileSize(value);

                    Host.CallFunction2("setlocaldata", "FileSegmentValue", (fileSegmentValue = value).ToString());
                }
            }
        }

        protected internal virtual void OnVideoEncodingReconfigClick(object sender, CancelEventArgs e)
        {
            // no op
        }

        /// <summary>
        /// Reads the default, included and excluded resolution lists from the
        /// "&lt;dll&gt;.config.xml" file beside the DLL. External XML resolution is turned off. A
        /// missing or empty file gives empty lists, and any error keeps whatever was read before
        /// it.
        /// </summary>
        public static ResolutionList GetDefaultResolutions(string dllFile, out ResolutionList incList, out ResolutionList excList)
        {
            var ret = new ResolutionList();
            incList = new ResolutionList();
            excList = new ResolutionList();
            try
            {
                var configXmlFile = new FileInfo(Path.ChangeExtension(dllFile, ".config.xml"));
                if (configXmlFile.Exists && configXmlFile.Length > 0)
                {
                    var xdoc = new XmlDocument { XmlResolver = null };
                    xdoc.Load(configXmlFile.FullName);
                    var inode = xdoc.SelectSingleNode("config/wizard/defaultResolutions");
                    if (inode != null)
                    {
                        ret.FromXml(inode.InnerXml);
                    }
                    inode = xdoc.SelectSingleNode("config/wizard/includedResolutions");
                    if (inode != null)
                    {
                        incList.FromXml(inode.InnerXml);
                    }
                    inode = xdoc.SelectSingleNode("config/wizard/excludedResolutions");
                    if (inode != null)
                    {
                        excList.FromXml(inode.InnerXml);
                    }
                }
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// Lists network adapters for the NIC choice, starting with a "let the system decide" entry
        /// whose value is null. Receive-only and loopback adapters are skipped, as are adapters
        /// that are not up (unless the NIC_UPONLY config says otherwise) and those whose
        /// description contains "Teredo" (unless NIC_TEREDO allows them). Adapters are keyed by
        /// description, so the first one with a given description wins.
        /// </summary>
        protected void FillAdapterList(ComboBox cboAdapter)
        {
            var nicDict = new Dictionary<string, string> { { GetLocalizedText("lblNic_System", "Let the system decide"), null } };
            NetworkInterface[] nics = null;
            try { nics = NetworkInterface.GetAllNetworkInterfaces(); }
            catch (Exception) { }
            if (nics != null)
            {
                for (var i = 0; i < nics.Length; i++)
                {
                    var nic = nics[i];
                    if (devDebug) Utils.WriteToDebugView(string.Format("{0} ({1}) - {2}, IsReceiveOnly={3}, Type={4}, Status={5}", nic.Name, nic.Id, nic.Description, nic.IsReceiveOnly, nic.NetworkInterfaceType, nic.OperationalStatus));
                    if (nic.IsReceiveOnly ||
                        nic.NetworkInterfaceType == NetworkInterfaceType.Loopback ||
                        (nic.OperationalStatus != OperationalStatus.Up
                          && StaticClass.CheckConfig<bool>("NIC_UPONLY", "nic_uponly", true))
                        || (nic.Description.Contains("Teredo") && !StaticClass.CheckConfig<bool>("NIC_TEREDO", "nic_teredo", false)))
                    {
                        if (devDebug) Utils.WriteToDebugView(" -skipped");
                        continue;
                    }
                    if (nicDict.ContainsKey(nic.Description))
                    {
                        if (devDebug) Utils.WriteToDebugView(" -already exists");
                        continue;
                    }
                    nicDict.Add(nic.Description, nic.Id);
                    if (devDebug) Utils.WriteToDebugView(" -added");
                }
            }

            var dataBindingSource = new BindingSource { DataSource = nicDict };
            cboAdapter.DataSource = null;
            cboAdapter.BeginUpdate();
            cboAdapter.DisplayMember = "Key";
            cboAdapter.ValueMember = "Value";
            cboAdapter.DataSource = dataBindingSource;
            cboAdapter.EndUpdate();
        }

        /// <summary>
        /// The host property "resolution:maxallowed(&lt;ServiceName&gt;)" holds "width,height", for
        /// example "1920,1080". A malformed part parses as 0. When the property is absent the
        /// fields stay null, so the host is asked again on the next read and 0 is returned.
        /// </summary>
        protected int MaxAllowedResHeight
        {
            get
            {
                if (maxAllowedResHeight == null)
                {
                    PopulateMaxAllowedResolution();
                }
                return maxAllowedResHeight.GetValueOrDefault(0);
            }
        }

        protected int? MaxAllowedResWidth
        {
            get
            {
                if (maxAllowedResWidth == null)
                {
                    PopulateMaxAllowedResolution();
                }
                return maxAllowedResWidth.GetValueOrDefault(0);
            }
        }

        private void PopulateMaxAllowedResolution()
        {
            var propValue = Host.GetProperty(string.Format("resolution:maxallowed({0})", ServiceName));
            if (!string.IsNullOrEmpty(propValue))
            {
                var parts = propValue.Split(new[] {','}, 2);
                if (parts.Length > 1)
                {
                    int w;
                    var pw = int.TryParse(parts[0], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out w);
                    int h;
                    var ph = int.TryParse(parts[1], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out h);
                    maxAllowedResHeight = h;
                    maxAllowedResWidth = w;
                }
            }
        }

        /// <summary>
        /// Follows the shared StaticClass setting; the setter has no effect here.
        /// </summary>
        public virtual bool UseGeneralSampleRate
        {
            get
            {
                return StaticClass.UseGeneralSampleRate;
            }
            set
            {
                // no op
            }
        }

        public virtual bool OpusEnabled
        {
            get;
            protected set;
        }

        /// <summary>
        /// Passes a status code for this channel to the host; Channel must be set when a Host
        /// exists.
        /// </summary>
        public void SetBroadcastStatusCode(string code)
        {
            if (Host == null) return;

            Host.CallFunction2("setbroadcaststatuscode", code, Channel.Name, Channel.DisplayName);
        }

        public void SetBroadcastStatusText(string code, string text)
        {
            if (Host == null) return;

            Host.CallFunction2("setbroadcaststatustext", code, text, Channel.Name);
        }

        /// <summary>
        /// Fills the save event with related-widgets data from config. The offer is shown only
        /// while adding a channel, when the user has not opted out and when the widget list is
        /// non-empty.
        /// </summary>
        public virtual void OnSaveChannels(SaveChannelsEventArgs e)
        {
            e.RelatedWidgetsCsv = OAuth.GetConfig("config/relatedWidgets", true);
            e.ShowWidgetsOffer = isAdding && !DontShowWidgetsOffer && !string.IsNullOrEmpty(e.RelatedWidgetsCsv);
            e.ServiceName = OAuth.GetConfig("config/relatedWidgets", "keyword", null);
        }

        private const string DONTSHOWWIDGETSOFFER = "dontShowWidgetsOffer";

        public virtual void OnPostShowWidgetsOffer(bool dontShowAgain)
        {
            if (DontShowWidgetsOffer != dontShowAgain) DontShowWidgetsOffer = dontShowAgain;
        }

        /// <summary>
        /// Read once from the profile stored under the ServiceId text and cached; setting it saves
        /// to that profile immediately.
        /// </summary>
        public bool DontShowWidgetsOffer
        {
            get
            {
                if (dontShowWidgetsOffer == null) dontShowWidgetsOffer = GetProfileData<bool>(ServiceId.ToString(), DONTSHOWWIDGETSOFFER);
                return dontShowWidgetsOffer.Value;
            }
            set
            {
                dontShowWidgetsOffer = value;
                SetProfileData(ServiceId.ToString(), DONTSHOWWIDGETSOFFER, dontShowWidgetsOffer.Value);
            }
        }
        public bool StartStreamOnSave { get; set; }

        /// <summary>
        /// The wrapper form is created once and reused for later calls.
        /// </summary>
        public DialogResult ShowDialogCustom(Form owner)
        {
            if (bs2 == null) bs2 = new BaseForm2(this);
            return bs2.ShowDialogCustom(owner);
        }

        /// <summary>
        /// For the bare "libh264nvext" key the first device entry ("libh264nvext|…") is chosen;
        /// other keys must match exactly. If nothing matches, the first item is selected unless
        /// told otherwise. The cboCodec parameter hides the field of the same name.
        /// </summary>
        public void SetVideoCodecValueSafe(ComboBox cboCodec, string codecKey, bool selectFirstIfNoneMatched = true)
        {
            if (codecKey.Equals("libh264nvext"))
            {
                var first = VideoCodecs.FirstOrDefault(kvp => kvp.Key.StartsWith(codecKey));
                cboCodec.SelectedValue = first.Key;
            }
            else
            {
                cboCodec.SelectedValue = codecKey;
            }

            if (cboCodec.SelectedIndex < 0 && selectFirstIfNoneMatched)
                cboCodec.SelectedIndex = 0;
        }

        /// <summary>
        /// Built once, so the localized texts are those of the first access; keys are the stored
        /// mode names.
        /// </summary>
        protected List<KeyValuePair<string, string>> AspectModeList
        {
            get
            {
                return aspectModeList ??
                       (aspectModeList = new List<KeyValuePair<string, string>>
                       {
                           new KeyValuePair<string, string>("smart", GetLocalizedText("cboAspectModeSmart", "Smart (Default)")),
                           new KeyValuePair<string, string>("letterbox", GetLocalizedText("cboAspectModeLetterbox", "Letterbox")),
                           new KeyValuePair<string, string>("pad", GetLocalizedText("cboAspectModePad", "Pad")),
                           new KeyValuePair<string, string>("crop", GetLocalizedText("cboAspectModeCrop", "Crop")),
                           new KeyValuePair<string, string>("stretch", GetLocalizedText("cboAspectModeStretch", "Stretch"))
                       });
            }
        }

        protected void FillAspectModeList(ComboBox combo)
        {
            if (IsDesignerHosted)
                return;
            var bindingSource = new BindingSource { DataSource = AspectModeList };
            combo.DataSource = null;
            combo.BeginUpdate();
            combo.DisplayMember = "Value";
            combo.ValueMember = "Key";
            combo.DataSource = bindingSource;
            combo.EndUpdate();
        }

        /// <summary>
        /// Exact comparison, so only the bare libh264nvext, libhevcnvext and libx264ext keys are
        /// unlocked; any device-suffixed key such as "libh264nvext|0" counts as locked.
        /// </summary>
        public bool IsCbrLockedForCodec(string codecKey)
        {
            return !(codecKey == "libh264nvext" || codecKey == "libhevcnvext" || codecKey == "libx264ext");
        }

        /// <summary>
        /// Profile-data name under which custom extra parameters are stored; subclasses can rename
        /// it.
        /// </summary>
        protected virtual string CustomExtraParamsDataKey
        {
            get { return "customExtraParams"; }
        }

        protected virtual string ChannelNameOverride
        {
            get
            {
                return Channel.Name;
            }
        }

        /// <summary>
        /// Saves _customPreset as "key||params" entries joined by commas, for example
        /// "libx264ext||ex:a:1,libh264nvext|0||", only when it matches the codec list in length. If
        /// the parameters were last stored under neither the channel-specific id nor the base id,
        /// the base entry is cleared and the channel-specific id becomes current before writing.
        /// </summary>
        protected void SetCustomProfileData()
        {
            if (_customPreset == null) return;
            if (_customPreset.Length != cboCodec.Items.Count) return;

            var customSb = new StringBuilder();
            for (int i = 0; i < cboCodec.Items.Count; i++)
            {
                var kvp = (KeyValuePair<string, string>)cboCodec.Items[i];
                customSb.AppendFormat("{0}{1}||{2}", !string.IsNullOrEmpty(customSb.ToString()) ? "," : "", kvp.Key, _customPreset[i]);
            }

            if (currentProfileId != ProfileId + ChannelNameOverride && currentProfileId != ProfileId)
            {
                SetProfileData(ProfileId, CustomExtraParamsDataKey, null);
                currentProfileId = ProfileId + ChannelNameOverride;
            }

            SetProfileData(ProfileId + ChannelNameOverride, CustomExtraParamsDataKey, customSb.ToString());
        }

        /// <summary>
        /// Loads the custom parameters if needed and returns them, indexed in parallel with
        /// cboCodec's items.
        /// </summary>
        protected internal string[] GetCustomPreset()
        {
            GetCustomProfileData();
            return _customPreset;
        }

        /// <summary>
        /// Fills _customPreset only when it is missing or shorter than the codec list. The source
        /// is the channel-specific profile entry, then the base one, then the channel's
        /// CodecCommands. Entries are split at commas directly followed by a known codec key, so
        /// commas inside parameters survive. Example: "libx264ext||a,b,libh264nvext|0||c" gives
        /// libx264ext → "a,b" and libh264nvext|0 → "c".
        /// </summary>
        protected void GetCustomProfileData()
        {
            if (vCodecs != null && (_customPreset == null || _customPreset.Length < vCodecs.Count))
            {
                _customPreset = new string[vCodecs.Count];
                for (int i = 0; i < vCodecs.Count; i++)
                    _customPreset[i] = "";

                string dd = null;
                var customParamsCsv = GetProfileData<string>(ProfileId + ChannelNameOverride, CustomExtraParamsDataKey, false);
                if (!string.IsNullOrEmpty(customParamsCsv))
                {
                    dd = customParamsCsv;
                    currentProfileId = ProfileId + ChannelNameOverride;
                }
                else
                {
                    var customParamsCsv2 = GetProfileData<string>(ProfileId, CustomExtraParamsDataKey, false);
                    if (!string.IsNullOrEmpty(customParamsCsv2))
                    {
                        dd = customParamsCsv2;
                        currentProfileId = ProfileId;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(dd)) dd = Channel.CodecCommands;
                    }
                }

                if (!string.IsNullOrEmpty(dd))
                {
                    var ll = new Dictionary<string, string>();
                    var rx = new Regex(string.Format(@",(?={0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}|{11}|{12})", "libx264ext", "libh264aver", "libh264nvext", "libhevcnvext", "libav1nvext", "libav1qs2ext", "libav1vce2ext", "libh264qs2ext", "libh264qsext", "libhevcqs2ext", "libh264vce2ext", "libh264vceext", "libhevcvce2ext"));
                    foreach (var item in rx.Split(dd))
                    {
                        var parts = item.Split(new[] { "||" }, StringSplitOptions.None);
                        // Text without "||", such as raw CodecCommands, belongs to the channel's
                        // current codec.
                        if (parts.Length == 1)
                            ll[string.IsNullOrEmpty(Channel.VCodec) ? vCodecKey : Channel.VCodec] = parts[0];
                        else
                            ll[parts[0]] = parts[1];
                    }

                    // Each combo item takes the first parsed key it starts with, in parse order;
                    // empty parameters keep the slot "".
                    for (int i = 0; i < cboCodec.Items.Count; i++)
                    {
                        var kvp = (KeyValuePair<string, string>)cboCodec.Items[i];
                        foreach (var k in ll.Keys)
                        {
                            if (kvp.Key.StartsWith(k))
                            {
                                var custom = ll[k];
                                if (!string.IsNullOrEmpty(custom))
                                    _customPreset[i] = custom;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Number of view outputs reported by the host; 1 without a Host or when the answer is not
        /// an integer.
        /// </summary>
        public int ViewOutputsCount
        {
            get
            {
                if (Host == null) return 1;
                var ViewOutputsCountString = (string)Host.CallFunction2("getproperty", "broadcaster:viewoutputscount");
                int ViewOutputsCountInt;
                if (int.TryParse(ViewOutputsCountString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out ViewOutputsCountInt)) return ViewOutputsCountInt; else return 1;
            }
        }

        /// <summary>
        /// Routes the interface's ShowDialog to Form.ShowDialog.
        /// </summary>
        DialogResult IChannelProps.ShowDialog(IWin32Window owner) => ShowDialog(owner);
    }
}
