/*
 * Builds and runs the settings dialog for the local recording channel. It loads a saved Channel
 * into the audio, video, file-type, file-splitting and scene-target controls, lets the user edit
 * them, and writes them back into Channel when OK is pressed. Video quality is an index from 0 to
 * 3 into tables of codec command strings, one table per encoder family, and 4 means a custom
 * string kept per codec. The shared _preset field carries the current string between the quality,
 * codec and custom-config handlers, and isDisplaying stops those handlers from overwriting it
 * while DisplayChannel fills the controls. OnBeforeFixChannelSettings normalizes a stored channel
 * before it is shown, rebuilding its codec commands from the saved quality and from the encoders
 * the host reports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Globalization;
using System.ComponentModel.Design;
using System.Reflection;
using System.Resources;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;

using QuameLix.ControlLibrary;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace BriviRa.LocalRecording
{
    /// <summary>
    /// Channel properties form for the local recording service, built on ChannelProps. The base
    /// class supplies Channel, Host, the codec flags (isHw, isQS2, isAV1 and so on) and the preset
    /// fields used throughout.
    /// </summary>
    public class Props : ChannelProps
    {
        /// <summary>
        /// A new Guid is built from the same fixed text on every read, so the value never changes
        /// between calls or instances.
        /// </summary>
        public override Guid ServiceId { get { return new Guid("2d66bcb7-6631-4111-bc16-77e3da672e6d"); } }
        public static string ServiceName = "LocalRecording";
        public static string MenuName = "Local Recording";

        /// <summary>
        /// Shared bitmap loaded once from the add-in resources; every instance returns the same
        /// object.
        /// </summary>
        public static Bitmap ServiceIcon = Properties.Resources.record_button;

        /// <summary>
        /// Each read casts the base auth object to OAuth and points its ConfigFile at the XML file
        /// next to this assembly before returning it.
        /// </summary>
        internal override IAuth OAuth
        {
            get
            {
                var auth = (OAuth)base.OAuth;
                // Path.ChangeExtension swaps only the last extension, so an assembly at
                // dir\LocalRecording.dll gives dir\LocalRecording.config.xml.
                auth.ConfigFile = System.IO.Path.ChangeExtension(System.Reflection.Assembly.GetAssembly(this.GetType()).Location, ".config.xml");
                return auth;
            }
        }

        /// <summary>
        /// Starts from the base defaults, then makes two changes: a hardware codec choice and the
        /// mp4 file type.
        /// </summary>
        protected override Channel ChannelDefaults
        {
            get
            {
                Channel defaults = ChannelDefaults2;
                // The codec switches to libh264qsext only when the host reports low-power encoder
                // support and either this is a scene-bound recording channel or no default video
                // codec is set.
                if (Host.IsQS2ExtEncoderLowPowerSupported)
                {
                    if (isLRPresChannel || string.IsNullOrEmpty(DefaultVCodec))
                        defaults.VCodec = "libh264qsext";
                }
                // Every default channel records to mp4, whatever the codec.
                defaults.RecordingFileType = DefaultRecordingFileType;
                return defaults;
            }
        }

        /// <summary>
        /// File type used as a fallback whenever the chosen or saved type is rejected or missing.
        /// </summary>
        private const string DefaultRecordingFileType = "mp4";
        /// <summary>
        /// Keys into the channel's RTMP config dictionary; the same keys are read back by
        /// DisplayChannel, GetQualityIndex and OnBeforeFixChannelSettings.
        /// </summary>
        internal const string RtmpConfig_OptimizeYT = "optimizeYT";
        internal const string RtmpConfig_Quality = "quality";
        internal const string RtmpConfig_GopSec = "gopsec";

        /// <summary>
        /// Copied into Channel.ServiceName by SetChannel and btnOK_Click.
        /// </summary>
        protected string _serviceName;
        private readonly int _origFormHeight;
        private readonly int _origVideoEncodingHeight;
        private readonly int _origAudioEncodingTop;
        private readonly int _origResLabelTop;
        private readonly int _origResComboTop;
        private readonly int _origRecordingTop;

        /// <summary>
        /// Stored 0 below when Channel.VideoWidth and VideoHeight are written, so
        /// DontUseDefaultMixerResolution stays false unless both are set above 0.
        /// </summary>
        private decimal _prevNumMaxBitrateVal = 0;
        private int _videoWidth = 0;
        private int _videoHeight = 0;
        private VideoEncodingConfig veconfig = null;


        /// <summary>
        /// True only while DisplayChannel runs; cboQuality_SelectedIndexChanged skips its preset
        /// update during that time.
        /// </summary>
        private bool isDisplaying = false;
        private bool IsLoaded = false;
        /// <summary>
        /// Path to the XML file next to the assembly that lists allowed file types; set in the
        /// constructor.
        /// </summary>
        private readonly string _configFile;

        /// <summary>
        /// Static caches, shared by all instances, for the media library version and the GOP check
        /// derived from it.
        /// </summary>
        private static bool? _isGopSupported = null;
        private static string _mediaLibVersion = null;

        /// <summary>
        /// Mirrors Visible; prompts and license offers run only while it is true, and it is cleared
        /// during a prompt so a selection reset cannot raise a second prompt.
        /// </summary>
        bool isInteractive = false;
        private bool _widthFixed = false;
        private string _extra = "";

        /// <summary>
        /// True when the dialog edits a named scene-bound recording channel rather than the plain
        /// menu one; set in OnBeforeFixChannelSettings before the form loads.
        /// </summary>
        private bool isLRPresChannel = false;
        /// <summary>
        /// Lazily filled from host properties by MixerFps and MixerRes.
        /// </summary>
        decimal? _mixerFps = null;
        decimal? _mixerRes = null;

        /// <summary>
        /// Lazily filled cache for EnableFlvFileSplittingLR.
        /// </summary>
        private bool? enableFlvFileSplittingLR = null;

        private System.ComponentModel.IContainer components;
        private Button btnCancel;
        private GroupBox grpAudioEncoding;
        private ComboBoxEx2 cboAudioCodec;
        private ComboBox cboAudioBitrate;
        private ComboBox cboAudioFormat;
        private GroupBox grpVideoEncoding;
        private Button btnOK;
        private ToolTip toolTip1;
        ComboBoxEx2 cboFileType;
        NumericUpDownEx numSplitFilesAtValue;
        ComboBox cboSplitFilesAtUnit;
        private Label lblNSplitFilesAt;
        private ComboBox cboQuality1;
        private Panel pnlInformation;
        private Label lblQuality;
        private Label lblNCodec;
        private Panel pnlNConfigure;
        private PictureBox pictureBoxSettings;
        private Label lblNACodec;
        private Label lblNAudioBitrate;
        private Label lblNAudioFormat;
        private Panel pnlMainBorder;
        private Label lblVideoEncoding;
        private Label lblAudioEncoding;
        private Label lblNFileType;
        private Label lblOutput;
        private Label lblVersion;
        private Label lblInformation;
        /// <summary>
        /// Four x264 quality presets, standard to ultra high, index 0 to 3; the rate value steps
        /// down as the index rises. The Flv variant differs only in the preset name and is used
        /// when the file type is flv.
        /// </summary>
        private string[] X264Config = new string[] { "&ex:preset:ultrafast&ex:crf:23", "&ex:preset:ultrafast&ex:crf:20", "&ex:preset:ultrafast&ex:crf:17", "&ex:preset:ultrafast&ex:crf:14" };
        private string[] X264ConfigFlv = new string[] { "&ex:preset:veryfast&ex:crf:23", "&ex:preset:veryfast&ex:crf:20", "&ex:preset:veryfast&ex:crf:17", "&ex:preset:veryfast&ex:crf:14" };
        /// <summary>
        /// Entries 0 to 3 are the H.264 presets and 4 to 7 the HEVC ones, so HEVC code adds 4 to
        /// the quality index; quality 2 on HEVC reads entry 6.
        /// </summary>
        private string[] QuickSyncConfig = new string[] { "&ex:profile:100&ex:rc_method:3&ex:qpp:23&ex:qpb:23&ex:qpi:23", "&ex:profile:100&ex:rc_method:3&ex:qpp:20&ex:qpb:20&ex:qpi:20", "&ex:profile:100&ex:rc_method:3&ex:qpp:17&ex:qpb:17&ex:qpi:17", "&ex:profile:100&ex:rc_method:3&ex:qpp:14&ex:qpb:14&ex:qpi:14", "&ex:profile:1&ex:rc_method:3&ex:qpp:23&ex:qpb:23&ex:qpi:23", "&ex:profile:1&ex:rc_method:3&ex:qpp:20&ex:qpb:20&ex:qpi:20", "&ex:profile:1&ex:rc_method:3&ex:qpp:17&ex:qpb:17&ex:qpi:17", "&ex:profile:1&ex:rc_method:3&ex:qpp:14&ex:qpb:14&ex:qpi:14" };
        /// <summary>
        /// AV1 tables, four entries each, indexed directly by quality 0 to 3.
        /// </summary>
        private string[] AV1QuickSyncConfig = new string[] { "&ex:rc_method:3&ex:qpp:23&ex:qpb:23&ex:qpi:23", "&ex:rc_method:3&ex:qpp:20&ex:qpb:20&ex:qpi:20", "&ex:rc_method:3&ex:qpp:17&ex:qpb:17&ex:qpi:17", "&ex:rc_method:3&ex:qpp:14&ex:qpb:14&ex:qpi:14" };
        private string[] AV1NvencConfig = new string[] { "&ex:profile:100&ex:rateControlMode:0&ex:constQP.qpIntra:23&ex:constQP.qpInterP:23&ex:constQP.qpInterB:23", "&ex:profile:100&ex:rateControlMode:0&ex:constQP.qpIntra:20&ex:constQP.qpInterP:20&ex:constQP.qpInterB:20", "&ex:profile:100&ex:rateControlMode:0&ex:constQP.qpIntra:17&ex:constQP.qpInterP:17&ex:constQP.qpInterB:17", "&ex:profile:100&ex:rateControlMode:0&ex:constQP.qpIntra:14&ex:constQP.qpInterP:14&ex:constQP.qpInterB:14" };
        /// <summary>
        /// Three blocks of four: 0 to 3 for H.264, 4 to 7 for HEVC and 8 to 11 for AV1. Quality 1
        /// on the AV1 codec reads entry 9.
        /// </summary>
        private string[] VideoCodecEngineConfig = new string[] { "&ex:profile:77&ex:encRateControlMethod:0&ex:encQP_I:23&ex:encQP_P:23&ex:encQP_B:23", "&ex:profile:77&ex:encRateControlMethod:0&ex:encQP_I:20&ex:encQP_P:20&ex:encQP_B:20", "&ex:profile:77&ex:encRateControlMethod:0&ex:encQP_I:17&ex:encQP_P:17&ex:encQP_B:17", "&ex:profile:77&ex:encRateControlMethod:0&ex:encQP_I:14&ex:encQP_P:14&ex:encQP_B:14", "&ex:HevcProfile:1&ex:HevcRateControlMethod:0&ex:HevcQP_I:23&ex:HevcQP_P:23", "&ex:HevcProfile:1&ex:HevcRateControlMethod:0&ex:HevcQP_I:20&ex:HevcQP_P:20", "&ex:HevcProfile:1&ex:HevcRateControlMethod:0&ex:HevcQP_I:17&ex:HevcQP_P:17", "&ex:HevcProfile:1&ex:HevcRateControlMethod:0&ex:HevcQP_I:14&ex:HevcQP_P:14", "&ex:Av1Profile:1&ex:Av1RateControlMethod:0&ex:Av1QIndex_Intra:126&ex:Av1QIndex_Inter:126", "&ex:Av1Profile:1&ex:Av1RateControlMethod:0&ex:Av1QIndex_Intra:111&ex:Av1QIndex_Inter:111", "&ex:Av1Profile:1&ex:Av1RateControlMethod:0&ex:Av1QIndex_Intra:96&ex:Av1QIndex_Inter:96", "&ex:Av1Profile:1&ex:Av1RateControlMethod:0&ex:Av1QIndex_Intra:81&ex:Av1QIndex_Inter:81" };
        private string[] NVConfig = new string[] { "&ex:profile:100&ex:rateControlMode:0&ex:constQP.qpIntra:23&ex:constQP.qpInterP:23&ex:constQP.qpInterB:23", "&ex:profile:100&ex:rateControlMode:0&ex:constQP.qpIntra:20&ex:constQP.qpInterP:20&ex:constQP.qpInterB:20", "&ex:profile:100&ex:rateControlMode:0&ex:constQP.qpIntra:17&ex:constQP.qpInterP:17&ex:constQP.qpInterB:17", "&ex:profile:100&ex:rateControlMode:0&ex:constQP.qpIntra:14&ex:constQP.qpInterP:14&ex:constQP.qpInterB:14" };
        /// <summary>
        /// Hardware capture encoder presets; only the first three are offered unless isHwC353 is
        /// true.
        /// </summary>
        private string[] AVermediaConfig = new string[] { "&ex:quality:standard", "&ex:quality:high", "&ex:quality:veryhigh", "&ex:quality:ultrahigh" };
        /// <summary>
        /// Extra codec commands keyed by codec family, prepended by SetYoutubeConfig when the
        /// YouTube option is on; the {halfFps} placeholder is inserted as written.
        /// </summary>
        private Dictionary<string, string> youtubeConfig = new Dictionary<string, string> {
            {"libx264ext", "&ex:min-keyint:{halfFps}&ex:keyint:{halfFps}&ex:bframes:2"},
            {"libh264nvext", "&ex:frameIntervalP:3&ex:gopLength:{halfFps}&ex:idrPeriod:{halfFps}"},
            {"libh264qsext", "&ex:goprefdist:3&ex:goppicsize:{halfFps}"},
            {"libh264qs2ext", "&ex:goprefdist:3&ex:goppicsize:{halfFps}"},
            {"libh264vceext", "&ex:encGOPSize:{halfFps}&ex:encIDRPeriod:{halfFps}"},
            {"libh264vce2ext", "&ex:BPicturesPattern:2&ex:IDRPeriod:{halfFps}"},
            {"libhevcvce2ext", "&ex:HevcGOPSize:{halfFps}"},
            {"libav1vce2ext", "&ex:Av1GOPSize:{halfFps}"},
        };
	private System.Windows.Forms.CheckBox chkForceCfr;
	private System.Windows.Forms.ComboBox cboCodec1;
        CheckBox chkOptimizeYT;
        LinkLabelEx lnkOptimizeYT;
        protected FlowLayoutPanelEx flpMultitrack;
        CheckBox chkMultitrack;
        public PictureBox pbMultitrack;
        FlowLayoutPanel flpCuePoints;
        Label lblCuePoints;
        PictureBox pbCuePoints;
        Label lblRecordTarget;
        ComboBox cboRecordTarget;

        /// <summary>
        /// Builds the controls and sets the fields that do not depend on a channel; channel data is
        /// loaded later in OnLoad.
        /// </summary>
        public Props()
        {
            InitializeComponent();

            if (DesignMode)
                return;

            // Points the base class's cboCodec at the combo created here, so base methods and this
            // form work on the same control.
            cboCodec = cboCodec1;

            _cbrmode = "0";
            
            if (DesignMode)
                return;

            // Same path that the OAuth property gives its config object; GetAllowedFileTypes reads
            // it.
            _configFile = System.IO.Path.ChangeExtension(System.Reflection.Assembly.GetAssembly(this.GetType()).Location, ".config.xml");

            _serviceName = ServiceName;

            // Records the designed sizes before any layout change.
            _origFormHeight = Height;
            _origVideoEncodingHeight = grpVideoEncoding.Height;
            _origAudioEncodingTop = grpAudioEncoding.Top;

            // Both group boxes are painted over so that only the inner labels show as titles.
            grpVideoEncoding.Paint += new PaintEventHandler(PaintBorderlessGroupBox);
            grpAudioEncoding.Paint += new PaintEventHandler(PaintBorderlessGroupBox);

            this.pnlMainBorder.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlMainBorder_Paint);
        }

        /// <summary>
        /// Loads all channel data into the form, in order: file types, channel, culture, quality
        /// names, channel values, scene list, then theme. Changes made while loading are then
        /// discarded by resetting _changed.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (DesignMode)
                return;


            // The unit combo starts with only "MB" at index 0; minutes become index 1 only when
            // the base class supports segment durations.
            if (SupportsSegDur)
                this.cboSplitFilesAtUnit.Items.Add(this.GetLocalizedText("lblMinutes"));

            // Layout is suspended so the many control updates below lay out once at ResumeLayout.
            this.SuspendLayout();

            lblVersion.Text = string.Format("v. {0}", FileVersion);

            if (!DesignMode)
            {
                // File types must be in the list before DisplayChannel tries to select the saved
                // one.
                FillFileTypeList();
                SetChannel();
                TooltipControl = toolTip1;
                ApplyCulture();

                // Replaces the designer's fixed names with localized ones; the positions stay
                // standard, high, very high, ultra high, custom, which every quality index in this
                // class relies on.
                cboQuality1.Items.Clear();
                cboQuality1.Items.AddRange(new object[] { GetLocalizedText("standardQuality"), GetLocalizedText("highQuality"), GetLocalizedText("veryHighQuality"), GetLocalizedText("ultraHighQuality"), GetLocalizedText("customQuality") });

                DisplayChannel();

                // The host's preset XML supplies the scenes; an empty key stands for the active
                // scene and is always first.
                string presetconfig = Host.GetProperty("presetconfig");
                var scenes = new Dictionary<string, string>();
                scenes.Add("", "Active Scene");

                if (!string.IsNullOrEmpty(presetconfig))
                {
                    XmlDocument doc = new XmlDocument();
                    // No resolver, so the XML cannot pull in external resources while loading.
                    doc.XmlResolver = null;
                    doc.LoadXml(presetconfig);

                    XmlNodeList placements = doc.SelectNodes("/configuration/placement");
                    if (placements != null && placements.Count > 0)
                    {
                        foreach (XmlNode placement in placements)
                        {
                            // A placement whose id is already present is skipped, so duplicate ids
                            // keep the first name.
                            string id = Utils.GetXmlValueDef(placement, "id", "");
                            if (!scenes.ContainsKey(id))
                                scenes.Add(id, Utils.GetXmlValueDef(placement, "name", ""));
                        }
                    }
                }
                var bindingSource = new BindingSource
                {
                    DataSource = scenes
                };
                // DataSource is cleared before Display and Value members are set, then rebound to
                // the dictionary so each item shows the name and yields the id.
                cboRecordTarget.DataSource = null;
                cboRecordTarget.BeginUpdate();
                cboRecordTarget.DisplayMember = "Value";
                cboRecordTarget.ValueMember = "Key";
                cboRecordTarget.DataSource = bindingSource;
                cboRecordTarget.EndUpdate();
                if (isLRPresChannel)
                {
                    // A stored id not in the current scene list leaves the selection on the first
                    // item.
                    string targetSceneId = Channel.GetRtmpConfig("TargetSceneId");

                    if (scenes.ContainsKey(targetSceneId))
                        cboRecordTarget.SelectedValue = targetSceneId;

                    cboRecordTarget.Enabled = true;

                    // Caps the selectable scene by index: with a limit of 2, indexes 0 (active
                    // scene) to 2 are allowed and a saved choice beyond that is pulled back to 2.
                    // The handler is attached only after this clamp so loading does not trigger a
                    // license prompt.
                    if (StaticClass.MaxPresetCount > 0)
                    {
                        if (cboRecordTarget.SelectedIndex > StaticClass.MaxPresetCount)
                            cboRecordTarget.SelectedIndex = StaticClass.MaxPresetCount;
                        cboRecordTarget.SelectedIndexChanged += cboRecordTarget_SelectedIndexChanged;
                    }
                }
                else
                    cboRecordTarget.Enabled = false;


                // The label reuses the tooltip text set on the question-mark picture.
                TooltipControl.SetToolTip(lblCuePoints, toolTip1.GetToolTip(pbCuePoints));


                ApplyTheme();
            }

            // Marks the form unchanged and loaded only after all the loading steps above have run.
            _changed = false;
            IsLoaded = true;
            this.ResumeLayout();
        }

        /// <summary>
        /// When the user picks a scene past the limit, the license offer is shown and the selection
        /// is forced back to the last allowed index.
        /// </summary>
        void cboRecordTarget_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cboRecordTarget.SelectedIndex > StaticClass.MaxPresetCount)
            {
                PromptLicenseOffer("MaxPreset", null);
                cboRecordTarget.SelectedIndex = StaticClass.MaxPresetCount;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Updated before the base call so handlers raised by showing the form already see the
            // new value.
            isInteractive = this.Visible;
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// The combo is disabled while refilled and re-enabled only when there is more than one
        /// type to choose from.
        /// </summary>
        void FillFileTypeList()
        {
            cboFileType.Enabled = false;
            cboFileType.Items.Clear();
            cboFileType.Items.AddRange(GetAllowedFileTypes());
            cboFileType.Enabled = cboFileType.Items.Count > 1;
        }
        /// <summary>
        /// Reads a comma list such as "mp4,flv" from the text of the root config element. A missing
        /// file, bad XML, missing element or empty list all leave the single default type.
        /// </summary>
        private string[] GetAllowedFileTypes()
        {
            string[] fileTypes = new string[] { DefaultRecordingFileType };
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(this._configFile);
                // RemoveEmptyEntries drops blanks, so "mp4,,flv" gives two entries.
                string[] fileTypesFromConfig = doc.SelectSingleNode("config").InnerText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (fileTypesFromConfig.Length > 0)
                    fileTypes = fileTypesFromConfig;
            }
            catch { }
            return fileTypes;
        }
        /// <summary>
        /// Copies the saved Channel into the controls. isDisplaying is true throughout so the
        /// quality handler leaves _preset alone.
        /// </summary>
        void DisplayChannel()
        {
            isDisplaying = true;

            FillAudioCodecList(this.cboAudioCodec);
            // Codec commands are stored without a leading "&" but the preset tables start with
            // one, so it is added back for comparisons.
            _preset = string.IsNullOrEmpty(Channel.CodecCommands) ? "" : "&" + Channel.CodecCommands;
            InitializeCodecs();

            int quality = GetQualityIndex();

            // Custom quality with no saved commands falls back to standard.
            if (quality == 4 && _preset.Length == 0)
                quality = 0;

            // For quality 0 to 3 the preset string is rebuilt from the table for the current codec
            // rather than taken from the saved commands.
            if (quality != 4)
                _preset = GetPresetByQuality(quality);

            // Guards against an index past the combo's items, falling back to standard and its
            // preset.
            if (cboQuality1.Items.Count == 0 || quality >= cboQuality1.Items.Count)
            {
                _preset = GetPresetByQuality(quality = 0);
            }
            cboQuality1.SelectedIndex = quality;

            GetCustomProfileData();

            chkOptimizeYT.Checked = Channel.GetRtmpConfig(RtmpConfig_OptimizeYT) == "1";

            if (!string.IsNullOrEmpty(Channel.ACodec))
            {
                // If the saved audio codec is not in the list, SelectedValue stays null and the
                // default codec is chosen instead.
                cboAudioCodec.SelectedValue = Channel.ACodec;
                if (cboAudioCodec.SelectedValue == null)
                    cboAudioCodec.SelectedValue = DefaultAudioCodec;
            }

            chkMultitrack.Checked = Channel.Multitrack.GetValueOrDefault(false);

            DisplayCurrentAudioEncoding();
            if (!string.IsNullOrEmpty(Channel.RecordingFileType))
            {
                if (cboFileType.Enabled || cboFileType.SelectedItem == null)
                {
                    // The codec selection is saved and put back so that changing the file type
                    // does not leave a different codec selected.
                    int idx = cboCodec.SelectedIndex;
                    cboFileType.SelectedItem = Channel.RecordingFileType;
                    cboCodec.SelectedIndex = idx;
                }
            }
            this.cboSplitFilesAtUnit.SelectedIndex = FileSegmentType;
            if (string.IsNullOrEmpty(cboFileType.Text))
                cboFileType.SelectedIndex = 0;

            // The stored segment value is in bytes for the MB unit or in units of 60000 per
            // minute, and is shown in MB or minutes. 4294967296 bytes with unit 0 shows as
            // 4096.00.
            AdjustFileSplitValue(Math.Round((decimal)FileSegmentValue / (FileSegmentType == 0 ? 1048576 : 60000), 2), FileSegmentType);

            // A saved frame time mode of "0" shows as forced constant frame rate; anything else,
            // or empty, leaves the box unchecked.
            chkForceCfr.Checked = (!string.IsNullOrEmpty(Channel.FrametimeMode) && Channel.FrametimeMode == "0") ? true : false;

            isDisplaying = false;
        }

        /// <summary>
        /// Sets the upper limit for the unit and clamps the value into the control's range before
        /// assigning it. The MB limit is MaxSegBytes divided by 1048576 when set, else 20480;
        /// minutes go up to 3600. A value of 30000 MB with no MaxSegBytes becomes 20480.
        /// </summary>
        private void AdjustFileSplitValue(decimal value, int fileSegmentType)
        {
            if (fileSegmentType == 0)
                this.numSplitFilesAtValue.Maximum = StaticClass.MaxSegBytes > 0 ? StaticClass.MaxSegBytes / 1048576UL : 20480;
            else
                this.numSplitFilesAtValue.Maximum = 3600;
            // Clamping first matters because assigning a value outside Minimum or Maximum to a
            // NumericUpDown throws.
            if (value > numSplitFilesAtValue.Maximum)
                value = numSplitFilesAtValue.Maximum;
            else if (value < numSplitFilesAtValue.Minimum)
                value = numSplitFilesAtValue.Minimum;

            numSplitFilesAtValue.Value = value;
        }

        void DisplayCurrentAudioEncoding()
        {
            int audioFormat;
            // A format that is not a number leaves audioFormat at 0, which then only matches an
            // item starting with "0|".
            int.TryParse(Channel.AudioFormat, out audioFormat);
            if (!string.IsNullOrEmpty(Channel.AudioFormat))
            {
                // find item in the %f|%s loop variable, checking if the item starts with number followed by the bar character '|'
                for (int i = 0; i < cboAudioFormat.Items.Count; i++)
                {
                    try
                    {
                        // must match number followed by bar character.
                        // without the bar character, it might match something like 44100 where the value might actually be 44100000 (44100.0 kbps)
                        if (!((KeyValuePair<string, string>)cboAudioFormat.Items[i]).Key.StartsWith(string.Format("{0}|", audioFormat)))
                            continue;
                    }
                    catch // items may not be of the expected type.
                    {
                        // compare it as integer
                        if (((KeyValuePair<int, string>)cboAudioFormat.Items[i]).Key != audioFormat)
                            continue;
                    }
                    cboAudioFormat.SelectedIndex = i;
                    break;
                }
            }

            int audioBitRate;
            // Bitrates are parsed culture-invariantly; IndexOf matches only if the combo holds the
            // same boxed int, and otherwise the selection is left as it is.
            if (int.TryParse(Channel.ABitRate, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out audioBitRate))
            {
                int audioBitrateIdx = this.cboAudioBitrate.Items.IndexOf(audioBitRate);
                if (audioBitrateIdx >= 0)
                    this.cboAudioBitrate.SelectedIndex = audioBitrateIdx;
            }
        }
        protected static bool IsGopSupported
        {
            get
            {
                if (!_isGopSupported.HasValue && !string.IsNullOrEmpty(MediaLibVersion))
                    _isGopSupported = new Version(MediaLibVersion) >= new Version(2, 0, 0, 154);
                return _isGopSupported.GetValueOrDefault();
            }
        }
        protected static string MediaLibVersion
        {
            get
            {
                if (string.IsNullOrEmpty(_mediaLibVersion))
                {
                    try
                    {
                        _mediaLibVersion = FileVersionInfo.GetVersionInfo(Path.Combine(Application.StartupPath, "CalbeNixCOM.dll")).FileVersion.Replace(", ", ".");
                    }
                    catch { }
                }
                return _mediaLibVersion;
            }
        }
        /// <summary>
        /// Makes sure a Channel exists, cloning defaults with empty buffer size and max bitrate
        /// when none is set, then clears the inputs and stamps the user and service names.
        /// </summary>
        void SetChannel()
        {
            if (Channel == null)
            {
                Channel = Utils.GetClone<Channel>(ChannelDefaults2);
                Channel.BufferSize = "";
                Channel.MaxBitrate = "";
            }

            ClearInputs();

            string user = UserName;

            // Either branch ends with StreamChannel equal to UserName.
            Channel.StreamChannel = Channel.StreamChannel == user ? Channel.StreamChannel : user;
            Channel.ServiceName = _serviceName;
        }

        /// <summary>
        /// Discards the edit: clears the change flag and nulls Channel so the caller gets no
        /// channel back from a cancelled dialog.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            UseDefaultStageResolution = true;
            UseDefaultStageFPS = true;
            _changed = false;
            Channel = null;
        }

        /// <summary>
        /// Validates, then writes every control back into Channel, derives the codec command string
        /// and x264 preset, stores RTMP config entries, and closes with OK. Returns early, leaving
        /// the form open, when validation fails.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!ChannelIsValid())
                return;

            SetChannel();

            Channel.ServiceName = _serviceName;
            Channel.VCodec = vCodecKey;
            Channel.BufferSize = "";

            // Max bitrate is kept only for the hardware capture encoder.
            if (!isHw)
                Channel.MaxBitrate = "";

            if (UseKbitAudioRate)
            {
                float audioRATE;
                // Audio bitrate is shown in kbit, so "128" is stored as 128000; text that does not
                // parse gives 0.
                Single.TryParse(cboAudioBitrate.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out audioRATE);
                Channel.ABitRate = (audioRATE * 1000).ToString();
            }
            else
                Channel.ABitRate = cboAudioBitrate.Text;
            try
            {
                // String-keyed format items look like "44100|..." and only the part before the bar
                // is stored; int-keyed items are stored as their number.
                KeyValuePair<string, string> si = (KeyValuePair<string, string>)cboAudioFormat.SelectedItem;
                Channel.AudioFormat = si.Key.Split(new char[] { '|' })[0];
            }
            catch
            {
                Channel.AudioFormat = ((KeyValuePair<int, string>)cboAudioFormat.SelectedItem).Key.ToString();
            }

            KeyValuePair<string, string> aci = (KeyValuePair<string, string>)cboAudioCodec.SelectedItem;
            Channel.ACodec = aci.Key;

            if (!isLRPresChannel)
            {
                Channel.Name = MenuName;
            }

            Channel.Quality = "";
            Channel.Preset = "";

            Channel.X264Presets = new string[0];
            // Custom quality takes the string saved for the selected codec index. Splitting on "&"
            // and rejoining drops empty parts and the leading "&", so
            // "&ex:preset:ultrafast&ex:crf:23" becomes "ex:preset:ultrafast&ex:crf:23".
            string cmds = string.Join("&", (cboQuality1.SelectedIndex == 4 ? _customPreset[cboCodec.SelectedIndex] : _preset).Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries));
            Channel.CodecCommands = cmds;
            SetCodecCommandsFromUi();
            // Pulls the x264 preset name out of the commands. For "ex:preset:ultrafast&ex:crf:23"
            // the first split leaves "&ex:crf:23", found at position 19; the text before it,
            // "ex:preset:ultrafast", is split again to give "ultrafast". Commands not starting
            // with a preset leave X264Presets empty.
            string[] x264preset = Regex.Split(cmds, @"^&?ex:preset:[^&]+");
            if (x264preset.Length > 1)
            {
                int ptr = cmds.IndexOf(x264preset[1]);
                if (ptr >= 0)
                {
                    x264preset = Regex.Split(cmds.Substring(0, ptr), @"^&?ex:preset:");
                    if (x264preset.Length > 1)
                    {
                        Channel.X264Presets = new string[] { x264preset[1] };
                    }
                }
            }

            Channel.Username = "";
            Channel.Password = "";

            // Custom output size is flagged only when both dimensions are positive.
            Channel.DontUseDefaultMixerResolution = _videoWidth > 0 && _videoHeight > 0;
            Channel.VideoHeight = _videoHeight;
            Channel.VideoWidth = _videoWidth;
            Channel.RecordingFileType = cboFileType.Text;

            // Speex settings are passed through a method found by reflection; when the channel
            // type has no such method the step is skipped.
            if (Regex.IsMatch(aci.Key, "libspeexext", RegexOptions.IgnoreCase))
            {
                //Set speex params
                var speexParam = Channel.GetType().GetMethod("SetSpeexParams", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(decimal), typeof(bool), typeof(string), typeof(int), typeof(bool), typeof(bool), typeof(bool) }, null);
                if (speexParam != null)
                    speexParam.Invoke(Channel, new object[] { (decimal)cboAudioBitrate.SelectedIndex, false, Channel.ABitRate, 4, false, false, false });
            }

            FileSegmentType = cboSplitFilesAtUnit.SelectedIndex;
            // A value at the minimum, which the spin box shows as "Never", stores 0. Otherwise 100
            // MB stores 104857600 bytes and 10 minutes stores 600000.
            FileSegmentValue = (ulong)(numSplitFilesAtValue.Value > numSplitFilesAtValue.Minimum ? 
                                numSplitFilesAtValue.Value * (cboSplitFilesAtUnit.SelectedIndex == 0 ? 1048576 : 60000)
                                : 0);

            // GOP seconds are saved only for the hardware capture encoder when GOP is supported;
            // an empty or "default" key interval stores an empty string.
            if (isHw && Utils.IsGopSupported)
                Channel.SetRtmpConfig(RtmpConfig_GopSec, !string.IsNullOrEmpty(_keyint) && !IsDefaultKeyInt ? _keyint.ToString() : "");

            Channel.CBR = _cbrmode;
            // IsDefaultKeyInt is reached only after the empty check, so it never runs on a null
            // _keyint.
            Channel.KeyInt = string.IsNullOrEmpty(_keyint) || IsDefaultKeyInt ? "default" : _keyint;

            Channel.FrametimeMode = chkForceCfr.Checked ? "0" : "";

            _changed = false;

            // The quality index saved here is what GetQualityIndex and OnBeforeFixChannelSettings
            // read back later.
            Channel.SetRtmpConfig(RtmpConfig_Quality, Convert.ToString(cboQuality1.SelectedIndex));

            Channel.SetRtmpConfig(RtmpConfig_OptimizeYT, chkOptimizeYT.Checked ? "1" : "0");

            Channel.Multitrack = chkMultitrack.Checked;

            // An empty value stands for the active scene.
            Channel.SetRtmpConfig("TargetSceneId", Convert.ToString(cboRecordTarget.SelectedValue));


            // Custom profile data is saved last, after all channel fields are set.
            SetCustomProfileData();
            DialogResult = DialogResult.OK;
            Close();
        }
        /// <summary>
        /// Picks the YouTube command fragment by the prefix of vCodecKey; HEVC variants share their
        /// H.264 counterpart's entry. The fragment goes in front of the existing commands with an
        /// "&amp;" between them when those commands do not already start with one; with no match
        /// the commands come back unchanged.
        /// </summary>
        private string SetYoutubeConfig(string vCodec, string cmd)
        {
            string preset = null;

            if (vCodecKey.StartsWith("libx264ext"))
                preset = youtubeConfig["libx264ext"];
            else if (vCodecKey.StartsWith("libh264nvext") || vCodecKey.StartsWith("libhevcnvext"))
                preset = youtubeConfig["libh264nvext"];
            else if (vCodecKey.StartsWith("libh264qsext"))
                preset = youtubeConfig["libh264qsext"];
            else if (vCodecKey.StartsWith("libh264qs2ext") || vCodecKey.StartsWith("libhevcqs2ext"))
                preset = youtubeConfig["libh264qs2ext"];
            else if (vCodecKey.StartsWith("libh264vceext"))
                preset = youtubeConfig["libh264vceext"];
            else if (vCodecKey.StartsWith("libh264vce2ext"))
                preset = youtubeConfig["libh264vce2ext"];
            else if (vCodecKey.StartsWith("libhevcvce2ext"))
                preset = youtubeConfig["libhevcvce2ext"];
            else if (vCodecKey.StartsWith("libav1vce2ext"))
                preset = youtubeConfig["libav1vce2ext"];

            if (preset != null)
                cmd = string.Format("{0}{2}{1}", preset, cmd, !string.IsNullOrEmpty(cmd) && !cmd.StartsWith("&") ? "&" : "");

            return cmd;
        }

        /// <summary>
        /// Rejects the save when the file type fails validation; otherwise trims the preset and
        /// accepts. Subclasses may add more checks.
        /// </summary>
        protected virtual bool ChannelIsValid()
        {
            if (!ValidateFileType())
                return false;

            _preset = _preset.Trim();
            return true;
        }

        /// <summary>
        /// Closing with unsaved changes asks whether to save; Yes runs the same path as the OK
        /// button.
        /// </summary>
        private void frmChannelProps_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_changed && frmMessageBox.Show(this,
                GetLocalizedText("msgSaveBeforeCloseConfirmation"), this.Text,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                btnOK_Click(null, null);
            }
        }

        private void cboAudioBitrate_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnAudioBitrateChanged(sender, new CancelEventArgs());
        }
        /// <summary>
        /// A cancel from the base hook stops the handler. Otherwise it rebinds the bitrate list for
        /// the chosen format and reselects the channel's bitrate.
        /// </summary>
        private void cboAudioFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            CancelEventArgs ea = new CancelEventArgs();
            OnAudioFormatChanged(sender, ea);
            if (ea.Cancel)
                return;

            object selected = cboAudioFormat.SelectedItem;
            if (selected != null)
            {
                string acodec = Convert.ToString(cboAudioCodec.SelectedValue);

                // The rebind method is looked up by signature; when it is absent the bitrate list
                // is left as it is.
                MethodInfo acb = this.GetType().GetMethod("RebindAudioBitrateList", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(ComboBox), typeof(string), typeof(int) }, null);
                if (acb != null)
                {
                    try
                    {
                        // String keys such as "48000|..." give the number before the bar; an
                        // int-keyed item makes the cast throw and the second call passes the key
                        // directly.
                        string[] format = ((KeyValuePair<string, string>)selected).Key.Split(new char[] { '|' });
                        acb.Invoke(this, new object[] { cboAudioBitrate, acodec, Convert.ToInt32(format[0]) });
                    }
                    catch (InvalidCastException)
                    {
                        try
                        {
                            acb.Invoke(this, new object[] { cboAudioBitrate, acodec, ((KeyValuePair<int, string>)selected).Key });
                        }
                        catch { }
                    }
                }
                string abitrate = Channel.ABitRate;
                //Get speex params
                if (Regex.IsMatch(acodec, "libspeexext", RegexOptions.IgnoreCase))
                {
                    // Speex keeps its bitrate inside a parameter set. The by-ref arguments are
                    // written back into aparams, which is why each value is read out of the array
                    // after the call; only abitrate is used below.
                    acb = Channel.GetType().GetMethod("GetSpeexParams", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(decimal).MakeByRefType(), typeof(bool).MakeByRefType(), typeof(string).MakeByRefType(), typeof(int).MakeByRefType(), typeof(bool).MakeByRefType(), typeof(bool).MakeByRefType(), typeof(bool).MakeByRefType() }, null);
                    if (acb != null)
                    {
                        decimal arate = 0;
                        bool abrate = false;
                        int aQuality = 0;
                        bool aVBR = false;
                        bool aVAD = false;
                        bool aDtx = false;
                        object[] aparams = new object[] { arate, abrate, abitrate, aQuality, aVBR, aVAD, aDtx };
                        acb.Invoke(Channel, aparams);
                        arate = Convert.ToDecimal(aparams[0]);
                        abrate = Convert.ToBoolean(aparams[1]);
                        abitrate = Convert.ToString(aparams[2]);
                        aQuality = Convert.ToInt32(aparams[3]);
                        aVBR = Convert.ToBoolean(aparams[4]);
                        aVAD = Convert.ToBoolean(aparams[5]);
                        aDtx = Convert.ToBoolean(aparams[6]);
                    }
                }

                int audioRate;
                // Selects the saved bitrate if the rebound list contains it as a boxed int;
                // otherwise the list keeps its own choice.
                if (int.TryParse(abitrate, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out audioRate))
                {
                    int audioBitrateIdx = this.cboAudioBitrate.Items.IndexOf(audioRate);
                    if (audioBitrateIdx >= 0)
                        this.cboAudioBitrate.SelectedIndex = audioBitrateIdx;
                }
            }
        }
        /// <summary>
        /// Rebinds the format list for the new audio codec, then selects the format closest to the
        /// saved one, and finally restores the saved bitrate and format when the codec is the
        /// channel's own.
        /// </summary>
        private void cboAudioCodec_SelectedIndexChanged(object sender, EventArgs e)
        {
            CancelEventArgs ea = new CancelEventArgs(false);
            OnAudioCodecChanged(sender, ea);
            if (ea.Cancel)
                return;
            object selected = cboAudioCodec.SelectedItem;
            string acodec;
            if (selected != null)
            {
                KeyValuePair<string, string> keyvalue = (KeyValuePair<string, string>)selected;
                acodec = keyvalue.Key;
                try
                {
                    // The extended rebind is tried first and any exception falls back to the basic
                    // one.
                    RebindAudioFormatListEx(cboAudioFormat, acodec);
                }
                catch
                {
                    RebindAudioFormatList(cboAudioFormat, acodec);
                }
            }
            else
            {
                acodec = string.Empty;
            }
            string afMatch = Channel.AudioFormat;

            // The closest-format helper is looked up by reflection, preferring the version that
            // also takes the codec; if neither exists the saved format is used as is.
            MethodInfo closestformat = typeof(ChannelProps).GetMethod("GetClosestAacAudioFormatEx", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (closestformat != null)
            {
                afMatch = Convert.ToString(closestformat.Invoke(this, new object[] { afMatch, acodec }));
            }
            else
            {
                closestformat = typeof(ChannelProps).GetMethod("GetClosestAacAudioFormat", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (closestformat != null)
                {
                    afMatch = Convert.ToString(closestformat.Invoke(this, new object[] { afMatch }));
                }
            }

            int af;
            // A result that is not a number gives 0, which matches only an item starting with "0|"
            // or an int key of 0.
            int.TryParse(afMatch, out af);
            // select Audio Format
            if (!string.IsNullOrEmpty(afMatch))
            {
                // find item in the %f|%s loop variable, checking if the item starts with number followed by the bar character '|'
                for (int i = 0; i < cboAudioFormat.Items.Count; i++)
                {
                    try
                    {
                        // must match number followed by bar character.
                        // without the bar character, it might match something like 44100 where the value might actually be 44100000 (44100.0 kbps)
                        if (!((KeyValuePair<string, string>)cboAudioFormat.Items[i]).Key.StartsWith(string.Format("{0}|", af)))
                            continue;
                    }
                    catch // items may not be of the expected type.
                    {
                        // compare it as integer
                        if (((KeyValuePair<int, string>)cboAudioFormat.Items[i]).Key != af)
                            continue;
                    }
                    cboAudioFormat.SelectedIndex = i;
                    break;
                }
            }
            // Back on the saved codec, the saved format and bitrate win over the closest-match
            // choice made above.
            if (acodec == Channel.ACodec)
                DisplayCurrentAudioEncoding();
        }
        /// <summary>
        /// Audio codecs are reloaded on each drop-down; the selection handler is detached while the
        /// list refills so the refill does not rebind formats.
        /// </summary>
        private void cboAudioCodec_BeforeDropdown(object sender, CancelEventArgs e)
        {
            AudioCodecs = null;
            cboAudioCodec.SelectedIndexChanged -= cboAudioCodec_SelectedIndexChanged;
            FillAudioCodecList(cboAudioCodec);
            cboAudioCodec.SelectedIndexChanged += cboAudioCodec_SelectedIndexChanged;
        }
        /// <summary>
        /// Empty overrides keep the base class from acting on bitrate and format changes; this
        /// class handles them itself.
        /// </summary>
        protected override void OnAudioBitrateChanged(object sender, CancelEventArgs e)
        { }
        protected override void OnAudioFormatChanged(object sender, CancelEventArgs e)
        { }

        internal void ShowMessageBox(string message)
        {
            frmMessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        /// <summary>
        /// Falls back to mp4 for a rejected type, then enables file splitting only for mp4, or for
        /// flv when the config flag allows it. Each change resets the split value to its minimum,
        /// shown as "Never".
        /// </summary>
        private void cboFileType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ValidateFileType())
            {
                cboFileType.SelectedItem = DefaultRecordingFileType;
            }
            bool isEnabled = cboFileType.Text.Equals(DefaultRecordingFileType, StringComparison.OrdinalIgnoreCase);
            if (!isEnabled && cboFileType.Text.Equals("flv", StringComparison.OrdinalIgnoreCase))
                isEnabled = EnableFlvFileSplittingLR;
            
            numSplitFilesAtValue.Value = numSplitFilesAtValue.Minimum;
            numSplitFilesAtValue.Enabled = isEnabled;
            // The unit combo is enabled only when there is a second unit to pick.
            cboSplitFilesAtUnit.Enabled = isEnabled && cboSplitFilesAtUnit.Items.Count > 1;
            AdjustFileSplitValue(numSplitFilesAtValue.Value, cboSplitFilesAtUnit.SelectedIndex);

            if (!isEnabled)
            {
                // Multitrack recording is unchecked and locked whenever splitting is unavailable
                // for the type.
                chkMultitrack.Enabled = false;
                chkMultitrack.Checked = false;
            }
            else
            {
                chkMultitrack.Enabled = true;
            }
        }

        /// <summary>
        /// mp4 and flv always pass. Any other type passes only when the app domain holds a true
        /// value under "Enable" plus the upper-case type, so a type "ABC" is looked up as
        /// "EnableABC".
        /// </summary>
        private bool ValidateFileType()
        {
            string recordingFileType = cboFileType.Text.ToUpper();

            if (Regex.IsMatch(recordingFileType, DefaultRecordingFileType.ToUpper() + "|" + ("flv".ToUpper())))
                return true;

            // Missing data counts as disabled.
            object o = System.AppDomain.CurrentDomain.GetData("Enable" + recordingFileType);
            bool val = (o != null && Convert.ToBoolean(o));

            // When shown, a rejected type opens the host's prompt, called by reflection with the
            // title and type. isInteractive is cleared meanwhile so a nested selection change
            // cannot prompt again.
            if (isInteractive && !val)
            {
                isInteractive = false;
                MethodInfo showPrompt = Host.GetType().GetMethod("ShowPrompt", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(string), typeof(string) }, null);
                if (showPrompt != null)
                {
                    showPrompt.Invoke(Host, new object[] { this.Text, recordingFileType });
                }
                isInteractive = Visible;
                return false;
            }

            if (isInteractive && Regex.IsMatch(cboFileType.Text, DefaultRecordingFileType, RegexOptions.IgnoreCase) &&
                      !Regex.IsMatch(cboAudioCodec.Text, "aac", RegexOptions.IgnoreCase))
            {
                frmMessageBox.Show(GetLocalizedText("msgMp4requiresAac", "Only AAC codec is allowed for MP4."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            return val;
        }
        /// <summary>
        /// Reads a ratio such as "2:3" from the OAuth config and returns the second number divided
        /// by the first, here 1.5. No OAuth, an empty or one-part value, or a value that fails to
        /// convert, such as a zero divisor, gives 1.
        /// </summary>
        decimal MaxBitrateToBufferSizeMultiplier
        {
            get
            {
                if (OAuth == null)
                    return 1;
                string ratio = OAuth.GetConfig("config/channel/configuration/video", "maxBitrateToBufferSizeRatio", "1:1");
                if (string.IsNullOrEmpty(ratio))
                    return 1;
                var vals = ratio.Split(new char[] { ':' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (vals.Length < 2)
                    return 1;
                try
                {
                    return Convert.ToDecimal(vals[1]) / Convert.ToDecimal(vals[0]);
                }
                catch
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// Reacts to a new video codec: enforces licenses by prompting and resetting to the first
        /// codec, adjusts the quality list for the hardware capture encoder, limits the file type
        /// for AV1 and HEVC, and recomputes the preset.
        /// </summary>
        private void cboCodec_SelectedIndexChanged(object sender, EventArgs e)
        {
            _codec = cboCodecText;

            if (!chkOptimizeYT.Enabled)
                chkOptimizeYT.Enabled = true;
            
            // Shift setting to ultrahigh for all
            string ul = GetLocalizedText("ultraHighQuality");
            // A hardware codec may have removed the ultra high item earlier, so it is put back
            // just before the last item, Custom.
            if (!cboQuality1.Items.Contains(ul))
                cboQuality1.Items.Insert(cboQuality1.Items.Count - 1, ul);            

            if (isHw)
            {
                if (_averAllowed)
                {
                    // The hardware capture path starts from placeholder values; with GOP support,
                    // GOP seconds and key interval come from saved config and the preset is
                    // cleared.
                    _preset = "Not set";
                    _quality = "Not set";

                    if (Utils.IsGopSupported)
                    {
                        // SavedGOPIsValid also writes _gopsec from saved config, so _gopsec may
                        // change whichever way it returns.
                        if (_gopsec < 0 && !SavedGOPIsValid)
                            _gopsec = -1;
                        if (string.IsNullOrEmpty(_keyint) && SavedGOPIsValid)
                            _keyint = _gopsec.ToString();

                        _preset = "";
                    }
                    // Without isHwC353 only three qualities exist: ultra high is removed and a
                    // selected ultra high drops to very high.
                    if (!isHwC353)
                    {
                        if (cboQuality1.Text == ul)
                            cboQuality1.Text = GetLocalizedText("veryHighQuality");

                        cboQuality1.Items.Remove(ul);
                    }
                    // The YouTube option is unchecked and locked for the hardware capture encoder.
                    chkOptimizeYT.Checked = false;
                    chkOptimizeYT.Enabled = false;
                }
                else
                {
                    // Each licensed family follows this pattern: offer the license once while
                    // visible, then resetCodecSelection, which moves to the first codec and
                    // re-raises this handler with isInteractive still false.
                    if (isInteractive)
                    {
                        isInteractive = false;
                        PromptLicenseOfferForAvermedia();
                    }

                    resetCodecSelection();
                }  
            }
            else if (isAV1 && !_av1Allowed)
            {
                if (isInteractive)
                {
                    isInteractive = false;
                    PromptLicenseOffer("libav1qs2ext", null);
                }
                resetCodecSelection();
            }
            else if (isAV1NV && !_av1NVAllowed)
            {
                if (isInteractive)
                {
                    isInteractive = false;
                    PromptLicenseOffer("libav1nvext", null);
                }
                resetCodecSelection();
            }
            else if (isQS2 && !_qsAllowed)
            {
                if (isInteractive)
                {
                    isInteractive = false;
                    PromptLicenseOffer("libh264qsext", null);
                }
                resetCodecSelection();
            }
            else if (isVCE2 && !_vceAllowed)
            {
                if (isInteractive)
                {
                    isInteractive = false;
                    PromptLicenseOffer("libh264vceext", null);
                }
                resetCodecSelection();
            }
            else if (isNV2 && !_nvAllowed)
            {
                if (isInteractive)
                {
                    isInteractive = false;
                    PromptLicenseOffer("libh264nvext", null);
                }
                resetCodecSelection();
            }

            // Limit file recording type to mp4 only
            if ((isAV1 && _av1Allowed) || (isAV1NV && _av1NVAllowed) ||  isAV1AMD || isNVHevc || isQS2Hevc || isVceHevc)
            {
                cboFileType.SelectedItem = DefaultRecordingFileType;
                cboFileType.Enabled = false;
            }
            else if (!cboFileType.Enabled)
            {
                cboFileType.Enabled = true;
                cboFileType.SelectedItem = DefaultRecordingFileType;
            }

            // The preset is recomputed last so it matches the final codec, file type and quality.
            _preset = GetPresetByQuality(cboQuality1.SelectedIndex);
            UpdateInfoDisplay();
	}
	   
        /// <summary>
        /// Returns to the first codec and standard quality, then restores isInteractive from
        /// visibility after the prompt.
        /// </summary>
        private void resetCodecSelection()
        {
            cboCodec.SelectedIndex = 0;
            cboQuality1.SelectedIndex = 0;
            isInteractive = this.Visible;
        }

        /// <summary>
        /// Maps a quality index to the preset for the current codec family. A negative index,
        /// meaning nothing selected, returns the current _preset; an index outside the family's
        /// table gives an empty string.
        /// </summary>
        private string GetPresetByQuality(int index)
        {
	    if (index < 0)
		return _preset;
            string preset = "";
            
            if (isHw)
            {
		// The hardware capture encoder allows index 0 to 2, or 0 to 3 with isHwC353.
		if (index < (isHwC353 ? 4 : 3) && index >= 0)
		    preset = AVermediaConfig[index];
            }
            else if (isAV1 && !_av1Allowed || isAV1NV && !_av1NVAllowed || isQS2 && !_qsAllowed || isVCE2 && !_vceAllowed || isNV2 && !_nvAllowed)
            {
                // A family without its license falls back to the x264 standard preset, flv variant
                // when recording to flv.
                preset = cboFileType.Text.Equals("flv", StringComparison.InvariantCultureIgnoreCase) ? X264ConfigFlv[0] : X264Config[0];
            }
            else if (isAV1 && _av1Allowed)
            {
		if (index < 4 && index >= 0)
		    preset = AV1QuickSyncConfig[index];
            }
            else if (isAV1NV && _av1NVAllowed)
            {
		if (index < 4 && index >= 0)
		    preset = AV1NvencConfig[index];
            }
            else if ((isQS2 && _qsAllowed) || isQS2Hevc)
            {
		if (index < 4 && index >= 0)
		    preset = QuickSyncConfig[index + (isQS2Hevc ? 4 : 0)];
            }
            else if ((isVCE2 && _vceAllowed) || isVceHevc || isAV1AMD)
            {
		if (index < 4 && index >= 0)
		    preset = VideoCodecEngineConfig[index + (isAV1AMD ? 8 : isVceHevc ? 4 : 0)];
            }
            else if ((isNV2 && _nvAllowed) || isNVHevc)
            {
		if (index < 4 && index >= 0)
		    preset = NVConfig[index];
            }
            else
            {
		if (index < X264Config.Length && index >= 0)
		    preset = cboFileType.Text.Equals("flv", StringComparison.InvariantCultureIgnoreCase) ? X264ConfigFlv[index] : X264Config[index];
            }

            return preset;
        }

        /// <summary>
        /// Re-enables the quality and settings controls and writes the encoder hint, then appends a
        /// quality note for every codec except the hardware capture one.
        /// </summary>
        private void UpdateInfoDisplay()
        {
            cboQuality1.Enabled = pictureBoxSettings.Enabled = true;
            
            if (isQS2 || isQS2Hevc)
            {
                lblInformation.Text = GetLocalizedText("QSHint", "Quick Sync records videos with the iGPU encoder for virtually no performance hit.");
            }
            else if (isVCE2 || isVceHevc)
            {
                lblInformation.Text = GetLocalizedText("VCEHint", "Video Codec Engine records videos with the (i)GPU encoder for virtually no performance hit.");
            }
            else if (isNV2 || isNVHevc)
            {
                lblInformation.Text = GetLocalizedText("NVENCHint", "NVIDIA Encoder (NVENC) records videos with the GPU encoder for virtually no performance hit.");
            }
            else if (isHw)
            {
                lblInformation.Text = GetLocalizedText("AvermediaHint", "AVerMedia H264 Encoder records videos with the capture for no performance hit.");
            }
            else if (isAV1)
            {
                lblInformation.Text = GetLocalizedText("AV1Hint", "Quick Sync AV1 records videos with the GPU encoder for virtually no performance hit.");
            }
            else if (isAV1NV)
            {
                lblInformation.Text = GetLocalizedText("AV1NVHint", "NVENC AV1 records videos with the GPU encoder for virtually no performance hit.");
            }
            else if (isAV1AMD)
            {
                lblInformation.Text = GetLocalizedText("AV1AMDHint", "AMD VCE AV1 records videos with the GPU encoder for virtually no performance hit.");
            }
            else
            {
                lblInformation.Text = string.Format(GetLocalizedText("x264Hint", "{0} records videos with the CPU which may cause a performance hit at higher qualities."), "x264");
            }

            if (!isHw)
            {
                // Custom quality gets a warning instead of the disk-space note.
                if (cboQuality1.SelectedIndex == 4)
                    lblInformation.Text += Environment.NewLine + "" + GetLocalizedText("CustomQualityHint", "[ ! ] Custom quality configuration is for advanced users only. Please use at your own risk.");
                else if (isAV1)
                    lblInformation.Text += Environment.NewLine + "" + GetLocalizedText("AV1QualityHint", "Higher quality recordings use up less disk space compared to other encoders.");
                else if (isAV1NV)
                    lblInformation.Text += Environment.NewLine + "" + GetLocalizedText("AV1NVQualityHint", "Higher quality recordings use up less disk space compared to other encoders.");
                else if (isAV1AMD)
                    lblInformation.Text += Environment.NewLine + "" + GetLocalizedText("AV1AMDQualityHint", "Higher quality recordings use up less disk space compared to other encoders.");
                else
                    lblInformation.Text += Environment.NewLine + "" + GetLocalizedText("QualityHint", "Please note that higher quality recordings use up more disk space.");
            }
        }
        /// <summary>
        /// At or below the minimum the spin box shows "Never", matching btnOK_Click storing 0 for
        /// that value.
        /// </summary>
        private void numMaxFileSize_BeforeUpdateEditText(object sender, NumericUpDownEx.BeforeUpdateEditTextEventArgs e)
        {
            if (e.Value <= numSplitFilesAtValue.Minimum)
            {
                numSplitFilesAtValue.Value = numSplitFilesAtValue.Minimum;
                e.NewText = GetLocalizedText("lblNever", "Never");
            }
        }
        /// <summary>
        /// Adds a file-based resource manager named after this assembly from the host's
        /// localization folder, after the base managers.
        /// </summary>
        protected override void LoadResourceManagers()
        {
            base.LoadResourceManagers();
            string name = Assembly.GetExecutingAssembly().GetName().Name;
            ResMgrs.Add(ResourceManager.CreateFileBasedResourceManager(name, Host.LocalizationPath, null));
        }
        /// <summary>
        /// Draws a one-pixel gray frame around the panel. Width and height are reduced by one
        /// because DrawRectangle covers width plus one pixels, and the right and bottom edges would
        /// otherwise fall outside the client area.
        /// </summary>
        private void pnlMainBorder_Paint(object sender, PaintEventArgs e)
        {
            base.OnPaint(e);


            Rectangle rect = pnlMainBorder.ClientRectangle;
            rect.Width--;
            rect.Height--;
            e.Graphics.DrawRectangle(new Pen(Color.FromArgb(169, 169, 169)), rect);

            e.Dispose();
        }
        /// <summary>
        /// Clears the whole group box to the form's background color so its standard frame and
        /// caption are covered; the inner labels show the titles.
        /// </summary>
        private void PaintBorderlessGroupBox(object sender, PaintEventArgs e)
        {
            base.OnPaint(e);

            GroupBox box = (GroupBox)sender;
            e.Graphics.Clear(Color.FromArgb(33, 33, 33));
            e.Graphics.DrawString(box.Text, box.Font, new SolidBrush(Color.FromArgb(33, 33, 33)), 0, 0);

            e.Dispose();
        }

        /// <summary>
        /// Case-insensitive check for the "default" key interval marker.
        /// </summary>
        bool IsDefaultKeyInt { get { return _keyint.Equals("default", StringComparison.InvariantCultureIgnoreCase); } }
        
        /// <summary>
        /// Valid only when the saved GOP seconds parse culture-invariantly and lie in the range
        /// above 0 up to 20. The parse writes _gopsec either way, to 0 on failure.
        /// </summary>
        bool SavedGOPIsValid
        {
            get
            {
                return Decimal.TryParse(Channel.GetRtmpConfig(RtmpConfig_GopSec), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out _gopsec)
                && _gopsec > 0 && _gopsec <= 20; 
            }
        }
        /// <summary>
        /// These handlers swap a label's background image for pressed, hover and normal states.
        /// </summary>
        private void lbl_MouseDown(object sender, MouseEventArgs e)
        {
            var label = sender as Label;
            label.BackgroundImage = Properties.Resources.button_bg_down;
        }

        private void lbl_MouseHover(object sender, EventArgs e)
        {
            var label = sender as Label;
            label.BackgroundImage = Properties.Resources.button_bg_hover;
        }

        private void lbl_MouseLeave(object sender, EventArgs e)
        {
            var label = sender as Label;
            label.BackgroundImage = Properties.Resources.button_bg;
        }

        private void lbl_MouseUp(object sender, MouseEventArgs e)
        {
            var label = sender as Label;
            label.BackgroundImage = Properties.Resources.button_bg_hover;
        }
        private void lbl_Leave(object sender, EventArgs e)
        {
            var label = sender as Label;
            label.BackgroundImage = Properties.Resources.button_bg;
        }

        /// <summary>
        /// Index 0, like a size not in the list, is reported as "default"; other matches are shown
        /// as "W x H".
        /// </summary>
        string GetResolutionsText(int width, int height)
        {
            ResolutionList res = GetSupportedResolutions(cboCodecText);
            int iplace = -1;

            iplace = res.FindIndex(resolution => (resolution.Width == width && resolution.Height == height));
            if (iplace <= 0)
                return "default";

            return string.Format("{0} x {1}", res[iplace].Width, res[iplace].Height);
        }
        /// <summary>
        /// Returns -1 when the size is not supported by the current codec.
        /// </summary>
        int GetResolutionsIndex(int width, int height)
        {
            ResolutionList res = GetSupportedResolutions(cboCodecText);

            return res.FindIndex(resolution => (resolution.Width == width && resolution.Height == height)); ;
        }
        /// <summary>
        /// Index 0 or below gives 0 by 0, which callers read as no custom size.
        /// </summary>
        void GetResolutionValues(int index, out int width, out int height)
        {
            if(index > 0)
            {
                ResolutionList res = GetSupportedResolutions(cboCodecText);

                width = res[index].Width;
                height = res[index].Height;
            }
            else
                width = height = 0;
        }
        protected void PromptLicenseOfferForCustomResolution()
        {
            Host.ShowPrompt(Utils.CoreAssemblyTitle, "");
        }

        /// <summary>
        /// Opens the custom configuration dialog at the click point. If the codec changed without
        /// its handler running, it is run first so the preset matches the codec shown.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            if (_codec != cboCodecText)
            {
                cboCodec_SelectedIndexChanged(null, null);
            }
            PictureBox cb = sender as PictureBox;
            if (!cb.Enabled)
                return;

            MouseEventArgs mea = e as MouseEventArgs;
            CustomConfig cc = new CustomConfig();
            cc.Location = cb.PointToScreen(mea.Location);
            cc.mode = "cbr";
            bool customPreset = (cboQuality1.SelectedIndex == 4);
            // Custom quality edits the string saved for this codec index; standard qualities show
            // the table preset with the extra-commands box read-only.
            cc.param = customPreset ? _customPreset[cboCodec.SelectedIndex] : GetPresetByQuality(cboQuality1.SelectedIndex);
            veconfig = cc;
            cc.keyint = _keyint;
            cc.txtExtra.ReadOnly = !customPreset;
            cc.ShowDialog(this);

            // The dialog's result always becomes _preset, but it is stored per codec only for
            // custom quality.
            _preset = cc.param;
            if (customPreset)
                _customPreset[cboCodec.SelectedIndex] = _preset;
        }

        /// <summary>
        /// Gets the saved quality index. A null string converts to 0, while text that is not a
        /// number throws and counts as custom (4). For x264 channels the index is recomputed by
        /// matching _preset against the tables.
        /// </summary>
        private int GetQualityIndex()
        {
            int quality = 0;

            // make sure _preset contains the preset configuration, not just the codec
            if (_preset.Length == 0 && !string.IsNullOrEmpty(Channel.CodecCommands))
                _preset = "&" + Channel.CodecCommands;

            try
            {
                quality = Convert.ToInt32(Channel.GetRtmpConfig(RtmpConfig_Quality));
            }
            catch (Exception)
            {
                quality = 4;
            }

            if (!isAV1 && !isAV1NV && !isQS2 && !isQS2Hevc && !isVCE2 && !isVceHevc && !isAV1AMD && !isNV2 && !isNVHevc && !isHw && quality != 4)
            {
                // For flv only an exact match to the flv table counts; anything else is custom.
                if ("flv".Equals(Channel.RecordingFileType, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_preset.Equals(X264ConfigFlv[0]))
                        quality = 0;
                    else if (_preset.Equals(X264ConfigFlv[1]))
                        quality = 1;
                    else if (_preset.Equals(X264ConfigFlv[2]))
                        quality = 2;
                    else if (_preset.Equals(X264ConfigFlv[3]))
                        quality = 3;
                    else
                        quality = 4; // custom
                }
                else if (_preset.Equals(X264Config[0]) || _preset.Replace("veryfast", "ultrafast").Equals(X264Config[0]))
                    quality = 0;
                else if (_preset.Equals(X264Config[1]))
                    quality = 1;
                else if (_preset.Equals(X264Config[2]))
                    quality = 2;
                else if (_preset.Equals(X264Config[3]))
                    quality = 3;
                else
                    quality = 4; // custom
            }
            // Three-level hardware maps a saved ultra high to very high.
            if (isHw && !isHwC353 && quality == 3) // ultrahigh
                quality = 2; // veryhigh
            
            return quality;
        }

        /// <summary>
        /// Updates _preset from the table for the picked quality and codec family unless
        /// DisplayChannel is filling the form. Picking custom on the channel's own codec loads its
        /// saved commands.
        /// </summary>
        private void cboQuality_SelectedIndexChanged(object sender, EventArgs e)
        {
            var cb = sender as ComboBox;
            if (cb == null)
                return;

            bool hw = isHw, hwC353 = isHwC353;

            // The upper bound is 3 for the three-level hardware encoder and 4 otherwise, so index
            // 4, custom, never reads a table.
            if (cb.SelectedIndex < (hw && !hwC353 ? 3 : 4) && !isDisplaying)
            {
                if (isAV1)
                    _preset = AV1QuickSyncConfig[cb.SelectedIndex];
                else if (isAV1NV)
                    _preset = AV1NvencConfig[cb.SelectedIndex];
                else if (isQS2 || isQS2Hevc)
                    _preset = QuickSyncConfig[cb.SelectedIndex + (isQS2Hevc ? 4 : 0)];
                else if (isVCE2 || isVceHevc || isAV1AMD)
                    _preset = VideoCodecEngineConfig[cb.SelectedIndex + (isAV1AMD ? 8 : isVceHevc ? 4 : 0)];
                else if (isNV2 || isNVHevc)
                    _preset = NVConfig[cb.SelectedIndex];
                else if (hw)
                    _preset = AVermediaConfig[cb.SelectedIndex];
                else
                    _preset = cboFileType.Text.Equals("flv", StringComparison.InvariantCultureIgnoreCase) ? X264ConfigFlv[cb.SelectedIndex] : X264Config[cb.SelectedIndex];
	    }
            else if (Channel.VCodec == Convert.ToString(cboCodec.SelectedValue) && cb.SelectedIndex == 4 &&
                    !string.IsNullOrEmpty(Channel.CodecCommands) && !isDisplaying)
                _preset = "&" + Channel.CodecCommands;

            UpdateInfoDisplay();
        }

        /// <summary>
        /// Audio bitrates are shown in kbit; btnOK_Click multiplies by 1000 when saving.
        /// </summary>
        protected override bool UseKbitAudioRate
        {
            get { return true; }
        }
        /// <summary>
        /// Also wired to the Enter events of the audio codec and quality combos, so moving focus
        /// there applies a codec change that did not raise SelectedIndexChanged.
        /// </summary>
        private void cboCodec_Leave(object sender, EventArgs e)
        {
            if (_codec != cboCodecText)
                cboCodec_SelectedIndexChanged(sender, e);
        }
        protected override void OnBeforeFixChannelSettings(bool isEditing)
        {
            base.OnBeforeFixChannelSettings(isEditing);
        }
        /// <summary>
        /// Normalizes the stored Channel before the form uses it. It rebuilds codec commands from
        /// the saved quality and codec family, falls back to x264 when the host lacks the hardware
        /// encoder, sets a bitrate for the hardware capture encoder, and applies the YouTube,
        /// file-type and forced-preset rules.
        /// </summary>
        protected override void OnBeforeFixChannelSettings(bool isEditing, bool isAdding)
        {
            // A channel counts as scene-bound when being added, or when it has a name other than
            // the menu name.
            isLRPresChannel = isAdding || (Channel != null && !string.IsNullOrEmpty(Channel.Name) && !MenuName.Equals(Channel.Name));
            base.OnBeforeFixChannelSettings(isEditing, isAdding);

            if (Channel == null)
                return;

            bool optimizeYT = Channel.GetRtmpConfig(RtmpConfig_OptimizeYT) == "1";

            // Converters
            bool flv = "flv".Equals(Channel.RecordingFileType, StringComparison.InvariantCultureIgnoreCase);
            // A missing video codec is treated as x264.
            bool isX264 = (string.IsNullOrEmpty(Channel.VCodec) || Channel.VCodec.Contains("x264"));
            int q = 0;
            try
            {
                q = Convert.ToInt32(Channel.GetRtmpConfig(RtmpConfig_Quality));
            }
            catch
            {
                q = 4;
            }
            if (isX264)
            {
                Channel.Preset = _preset = "";
                Channel.X264Presets = new string[0];
                // Custom with empty commands falls back to standard; otherwise the table entry for
                // q becomes the preset, flv variant for flv files.
                if (q == 4)
                {
                    _preset = Channel.CodecCommands ?? "";
                    if (_preset.Length == 0) q = 0;
                }
                if (q != 4)
                {
                    if (flv)
                    {
                        _preset = X264ConfigFlv[Math.Max(q, 0)];
                    }
                    else
                    {
                        _preset = X264Config[Math.Max(q, 0)];
                    }
                }
                Channel.SetRtmpConfig(RtmpConfig_Quality, Convert.ToString(q));

                // Join onto one line
                string cmds = string.Join("&", _preset.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries));
                Channel.CodecCommands = cmds;
                string[] x264preset = Regex.Split(cmds, @"^&?ex:preset:[^&]+");
                if (x264preset.Length > 1)
                {
                    int ptr = cmds.IndexOf(x264preset[1]);
                    if (ptr >= 0)
                    {
                        x264preset = Regex.Split(cmds.Substring(0, ptr), @"^&?ex:preset:");
                        if (x264preset.Length > 1)
                        {
                            Channel.X264Presets = new string[] { x264preset[1] };
                        }
                    }
                }
            }
            else
            {
                // Families are found by substring, so "h264qs" covers both libh264qsext and
                // libh264qs2ext.
                bool qs = Channel.VCodec.Contains("h264qs");
                bool qsHevc = Channel.VCodec.Contains("libhevcqs2ext");
                bool vce = Channel.VCodec.Contains("h264vce");
                bool vceHevc = Channel.VCodec.Contains("libhevcvce2ext");
                bool nv = Channel.VCodec.Contains("h264nv");
                bool nvHevc = Channel.VCodec.Contains("libhevcnvext");
                bool av1qs = Channel.VCodec.Contains("av1qs");
                bool av1nv = Channel.VCodec.Contains("av1nv");
                bool av1vceg = Channel.VCodec.Contains("libav1vce2ext");
                if (av1qs || av1nv || qs || qsHevc || vce || vceHevc || av1vceg || nv || nvHevc || Channel.VCodec.Contains("libh264aver"))
                {
                    Channel.MaxBitrate = Channel.BufferSize = "";
                    Channel.Preset = _preset = "";
                    Channel.X264Presets = new string[0];
                    if (q == 4)
                    {
                        _preset = (Channel.CodecCommands ?? "");
                        if (_preset.Length == 0) q = 0;
                    }
                    if (q != 4)
                    {
                        // Picks the table by family, with the same HEVC and AV1 offsets as
                        // GetPresetByQuality.
                        _preset = av1qs ? AV1QuickSyncConfig[Math.Max(q, 0)] : av1nv ? AV1NvencConfig[Math.Max(q, 0)] : (qs || qsHevc) ? QuickSyncConfig[Math.Max(q + (qsHevc ? 4 : 0), 0)] : (vce || vceHevc || av1vceg) ? VideoCodecEngineConfig[Math.Max(q + (isAV1AMD ? 8 : vceHevc ? 4 : 0), 0)] : (nv || nvHevc) ? NVConfig[Math.Max(q, 0)] : AVermediaConfig[Math.Max(q, 0)];
                    }

                    // When the host reports the needed hardware encoder unavailable, the preset
                    // falls back to x264 standard and quality to 0.
                    if (!(av1qs ? Host.IsHwEncoderAvailable("Quick Sync AV1") : av1nv ? Host.IsHwEncoderAvailable("NVENC AV1") : av1vceg ? Host.IsHwEncoderAvailable("AMD VCE AV1") : qs ? Host.IsHwEncoderAvailable("Quick Sync H.264") : vce ? Host.IsHwEncoderAvailable("AMD VCE H.264") : vceHevc ? Host.IsHwEncoderAvailable("AMD VCE H.265") : nv ? Host.IsHwEncoderAvailable("NVENC H.264") : nvHevc ? Host.IsHwEncoderAvailable("NVENC H.265") : qsHevc ? Host.IsHwEncoderAvailable("Quick Sync H.265") : Host.IsHwEncoderAvailable("AVerMedia H.264 Encoder")))
                    {
                        q = 0;
                        _preset = flv ? X264ConfigFlv[q] : X264Config[q];
                    }
                    else if (Channel.VCodec.Contains("libh264aver"))
                    {
                        int bitrate = 0;
                        // Bitrate scales with pixel count against 1920x1080 and with frame rate
                        // against 30, plus a base of 500. At 1920x1080, 30 fps and quality 0 it
                        // gives 500 + 7500 = 8000, stored as "8000k"; at 1280x720, 60 fps it gives
                        // 500 + 7500 x 0.444 x 2, about 7166.
                        decimal res = MixerRes;
                        if (Channel.VideoWidth > 0 && Channel.VideoHeight > 0)
                        {
                            int padding;
                            int.TryParse(Channel.GetRtmpConfig("padYNeeded"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out padding);
                            // A saved size replaces the mixer size, with any vertical padding
                            // taken off the height.
                            res = Channel.VideoWidth * (Channel.VideoHeight - padding);
                        }
                        decimal fps = MixerFps;
                        if (!string.IsNullOrEmpty(Channel.Frametime))
                        {
                            int frametime;
                            int.TryParse(Channel.Frametime, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out frametime);
                            // A frame time of 333333 gives round(10000000 / 333333, 2) = 30.00
                            // fps; zero or unparsable frame times keep the mixer rate.
                            if (frametime > 0) fps = Math.Round(10000000M / Convert.ToInt32(frametime), 2);
                        }
                        if (q == 0)
                            bitrate = (int)(500 + (7500 * ((decimal)res / 2073600)) * (fps / 30));
                        else if (q == 1)
                            bitrate = (int)(500 + (13500 * ((decimal)res / 2073600)) * (fps / 30));
                        else if (q == 2)
                            bitrate = (int)(500 + (19500 * ((decimal)res / 2073600)) * (fps / 30));
                        else if (q == 3)
                            bitrate = (int)(500 + (59500 * ((decimal)res / 2073600)) * (fps / 30));
                        Channel.MaxBitrate = string.Format("{0}k", bitrate);
                    }
                    else if (!isEditing && !isAdding && (av1qs || av1nv || av1vceg || qsHevc || nvHevc || vceHevc) && Channel.RecordingFileType != null && !DefaultRecordingFileType.Equals(Channel.RecordingFileType))
                        Channel.RecordingFileType = DefaultRecordingFileType;

                    Channel.SetRtmpConfig(RtmpConfig_Quality, Convert.ToString(q));

                    Channel.CodecCommands = string.Join("&", _preset.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries));

                    if (Channel.VCodec.Contains("libh264aver") ||
                        Channel.VCodec.Contains("libh264nvext") || Channel.VCodec.Contains("libhevcnvext") ||
                        Channel.VCodec.Contains("libav1qs2ext") || Channel.VCodec.Contains("libav1nvext") ||
                        Channel.VCodec.Contains("libh264qsext") || Channel.VCodec.Contains("libhevcqs2ext") ||
                        Channel.VCodec.Contains("libh264vceext") || Channel.VCodec.Contains("libh264vce2ext") ||
                        Channel.VCodec.Contains("libhevcvce2ext") || Channel.VCodec.Contains("libav1vce2ext"))
                        SetCodecCommandsFromUi();
                }
            }

            // YT Recording settings Standard mode
            if (!isEditing & optimizeYT)
            {
                var cmds = SetYoutubeConfig(Channel.VCodec, Channel.CodecCommands);
                Channel.CodecCommands = cmds;
            }

            // Make sure the recording file type is valid
            if (Channel.RecordingFileType == null || !Array.Exists(GetAllowedFileTypes(), Channel.RecordingFileType.Equals))
                Channel.RecordingFileType = DefaultRecordingFileType;

            // Set the preset
            if (isX264 && !string.IsNullOrEmpty(StaticClass.ForcedLocalRecordingX264Preset) && q != 4 && !"flv".Equals(Channel.RecordingFileType, StringComparison.InvariantCultureIgnoreCase))
            {
                Channel.X264Presets = new string[] { StaticClass.ForcedLocalRecordingX264Preset };
                Channel.CodecCommands = Regex.Replace(Channel.CodecCommands, @"(?<=ex:preset:)(ultrafast,ultrafast|superfast,superfast|veryfast,veryfast|faster,faster|fast,fast|medium,medium|slow,slow|slower,slower|veryslow,veryslow|placebo,placebo)", StaticClass.ForcedLocalRecordingX264Preset);
            }
        }

        /// <summary>
        /// Read once from the host's framerate property and cached for the life of the form.
        /// </summary>
        protected decimal MixerFps
        {
            get
            {
                if (!_mixerFps.HasValue)
                    _mixerFps = Convert.ToDecimal(Host.GetProperty("framerate"));
                return _mixerFps.GetValueOrDefault();
            }
        }
        /// <summary>
        /// Parses "width,height" from the host, for example "1920,1080", and caches the product,
        /// 2073600.
        /// </summary>
        internal decimal MixerRes
        {
            get
            {
                if (!_mixerRes.HasValue)
                {
                    string[] res = Host.GetProperty("resolution").Split(new char[] { ',' });
                    decimal width = Convert.ToDecimal(res[0]);
                    decimal height = Convert.ToDecimal(res[1]);
                    _mixerRes = width * height;
                }
                return _mixerRes.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Switching between MB and minutes re-applies the unit's maximum and clamps the current
        /// value.
        /// </summary>
        private void cboSplitFilesAtUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            AdjustFileSplitValue(numSplitFilesAtValue.Value, cboSplitFilesAtUnit.SelectedIndex);
        }
        /// <summary>
        /// Read once from config with a default of false and cached for this instance.
        /// </summary>
        public bool EnableFlvFileSplittingLR
        {
            get
            {
                if (!enableFlvFileSplittingLR.HasValue)
                {
                    enableFlvFileSplittingLR = StaticClass.CheckConfig<bool>("ENABLEFLVFILESPLITTINGLR", "enableflvfilesplittinglr", false);
                }

                return enableFlvFileSplittingLR.Value;
	    }
	}

        /// <summary>
        /// The YouTube option forces constant frame rate and locks the box; clearing it unlocks the
        /// box but leaves it checked.
        /// </summary>
        private void chkOptimizeYT_CheckedChanged(object sender, EventArgs e)
        {
            if (chkOptimizeYT.Checked)
            {
                chkForceCfr.Checked = true;
                chkForceCfr.Enabled = false;
                return;
            }
            
            if (!chkForceCfr.Enabled)
                chkForceCfr.Enabled = true;
        }

        /// <summary>
        /// Opens the link's target in the browser and marks it visited; any error is ignored.
        /// </summary>
        private void lnkOptimizeYT_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (e != null && e.Link != null && e.Link.LinkData != null)
            {
                try
                {
                    Utils.OpenLinkInBrowser(e.Link.LinkData.ToString());
                    e.Link.Visited = true;
                }
                catch { }
            }
        }

        private void pbMultitrack_Click(object sender, EventArgs e)
        {
            toolTip1.Show(toolTip1.GetToolTip(pbMultitrack), pbMultitrack);
        }

        private void lblCuePoints_MouseHover(object sender, EventArgs e)
        {
            toolTip1.Show(toolTip1.GetToolTip(pbCuePoints), lblCuePoints);
        }
        /// <summary>
        /// Detaches the handlers, disposes the three picture-box images and the component
        /// container, then hands off to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.FormClosing -= this.frmChannelProps_FormClosing;
            cboFileType.SelectedIndexChanged -= this.cboFileType_SelectedIndexChanged;
            this.btnOK.Click -= new System.EventHandler(this.btnOK_Click);
            this.cboAudioFormat.SelectedIndexChanged -= new System.EventHandler(this.cboAudioFormat_SelectedIndexChanged);
            this.cboAudioBitrate.SelectedIndexChanged -= new System.EventHandler(this.cboAudioBitrate_SelectedIndexChanged);
            this.cboAudioCodec.BeforeDropdown -= new ComboBoxEx2.BeforeDropdownEventHandler(this.cboAudioCodec_BeforeDropdown);
            this.cboAudioCodec.Enter -= new System.EventHandler(this.cboCodec_Leave);
            this.cboAudioCodec.SelectedIndexChanged -= new System.EventHandler(this.cboCodec_SelectedIndexChanged);
            this.cboAudioCodec.DrawItem -= new DrawItemEventHandler(AudioCodecComboBox_DrawItem);
            this.cboAudioCodec.DropDownClosed -= new System.EventHandler(PresetComboBox_DropDownClosed);
            this.btnCancel.Click -= new System.EventHandler(this.btnCancel_Click);
            this.numSplitFilesAtValue.BeforeUpdateEditText -= numMaxFileSize_BeforeUpdateEditText;
            this.cboCodec1.SelectedIndexChanged -= new System.EventHandler(this.cboCodec_SelectedIndexChanged);
            this.cboCodec1.Leave -= new System.EventHandler(this.cboCodec_Leave);
            this.cboQuality1.Enter -= new System.EventHandler(this.cboCodec_Leave);
            this.cboQuality1.SelectedIndexChanged -= new System.EventHandler(this.cboQuality_SelectedIndexChanged);
            this.pictureBoxSettings.Click -= new System.EventHandler(this.pictureBox1_Click);
            this.grpVideoEncoding.Paint -= new System.Windows.Forms.PaintEventHandler(this.PaintBorderlessGroupBox);
            this.grpAudioEncoding.Paint -= new System.Windows.Forms.PaintEventHandler(this.PaintBorderlessGroupBox);
            this.pnlMainBorder.Paint -= new System.Windows.Forms.PaintEventHandler(this.pnlMainBorder_Paint);
            cboSplitFilesAtUnit.SelectedIndexChanged -= cboSplitFilesAtUnit_SelectedIndexChanged;
	        this.chkOptimizeYT.CheckedChanged -= new System.EventHandler(this.chkOptimizeYT_CheckedChanged);
            this.lnkOptimizeYT.LinkClicked -= new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkOptimizeYT_LinkClicked);
            cboRecordTarget.SelectedIndexChanged -= cboRecordTarget_SelectedIndexChanged;
            if (pictureBoxSettings.Image != null)
            {
                pictureBoxSettings.Image.Dispose();
                pictureBoxSettings.Image = null;
            }
            if (pbMultitrack.Image != null)
            {
                pbMultitrack.Image.Dispose();
                pbMultitrack.Image = null;
            }
            if (pbCuePoints.Image != null)
            {
                pbCuePoints.Image.Dispose();
                pbCuePoints.Image = null;
            }

            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. The quality names and the minutes unit are changed later in
        /// OnLoad, and the split value starts at 4096 with only the MB unit listed.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Props));
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpAudioEncoding = new System.Windows.Forms.GroupBox();
            this.lblAudioEncoding = new System.Windows.Forms.Label();
            this.lblNACodec = new System.Windows.Forms.Label();
            this.lblNAudioBitrate = new System.Windows.Forms.Label();
            this.lblNAudioFormat = new System.Windows.Forms.Label();
            this.cboAudioCodec = new QuameLix.ControlLibrary.ComboBoxEx2();
            this.cboAudioBitrate = new System.Windows.Forms.ComboBox();
            this.cboAudioFormat = new System.Windows.Forms.ComboBox();
            this.grpVideoEncoding = new System.Windows.Forms.GroupBox();
            this.lblVideoEncoding = new System.Windows.Forms.Label();
            this.pnlNConfigure = new System.Windows.Forms.Panel();
            this.pictureBoxSettings = new System.Windows.Forms.PictureBox();
            this.cboQuality1 = new System.Windows.Forms.ComboBox();
            this.pnlInformation = new System.Windows.Forms.Panel();
            this.lblInformation = new System.Windows.Forms.Label();
            this.lblQuality = new System.Windows.Forms.Label();
            this.lblNCodec = new System.Windows.Forms.Label();
            this.cboCodec1 = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.cboSplitFilesAtUnit = new System.Windows.Forms.ComboBox();
            this.lblNSplitFilesAt = new System.Windows.Forms.Label();
            this.pnlMainBorder = new System.Windows.Forms.Panel();
            this.numSplitFilesAtValue = new QuameLix.ControlLibrary.NumericUpDownEx();
            this.lblOutput = new System.Windows.Forms.Label();
            this.lblNFileType = new System.Windows.Forms.Label();
            this.cboFileType = new QuameLix.ControlLibrary.ComboBoxEx2();
            this.lblVersion = new System.Windows.Forms.Label();
            this.chkForceCfr = new System.Windows.Forms.CheckBox();
            this.chkOptimizeYT = new System.Windows.Forms.CheckBox();
            this.lnkOptimizeYT = new QuameLix.ControlLibrary.LinkLabelEx();
            this.flpMultitrack = new QuameLix.ControlLibrary.FlowLayoutPanelEx();
            this.chkMultitrack = new System.Windows.Forms.CheckBox();
            this.pbMultitrack = new System.Windows.Forms.PictureBox();
            this.flpCuePoints = new System.Windows.Forms.FlowLayoutPanel();
            this.lblCuePoints = new System.Windows.Forms.Label();
            this.pbCuePoints = new System.Windows.Forms.PictureBox();
            this.lblRecordTarget = new System.Windows.Forms.Label();
            this.cboRecordTarget = new System.Windows.Forms.ComboBox();
            this.grpAudioEncoding.SuspendLayout();
            this.grpVideoEncoding.SuspendLayout();
            this.pnlNConfigure.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSettings)).BeginInit();
            this.pnlInformation.SuspendLayout();
            this.pnlMainBorder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSplitFilesAtValue)).BeginInit();
            this.flpMultitrack.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbMultitrack)).BeginInit();
            this.flpCuePoints.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbCuePoints)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.ForeColor = System.Drawing.Color.White;
            this.btnCancel.Location = new System.Drawing.Point(406, 334);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(74, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // grpAudioEncoding
            // 
            this.grpAudioEncoding.Controls.Add(this.lblAudioEncoding);
            this.grpAudioEncoding.Controls.Add(this.lblNACodec);
            this.grpAudioEncoding.Controls.Add(this.lblNAudioBitrate);
            this.grpAudioEncoding.Controls.Add(this.lblNAudioFormat);
            this.grpAudioEncoding.Controls.Add(this.cboAudioCodec);
            this.grpAudioEncoding.Controls.Add(this.cboAudioBitrate);
            this.grpAudioEncoding.Controls.Add(this.cboAudioFormat);
            this.grpAudioEncoding.ForeColor = System.Drawing.Color.White;
            this.grpAudioEncoding.Location = new System.Drawing.Point(12, 128);
            this.grpAudioEncoding.Name = "grpAudioEncoding";
            this.grpAudioEncoding.Size = new System.Drawing.Size(464, 46);
            this.grpAudioEncoding.TabIndex = 1;
            this.grpAudioEncoding.TabStop = false;
            this.grpAudioEncoding.Text = "Audio Encoding";
            // 
            // lblAudioEncoding
            // 
            this.lblAudioEncoding.AutoSize = true;
            this.lblAudioEncoding.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(169)))), ((int)(((byte)(169)))), ((int)(((byte)(169)))));
            this.lblAudioEncoding.Location = new System.Drawing.Point(5, 1);
            this.lblAudioEncoding.Name = "lblAudioEncoding";
            this.lblAudioEncoding.Size = new System.Drawing.Size(82, 13);
            this.lblAudioEncoding.TabIndex = 4;
            this.lblAudioEncoding.Text = "Audio Encoding";
            // 
            // lblNACodec
            // 
            this.lblNACodec.BackColor = System.Drawing.Color.Black;
            this.lblNACodec.Location = new System.Drawing.Point(5, 19);
            this.lblNACodec.Name = "lblNACodec";
            this.lblNACodec.Size = new System.Drawing.Size(48, 21);
            this.lblNACodec.TabIndex = 0;
            this.lblNACodec.Text = "Codec";
            this.lblNACodec.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblNAudioBitrate
            // 
            this.lblNAudioBitrate.BackColor = System.Drawing.Color.Black;
            this.lblNAudioBitrate.Location = new System.Drawing.Point(145, 19);
            this.lblNAudioBitrate.Name = "lblNAudioBitrate";
            this.lblNAudioBitrate.Size = new System.Drawing.Size(75, 21);
            this.lblNAudioBitrate.TabIndex = 2;
            this.lblNAudioBitrate.Text = "Bitrate (kbps)";
            this.lblNAudioBitrate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblNAudioFormat
            // 
            this.lblNAudioFormat.BackColor = System.Drawing.Color.Black;
            this.lblNAudioFormat.Location = new System.Drawing.Point(297, 19);
            this.lblNAudioFormat.Name = "lblNAudioFormat";
            this.lblNAudioFormat.Size = new System.Drawing.Size(48, 21);
            this.lblNAudioFormat.TabIndex = 4;
            this.lblNAudioFormat.Text = "Format";
            this.lblNAudioFormat.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cboAudioCodec
            // 
            this.cboAudioCodec.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAudioCodec.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboAudioCodec.FormattingEnabled = true;
            this.cboAudioCodec.IsDroppedDown = false;
            this.cboAudioCodec.Location = new System.Drawing.Point(53, 19);
            this.cboAudioCodec.Name = "cboAudioCodec";
            this.cboAudioCodec.Size = new System.Drawing.Size(89, 21);
            this.cboAudioCodec.TabIndex = 1;
            this.cboAudioCodec.BeforeDropdown += new QuameLix.ControlLibrary.ComboBoxEx2.BeforeDropdownEventHandler(this.cboAudioCodec_BeforeDropdown);
            this.cboAudioCodec.SelectedIndexChanged += new System.EventHandler(this.cboAudioCodec_SelectedIndexChanged);
            this.cboAudioCodec.Enter += new System.EventHandler(this.cboCodec_Leave);
            // 
            // cboAudioBitrate
            // 
            this.cboAudioBitrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAudioBitrate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboAudioBitrate.FormattingEnabled = true;
            this.cboAudioBitrate.Location = new System.Drawing.Point(220, 19);
            this.cboAudioBitrate.Name = "cboAudioBitrate";
            this.cboAudioBitrate.Size = new System.Drawing.Size(74, 21);
            this.cboAudioBitrate.TabIndex = 3;
            this.cboAudioBitrate.SelectedIndexChanged += new System.EventHandler(this.cboAudioBitrate_SelectedIndexChanged);
            // 
            // cboAudioFormat
            // 
            this.cboAudioFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAudioFormat.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboAudioFormat.FormattingEnabled = true;
            this.cboAudioFormat.Location = new System.Drawing.Point(345, 19);
            this.cboAudioFormat.Name = "cboAudioFormat";
            this.cboAudioFormat.Size = new System.Drawing.Size(113, 21);
            this.cboAudioFormat.TabIndex = 5;
            this.cboAudioFormat.SelectedIndexChanged += new System.EventHandler(this.cboAudioFormat_SelectedIndexChanged);
            // 
            // grpVideoEncoding
            // 
            this.grpVideoEncoding.Controls.Add(this.lblVideoEncoding);
            this.grpVideoEncoding.Controls.Add(this.pnlNConfigure);
            this.grpVideoEncoding.Controls.Add(this.cboQuality1);
            this.grpVideoEncoding.Controls.Add(this.pnlInformation);
            this.grpVideoEncoding.Controls.Add(this.lblQuality);
            this.grpVideoEncoding.Controls.Add(this.lblNCodec);
            this.grpVideoEncoding.Controls.Add(this.cboCodec1);
            this.grpVideoEncoding.ForeColor = System.Drawing.Color.White;
            this.grpVideoEncoding.Location = new System.Drawing.Point(12, 48);
            this.grpVideoEncoding.Name = "grpVideoEncoding";
            this.grpVideoEncoding.Size = new System.Drawing.Size(464, 76);
            this.grpVideoEncoding.TabIndex = 0;
            this.grpVideoEncoding.TabStop = false;
            this.grpVideoEncoding.Text = "Video Encoding";
            // 
            // lblVideoEncoding
            // 
            this.lblVideoEncoding.AutoSize = true;
            this.lblVideoEncoding.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(169)))), ((int)(((byte)(169)))), ((int)(((byte)(169)))));
            this.lblVideoEncoding.Location = new System.Drawing.Point(5, 1);
            this.lblVideoEncoding.Name = "lblVideoEncoding";
            this.lblVideoEncoding.Size = new System.Drawing.Size(82, 13);
            this.lblVideoEncoding.TabIndex = 3;
            this.lblVideoEncoding.Text = "Video Encoding";
            // 
            // pnlNConfigure
            // 
            this.pnlNConfigure.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlNConfigure.Controls.Add(this.pictureBoxSettings);
            this.pnlNConfigure.Location = new System.Drawing.Point(436, 19);
            this.pnlNConfigure.Name = "pnlNConfigure";
            this.pnlNConfigure.Size = new System.Drawing.Size(23, 21);
            this.pnlNConfigure.TabIndex = 51;
            // 
            // pictureBoxSettings
            // 
            this.pictureBoxSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxSettings.Image = global::BriviRa.LocalRecording.Properties.Resources.icon_settings;
            this.pictureBoxSettings.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxSettings.Name = "pictureBoxSettings";
            this.pictureBoxSettings.Size = new System.Drawing.Size(21, 19);
            this.pictureBoxSettings.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBoxSettings.TabIndex = 0;
            this.pictureBoxSettings.TabStop = false;
            this.pictureBoxSettings.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // cboQuality1
            // 
            this.cboQuality1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboQuality1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboQuality1.FormattingEnabled = true;
            this.cboQuality1.Items.AddRange(new object[] {
            "Standard",
            "High",
            "Very High",
            "Ultra High",
            "Custom"});
            this.cboQuality1.Location = new System.Drawing.Point(276, 19);
            this.cboQuality1.Name = "cboQuality1";
            this.cboQuality1.Size = new System.Drawing.Size(159, 21);
            this.cboQuality1.TabIndex = 3;
            this.cboQuality1.SelectedIndexChanged += new System.EventHandler(this.cboQuality_SelectedIndexChanged);
            this.cboQuality1.Enter += new System.EventHandler(this.cboCodec_Leave);
            // 
            // pnlInformation
            // 
            this.pnlInformation.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlInformation.Controls.Add(this.lblInformation);
            this.pnlInformation.Location = new System.Drawing.Point(5, 42);
            this.pnlInformation.Name = "pnlInformation";
            this.pnlInformation.Size = new System.Drawing.Size(454, 29);
            this.pnlInformation.TabIndex = 44;
            // 
            // lblInformation
            // 
            this.lblInformation.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInformation.ForeColor = System.Drawing.Color.White;
            this.lblInformation.Location = new System.Drawing.Point(0, -1);
            this.lblInformation.Name = "lblInformation";
            this.lblInformation.Size = new System.Drawing.Size(452, 28);
            this.lblInformation.TabIndex = 31;
            this.lblInformation.Text = "Quick Sync records videos with the integrated GPU for virtually no performance hi" +
    "t. Please note that recording at higher qualities uses up more disk space.";
            this.lblInformation.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblQuality
            // 
            this.lblQuality.BackColor = System.Drawing.Color.Black;
            this.lblQuality.Location = new System.Drawing.Point(228, 19);
            this.lblQuality.Name = "lblQuality";
            this.lblQuality.Size = new System.Drawing.Size(48, 21);
            this.lblQuality.TabIndex = 2;
            this.lblQuality.Text = "Quality";
            this.lblQuality.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblNCodec
            // 
            this.lblNCodec.BackColor = System.Drawing.Color.Black;
            this.lblNCodec.Location = new System.Drawing.Point(5, 19);
            this.lblNCodec.Name = "lblNCodec";
            this.lblNCodec.Size = new System.Drawing.Size(48, 21);
            this.lblNCodec.TabIndex = 0;
            this.lblNCodec.Text = "Codec";
            this.lblNCodec.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cboCodec1
            // 
            this.cboCodec1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCodec1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboCodec1.FormattingEnabled = true;
            this.cboCodec1.Location = new System.Drawing.Point(53, 19);
            this.cboCodec1.Name = "cboCodec1";
            this.cboCodec1.Size = new System.Drawing.Size(172, 21);
            this.cboCodec1.TabIndex = 1;
            this.cboCodec1.SelectedIndexChanged += new System.EventHandler(this.cboCodec_SelectedIndexChanged);
            this.cboCodec1.Leave += new System.EventHandler(this.cboCodec_Leave);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnOK.ForeColor = System.Drawing.Color.White;
            this.btnOK.Location = new System.Drawing.Point(326, 334);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(74, 23);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // cboSplitFilesAtUnit
            // 
            this.cboSplitFilesAtUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSplitFilesAtUnit.Enabled = false;
            this.cboSplitFilesAtUnit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboSplitFilesAtUnit.FormattingEnabled = true;
            this.cboSplitFilesAtUnit.Items.AddRange(new object[] {
            "MB"});
            this.cboSplitFilesAtUnit.Location = new System.Drawing.Point(387, 154);
            this.cboSplitFilesAtUnit.Name = "cboSplitFilesAtUnit";
            this.cboSplitFilesAtUnit.Size = new System.Drawing.Size(76, 21);
            this.cboSplitFilesAtUnit.TabIndex = 7;
            this.cboSplitFilesAtUnit.SelectedIndexChanged += new System.EventHandler(this.cboSplitFilesAtUnit_SelectedIndexChanged);
            // 
            // lblNSplitFilesAt
            // 
            this.lblNSplitFilesAt.BackColor = System.Drawing.Color.Black;
            this.lblNSplitFilesAt.Location = new System.Drawing.Point(205, 155);
            this.lblNSplitFilesAt.Name = "lblNSplitFilesAt";
            this.lblNSplitFilesAt.Size = new System.Drawing.Size(76, 21);
            this.lblNSplitFilesAt.TabIndex = 5;
            this.lblNSplitFilesAt.Text = "Split files at";
            this.lblNSplitFilesAt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlMainBorder
            // 
            this.pnlMainBorder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMainBorder.Controls.Add(this.cboSplitFilesAtUnit);
            this.pnlMainBorder.Controls.Add(this.lblNSplitFilesAt);
            this.pnlMainBorder.Controls.Add(this.numSplitFilesAtValue);
            this.pnlMainBorder.Controls.Add(this.lblOutput);
            this.pnlMainBorder.Controls.Add(this.lblNFileType);
            this.pnlMainBorder.Controls.Add(this.cboFileType);
            this.pnlMainBorder.Location = new System.Drawing.Point(8, 44);
            this.pnlMainBorder.Name = "pnlMainBorder";
            this.pnlMainBorder.Size = new System.Drawing.Size(472, 186);
            this.pnlMainBorder.TabIndex = 2;
            // 
            // numSplitFilesAtValue
            // 
            this.numSplitFilesAtValue.Location = new System.Drawing.Point(284, 155);
            this.numSplitFilesAtValue.Maximum = new decimal(new int[] {
            1073741824,
            0,
            0,
            0});
            this.numSplitFilesAtValue.Name = "numSplitFilesAtValue";
            this.numSplitFilesAtValue.Size = new System.Drawing.Size(100, 20);
            this.numSplitFilesAtValue.TabIndex = 6;
            this.numSplitFilesAtValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numSplitFilesAtValue.Value = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this.numSplitFilesAtValue.BeforeUpdateEditText += new QuameLix.ControlLibrary.NumericUpDownEx.BeforeUpdateEditTextHandler(this.numMaxFileSize_BeforeUpdateEditText);
            // 
            // lblOutput
            // 
            this.lblOutput.AutoSize = true;
            this.lblOutput.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(169)))), ((int)(((byte)(169)))), ((int)(((byte)(169)))));
            this.lblOutput.Location = new System.Drawing.Point(9, 138);
            this.lblOutput.Name = "lblOutput";
            this.lblOutput.Size = new System.Drawing.Size(39, 13);
            this.lblOutput.TabIndex = 5;
            this.lblOutput.Text = "Output";
            // 
            // lblNFileType
            // 
            this.lblNFileType.BackColor = System.Drawing.Color.Black;
            this.lblNFileType.Location = new System.Drawing.Point(5, 155);
            this.lblNFileType.Name = "lblNFileType";
            this.lblNFileType.Size = new System.Drawing.Size(76, 21);
            this.lblNFileType.TabIndex = 3;
            this.lblNFileType.Text = "File Type";
            this.lblNFileType.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cboFileType
            // 
            this.cboFileType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFileType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboFileType.FormattingEnabled = true;
            this.cboFileType.IsDroppedDown = false;
            this.cboFileType.Location = new System.Drawing.Point(83, 155);
            this.cboFileType.Name = "cboFileType";
            this.cboFileType.Size = new System.Drawing.Size(119, 21);
            this.cboFileType.TabIndex = 4;
            this.cboFileType.SelectedIndexChanged += new System.EventHandler(this.cboFileType_SelectedIndexChanged);
            // 
            // lblVersion
            // 
            this.lblVersion.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(169)))), ((int)(((byte)(169)))), ((int)(((byte)(169)))));
            this.lblVersion.Location = new System.Drawing.Point(369, 245);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(115, 13);
            this.lblVersion.TabIndex = 30;
            this.lblVersion.Text = "v. 1.0.0.0";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // chkForceCfr
            // 
            this.chkForceCfr.AutoSize = true;
            this.chkForceCfr.Location = new System.Drawing.Point(7, 245);
            this.chkForceCfr.Name = "chkForceCfr";
            this.chkForceCfr.Size = new System.Drawing.Size(144, 17);
            this.chkForceCfr.TabIndex = 8;
            this.chkForceCfr.Text = "Force constant framerate";
            this.chkForceCfr.UseVisualStyleBackColor = true;
            // 
            // chkOptimizeYT
            // 
            this.chkOptimizeYT.AutoSize = true;
            this.chkOptimizeYT.Location = new System.Drawing.Point(7, 265);
            this.chkOptimizeYT.Name = "chkOptimizeYT";
            this.chkOptimizeYT.Size = new System.Drawing.Size(128, 17);
            this.chkOptimizeYT.TabIndex = 52;
            this.chkOptimizeYT.Text = "Optimize for YouTube";
            this.chkOptimizeYT.UseVisualStyleBackColor = true;
            this.chkOptimizeYT.CheckedChanged += new System.EventHandler(this.chkOptimizeYT_CheckedChanged);
            // 
            // lnkOptimizeYT
            // 
            this.lnkOptimizeYT.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkOptimizeYT.DisabledLinkColor = System.Drawing.Color.CornflowerBlue;
            this.lnkOptimizeYT.LinkArea = new System.Windows.Forms.LinkArea(68, 14);
            this.lnkOptimizeYT.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkOptimizeYT.Location = new System.Drawing.Point(7, 284);
            this.lnkOptimizeYT.Name = "lnkOptimizeYT";
            this.lnkOptimizeYT.RawText = "This option optimizes encoder settings in accordance with YouTube\'s <a href=\"https:" +
    "//support.google.com/youtube/answer/1722171?hl=en\">recommendation</a>.";
            this.lnkOptimizeYT.Size = new System.Drawing.Size(472, 33);
            this.lnkOptimizeYT.TabIndex = 53;
            this.lnkOptimizeYT.TabStop = true;
            this.lnkOptimizeYT.Text = "This option optimizes encoder settings in accordance with YouTube\'s recommendatio" +
    "n.";
            this.lnkOptimizeYT.UseCompatibleTextRendering = true;
            this.lnkOptimizeYT.VisitedLinkColor = System.Drawing.Color.LightSteelBlue;
            this.lnkOptimizeYT.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkOptimizeYT_LinkClicked);
            // 
            // flpMultitrack
            // 
            this.flpMultitrack.AutoSize = true;
            this.flpMultitrack.BackColor = System.Drawing.Color.Transparent;
            this.flpMultitrack.Controls.Add(this.chkMultitrack);
            this.flpMultitrack.Controls.Add(this.pbMultitrack);
            this.flpMultitrack.Location = new System.Drawing.Point(7, 302);
            this.flpMultitrack.Margin = new System.Windows.Forms.Padding(0);
            this.flpMultitrack.Name = "flpMultitrack";
            this.flpMultitrack.Size = new System.Drawing.Size(331, 20);
            this.flpMultitrack.TabIndex = 55;
            // 
            // chkMultitrack
            // 
            this.chkMultitrack.AutoSize = true;
            this.chkMultitrack.Location = new System.Drawing.Point(0, 0);
            this.chkMultitrack.Margin = new System.Windows.Forms.Padding(0);
            this.chkMultitrack.Name = "chkMultitrack";
            this.chkMultitrack.Size = new System.Drawing.Size(307, 17);
            this.chkMultitrack.TabIndex = 55;
            this.chkMultitrack.Text = "Create multitrack recording of microphone and system audio";
            this.chkMultitrack.UseVisualStyleBackColor = true;
            // 
            // pbMultitrack
            // 
            this.pbMultitrack.Image = ((System.Drawing.Image)(resources.GetObject("pbMultitrack.Image")));
            this.pbMultitrack.Location = new System.Drawing.Point(307, 0);
            this.pbMultitrack.Margin = new System.Windows.Forms.Padding(0);
            this.pbMultitrack.Name = "pbMultitrack";
            this.pbMultitrack.Size = new System.Drawing.Size(12, 12);
            this.pbMultitrack.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbMultitrack.TabIndex = 45;
            this.pbMultitrack.TabStop = false;
            this.pbMultitrack.Click += new System.EventHandler(this.pbMultitrack_Click);
            // 
            // flpCuePoints
            // 
            this.flpCuePoints.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.flpCuePoints.Controls.Add(this.lblCuePoints);
            this.flpCuePoints.Controls.Add(this.pbCuePoints);
            this.flpCuePoints.Location = new System.Drawing.Point(4, 317);
            this.flpCuePoints.Margin = new System.Windows.Forms.Padding(0);
            this.flpCuePoints.Name = "flpCuePoints";
            this.flpCuePoints.Size = new System.Drawing.Size(289, 26);
            this.flpCuePoints.TabIndex = 54;
            // 
            // lblCuePoints
            // 
            this.lblCuePoints.AutoSize = true;
            this.lblCuePoints.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(169)))), ((int)(((byte)(169)))), ((int)(((byte)(169)))));
            this.lblCuePoints.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblCuePoints.Location = new System.Drawing.Point(0, 0);
            this.lblCuePoints.Margin = new System.Windows.Forms.Padding(0);
            this.lblCuePoints.Name = "lblCuePoints";
            this.lblCuePoints.Size = new System.Drawing.Size(167, 13);
            this.lblCuePoints.TabIndex = 56;
            this.lblCuePoints.Text = "Highlight moments with cue points";
            // 
            // pbCuePoints
            // 
            this.pbCuePoints.Image = global::BriviRa.LocalRecording.Properties.Resources.icon_questionmark;
            this.pbCuePoints.Location = new System.Drawing.Point(167, 0);
            this.pbCuePoints.Margin = new System.Windows.Forms.Padding(0);
            this.pbCuePoints.Name = "pbCuePoints";
            this.pbCuePoints.Size = new System.Drawing.Size(12, 12);
            this.pbCuePoints.TabIndex = 57;
            this.pbCuePoints.TabStop = false;
            // 
            // lblRecordTarget
            // 
            this.lblRecordTarget.BackColor = System.Drawing.Color.Black;
            this.lblRecordTarget.Location = new System.Drawing.Point(17, 13);
            this.lblRecordTarget.Name = "lblRecordTarget";
            this.lblRecordTarget.Size = new System.Drawing.Size(82, 21);
            this.lblRecordTarget.TabIndex = 56;
            this.lblRecordTarget.Text = "Record Target";
            this.lblRecordTarget.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cboRecordTarget
            // 
            this.cboRecordTarget.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboRecordTarget.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboRecordTarget.FormattingEnabled = true;
            this.cboRecordTarget.Location = new System.Drawing.Point(101, 13);
            this.cboRecordTarget.Name = "cboRecordTarget";
            this.cboRecordTarget.Size = new System.Drawing.Size(370, 21);
            this.cboRecordTarget.TabIndex = 57;
            // 
            // Props
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(33, 33, 33);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(488, 366);
            this.Controls.Add(this.lblRecordTarget);
            this.Controls.Add(this.cboRecordTarget);
            this.Controls.Add(this.flpCuePoints);
            this.Controls.Add(this.flpMultitrack);
            this.Controls.Add(this.chkForceCfr);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.grpAudioEncoding);
            this.Controls.Add(this.grpVideoEncoding);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.pnlMainBorder);
            this.Controls.Add(this.lnkOptimizeYT);
            this.Controls.Add(this.chkOptimizeYT);
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Props";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Local Recording Properties";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmChannelProps_FormClosing);
            this.grpAudioEncoding.ResumeLayout(false);
            this.grpAudioEncoding.PerformLayout();
            this.grpVideoEncoding.ResumeLayout(false);
            this.grpVideoEncoding.PerformLayout();
            this.pnlNConfigure.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSettings)).EndInit();
            this.pnlInformation.ResumeLayout(false);
            this.pnlMainBorder.ResumeLayout(false);
            this.pnlMainBorder.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSplitFilesAtValue)).EndInit();
            this.flpMultitrack.ResumeLayout(false);
            this.flpMultitrack.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbMultitrack)).EndInit();
            this.flpCuePoints.ResumeLayout(false);
            this.flpCuePoints.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbCuePoints)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
