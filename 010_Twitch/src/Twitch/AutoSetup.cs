/*
 * Runs a two-page setup wizard for a streaming channel. Page 0 requires an authorized account,
 * then checks it against the service's channel list and an RTMP check. Page 1 runs a bandwidth
 * test, shows its progress in an embedded HTML speed bar, and fills a resolution table with marks
 * for whether the upload rate and the hardware score support each resolution. Next and Back move
 * _activePage and record the page being left in _previousPage; when Next cannot move past the last
 * page, ShowPage calls Finish. Finish offers to change the mixer frame rate and resolution, writes
 * bitrate, buffer and codec defaults into Channel, and closes with OK. Closing without OK rolls
 * the auth helper back to the snapshot taken in OnLoad.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BriviRa.Quamelix.AddIn;
using BriviRa.Quamelix.AddinFramework;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.Extensions;
using CommonUtils = QuameLix.ControlLibrary.Utils;

namespace Twitch
{
    /// <summary>
    /// Implements ITwitchChannelProps, so callers can read Caption and Skipped after the dialog
    /// closes.
    /// </summary>
    public class AutoSetup : AutoSetupChannel, ITwitchChannelProps
    {
        /// <summary>
        /// Lowest value _dataRate may take after the allowance is subtracted: a suggested rate of
        /// 250 gives 150, which is raised to 200.
        /// </summary>
        private const int MinimumMaxrate = 200;
        private const short TipDuration = 4000;

        /// <summary>
        /// Names given to LinkLabel links; rtb_LinkClicked builds the tooltip resource key from
        /// "linktip_" plus this name and switches on it.
        /// </summary>
        private const string IngestLinkName = "ingest";
        private const string DataRateLinkName = "datarate";
        private const string UploadLinkName = "upload";
        private const string HwLinkName = "hardware";

        /// <summary>
        /// Column positions in lvwResolutions, in the order the designer adds colResolution,
        /// colReqUpload and colComputerHw.
        /// </summary>
        private const short ResColIdx = 0;
        private const short UploadColIdx = 1;
        private const short HwColIdx = 2;

        /// <summary>
        /// Subtracted from the tester's suggested rate before it becomes _dataRate, so 3500 becomes
        /// 3400.
        /// </summary>
        private const short MaxrateAllowance = 100;

        /// <summary>
        /// Returned by ServiceId and used, as text, in the key under which btnAuth_Click stores
        /// serialized service profiles with the host.
        /// </summary>
        static readonly Guid _serviceId = new Guid("13C9F3DF-B6B1-4fde-8B0B-371D686E85BC");
        public static readonly string ServiceName = frmTwitchProps.ServiceName;
        public static readonly string MenuName = frmTwitchProps.MenuName;

        /// <summary>
        /// Names set on the upload and hardware subitems in UpdateResolutionList, recording whether
        /// each cell got a check or an X.
        /// </summary>
        private const string UploadChkKey = "up_chk";
        private const string UploadUnchkKey = "up_unchk";

        private const string HwChkKey = "hw_hk";
        private const string HwUnchkKey = "hw_unchk";

        /// <summary>
        /// _activePage is the page shown (0 for credentials, 1 for data rate), _lastPage is the
        /// final page index, and _previousPage is the page active before the last Next or Back;
        /// when active equals previous, the press did not change pages.
        /// </summary>
        private int _activePage;
        private int _lastPage;
        private int _previousPage;
        /// <summary>
        /// Spot where both panels are placed when shown, taken from pnlStart in OnLoad so the two
        /// pages occupy the same place.
        /// </summary>
        private Point _pageLocation;

        /// <summary>
        /// _dataRate holds the tested rate after the allowance and floor. _newMixerRes and
        /// _newMixerPixels hold the last row that passed both checks in UpdateResolutionList, and
        /// Finish later overwrites _newMixerRes with the selected row.
        /// </summary>
        private int _dataRate;
        private Resolution _newMixerRes = null;
        private int _newMixerPixels;

        /// <summary>
        /// Frame rate read from the host in OnLoad; stays 0 when the host returns empty or
        /// unparsable text, which makes Finish propose the 30 fps change.
        /// </summary>
        private decimal _mixerFps;

        /// <summary>
        /// First and last entries of DefaultResolutions: the first is Finish's fallback when
        /// nothing is selected, and both appear in tooltip text.
        /// </summary>
        Resolution _minRes;
        Resolution _maxRes;

        /// <summary>
        /// Backgrounds for selected and hovered rows and the header border colour, used by the
        /// owner-draw handlers.
        /// </summary>
        Color _selColor = Color.FromArgb(49, 49, 49);
        Color _hovColor = Color.FromArgb(32, 32, 32);
        Color _lvBorderColor = Color.FromArgb(100, 100, 100);

        /// <summary>
        /// Authorization helper, shared with the base class through _oAuth; created in the
        /// constructor when none is passed and released in Dispose.
        /// </summary>
        private OAuthTwitch oauth = null;

        /// <summary>
        /// Delegates with null, so the main constructor creates a new OAuthTwitch bound to this
        /// form.
        /// </summary>
        public AutoSetup() : this(null) { }
        private bool _bwTestDone;
        /// <summary>
        /// Row index under the mouse; set to -1 when the mouse leaves the list.
        /// </summary>
        private int _hovIndex; // listview
        /// <summary>
        /// Index of the recommended row, which is drawn with an icon, or -1 when no row passed both
        /// checks.
        /// </summary>
        private int _maxResIndex;
        /// <summary>
        /// Kept so OnClosing and a cancelled test can stop the running bandwidth test.
        /// </summary>
        private BandwidthTester _bwt;
        /// <summary>
        /// Multiplier applied to a third of the list width when the constructor sizes the columns.
        /// </summary>
        private double ColumnWidthFactor = 1.01;
        /// <summary>
        /// Set once the speed-bar page has finished loading, so later tests reset that page instead
        /// of reloading it.
        /// </summary>
        bool _cefDocLoaded;

        private System.ComponentModel.IContainer components = null;
        private Button btnBack;
        private Button btnNext;
        private Button btnCancel;
        private Panel pnlDataRate;
        private Panel pnlStart;
        private Label lblHint0;
        private PictureBox pictureBox1;
        private Label lblHint1;
        private Label lblUsername;
        private BorderlessTextField txtUsername;
        private Label lblPassword;
        private BorderlessTextField txtPassword;
        private CheckBox neverShowAgain;
        private Button btnSkipWizard;
        private Label lblAutoBitrateResult;
        private ListViewEx lvwResolutions;
        private ColumnHeader colResolution;
        private ColumnHeader colReqUpload;
        private ColumnHeader colComputerHw;
        private Button btnRedoTest;
        private Label lblLegendText;
        private Panel pnlCreds;
        private Label lblHint01;
        private ImageList imageList1;
        private ToolTip toolTip1;
        private LinkLabel lnkAutoBitrateResult;
        private LinkLabel lnkAutoIngestResult;
        private LinkLabel lnkTip;
        private LinkLabel lnkLogs;
        private PictureBox picLegendColor;
        private CefControl cefControl;
        private Label lblUsername2;
        private LinkLabelEx lblUsernameHint;
        private Panel pnlIngest;

        public AutoSetup(OAuthTwitch oAuthTwitch)
        {
            // Controls are created first; in design mode everything after this is skipped, so no
            // auth helper is made and no resizing happens.
            this.InitializeComponent();
            if (DesignMode) return;

            // The base field and the local field point at the same helper.
            this._oAuth = oauth = oAuthTwitch ?? new OAuthTwitch(this);

            // Sized to fit the start panel plus one 24-unit row per default resolution, scaled for
            // DPI. At 100% DPI, with pnlStart ending at 547,323 and seven resolutions, this gives
            // 560 by 323 + 173 = 496.
            this.Size = new Size((int) (pnlStart.Right + 13 * CommonUtils.DpiScaleX), (int) (this.pnlStart.Bottom + (5 + 24 * DefaultResolutions.Count) * CommonUtils.DpiScaleY));

            // Above 100% DPI the four bottom buttons are placed 48 scaled units above the bottom
            // edge plus their own height; at 150% that gap is 72 pixels.
            if (CommonUtils.DpiScaleY > 1)
            {
                var adj = 48 * CommonUtils.DpiScaleY;

                btnSkipWizard.Top = (int)(Height - this.btnSkipWizard.Height - adj);
                btnCancel.Top = (int)(Height - this.btnCancel.Height - adj);
                btnBack.Top = (int)(Height - this.btnBack.Height - adj);
                btnNext.Top = (int)(Height - this.btnNext.Height - adj);
            }

            // Each column gets a third of the list width, rounded up and enlarged by
            // ColumnWidthFactor: a 442-wide list gives ceil(147.33) = 148, times 1.01 = 149.48,
            // truncated to 149.
            var w = (int) (Math.Ceiling((lvwResolutions.Width/3f)) * ColumnWidthFactor);
            lvwResolutions.Columns[0].Width = lvwResolutions.Columns[1].Width = lvwResolutions.Columns[2].Width = w;
        }

        protected override void OnLoad(EventArgs e)
        {
            if (DesignMode) return;
            // ChannelDefaults2 is handed to the auth helper before base.OnLoad runs.
            oauth.ChannelDefaults = this.ChannelDefaults2;
            base.OnLoad(e);

            // For Startup and New, the intro label is hidden and the hint and credentials panel
            // move up by the gap it leaves; with designer positions that gap is 48 - 10 = 38.
            if (this.Mode == Modes.Startup || this.Mode == Modes.New)
            {
                this.lblHint0.Hide();

                int adjust = this.lblHint01.Top - this.lblHint0.Top;
                this.lblHint01.Top -= adjust;
                this.pnlCreds.Top -= adjust;

                this.neverShowAgain.Hide();
            }

            // In Startup mode Skip wizard replaces Cancel, and Next and Back slide right by the
            // distance from Next to Cancel (491 - 417 = 74 with designer positions), so Next takes
            // Cancel's spot.
            if (this.Mode == Modes.Startup)
            {
                this.btnSkipWizard.Show();
                this.btnCancel.Hide();
                int adjust = this.btnCancel.Left - this.btnNext.Left;

                this.btnNext.Left += adjust;
                this.btnBack.Left += adjust;
            }

            if (this.Mode == Modes.New || this.Mode == Modes.ManualSetup)
            {
                this.btnSkipWizard.Hide();
                this.btnCancel.Show();
            }

            this.ApplyTheme();
            this.Refresh();

            // Starts on page 0 with previous set to int.MinValue, so the first UpdateButtons and
            // ShowPage calls see a page change.
            this._lastPage = 1;
            this._activePage = 0;
            this._previousPage = int.MinValue;
            this._pageLocation = this.pnlStart.Location;

            // The host's frame rate is parsed with the invariant culture, so a value such as 29.97
            // reads the same under any locale.
            var mixerFpsStr = Convert.ToString(this.Host.CallFunction2("getframerate"));
            if (!string.IsNullOrEmpty(mixerFpsStr))
            {
                decimal.TryParse(mixerFpsStr, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out this._mixerFps);
            }

            this._minRes = DefaultResolutions[0];
            this._maxRes = DefaultResolutions[DefaultResolutions.Count - 1];

            this.UpdateButtons();
            this.ShowPage();

            // For Startup and New, the stored token and channels are loaded and a saved channel
            // username is pushed into the field and the helper; when already authorized, the hint
            // shows the username with switch and deauthorize links.
            if (this.Mode == Modes.Startup || this.Mode == Modes.New)
            {
                this.oauth.LoadToken();
                this.oauth.GetChannels();

                if (!string.IsNullOrEmpty(this.Channel.Username))
                {
                    this.txtUsername.Text = oauth.Username = this.Channel.Username;
                }

                if (oauth.IsAuthorized && !string.IsNullOrEmpty(oauth.Username))
                {
                    this.lblUsernameHint.RawText = string.Format("{0} - <a name='switchAccount'>{1}</a> | <a name='deauthorize'>{2}</a>", 
                        oauth.Username, GetLocalizedText("lblSwitchAccount", Properties.Resources.lblSwitchAccount),
                        GetLocalizedText("lblDeauthorize", Properties.Resources.lblDeauthorize));
                }
            }

            // Snapshot of the auth values taken after loading; OnClosing restores it when the
            // wizard ends without OK.
            oauth.CloneAuthValues();

            Refresh();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Raises the form to the top of the Z order on every activation, leaving its size and
            // position unchanged.
            WinApi.SetWindowPos(this.Handle, WinApi.HWND_TOP, 0, 0, 0, 0, 0x0043u /* SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW */);
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // The page being left becomes _previousPage. Going back from page 0 gives -1, which is
            // clamped to 0, so active equals previous and UpdateButtons and ShowPage do nothing.
            this._previousPage = this._activePage--;

            if (this._activePage < 0)
            {
                this._activePage = 0;
            }

            this.UpdateButtons();
            this.ShowPage();
        }

        private void ShowPage()
        {
            // Active equal to previous means Next or Back could not move. On the last page this is
            // a Next press (previous 1, active 2 clamped to 1), which finishes the wizard; on page
            // 0 it is a Back press, which is ignored.
            if (this._activePage == this._previousPage)
            {
                if (this._activePage == this._lastPage)
                {
                    this.Finish();
                }

                return;
            }

            switch (this._activePage)
            {
                case 0:
                    this.pnlStart.Location = this._pageLocation;
                    this.pnlStart.Show();
                    this.BringToFront(this.pnlStart);
                    // Focus goes to the first empty credential field; when both are filled it
                    // stays on the username field.
                    this.txtUsername.Focus();

                    // The opt-out box shows only in ManualSetup, and Skip wizard only in Startup.
                    this.neverShowAgain.Visible = this.Mode == Modes.ManualSetup;
                    this.btnSkipWizard.Visible = this.Mode == Modes.Startup;

                    if (this.txtUsername.Text.Trim().Length == 0)
                    {
                        this.txtUsername.Focus();
                    }
                    else if (this.txtPassword.Text.Trim().Length == 0)
                    {
                        this.txtPassword.Focus();
                    }

                    this.pnlDataRate.Hide();
                    break;
                case 1:
                    this.pnlStart.Hide();
                    this.neverShowAgain.Hide();

                    this.pnlDataRate.Location = this._pageLocation;
                    this.pnlDataRate.Show();
                    this.BringToFront(this.pnlDataRate);

                    // Entering page 1 always starts a new bandwidth test and relabels Next as
                    // Finish.
                    this.TestBw();
                    this.btnNext.Text = this.GetLocalizedText("btnFinish", Properties.Resources.btnFinish);
                    break;
                default: 
                    break;
            }
        }

        /// <summary>
        /// Keeps the navigation buttons and the opt-out box above whichever panel was just raised,
        /// since both panels share one location.
        /// </summary>
        private void BringToFront(Control control)
        {
            control.BringToFront();
            this.neverShowAgain.BringToFront();
            this.btnSkipWizard.BringToFront();
            this.btnBack.BringToFront();
            this.btnNext.BringToFront();
            this.btnCancel.BringToFront();
        }

        void TestBw()
        {
            // The first test loads the speed-bar page into the browser control and resets it in
            // OnCefLoadEnd; later tests call the reset directly on the loaded page.
            if (_cefDocLoaded)
            {
                OnCefLoadEnd(null, null);
            }
            else
            {
                this.cefControl.ApplyCefBackColor = true;
                this.cefControl.LoadEnd = OnCefLoadEnd;
                // The browser is sized 400 by 70 scaled units and centred horizontally in the
                // ingest panel.
                this.cefControl.ClientSize = new Size((int)(400 * CommonUtils.DpiScaleX), (int)(70 * CommonUtils.DpiScaleY));
                this.cefControl.Left = (pnlIngest.Width - cefControl.Width) / 2;
                this.cefControl.Url = this.cefControl.DoResourceFileCheck(GetType().Assembly, null, "speed-bar.html");
            }

            // Unless the enhbroadcast RTMP setting is "1", any preferred ingest URL is cleared and
            // the ingest line shows its pre-test text.
            if (this.Channel.GetRtmpConfig("enhbroadcast") != "1")
            {
                this.Channel.PreferredRtmpUrl = "";
                this.lnkAutoIngestResult.Text = this.GetLocalizedText("rtbAutoIngestResult0");
            }

            // Result widgets from a previous run are cleared and hidden, so only the progress
            // panel shows while the test runs.
            this.lnkAutoIngestResult.Links.Clear();
            this.lnkAutoIngestResult.Show();

            this.lnkAutoBitrateResult.Text = "";
            this.lblAutoBitrateResult.Hide();
            this.lvwResolutions.Hide();
            this.picLegendColor.Hide();
            this.lblLegendText.Hide();
            this.lnkLogs.Hide();
            this.btnRedoTest.Hide();
            this.lnkTip.Hide();

            this.pnlDataRate.Refresh();

            this.ResetControlSkins(this.pnlDataRate);

            // Navigation is disabled for the duration of the test; OnTestBandwidthDone re-enables
            // it.
            this.btnBack.Enabled = this.btnNext.Enabled = false;

            // The tester closes itself when done, is capped at the channel's current MaxBitrate,
            // and logs to the channel's bandwidth log file.
            var options = new TestBandwidthDialogOptions()
            {
                MaxBitrate = MaxBitrate.ToString(),
                AutoClose = true,
                AutoCloseWithDetailsOpen = true,
                HideLine1 = true,
                HideLogsLink = true,
                devDebug = this.devDebug,
                pvDebug = this.pvDebug,
                LogFile = this.Channel.BandwidthTestLogfile,
            };

            this.pnlIngest.Show();
            this.pnlIngest.Refresh();
            this.cefControl.Show();
            this.cefControl.Refresh();
            // The tester is kept in _bwt so it can be stopped on close or cancel; its progress,
            // success and failure arrive through the override methods below.
            this._bwt = TestBandwidthEx(options);
        }

        void OnCefLoadEnd(Overlay overlay, string url)
        {
            // FixWebViewHost runs only on the first load; every call then resets the bar to zero
            // with no unit and no status.
            if ( ! _cefDocLoaded)
            {
                Overlay.FixWebViewHost(this.cefControl);
            }
            this._cefDocLoaded = true;
            cefControl.CallJsFunction("SetTotal", 0);
            cefControl.CallJsFunction("SetCurrent", 0);
            cefControl.CallJsFunction("SetUOM", "");
            cefControl.CallJsFunction("SetStatus", "");
        }

        void Finish()
        {
            // Set first, so OnClosing sees OK and keeps the new auth values.
            this.DialogResult = DialogResult.OK;
            if (this.Mode == Modes.ManualSetup)
            {
                this.DefaultResolutions = this.DefaultResolutions;
            }
            // The target resolution is the selected row, or the first default resolution when
            // nothing is selected.
            this._newMixerRes = this.lvwResolutions.SelectedIndices == null || this.lvwResolutions.SelectedIndices.Count == 0 ? this._minRes : this.DefaultResolutions[this.lvwResolutions.SelectedIndices[0]];

            // XSC-3725 - warn about adjustments in the mixer fps and resolution being made.
            bool fpsAdjustmentReq = false;
            string mixerFps = null;
            // Any frame rate other than exactly 30, including an unread 0, counts as needing
            // adjustment.
            if (this._mixerFps != 30)
            {
                fpsAdjustmentReq = true;
                mixerFps = string.Format("{0} fps", 30);
            }

            bool resAdjustmentReq = false;
            string mixerRes = null;
            // The host resolution is read as "width,height" and pixel counts are compared. For
            // example, 1280,720 against a 1920x1080 choice differs and gives the caption "1080p",
            // or "1080p @ 30 fps" when the frame rate also differs.
            var origRes = this.Host.GetProperty("resolution").Split(',');
            int width, height;
            int.TryParse(origRes[0], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out width);
            int.TryParse(origRes[1], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out height);
            if ((width * height) != (this._newMixerRes.Width * this._newMixerRes.Height))
            {
                resAdjustmentReq = true;
                mixerRes = string.Format("{0}p", this._newMixerRes.Height);
            }

            if (resAdjustmentReq || fpsAdjustmentReq)
            {
                var caption = resAdjustmentReq && fpsAdjustmentReq ? string.Format("{0} @ {1}", mixerRes, mixerFps) : resAdjustmentReq ? mixerRes : mixerFps;
                var msg = string.Format(this.GetLocalizedText("msgConfirmMixerResFpsAdjustment", Properties.Resources.msgConfirmMixerResFpsAdjustment), caption);
                // The mixer is changed only when the user answers Yes; the channel settings below
                // are written either way.
                var dr = frmMessageBox.Show(this, msg, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (dr == DialogResult.Yes)
                {
                    this.Host.CallFunction2("setframerate", 30);
                    this.Host.CallFunction2("setresolution", string.Format("{0},{1}", this._newMixerRes.Width, this._newMixerRes.Height));
                }
            }

            // Pre-installed channels take every default; other channels take only the keyframe
            // interval from the defaults.
            if (this.Channel.IsPreInstalled)
            {
                this.Channel.CopyFrom2(this.ChannelDefaults2);
            }
            else
            {
                this.Channel.KeyInt = this.ChannelDefaults2.KeyInt;
            }

            this.Channel.RtmpUrl = "rtmp://live.twitch.tv/app";
            this.Channel.PreferredRtmpUrl = "";

            // Max bitrate is the midpoint of the chosen resolution's data rate range: 2500 and
            // 4000 give 3250, written as "3250k". Buffer size is that midpoint times
            // MaxBitrateToBufferSizeMultiplier.
            int desiredprefMaxRate = (this._newMixerRes.MinDataRate + this._newMixerRes.MaxDataRate) / 2;
            this.Channel.MaxBitrate = string.Format("{0}k", desiredprefMaxRate);
            this.Channel.BufferSize = string.Format("{0}k", desiredprefMaxRate * MaxBitrateToBufferSizeMultiplier);
            this.Channel.CBR = this.ChannelDefaults2.CBR;
            this.Channel.DontUseDefaultMixerResolution = this.ChannelDefaults2.DontUseDefaultMixerResolution;
            this.Channel.VideoWidth = this.ChannelDefaults2.VideoWidth;
            this.Channel.VideoHeight = this.ChannelDefaults2.VideoHeight;
            Channel.CodecCommands = this.ChannelDefaults2.CodecCommands;
            this.Channel.ACodec = this.ChannelDefaults2.ACodec;
            this.Host.HasLicense();
            this.Channel.AudioFormat = this.ChannelDefaults2.AudioFormat;
            this.Channel.ABitRate = this.ChannelDefaults2.ABitRate;

            // The second argument is true for Startup and ManualSetup and false for New.
            this.FixChannelSettings(true, this.Mode == Modes.Startup || this.Mode == Modes.ManualSetup);

            this.Close();
        }

        protected override void OnTestBandwidthExSuccess(BandwidthTester sender, TestBandwidthEventArgs obj)
        {
            // The result is queued for this form before the base class handles it.
            OnTestBandwidthSuccess(obj);
            base.OnTestBandwidthExSuccess(sender, obj);
        }

        void OnTestBandwidthSuccess(TestBandwidthEventArgs e)
        {
            // BeginInvoke queues the result onto the thread that owns the form's controls and
            // returns without waiting for it.
            this.BeginInvoke(new Action<TestBandwidthEventArgs>(OnTestBandwidthDone), e);
        }

        void OnTestBandwidthDone(TestBandwidthEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // An empty best-location URL means no named server was chosen, so the localized
            // automatic name is shown instead of e.BestLocationName.
            bool useCustomLocation = string.IsNullOrEmpty(e.BestLocationUrl);
            this.lnkAutoIngestResult.Text = string.Format(this.GetLocalizedText("rtbAutoIngestResult"),
                                                          (useCustomLocation
                                                                ? this.GetLocalizedText("AutoIngestName",
                                                                                        Properties.Resources.AutoIngestName)
                                                                : e.BestLocationName));
            this.lnkAutoIngestResult.Links.Clear();
            // The link covers three characters from the last '(' in the text, which is the "(?)"
            // marker at the end of the designer text.
            var lnk = this.lnkAutoIngestResult.Links.Add(this.lnkAutoIngestResult.Text.LastIndexOf('('), 3);
            lnk.Name = IngestLinkName;
            this.lnkAutoIngestResult.Show();

            // Tested rate minus 100, floored at 200: a suggestion of 3500 gives 3400, and one of
            // 250 gives 200.
            this._dataRate = Math.Max(e.SuggestedMaxRate - MaxrateAllowance, MinimumMaxrate);
            this.lnkAutoBitrateResult.Text = string.Format(this.GetLocalizedText("rtbAutoBitrateResult"), this._dataRate);
            this.lnkAutoBitrateResult.Links.Clear();
            lnk = this.lnkAutoBitrateResult.Links.Add(this.lnkAutoBitrateResult.Text.LastIndexOf('('), 3);
            lnk.Name = DataRateLinkName;
            this.lnkAutoBitrateResult.Show();
            this.lblAutoBitrateResult.Show();

            this.pnlIngest.Hide();
            this.cefControl.Hide();

            this.pnlDataRate.Refresh();

            this.lnkTip.Text = "";
            this.lnkTip.Show();

            // Rebuilds the table from _dataRate and the hardware score, then selects the
            // recommended row.
            this.UpdateResolutionList(false);
            this.picLegendColor.Show();
            this.lblLegendText.Show();

            // The log link points at the tester's log file when it exists; otherwise it falls back
            // to the channel's bandwidth log file, and a path error there is ignored and leaves
            // the link hidden.
            if (!string.IsNullOrEmpty(e.LogFile) && File.Exists(e.LogFile))
            {
                this.lnkLogs.Tag = e.LogFile;
                this.lnkLogs.Show();
            }

            if (!this.lnkLogs.Visible)
            {
                try
                {
                    DirectoryInfo di = new DirectoryInfo(Assembly.GetExecutingAssembly().Location);
                    FileInfo fi = new FileInfo(this.Channel.BandwidthTestLogfile);
                    if (fi.Exists)
                    {
                        this.lnkLogs.Tag = fi.FullName;
                        this.lnkLogs.Show();
                    }
                }
                catch { }
            }

            this.btnRedoTest.Show();
            // Navigation and Redo are re-enabled only here, after a completed test or a failed
            // test that was not cancelled.
            this.btnRedoTest.Enabled = this.btnNext.Enabled = this.btnBack.Enabled = true;
            this._bwTestDone = true;
            this.Refresh();
        }

        protected internal override long GetMaxPixelsByDataRate(int dataRate)
        {
            // Scans from the last default resolution down and returns the pixel count of the first
            // entry whose MinDataRate is at most dataRate. With entries needing 2500 and 3500 and
            // a rate of 3000, the 2500 entry wins; when none qualifies, the base value is kept.
            var maxPixels = base.GetMaxPixelsByDataRate(dataRate);

            for (var i = DefaultResolutions.Count - 1; i >= 0; i--)
            {
                var resolution = DefaultResolutions[i];
                if (dataRate >= resolution.MinDataRate)
                {
                    maxPixels = resolution.Width * resolution.Height;
                    break;
                }
            }

            return maxPixels;
        }

        protected override void OnTestBandwidthExProgressChanged(BandwidthTester sender, TestBandwidthProgressEventArgs obj)
        {
            // The base handler runs first, then the speed bar is updated for the stage.
            base.OnTestBandwidthExProgressChanged(sender, obj);
            OnTestBandwidthProgressChanged(obj);
        }

        void OnTestBandwidthProgressChanged(TestBandwidthProgressEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            int elapsePercentage;
            switch (e.Stage)
            {
                case BandwidthTester.TestStage.SEARCHING:
                    this.cefControl.CallJsFunction("SetTotal", 0);
                    this.cefControl.CallJsFunction("SetCurrent", 0);
                    this.cefControl.CallJsFunction("SetUOM", "");
                    e.Status = "";
                    break;
                case BandwidthTester.TestStage.INITIALIZING:
                    this.cefControl.CallJsFunction("SetTotal", 100);
                    this.cefControl.CallJsFunction("SetCurrent", 0);
                    this.cefControl.CallJsFunction("SetUOM", "%");
                    e.Status = "";
                    break;
                case BandwidthTester.TestStage.SNIFFIN_DAT_PACKETZ_WHILE_YUH_STILL_CAN:
                    // Elapsed count as a percentage of its maximum, computed in decimal, capped at
                    // 100 and truncated: 7 of 20 gives 35.
                    elapsePercentage = (int)Math.Min((decimal)e.ElapseCount * 1 / e.ElapseMax * 100, 100);
                    this.cefControl.CallJsFunction("SetCurrent", elapsePercentage);
                    e.Status = string.Format("{0}%", elapsePercentage);
                    break;
                // Server search succeeded: the ingest line shows the chosen server, and the
                // bitrate line stays empty until the final result.
                case BandwidthTester.TestStage.SNIFFIN_DAT_PACKETZ_SUCCESS:
                    var useCustomLocation = string.IsNullOrEmpty(e.BestLocationUrl);
                    this.lnkAutoIngestResult.Text = string.Format(this.GetLocalizedText("rtbAutoIngestResult"),
                                    (useCustomLocation
                                          ? this.GetLocalizedText("AutoIngestName", Properties.Resources.AutoIngestName)
                                          : e.BestLocationName));
                    this.lnkAutoIngestResult.Links.Clear();
                    var lnk = this.lnkAutoIngestResult.Links.Add(this.lnkAutoIngestResult.Text.LastIndexOf('('), 3);
                    lnk.Name = IngestLinkName;
                    
                    this.lnkAutoBitrateResult.Text = string.Empty;
                    this.lnkAutoBitrateResult.Links.Clear();
                    this.lnkAutoBitrateResult.Show();
                    this.pnlDataRate.Invalidate();
                    break;
                // Server search failed: the ingest line still shows a server name or the automatic
                // name, and the bar is reset to a percent scale.
                case BandwidthTester.TestStage.SNIFFIN_DAT_PACKETZ_FAILED:
                    useCustomLocation = string.IsNullOrEmpty(e.BestLocationUrl);
                    this.lnkAutoIngestResult.Text = string.Format(this.GetLocalizedText("rtbAutoIngestResult"),
                                    (useCustomLocation
                                          ? this.GetLocalizedText("AutoIngestName", Properties.Resources.AutoIngestName)
                                          : e.BestLocationName));
                    this.lnkAutoIngestResult.Links.Clear();
                    lnk = this.lnkAutoIngestResult.Links.Add(this.lnkAutoIngestResult.Text.LastIndexOf('('), 3);
                    lnk.Name = IngestLinkName;

                    this.cefControl.CallJsFunction("SetTotal", 100);
                    this.cefControl.CallJsFunction("SetCurrent", 0);
                    this.cefControl.CallJsFunction("SetUOM", "%");
                    e.Status = "";
                    break;
                case BandwidthTester.TestStage.TESTING_BANDWITDH:
                    // The bar shows elapsed time as a percentage capped at 100, without
                    // truncation.
                    this.cefControl.CallJsFunction("SetCurrent", Math.Min((decimal)e.ElapseCount * 1 / e.ElapseMax * 100, 100));
                    break;
                case BandwidthTester.TestStage.TESTING_BANDWITDH_SUCCESS:
                    // The final speed is shown against the tester's maximum, in kbps.
                    this.cefControl.CallJsFunction("SetTotal", e.MaxSpeed);
                    this.cefControl.CallJsFunction("SetCurrent", e.Speed);
                    this.cefControl.CallJsFunction("SetUOM", "kbps");
                    e.Status = "";
                    break;
                case BandwidthTester.TestStage.TESTING_BANDWITDH_RECEIVING:
                    this.cefControl.CallJsFunction("SetCurrent", e.Speed);
                    break;
                case BandwidthTester.TestStage.TESTING_BANDWITDH_SENDING:
                    break;
                default:
                    break;
            }

            // Status text is sent on every stage; stages that do not set it pass on whatever the
            // tester put there.
            cefControl.CallJsFunction("SetStatus", e.Status);
        }

        protected override void OnTestBandwidthExFailure(BandwidthTester sender, TestBandwidthEventArgs obj)
        {
            // The failure is handled before the base class sees it.
            OnTestBandwidthFailure(obj);
            base.OnTestBandwidthExFailure(sender, obj);
        }

        void OnTestBandwidthFailure(TestBandwidthEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // A cancelled test stops the tester and closes the wizard; any other failure goes
            // through the success path, so results and navigation still appear.
            if (e.Canceled)
            {
                if (_bwt != null)
                {
                    _bwt.Stop();
                }
                this.Close();
                return;
            }

            OnTestBandwidthSuccess(e);
        }

        private void UpdateResolutionList(bool init)
        {
            var resolutions = this.DefaultResolutions;
            // With no default resolutions the method returns early and the list is not rebuilt.
            if (resolutions == null || resolutions.Count == 0)
            {
                return;
            }

            lvwResolutions.Show();

            // When init is false, each row is checked against the pixel limit for _dataRate and
            // against the host's hardware score.
            var placeholderMaxPixels = init ? 0 : GetMaxPixelsByDataRate(this._dataRate);
            var hwDetection = init ? null : this.Host.GetWeiScore();

            // BeginUpdate and EndUpdate suspend repainting while all rows are recreated.
            lvwResolutions.BeginUpdate();
            lvwResolutions.Items.Clear();
            this._maxResIndex = -1;
            for (int i = 0; i < resolutions.Count; i++)
            {
                var resolution = resolutions[i];

                var lvi = lvwResolutions.Items.Add(resolution.Desc);
                lvi.UseItemStyleForSubItems = false;

                var resPixels = init ? -1 : resolution.Width * resolution.Height;
                var cPixels = placeholderMaxPixels >= resPixels;
                var lvsi = lvi.SubItems.Add(cPixels ? "/" : "X");
                lvsi.Name = cPixels ? UploadChkKey : UploadUnchkKey ;

                var hwCap = init ? false : hwDetection.IsResCapable(resPixels);
                lvsi = lvi.SubItems.Add(hwCap ? "/" : "X");
                lvsi.Name = hwCap ? HwChkKey : HwUnchkKey;

                if (init) continue;

                // Rows are scanned in order and each passing row overwrites the choice, so the
                // last passing row becomes the recommendation; _maxResIndex stays -1 when no row
                // passes.
                if (cPixels && hwCap)
                {
                    this._newMixerRes = resolution;
                    this._newMixerPixels = resPixels;
                    this._maxResIndex = i;
                }
            }

            lvwResolutions.EndUpdate();
            if (init) return;

            // Selecting a row raises SelectedIndexChanged, which writes the tip text; when no row
            // passed, the first row is selected.
            if (this._maxResIndex >= 0)
            {
                var lvi = lvwResolutions.Items[this._maxResIndex];
                lvi.Selected = true;
            }
            else
            {
                lvwResolutions.Items[0].Selected = true;
            }
        }

        private void UpdateButtons()
        {
            // Skipped when the page did not change, leaving the buttons as they are.
            if (this._activePage == this._previousPage)
            {
                return;
            }

            // Back is enabled past page 0, and Next reads Finish on the last page.
            this.btnBack.Enabled = this._activePage > 0;
            this.btnNext.Enabled = true;
            if (this._activePage < this._lastPage)
            {
                this.btnNext.Text = this.GetLocalizedText("btnNext", Properties.Resources.btnNext);
            }
            else
            {
                this.btnNext.Text = this.GetLocalizedText("btnFinish", Properties.Resources.btnFinish);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Stops any running test and detaches the load callback before the base close logic
            // runs.
            if (this._bwt != null)
            {
                this._bwt.Stop();
            }

            if (this.cefControl != null)
            {
                this.cefControl.LoadEnd = null;
            }

            // Any result other than OK is forced to Cancel; the auth helper is rolled back to the
            // snapshot from OnLoad, and its token is reloaded for the channel's stored username.
            if (this.DialogResult != DialogResult.OK)
            {
                this.DialogResult = DialogResult.Cancel;
                oauth.RestoreAuthValuesFromClone();
                oauth.Username = this.Channel.Username;
                oauth.LoadToken();
            }

            base.OnClosing(e);

            // The opt-out request is sent after base close handling, and only when the box is
            // checked.
            if (this.neverShowAgain.Checked)
            {
                this.SendOptOutChoice(1, 1);
            }
        }

        /// <summary>
        /// Takes an object and serializes and encodes it in Base64
        /// to produce a string representation.
        /// </summary>
        /// <param name="value">The object to serialize.</param>
        /// <returns>Base64 encoded serialized representation of the object</returns>
        internal static String ObjectToBase64String(Object value)
        {
            // Null returns null rather than an encoded value, so Base64StringToObject also gives
            // null back on the round trip.
            if (value == null)
            {
                return null;
            }

            // First serialize the object into a byte array
            byte[] byteArray = AutoSetup.ObjectToBytes(value);

            // The encode this as a string using a base 64 conversion
            return System.Convert.ToBase64String(byteArray);
        }

        /// <summary>
        /// Takes a Base64 encoded serialized representation of an 
        /// object and returns a .Net object from the string
        /// </summary>
        /// <param name="value">The serialized string encoded in Base64</param>
        /// <returns>The inflated object from the serialized representation</returns>
        internal static Object Base64StringToObject(String value)
        {
            // Null passes through as null; any other text must be valid Base64, or
            // FromBase64String throws before any deserializing happens.
            if (value == null)
            {
                return null;
            }

            // Get the byte array from the Base64 encoded string
            byte[] byteArray = System.Convert.FromBase64String(value);

            // inflate the object from the byte array
            return BytesToObject(byteArray);
        }

        /// <summary>
        /// Null returns null; otherwise the bytes go into a memory stream, which is rewound before
        /// deserializing.
        /// </summary>
        internal static Object BytesToObject(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            // Create a MemoryStream from the byte array
            MemoryStream MS = new MemoryStream();
            BinaryFormatter BF = new BinaryFormatter();

            MS.Write(data, 0, data.Length);
            // Deserialize reads from the current position, so without this seek it would start at
            // the end of the written data.
            MS.Seek(0, SeekOrigin.Begin);
            Object Obj = BF.Deserialize(MS);

            return Obj;
        }

        /// <summary>
        /// Null returns null; otherwise the object is serialized into a memory stream and its full
        /// contents are returned.
        /// </summary>
        internal static byte[] ObjectToBytes(Object value)
        {
            if (value == null)
            {
                return null;
            }

            // produce serialized data
            BinaryFormatter BF = new BinaryFormatter();

            // save the serialized streeam to memory stream
            MemoryStream MS = new MemoryStream();
            BF.Serialize(MS, value);

            // extract the raw byte array
            byte[] byteArray = MS.ToArray();
            MS.Dispose();

            return byteArray;
        }

        /// <summary>
        /// Identifies this service by the fixed GUID declared above.
        /// </summary>
        public override Guid ServiceId
        {
            get { return _serviceId; }
        }

        private void SendOptOutChoice(SByte choice, uint reason)
        {
            try
            {
            // Calls the host's CallFunction by reflection, with the member name matched
            // case-insensitively, passing the opt-out request name with the choice and the reason;
            // any failure is only written to debug output.
            this.Host.GetType().InvokeMember("CallFunction",
                              BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
                              null,
                              this.Host,
                              new object[] { "SendChannelWizardOptOutRequest", choice, reason });
            }
            catch (Exception ex)
            {
                CommonUtils.WriteToDebugView(ex.ToString());
            }
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            // A call from another thread is re-posted to the UI thread and rerun there with null
            // arguments.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => { btnNext_Click(null, null); }));
                return;
            }

            if (this.ValidatePage())
            {
                // The page moves forward only after validation; at the last page the index is
                // clamped, which ShowPage treats as Finish.
                this._previousPage = this._activePage++;

                if (this._activePage > this._lastPage)
                {
                    this._activePage = this._lastPage;
                }

                // The channel is updated before the buttons and the page, so page 1 starts with
                // the authorized username.
                this.UpdateChannel();
                this.UpdateButtons();
                this.ShowPage();
            }
        }

        private bool ValidatePage()
        {
            bool hasValidPage = true;

            switch (this._activePage)
            {
                case 0:
                    
                    // Page 0 requires an authorized account before anything else is checked.
                    if (!oauth.IsAuthorized)
                    {
                        frmMessageBox.Show(this, "Please authorize an account first.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }

                    if (hasValidPage)
                    {
                        this.Channel.Username = this.OAuth.Username;
                        this.Channel.Password = this.OAuth.Password = "password";

                        var wc = new WaitCursor();
                        // The channel list is fetched under a wait cursor and may change the
                        // helper's username, which is then copied back to the field and the
                        // channel.
                        var chans = this.OAuth.GetChannels();
                        this.Channel.Username = this.txtUsername.Text = this.OAuth.Username;
                        wc.Dispose();

                        // With no channels, a silent port 443 check decides between the
                        // empty-channel message and the blocked-port prompt.
                        if (chans == null || chans.Count == 0)
                        {
                            bool checkStatus = CheckPort443Int(false);
                            if (checkStatus)
                            {
                                frmMessageBox.Show(this, string.Format(GetLocalizedText("StreamChannelIsEmpty", Properties.Resources.StreamChannelIsEmpty), MenuName), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            else
                            {
                                ShowPrompt_Port443Blocked();
                            }
                            hasValidPage = false;
                        }
                        else
                        {
                            //use the 1st channel
                            var chan = new KeyValuePair<string, string>();
                            // Only the first channel entry is used.
                            foreach (var o in chans)
                            {
                                chan = o;
                                break;
                            }

                            // The entry's value decides the outcome: empty means an unknown user;
                            // "429" shows the key as an API error; a non-URL value with a
                            // non-empty key shows the key as the message; anything else becomes
                            // the stream name.
                            if (string.IsNullOrEmpty(chan.Value))
                            {
                                frmMessageBox.Show(this, GetLocalizedText("UsernameIsUnknown"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                txtUsername.Focus();
                                hasValidPage = false;
                            }
                            else if (chan.Value == "429")
                            {
                                frmMessageBox.Show(this, string.Format(GetLocalizedText("msgApiError"), chan.Key), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                txtPassword.Focus();
                                hasValidPage = false;
                            }
                            else if (!Regex.IsMatch(chan.Value, @"^(https?)://[-A-Z0-9+&@#/%?=~_|$!:,.;]*[A-Z0-9+&@#/%=~_|$]", RegexOptions.IgnoreCase)
                                && !string.IsNullOrEmpty(chan.Key))
                            {
                                frmMessageBox.Show(this, chan.Key, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                txtUsername.Focus();
                                hasValidPage = false;
                            }
                            else
                            {
                                this.Channel.StreamName = this.OAuth.StreamChannel = chan.Value; //use the channel URL as the displayname
                            }
                        }
                    }

                    if (hasValidPage)
                    {
                        var wc = new WaitCursor();
                        // The helper's parent is given this channel when it has none, before the
                        // RTMP check runs.
                        if (oauth._parent.Channel == null)
                        {
                            oauth._parent.Channel = this.Channel;
                        }
                        hasValidPage = this.OAuth.CheckRtmp();

                        wc.Dispose();
                        if (!hasValidPage)
                        {
                            frmMessageBox.Show(this, GetLocalizedText("InvalidChannelCredentials2"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            txtPassword.Focus();
                        }
                    }

                    if (hasValidPage)
                    {
                        // On success the channel is named the service name, a dash, and the stream
                        // channel, or the username when the stream channel is empty; on failure
                        // the credentials are blanked.
                        this.Channel.Name = ServiceName + " - " + (string.IsNullOrEmpty(this.Channel.StreamChannel) ? this.Channel.Username : this.Channel.StreamChannel);
                    }
                    else
                    {
                        this.Channel.Username = this.Channel.Password = "";
                    }
                    break;
                case 1: // Wizard page 2
                    break;
                default:
                    break;
            }

            return hasValidPage;
        }

        private bool CredentialsChanged()
        {
            // Compares the trimmed stored credentials with the trimmed text of both fields.
            return !string.Equals(this.Channel.Username.Trim(), this.txtUsername.Text.Trim()) ||
                   !string.Equals(this.Channel.Password.Trim(), this.txtPassword.Text.Trim());
        }

        private void UpdateChannel()
        {
            // True whenever OnLoad has set a page; writes the service name and the auth username
            // on each Next and on skip.
            if (this._activePage >= 0)
            {
                this.Channel.ServiceName = AutoSetup.ServiceName;
                this.Channel.Username = oauth.Username;
                this.Channel.Password = "password";
            }
        }

        private void neverShowAgain_CheckedChanged(object sender, EventArgs e)
        {
            // Checking the opt-out box blocks navigation, leaving only close; unchecking restores
            // the buttons for the current page.
            if (this.neverShowAgain.Checked)
            {
                this.btnNext.Enabled = this.btnBack.Enabled = false;
            }
            else
            {
                this.UpdateButtons();
                this.ShowPage();
            }
        }

        private void btnSkipWizard_Click(object sender, EventArgs e)
        {
            // Marks the wizard as skipped and closes with OK. The Click handler runs after the
            // button's own Cancel result is applied, so OK is the result the caller sees.
            this.Skipped = true;
            UpdateChannel();
            this.DialogResult = DialogResult.OK;
        }

        // listview
        private void lvRecommended_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // Background priority is selected, then hovered, then the list's own colour.
            var bgColor = e.Item.Selected ? this._selColor : _hovIndex == e.ItemIndex ? this._hovColor : this.lvwResolutions.BackColor;
            var sBrush = new SolidBrush(bgColor);
            var bounds = e.Bounds;
            e.Graphics.FillRectangle(sBrush, bounds);
            sBrush.Dispose();

            // The recommended row gets an icon in the resolution column, offset from the left by
            // twice the icon width and centred vertically.
            if (e.ColumnIndex == ResColIdx && _maxResIndex == e.ItemIndex)
            {
                var img = Properties.Resources.img_icon;
                bounds = e.Bounds;
                var x = bounds.X + (img.Width * 2);
                var y = bounds.Y + ((bounds.Height - img.Height) / 2);
                e.Graphics.DrawImage(img, x, y, img.Width, img.Height);
            }

            // Text is drawn after the background so the fill does not cover it.
            e.DrawText(TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // Upload and hardware cells draw a check image for "/" and a cross for anything else,
            // centred in the cell.
            if (e.ColumnIndex == UploadColIdx || e.ColumnIndex == HwColIdx)
            {
                Image img;
                switch (e.SubItem.Text)
                {
                    case "/":
                        img = Properties.Resources.img_check;
                        break;
                    case "X":
                    default:
                        img = Properties.Resources.img_x;
                        break;
                }

                bounds = e.Bounds;
                var width = img.Width;
                var height = img.Height;

                var x = bounds.X + (bounds.Width - width) / 2;
                var y = bounds.Y + (bounds.Height - height) / 2;

                e.Graphics.DrawImage(img, x, y, width, height);
            }
        }

        private void lvRecommended_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            Rectangle r = e.Bounds;

            SolidBrush sBrush = new SolidBrush(this.lvwResolutions.BackColor);
            Rectangle rb = r;
            // Offset then inflate insets the fill: a 118x24 header at 0,0 becomes 3,3 with size
            // 114x20 at 100% DPI, so the border lines stay visible.
            rb.Offset((int)(1 * CommonUtils.DpiScaleX), (int)(1 * CommonUtils.DpiScaleY));
            rb.Inflate((int)(-2 * CommonUtils.DpiScaleX), (int)(-2 * CommonUtils.DpiScaleY));
            e.Graphics.FillRectangle(sBrush, rb);
            sBrush.Dispose();

            var pen = new Pen(this._lvBorderColor);
            // The border is a line one unit above the bottom edge plus a line up the right edge.
            e.Graphics.DrawLines(pen, new[] 
            {
				new Point(r.Left, r.Bottom - (int) (1*CommonUtils.DpiScaleY)), 
                new Point(r.Right, r.Bottom - (int) (1*CommonUtils.DpiScaleY)),
				new Point(r.Right, r.Top)
			});
            pen.Dispose();

            if (!string.IsNullOrEmpty(e.Header.Text))
            {
                var f = new Font(e.Font, FontStyle.Bold);
                sBrush = new SolidBrush(this.ForeColor);
                var textSize = e.Graphics.MeasureString(e.Header.Text, f);
                // Bold header text is centred vertically from its measured height and horizontally
                // by the string format.
                var y = r.Top + (r.Height - (int)textSize.Height) / 2;
                var textBounds = new Rectangle(new Point(r.X, y), r.Size);
                var format = new StringFormat { Alignment = StringAlignment.Center };
                e.Graphics.DrawString(e.Header.Text, f, sBrush, textBounds, format);
                format.Dispose();
                f.Dispose();
                sBrush.Dispose();
            }
        }

        private void lvwResolutions_MouseMove(object sender, MouseEventArgs e)
        {
            var li = lvwResolutions.GetItemAt(e.X, e.Y);
            // Repaints only when the hovered row changes, not on every mouse move.
            if (li != null && li.Index != this._hovIndex)
            {
                this._hovIndex = li.Index;
                lvwResolutions.Refresh();
            }
        }

        private void lvwResolutions_MouseLeave(object sender, EventArgs e)
        {
            this._hovIndex = -1;
            lvwResolutions.Refresh();
        }

        private void lvRecommended_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With nothing selected, the tip text is left as it is.
            if (lvwResolutions.SelectedItems.Count == 0)
            {
                return;
            }

            var lvi = lvwResolutions.SelectedItems[0];

            var uDeficient = lvi.SubItems[UploadColIdx].Text == "X";
            var hwDeficient = lvi.SubItems[HwColIdx].Text == "X";
            // The tip text names which requirement is missing. Links go on the first "(?)" for
            // upload and the last for hardware, so when both are missing the text needs two
            // markers; with one missing, a single marker serves.
            if (uDeficient || hwDeficient)
            {
                if (uDeficient && hwDeficient)
                {
                    this.lnkTip.Text = string.Format(GetLocalizedText("rtbTip"), GetLocalizedText("rtbTip_ReqUploadAndHw"));
                }
                else if (uDeficient)
                {
                    this.lnkTip.Text = string.Format(GetLocalizedText("rtbTip"), GetLocalizedText("rtbTip_ReqUpload"));
                }
                else
                {
                    this.lnkTip.Text = string.Format(GetLocalizedText("rtbTip"), GetLocalizedText("rtbTip_ReqHw"));
                }

                this.lnkTip.Links.Clear();
                if (uDeficient)
                {
                    var linkTip = this.lnkTip.Links.Add(this.lnkTip.Text.IndexOf("(?)"), 3);
                    linkTip.Name = UploadLinkName;
                }

                if (hwDeficient)
                {
                    var linkTip = this.lnkTip.Links.Add(this.lnkTip.Text.LastIndexOf("(?)"), 3);
                    linkTip.Name = HwLinkName;
                }
            }
            else
            {
                this.lnkTip.Text = "";
            }
        }

        private void btnRedoTest_Click(object sender, EventArgs e)
        {
            TestBw();
        }

        private void rtb_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var ctl = (Control)sender;
            var pos = ctl.PointToClient(Control.MousePosition);
            pos.Offset((int)(10 * CommonUtils.DpiScaleX), (int)(18 * CommonUtils.DpiScaleY));

            // The tooltip Tag holds the last position and link name; a repeat with both unchanged
            // returns early, so repeated mouse-move calls do not reshow the same tooltip.
            if (this.toolTip1.Tag != null)
            {
                var tag1 = this.toolTip1.Tag as object[];
                if (tag1 != null && tag1.Length == 2 && Equals(tag1[1], e.Link.Name) && pos.Equals(tag1[0]))
                {
                    return;
                }
            }

            // Tooltip text comes from the resource key "linktip_" plus the link name; an empty
            // lookup shows nothing.
            var baseKey = string.Format("linktip_{0}", e.Link.Name);
            var sb = new StringBuilder(GetLocalizedText(baseKey));

            if (sb.Length == 0)
            {
                return;
            }

            switch (e.Link.Name)
            {
                case UploadLinkName:
                    // The upload tip gets the names of the lowest and highest default resolutions.
                    sb = sb.Replace("{0}", this._minRes.Desc);
                    sb = sb.Replace("{1}", this._maxRes.Desc);
                    break;
                case DataRateLinkName:
                    // The data rate tip uses an "_over" text when the tested rate exceeds
                    // MaxBitrate and an "_under" text when it is below, or "_under1" when no
                    // recommendation was set; equal rates keep the base text.
                    if (this._dataRate > this.MaxBitrate)
                    {
                        sb.Length = 0;
                        sb.AppendFormat(GetLocalizedText(string.Format("{0}_over", baseKey)), 
                                        this._dataRate, this._maxRes.Desc);
                    }
                    else if (this._dataRate < this.MaxBitrate)
                    {
                        sb.Length = 0;
                        if (this._newMixerRes == null)
                        {
                            sb.AppendFormat(GetLocalizedText(string.Format("{0}_under1", baseKey)), this._dataRate, this._minRes.Desc);
                        }
                        else
                        {
                            sb.AppendFormat(GetLocalizedText(string.Format("{0}_under", baseKey)), this._dataRate, this._newMixerRes.Desc);
                        }
                    }
                    break;
            }

            // Shown for three times the auto-pop delay, which is 15000 ms with the designer's
            // 5000.
            this.toolTip1.Show(sb.ToString(), ctl, pos, this.toolTip1.AutoPopDelay*3);
            this.toolTip1.Tag = new object[] { pos, e.Link.Name };
        }

        private void lnk_MouseMove(object sender, MouseEventArgs e)
        {
            var lbl = sender as LinkLabel;
            if (lbl == null) return;

            // LinkLabel has no public hover state, so each link's non-public State property is
            // read by reflection to find the hovered link.
            var type = typeof(LinkLabel.Link);
            LinkLabel.Link lnk = null;
            foreach (LinkLabel.Link link in lbl.Links)
            {
                var pi = type.GetProperty("State", BindingFlags.Instance | BindingFlags.NonPublic);
                var ls = (LinkState)pi.GetValue(link, null);
                if (ls == LinkState.Hover)
                {
                    lnk = link;
                    break;
                }
            }

            // With no hovered link all tooltips are hidden; otherwise the hovered link is handled
            // as if it had been clicked.
            if (lnk == null)
            {
                this.toolTip1.RemoveAll();
                return;
            }

            rtb_LinkClicked(sender, new LinkLabelLinkClickedEventArgs(lnk, MouseButtons.Left));
        }

        private void lnk_MouseEnter(object sender, EventArgs e)
        {
            // Passes null mouse arguments; lnk_MouseMove uses only the sender.
            lnk_MouseMove(sender, null);
        }

        private void lnk_MouseLeave(object sender, EventArgs e)
        {
            this.toolTip1.RemoveAll();
        }

        private void lnkLogs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Opens the log file with the shell's associated program; a missing file or a
                // start failure is ignored, and the Process object is released either way.
                FileInfo fi = new FileInfo(Convert.ToString(this.lnkLogs.Tag));
                if (fi.Exists)
                {
                    ProcessStartInfo pi = new ProcessStartInfo()
                    {
                        FileName = fi.FullName,
                        UseShellExecute = true
                    };
                    Process p = new Process();
                    try
                    {
                        p.StartInfo = pi;
                        p.Start();
                    }
                    catch { }
                    finally
                    {
                        p.Close();
                        p.Dispose();
                    }
                }
            }
            catch { }
        }

        private void txtUsername_Validating(object sender, CancelEventArgs e)
        {
            // The username is trimmed and lowercased when the field is validated.
            this.txtUsername.Text = this.txtUsername.Text.Trim().ToLower();
        }

        private void btnAuth_Click(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Link names from the hint label drive this: "deauthorize" clears the fields and the
            // token, then reloads; any other name, such as authorize or switchAccount, runs the
            // external authorization.
            if (e.Link.Name == "deauthorize")
            {
                this.txtUsername.Text = "";
                this.txtPassword.Text = "";

                oauth.Token = "";
                oauth.tokenResult = null; // invalidate the current token. at next connection, re-prompt to authenticate

                oauth.LoadToken(true);

                RefreshAuthUI();
            }
            else
            {
                // Port 443 is checked, with a prompt if closed, before the external auth dialog is
                // shown.
                if (CheckPort443Int(true))
                {
                    var isTokenSuccess = false;
                    using (var selfDispose = new ExternalAuth())
                    {
                        selfDispose.DoAuthProc(
                            this.oauth, 
                            this, 
                            this.Host, 
                            this.onHandleWebException, 
                            out isTokenSuccess
                        );
                    }
                    var sbError = "";

                    // On success the username is copied to the field and the channel, a default
                    // profile is added when none exists, and the profiles are stored with the host
                    // before the hint is refreshed.
                    if (isTokenSuccess)
                    {
                        this.txtUsername.Text = this.Channel.Username = this.oauth.Username; 
                        if (this.ServiceProfiles.Count == 0)
                            this.ServiceProfiles.Add(CreateNewAccount());
                        this.Host.StoreShareServiceData(_serviceId + sbError, this.ServiceProfiles.Serialize());
                        this.RefreshAuthUI();
                    }
                }
            }
        }

        private void onHandleWebException(WebException wex)
        {
            // Web errors are passed to the helper's parent form for handling.
            var oathTwitch = this.oauth._parent as frmTwitchProps;
            oathTwitch.handleWebException(this, wex);
        }

        void RefreshAuthUI()
        {
            // When authorized with a username, marks the token as in use and shows the username
            // with switch and deauthorize links; otherwise shows a single authorize link.
            if (!string.IsNullOrEmpty(oauth.Username) && oauth.IsAuthorized)
            {
                oauth.isUsingAuthToken = true;
                this.lblUsernameHint.RawText = string.Format("{0} - <a name='switchAccount'>{1}</a> | <a name='deauthorize'>{2}</a>", 
                                                            oauth.Username, this.GetLocalizedText("lblSwitchAccount", Properties.Resources.lblSwitchAccount),
                                                            this.GetLocalizedText("lblDeauthorize", Properties.Resources.lblDeauthorize));
            }
            else
            {
                this.lblUsernameHint.RawText = string.Format("<a name='authorize'>{0}</a>", string.Format(this.GetLocalizedText("lblClickAuthorize", Properties.Resources.lblClickAuthorize), MenuName));
            }
        }

        /// <summary>
        /// Builds a new profile with remember-me on and an empty token and token secret.
        /// </summary>
        ServiceProperties CreateNewAccount()
        {
            var sp = new ServiceProperties();
            sp.IntegerProperties.Add("rememberMe", 1);
            sp.StringProperties.Add("token", "");
            sp.StringProperties.Add("tokenSecret", "");
            return sp;
        }

        protected internal override int PortCheckTimeout
        {
            get { return frmTwitchProps.PortCheckTimeoutInt; }
        }

        public bool CheckPort443Int(bool showPromptIfClosed)
        {
            // Checks port 443 on the helper's API domain with this form's timeout, with this form
            // as owner.
            return base.CheckPort443(showPromptIfClosed, this.OAuth.ApiDomain, this.PortCheckTimeout, false, true, (Control)this, ServiceName);
        }

        public DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons mbb, MessageBoxIcon mbi, MessageBoxDefaultButton mbdb, IWin32Window owner = null)
        {
            var dr = DialogResult.None;
            // The message box is shown on the UI thread, and its result is captured from the
            // lambda.
            this.InvokeIfRequired(() => 
                {
                    dr = frmMessageBox.Show(owner == null ? this : owner, text, caption, mbb, mbi, mbdb);
                });

            return dr;
        }

        #region ITwitchChannelProp Props

        public string Caption
        {
            get { return this.Text; }
        }

        public bool Skipped { get; set; }

        #endregion

        #region Dispose; this form is reused!

        /// <summary>
        /// Detaches each event handler attached in the designer, drops the helper references and
        /// disposes the browser control before the container's components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.btnCancel.Click -= new System.EventHandler(this.btnCancel_Click);
            this.btnBack.Click -= new System.EventHandler(this.btnBack_Click);
            this.btnNext.Click -= new System.EventHandler(this.btnNext_Click);
            this.btnRedoTest.Click -= new System.EventHandler(this.btnRedoTest_Click);
            this.neverShowAgain.CheckedChanged -= new System.EventHandler(this.neverShowAgain_CheckedChanged);
            this.btnSkipWizard.Click -= new System.EventHandler(this.btnSkipWizard_Click);
            this.lvwResolutions.DrawColumnHeader -= new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.lvRecommended_DrawColumnHeader);
            this.lvwResolutions.DrawSubItem -= new System.Windows.Forms.DrawListViewSubItemEventHandler(this.lvRecommended_DrawSubItem);
            this.lvwResolutions.MouseLeave -= new System.EventHandler(this.lvwResolutions_MouseLeave);
            this.lvwResolutions.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.lvwResolutions_MouseMove);
            this.lvwResolutions.SelectedIndexChanged -= new System.EventHandler(this.lvRecommended_SelectedIndexChanged);
            this.lnkAutoBitrateResult.MouseLeave -= new EventHandler(lnk_MouseLeave);
            this.lnkAutoBitrateResult.LinkClicked -= new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.rtb_LinkClicked);
            this.lnkAutoBitrateResult.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.lnk_MouseMove);
            this.lnkAutoBitrateResult.MouseEnter -= new EventHandler(lnk_MouseEnter);
            this.lnkAutoIngestResult.MouseLeave -= new System.EventHandler(this.lnk_MouseLeave);
            this.lnkAutoIngestResult.LinkClicked -= new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.rtb_LinkClicked);
            this.lnkAutoIngestResult.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.lnk_MouseMove);
            this.lnkAutoIngestResult.MouseEnter -= new System.EventHandler(this.lnk_MouseEnter);
            this.lnkLogs.LinkClicked -= new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkLogs_LinkClicked);
            this.lnkTip.MouseLeave -= new EventHandler(lnk_MouseLeave);
            this.lnkTip.LinkClicked -= new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.rtb_LinkClicked);
            this.lnkTip.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.lnk_MouseMove);
            this.lnkTip.MouseEnter -= new System.EventHandler(this.lnk_MouseEnter);
            this.txtUsername.Validating -= new System.ComponentModel.CancelEventHandler(this.txtUsername_Validating);
            if (this.pictureBox1 != null)
            {
                this.pictureBox1.Image = null;
            }
            this._oAuth = this.oauth = null;
            if (this.cefControl != null)
            {
                this.cefControl.Dispose();
                this.cefControl = null;
            }

            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Designer layout

        /// <summary>
        /// Creates, positions and wires all controls. The seven preset list rows are cleared and
        /// rebuilt by UpdateResolutionList after a test; Cancel, Skip wizard, the opt-out box, the
        /// password field and the data-rate panel start hidden, and the auth hint label's link
        /// clicks go to btnAuth_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var item360 = new ListViewItem(new string[] { "360p", "X", "X" }, -1);
            var item480 = new ListViewItem(new string[] { "480p", "X", "X" }, -1);
            var item540 = new ListViewItem(new string[] { "540p", "X", "X" }, -1);
            var item720 = new ListViewItem(new string[] { "720p", "X", "X" }, -1);
            var item900 = new ListViewItem(new string[] { "900p", "X", "X" }, -1);
            var item1080 = new ListViewItem(new string[] { "1080p", "X", "X" }, -1);
            var item2160 = new ListViewItem(new string[] { "2160p", "X", "X" }, -1);
            var resources = new ComponentResourceManager(typeof(AutoSetup));
            this.btnBack = new Button();
            this.btnNext = new Button();
            this.btnCancel = new Button();
            this.pnlDataRate = new Panel();
            this.lvwResolutions = new ListViewEx();
            this.colResolution = new ColumnHeader();
            this.colReqUpload = new ColumnHeader();
            this.colComputerHw = new ColumnHeader();
            this.imageList1 = new ImageList(this.components);
            this.picLegendColor = new PictureBox();
            this.lnkLogs = new LinkLabel();
            this.lnkTip = new LinkLabel();
            this.lnkAutoBitrateResult = new LinkLabel();
            this.lnkAutoIngestResult = new LinkLabel();
            this.lblLegendText = new Label();
            this.btnRedoTest = new Button();
            this.lblAutoBitrateResult = new Label();
            this.pnlIngest = new Panel();
            this.cefControl = new CefControl();
            this.pnlStart = new Panel();
            this.lblHint01 = new Label();
            this.lblHint0 = new Label();
            this.pnlCreds = new Panel();
            this.lblUsernameHint = new LinkLabelEx();
            this.lblUsername2 = new Label();
            this.lblHint1 = new Label();
            this.lblUsername = new Label();
            this.txtPassword = new BorderlessTextField();
            this.txtUsername = new BorderlessTextField();
            this.lblPassword = new Label();
            this.neverShowAgain = new CheckBox();
            this.btnSkipWizard = new Button();
            this.toolTip1 = new ToolTip(this.components);
            this.pictureBox1 = new PictureBox();
            this.pnlDataRate.SuspendLayout();
            ((ISupportInitialize)this.picLegendColor).BeginInit();
            this.pnlIngest.SuspendLayout();
            this.pnlStart.SuspendLayout();
            this.pnlCreds.SuspendLayout();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            this.SuspendLayout();
            // btnBack
            this.btnBack.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnBack.BackColor = Color.DimGray;
            this.btnBack.Location = new Point(348, 429);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new Size(63, 23);
            this.btnBack.TabIndex = 4;
            this.btnBack.Text = "Back";
            this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // btnNext
            this.btnNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnNext.BackColor = Color.DimGray;
            this.btnNext.Location = new Point(417, 429);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new Size(63, 23);
            this.btnNext.TabIndex = 5;
            this.btnNext.Text = "Next";
            this.btnNext.UseVisualStyleBackColor = false;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // btnCancel
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.BackColor = Color.DimGray;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(491, 429);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(63, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Visible = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // pnlDataRate
            this.pnlDataRate.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlDataRate.Controls.Add(this.lvwResolutions);
            this.pnlDataRate.Controls.Add(this.picLegendColor);
            this.pnlDataRate.Controls.Add(this.lnkLogs);
            this.pnlDataRate.Controls.Add(this.lnkTip);
            this.pnlDataRate.Controls.Add(this.lnkAutoBitrateResult);
            this.pnlDataRate.Controls.Add(this.lnkAutoIngestResult);
            this.pnlDataRate.Controls.Add(this.lblLegendText);
            this.pnlDataRate.Controls.Add(this.btnRedoTest);
            this.pnlDataRate.Controls.Add(this.lblAutoBitrateResult);
            this.pnlDataRate.Controls.Add(this.pnlIngest);
            this.pnlDataRate.Location = new Point(86, 15);
            this.pnlDataRate.Name = "pnlDataRate";
            this.pnlDataRate.Size = new Size(461, 378);
            this.pnlDataRate.TabIndex = 1;
            this.pnlDataRate.Visible = false;
            // lvwResolutions
            this.lvwResolutions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lvwResolutions.AutoArrange = false;
            this.lvwResolutions.BackColor = Color.FromArgb(33, 33, 33);
            this.lvwResolutions.BorderStyle = BorderStyle.FixedSingle;
            this.lvwResolutions.CausesValidation = false;
            this.lvwResolutions.Columns.AddRange(new ColumnHeader[] { this.colResolution, this.colReqUpload, this.colComputerHw });
            this.lvwResolutions.ForeColor = Color.WhiteSmoke;
            this.lvwResolutions.FullRowSelect = true;
            this.lvwResolutions.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.lvwResolutions.HideSelection = false;
            item480.Tag = "";
            this.lvwResolutions.Items.AddRange(new ListViewItem[] { item360, item480, item540, item720, item900, item1080, item2160 });
            this.lvwResolutions.LabelWrap = false;
            this.lvwResolutions.Location = new Point(11, 95);
            this.lvwResolutions.LockHeader = true;
            this.lvwResolutions.MultiSelect = false;
            this.lvwResolutions.Name = "lvwResolutions";
            this.lvwResolutions.OwnerDraw = true;
            this.lvwResolutions.Scrollable = false;
            this.lvwResolutions.ShowGroups = false;
            this.lvwResolutions.ShowItemToolTips = true;
            this.lvwResolutions.Size = new Size(442, 195);
            this.lvwResolutions.SmallImageList = this.imageList1;
            this.lvwResolutions.TabIndex = 3;
            this.lvwResolutions.UseCompatibleStateImageBehavior = false;
            this.lvwResolutions.View = View.Details;
            this.lvwResolutions.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(this.lvRecommended_DrawColumnHeader);
            this.lvwResolutions.DrawSubItem += new DrawListViewSubItemEventHandler(this.lvRecommended_DrawSubItem);
            this.lvwResolutions.SelectedIndexChanged += new System.EventHandler(this.lvRecommended_SelectedIndexChanged);
            this.lvwResolutions.MouseLeave += new System.EventHandler(this.lvwResolutions_MouseLeave);
            this.lvwResolutions.MouseMove += new MouseEventHandler(this.lvwResolutions_MouseMove);
            // colResolution
            this.colResolution.Name = "colResolution";
            this.colResolution.Text = "Resolution";
            this.colResolution.Width = 118;
            // colReqUpload
            this.colReqUpload.Name = "colReqUpload";
            this.colReqUpload.Text = "Required Upload";
            this.colReqUpload.Width = 118;
            // colComputerHw
            this.colComputerHw.Name = "colComputerHw";
            this.colComputerHw.Text = "Computer Hardware";
            this.colComputerHw.Width = 117;
            // imageList1
            this.imageList1.ColorDepth = ColorDepth.Depth4Bit;
            this.imageList1.ImageSize = new Size(1, 23);
            this.imageList1.TransparentColor = Color.Transparent;
            // picLegendColor
            this.picLegendColor.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.picLegendColor.Image = (Image)resources.GetObject("picLegendColor.Image");
            this.picLegendColor.Location = new Point(11, 299);
            this.picLegendColor.Name = "picLegendColor";
            this.picLegendColor.Size = new Size(12, 12);
            this.picLegendColor.TabIndex = 56;
            this.picLegendColor.TabStop = false;
            // lnkLogs
            this.lnkLogs.ActiveLinkColor = Color.CornflowerBlue;
            this.lnkLogs.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lnkLogs.LinkColor = Color.SteelBlue;
            this.lnkLogs.Location = new Point(273, 299);
            this.lnkLogs.Name = "lnkLogs";
            this.lnkLogs.Size = new Size(111, 13);
            this.lnkLogs.TabIndex = 55;
            this.lnkLogs.TabStop = true;
            this.lnkLogs.Text = "Show logs";
            this.lnkLogs.TextAlign = ContentAlignment.TopRight;
            this.lnkLogs.VisitedLinkColor = Color.LightSteelBlue;
            this.lnkLogs.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkLogs_LinkClicked);
            // lnkTip
            this.lnkTip.ActiveLinkColor = Color.SteelBlue;
            this.lnkTip.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lnkTip.DisabledLinkColor = Color.CornflowerBlue;
            this.lnkTip.LinkArea = new LinkArea(0, 0);
            this.lnkTip.LinkBehavior = LinkBehavior.HoverUnderline;
            this.lnkTip.LinkColor = Color.SteelBlue;
            this.lnkTip.Location = new Point(8, 328);
            this.lnkTip.Name = "lnkTip";
            this.lnkTip.Size = new Size(440, 41);
            this.lnkTip.TabIndex = 10;
            this.lnkTip.Text = "The required bandwidth (?) and recommended hardware (?) is possibly not sufficient for the chosen resolution.";
            this.lnkTip.VisitedLinkColor = Color.LightSteelBlue;
            this.lnkTip.LinkClicked += new LinkLabelLinkClickedEventHandler(this.rtb_LinkClicked);
            this.lnkTip.MouseEnter += new System.EventHandler(this.lnk_MouseEnter);
            this.lnkTip.MouseLeave += new System.EventHandler(this.lnk_MouseLeave);
            this.lnkTip.MouseMove += new MouseEventHandler(this.lnk_MouseMove);
            // lnkAutoBitrateResult
            this.lnkAutoBitrateResult.ActiveLinkColor = Color.SteelBlue;
            this.lnkAutoBitrateResult.DisabledLinkColor = Color.CornflowerBlue;
            this.lnkAutoBitrateResult.LinkArea = new LinkArea(44, 47);
            this.lnkAutoBitrateResult.LinkBehavior = LinkBehavior.HoverUnderline;
            this.lnkAutoBitrateResult.LinkColor = Color.SteelBlue;
            this.lnkAutoBitrateResult.Location = new Point(8, 29);
            this.lnkAutoBitrateResult.Name = "lnkAutoBitrateResult";
            this.lnkAutoBitrateResult.Size = new Size(440, 14);
            this.lnkAutoBitrateResult.TabIndex = 9;
            this.lnkAutoBitrateResult.TabStop = true;
            this.lnkAutoBitrateResult.Text = "Capable throughput to target server was {0} (?)";
            this.lnkAutoBitrateResult.UseCompatibleTextRendering = true;
            this.lnkAutoBitrateResult.VisitedLinkColor = Color.LightSteelBlue;
            this.lnkAutoBitrateResult.LinkClicked += new LinkLabelLinkClickedEventHandler(this.rtb_LinkClicked);
            this.lnkAutoBitrateResult.MouseEnter += new System.EventHandler(this.lnk_MouseEnter);
            this.lnkAutoBitrateResult.MouseLeave += new System.EventHandler(this.lnk_MouseLeave);
            this.lnkAutoBitrateResult.MouseMove += new MouseEventHandler(this.lnk_MouseMove);
            // lnkAutoIngestResult
            this.lnkAutoIngestResult.ActiveLinkColor = Color.SteelBlue;
            this.lnkAutoIngestResult.DisabledLinkColor = Color.CornflowerBlue;
            this.lnkAutoIngestResult.LinkArea = new LinkArea(30, 33);
            this.lnkAutoIngestResult.LinkBehavior = LinkBehavior.HoverUnderline;
            this.lnkAutoIngestResult.LinkColor = Color.SteelBlue;
            this.lnkAutoIngestResult.Location = new Point(8, 10);
            this.lnkAutoIngestResult.Name = "lnkAutoIngestResult";
            this.lnkAutoIngestResult.Size = new Size(440, 14);
            this.lnkAutoIngestResult.TabIndex = 8;
            this.lnkAutoIngestResult.TabStop = true;
            this.lnkAutoIngestResult.Text = "Best target server found: {0} (?)";
            this.lnkAutoIngestResult.UseCompatibleTextRendering = true;
            this.lnkAutoIngestResult.VisitedLinkColor = Color.LightSteelBlue;
            this.lnkAutoIngestResult.LinkClicked += new LinkLabelLinkClickedEventHandler(this.rtb_LinkClicked);
            this.lnkAutoIngestResult.MouseEnter += new System.EventHandler(this.lnk_MouseEnter);
            this.lnkAutoIngestResult.MouseLeave += new System.EventHandler(this.lnk_MouseLeave);
            this.lnkAutoIngestResult.MouseMove += new MouseEventHandler(this.lnk_MouseMove);
            // lblLegendText
            this.lblLegendText.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblLegendText.Location = new Point(26, 299);
            this.lblLegendText.Name = "lblLegendText";
            this.lblLegendText.Size = new Size(212, 13);
            this.lblLegendText.TabIndex = 5;
            this.lblLegendText.Text = "Recommended setting";
            // btnRedoTest
            this.btnRedoTest.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnRedoTest.BackColor = Color.DimGray;
            this.btnRedoTest.Location = new Point(390, 294);
            this.btnRedoTest.Name = "btnRedoTest";
            this.btnRedoTest.Size = new Size(63, 23);
            this.btnRedoTest.TabIndex = 6;
            this.btnRedoTest.Text = "Redo test";
            this.btnRedoTest.UseVisualStyleBackColor = false;
            this.btnRedoTest.Click += new System.EventHandler(this.btnRedoTest_Click);
            // lblAutoBitrateResult
            this.lblAutoBitrateResult.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblAutoBitrateResult.Location = new Point(8, 53);
            this.lblAutoBitrateResult.Name = "lblAutoBitrateResult";
            this.lblAutoBitrateResult.Size = new Size(440, 39);
            this.lblAutoBitrateResult.TabIndex = 2;
            this.lblAutoBitrateResult.Text = "Based on the choice below, the wizard will pre-configure your channel settings to match the desired resolution. Your recommended resolution is:";
            // pnlIngest
            this.pnlIngest.BorderStyle = BorderStyle.FixedSingle;
            this.pnlIngest.Controls.Add(this.cefControl);
            this.pnlIngest.Location = new Point(7, 53);
            this.pnlIngest.Name = "pnlIngest";
            this.pnlIngest.Size = new Size(438, 115);
            this.pnlIngest.TabIndex = 57;
            // cefControl
            this.cefControl.BackColor = Color.FromArgb(21, 21, 21);
            this.cefControl.CefHeight = 70;
            this.cefControl.CefWidth = 400;
            this.cefControl.ExternalFunctions = "js_to_c";
            this.cefControl.IsClosingFromJs = false;
            this.cefControl.Location = new Point(20, 21);
            this.cefControl.Name = "cefControl";
            this.cefControl.Navigated = false;
            this.cefControl.ResourceName = null;
            this.cefControl.Size = new Size(400, 70);
            this.cefControl.TabIndex = 3;
            this.cefControl.Url = null;
            // pnlStart
            this.pnlStart.Controls.Add(this.lblHint01);
            this.pnlStart.Controls.Add(this.lblHint0);
            this.pnlStart.Controls.Add(this.pnlCreds);
            this.pnlStart.Location = new Point(86, 15);
            this.pnlStart.Name = "pnlStart";
            this.pnlStart.Size = new Size(461, 308);
            this.pnlStart.TabIndex = 0;
            // lblHint01
            this.lblHint01.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblHint01.Location = new Point(7, 48);
            this.lblHint01.Name = "lblHint01";
            this.lblHint01.Size = new Size(295, 13);
            this.lblHint01.TabIndex = 1;
            this.lblHint01.Text = "This wizard will help you setup your Twitch channel.";
            // lblHint0
            this.lblHint0.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblHint0.Location = new Point(8, 10);
            this.lblHint0.Name = "lblHint0";
            this.lblHint0.Size = new Size(440, 28);
            this.lblHint0.TabIndex = 0;
            this.lblHint0.Text = "QuameLix has detected that no streaming channels are currently setup on your account. When you signed up for QuameLix, your account was associated with Twitch.";
            // pnlCreds
            this.pnlCreds.BorderStyle = BorderStyle.FixedSingle;
            this.pnlCreds.Controls.Add(this.lblUsernameHint);
            this.pnlCreds.Controls.Add(this.lblUsername2);
            this.pnlCreds.Controls.Add(this.lblHint1);
            this.pnlCreds.Controls.Add(this.lblUsername);
            this.pnlCreds.Controls.Add(this.txtPassword);
            this.pnlCreds.Controls.Add(this.txtUsername);
            this.pnlCreds.Controls.Add(this.lblPassword);
            this.pnlCreds.Location = new Point(9, 73);
            this.pnlCreds.Name = "pnlCreds";
            this.pnlCreds.Size = new Size(442, 136);
            this.pnlCreds.TabIndex = 2;
            // lblUsernameHint
            this.lblUsernameHint.ActiveLinkColor = Color.SteelBlue;
            this.lblUsernameHint.BackColor = Color.White;
            this.lblUsernameHint.DisabledLinkColor = Color.CornflowerBlue;
            this.lblUsernameHint.ForeColor = Color.Black;
            this.lblUsernameHint.LinkArea = new LinkArea(0, 30);
            this.lblUsernameHint.LinkColor = Color.SteelBlue;
            this.lblUsernameHint.Location = new Point(88, 53);
            this.lblUsernameHint.Name = "lblUsernameHint";
            this.lblUsernameHint.Padding = new Padding(2, 4, 0, 0);
            this.lblUsernameHint.RawText = "<a name='authorize'>Authorize QuameLix to use Twitch</a>";
            this.lblUsernameHint.Size = new Size(330, 21);
            this.lblUsernameHint.TabIndex = 55;
            this.lblUsernameHint.TabStop = true;
            this.lblUsernameHint.Text = "Authorize QuameLix to use Twitch";
            this.lblUsernameHint.TextAlign = ContentAlignment.MiddleLeft;
            this.lblUsernameHint.UseCompatibleTextRendering = true;
            this.lblUsernameHint.VisitedLinkColor = Color.LightSteelBlue;
            this.lblUsernameHint.LinkClicked += new LinkLabelLinkClickedEventHandler(this.btnAuth_Click);
            // lblUsername2
            this.lblUsername2.BackColor = Color.Black;
            this.lblUsername2.ForeColor = Color.White;
            this.lblUsername2.Location = new Point(21, 53);
            this.lblUsername2.Name = "lblUsername2";
            this.lblUsername2.Size = new Size(66, 21);
            this.lblUsername2.TabIndex = 54;
            this.lblUsername2.Text = "Account:";
            this.lblUsername2.TextAlign = ContentAlignment.MiddleLeft;
            // lblHint1
            this.lblHint1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblHint1.Location = new Point(21, 20);
            this.lblHint1.Name = "lblHint1";
            this.lblHint1.Size = new Size(398, 26);
            this.lblHint1.TabIndex = 0;
            this.lblHint1.Text = "Please enter your Twitch credentials.";
            // lblUsername
            this.lblUsername.BackColor = Color.Black;
            this.lblUsername.Location = new Point(21, 53);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Padding = new Padding(3, 0, 0, 0);
            this.lblUsername.Size = new Size(66, 21);
            this.lblUsername.TabIndex = 1;
            this.lblUsername.Text = "Username:";
            this.lblUsername.TextAlign = ContentAlignment.MiddleLeft;
            // txtPassword
            this.txtPassword.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtPassword.BackColor = SystemColors.Window;
            this.txtPassword.Location = new Point(88, 81);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.ReadOnly = false;
            this.txtPassword.Size = new Size(330, 21);
            this.txtPassword.TabIndex = 4;
            this.txtPassword.Visible = false;
            // txtUsername
            this.txtUsername.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtUsername.BackColor = SystemColors.Window;
            this.txtUsername.Enabled = false;
            this.txtUsername.Location = new Point(88, 53);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.PasswordChar = '\0';
            this.txtUsername.ReadOnly = true;
            this.txtUsername.Size = new Size(225, 21);
            this.txtUsername.TabIndex = 2;
            this.txtUsername.Validating += new System.ComponentModel.CancelEventHandler(this.txtUsername_Validating);
            // lblPassword
            this.lblPassword.BackColor = Color.Black;
            this.lblPassword.Location = new Point(21, 81);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Padding = new Padding(3, 0, 0, 0);
            this.lblPassword.Size = new Size(66, 21);
            this.lblPassword.TabIndex = 3;
            this.lblPassword.Text = "Password:";
            this.lblPassword.TextAlign = ContentAlignment.MiddleLeft;
            this.lblPassword.Visible = false;
            // neverShowAgain
            this.neverShowAgain.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.neverShowAgain.Location = new Point(97, 395);
            this.neverShowAgain.Name = "neverShowAgain";
            this.neverShowAgain.Size = new Size(450, 31);
            this.neverShowAgain.TabIndex = 2;
            this.neverShowAgain.Text = "I no longer want to be linked to Twitch.";
            this.neverShowAgain.UseVisualStyleBackColor = true;
            this.neverShowAgain.Visible = false;
            this.neverShowAgain.CheckedChanged += new System.EventHandler(this.neverShowAgain_CheckedChanged);
            // btnSkipWizard
            this.btnSkipWizard.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnSkipWizard.BackColor = Color.DimGray;
            this.btnSkipWizard.DialogResult = DialogResult.Cancel;
            this.btnSkipWizard.Location = new Point(97, 429);
            this.btnSkipWizard.Name = "btnSkipWizard";
            this.btnSkipWizard.Size = new Size(81, 23);
            this.btnSkipWizard.TabIndex = 3;
            this.btnSkipWizard.Text = "Skip wizard";
            this.btnSkipWizard.UseVisualStyleBackColor = false;
            this.btnSkipWizard.Visible = false;
            this.btnSkipWizard.Click += new System.EventHandler(this.btnSkipWizard_Click);
            // toolTip1
            this.toolTip1.AutoPopDelay = 5000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // pictureBox1
            this.pictureBox1.Image = Properties.Resources.twitchtv_logo;
            this.pictureBox1.Location = new Point(12, 15);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(75, 78);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 11;
            this.pictureBox1.TabStop = false;
            // AutoSetup
            this.AcceptButton = this.btnNext;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(33, 33, 33);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(570, 467);
            this.Controls.Add(this.btnSkipWizard);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.neverShowAgain);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.pnlDataRate);
            this.Controls.Add(this.pnlStart);
            this.ForeColor = Color.WhiteSmoke;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "AutoSetup";
            this.Text = "Channel Setup Wizard";
            this.pnlDataRate.ResumeLayout(false);
            ((ISupportInitialize)this.picLegendColor).EndInit();
            this.pnlIngest.ResumeLayout(false);
            this.pnlStart.ResumeLayout(false);
            this.pnlCreds.ResumeLayout(false);
            ((ISupportInitialize)this.pictureBox1).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }

}
