/*
 * Shows one streaming channel's settings in a modal dialog: account credentials, a stream channel
 * picked from a list that the OAuth object fetches, a summary of the video encoding, the audio
 * codec, format and bitrate, recording, stream delay and network adapter. OnLoad prepares the
 * controls and calls SetChannelToUi, which copies the Channel into the controls and into staging
 * fields such as _preset, _quality, _cbrmode, _keyint, _bufferVal and _videoWidth. The codec and
 * mode handlers and the VideoEncodingConfig dialog change those staging fields and the summary
 * labels. OK and Test bandwidth both run ValidateAndSave, whose save step writes everything back
 * to the Channel through SetChannelFromUi.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;
using System.IO;
using System.Reflection;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.OAuth.XML;
using System.Globalization;
using System.Linq;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using System.ComponentModel;
using vtTest.RCM;
using System.Diagnostics.Eventing.Reader;
using BriviRa.Quamelix.AddinFramework.Classes;

namespace BriviRa.Quamelix.AddinFramework
{
    /// <summary>
    /// The Channel, ChannelDefaults, OAuth, Host, the codec flags (isHw, isNV2 and the like) and
    /// most staging fields are not declared here, so they come from ChannelProps. Subclasses adjust
    /// behaviour through the protected virtual hooks, such as OnBeforeValidate, OnAfterSave,
    /// OnBeforeTestBandwidth3 and GetVideoEncodingConfigDialog.
    /// </summary>
    public class ChannelPropsForm1 : ChannelProps
    {
        /// <summary>
        /// Copied into Channel.ServiceName on load and on save, and used as the prefix of
        /// Channel.Name in the form "service - channel".
        /// </summary>
        protected string _serviceName;
        /// <summary>
        /// Together with _videoHeight, holds the chosen output size. 0 x 0 means "Current", the
        /// mixer's own resolution, and SetResolutionFromUi then clears
        /// DontUseDefaultMixerResolution.
        /// </summary>
        protected int _videoWidth;
        /// <summary>
        /// Height half of the staging resolution. It can be lowered by the padYNeeded setting
        /// before the resolution list is searched.
        /// </summary>
        protected int _videoHeight;
        /// <summary>
        /// Frame rate text from the encoding dialog. Null or empty means the mixer's frame rate is
        /// followed, and it is parsed with an invariant decimal point in SetFramerateFromUi.
        /// </summary>
        protected string _framerate;
        /// <summary>
        /// Index into SupportedResolutions for the staging size. DisplayCurrentVideoEncoding falls
        /// back to 0 when no entry matches, and GetResolutionValues and GetResolutionsText treat
        /// index 0 as "Current".
        /// </summary>
        private int _resIndex = 0;
        /// <summary>
        /// The VideoEncodingConfig dialog shown last, kept after it closes. Its d_param list is the
        /// baseline when deciding whether the extra-parameter label reads "with data". It stays
        /// null until pictureBox2_Click has run once.
        /// </summary>
        private VideoEncodingConfig veconfig;
        /// <summary>
        /// Set to the add-in assembly's path with its extension replaced by ".config.xml", for
        /// example "Plugin.dll" becomes "Plugin.config.xml".
        /// </summary>
        private readonly string _configFile;
        /// <summary>
        /// Becomes true at the end of OnLoad, after the channel has been copied into the controls.
        /// </summary>
        private bool IsLoaded = false;
        /// <summary>
        /// Lowest bitrate in kbps accepted for software encoders in CBR mode. It also sets
        /// numMaxBitrate2.Minimum2 and is the number shown in the too-low message.
        /// </summary>
        protected internal const short MinimumMaxrate = 200;
        /// <summary>
        /// False until SetChannelToUi has initialized the codec list. While false, a codec change
        /// does not reset _keyint and does not show the hardware license offer.
        /// </summary>
        private bool isInteractive = false;
        /// <summary>
        /// Holds the delegate given to lblTestBW.Click, so the same instance can be removed in
        /// Dispose and called again from OnFormClosing.
        /// </summary>
        protected readonly EventHandler _btnTestBwClickHandler;
        /// <summary>
        /// While true, txtUsername_TextChanged ignores text changes, so text set by code does not
        /// mark the channel list as stale.
        /// </summary>
        protected bool programmaticChange = false;
        /// <summary>
        /// Marks the stream channel list as stale. FetchChannels2 queries the OAuth service only
        /// while it is true and clears it afterwards, even when the query returns no channels.
        /// </summary>
        protected bool fetchChannels = true;
        /// <summary>
        /// Set by the mouse-wheel handler and cleared by the ValueChanged and KeyUp handlers that
        /// act on it, so each wheel step is handled once.
        /// </summary>
        private bool _numMaxBitrateValueChangedByWheel = false;
        /// <summary>
        /// Makes the width and version-label adjustment in OnLoad run only on the first load of
        /// this form instance.
        /// </summary>
        private bool _widthFixed = false;
        /// <summary>
        /// One pixel and two pixels scaled by the horizontal DPI factor (at factor 1.5 these are
        /// 1.5 and 3). The layout code overlaps neighbouring summary panels by these amounts so
        /// that their single borders meet.
        /// </summary>
        private float x1f = 1F * Utils.DpiScaleX;
        private float x2f = 2F * Utils.DpiScaleX;

        /// <summary>
        /// Designer constructor. It builds the controls and then, at run time only, attaches the
        /// paint handlers and the bandwidth-test click handler.
        /// </summary>
        internal ChannelPropsForm1()
            : base()
        {
            this.InitializeComponent();

            // Points the inherited cboCodec at this form's codec combo, so shared code that uses
            // cboCodec acts on cboCodec1.
            this.cboCodec = this.cboCodec1;
            // With this set to true, channels are fetched after the username box is validated, not
            // after the password box.
            FetchChannelsOnUsernameInput = true;//New ChannelPropsForms will deprecate FetchChannelsOnUsernameInput=false after change request

            // In the designer, the resource, configuration-path and event setup below is skipped.
            if (IsDesignerHosted)
                return;

            this.Icon = Properties.Resources.broadcaster_signed_in;
            // The handler is stored before it is attached so that Dispose removes the very same
            // delegate.
            _btnTestBwClickHandler = btnTestBW_Click;
            lblTestBW.Click += _btnTestBwClickHandler;

            _configFile = Path.ChangeExtension(Assembly.GetAssembly(GetType()).Location, ".config.xml");

            // All four group boxes share one paint handler that repaints them over the form's
            // background colour.
            grpChannel.Paint += PaintBorderlessGroupBox;
            grpVideoEncoding.Paint += PaintBorderlessGroupBox;
            grpAudioEncoding.Paint += PaintBorderlessGroupBox;
            grpNetworkConnection.Paint += PaintBorderlessGroupBox;
            pnlMainBorder.Paint += pnlMainBorder_Paint;
            lblTestBW.Paint += lbl_Paint;

            //Remove Output Entry
            //Strm-24353 Remove QuameLix-Ultra-specific-code for embedded and marketer-only-links from XBC
            //Show Delete Channel button when Restructure Definition regarding displaying Button is not Found.
            btnDeleteChannel.Visible = StaticClass.RestructureMainMenuForXbc5003;
        }

        /// <summary>
        /// Runtime constructor. It runs the parameterless constructor first, then takes isAdding
        /// from the arguments.
        /// </summary>
        public ChannelPropsForm1(ChannelPropsArgs args)
            : this()
        {
            // With null arguments isAdding keeps its default value. When adding, the delete button
            // is disabled and the adapter is reset to its first entry.
            if (args != null)
                isAdding = args.ShowWizardOnLoad;

            //Remove Output Entry
            //Strm-24353 Remove QuameLix-Ultra-specific-code for embedded and marketer-only-links from XBC
            //Show Delete Channel button when Restructure Definition regarding displaying Button is not Found.
            btnDeleteChannel.Visible = StaticClass.RestructureMainMenuForXbc5003;
        }

        /// <summary>
        /// Chooses which credential box triggers the channel fetch: the username box when true, the
        /// password box when false. DefaultValue only affects designer serialization; the
        /// constructor sets the property to true.
        /// </summary>
        [DefaultValue(true)]
        [Category("Channel Properties")]
        public bool FetchChannelsOnUsernameInput { get; set; }

        /// <summary>
        /// Setter only: it copies the four link colours onto the sign-up link label.
        /// </summary>
        public override LinkColors LinkColors
        {
            set
            {
                lnkSignUpHere.ActiveLinkColor = value.ActiveLinkColor;
                lnkSignUpHere.DisabledLinkColor = value.DisabledLinkColor;
                lnkSignUpHere.LinkColor = value.LinkColor;
                lnkSignUpHere.VisitedLinkColor = value.VisitedLinkColor;
            }
        }

        /// <summary>
        /// The order below matters: defaults are filled in, the bitrate control is swapped, the
        /// channel is copied into the UI, and only then are the change flags cleared, so loading is
        /// not counted as a user edit.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // TooltipControl is assigned before base.OnLoad so the base class can use this form's
            // tooltip.
            TooltipControl = toolTip1;
            base.OnLoad(e);
            if (IsDesignerHosted)
                return;
            // Delete is allowed only for an existing channel that is not pre-installed.
            btnDeleteChannel.Enabled = !isAdding && !this.Channel.IsPreInstalled;

            // Layout is suspended while many control properties change, and resumed after
            // SetChannelToUi.
            SuspendLayout();

            lblVersion.Text = string.Format("v. {0}", FileVersion);
            if (!_widthFixed)
            {
                int delta = 0;
                Width += delta;
                _widthFixed = true;
                // The version label is right-aligned to the Cancel button's right edge, on the
                // same row as the record check box.
                lblVersion.Location = new Point(btnCancel.Right - lblVersion.Width + delta, chkRecordStream.Top);
            }

            // The label gets the same tooltip text as the question-mark icon next to it.
            toolTip1.SetToolTip(lblNetworkConnection, toolTip1.GetToolTip(pbNetworkConnection));
            // The adapter combo is enabled only when the host allows a custom network card. When
            // disabled, SetChannelToUi selects its first entry.
            cboAdapter.Enabled = Host.AllowCustomNIC;
            FillAdapterList(cboAdapter);

            // The link is rebuilt as one link spanning the whole text, with the label's Tag as
            // LinkData, which the click handler opens.
            lnkSignUpHere.Links.Clear();
            lnkSignUpHere.Links.Add(0, lnkSignUpHere.Text.Length, lnkSignUpHere.Tag);

            // With no channel given, the dialog works on a clone of ChannelDefaults, so edits
            // never touch the defaults object.
            if (this.Channel == null) this.Channel = Utils.GetClone<Channel>(this.ChannelDefaults);
            this.Channel.ServiceName = this._serviceName;
            // A null PreferredRtmpUrl is stored as an empty string.
            if (this.Channel.PreferredRtmpUrl == null) this.Channel.PreferredRtmpUrl = string.Empty;

            FillAudioCodecList(cboAudioCodec);

            // Marks the list stale so the FetchChannels call in SetChannelToUi queries the service
            // once.
            fetchChannels = true;

            // numMaxBitrate2 is laid over the plain NumericUpDown at the same spot and takes its
            // maximum and value.
            numMaxBitrate2.Location = numMaxBitrate.Location;
            numMaxBitrate2.BringToFront();
            numMaxBitrate2.Maximum = numMaxBitrate.Maximum;
            numMaxBitrate2.Value = numMaxBitrate.Value;
            // The old control's handlers are removed so it no longer reacts, and the names are
            // swapped so name-based lookups find the new control.
            numMaxBitrate.ValueChanged -= new System.EventHandler(this.numMaxBitrate_ValueChanged);
            numMaxBitrate.KeyUp -= new System.Windows.Forms.KeyEventHandler(this.numMaxBitrate_KeyUp);
            numMaxBitrate2.Name = "numMaxBitrate";
            numMaxBitrate.Name = "numMaxBitrate_old";

            // From here on the numMaxBitrate field refers to numMaxBitrate2, so every later use of
            // either field reads and writes the same control.
            numMaxBitrate = numMaxBitrate2;

            // Copies the Channel into the controls.
            SetChannelToUi();
            // Clears _changed so the values set during loading do not trigger the save prompt in
            // OnFormClosing.
            _changed = false;
            // Stops a further fetch until the user edits the credential box that
            // FetchChannelsOnUsernameInput selects.
            fetchChannels = false;
            IsLoaded = true;
            ResumeLayout();

            // Skins are applied after layout resumes, then the form is repainted.
            ResetControlSkins(this);
            Refresh();
        }

        /// <summary>
        /// Copies the Channel into the controls and staging fields. The channel list is fetched
        /// before the stream channel text is set, and codecs are initialized before the video
        /// summary is displayed.
        /// </summary>
        protected internal virtual void SetChannelToUi()
        {
            // The previous value is saved and restored, not reset to false, so a caller that
            // already suppresses text handling keeps that suppression.
            var before = programmaticChange;

            if (!programmaticChange)
                programmaticChange = true;

            txtUsername.Text = this.Channel.Username;
            txtPassword.Text = this.Channel.Password;
            programmaticChange = before;

            // Fetches the channel list only when fetchChannels is true, as it is during OnLoad.
            FetchChannels();

            // On this drop-down-list combo, setting Text selects the matching entry of the fetched
            // list, if it has one.
            cboStreamChannel.Text = this.Channel.StreamChannel;

            // Builds _preset from the channel's preset and codec commands, in the form
            // "name&params", before the codec list is initialized.
            _preset = CombinePresetsAndCommandsFiles(this.Channel);
            Utils.WriteToDebugView("InitializeCodecs (reInit=false)... start", "devdebug");
            InitializeCodecs(false);
            Utils.WriteToDebugView("InitializeCodecs (reInit=false)... end", "devdebug");
            cboCodec.BringToFront();
            // From here on codec changes count as user actions: they reset _keyint and may show
            // the license offer.
            this.isInteractive = true;
            DisplayCurrentVideoEncoding();

            // If the stored audio codec is not in the list, SelectedValue stays null and the
            // default codec is selected instead. Otherwise the handler is called directly so the
            // format and bitrate lists are rebuilt even when the selection did not change.
            if (!string.IsNullOrEmpty(this.Channel.ACodec))
            {
                cboAudioCodec.SelectedValue = this.Channel.ACodec;
                if (cboAudioCodec.SelectedValue == null) cboAudioCodec.SelectedValue = this.DefaultAudioCodec;
                else cboAudioCodec_SelectedIndexChanged(null, null);
            }
            DisplayCurrentAudioEncoding();

            chkRecordStream.Checked = this.Channel.RecordStream;
            // Multitrack is checked only when output sharing with recording is on, the channel
            // records, and its Multitrack value is true (null counts as false).
            chkMultitrack.Checked = StaticClass.ShareOutputWithRecording && this.Channel.RecordStream && this.Channel.Multitrack.GetValueOrDefault(false);
            chkMultitrack.Enabled = StaticClass.ShareOutputWithRecording && chkRecordStream.Checked;

            var delay = 0;
            // rtmp_delay is stored in milliseconds. If it is missing or not a number, TryParse
            // leaves delay at 0.
            Int32.TryParse(this.Channel.GetRtmpConfig("rtmp_delay"), System.Globalization.NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out delay);
            // Integer division gives whole seconds: 5000 becomes 5 and 5500 also becomes 5.
            this.numStreamDelay.Value = delay / 1000;
            // Delay is available only when the host reports the InternalServer or DelayServer
            // subscription as "1".
            var internalSvr = Host != null && (Host.GetProperty("subscription:InternalServer") == "1" || Host.GetProperty("subscription:DelayServer") == "1");
            chkStreamDelay.Checked = internalSvr && this.Channel.Delay != 0 && delay > 0;
            // Setting Checked to its current value raises no event, so the handler is called
            // directly to set numStreamDelay.Enabled.
            chkStreamDelay_CheckedChanged(chkStreamDelay, EventArgs.Empty);

            // The adapter falls back to entry 0 when the combo is disabled, when adding, when
            // nothing was saved, or when the saved adapter is no longer listed.
            if (!cboAdapter.Enabled)
                cboAdapter.SelectedIndex = 0;
            else
            {
                if (isAdding)
                {
                    cboAdapter.SelectedIndex = 0;
                }
                else
                {
                    // The network card choice is read from the profile data stored under
                    // ProfileId2.
                    var nic_savedSearch = GetProfileData<string>(this.ProfileId2, "rtmp_nic");
                    if (string.IsNullOrEmpty(nic_savedSearch))
                    {
                        // If nothing is stored under ProfileId2, the value stored under ProfileId
                        // is used. It is then moved to ProfileId2 and cleared under ProfileId, so
                        // later loads read only ProfileId2.
                        nic_savedSearch = GetProfileData<string>(ProfileId, "rtmp_nic");
                        if (!string.IsNullOrEmpty(nic_savedSearch))
                        {
                            SetProfileData(ProfileId2, "rtmp_nic", !cboAdapter.Enabled ? null : nic_savedSearch);
                            SetProfileData(ProfileId, "rtmp_nic", null);
                        }
                    }
                    if (string.IsNullOrEmpty(nic_savedSearch))
                    {
                        cboAdapter.SelectedIndex = 0;
                    }
                    else
                    {
                        // If the saved value matches no item, the combo text stays empty and the
                        // first entry is selected.
                        cboAdapter.SelectedValue = nic_savedSearch;
                        if (string.IsNullOrEmpty(cboAdapter.Text))
                        {
                            cboAdapter.SelectedIndex = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Concatenates ServiceId and UserName, for example "svc" and "user1" give "svcuser1".
        /// </summary>
        public override string ProfileId { get { return ServiceId + UserName; } }

        /// <summary>
        /// Selects the format and bitrate entries that match the Channel. Format items come in two
        /// shapes: string keys such as "3|..." or int keys such as 3.
        /// </summary>
        private void DisplayCurrentAudioEncoding()
        {
            int audioFormat;
            // An AudioFormat that is not a number leaves audioFormat at 0, so it matches a key
            // starting with "0|" or an int key 0.
            int.TryParse(this.Channel.AudioFormat, out audioFormat);
            int audioBitrate;

            if (!string.IsNullOrEmpty(this.Channel.AudioFormat))
            {
                for (int i = 0; i < cboAudioFormat.Items.Count; i++)
                {
                    try
                    {
                        // The cast fails on int-keyed items, and the catch then compares the int
                        // key instead.
                        if (!((KeyValuePair<string, string>)cboAudioFormat.Items[i]).Key.StartsWith(string.Format("{0}|", audioFormat)))
                            continue;
                    }
                    catch
                    {
                        if (((KeyValuePair<int, string>)cboAudioFormat.Items[i]).Key != audioFormat)
                            continue;
                    }

                    cboAudioFormat.SelectedIndex = i;
                    break;
                }
            }

            // Bitrate items are boxed ints, so IndexOf finds an equal value. With no match, the
            // current selection is left as it is.
            if (Int32.TryParse(this.Channel.ABitRate, System.Globalization.NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out audioBitrate))
            {
                int index = cboAudioBitrate.Items.IndexOf(audioBitrate);

                if (index >= 0)
                    cboAudioBitrate.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Fills the video summary labels and staging fields from the Channel. It clamps the
        /// bitrate, converts quality, rebuilds the keyframe value from a saved GOP and falls back
        /// to the "Current" resolution when the saved size is not listed.
        /// </summary>
        private void DisplayCurrentVideoEncoding()
        {
            // Hardware encoding raises both the default and the upper limit to 20000 kbps.
            if (isHw)
            {
                DefaultMaxBitrate = 20000;
                numMaxBitrate.Maximum = 20000;
            }

            // With no saved bitrate, software uses DefaultMinBitrate and hardware without GOP
            // support uses 300. Hardware with GOP support keeps the control's current value.
            if (this.Channel.MaxBitrate == null)
            {
                if (isHw)
                {
                    //if GOP is supported, do not zero the mbr or use default value
                    if (!Utils.IsGopSupported) numMaxBitrate.Value = 300;
                }
                else
                    numMaxBitrate.Value = DefaultMinBitrate;
            }
            else
            {
                decimal tryVal;
                // The "k" suffix is stripped, so "2500k" gives 2500. Unparsable text gives 0.
                decimal.TryParse(this.Channel.MaxBitrate.Replace("k", ""), out tryVal);
                var changed = false;

                // A saved bitrate above the control's maximum is clamped, and changed is set so
                // the buffer is recomputed below.
                if (tryVal > numMaxBitrate.Maximum)
                {
                    tryVal = numMaxBitrate.Maximum;
                    changed = true;
                }
                numMaxBitrate.Value = tryVal;

                // "5000k" gives a buffer of 5000, except for hardware with GOP support, where the
                // buffer is derived after codec initialization. An unparsable buffer sets changed
                // so it is derived from the bitrate instead.
                if (decimal.TryParse(this.Channel.BufferSize.Replace("k", ""), out tryVal))
                {
                    //if GOP is not supported, get bufVal directly. 
                    if (!Utils.IsGopSupported || !isHw) _bufferVal = tryVal;
                    //else GOP will be converted to VBV after Codec is initialized.
                }
                else changed = true;

                // Runs the bitrate handler to recompute _bufferVal and the buffer label from the
                // clamped bitrate.
                if (changed)
                {
                    numMaxBitrate_ValueChanged(numMaxBitrate, EventArgs.Empty);
                }
            }

            // For hardware and the listed encoder families, quality is cleared. A saved VBR
            // setting ("0") is replaced by the defaults' CBR value unless the host enables VBR for
            // hardware.
            if (isHw || isAV1 || isAV1NV || isNVHevc || isQS2 || isQS2Hevc || isVCE2 || isVceHevc || isAV1AMD || isNV2)
            {
                this.Channel.Quality = null;
                if (this.Channel.CBR == "0" && !Host.EnableVBRforHW)
                    this.Channel.CBR = ChannelDefaults.CBR;
            }

            // _quality holds the displayed scale: 35 minus the stored value. A stored "25" shows
            // as "10", and empty shows NotSet.
            if (string.IsNullOrEmpty(this.Channel.Quality))
            {
                _quality = NotSet;
            }
            else
            {
                int tryint;
                // An unparsable stored quality is treated as 25, so it displays as 10.
                if (!Int32.TryParse(this.Channel.Quality, out tryint)) tryint = 25;
                _quality = (35 - tryint).ToString();
            }

            // Below 200 kbps the buffer is cleared and shown as NotSet. numMaxBitrate2 is the same
            // control as numMaxBitrate after OnLoad.
            if (numMaxBitrate2.Value < new decimal(200))
            {
                _bufferVal = default(decimal);
                lblNVBuffer.Text = NotSet;
            }
            else lblNVBuffer.Text = _bufferVal.ToString("0");

            // The preset label shows the part before the first '&'.
            if (_preset.IndexOf("&") > -1)
            {
                lblNVPreset.Text = _preset.Remove(_preset.IndexOf("&"));

                var tmp = _preset.Split(new char[] { '&' }, 2, StringSplitOptions.None);
                var defaultSplit = new string[0];
                // The extra-parameter label reads "with data" only if some '&'-separated parameter
                // is not among the defaults. For example "fast&a=1&b=2" against defaults "a=1"
                // leaves "b=2", so it shows with data. The defaults come from the last dialog's
                // d_param, or else from ChannelDefaults.
                defaultSplit = (veconfig == null ? ChannelDefaults.Clone().CodecCommands : veconfig.d_param).Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
                var currentSplit = tmp[1].Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
                var diffs = currentSplit.Except<string>(defaultSplit);
                lblNVExtra.Text = GetLocalizedText(tmp.Length == 2 && diffs.Count() > 0 ? "lblNVExtra_WithData" : "lblNVExtra_NoData");
            }
            else
            {
                lblNVPreset.Text = _preset;
                lblNVExtra.Text = GetLocalizedText("lblNVExtra_NoData");
            }

            // The encoder flags are copied into staging fields, which the encoding dialog edits
            // and SetChannelFromUi writes back.
            _cbrmode = this.Channel.CBR;
            _adaptiveBr = this.Channel.AdaptiveBR;
            _twopass = this.Channel.TwoPass;
            _lookahead = this.Channel.LookAhead;
            _spatialaq = this.Channel.SpatialAQ;
            _temporalaq = this.Channel.TemporalAQ;
            _bframes = this.Channel.BFrames;

            // CBR "1" and "2" both count as CBR; "2" is shown with Strict CBR on.
            var isCBR = !string.IsNullOrEmpty(_cbrmode) && (_cbrmode.Equals("1") || _cbrmode.Equals("2"));

            lblVStrictCBR.Text = isCBR ? _cbrmode.Equals("2") ? "ON" : "OFF" : "OFF";
            lblVAdaptiveCBR.Text = _adaptiveBr ? "/ ON" : "/ OFF";

            string mode = isCBR ? "CBR" : "VBR";
            // Setting Text raises the mode handler only when the mode changes, so otherwise the
            // handler is called directly to refresh _cbrmode and the panel layout.
            if (cboMode.Text != mode)
                cboMode.Text = mode;
            else
                cboMode_SelectedIndexChanged(cboMode, null);

            // In CBR mode quality does not apply, so it is shown as NotSet.
            if (isCBR) _quality = NotSet;
            lblNVQuality.Text = _quality;

            _keyint = this.Channel.KeyInt;
            _bframes = this.Channel.BFrames;

            // SavedGOPIsValid also writes _gopsec. An invalid saved GOP is marked with -1, and an
            // empty keyframe value takes the valid saved GOP, for example "2" seconds.
            if (Utils.IsGopSupported)
            {
                if (_gopsec < 0 && !SavedGOPIsValid) _gopsec = -1;
                if (string.IsNullOrEmpty(_keyint) && SavedGOPIsValid) _keyint = _gopsec.ToString();
            }

            // The label shows "default" when the keyframe value is empty or already "default".
            lblNVKeyint.Text = !string.IsNullOrEmpty(_keyint) && !IsDefaultKeyInt ? _keyint : "default";

            // When the saved size is not in the list, the code tries again with the padding
            // subtracted from the height, for example 1280 x 736 with padYNeeded 16 finds 1280 x
            // 720. If that also fails, the Channel is reset to 0 x 0, meaning "Current".
            if (!UseDefaultStageResolution)
            {
                _videoWidth = this.Channel.VideoWidth;
                _videoHeight = this.Channel.VideoHeight;

                _resIndex = GetResolutionsIndex(_videoWidth, _videoHeight);

                if (_resIndex < 0 && !isDataBindingCodecList)
                {
                    var s = this.Channel.GetRtmpConfig("padYNeeded");
                    var padYNeeded = 0;

                    if (!string.IsNullOrEmpty(s))
                    {
                        int.TryParse(s, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out padYNeeded);
                    }

                    if (padYNeeded > 0)
                    {
                        _videoHeight -= padYNeeded;
                        _resIndex = GetResolutionsIndex(_videoWidth, _videoHeight);
                    }

                    if (_resIndex < 0)
                    {
                        _resIndex = 0;
                        _videoWidth = this.Channel.VideoWidth = 0;
                        _videoHeight = this.Channel.VideoHeight = 0;
                    }
                }
            }

            // Shows "W x H" for a listed size at index above 0, and "Current" otherwise.
            lblNVResolution.Text = GetResolutionsText(_videoWidth, _videoHeight);

            // The saved frame rate is shown only when the channel opts out of the mixer rate and
            // the stage default is not in force. An empty rate shows "Current".
            if (!UseDefaultStageFPS && this.Channel.DontUseDefaultMixerFPS)
            {
                _framerate = this.Channel.Framerate;
                lblNVFPS.Text = string.IsNullOrEmpty(_framerate) ? "Current" : _framerate;
            }
            else
            {
                lblNVFPS.Text = "Current";// so the "Encoding FPS" and "Video FPS" labels follow a change of the previous default/current
            }
        }

        /// <summary>
        /// Skins are reapplied each time the form becomes visible, before the base event is raised.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (this.Visible)
            {
                ResetControlSkins(this);
                this.Refresh();
            }

            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Cancel restores the use of the stage defaults and clears _changed, so closing does not
        /// ask to save. The Cancel result itself comes from the button's DialogResult.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            UseDefaultStageResolution = UseDefaultStageFPS = true;
            _changed = false;
        }

        /// <summary>
        /// The dialog closes with OK only after validation and saving succeed. On failure it stays
        /// open, with focus on the control that failed.
        /// </summary>
        internal virtual void btnOK_Click(object sender, EventArgs e)
        {
            if (ValidateAndSave(isBwTesting: false, isClosing: true))
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// The three validation steps short-circuit in order, so a later step never runs after an
        /// earlier one fails. The save hooks run only when all three pass.
        /// </summary>
        public virtual bool ValidateAndSave(bool isBwTesting, bool isClosing = false)
        {
            var isValid = OnBeforeValidate(isBwTesting) && ChannelIsValid2(isBwTesting) && OnAfterValidate(isBwTesting);

            if (isValid)
            {
                OnBeforeSave(isBwTesting);
                Save(isBwTesting);
                OnAfterSave(isBwTesting);
            }

            return isValid;
        }

        /// <summary>
        /// A bitrate above DefaultHighestBitrate needs the user's confirmation. Cancelling fails
        /// validation and puts focus back on the bitrate box.
        /// </summary>
        protected virtual bool OnAfterValidate()
        {
            bool isvalid = true;

            if (numMaxBitrate2.Value > DefaultHighestBitrate)
            {
                DialogResult rc = frmMessageBox.Show(this, string.Format(GetLocalizedText("msgOverMaxBitrate"), DefaultHighestBitrate), GetMenuName(), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);

                if (rc != System.Windows.Forms.DialogResult.OK)
                {
                    isvalid = false;
                    numMaxBitrate2.Focus();
                }
            }

            return isvalid;
        }

        /// <summary>
        /// The overloads with the bool parameter forward to the ones without it, so a subclass can
        /// override either form.
        /// </summary>
        protected virtual bool OnAfterValidate(bool isBwTesting)
        {
            return OnAfterValidate();
        }

        protected virtual bool OnBeforeValidate()
        {
            return true;
        }

        protected virtual bool OnBeforeValidate(bool isBwTesting)
        {
            return OnBeforeValidate();
        }

        /// <summary>
        /// Creates a Channel if there is none, stamps the service name, video codec key and plugin
        /// version, and then copies the rest from the UI.
        /// </summary>
        protected internal virtual void Save()
        {
            if (this.Channel == null) this.Channel = new Channel();
            this.Channel.ServiceName = this._serviceName;
            this.Channel.VCodec = this.vCodecKey;
            // Formatted with the invariant culture, so 20000 is written as "20000" whatever the
            // user's locale.
            this.Channel.SetRtmpConfig("DefaultMaxBitrate", DefaultMaxBitrate.ToString(NumberFormatInfo.InvariantInfo));//For converting mbr in GOPs
            this.Channel.PluginVersion = FileVersion;

            // _changed is cleared only after the Channel holds the UI values.
            SetChannelFromUi();
            _changed = false;
        }
        /// <summary>
        /// The bandwidth-test flag is ignored here; both kinds of save do the same thing.
        /// </summary>
        protected internal virtual void Save(bool isBwTesting) { Save(); }

        /// <summary>
        /// Set Channel properties from controls of the UI.
        /// </summary>
        protected internal virtual void SetChannelFromUi()
        {
            // The bitrate is stored with a "k" suffix, so 2500 becomes "2500k". Hardware with GOP
            // support uses the bitrate as the buffer; otherwise the buffer is _bufferVal plus "k".
            // A zero or NotSet bitrate stores both values as empty.
            if (numMaxBitrate.Value > 0 && numMaxBitrate.Text != NotSet)
            {
                this.Channel.MaxBitrate = numMaxBitrate.Text + "k";
                this.Channel.BufferSize = isHw && Utils.IsGopSupported ? this.Channel.MaxBitrate : _bufferVal.ToString() + "k";
            }
            else
            {
                this.Channel.MaxBitrate = this.Channel.BufferSize = string.Empty;
            }

            float atmp;

            // The audio bitrate text is parsed with the current culture and multiplied by KbitDiv.
            // If parsing fails, atmp is 0, so "0" is stored.
            if (UseKbitAudioRate)
            {
                bool result = float.TryParse(cboAudioBitrate.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out atmp);
                this.Channel.ABitRate = (atmp * KbitDiv).ToString();
            }
            else
            {
                this.Channel.ABitRate = cboAudioBitrate.Text;
            }

            // String keys keep the part before '|', so "3|..." stores "3". Int keys are stored as
            // their number.
            if (cboAudioFormat.SelectedItem != null)
            {
                try
                {
                    var o = (KeyValuePair<string, string>)cboAudioFormat.SelectedItem;
                    this.Channel.AudioFormat = o.Key.Split(new char[] { '|' })[0];
                }
                catch
                {
                    var o = (KeyValuePair<int, string>)cboAudioFormat.SelectedItem;
                    this.Channel.AudioFormat = o.Key.ToString();
                }
            }

            if (cboAudioCodec.SelectedItem != null)
            {
                var o = (KeyValuePair<string, string>)cboAudioCodec.SelectedItem;
                this.Channel.ACodec = o.Key;
            }

            // Builds the name as the service name, " - " and the trimmed channel text.
            this.Channel.Name = this._serviceName + " - " + cboStreamChannel.Text.Trim();
            this.Channel.StreamChannel = cboStreamChannel.Text.Trim();
            // Convert.ToString turns a null SelectedValue into an empty link.
            this.Channel.Link = Convert.ToString(cboStreamChannel.SelectedValue);

            // An empty _preset is rebuilt from the Channel, and failing that from ChannelDefaults,
            // before it is split back into the Channel.
            if (string.IsNullOrEmpty(this._preset))
            {
                this._preset = CombinePresetsAndCommandsFiles(this.Channel);
                if (string.IsNullOrEmpty(this._preset))
                {
                    this._preset = CombinePresetsAndCommandsFiles(ChannelDefaults);
                }
            }

            SplitPresetsAndCommandsFiles(this._preset, this.Channel);

            // This reverses the display scale: quality "10" is stored as "25", and an unparsable
            // display value is treated as 10. CBR modes, or a value matching NotSet as a
            // case-insensitive pattern, store an empty quality.
            var cbr = (_cbrmode == "1" || _cbrmode == "2");

            if (cbr || Regex.IsMatch(_quality, NotSet, RegexOptions.IgnoreCase))
            {
                this.Channel.Quality = "";
            }
            else
            {
                int q;
                if (!Int32.TryParse(_quality, out q)) q = 10;
                this.Channel.Quality = (35 - q).ToString();
            }

            this.Channel.Username = txtUsername.Text;
            this.Channel.Password = txtPassword.Text;

            SetResolutionFromUi();
            SetFramerateFromUi();

            this.Channel.RecordStream = chkRecordStream.Checked;
            this.Channel.Multitrack = chkRecordStream.Checked && chkMultitrack.Checked; //strm-21085 - temp fix until new recording API is available
            // The checkbox state is saved as Delay 1 or 0, and the seconds field is saved in
            // milliseconds, so 5 becomes "5000".
            this.Channel.Delay = chkStreamDelay.Checked ? 1 : 0; // seconds
            this.Channel.SetRtmpConfig("rtmp_delay", Convert.ToString((int)numStreamDelay.Value * 1000)); // msec
            
            // rtmp_2ch stays "0" only when it already parses as 0. A missing or unparsable value,
            // where int.Parse throws, becomes "1".
            var edge = false;
            try { edge = int.Parse(this.Channel.GetRtmpConfig("rtmp_2ch")) == 0; } catch { edge = false; }
            this.Channel.SetRtmpConfig("rtmp_2ch", edge ? "0" : "1");

            // The adapter is saved under ProfileId2. A disabled combo stores null.
            SetProfileData(this.ProfileId2, "rtmp_nic", this.cboAdapter.Enabled ? Convert.ToString(this.cboAdapter.SelectedValue) : null);

            // SetChannelDefaults(true) runs before the Speex parameters are set, so those
            // parameters are applied after it.
            SetChannelDefaults(true);

            // For Speex, the selected bitrate index is passed as the first parameter, and the
            // other parameters are fixed.
            if (Regex.IsMatch(this.Channel.ACodec, "libspeexext", RegexOptions.IgnoreCase))
            {
                this.Channel.SetSpeexParams((decimal)cboAudioBitrate.SelectedIndex, false, this.Channel.ABitRate, 4, false, false, false);
            }

            // For hardware with GOP support, the keyframe interval is also stored as gopsec, or as
            // empty when it is unset or "default".
            if (isHw && Utils.IsGopSupported)
            {
                this.Channel.SetRtmpConfig("gopsec", string.IsNullOrEmpty(_keyint)
                    || IsDefaultKeyInt ? "" : _keyint.ToString());
            }

            this.Channel.CBR = _cbrmode;
            // An empty keyframe value is saved as the literal "default".
            this.Channel.KeyInt = !string.IsNullOrEmpty(_keyint) && !IsDefaultKeyInt ? _keyint : "default";
            this.Channel.BFrames = _bframes;
            this.Channel.TwoPass = _twopass;
            this.Channel.LookAhead = _lookahead;
            this.Channel.TemporalAQ = _temporalaq;
            this.Channel.SpatialAQ = _spatialaq;
            // Adaptive bitrate is kept only for CBR with the libx264ext codec, and is false
            // otherwise.
            this.Channel.AdaptiveBR = cbr && this.vCodecKey == "libx264ext" ? _adaptiveBr : false;
        }

        /// <summary>
        /// Both dimensions must be positive to override the mixer resolution; 0 x 0 means
        /// "Current".
        /// </summary>
        protected internal void SetResolutionFromUi()
        {
            this.Channel.DontUseDefaultMixerResolution = _videoWidth > 0 && _videoHeight > 0;
            this.Channel.VideoHeight = _videoHeight;
            this.Channel.VideoWidth = _videoWidth;
        }

        /// <summary>
        /// A rate that parses with an invariant decimal point sets Framerate and Frametime and opts
        /// out of the mixer rate. Empty clears both. Non-empty unparsable text leaves both as they
        /// were but still clears the opt-out flag.
        /// </summary>
        protected internal void SetFramerateFromUi()
        {
            this.Channel.DontUseDefaultMixerFPS = false;

            if (!String.IsNullOrEmpty(_framerate))
            {
                decimal fps;
                if (Decimal.TryParse(_framerate, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out fps))
                {
                    this.Channel.Framerate = _framerate;
                    // Frametime is 10000000 divided by the rate, rounded: 30 gives 333333 and
                    // 29.97 gives 333667.
                    var frameTime = (int)Math.Round(10000000 / fps);
                    this.Channel.Frametime = frameTime.ToString();
                    this.Channel.DontUseDefaultMixerFPS = true;
                }
            }
            else
            {
                this.Channel.Framerate = null;
                this.Channel.Frametime = null;
                this.Channel.DontUseDefaultMixerFPS = false;
            }
        }

        /// <summary>
        /// Both ChannelIsValid2 overloads lead to ChannelIsValid, so a subclass can take over
        /// validation at any of the three levels.
        /// </summary>
        protected internal virtual bool ChannelIsValid2(bool isBwTesting)
        {
            return ChannelIsValid2();
        }
        protected internal virtual bool ChannelIsValid2()
        {
            return ChannelIsValid();
        }

        /// <summary>
        /// The checks run in order: username, password, channel choice, a channel fetch, a
        /// credential check, the preset, then the bitrate limits. Each failure shows a message,
        /// focuses the relevant control and returns false.
        /// </summary>
        internal virtual bool ChannelIsValid()
        {
            string username = txtUsername.Text.Trim();
            if (username.Length == 0)
            {
                DialogResult rc = frmMessageBox.Show(this, GetLocalizedText("UsernameIsEmpty"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtUsername.Focus();
                return false;
            }

            string password = txtPassword.Text.Trim();
            if (password.Length == 0)
            {
                DialogResult rc = frmMessageBox.Show(this, GetLocalizedText("PasswordIsEmpty"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtPassword.Focus();
                return false;
            }

            if (cboStreamChannel.Text.Length == 0)
            {
                DialogResult rc = frmMessageBox.Show(this, string.Format(GetLocalizedText("StreamChannelIsEmpty"), GetMenuName()), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                cboStreamChannel.Focus();
                return false;
            }

            // Trimmed credentials go to both the Channel and the OAuth object before the fetch and
            // the RTMP check use them.
            this.Channel.Username = this.OAuth.Username = username;
            this.Channel.Password = this.OAuth.Password = password;

            // Fetches channels if the username box triggers fetching and the list is stale. A
            // fetch with no results leaves the combo empty, which is reported as an unknown
            // username.
            txtUsername_Validated(null, null);
            if (String.IsNullOrEmpty(cboStreamChannel.Text))
            {
                DialogResult rc = frmMessageBox.Show(this, GetLocalizedText("UsernameIsUnknown"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtUsername.Focus();
                return false;
            }

            // CheckRtmp is given the chosen channel. A false result is reported as invalid
            // credentials.
            this.OAuth.StreamChannel = cboStreamChannel.Text.Trim();
            if (!this.OAuth.CheckRtmp())
            {
                DialogResult rc = frmMessageBox.Show(this, GetLocalizedText("InvalidChannelCredentials"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtPassword.Focus();
                return false;
            }

            // The trimmed preset is written back to _preset, so it is saved without surrounding
            // spaces.
            _preset = _preset.Trim();

            // Preset syntax is checked only for software encoders.
            if (!isHw && !string.IsNullOrEmpty(_preset))
            {
                string errMsg;
                if (!CheckPresetsInput(_preset, out errMsg))
                {
                    DialogResult rc = frmMessageBox.Show(this, errMsg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
            }

            // Hardware needs at least 300 kbps. The message key ends with the mode text, for
            // example "msgMaxBitrateIsTooLow_CBR".
            if (isHw && numMaxBitrate.Value < 300)
            {
                DialogResult rc = frmMessageBox.Show(this, string.Format(GetLocalizedText("msgMaxBitrateIsTooLow_" + cboMode.Text), 300), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                numMaxBitrate.Focus();
                return false;
            }

            // regular expression to limit Channel max Bitrate to 200 >
            if (!isHw && !numMaxBitrate2.AutoInput && ((numMaxBitrate.Value > 0
                || System.Text.RegularExpressions.Regex.IsMatch(_cbrmode, @"[12]")) && numMaxBitrate.Value < 200))
            {
                // Reached for software encoders when AutoInput is off and the bitrate is below 200
                // while positive or in CBR mode: VBR at 150 fails, VBR at 0 passes and CBR at 0
                // fails.
                DialogResult rc = frmMessageBox.Show(this, string.Format(GetLocalizedText("msgMaxBitrateIsTooLow_" + cboMode.Text), MinimumMaxrate), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                numMaxBitrate.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// When unsaved changes are flagged and the user answers Yes, the bandwidth-test handler
        /// runs, and it validates and saves through ValidateAndSave.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            if (_changed)
            {
                DialogResult rc = frmMessageBox.Show(this, "msgSaveBeforeCloseConfirmation", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (rc == DialogResult.Yes)
                    if (_btnTestBwClickHandler != null)
                        _btnTestBwClickHandler(null, null);
            }
        }

        /// <summary>
        /// Designer code attaches this one handler to both the username and the password box.
        /// </summary>
        public void txtUsername_TextChanged(object sender, EventArgs e)
        {
            if (programmaticChange)
                return;

            var textBf = sender as BorderlessTextField;//fixed 'Setup Live Broadcast' exception
            // The flag is recomputed, not accumulated. With the default setting, an edit in the
            // username box sets it true and an edit in the password box sets it false.
            fetchChannels = textBf == txtUsername && FetchChannelsOnUsernameInput || textBf == txtPassword && !FetchChannelsOnUsernameInput;
        }

        /// <summary>
        /// Fetches when leaving the password box, but only if the password box is the selected
        /// trigger.
        /// </summary>
        private void txtPassword_Validated(object sender, EventArgs e)
        {
            if (!FetchChannelsOnUsernameInput)
            {
                FetchChannels();
            }
        }

        /// <summary>
        /// Fetches when leaving the username box if that box is the trigger. ChannelIsValid also
        /// calls it directly, with null arguments.
        /// </summary>
        public void txtUsername_Validated(object sender, EventArgs e)
        {
            if (FetchChannelsOnUsernameInput)
            {
                FetchChannels();
            }
        }

        /// <summary>
        /// Queries the OAuth service for channels and rebinds the channel combo, showing each
        /// pair's Key and using its Value as the link. It does nothing unless the list is marked
        /// stale.
        /// </summary>
        protected internal virtual void FetchChannels2()
        {
            if (fetchChannels)
            {
                using (new WaitCursor())
                {
                    // The credentials are pushed into the Channel and OAuth first, because
                    // GetChannels uses the OAuth object's credentials.
                    this.Channel.Username = this.OAuth.Username = txtUsername.Text;
                    this.Channel.Password = this.OAuth.Password = txtPassword.Text;

                    var channels = this.OAuth.GetChannels();
                    // A null or empty result binds a null data source, which leaves the combo
                    // empty.
                    var d = (channels != null && channels.Count > 0) ? channels : null;

                    var bs = new BindingSource();
                    bs.DataSource = d;

                    // The data source is cleared before DisplayMember and ValueMember change, so
                    // the binding is rebuilt from scratch.
                    cboStreamChannel.DataSource = null;
                    cboStreamChannel.BeginUpdate();
                    cboStreamChannel.DisplayMember = "Key";
                    cboStreamChannel.ValueMember = "Value";
                    cboStreamChannel.DataSource = bs;
                    cboStreamChannel.EndUpdate();
                }

                // Cleared even after an empty result, so the same credentials are not queried
                // again until they are edited.
                fetchChannels = false;
            }
        }
        /// <summary>
        /// Overridable entry point used by the load, validation and text-box handlers; by default
        /// it calls FetchChannels2.
        /// </summary>
        internal virtual void FetchChannels()
        {
            FetchChannels2();
        }

        /// <summary>
        /// Opens the link's LinkData in the browser and marks the link visited. url is captured
        /// first so the error message can put it in place of %url%.
        /// </summary>
        private void lnkUStreamSignUpHere_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string url = string.Empty;
            try
            {
                url = e.Link.LinkData as string;
                Utils.OpenLinkInBrowser(e.Link.LinkData.ToString());
                e.Link.Visited = true;
            }
            catch (Exception exc)
            {
                string titliagIntroText = GetLocalizedText("msgLoginOpenLinkException1");
                string titliagHelpText = GetLocalizedText("msgLoginOpenLinkException2");

                var rc = Utils.ShowException(exc, titliagIntroText, titliagHelpText, GetLocalizedText("msgLoginOpenLinkException3").Replace("%url%", url), true);
            }
        }

        /// <summary>
        /// The hook may cancel the change. Otherwise the bitrate list is rebuilt for the codec and
        /// format, and the Channel's bitrate is selected again if the list still has it.
        /// </summary>
        private void cboAudioFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            var arg = new System.ComponentModel.CancelEventArgs();
            OnAudioFormatChanged(sender, arg);
            if (arg.Cancel)
                return;

            var selitem = cboAudioFormat.SelectedItem;

            if (selitem != null)
            {
                string codec = Convert.ToString(cboAudioCodec.SelectedValue);
                try
                {
                    // String keys give the format number before '|'. If the cast fails, int keys
                    // are tried, and a second failure is swallowed, leaving the list as it was.
                    var s = ((KeyValuePair<string, string>)selitem).Key.Split(new char[] { '|' });
                    RebindAudioBitrateList(cboAudioBitrate, codec, Convert.ToInt32(s[0]));
                }
                catch
                {
                    try { RebindAudioBitrateList(cboAudioBitrate, codec, ((KeyValuePair<int, string>)selitem).Key); }
                    catch { }
                }

                //update cbo selectedindex
                string abrStr = this.Channel.ABitRate;

                // For Speex, the bitrate to reselect comes from the stored Speex parameters
                // instead of ABitRate.
                if (Regex.IsMatch(codec, "libspeexext", RegexOptions.IgnoreCase))
                {
                    decimal numQ;
                    bool chkVbr;
                    int numComplexity;
                    bool chkVad, chkDtx, chk2ch;
                    this.Channel.GetSpeexParams(out numQ, out chkVbr, out abrStr, out numComplexity, out chkVad, out chkDtx, out chk2ch);
                }

                int abr;
                if (Int32.TryParse(abrStr, System.Globalization.NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out abr))
                {
                    int index = cboAudioBitrate.Items.IndexOf(abr);
                    if (index >= 0)
                        cboAudioBitrate.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Keeps the buffer value and its label in step with the bitrate. A wheel step below DefMin
        /// is first pushed back up to DefMin.
        /// </summary>
        private void numMaxBitrate_ValueChanged(object sender, EventArgs e)
        {
            var nud = sender as NumericUpDown;
            if (nud == null)
                return;
            // Setting Value raises ValueChanged again, and that second call does the rest of the
            // work, hence the early return.
            if (_numMaxBitrateValueChangedByWheel)
            {
                _numMaxBitrateValueChangedByWheel = false;
                if (nud.Value < DefMin)//limiting numMaxBitrate minimum value when using mouse wheel
                {
                    nud.Value = DefMin;
                    return; // prevent Double call of NumMaxBitrate_ValueChanged()
                }
            }

            // For hardware with GOP support the buffer is not derived from the bitrate here; the
            // bitrate itself serves as the buffer on save.
            if (isHw && Utils.IsGopSupported) return;

            // Rounds to the control's DecimalPlaces, so typed fractions such as 2500.4 become 2500
            // with 0 places.
            var val = Math.Round(nud.Value, nud.DecimalPlaces);
            if (nud.Value != val)
                nud.Value = val;

            // Hardware or a zero bitrate gives 0. Otherwise the buffer is the bitrate times the
            // multiplier when that is positive (2500 times 2 is 5000), and keeps its value when it
            // is not.
            _bufferVal = isHw || nud.Value <= 0 ? 0 :
                MaxBitrateToBufferSizeMultiplier > 0 ? nud.Value * MaxBitrateToBufferSizeMultiplier : _bufferVal;

            // Below 200 kbps the buffer counts as unset.
            if (nud.Value < new decimal(200))
            {
                _bufferVal = default(decimal);
                lblNVBuffer.Text = NotSet;
            }
            else lblNVBuffer.Text = _bufferVal.ToString("0");
        }

        /// <summary>
        /// Lowest bitrate a mouse-wheel step may reach: 300 for hardware, 200 otherwise.
        /// </summary>
        protected decimal DefMin { get { return isHw ? 300 : 200;} }

        /// <summary>
        /// Rebinds the format list for the chosen audio codec, picks the closest format the codec
        /// supports, and, when the codec is the Channel's own, reselects the Channel's format and
        /// bitrate.
        /// </summary>
        private void cboAudioCodec_SelectedIndexChanged(object sender, EventArgs e)
        {
            var arg = new System.ComponentModel.CancelEventArgs();
            OnAudioCodecChanged(sender, arg);
            if (arg.Cancel)
                return;

            var acodec = cboAudioCodec.SelectedItem;
            string selected;

            if (acodec != null)
            {
                selected = ((KeyValuePair<string, string>)acodec).Key;

                // programmaticChange is set during the rebind so text changes raised by it are
                // ignored. The Ex rebind is tried first, and the plain rebind is used if it
                // throws.
                var currentProgrammaticChange = programmaticChange;
                programmaticChange = true;
                try { RebindAudioFormatListEx(cboAudioFormat, selected); }
                catch { RebindAudioFormatList(cboAudioFormat, selected); }
                programmaticChange = currentProgrammaticChange;
            }

            else selected = string.Empty;

            string desired_aformat = this.Channel.AudioFormat;
            // Looks up GetClosestAacAudioFormatEx(format, codec) on ChannelProps by reflection,
            // public or not. If it is absent, GetClosestAacAudioFormat(format) is used. If neither
            // exists, the Channel's format is used as it is.
            var method_makeAac = typeof(ChannelProps).GetMethod("GetClosestAacAudioFormatEx", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if (method_makeAac != null)
            {
                desired_aformat = Convert.ToString(method_makeAac.Invoke(this, new object[] { desired_aformat, selected }));
            }
            else
            {
                method_makeAac = typeof(ChannelProps).GetMethod("GetClosestAacAudioFormat", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                if (method_makeAac != null)
                {
                    desired_aformat = Convert.ToString(method_makeAac.Invoke(this, new object[] { desired_aformat }));
                }
            }
            // An unparsable format leaves aformat at 0, and matching then looks for "0|" or 0.
            int aformat;
            var found = Int32.TryParse(desired_aformat, out aformat);

            if (!string.IsNullOrEmpty(desired_aformat))
            {
                for (int i = 0; i < cboAudioFormat.Items.Count; i++)
                {
                    try
                    {
                        if (!((KeyValuePair<string, string>)cboAudioFormat.Items[i]).Key.StartsWith(string.Format("{0}|", aformat)))
                            continue;
                    }
                    catch
                    {
                        if (((KeyValuePair<int, string>)cboAudioFormat.Items[i]).Key != aformat)
                            continue;
                    }

                    cboAudioFormat.SelectedIndex = i;
                    break;
                }
            }

            // Only when the selection returns to the Channel's codec are its saved format and
            // bitrate shown again.
            if (selected == this.Channel.ACodec)
                DisplayCurrentAudioEncoding();
        }

        /// <summary>
        /// Whenever the text changes, the link area and the single link are reset to cover the
        /// whole new text and carry the Tag.
        /// </summary>
        private void lnkSignUpHere_TextChanged(object sender, EventArgs e)
        {
            lnkSignUpHere.LinkArea = new LinkArea(0, lnkSignUpHere.Text.Length);
            lnkSignUpHere.Links.Clear();
            lnkSignUpHere.Links.Add(0, lnkSignUpHere.Text.Length, lnkSignUpHere.Tag);
        }

        /// <summary>
        /// Shared by the resolution and FPS combos of the encoding dialog. It warns once while the
        /// stage defaults are still in use, then stops using the default for whichever combo was
        /// opened.
        /// </summary>
        private void cboResolutions_BeforeDropdown(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var cmb = (ComboBox)sender;

            // Both defaults must still be in use, so the warning appears at most once across the
            // two combos. Opening either one clears one of the flags below.
            if (UseDefaultStageResolution && UseDefaultStageFPS && cmb.SelectedIndex <= 0)
            {
                // The encoding dialog may not close while the message box is up; allowClose is set
                // back afterwards.
                if (this.veconfig != null && !veconfig.IsDisposed && veconfig.Visible)//Fixed XBC-1224, fixed freeze when selecting resolution for the first time.
                    veconfig.allowClose = false;

                // A codec-specific message key is tried first. If its text is empty, the generic
                // key is used.
                string warntext = GetLocalizedText("msgDefaultStageResolutionWarning " + cboCodecText);
                frmMessageBox.Show(string.IsNullOrEmpty(warntext) ? GetLocalizedText("msgDefaultStageResolutionWarning") : warntext, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                // If the cursor is outside the combo, it is moved to the combo's top-left corner
                // before focus returns to the combo.
                var posOnScreen = cmb.PointToScreen(new Point(0, 0));
                if (Cursor.Position.X < posOnScreen.X || Cursor.Position.X > posOnScreen.X + cmb.Width ||
                    Cursor.Position.Y < posOnScreen.Y || Cursor.Position.Y > posOnScreen.Y + cmb.Height)//Fixed XBC-884 Resolution/FPS drop-down warning will not get rid of the drop down arrow when clicking on another option
                    Cursor.Position = posOnScreen;
                cmb.Focus();

                if (this.veconfig != null && !veconfig.IsDisposed && veconfig.Visible)//Fixed XBC-1224, fixed freeze when selecting resolution for the first time.
                    veconfig.allowClose = true;
            }

            if (cmb == veconfig.cboResolution)
                UseDefaultStageResolution = false;

            if (cmb == veconfig.cboFPS)
                UseDefaultStageFPS = false;
        }

        /// <summary>
        /// Clearing AudioCodecs makes FillAudioCodecList rebuild the list each time the combo
        /// opens. The selection handler is detached during the refill so the refill does not rebind
        /// formats.
        /// </summary>
        private void cboAudioCodec_BeforeDropdown(object sender, System.ComponentModel.CancelEventArgs e)
        {
            AudioCodecs = null;
            cboAudioCodec.SelectedIndexChanged -= this.cboAudioCodec_SelectedIndexChanged;
            FillAudioCodecList(cboAudioCodec);
            cboAudioCodec.SelectedIndexChanged += this.cboAudioCodec_SelectedIndexChanged;
        }

        /// <summary>
        /// Validates and saves as a bandwidth test, then starts the host's TestBandwidth3 with
        /// callbacks. If the host has no method with that exact signature, the channel is saved but
        /// no test runs.
        /// </summary>
        protected internal virtual void btnTestBW_Click(object sender, EventArgs e)
        {
            //fix the lost focus when dwm (window) is composited
            lblTestBW.Focus();

            // Focus moves to the label first, so the active control's pending edit is committed
            // before validation.
            if (ValidateAndSave(true, isClosing: false))
            {
                // The reflection lookup matches the five parameter types exactly: Channel, two
                // success/failure callbacks, a progress callback and the options.
                var mi = Host.GetType().GetMethod("TestBandwidth3", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,
                    null, new Type[] { typeof(Channel), typeof(Action<TestBandwidthEventArgs>), typeof(Action<TestBandwidthEventArgs>), typeof(Action<TestBandwidthProgressEventArgs>), typeof(TestBandwidthDialogOptions) }, null);

                if (mi != null)
                {
                    // The test dialog stays open when done, hides its first line, shows the logs
                    // link and is owned by this form.
                    var options = new TestBandwidthDialogOptions() { AutoClose = false, HideLine1 = true, HideLogsLink = false, ParentForm = this };
                    // A false return from the before-hook skips the test. The after-hook runs only
                    // when the test was started, and its result is ignored.
                    if (OnBeforeTestBandwidth3(options))
                    {
                        mi.Invoke(Host, new object[] { Channel, new Action<TestBandwidthEventArgs>(OnTestBwSuccess), new Action<TestBandwidthEventArgs>(OnTestBwFailure), new Action<TestBandwidthProgressEventArgs>(OnTestBwProgressChanged), options });
                        OnAfterTestBandwidth3(options);
                    }
                }
            }
        }

        /// <summary>
        /// After a wheel step, the arrow keys move the bitrate by Increment within Minimum and
        /// Maximum. Digit, Backspace and Delete keys recompute the buffer from the typed value. Any
        /// modifier key ends handling early.
        /// </summary>
        private void numMaxBitrate_KeyUp(object sender, KeyEventArgs e)
        {
            // The wheel flag is read and cleared at once, so it affects only this key release.
            var bwWheeled = _numMaxBitrateValueChangedByWheel;
            _numMaxBitrateValueChangedByWheel = false;
            if (e.Alt | e.Control | e.Shift) return;
            int k = e.KeyValue;

            if (bwWheeled)
            {
                if (e.KeyCode == Keys.Up)
                {
                    var val = numMaxBitrate.Increment * (e.KeyCode == Keys.Prior ? SystemInformation.MouseWheelScrollLines : 1);
                    if (numMaxBitrate.Maximum >= numMaxBitrate.Value + val)
                        numMaxBitrate.Value += val < 0 ? 1 : val;
                }
                else if (e.KeyCode == Keys.Down)
                {
                    var val = numMaxBitrate.Increment * (e.KeyCode == Keys.Next ? SystemInformation.MouseWheelScrollLines : 1);
                    if (numMaxBitrate.Minimum <= numMaxBitrate.Value - val)
                        numMaxBitrate.Value -= val < 0 ? 1 : val;
                }
            }

            // KeyValue 48-57 and 96-105 are the top-row and numeric-keypad digits, 8 is Backspace
            // and 46 is Delete. Other keys leave the buffer alone.
            if ((k < 96 || k > 105) && (k < 48 || k > 57) && k != 8 && k != 46) return;
            if (isHw && Utils.IsGopSupported) return;
            // The same rule as in ValueChanged: hardware or 0 gives 0, a positive multiplier gives
            // bitrate times multiplier, and otherwise the buffer is kept.
            _bufferVal = isHw || numMaxBitrate.Value <= 0 ? 0 :
                MaxBitrateToBufferSizeMultiplier <= 0 ? _bufferVal :
                numMaxBitrate.Value * MaxBitrateToBufferSizeMultiplier;

            if (numMaxBitrate2.Value < new decimal(200))
            {
                _bufferVal = default(decimal);
                lblNVBuffer.Text = NotSet;
            }
            else lblNVBuffer.Text = _bufferVal.ToString("0");
        }

        /// <summary>
        /// Marks the next value change as coming from the wheel, for the DefMin clamp in
        /// ValueChanged and the arrow handling in KeyUp.
        /// </summary>
        private void numMaxBitrate_MouseWheel(object sender, MouseEventArgs e)
        {
            _numMaxBitrateValueChangedByWheel = true;
        }

        /// <summary>
        /// Applies a video codec change. It enforces licenses by reverting to the first codec,
        /// clamps bitrate limits for the codec family, rebuilds the preset and its extra
        /// parameters, resets keyframes, resolution and fps, and re-lays out the summary panels.
        /// </summary>
        protected void cboCodec_SelectedIndexChanged(object sender, EventArgs e)
        {
            string codec;

            // The codec text is recorded so that cboCodec_Leave and pictureBox2_Click can detect a
            // change this handler has not processed yet.
            _codec = cboCodecText;
            GetCustomProfileData();
            Channel clone = ChannelDefaults.Clone();

            if (isHw)
            {
                // For licensed hardware the bitrate is clamped to 300-20000, preset and quality
                // become NotSet, and keyframes come from a valid saved GOP.
                if (_averAllowed)//if avermedia license is valid
                {
                    if( numMaxBitrate.Value < 300 ) numMaxBitrate.Value = 300;
                    if( numMaxBitrate.Value > 20000 ) numMaxBitrate.Value = 20000;//force value within nvenc limit.
                    numMaxBitrate.Maximum = DefaultMaxBitrate = 20000;
                    numMaxBitrate2.Minimum2 = 300;
                    _preset = _quality = NotSet;

                    if (Utils.IsGopSupported)
                    {
                        if (_gopsec < 0 && !SavedGOPIsValid) _gopsec = -1;
                        if (string.IsNullOrEmpty(_keyint) && SavedGOPIsValid) _keyint = _gopsec.ToString();
                    }
                }
                else
                { //reset to default avc codec
                    // isInteractive is cleared while the offer is shown and while index 0 is
                    // selected. Selecting index 0 re-enters this handler, and the nested call must
                    // neither prompt again nor reset keyframes. The old value is restored
                    // afterwards.
                    bool isprog = isInteractive;
                    if (isInteractive == true)
                    {
                        isInteractive = false;
                        PromptLicenseOfferForAvermedia();
                    }
                    cboCodec.SelectedIndex = 0;
                    isInteractive = isprog;
                }
            }
            else if (isQS2 && !_qsAllowed)
            {
                // Unlicensed QS2, VCE2 or NV2 codecs show a license offer for that codec and fall
                // back to the first entry, which re-enters this handler.
                PromptLicenseOffer("libh264qsext", null);
                cboCodec.SelectedIndex = 0;
            }
            else if (isVCE2 && !_vceAllowed)
            {
                PromptLicenseOffer("libh264vceext", null);
                cboCodec.SelectedIndex = 0;
            }
            else if (isNV2 && !_nvAllowed)
            {
                PromptLicenseOffer("libh264nvext", null);
                cboCodec.SelectedIndex = 0;
            }
            else
            {
                // Software codecs clamp the bitrate to DefaultMinBitrate..DefaultMaxBitrate and
                // use DefaultMaxBitrate as the control's maximum.
                if (numMaxBitrate.Value < DefaultMinBitrate) numMaxBitrate.Value = DefaultMinBitrate;

                if (numMaxBitrate.Value > DefaultMaxBitrate) numMaxBitrate.Value = DefaultMaxBitrate;
                numMaxBitrate.Maximum = DefaultMaxBitrate;

                // CBR needs at least 200 kbps, and the value is raised if needed. VBR allows one
                // Increment lower (200 - 50 = 150), and values below 200 show as NotSet.
                if (Regex.IsMatch(_cbrmode, @"[12]"))
                {
                    numMaxBitrate2.Minimum2 = MinimumMaxrate;
                    numMaxBitrate2.Value = Math.Max(numMaxBitrate2.Value, MinimumMaxrate);
                }
                else
                {
                    numMaxBitrate2.Minimum2 = MinimumMaxrate - numMaxBitrate2.Increment;
                }

                // If the Channel has no usable preset, it is rebuilt from a clone of the defaults;
                // for NV, the clone's preset is forced to "DEFAULT".
                _preset = this.Channel.Preset;
                if (string.IsNullOrEmpty(_preset) || Regex.IsMatch(_preset, NotSet, RegexOptions.IgnoreCase))
                {
                    if (isNV) clone.Preset = "DEFAULT";
                    _preset = CombinePresetsAndCommandsFiles(clone);
                }

                if (cboCodec.SelectedIndex != -1)
                {
                    // When the chosen codec differs from the Channel's saved codec, the saved
                    // extra parameters are dropped and only the preset name is kept.
                    if (this.Channel.VCodec != ((KeyValuePair<string, string>)cboCodec.Items[cboCodec.SelectedIndex]).Key)
                    {
                        _preset = _preset.IndexOf("&") > -1 ? _preset.Remove(_preset.IndexOf("&")) : _preset;
                    }

                    var tmp = _preset.Split(new char[] { '&' }, 2, StringSplitOptions.None);

                    if (tmp.Length < 2 || (tmp.Length == 2 && string.IsNullOrEmpty(tmp[1])))
                    {
                        // If no parameters remain, the custom parameters stored for this codec
                        // index are appended with a single '&': "medium" and "&x=1" give
                        // "medium&x=1".
                        if (!string.IsNullOrEmpty(_customPreset[cboCodec.SelectedIndex]))
                        {
                            //make sure it starts with a &
                            var s = _customPreset[cboCodec.SelectedIndex].Trim().TrimStart(new char[] { '&' });//Fixed HM-243
                            _preset += (s.Length > 0 ? "&" : "") + s;
                        }
                    }
                }

                // Quality resets to NotSet, and the buffer is derived again from the bitrate.
                _quality = NotSet;
                _bufferVal = numMaxBitrate.Value * MaxBitrateToBufferSizeMultiplier;
            }

            if (this.isInteractive)
            {
                // User-driven codec changes reset keyframes to "4" for the AV1 and QS families,
                // and to the defaults' KeyInt for the others.
                _keyint = (isAV1 || isQS || isQS2 || isQS2Hevc) ? "4" : ChannelDefaults2.KeyInt;
            }

            if (numMaxBitrate2.Value < new decimal(200))
            {
                _bufferVal = default(decimal);
                lblNVBuffer.Text = NotSet;
            }
            else lblNVBuffer.Text = _bufferVal.ToString("0");

            // The preset name before '&' is checked by GetDefaultPreset, which may correct it
            // through ref. A corrected name is joined again with the original "&params" tail.
            int andpos = _preset.IndexOf("&");
            bool hasExtras = andpos > -1;
            var canonical = hasExtras ? _preset.Remove(andpos) : _preset;
            var correcteddc = GetDefaultPreset(ref canonical, clone);
            lblNVPreset.Text = canonical;

            if (correcteddc)
            {
                _preset = hasExtras ? string.Format("{0}{1}", canonical, _preset.Substring(andpos)) : canonical;
            }

            // Same "with data" test as in DisplayCurrentVideoEncoding: parameters are compared
            // with the dialog's or the Channel defaults' list.
            if (hasExtras)
            {
                var tmp = _preset.Split(new char[] { '&' }, 2, StringSplitOptions.None);
                var defaultSplit = new string[0];
                defaultSplit = (veconfig == null ? ChannelDefaults.Clone().CodecCommands : veconfig.d_param).Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
                var currentSplit = tmp[1].Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
                var diffs = currentSplit.Except<string>(defaultSplit);
                lblNVExtra.Text = GetLocalizedText(tmp.Length == 2 && diffs.Count() > 0 ? "lblNVExtra_WithData" : "lblNVExtra_NoData");
            }
            else
            {
                lblNVExtra.Text = GetLocalizedText("lblNVExtra_NoData");
            }

            lblNVKeyint.Text = !string.IsNullOrEmpty(_keyint) && !IsDefaultKeyInt ? _keyint : "default";
            // Buffer and extra parameters are hidden for hardware. Strict CBR, quality and preset
            // are hidden for hardware and the listed encoder families.
            pnlNExtra.Visible = pnlNBuffer.Visible = !isHw;
            pnlStrictCBR.Visible = pnlNQuality.Visible = pnlNPreset.Visible = !(isHw || isAV1 || isAV1NV || isNVHevc || isQS2 || isQS2Hevc || isVCE2 || isVceHevc || isAV1AMD || isNV2);
            // For hardware and the listed families the mode combo is enabled only if the host
            // enables VBR for hardware; software codecs always allow mode changes.
            cboMode.Enabled = isHw || isAV1 || isAV1NV || isNVHevc || isQS2 || isQS2Hevc || isVCE2 || isVceHevc || isAV1AMD || isNV2 ? Host.EnableVBRforHW : true;

            // With the mode locked and the defaults set to VBR or empty, CBR "1" is forced when
            // adding or when the codec's CBR is locked.
            if (!cboMode.Enabled && (string.IsNullOrEmpty(ChannelDefaults2.CBR) || ChannelDefaults2.CBR == "0") && (isAdding || IsCbrLockedForCodec(vCodecKey)))//enable cbr by default for hardware encoders when setup is set to vbr default.
            {
                this.Channel.CBR = _cbrmode = "1";
            }

            // A locked mode shows the defaults' CBR setting; an unlocked one shows the Channel's
            // setting.
            string cbrmode = cboMode.Enabled ? this.Channel.CBR : ChannelDefaults2.CBR;
            var mode = !string.IsNullOrEmpty(cbrmode) && (cbrmode.Equals("1") ||
                cbrmode.Equals("2")) ? "CBR" : "VBR";
            var modeChanged = cboMode.Text != mode;

            if (modeChanged)
                cboMode.Text = mode;

            lblNVQuality.Text = _quality;
            // A codec change resets fps and resolution to "Current", that is, to the mixer's
            // values.
            _framerate = null;
            lblNVFPS.Text = "Current";
            _videoHeight = _videoWidth = 0;
            lblNVResolution.Text = "Current";


            // If the mode is unchanged, the handler is called directly to refresh _cbrmode and the
            // layout. If it changed, the Text assignment above already ran it, and
            // PositionVESTable runs once more after the labels were updated.
            if (!modeChanged)
            {
                cboMode_SelectedIndexChanged(cboMode, null);
            }
            else
            {
                PositionVESTable();
            }

            codec = vCodecKey;
        }

        /// <summary>
        /// Clears the group box to the same colour as the form's BackColor, which covers the
        /// default frame and caption.
        /// </summary>
        protected void PaintBorderlessGroupBox(object sender, PaintEventArgs e)
        {
            base.OnPaint(e);
            var grpBox = (GroupBox)sender;
            e.Graphics.Clear(Color.FromArgb(33, 33, 33));
            e.Graphics.DrawString(grpBox.Text, grpBox.Font, new SolidBrush(Color.FromArgb(33, 33, 33)), 0f, 0f);
            e.Dispose();
        }

        private void pnlMainBorder_Paint(object sender, PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r = pnlMainBorder.ClientRectangle;
            // DrawRectangle covers Width + 1 by Height + 1 pixels, so shrinking by one keeps the
            // right and bottom edges inside the panel.
            r.Width--;
            r.Height--;
            e.Graphics.DrawRectangle(new Pen(Color.FromArgb(169, 169, 169)), r);
            e.Dispose();
        }

        /// <summary>
        /// A case-insensitive test for "default". Callers test for null or empty first, because
        /// Equals on a null _keyint would throw.
        /// </summary>
        protected bool IsDefaultKeyInt { get { return _keyint.Equals("default", StringComparison.InvariantCultureIgnoreCase); } }

        /// <summary>
        /// Valid when gopsec parses with the invariant culture to a value above 0 and up to 20, so
        /// "2.5" passes while "0" and "25" fail. Parsing also writes _gopsec, even when the range
        /// check fails.
        /// </summary>
        private bool SavedGOPIsValid
        {
            get { return Decimal.TryParse(this.Channel.GetRtmpConfig("gopsec"), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out _gopsec)
                           && _gopsec > 0 && _gopsec <= 20;
            }
        }

        /// <summary>
        /// 0 x 0 gives "Current". Index 0 of the list also gives "Current", so a real size shows
        /// only at index 1 or above, for example "1280 x 720".
        /// </summary>
        protected internal string GetResolutionsText(int width, int height)
        {
            if (width == 0 && height == 0)
                return "Current";

            ResolutionList resList = SupportedResolutions;
            int resCount = resList.Count;
            int index = -1;
            if (resCount > 0)
                index = resList.FindIndex(res => res.Width == width && res.Height == height);
            return (index > 0) ? string.Format("{0} x {1}", resList[index].Width, resList[index].Height) : "Current";
        }

        /// <summary>
        /// Returns -1 when the list is empty or no entry has that exact width and height.
        /// </summary>
        private int GetResolutionsIndex(int width, int height)
        {
            var resList = SupportedResolutions;
            var resCount = resList.Count;
            var index = -1;

            if (resCount > 0)
                index = resList.FindIndex(res => res.Width == width && res.Height == height);

            return index;
        }

        /// <summary>
        /// Index 0 and negative indexes give 0 x 0, meaning the mixer resolution.
        /// </summary>
        protected internal void GetResolutionValues(int index, out int width, out int height)
        {
            if (index > 0)
            {
                ResolutionList resList = SupportedResolutions;
                width = resList[index].Width;
                height = resList[index].Height;
            }
            else
            {
                width = height = 0;
            }
        }

        /// <summary>
        /// Opens the video encoding dialog, seeded with the current staging values and the codec's
        /// defaults, and copies the results back into the staging fields, the labels and the
        /// Channel's preset.
        /// </summary>
        private void pictureBox2_Click(object sender, EventArgs e)
        {
            // If the codec text changed without this form's handler processing it, the change is
            // applied first so the dialog sees its values.
            if (_codec != cboCodecText)
                cboCodec_SelectedIndexChanged(null, null);//In case user edit codec dropdown then none to trigger dropdown_change to update values

            var pictureBox = sender as PictureBox;
            var me_arg = e as MouseEventArgs;

            // The dialog comes from an overridable factory and is placed at the click point on
            // screen when both the sender and mouse position are known.
            var veConfig = GetVideoEncodingConfigDialog();

            if (pictureBox != null)
                if (me_arg != null)
                    veConfig.Location = pictureBox.PointToScreen(me_arg.Location);
            // The preset, resolution, fps and aspect lists are filled each time the dialog opens.
            FillPresetList(veConfig.cboPreset);
            FillResolutionList(veConfig.cboResolution);
            FillFpsList(veConfig.cboFPS);
            FillAspectModeList(veConfig.cboAspectMode);

            veConfig.isAdvancedPreset = this.isAdvanced;

            // The preset combo is owner-drawn, and its handlers are detached again after the
            // dialog closes.
            veConfig.cboPreset.DrawMode = DrawMode.OwnerDrawFixed;
            veConfig.cboPreset.DrawItem += PresetComboBox_DrawItem;
            veConfig.cboPreset.DropDownClosed += PresetComboBox_DropDownClosed;

            // Both combos get the stage-default warning for their first opening; the resolution
            // selection is recomputed from the staging size.
            veConfig.SetFps(this._framerate);
            veConfig.cboFPS.BeforeDropdown += cboResolutions_BeforeDropdown;
            _resIndex = GetResolutionsIndex(_videoWidth, _videoHeight);
            veConfig.cboResolution.SelectedIndex = this._resIndex;
            veConfig.cboResolution.BeforeDropdown += cboResolutions_BeforeDropdown;

            int selIndex = 0;
            // Selects the saved aspect mode when one is listed; otherwise the dialog keeps its own
            // selection.
            if (!string.IsNullOrEmpty(this.Channel.AspectMode) && (selIndex = AspectModeList.FindIndex(i => i.Key.Equals(this.Channel.AspectMode))) > -1)
                veConfig.cboAspectMode.SelectedIndex = selIndex;

            if (Utils.IsGopSupported)
            {
                // The buffer limit is at least 28000, or the bitrate maximum times the multiplier
                // if that is larger. The current buffer is clamped into the range.
                veConfig.numBuffer.Maximum = Math.Max(28000, numMaxBitrate.Maximum * MaxBitrateToBufferSizeMultiplier);
                veConfig.numBuffer.Value = _bufferVal > veConfig.numBuffer.Maximum ? veConfig.numBuffer.Maximum : _bufferVal < veConfig.numBuffer.Minimum ?
                    veConfig.numBuffer.Minimum : _bufferVal;
                veConfig.numBuffer.Increment = 10;
                veConfig.numBuffer.DecimalPlaces = 0;
            }


            veConfig.lblAdaptiveBitrate.Visible = veConfig.cbAdaptiveBitrate.Visible = StaticClass.StreamBWAutoAdjust;

            // The dialog gets a category code: "1" for hardware, "2" for the AV1/QS/VCE group, "3"
            // for NV, and "0" for the rest. Code "0" later triggers a re-layout.
            veConfig.codec = (isHw) ? "1" : (isAV1 || isQS2 || isQS2Hevc || isVCE2 || isVceHevc || isAV1AMD) ? "2" : (isNV || isAV1NV || isNVHevc) ? "3" : "0";
            veConfig.quality = lblNVQuality.Text;
            veConfig.preset = lblNVPreset.Text;
            veConfig.buffer = lblNVBuffer.Text;
            veConfig.abr = _adaptiveBr;
            veConfig.cbr = lblVStrictCBR.Text.StartsWith("ON");


            veConfig.twopass = _twopass;
            veConfig.lookahead = _lookahead;
            veConfig.spatialaq = _spatialaq;
            veConfig.temporalaq = _temporalaq;
            veConfig.bframes = _bframes;

            veConfig.mode = cboMode.Text;
            veConfig.keyint = lblNVKeyint.Text;
            // The parameters are the text after the first '&', so "fast&a=1&b=2" gives "a=1&b=2".
            var s = _preset.Split(new string[] { "&" }, 2, StringSplitOptions.RemoveEmptyEntries);
            veConfig.param = s.Length > 1 ? s[1] : "";

            GetCustomProfileData();
            // The custom parameters stored for the current codec index replace the parsed ones
            // when they differ.
            if (veConfig.param != _customPreset[cboCodec.SelectedIndex])//RePopulate Extra Param
            {
                veConfig.param = _customPreset[cboCodec.SelectedIndex];
            }

            // The d_ fields give the dialog the codec's default values. Default quality uses the
            // same 35-minus scale, and an unparsable value gives "10".
            var clone = ChannelDefaults.Clone();
            if (isNV) clone.Preset = "DEFAULT";
            veConfig.d_buffer = clone.BufferSize.Replace("k", "");
            veConfig.d_preset = GetDefaultPreset2(clone);
            int qual;
            veConfig.d_quality = Int32.TryParse(clone.Quality, out qual) ? (35 - qual).ToString() : "10";
            veConfig.d_keyint = isAV1 || isQS || isQS2 || isQS2Hevc ? "4" : clone.KeyInt;
            veConfig.d_param = clone.CodecCommands;

            var isStrict = false;
            var d_mode = ChannelProps.BitrateEncoding.VBR;
            byte bitrate;

            // The defaults' CBR text is parsed as a BitrateEncoding value. Any CBR or StrictCBR
            // bit selects CBR mode, and the StrictCBR bit alone sets strict.
            if (byte.TryParse(clone.CBR, out bitrate) && Enum.IsDefined(typeof(ChannelProps.BitrateEncoding), bitrate))
            {
                var bitmode = (ChannelProps.BitrateEncoding)bitrate;
                if ((bitmode & (ChannelProps.BitrateEncoding.CBR | ChannelProps.BitrateEncoding.StrictCBR)) != 0)
                    d_mode = ChannelProps.BitrateEncoding.CBR;

                isStrict = ((bitmode & ChannelProps.BitrateEncoding.StrictCBR) != 0);
            }

            veConfig.d_mode = d_mode.ToString();
            veConfig.d_cbr = isStrict;
            // The dialog is kept so its d_param can serve as the baseline for later "with data"
            // checks.
            this.veconfig = veConfig;

            // For NV2 and NV HEVC both buffer fields are enabled only if the VBV buffer UI is
            // enabled for NVENC.
            if (isNV2 || isNVHevc)
            {
                veConfig.numBuffer.Enabled = veConfig.numBuffer2.Enabled = StaticClass.EnableVbvBufferUIForNvenc;
            }

            OnVideoEncodingConfigBeforeShowDialog(veConfig);
            // Modal; every read below happens after the user closes the dialog.
            veConfig.ShowDialog(this);//Fixed QuameLix.ControlLibrary.ComboBoxEx2.ShowDropDown() exception

            OnVideoEncodingConfigAfterShowDialog(veConfig);

            //Remove Eventhandlers
            veConfig.cboPreset.DrawItem -= PresetComboBox_DrawItem;
            veConfig.cboPreset.DropDownClosed -= PresetComboBox_DropDownClosed;
            veConfig.cboFPS.BeforeDropdown -= cboResolutions_BeforeDropdown;
            veConfig.cboResolution.BeforeDropdown -= cboResolutions_BeforeDropdown;

            // A changed quality replaces both the label and _quality.
            if (!veConfig.quality.Equals(lblNVQuality.Text))
            {
                lblNVQuality.Text = this._quality = veConfig.quality;
            }

            this.Channel.AspectMode = veConfig.cboAspectMode.SelectedValue.ToString(); //fixed issue 'chose stretch (15:9) then shows 4:3 when veconfig was reopened

            // The preset is rebuilt as "name&params", with the leading '&' characters removed from
            // the parameters. It is saved only when it differs.
            var preset = veConfig.preset + "&" + veConfig.param.Trim().TrimStart(new char[] { '&' });
            if (!preset.Equals(_preset))
            {
                _preset = preset;
                lblNVPreset.Text = veConfig.preset;
                lblNVExtra.Text = GetLocalizedText(string.IsNullOrEmpty(veConfig.param) ? "lblNVExtra_NoData" : "lblNVExtra_WithData");
            }

            // The preset is written to the Channel at once, and the dialog's parameters are stored
            // as the custom parameters for this codec index.
            SplitPresetsAndCommandsFiles(_preset, Channel);
            GetCustomProfileData();
            _customPreset[cboCodec.SelectedIndex] = veConfig.param;

            // Runs when a software buffer or the keyframe value changed in the dialog.
            if ((!isHw && !veConfig.buffer.Equals(lblNVBuffer.Text)) || !veConfig.keyint.Equals(lblNVKeyint.Text))
            {
                decimal value = default(decimal);

                if (!isHw)
                {
                    // The buffer is parsed as an integer. Below 200 kbps it is cleared and shown
                    // as NotSet, as elsewhere.
                    decimal.TryParse(veConfig.buffer, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out value);
                    if (numMaxBitrate2.Value < new decimal(200))
                    {
                        value = default(decimal);
                        lblNVBuffer.Text = NotSet;
                    }
                    else lblNVBuffer.Text = value.ToString("0");
                    _bufferVal = value;
                }

                if (!veConfig.keyint.Equals(lblNVKeyint.Text))
                {
                    // Text that is not a number, such as "default", resets keyframes to "default".
                    // A number becomes _keyint, and for hardware it also becomes _gopsec.
                    if (!decimal.TryParse(veConfig.keyint, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out value))
                    {
                        if (isHw) value = 10;
                        lblNVKeyint.Text = _keyint = "default";
                    }
                    else
                    {
                        _keyint = value.ToString();
                        lblNVKeyint.Text = _keyint;
                        if (isHw) _gopsec = value;
                    }
                }
            }

            lblVStrictCBR.Text = veConfig.cbr ? "ON" : "OFF";
            lblVAdaptiveCBR.Text = veConfig.abr ? "/ ON" : "/ OFF";
            // The CBR mode is rebuilt from the mode combo and the dialog's strict flag: VBR gives
            // "0", strict CBR "2" and plain CBR "1".
            _cbrmode = cboMode.Text.Equals("vbr", StringComparison.InvariantCultureIgnoreCase) ? "0" :
                (veConfig.cbr ? "2" : "1");

            // The selected resolution index is turned into the staging size; index 0 gives 0 x 0,
            // "Current".
            GetResolutionValues(veConfig.cboResolution.SelectedIndex, out _videoWidth, out _videoHeight);
            lblNVResolution.Text = GetResolutionsText(_videoWidth, _videoHeight);

            _framerate = veConfig.GetFps();
            lblNVFPS.Text = (string.IsNullOrEmpty(_framerate)) ? "Current" : _framerate;

            _adaptiveBr = veConfig.abr;
            _twopass = veConfig.twopass;
            _lookahead = veConfig.lookahead;
            _spatialaq = veConfig.spatialaq;
            _temporalaq = veConfig.temporalaq;
            _bframes = veConfig.bframes;

            // For category "0" the panels are laid out again, with programmaticChange set during
            // layout.
            if (veConfig.codec == "0")
            {
                programmaticChange = true;
                PositionVESTable();
                programmaticChange = false;
            }
        }

        /// <summary>
        /// Shows NotSet instead of the number when the value is under 200.
        /// </summary>
        private void vec_NumBuffer2BeforeUpdateEditText(object sender, NumericUpDownEx.BeforeUpdateEditTextEventArgs e)
        {
            if (e.Value < new decimal(200))
            {
                e.NewText = NotSet;
            }
        }

        /// <summary>
        /// Factory a subclass can override to supply its own dialog type.
        /// </summary>
        protected virtual VideoEncodingConfig GetVideoEncodingConfigDialog()
        {
            return new VideoEncodingConfig();
        }
        protected virtual void OnVideoEncodingConfigAfterShowDialog(VideoEncodingConfig vec) { }
        protected virtual void OnVideoEncodingConfigBeforeShowDialog(VideoEncodingConfig vec) { }

        /// <summary>
        /// Works out _cbrmode from the mode and the Strict CBR label, sets the bitrate floor for
        /// that mode, and lays the summary panels out again.
        /// </summary>
        private void cboMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox cbo = sender as ComboBox;

            if (cbo == null)
                return;

            var mode = cbo.Text.ToLower();

            // The Strict CBR panel shows only in CBR mode, and not for hardware or the listed
            // encoder families.
            pnlStrictCBR.Visible = mode.Equals("cbr") && !(isHw || isAV1 || isAV1NV || isNVHevc || isQS2 || isQS2Hevc || isVCE2 || isVceHevc || isAV1AMD || isNV2);
            _cbrmode = mode.Equals("vbr", StringComparison.InvariantCultureIgnoreCase) ? "0" :
                (lblVStrictCBR.Text.Equals("on", StringComparison.InvariantCultureIgnoreCase) ? "2" : "1");

            // CBR raises the bitrate to at least 200. VBR lowers the floor by one Increment and
            // refills an empty quality label from the Channel, using the 35-minus scale.
            if (System.Text.RegularExpressions.Regex.IsMatch(_cbrmode, @"[12]"))
            {
                numMaxBitrate2.Minimum2 = MinimumMaxrate;
                numMaxBitrate2.Value = Math.Max(numMaxBitrate2.Value, MinimumMaxrate);
            }
            else
            {
                if (string.IsNullOrEmpty(lblNVQuality.Text))
                {
                    if (string.IsNullOrEmpty(_quality))
                    {
                        if (string.IsNullOrEmpty(this.Channel.Quality))
                        {
                            _quality = NotSet;
                        }
                        else
                        {
                            int tryint;
                            if (!Int32.TryParse(this.Channel.Quality, out tryint)) tryint = 25;
                            _quality = (35 - tryint).ToString();
                        }
                    }

                    lblNVQuality.Text = _quality;
                }

                numMaxBitrate2.Minimum2 = MinimumMaxrate - numMaxBitrate2.Increment;
            }

            PositionVESTable();
        }

        /// <summary>
        /// Lays out the summary panels in one of three ways, by which of the preset, Strict CBR and
        /// buffer panels are visible. Each way starts from ResetVESTable and shifts panels left to
        /// close the gaps.
        /// </summary>
        protected void PositionVESTable()
        {
            OnBeforePositionVesTable();

            // Preset and Strict CBR hidden, buffer shown: at DPI factor 1 with Strict CBR 57 wide,
            // quality and keyframes move left by 56, the later panels by 56 + 52 = 108, and Extra
            // grows by 108.
            if (!pnlNPreset.Visible && !pnlStrictCBR.Visible && pnlNBuffer.Visible)
            {
                ResetVESTable();

                float offset = pnlStrictCBR.Width - x1f;
                pnlNQuality.Left = (int)Math.Round(pnlNQuality.Left - offset);
                pnlNMaxKeyint.Left = (int)Math.Round(pnlNMaxKeyint.Left - offset);

                offset += pnlNPreset.Width;
                pnlNBuffer.Left = (int)Math.Round(pnlNBuffer.Left - offset);
                pnlNFPS.Left = (int)Math.Round(pnlNFPS.Left - offset);
                pnlNResolution.Left = (int)Math.Round(pnlNResolution.Left - offset);
                pnlNExtra.Left = (int)Math.Round(pnlNExtra.Left - offset);
                pnlNExtra.Width = (int)Math.Round(pnlNExtra.Width + offset);
            }
            else if (!pnlNPreset.Visible)
            {
                ResetVESTable();
                // Preset hidden otherwise: keyframes move to 2 scaled pixels right of Strict CBR's
                // left edge, fps and resolution also close the preset and buffer gaps, and
                // resolution widens over the Extra space.
                float offset = (pnlNMaxKeyint.Left - pnlStrictCBR.Left - x2f);
                pnlNMaxKeyint.Left = (int)Math.Round(pnlNMaxKeyint.Left - offset);

                offset += pnlNPreset.Width + pnlNBuffer.Width;
                pnlNFPS.Left = (int)Math.Round(pnlNFPS.Left - offset);
                pnlNResolution.Left = (int)Math.Round(pnlNResolution.Left - offset);

                offset += pnlNExtra.Width;
                pnlNResolution.Width = (int)Math.Round(pnlNResolution.Width + offset);
            }
            else if (!pnlStrictCBR.Visible)
            {
                ResetVESTable();
                // Only Strict CBR hidden: every later panel moves left by the gap between Quality
                // and Strict CBR, less two scaled pixels, and Extra grows by the same amount.
                float offset = pnlNQuality.Left - pnlStrictCBR.Left - x2f;
                pnlNQuality.Left = (int)Math.Round(pnlNQuality.Left - offset);
                pnlNPreset.Left = (int)Math.Round(pnlNPreset.Left - offset);
                pnlNMaxKeyint.Left = (int)Math.Round(pnlNMaxKeyint.Left - offset);
                pnlNBuffer.Left = (int)Math.Round(pnlNBuffer.Left - offset);
                pnlNFPS.Left = (int)Math.Round(pnlNFPS.Left - offset);
                pnlNResolution.Left = (int)Math.Round(pnlNResolution.Left - offset);
                pnlNExtra.Left = (int)Math.Round(pnlNExtra.Left - offset);
                pnlNExtra.Width = (int)Math.Round(pnlNExtra.Width + offset);
            }
            else ResetVESTable();

            OnAfterPositionVesTable();
        }

        /// <summary>
        /// Trims resolution so its right edge sits one scaled pixel past the configure panel's left
        /// edge, widens Extra to overlap that panel by one pixel, and shows Quality only for VBR.
        /// </summary>
        protected virtual void OnAfterPositionVesTable()
        {
            if (!pnlNPreset.Visible && pnlNResolution.Visible)
            {
                var widthDif = (int)(pnlNResolution.Right - pnlNConfigure.Left - x1f);

                if (widthDif != 0)
                    pnlNResolution.Width -= widthDif;
            }

            if (pnlNExtra.Visible)
                pnlNExtra.Width += (pnlNConfigure.Left - pnlNExtra.Right + 1);

            pnlNQuality.Visible = _cbrmode == "0"; //Slides the table to the left if CBR determines the visibility of Quality panel
        }

        protected virtual void OnBeforePositionVesTable() { }

        /// <summary>
        /// Resets panel widths to their base sizes scaled by DPI (Extra 64 becomes 80 at factor
        /// 1.25), then chains them left to right, each overlapping the previous one by one scaled
        /// pixel.
        /// </summary>
        private void ResetVESTable()
        {
            OnBeforeResetVesTable();

            // Going by the code: isVbr is true for any _cbrmode other than "0", and isAdaptiveCbr
            // only for "2".
            var isVbr = _cbrmode != "0";
            var isAdaptiveCbr = _cbrmode == "2";

            pnlNExtra.Width = (int)Math.Round(64F * Utils.DpiScaleX);
            // With mode "2" the keyframes panel narrows from 90 to 60, and Strict CBR widens from
            // 57 to 110 to fit "Strict / Adaptive CBR".
            pnlNMaxKeyint.Width = (int)Math.Round((isAdaptiveCbr ? 60 : 90) * Utils.DpiScaleX);
            pnlNFPS.Width = (int)Math.Round(57F * Utils.DpiScaleX);
            pnlNResolution.Width = (int)Math.Round(68F * Utils.DpiScaleX);

            if (isAdaptiveCbr)
            {
                pnlStrictCBR.Width = (int)Math.Round(110F * Utils.DpiScaleX);
                lblStrictCBR.Text = "Strict / Adaptive CBR";
                lblVAdaptiveCBR.Visible = true;
            }
            else
            {
                pnlStrictCBR.Width = (int)Math.Round(57F * Utils.DpiScaleX);
                lblStrictCBR.Text = "Strict CBR";
                lblVAdaptiveCBR.Visible = false;
            }

            pnlNQuality.Left = (int)Math.Round(pnlStrictCBR.Right - x1f);
            // For software encoders when isVbr is true, keyframes sit right after Strict CBR, over
            // the Quality slot. Otherwise they follow the Quality panel.
            if (isVbr && !isHw) pnlNMaxKeyint.Left = (int)Math.Round(pnlStrictCBR.Right - x1f);
            else pnlNMaxKeyint.Left = (int)Math.Round(pnlNQuality.Right - x1f);

            if(!isVbr && (isAV1 || isAV1NV || isNVHevc || isQS2 || isQS2Hevc || isVCE2 || isVceHevc || isAV1AMD || isNV2))
            {
                pnlNMaxKeyint.Left = (int)Math.Round(pnlNMaxKeyint.Left - pnlNQuality.Width - x1f); //fix for qs2 default cbr
            }

            // The remaining panels follow in order: preset, buffer, fps, resolution and extra.
            pnlNPreset.Left = (int)Math.Round(pnlNMaxKeyint.Right - x1f);
            pnlNBuffer.Left = (int)Math.Round(pnlNPreset.Right - x1f);
            pnlNFPS.Left = (int)Math.Round(pnlNBuffer.Right - x1f);
            pnlNResolution.Left = (int)Math.Round(pnlNFPS.Right - x1f);
            pnlNExtra.Left = (int)Math.Round(pnlNResolution.Right - x1f);

            // In the same cases Extra is widened to reach the configure panel.
            if ((isVbr && !isHw) || (!isVbr && (isAV1 || isAV1NV || isNVHevc || isQS2 || isQS2Hevc || isVCE2 || isVceHevc || isAV1AMD || isNV2)))
                pnlNExtra.Width += (pnlNConfigure.Left - pnlNExtra.Right);

            OnAfterResetVesTable();
        }

        protected virtual void OnAfterResetVesTable() { }

        protected virtual void OnBeforeResetVesTable() { }

        /// <summary>
        /// These mouse, leave and paint handlers do nothing. InitializeComponent attaches them and
        /// Dispose detaches them.
        /// </summary>
        protected void lbl_MouseDown(object sender, MouseEventArgs e)
        {
        }

        protected void lbl_MouseHover(object sender, EventArgs e)
        {
        }

        protected void lbl_MouseLeave(object sender, EventArgs e)
        {
        }

        protected void lbl_MouseUp(object sender, MouseEventArgs e)
        {
        }

        protected void lbl_Leave(object sender, EventArgs e)
        {
        }

        protected void lbl_Paint(object sender, PaintEventArgs e)
        {
        }

        [Obsolete("Use OnBeforeTestBandwidth2")]
        protected virtual void OnBeforeTestBandwidth() { }
        /// <summary>
        /// The hooks chain: version 3 calls version 2, which calls the obsolete void hook and
        /// returns true. An override returning false stops the test from starting.
        /// </summary>
        protected virtual bool OnBeforeTestBandwidth2()
        {
            OnBeforeTestBandwidth();
            return true;
        }
        protected virtual bool OnBeforeTestBandwidth3(TestBandwidthDialogOptions options)
        {
            return OnBeforeTestBandwidth2();
        }

        [Obsolete("Use OnAfterTestBandwidth2")]
        protected virtual void OnAfterTestBandwidth() { }
        protected virtual bool OnAfterTestBandwidth2()
        {
            OnAfterTestBandwidth();
            return true;
        }
        /// <summary>
        /// The after-hooks chain in the same way; btnTestBW_Click ignores their result.
        /// </summary>
        protected virtual bool OnAfterTestBandwidth3(TestBandwidthDialogOptions options)
        {
            return OnAfterTestBandwidth2();
        }

        protected virtual void OnBeforeSave() { }

        protected virtual void OnBeforeSave(bool isBwTesting)
        {
            OnBeforeSave();
        }

        /// <summary>
        /// The default after-save step stores the custom profile data, so an override that skips
        /// the base call does not store it.
        /// </summary>
        protected virtual void OnAfterSave() { SetCustomProfileData(); }

        protected virtual void OnAfterSave(bool isBwTesting)
        {
            OnAfterSave();
        }

        /// <summary>
        /// Also attached to txtnumBitrate.Enter. It reprocesses the codec only if the codec text
        /// differs from the last one handled.
        /// </summary>
        private void cboCodec_Leave(object sender, EventArgs e)
        {
            if (_codec != cboCodecText)
                cboCodec_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// With AutoInput on, values under 200 show NotSet in both the box and the buffer label.
        /// </summary>
        private void numMaxBitrate2_BeforeUpdateEditText(object sender, NumericUpDownEx.BeforeUpdateEditTextEventArgs e)
        {
            if (e.Value < new decimal(200))
            {
                if (numMaxBitrate2.AutoInput)
                {
                    e.NewText = lblNVBuffer.Text = NotSet;
                }
            }
        }

        /// <summary>
        /// After OnLoad this is the only ValueChanged route for the bitrate box. Below 200 only the
        /// buffer label is set to NotSet; from 200 up the shared handler runs.
        /// </summary>
        protected void numMaxBitrate2_ValueChanged(object sender, EventArgs e)
        {
            if (numMaxBitrate2.Value < new decimal(200))
            {
                lblNVBuffer.Text = NotSet;
            }
            else
                numMaxBitrate_ValueChanged(sender, e);
        }

        /// <summary>
        /// On leaving the box the value is rounded to DecimalPlaces.
        /// </summary>
        private void numMaxBitrate2_Validated(object sender, EventArgs e)
        {
            var val = Math.Round(numMaxBitrate2.Value, numMaxBitrate2.DecimalPlaces);
            if (val != numMaxBitrate2.Value) numMaxBitrate2.Value = val;
        }

        /// <summary>
        /// The hook gets fresh cancel arguments, and their result is not used.
        /// </summary>
        private void cboAudioBitrate_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnAudioBitrateChanged(sender, new System.ComponentModel.CancelEventArgs());
        }

        private void chkStreamDelay_CheckedChanged(object sender, EventArgs e)
        {
            var chk = sender as CheckBox;
            if (chk != null)
            {
                // Without an InternalServer or DelayServer subscription, the box is unchecked and
                // a license offer is shown. Unchecking re-enters this handler, which disables the
                // delay field.
                if (chk.Checked && Host != null && Host.GetProperty("subscription:InternalServer") != "1"
                    && Host.GetProperty("subscription:DelayServer") != "1") {

                    chk.Checked = false;
                    PromptLicenseOffer("DelayServer", null);
                    return;
                }

                numStreamDelay.Enabled = chk.Checked;
                if (chk.Checked) numStreamDelay.Focus();
            }
        }

        /// <summary>
        /// Both hooks are overridden to do nothing, so no audio bitrate or format change is
        /// cancelled here.
        /// </summary>
        protected override void OnAudioBitrateChanged(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        protected override void OnAudioFormatChanged(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void btnDeleteChannel_Click(object sender, EventArgs e)
        {
            // Confirmation uses the "REMOVE_OUTPUT_ENTRY" message, with the channel's display name
            // escaped as its value.
            var rc = frmMessageBox.Show(this,
                "REMOVE_OUTPUT_ENTRY",
                GetLocalizedText("titleDeleteChannel"),
                "value=" + Utils.SafeEscapeDataString(this.Channel.DisplayName),
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

            if (rc == System.Windows.Forms.DialogResult.OK)
            {
                // After the host removes the channel, Cancel is clicked by code, so the dialog
                // closes with Cancel and without the save prompt.
                bool isDeleted = Host.DeleteChannel(this.Channel, true);

                btnCancel.PerformClick();
            }
        }

        /// <summary>
        /// Multitrack needs recording. Unchecking record clears and disables it, and checking
        /// enables it only when output sharing with recording is on.
        /// </summary>
        private void chkRecordStream_CheckedChanged(object sender, EventArgs e)
        {
            var chk = (CheckBox)sender;
            if (chk.Checked)
            {
                chkMultitrack.Enabled = StaticClass.ShareOutputWithRecording;
            }
            else
            {
                chkMultitrack.Checked = false;//Strm-21085 - Disable Multitrack control if not enabled
                chkMultitrack.Enabled = false;
            }
        }

        /// <summary>
        /// Clicking the icon shows its tooltip at once.
        /// </summary>
        private void pbMultitrack_Click(object sender, EventArgs e)
        {
            toolTip1.Show(toolTip1.GetToolTip(pbMultitrack), pbMultitrack);
        }

        #region Dispose
        /// <summary>
        /// Drops the OAuth reference, detaches handlers, disposes the icon images and then the
        /// components. The images are disposed whether disposing is true or false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _oAuth = null;

            txtUsername.TextChanged -= txtUsername_TextChanged;
            txtUsername.Validated -= txtUsername_Validated;
            txtPassword.TextChanged -= txtUsername_TextChanged;
            txtPassword.Validated -= txtPassword_Validated;

            btnCancel.Click -= btnCancel_Click;
            btnOK.Click -= btnOK_Click;
            lblTestBW.MouseLeave -= lbl_MouseLeave;
            lblTestBW.Leave -= lbl_Leave;
            lblTestBW.MouseDown -= lbl_MouseDown;
            lblTestBW.MouseHover -= lbl_MouseHover;
            lblTestBW.MouseUp -= lbl_MouseUp;
            lnkSignUpHere.TextChanged -= lnkSignUpHere_TextChanged;
            lnkSignUpHere.LinkClicked -= lnkUStreamSignUpHere_LinkClicked;
            pictureBox2.Click -= pictureBox2_Click;

            cboMode.SelectedIndexChanged -= cboMode_SelectedIndexChanged;
            numMaxBitrate.ValueChanged -= numMaxBitrate_ValueChanged;
            numMaxBitrate.KeyUp -= numMaxBitrate_KeyUp;

            txtnumBitrate.Enter -= cboCodec_Leave;
            numMaxBitrate2.ValueChanged -= new System.EventHandler(this.numMaxBitrate2_ValueChanged);
            numMaxBitrate2.BeforeUpdateEditText -= new QuameLix.ControlLibrary.NumericUpDownEx.BeforeUpdateEditTextHandler(this.numMaxBitrate2_BeforeUpdateEditText);
            numMaxBitrate2.Validated -= new System.EventHandler(this.numMaxBitrate2_Validated);

            cboCodec1.SelectedIndexChanged -= cboCodec_SelectedIndexChanged;
            cboCodec1.Leave -= cboCodec_Leave;
            cboAudioCodec.SelectedIndexChanged -= cboAudioCodec_SelectedIndexChanged;
            cboAudioCodec.BeforeDropdown -= new QuameLix.ControlLibrary.ComboBoxEx2.BeforeDropdownEventHandler(this.cboAudioCodec_BeforeDropdown);
            cboAudioCodec.DrawItem -= new System.Windows.Forms.DrawItemEventHandler(this.AudioCodecComboBox_DrawItem);
            cboAudioCodec.DropDownClosed -= PresetComboBox_DropDownClosed;
            cboAudioFormat.SelectedIndexChanged -= cboAudioFormat_SelectedIndexChanged;
            cboAudioBitrate.SelectedIndexChanged -= cboAudioBitrate_SelectedIndexChanged;
            lblTestBW.Click -= _btnTestBwClickHandler;

            grpChannel.Paint -= PaintBorderlessGroupBox;
            grpVideoEncoding.Paint -= PaintBorderlessGroupBox;
            grpAudioEncoding.Paint -= PaintBorderlessGroupBox;
            grpNetworkConnection.Paint -= PaintBorderlessGroupBox;
            pnlMainBorder.Paint -= pnlMainBorder_Paint;
            lblTestBW.Paint -= lbl_Paint;
            chkStreamDelay.CheckedChanged -= chkStreamDelay_CheckedChanged;

            // Each image is set to null after disposal so the picture box does not paint a
            // disposed image.
            if (pbNetworkConnection.Image != null)
            {
                pbNetworkConnection.Image.Dispose();
                pbNetworkConnection.Image = null;
            }
            if (pbMultitrack.Image != null)
            {
                pbMultitrack.Image.Dispose();
                pbMultitrack.Image = null;
            }
            if (pictureBox2.Image != null)
            {
                pictureBox2.Image.Dispose();
                pictureBox2.Image = null;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Builds the controls. numMaxBitrate and numMaxBitrate2 share position, a 50 step and a
        /// 14000 maximum. numMaxBitrate2's Minimum2 of 150 equals 200 minus the step, the VBR floor
        /// set elsewhere.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblStreamChannel = new System.Windows.Forms.Label();
            this.txtUsername = new QuameLix.ControlLibrary.BorderlessTextField();
            this.lblLiveUsername = new System.Windows.Forms.Label();
            this.txtPassword = new QuameLix.ControlLibrary.BorderlessTextField();
            this.lblLivePassword = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.grpChannel = new System.Windows.Forms.GroupBox();
            this.lblChannel = new System.Windows.Forms.Label();
            this.pnlBwTest = new System.Windows.Forms.Panel();
            this.lblTestBW = new System.Windows.Forms.Label();
            this.cboStreamChannel = new System.Windows.Forms.ComboBox();
            this.lnkSignUpHere = new System.Windows.Forms.LinkLabel();
            this.chkRecordStream = new System.Windows.Forms.CheckBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.grpVideoEncoding = new System.Windows.Forms.GroupBox();
            this.pnlNFPS = new System.Windows.Forms.Panel();
            this.lblNVFPS = new System.Windows.Forms.Label();
            this.lblNFPS = new System.Windows.Forms.Label();
            this.numMaxBitrate2 = new QuameLix.ControlLibrary.NumericUpDownEx2();
            this.lblVideoEncoding = new System.Windows.Forms.Label();
            this.pnlNConfigure = new System.Windows.Forms.Panel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pnlNExtra = new System.Windows.Forms.Panel();
            this.lblNVExtra = new System.Windows.Forms.Label();
            this.lblNExtra = new System.Windows.Forms.Label();
            this.pnlNBuffer = new System.Windows.Forms.Panel();
            this.lblNBuffer2 = new System.Windows.Forms.Label();
            this.lblNVBuffer = new System.Windows.Forms.Label();
            this.lblNBuffer1 = new System.Windows.Forms.Label();
            this.pnlNResolution = new System.Windows.Forms.Panel();
            this.lblNVResolution = new System.Windows.Forms.Label();
            this.lblNResolution = new System.Windows.Forms.Label();
            this.pnlNPreset = new System.Windows.Forms.Panel();
            this.lblNVPreset = new System.Windows.Forms.Label();
            this.lblNPreset = new System.Windows.Forms.Label();
            this.pnlNMaxKeyint = new System.Windows.Forms.Panel();
            this.lblNMaxKeyint2 = new System.Windows.Forms.Label();
            this.lblNVKeyint = new System.Windows.Forms.Label();
            this.lblNMaxKeyint1 = new System.Windows.Forms.Label();
            this.pnlNQuality = new System.Windows.Forms.Panel();
            this.lblNVQuality = new System.Windows.Forms.Label();
            this.lblNQuality = new System.Windows.Forms.Label();
            this.pnlStrictCBR = new System.Windows.Forms.Panel();
            this.lblVAdaptiveCBR = new System.Windows.Forms.Label();
            this.lblVStrictCBR = new System.Windows.Forms.Label();
            this.lblStrictCBR = new System.Windows.Forms.Label();
            this.txtnumBitrate = new System.Windows.Forms.TextBox();
            this.cboMode = new System.Windows.Forms.ComboBox();
            this.lblQMode = new System.Windows.Forms.Label();
            this.numMaxBitrate = new System.Windows.Forms.NumericUpDown();
            this.lblNMaxBitrate = new System.Windows.Forms.Label();
            this.lblNCodec = new System.Windows.Forms.Label();
            this.cboCodec1 = new System.Windows.Forms.ComboBox();
            this.grpAudioEncoding = new System.Windows.Forms.GroupBox();
            this.lblAudioEncoding = new System.Windows.Forms.Label();
            this.cboAudioCodec = new QuameLix.ControlLibrary.ComboBoxEx2();
            this.lblNACodec = new System.Windows.Forms.Label();
            this.cboAudioBitrate = new System.Windows.Forms.ComboBox();
            this.cboAudioFormat = new System.Windows.Forms.ComboBox();
            this.lblNAudioBitrate = new System.Windows.Forms.Label();
            this.lblNAudioFormat = new System.Windows.Forms.Label();
            this.pnlMainBorder = new System.Windows.Forms.Panel();
            this.lblVersion = new System.Windows.Forms.Label();
            this.chkStreamDelay = new System.Windows.Forms.CheckBox();
            this.flpStreamDelay = new QuameLix.ControlLibrary.FlowLayoutPanelEx();
            this.numStreamDelay = new QuameLix.ControlLibrary.NumericUpDownEx2();
            this.lblStreamDelay = new System.Windows.Forms.Label();
            this.grpNetworkConnection = new System.Windows.Forms.GroupBox();
            this.flpNetworkConnection = new System.Windows.Forms.FlowLayoutPanel();
            this.lblNetworkConnection = new System.Windows.Forms.Label();
            this.pbNetworkConnection = new System.Windows.Forms.PictureBox();
            this.cboAdapter = new QuameLix.ControlLibrary.ComboBoxEx2();
            this.lblAdapter = new System.Windows.Forms.Label();
            this.btnDeleteChannel = new System.Windows.Forms.Button();
            this.flpMultitrack = new QuameLix.ControlLibrary.FlowLayoutPanelEx();
            this.chkMultitrack = new System.Windows.Forms.CheckBox();
            this.pbMultitrack = new System.Windows.Forms.PictureBox();
            this.grpChannel.SuspendLayout();
            this.pnlBwTest.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.grpVideoEncoding.SuspendLayout();
            this.pnlNFPS.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate2)).BeginInit();
            this.pnlNConfigure.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.pnlNExtra.SuspendLayout();
            this.pnlNBuffer.SuspendLayout();
            this.pnlNResolution.SuspendLayout();
            this.pnlNPreset.SuspendLayout();
            this.pnlNMaxKeyint.SuspendLayout();
            this.pnlNQuality.SuspendLayout();
            this.pnlStrictCBR.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate)).BeginInit();
            this.grpAudioEncoding.SuspendLayout();
            this.flpStreamDelay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numStreamDelay)).BeginInit();
            this.grpNetworkConnection.SuspendLayout();
            this.flpNetworkConnection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbNetworkConnection)).BeginInit();
            this.flpMultitrack.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbMultitrack)).BeginInit();
            this.SuspendLayout();
            // 
            // lblStreamChannel
            // 
            this.lblStreamChannel.BackColor = System.Drawing.Color.Black;
            this.lblStreamChannel.ForeColor = System.Drawing.Color.White;
            this.lblStreamChannel.Location = new System.Drawing.Point(5, 65);
            this.lblStreamChannel.Name = "lblStreamChannel";
            this.lblStreamChannel.Size = new System.Drawing.Size(66, 21);
            this.lblStreamChannel.TabIndex = 4;
            this.lblStreamChannel.Text = "Channel:";
            this.lblStreamChannel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtUsername
            // 
            this.txtUsername.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtUsername.BackColor = System.Drawing.SystemColors.Window;
            this.txtUsername.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtUsername.Location = new System.Drawing.Point(71, 19);
            this.txtUsername.Margin = new System.Windows.Forms.Padding(4);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.PasswordChar = '\0';
            this.txtUsername.ReadOnly = false;
            this.txtUsername.Size = new System.Drawing.Size(444, 20);
            this.txtUsername.TabIndex = 1;
            this.txtUsername.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
            this.txtUsername.Validated += new System.EventHandler(this.txtUsername_Validated);
            // 
            // lblLiveUsername
            // 
            this.lblLiveUsername.BackColor = System.Drawing.Color.Black;
            this.lblLiveUsername.ForeColor = System.Drawing.Color.White;
            this.lblLiveUsername.Location = new System.Drawing.Point(5, 19);
            this.lblLiveUsername.Name = "lblLiveUsername";
            this.lblLiveUsername.Size = new System.Drawing.Size(66, 20);
            this.lblLiveUsername.TabIndex = 0;
            this.lblLiveUsername.Text = "Username:";
            this.lblLiveUsername.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtPassword
            // 
            this.txtPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPassword.BackColor = System.Drawing.SystemColors.Window;
            this.txtPassword.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtPassword.Location = new System.Drawing.Point(71, 42);
            this.txtPassword.Margin = new System.Windows.Forms.Padding(4);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.ReadOnly = false;
            this.txtPassword.Size = new System.Drawing.Size(444, 20);
            this.txtPassword.TabIndex = 3;
            this.txtPassword.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
            this.txtPassword.Validated += new System.EventHandler(this.txtPassword_Validated);
            // 
            // lblLivePassword
            // 
            this.lblLivePassword.BackColor = System.Drawing.Color.Black;
            this.lblLivePassword.ForeColor = System.Drawing.Color.White;
            this.lblLivePassword.Location = new System.Drawing.Point(5, 42);
            this.lblLivePassword.Name = "lblLivePassword";
            this.lblLivePassword.Size = new System.Drawing.Size(66, 20);
            this.lblLivePassword.TabIndex = 2;
            this.lblLivePassword.Text = "Password:";
            this.lblLivePassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.ForeColor = System.Drawing.Color.White;
            this.btnCancel.Location = new System.Drawing.Point(517, 411);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnOK.ForeColor = System.Drawing.Color.White;
            this.btnOK.Location = new System.Drawing.Point(436, 411);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // grpChannel
            // 
            this.grpChannel.Controls.Add(this.lblChannel);
            this.grpChannel.Controls.Add(this.pnlBwTest);
            this.grpChannel.Controls.Add(this.cboStreamChannel);
            this.grpChannel.Controls.Add(this.lblLivePassword);
            this.grpChannel.Controls.Add(this.lblStreamChannel);
            this.grpChannel.Controls.Add(this.lblLiveUsername);
            this.grpChannel.Controls.Add(this.txtUsername);
            this.grpChannel.Controls.Add(this.txtPassword);
            this.grpChannel.ForeColor = System.Drawing.Color.DarkGray;
            this.grpChannel.Location = new System.Drawing.Point(71, 12);
            this.grpChannel.Name = "grpChannel";
            this.grpChannel.Size = new System.Drawing.Size(519, 96);
            this.grpChannel.TabIndex = 0;
            this.grpChannel.TabStop = false;
            this.grpChannel.Text = "Channel ";
            // 
            // lblChannel
            // 
            this.lblChannel.AutoSize = true;
            this.lblChannel.Location = new System.Drawing.Point(5, 1);
            this.lblChannel.Name = "lblChannel";
            this.lblChannel.Size = new System.Drawing.Size(46, 13);
            this.lblChannel.TabIndex = 48;
            this.lblChannel.Text = "Channel";
            // 
            // pnlBwTest
            // 
            this.pnlBwTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlBwTest.BackColor = System.Drawing.Color.Transparent;
            this.pnlBwTest.BackgroundImage = global::BriviRa.Quamelix.AddinFramework.Properties.Resources.button_bg;
            this.pnlBwTest.Controls.Add(this.lblTestBW);
            this.pnlBwTest.Location = new System.Drawing.Point(424, 65);
            this.pnlBwTest.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBwTest.Name = "pnlBwTest";
            this.pnlBwTest.Size = new System.Drawing.Size(91, 21);
            this.pnlBwTest.TabIndex = 13;
            // 
            // lblTestBW
            // 
            this.lblTestBW.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTestBW.ForeColor = System.Drawing.Color.White;
            this.lblTestBW.Location = new System.Drawing.Point(0, 0);
            this.lblTestBW.Name = "lblTestBW";
            this.lblTestBW.Size = new System.Drawing.Size(91, 21);
            this.lblTestBW.TabIndex = 0;
            this.lblTestBW.Text = "Test bandwidth";
            this.lblTestBW.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblTestBW.Leave += new System.EventHandler(this.lbl_Leave);
            this.lblTestBW.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbl_MouseDown);
            this.lblTestBW.MouseLeave += new System.EventHandler(this.lbl_MouseLeave);
            this.lblTestBW.MouseHover += new System.EventHandler(this.lbl_MouseHover);
            this.lblTestBW.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lbl_MouseUp);
            // 
            // cboStreamChannel
            // 
            this.cboStreamChannel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboStreamChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboStreamChannel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboStreamChannel.Location = new System.Drawing.Point(71, 65);
            this.cboStreamChannel.Name = "cboStreamChannel";
            this.cboStreamChannel.Size = new System.Drawing.Size(350, 21);
            this.cboStreamChannel.TabIndex = 5;
            // 
            // lnkSignUpHere
            // 
            this.lnkSignUpHere.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkSignUpHere.AutoSize = true;
            this.lnkSignUpHere.DisabledLinkColor = System.Drawing.Color.CornflowerBlue;
            this.lnkSignUpHere.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkSignUpHere.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkSignUpHere.Location = new System.Drawing.Point(68, 381);
            this.lnkSignUpHere.Name = "lnkSignUpHere";
            this.lnkSignUpHere.Size = new System.Drawing.Size(135, 13);
            this.lnkSignUpHere.TabIndex = 7;
            this.lnkSignUpHere.TabStop = true;
            this.lnkSignUpHere.Text = "No account? Sign up here.";
            this.lnkSignUpHere.VisitedLinkColor = System.Drawing.Color.LightSteelBlue;
            this.lnkSignUpHere.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkUStreamSignUpHere_LinkClicked);
            this.lnkSignUpHere.TextChanged += new System.EventHandler(this.lnkSignUpHere_TextChanged);
            // 
            // chkRecordStream
            // 
            this.chkRecordStream.AutoSize = true;
            this.chkRecordStream.Location = new System.Drawing.Point(71, 296);
            this.chkRecordStream.Name = "chkRecordStream";
            this.chkRecordStream.Size = new System.Drawing.Size(171, 17);
            this.chkRecordStream.TabIndex = 4;
            this.chkRecordStream.Text = "Automatically record broadcast";
            this.chkRecordStream.UseVisualStyleBackColor = true;
            this.chkRecordStream.CheckedChanged += new System.EventHandler(this.chkRecordStream_CheckedChanged);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // grpVideoEncoding
            // 
            this.grpVideoEncoding.Controls.Add(this.pnlNFPS);
            this.grpVideoEncoding.Controls.Add(this.numMaxBitrate2);
            this.grpVideoEncoding.Controls.Add(this.lblVideoEncoding);
            this.grpVideoEncoding.Controls.Add(this.pnlNConfigure);
            this.grpVideoEncoding.Controls.Add(this.pnlNExtra);
            this.grpVideoEncoding.Controls.Add(this.pnlNBuffer);
            this.grpVideoEncoding.Controls.Add(this.pnlNResolution);
            this.grpVideoEncoding.Controls.Add(this.pnlNPreset);
            this.grpVideoEncoding.Controls.Add(this.pnlNMaxKeyint);
            this.grpVideoEncoding.Controls.Add(this.pnlNQuality);
            this.grpVideoEncoding.Controls.Add(this.pnlStrictCBR);
            this.grpVideoEncoding.Controls.Add(this.txtnumBitrate);
            this.grpVideoEncoding.Controls.Add(this.cboMode);
            this.grpVideoEncoding.Controls.Add(this.lblQMode);
            this.grpVideoEncoding.Controls.Add(this.numMaxBitrate);
            this.grpVideoEncoding.Controls.Add(this.lblNMaxBitrate);
            this.grpVideoEncoding.Controls.Add(this.lblNCodec);
            this.grpVideoEncoding.Controls.Add(this.cboCodec1);
            this.grpVideoEncoding.ForeColor = System.Drawing.Color.DarkGray;
            this.grpVideoEncoding.Location = new System.Drawing.Point(71, 113);
            this.grpVideoEncoding.Name = "grpVideoEncoding";
            this.grpVideoEncoding.Size = new System.Drawing.Size(519, 76);
            this.grpVideoEncoding.TabIndex = 1;
            this.grpVideoEncoding.TabStop = false;
            this.grpVideoEncoding.Text = "Video Encoding ";
            // 
            // pnlNFPS
            // 
            this.pnlNFPS.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlNFPS.Controls.Add(this.lblNVFPS);
            this.pnlNFPS.Controls.Add(this.lblNFPS);
            this.pnlNFPS.Location = new System.Drawing.Point(306, 42);
            this.pnlNFPS.Name = "pnlNFPS";
            this.pnlNFPS.Size = new System.Drawing.Size(57, 29);
            this.pnlNFPS.TabIndex = 48;
            // 
            // lblNVFPS
            // 
            this.lblNVFPS.AutoSize = true;
            this.lblNVFPS.ForeColor = System.Drawing.Color.White;
            this.lblNVFPS.Location = new System.Drawing.Point(0, 13);
            this.lblNVFPS.Name = "lblNVFPS";
            this.lblNVFPS.Size = new System.Drawing.Size(19, 13);
            this.lblNVFPS.TabIndex = 1;
            this.lblNVFPS.Text = "30";
            // 
            // lblNFPS
            // 
            this.lblNFPS.AutoSize = true;
            this.lblNFPS.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(118)))), ((int)(((byte)(118)))), ((int)(((byte)(118)))));
            this.lblNFPS.Location = new System.Drawing.Point(0, 1);
            this.lblNFPS.Name = "lblNFPS";
            this.lblNFPS.Size = new System.Drawing.Size(57, 13);
            this.lblNFPS.TabIndex = 0;
            this.lblNFPS.Text = "Video FPS";
            // 
            // numMaxBitrate2
            // 
            this.numMaxBitrate2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numMaxBitrate2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.numMaxBitrate2.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numMaxBitrate2.Location = new System.Drawing.Point(304, 19);
            this.numMaxBitrate2.Maximum = new decimal(new int[] {
            14000,
            0,
            0,
            0});
            this.numMaxBitrate2.Minimum2 = new decimal(new int[] {
            150,
            0,
            0,
            0});
            this.numMaxBitrate2.Name = "numMaxBitrate2";
            this.numMaxBitrate2.Size = new System.Drawing.Size(72, 20);
            this.numMaxBitrate2.TabIndex = 3;
            this.numMaxBitrate2.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numMaxBitrate2.BeforeUpdateEditText += new QuameLix.ControlLibrary.NumericUpDownEx.BeforeUpdateEditTextHandler(this.numMaxBitrate2_BeforeUpdateEditText);
            this.numMaxBitrate2.ValueChanged += new System.EventHandler(this.numMaxBitrate2_ValueChanged);
            this.numMaxBitrate2.Validated += new System.EventHandler(this.numMaxBitrate2_Validated);
            // 
            // lblVideoEncoding
            // 
            this.lblVideoEncoding.AutoSize = true;
            this.lblVideoEncoding.Location = new System.Drawing.Point(5, 1);
            this.lblVideoEncoding.Name = "lblVideoEncoding";
            this.lblVideoEncoding.Size = new System.Drawing.Size(82, 13);
            this.lblVideoEncoding.TabIndex = 47;
            this.lblVideoEncoding.Text = "Video Encoding";
            // 
            // pnlNConfigure
            // 
            this.pnlNConfigure.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlNConfigure.Controls.Add(this.pictureBox2);
            this.pnlNConfigure.Location = new System.Drawing.Point(493, 42);
            this.pnlNConfigure.Name = "pnlNConfigure";
            this.pnlNConfigure.Size = new System.Drawing.Size(23, 29);
            this.pnlNConfigure.TabIndex = 45;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox2.Image = global::BriviRa.Quamelix.AddinFramework.Properties.Resources.icon_settings;
            this.pictureBox2.Location = new System.Drawing.Point(0, 0);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(21, 27);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox2.TabIndex = 0;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.Click += new System.EventHandler(this.pictureBox2_Click);
            // 
            // pnlNExtra
            // 
            this.pnlNExtra.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlNExtra.Controls.Add(this.lblNVExtra);
            this.pnlNExtra.Controls.Add(this.lblNExtra);
            this.pnlNExtra.Location = new System.Drawing.Point(430, 42);
            this.pnlNExtra.Name = "pnlNExtra";
            this.pnlNExtra.Size = new System.Drawing.Size(64, 29);
            this.pnlNExtra.TabIndex = 44;
            // 
            // lblNVExtra
            // 
            this.lblNVExtra.AutoSize = true;
            this.lblNVExtra.ForeColor = System.Drawing.Color.White;
            this.lblNVExtra.Location = new System.Drawing.Point(0, 13);
            this.lblNVExtra.Name = "lblNVExtra";
            this.lblNVExtra.Size = new System.Drawing.Size(50, 13);
            this.lblNVExtra.TabIndex = 1;
            this.lblNVExtra.Text = "with data";
            // 
            // lblNExtra
            // 
            this.lblNExtra.AutoSize = true;
            this.lblNExtra.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(118)))), ((int)(((byte)(118)))), ((int)(((byte)(118)))));
            this.lblNExtra.Location = new System.Drawing.Point(0, 1);
            this.lblNExtra.Name = "lblNExtra";
            this.lblNExtra.Size = new System.Drawing.Size(64, 13);
            this.lblNExtra.TabIndex = 0;
            this.lblNExtra.Text = "Extra Param";
            // 
            // pnlNBuffer
            // 
            this.pnlNBuffer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlNBuffer.Controls.Add(this.lblNBuffer2);
            this.pnlNBuffer.Controls.Add(this.lblNVBuffer);
            this.pnlNBuffer.Controls.Add(this.lblNBuffer1);
            this.pnlNBuffer.Location = new System.Drawing.Point(241, 42);
            this.pnlNBuffer.Name = "pnlNBuffer";
            this.pnlNBuffer.Size = new System.Drawing.Size(65, 29);
            this.pnlNBuffer.TabIndex = 43;
            // 
            // lblNBuffer2
            // 
            this.lblNBuffer2.AutoSize = true;
            this.lblNBuffer2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(118)))), ((int)(((byte)(118)))), ((int)(((byte)(118)))));
            this.lblNBuffer2.Location = new System.Drawing.Point(0, 13);
            this.lblNBuffer2.Name = "lblNBuffer2";
            this.lblNBuffer2.Size = new System.Drawing.Size(30, 13);
            this.lblNBuffer2.TabIndex = 2;
            this.lblNBuffer2.Text = "(kbit)";
            // 
            // lblNVBuffer
            // 
            this.lblNVBuffer.AutoSize = true;
            this.lblNVBuffer.ForeColor = System.Drawing.Color.White;
            this.lblNVBuffer.Location = new System.Drawing.Point(26, 13);
            this.lblNVBuffer.Name = "lblNVBuffer";
            this.lblNVBuffer.Size = new System.Drawing.Size(37, 13);
            this.lblNVBuffer.TabIndex = 1;
            this.lblNVBuffer.Text = "88888";
            // 
            // lblNBuffer1
            // 
            this.lblNBuffer1.AutoSize = true;
            this.lblNBuffer1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(118)))), ((int)(((byte)(118)))), ((int)(((byte)(118)))));
            this.lblNBuffer1.Location = new System.Drawing.Point(0, 1);
            this.lblNBuffer1.Name = "lblNBuffer1";
            this.lblNBuffer1.Size = new System.Drawing.Size(59, 13);
            this.lblNBuffer1.TabIndex = 0;
            this.lblNBuffer1.Text = "VBV Buffer";
            // 
            // pnlNResolution
            // 
            this.pnlNResolution.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlNResolution.Controls.Add(this.lblNVResolution);
            this.pnlNResolution.Controls.Add(this.lblNResolution);
            this.pnlNResolution.Location = new System.Drawing.Point(363, 42);
            this.pnlNResolution.Name = "pnlNResolution";
            this.pnlNResolution.Size = new System.Drawing.Size(68, 29);
            this.pnlNResolution.TabIndex = 46;
            // 
            // lblNVResolution
            // 
            this.lblNVResolution.AutoSize = true;
            this.lblNVResolution.ForeColor = System.Drawing.Color.White;
            this.lblNVResolution.Location = new System.Drawing.Point(0, 13);
            this.lblNVResolution.Name = "lblNVResolution";
            this.lblNVResolution.Size = new System.Drawing.Size(66, 13);
            this.lblNVResolution.TabIndex = 1;
            this.lblNVResolution.Text = "1920 x 1080";
            // 
            // lblNResolution
            // 
            this.lblNResolution.AutoSize = true;
            this.lblNResolution.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(118)))), ((int)(((byte)(118)))), ((int)(((byte)(118)))));
            this.lblNResolution.Location = new System.Drawing.Point(0, 1);
            this.lblNResolution.Name = "lblNResolution";
            this.lblNResolution.Size = new System.Drawing.Size(57, 13);
            this.lblNResolution.TabIndex = 0;
            this.lblNResolution.Text = "Video Size";
            // 
            // pnlNPreset
            // 
            this.pnlNPreset.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlNPreset.Controls.Add(this.lblNVPreset);
            this.pnlNPreset.Controls.Add(this.lblNPreset);
            this.pnlNPreset.Location = new System.Drawing.Point(190, 42);
            this.pnlNPreset.Name = "pnlNPreset";
            this.pnlNPreset.Size = new System.Drawing.Size(52, 29);
            this.pnlNPreset.TabIndex = 42;
            // 
            // lblNVPreset
            // 
            this.lblNVPreset.AutoSize = true;
            this.lblNVPreset.ForeColor = System.Drawing.Color.White;
            this.lblNVPreset.Location = new System.Drawing.Point(1, 13);
            this.lblNVPreset.Name = "lblNVPreset";
            this.lblNVPreset.Size = new System.Drawing.Size(44, 13);
            this.lblNVPreset.TabIndex = 1;
            this.lblNVPreset.Text = "";
            // 
            // lblNPreset
            // 
            this.lblNPreset.AutoSize = true;
            this.lblNPreset.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(118)))), ((int)(((byte)(118)))), ((int)(((byte)(118)))));
            this.lblNPreset.Location = new System.Drawing.Point(0, 1);
            this.lblNPreset.Name = "lblNPreset";
            this.lblNPreset.Size = new System.Drawing.Size(37, 13);
            this.lblNPreset.TabIndex = 0;
            this.lblNPreset.Text = "Preset";
            // 
            // pnlNMaxKeyint
            // 
            this.pnlNMaxKeyint.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlNMaxKeyint.Controls.Add(this.lblNMaxKeyint2);
            this.pnlNMaxKeyint.Controls.Add(this.lblNVKeyint);
            this.pnlNMaxKeyint.Controls.Add(this.lblNMaxKeyint1);
            this.pnlNMaxKeyint.Location = new System.Drawing.Point(101, 42);
            this.pnlNMaxKeyint.Name = "pnlNMaxKeyint";
            this.pnlNMaxKeyint.Size = new System.Drawing.Size(90, 29);
            this.pnlNMaxKeyint.TabIndex = 41;
            // 
            // lblNMaxKeyint2
            // 
            this.lblNMaxKeyint2.AutoSize = true;
            this.lblNMaxKeyint2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(118)))), ((int)(((byte)(118)))), ((int)(((byte)(118)))));
            this.lblNMaxKeyint2.Location = new System.Drawing.Point(0, 13);
            this.lblNMaxKeyint2.Name = "lblNMaxKeyint2";
            this.lblNMaxKeyint2.Size = new System.Drawing.Size(35, 13);
            this.lblNMaxKeyint2.TabIndex = 2;
            this.lblNMaxKeyint2.Text = "(secs)";
            // 
            // lblNVKeyint
            // 
            this.lblNVKeyint.AutoSize = true;
            this.lblNVKeyint.ForeColor = System.Drawing.Color.White;
            this.lblNVKeyint.Location = new System.Drawing.Point(32, 13);
            this.lblNVKeyint.Name = "lblNVKeyint";
            this.lblNVKeyint.Size = new System.Drawing.Size(19, 13);
            this.lblNVKeyint.TabIndex = 1;
            this.lblNVKeyint.Text = "10";
            // 
            // lblNMaxKeyint1
            // 
            this.lblNMaxKeyint1.AutoSize = true;
            this.lblNMaxKeyint1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(118)))), ((int)(((byte)(118)))), ((int)(((byte)(118)))));
            this.lblNMaxKeyint1.Location = new System.Drawing.Point(0, 1);
            this.lblNMaxKeyint1.Name = "lblNMaxKeyint1";
            this.lblNMaxKeyint1.Size = new System.Drawing.Size(56, 13);
            this.lblNMaxKeyint1.TabIndex = 0;
            this.lblNMaxKeyint1.Text = "Keyframes";
            // 
            // pnlNQuality
            // 
            this.pnlNQuality.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlNQuality.Controls.Add(this.lblNVQuality);
            this.pnlNQuality.Controls.Add(this.lblNQuality);
            this.pnlNQuality.Location = new System.Drawing.Point(61, 42);
            this.pnlNQuality.Name = "pnlNQuality";
            this.pnlNQuality.Size = new System.Drawing.Size(41, 29);
            this.pnlNQuality.TabIndex = 40;
            // 
            // lblNVQuality
            // 
            this.lblNVQuality.AutoSize = true;
            this.lblNVQuality.ForeColor = System.Drawing.Color.White;
            this.lblNVQuality.Location = new System.Drawing.Point(0, 13);
            this.lblNVQuality.Name = "lblNVQuality";
            this.lblNVQuality.Size = new System.Drawing.Size(19, 13);
            this.lblNVQuality.TabIndex = 1;
            this.lblNVQuality.Text = "10";
            // 
            // lblNQuality
            // 
            this.lblNQuality.AutoSize = true;
            this.lblNQuality.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(118)))), ((int)(((byte)(118)))), ((int)(((byte)(118)))));
            this.lblNQuality.Location = new System.Drawing.Point(0, 1);
            this.lblNQuality.Name = "lblNQuality";
            this.lblNQuality.Size = new System.Drawing.Size(39, 13);
            this.lblNQuality.TabIndex = 0;
            this.lblNQuality.Text = "Quality";
            // 
            // pnlStrictCBR
            // 
            this.pnlStrictCBR.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlStrictCBR.Controls.Add(this.lblVAdaptiveCBR);
            this.pnlStrictCBR.Controls.Add(this.lblVStrictCBR);
            this.pnlStrictCBR.Controls.Add(this.lblStrictCBR);
            this.pnlStrictCBR.Location = new System.Drawing.Point(5, 42);
            this.pnlStrictCBR.Name = "pnlStrictCBR";
            this.pnlStrictCBR.Size = new System.Drawing.Size(57, 29);
            this.pnlStrictCBR.TabIndex = 39;
            // 
            // lblVAdaptiveCBR
            // 
            this.lblVAdaptiveCBR.AutoSize = true;
            this.lblVAdaptiveCBR.BackColor = System.Drawing.Color.Transparent;
            this.lblVAdaptiveCBR.ForeColor = System.Drawing.Color.White;
            this.lblVAdaptiveCBR.Location = new System.Drawing.Point(20, 13);
            this.lblVAdaptiveCBR.Name = "lblVAdaptiveCBR";
            this.lblVAdaptiveCBR.Size = new System.Drawing.Size(31, 13);
            this.lblVAdaptiveCBR.TabIndex = 2;
            this.lblVAdaptiveCBR.Text = "/ ON";
            // 
            // lblVStrictCBR
            // 
            this.lblVStrictCBR.AutoSize = true;
            this.lblVStrictCBR.ForeColor = System.Drawing.Color.White;
            this.lblVStrictCBR.Location = new System.Drawing.Point(1, 13);
            this.lblVStrictCBR.Name = "lblVStrictCBR";
            this.lblVStrictCBR.Size = new System.Drawing.Size(23, 13);
            this.lblVStrictCBR.TabIndex = 1;
            this.lblVStrictCBR.Text = "ON";
            // 
            // lblStrictCBR
            // 
            this.lblStrictCBR.AutoSize = true;
            this.lblStrictCBR.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(118)))), ((int)(((byte)(118)))), ((int)(((byte)(118)))));
            this.lblStrictCBR.Location = new System.Drawing.Point(0, 1);
            this.lblStrictCBR.Name = "lblStrictCBR";
            this.lblStrictCBR.Size = new System.Drawing.Size(56, 13);
            this.lblStrictCBR.TabIndex = 0;
            this.lblStrictCBR.Text = "Strict CBR";
            // 
            // txtnumBitrate
            // 
            this.txtnumBitrate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtnumBitrate.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtnumBitrate.Location = new System.Drawing.Point(307, 22);
            this.txtnumBitrate.Name = "txtnumBitrate";
            this.txtnumBitrate.Size = new System.Drawing.Size(39, 13);
            this.txtnumBitrate.TabIndex = 37;
            this.txtnumBitrate.Text = "Default";
            this.txtnumBitrate.Visible = false;
            this.txtnumBitrate.Enter += new System.EventHandler(this.cboCodec_Leave);
            // 
            // cboMode
            // 
            this.cboMode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cboMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMode.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboMode.FormattingEnabled = true;
            this.cboMode.Items.AddRange(new object[] {
            "CBR",
            "VBR"});
            this.cboMode.Location = new System.Drawing.Point(427, 19);
            this.cboMode.Name = "cboMode";
            this.cboMode.Size = new System.Drawing.Size(88, 21);
            this.cboMode.TabIndex = 4;
            this.cboMode.SelectedIndexChanged += new System.EventHandler(this.cboMode_SelectedIndexChanged);
            // 
            // lblQMode
            // 
            this.lblQMode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblQMode.BackColor = System.Drawing.Color.Black;
            this.lblQMode.ForeColor = System.Drawing.Color.White;
            this.lblQMode.Location = new System.Drawing.Point(379, 19);
            this.lblQMode.Name = "lblQMode";
            this.lblQMode.Size = new System.Drawing.Size(48, 21);
            this.lblQMode.TabIndex = 28;
            this.lblQMode.Text = "Mode";
            this.lblQMode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // numMaxBitrate
            // 
            this.numMaxBitrate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numMaxBitrate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.numMaxBitrate.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numMaxBitrate.Location = new System.Drawing.Point(304, 19);
            this.numMaxBitrate.Maximum = new decimal(new int[] {
            14000,
            0,
            0,
            0});
            this.numMaxBitrate.Name = "numMaxBitrate";
            this.numMaxBitrate.Size = new System.Drawing.Size(72, 20);
            this.numMaxBitrate.TabIndex = 3;
            this.numMaxBitrate.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numMaxBitrate.ValueChanged += new System.EventHandler(this.numMaxBitrate_ValueChanged);
            this.numMaxBitrate.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numMaxBitrate_KeyUp);
            // 
            // lblNMaxBitrate
            // 
            this.lblNMaxBitrate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNMaxBitrate.BackColor = System.Drawing.Color.Black;
            this.lblNMaxBitrate.ForeColor = System.Drawing.Color.White;
            this.lblNMaxBitrate.Location = new System.Drawing.Point(213, 19);
            this.lblNMaxBitrate.Name = "lblNMaxBitrate";
            this.lblNMaxBitrate.Size = new System.Drawing.Size(95, 21);
            this.lblNMaxBitrate.TabIndex = 2;
            this.lblNMaxBitrate.Text = "Bitrate (kbps)";
            this.lblNMaxBitrate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblNCodec
            // 
            this.lblNCodec.BackColor = System.Drawing.Color.Black;
            this.lblNCodec.ForeColor = System.Drawing.Color.White;
            this.lblNCodec.Location = new System.Drawing.Point(5, 19);
            this.lblNCodec.Name = "lblNCodec";
            this.lblNCodec.Size = new System.Drawing.Size(48, 21);
            this.lblNCodec.TabIndex = 0;
            this.lblNCodec.Text = "Codec";
            this.lblNCodec.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cboCodec1
            // 
            this.cboCodec1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboCodec1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCodec1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboCodec1.FormattingEnabled = true;
            this.cboCodec1.Location = new System.Drawing.Point(53, 19);
            this.cboCodec1.Name = "cboCodec1";
            this.cboCodec1.Size = new System.Drawing.Size(157, 21);
            this.cboCodec1.TabIndex = 1;
            this.cboCodec1.SelectedIndexChanged += new System.EventHandler(this.cboCodec_SelectedIndexChanged);
            this.cboCodec1.Leave += new System.EventHandler(this.cboCodec_Leave);
            // 
            // grpAudioEncoding
            // 
            this.grpAudioEncoding.Controls.Add(this.lblAudioEncoding);
            this.grpAudioEncoding.Controls.Add(this.cboAudioCodec);
            this.grpAudioEncoding.Controls.Add(this.lblNACodec);
            this.grpAudioEncoding.Controls.Add(this.cboAudioBitrate);
            this.grpAudioEncoding.Controls.Add(this.cboAudioFormat);
            this.grpAudioEncoding.Controls.Add(this.lblNAudioBitrate);
            this.grpAudioEncoding.Controls.Add(this.lblNAudioFormat);
            this.grpAudioEncoding.ForeColor = System.Drawing.Color.DarkGray;
            this.grpAudioEncoding.Location = new System.Drawing.Point(71, 194);
            this.grpAudioEncoding.Name = "grpAudioEncoding";
            this.grpAudioEncoding.Size = new System.Drawing.Size(519, 45);
            this.grpAudioEncoding.TabIndex = 2;
            this.grpAudioEncoding.TabStop = false;
            this.grpAudioEncoding.Text = "Audio Encoding ";
            // 
            // lblAudioEncoding
            // 
            this.lblAudioEncoding.AutoSize = true;
            this.lblAudioEncoding.Location = new System.Drawing.Point(5, 1);
            this.lblAudioEncoding.Name = "lblAudioEncoding";
            this.lblAudioEncoding.Size = new System.Drawing.Size(82, 13);
            this.lblAudioEncoding.TabIndex = 48;
            this.lblAudioEncoding.Text = "Audio Encoding";
            // 
            // cboAudioCodec
            // 
            this.cboAudioCodec.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboAudioCodec.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAudioCodec.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboAudioCodec.FormattingEnabled = true;
            this.cboAudioCodec.IsDroppedDown = false;
            this.cboAudioCodec.Location = new System.Drawing.Point(53, 19);
            this.cboAudioCodec.Name = "cboAudioCodec";
            this.cboAudioCodec.Size = new System.Drawing.Size(146, 21);
            this.cboAudioCodec.TabIndex = 1;
            this.cboAudioCodec.BeforeDropdown += new QuameLix.ControlLibrary.ComboBoxEx2.BeforeDropdownEventHandler(this.cboAudioCodec_BeforeDropdown);
            this.cboAudioCodec.SelectedIndexChanged += new System.EventHandler(this.cboAudioCodec_SelectedIndexChanged);
            // 
            // lblNACodec
            // 
            this.lblNACodec.BackColor = System.Drawing.Color.Black;
            this.lblNACodec.ForeColor = System.Drawing.Color.White;
            this.lblNACodec.Location = new System.Drawing.Point(5, 19);
            this.lblNACodec.Name = "lblNACodec";
            this.lblNACodec.Size = new System.Drawing.Size(48, 21);
            this.lblNACodec.TabIndex = 0;
            this.lblNACodec.Text = "Codec";
            this.lblNACodec.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cboAudioBitrate
            // 
            this.cboAudioBitrate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cboAudioBitrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAudioBitrate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboAudioBitrate.FormattingEnabled = true;
            this.cboAudioBitrate.Location = new System.Drawing.Point(277, 19);
            this.cboAudioBitrate.Name = "cboAudioBitrate";
            this.cboAudioBitrate.Size = new System.Drawing.Size(74, 21);
            this.cboAudioBitrate.TabIndex = 3;
            this.cboAudioBitrate.SelectedIndexChanged += new System.EventHandler(this.cboAudioBitrate_SelectedIndexChanged);
            // 
            // cboAudioFormat
            // 
            this.cboAudioFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cboAudioFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAudioFormat.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboAudioFormat.FormattingEnabled = true;
            this.cboAudioFormat.Location = new System.Drawing.Point(402, 19);
            this.cboAudioFormat.Name = "cboAudioFormat";
            this.cboAudioFormat.Size = new System.Drawing.Size(113, 21);
            this.cboAudioFormat.TabIndex = 5;
            this.cboAudioFormat.SelectedIndexChanged += new System.EventHandler(this.cboAudioFormat_SelectedIndexChanged);
            // 
            // lblNAudioBitrate
            // 
            this.lblNAudioBitrate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNAudioBitrate.BackColor = System.Drawing.Color.Black;
            this.lblNAudioBitrate.ForeColor = System.Drawing.Color.White;
            this.lblNAudioBitrate.Location = new System.Drawing.Point(202, 19);
            this.lblNAudioBitrate.Name = "lblNAudioBitrate";
            this.lblNAudioBitrate.Size = new System.Drawing.Size(75, 21);
            this.lblNAudioBitrate.TabIndex = 2;
            this.lblNAudioBitrate.Text = "Bitrate (kbps)";
            this.lblNAudioBitrate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblNAudioFormat
            // 
            this.lblNAudioFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNAudioFormat.BackColor = System.Drawing.Color.Black;
            this.lblNAudioFormat.ForeColor = System.Drawing.Color.White;
            this.lblNAudioFormat.Location = new System.Drawing.Point(354, 19);
            this.lblNAudioFormat.Name = "lblNAudioFormat";
            this.lblNAudioFormat.Size = new System.Drawing.Size(48, 21);
            this.lblNAudioFormat.TabIndex = 4;
            this.lblNAudioFormat.Text = "Format";
            this.lblNAudioFormat.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlMainBorder
            // 
            this.pnlMainBorder.BackColor = System.Drawing.Color.Transparent;
            this.pnlMainBorder.Location = new System.Drawing.Point(68, 10);
            this.pnlMainBorder.Name = "pnlMainBorder";
            this.pnlMainBorder.Size = new System.Drawing.Size(525, 281);
            this.pnlMainBorder.TabIndex = 30;
            // 
            // lblVersion
            // 
            this.lblVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblVersion.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(169)))), ((int)(((byte)(169)))), ((int)(((byte)(169)))));
            this.lblVersion.Location = new System.Drawing.Point(481, 296);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(115, 13);
            this.lblVersion.TabIndex = 31;
            this.lblVersion.Text = "v. 1.0.0.0";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // chkStreamDelay
            // 
            this.chkStreamDelay.AutoSize = true;
            this.chkStreamDelay.Dock = System.Windows.Forms.DockStyle.Top;
            this.chkStreamDelay.Location = new System.Drawing.Point(3, 3);
            this.chkStreamDelay.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
            this.chkStreamDelay.Name = "chkStreamDelay";
            this.chkStreamDelay.Size = new System.Drawing.Size(125, 17);
            this.chkStreamDelay.TabIndex = 0;
            this.chkStreamDelay.Text = "Enable Stream Delay";
            this.chkStreamDelay.UseVisualStyleBackColor = true;
            this.chkStreamDelay.CheckedChanged += new System.EventHandler(this.chkStreamDelay_CheckedChanged);
            // 
            // flpStreamDelay
            // 
            this.flpStreamDelay.AutoSize = true;
            this.flpStreamDelay.BackColor = System.Drawing.Color.Transparent;
            this.flpStreamDelay.Controls.Add(this.chkStreamDelay);
            this.flpStreamDelay.Controls.Add(this.numStreamDelay);
            this.flpStreamDelay.Controls.Add(this.lblStreamDelay);
            this.flpStreamDelay.Location = new System.Drawing.Point(68, 337);
            this.flpStreamDelay.Name = "flpStreamDelay";
            this.flpStreamDelay.Size = new System.Drawing.Size(322, 23);
            this.flpStreamDelay.TabIndex = 6;
            // 
            // numStreamDelay
            // 
            this.numStreamDelay.Dock = System.Windows.Forms.DockStyle.Top;
            this.numStreamDelay.Location = new System.Drawing.Point(128, 0);
            this.numStreamDelay.Margin = new System.Windows.Forms.Padding(0);
            this.numStreamDelay.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numStreamDelay.Minimum2 = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.numStreamDelay.Name = "numStreamDelay";
            this.numStreamDelay.Size = new System.Drawing.Size(49, 20);
            this.numStreamDelay.TabIndex = 1;
            // 
            // lblStreamDelay
            // 
            this.lblStreamDelay.AutoSize = true;
            this.lblStreamDelay.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblStreamDelay.Location = new System.Drawing.Point(179, 3);
            this.lblStreamDelay.Margin = new System.Windows.Forms.Padding(2, 3, 0, 0);
            this.lblStreamDelay.Name = "lblStreamDelay";
            this.lblStreamDelay.Size = new System.Drawing.Size(47, 13);
            this.lblStreamDelay.TabIndex = 2;
            this.lblStreamDelay.Text = "seconds";
            // 
            // grpNetworkConnection
            // 
            this.grpNetworkConnection.Controls.Add(this.flpNetworkConnection);
            this.grpNetworkConnection.Controls.Add(this.cboAdapter);
            this.grpNetworkConnection.Controls.Add(this.lblAdapter);
            this.grpNetworkConnection.ForeColor = System.Drawing.Color.DarkGray;
            this.grpNetworkConnection.Location = new System.Drawing.Point(71, 242);
            this.grpNetworkConnection.Name = "grpNetworkConnection";
            this.grpNetworkConnection.Size = new System.Drawing.Size(519, 45);
            this.grpNetworkConnection.TabIndex = 3;
            this.grpNetworkConnection.TabStop = false;
            this.grpNetworkConnection.Text = "Network Connection";
            // 
            // flpNetworkConnection
            // 
            this.flpNetworkConnection.AutoSize = true;
            this.flpNetworkConnection.Controls.Add(this.lblNetworkConnection);
            this.flpNetworkConnection.Controls.Add(this.pbNetworkConnection);
            this.flpNetworkConnection.Location = new System.Drawing.Point(6, -2);
            this.flpNetworkConnection.Name = "flpNetworkConnection";
            this.flpNetworkConnection.Size = new System.Drawing.Size(122, 18);
            this.flpNetworkConnection.TabIndex = 49;
            // 
            // lblNetworkConnection
            // 
            this.lblNetworkConnection.AutoSize = true;
            this.lblNetworkConnection.Location = new System.Drawing.Point(0, 2);
            this.lblNetworkConnection.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.lblNetworkConnection.Name = "lblNetworkConnection";
            this.lblNetworkConnection.Size = new System.Drawing.Size(104, 13);
            this.lblNetworkConnection.TabIndex = 48;
            this.lblNetworkConnection.Text = "Network Connection";
            // 
            // pbNetworkConnection
            // 
            this.pbNetworkConnection.Image = global::BriviRa.Quamelix.AddinFramework.Properties.Resources.icon_questionmark;
            this.pbNetworkConnection.Location = new System.Drawing.Point(107, 3);
            this.pbNetworkConnection.Name = "pbNetworkConnection";
            this.pbNetworkConnection.Size = new System.Drawing.Size(12, 12);
            this.pbNetworkConnection.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbNetworkConnection.TabIndex = 44;
            this.pbNetworkConnection.TabStop = false;
            // 
            // cboAdapter
            // 
            this.cboAdapter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboAdapter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAdapter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboAdapter.FormattingEnabled = true;
            this.cboAdapter.IsDroppedDown = false;
            this.cboAdapter.Location = new System.Drawing.Point(65, 19);
            this.cboAdapter.Name = "cboAdapter";
            this.cboAdapter.Size = new System.Drawing.Size(450, 21);
            this.cboAdapter.TabIndex = 1;
            // 
            // lblAdapter
            // 
            this.lblAdapter.BackColor = System.Drawing.Color.Black;
            this.lblAdapter.ForeColor = System.Drawing.Color.White;
            this.lblAdapter.Location = new System.Drawing.Point(5, 19);
            this.lblAdapter.Name = "lblAdapter";
            this.lblAdapter.Size = new System.Drawing.Size(60, 21);
            this.lblAdapter.TabIndex = 0;
            this.lblAdapter.Text = "Adapter";
            this.lblAdapter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnDeleteChannel
            // 
            this.btnDeleteChannel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDeleteChannel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnDeleteChannel.ForeColor = System.Drawing.Color.White;
            this.btnDeleteChannel.Location = new System.Drawing.Point(70, 411);
            this.btnDeleteChannel.Name = "btnDeleteChannel";
            this.btnDeleteChannel.Size = new System.Drawing.Size(130, 23);
            this.btnDeleteChannel.TabIndex = 8;
            this.btnDeleteChannel.Text = "Remove this output";
            this.btnDeleteChannel.UseVisualStyleBackColor = false;
            this.btnDeleteChannel.Click += new System.EventHandler(this.btnDeleteChannel_Click);
            // 
            // flpMultitrack
            // 
            this.flpMultitrack.AutoSize = true;
            this.flpMultitrack.BackColor = System.Drawing.Color.Transparent;
            this.flpMultitrack.Controls.Add(this.chkMultitrack);
            this.flpMultitrack.Controls.Add(this.pbMultitrack);
            this.flpMultitrack.Location = new System.Drawing.Point(89, 318);
            this.flpMultitrack.Margin = new System.Windows.Forms.Padding(0);
            this.flpMultitrack.Name = "flpMultitrack";
            this.flpMultitrack.Size = new System.Drawing.Size(406, 20);
            this.flpMultitrack.TabIndex = 33;
            // 
            // chkMultitrack
            // 
            this.chkMultitrack.AutoSize = true;
            this.chkMultitrack.Dock = System.Windows.Forms.DockStyle.Top;
            this.chkMultitrack.Location = new System.Drawing.Point(0, 0);
            this.chkMultitrack.Margin = new System.Windows.Forms.Padding(0);
            this.chkMultitrack.Name = "chkMultitrack";
            this.chkMultitrack.Size = new System.Drawing.Size(307, 17);
            this.chkMultitrack.TabIndex = 47;
            this.chkMultitrack.Text = "Create multitrack recording of microphone and system audio";
            this.chkMultitrack.UseVisualStyleBackColor = true;
            // 
            // pbMultitrack
            // 
            this.pbMultitrack.Image = global::BriviRa.Quamelix.AddinFramework.Properties.Resources.icon_questionmark;
            this.pbMultitrack.Location = new System.Drawing.Point(307, 0);
            this.pbMultitrack.Margin = new System.Windows.Forms.Padding(0);
            this.pbMultitrack.Name = "pbMultitrack";
            this.pbMultitrack.Size = new System.Drawing.Size(12, 12);
            this.pbMultitrack.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbMultitrack.TabIndex = 46;
            this.pbMultitrack.TabStop = false;
            this.pbMultitrack.Click += new System.EventHandler(this.pbMultitrack_Click);
            // 
            // ChannelPropsForm1
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(607, 448);
            this.Controls.Add(this.btnDeleteChannel);
            this.Controls.Add(this.grpNetworkConnection);
            this.Controls.Add(this.flpStreamDelay);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.grpAudioEncoding);
            this.Controls.Add(this.grpVideoEncoding);
            this.Controls.Add(this.lnkSignUpHere);
            this.Controls.Add(this.chkRecordStream);
            this.Controls.Add(this.grpChannel);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.pnlMainBorder);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.flpMultitrack);
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::BriviRa.Quamelix.AddinFramework.Properties.Resources.broadcaster_signed_in;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "ChannelPropsForm1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Stream Properties";
            this.grpChannel.ResumeLayout(false);
            this.grpChannel.PerformLayout();
            this.pnlBwTest.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.grpVideoEncoding.ResumeLayout(false);
            this.grpVideoEncoding.PerformLayout();
            this.pnlNFPS.ResumeLayout(false);
            this.pnlNFPS.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate2)).EndInit();
            this.pnlNConfigure.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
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
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate)).EndInit();
            this.grpAudioEncoding.ResumeLayout(false);
            this.grpAudioEncoding.PerformLayout();
            this.flpStreamDelay.ResumeLayout(false);
            this.flpStreamDelay.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numStreamDelay)).EndInit();
            this.grpNetworkConnection.ResumeLayout(false);
            this.grpNetworkConnection.PerformLayout();
            this.flpNetworkConnection.ResumeLayout(false);
            this.flpNetworkConnection.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbNetworkConnection)).EndInit();
            this.flpMultitrack.ResumeLayout(false);
            this.flpMultitrack.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbMultitrack)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Owns the tooltip and is disposed in Dispose when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        protected GroupBox grpChannel;
        protected CheckBox chkRecordStream;
        protected Button btnCancel;
        protected Button btnOK;
        protected Label lblStreamChannel;
        protected BorderlessTextField txtUsername;
        protected Label lblLiveUsername;
        protected BorderlessTextField txtPassword;
        protected Label lblLivePassword;
        protected ComboBox cboStreamChannel;
        protected GroupBox grpVideoEncoding;
        protected GroupBox grpAudioEncoding;
        protected ToolTip toolTip1;
        protected PictureBox pictureBox1;
        protected LinkLabel lnkSignUpHere;
        protected Panel pnlBwTest;
        protected Label lblTestBW;
        protected TextBox txtnumBitrate;
        protected ComboBox cboMode;
        protected Label lblQMode;
        protected Label lblNMaxBitrate;
        protected Label lblNCodec;
        protected ComboBoxEx2 cboAudioCodec;
        protected Label lblNACodec;
        protected ComboBox cboAudioBitrate;
        protected ComboBox cboAudioFormat;
        protected Label lblNAudioBitrate;
        protected Label lblNAudioFormat;
        protected Panel pnlMainBorder;
        /// <summary>
        /// After OnLoad this field refers to numMaxBitrate2, and the control first created here is
        /// no longer used.
        /// </summary>
        protected NumericUpDown numMaxBitrate;
        protected Label lblNVQuality;
        protected Label lblVStrictCBR;
        protected Panel pnlNConfigure;
        protected Panel pnlNExtra;
        protected Panel pnlNBuffer;
        protected Panel pnlNResolution;
        protected Panel pnlNPreset;
        protected Panel pnlNMaxKeyint;
        protected Panel pnlNQuality;
        protected Panel pnlStrictCBR;
        protected PictureBox pictureBox2;
        protected Label lblVideoEncoding;
        protected Label lblChannel;
        protected Label lblAudioEncoding;
        protected Label lblVersion;
        /// <summary>
        /// The extended bitrate box used at run time. Its Minimum2 and AutoInput members set the
        /// lower bound and the NotSet display.
        /// </summary>
        protected NumericUpDownEx2 numMaxBitrate2;
        protected Label lblNVExtra;
        protected Label lblNExtra;
        protected Label lblNBuffer2;
        protected Label lblNVBuffer;
        protected Label lblNBuffer1;
        protected Label lblNVResolution;
        protected Label lblNResolution;
        protected Label lblNVPreset;
        protected Label lblNPreset;
        protected Label lblNMaxKeyint2;
        protected Label lblNVKeyint;
        protected Label lblNMaxKeyint1;
        protected Label lblNQuality;
        protected Label lblStrictCBR;
        protected ComboBox cboCodec1;
        protected CheckBox chkStreamDelay;
        protected FlowLayoutPanelEx flpStreamDelay;
        protected Label lblStreamDelay;
        protected NumericUpDownEx2 numStreamDelay;
        protected Panel pnlNFPS;
        protected Label lblNVFPS;
        protected Label lblNFPS;
        protected Label lblVAdaptiveCBR;
        protected GroupBox grpNetworkConnection;
        protected ComboBoxEx2 cboAdapter;
        protected Label lblAdapter;
        protected Button btnDeleteChannel;
        public PictureBox pbNetworkConnection;
        private Label lblNetworkConnection;
        protected FlowLayoutPanel flpNetworkConnection;
        protected FlowLayoutPanelEx flpMultitrack;
        protected CheckBox chkMultitrack;
        public PictureBox pbMultitrack;
    }
}
