/*
 * Runs a two-page channel setup wizard: it links a video-service account through OAuth, then runs
 * a bandwidth test to pick a stream resolution and bitrate. Page 0 checks authorization and, on
 * the older test path, fetches or creates a private live video whose title and URL fill the
 * channel. Page 1 starts a bandwidth tester; its progress, success and failure callbacks are moved
 * to the UI thread and drawn in an embedded browser speed bar and a resolution table. Finish turns
 * the chosen row into bitrate, buffer, quality and ingest settings and can change the mixer's
 * frame rate and resolution. Navigation state lives in _activePage, _previousPage and _lastPage,
 * and ShowPage treats an unchanged page as a request to finish.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using DailyMotion.ApiBase;

using BriviRa.Quamelix.AddIn;
using BriviRa.Quamelix.AddinFramework;

using QuameLix.ControlLibrary;

namespace DailyMotion
{
    /// <summary>
    /// Members not declared in this class, such as Channel, Host, Mode, DefaultResolutions and
    /// MaxBitrate, are inherited from AutoSetupChannel.
    /// </summary>
    public class AutoSetup : AutoSetupChannel
    {
        /// <summary>
        /// Becomes Channel.ServiceName and the prefix of Channel.Name, while MenuName prefixes the
        /// display name, giving for example "Dailymotion - user".
        /// </summary>
        public static readonly string ServiceName = "DailyMotion";
        public static readonly string MenuName = "Dailymotion";
        /// <summary>
        /// Scale factors multiplied into hard-coded pixel offsets, so 49 * y1f is 49 px at 100% and
        /// 73 px at 150%, after the int cast truncates 73.5.
        /// </summary>
        private float x1f = QuameLix.ControlLibrary.Utils.DpiScaleX;
        private float y1f = QuameLix.ControlLibrary.Utils.DpiScaleX;

        /// <summary>
        /// Mode values: ADD shows Skip and hides Cancel; ADD_REFERRER shows the opt-out checkbox
        /// and hands Host to the parent form; EDIT shows Cancel. ADD and EDIT also advance by
        /// themselves when an authorization is already saved.
        /// </summary>
        internal static readonly byte AUTOSETUP_MODE_ADD = 0;
        internal static readonly byte AUTOSETUP_MODE_ADD_REFERRER = 1;
        internal static readonly byte AUTOSETUP_MODE_EDIT = 2;

        /// <summary>
        /// Floor for _dataRate: the suggested rate minus MaxrateAllowance is never taken below this
        /// value.
        /// </summary>
        const Int32 MinimumMaxrate = 200;

        const Int16 TipDuration = 4000;
        /// <summary>
        /// Names given to LinkLabel links; rtb_LinkClicked switches on them and builds the resource
        /// key "linktip_" plus the name for the tooltip text.
        /// </summary>
        const string IngestLinkName = "ingest";
        const string DataRateLinkName = "datarate";
        const string UploadLinkName = "upload";
        const string HwLinkName = "hardware";

        /// <summary>
        /// Each of the three list columns gets ceil(width / 3) times this factor, truncated.
        /// </summary>
        const Double ColumnWidthFactor = 1.01;
        /// <summary>
        /// Indices into a row's SubItems; index 0 holds the resolution text, and 1 and 2 hold "/"
        /// for a passed check or "X" for a failed one.
        /// </summary>
        const Int16 ResColIdx = 0;
        const Int16 UploadColIdx = 1;
        const Int16 HwColIdx = 2;
        /// <summary>
        /// Subtracted from the tester's suggested rate: a suggestion of 2500 gives 2400, while 250
        /// gives max(150, 200) = 200.
        /// </summary>
        const Int16 MaxrateAllowance = 100;

        /// <summary>
        /// Names set on the upload and hardware subitems to record pass or fail; the drawing and
        /// tip code read the subitem text rather than these names.
        /// </summary>
        const string UploadChkKey = "up_chk";
        const string UploadUnchkKey = "up_unchk";
        const string HwChkKey = "hw_hk";
        const string HwUnchkKey = "hw_unchk";

        /// <summary>
        /// _activePage is the shown page (0 credentials, 1 data rate) and _lastPage the final
        /// index. _previousPage holds the page before the last navigation; when a move leaves both
        /// equal, UpdateButtons does nothing and ShowPage either finishes or returns.
        /// </summary>
        int _activePage;
        int _lastPage;
        int _previousPage;
        /// <summary>
        /// Captured from pnlStart on load so both panels appear at the same position.
        /// </summary>
        Point _pageLocation;
        /// <summary>
        /// Suggested rate after the allowance; it drives the pixel limit in GetMaxPixelsByDataRate
        /// and the choice of data-rate tooltip text.
        /// </summary>
        int _dataRate;
        /// <summary>
        /// Best resolution found by UpdateResolutionList, replaced in Finish by the selected row;
        /// it stays null until a test succeeds, which the data-rate tooltip checks.
        /// </summary>
        Resolution _newMixerRes;
        Int32 _newMixerPixels;
        /// <summary>
        /// First and last entries of DefaultResolutions, set in OnLoad and named in the upload and
        /// data-rate tooltips.
        /// </summary>
        Resolution _minRes;
        Resolution _maxRes;
        /// <summary>
        /// Cleared before each test and set on success to the best ingest URL, or to empty when the
        /// default ingest label won; Finish writes it to PreferredRtmpUrl.
        /// </summary>
        string _bestLocationUrl;

        /// <summary>
        /// Fill colours for the selected row and the hovered row, and the header border colour.
        /// </summary>
        readonly Color _selColor = Color.FromArgb(49, 49, 49);
        readonly Color _hovColor = Color.FromArgb(32, 32, 32);
        readonly Color _lvBorderColor = Color.FromArgb(100, 100, 100);

        oAuthDailyMotion oauth;

        frmDailyMotion ParentProps;

        private static int dialogHeight;
        bool _bwTestDone;
        /// <summary>
        /// Row under the mouse, reset to -1 when the mouse leaves the list.
        /// </summary>
        int _hovIndex;
        /// <summary>
        /// Index of the last row passing both checks, or -1; that row gets the icon in the first
        /// column.
        /// </summary>
        int _maxResIndex;
        /// <summary>
        /// Tester returned by TestBandwidthEx, stopped on a cancelled test and when the form
        /// closes.
        /// </summary>
        BandwidthTester _bwTester;
        /// <summary>
        /// Set once the speed-bar page has loaded, after which TestBw resets the bar directly
        /// instead of reloading the page.
        /// </summary>
        bool _cefDocLoaded;
        /// <summary>
        /// One-shot timer used to click Next automatically after authorization.
        /// </summary>
        System.Threading.Timer tmr;

        #region constructors

        /// <summary>
        /// Builds the wizard with a fresh parent settings form and both debug flags off.
        /// </summary>
        public AutoSetup() : this(new frmDailyMotion(), false, false)
        {
        }

        public AutoSetup(frmDailyMotion parentProps, bool pvDebug, bool devDebug)
        {
            InitializeComponent();

            // In design mode construction stops here, leaving ParentProps and oauth unset.
            if (this.DesignMode) return;

            ParentProps = parentProps;
            // The same oauth object is kept in the base's _oAuth and in this class's field, and
            // Dispose clears both.
            this._oAuth = this.oauth = ParentProps.oauth;

            // The hint label is placed over the read-only username box, so their heights are
            // matched.
            lblClickAuthorize.Height = txtUsername.Height;

            // Above 100% scaling only the top padding changes, to 3 px.
            if (y1f > 1f) lblClickAuthorize.Padding = new Padding(lblClickAuthorize.Padding.Left, 3, lblClickAuthorize.Padding.Right, lblClickAuthorize.Padding.Bottom);

            // we presume btnCancel will never be visible here
            neverShowAgain.Top = (int)(Height - neverShowAgain.Height - 44f * y1f);
            // The navigation buttons sit 49 scaled pixels above the form's bottom edge, measured
            // from their own height, so they share one row at any scaling.
            btnSkipWizard.Top = (int)(Height - btnSkipWizard.Height - 49f * y1f);
            btnBack.Top = (int)(Height - btnBack.Height - 49f * y1f);
            btnNext.Top = (int)(Height - btnNext.Height - 49f * y1f);
            btnCancel.Top = (int)(Height - btnCancel.Height - 49f * y1f);

            // The form is sized from pnlStart, 43 scaled pixels right of it and 86 below it. The
            // buttons and checkbox are anchored to the bottom, so they keep the offsets set above
            // when this resize moves the bottom edge.
            Size = new Size((int)(pnlStart.Right + 43f * x1f), (int)(pnlStart.Bottom + 86f * y1f));

            // With a list width of 440, ceil(440 / 3) = 147, times 1.01 is 148.47, and the cast
            // gives 148 px per column.
            int tmp = (int)(Math.Ceiling((double)(lvwResolutions.Width / 3f)) * ColumnWidthFactor);
            // Correct the column width
            lvwResolutions.Columns[ResColIdx].Width = lvwResolutions.Columns[UploadColIdx].Width = lvwResolutions.Columns[HwColIdx].Width = tmp;

            this.pvDebug = pvDebug;
            this.devDebug = devDebug;

            dialogHeight = Height;
        }

        protected override void OnLoad(EventArgs e)
        {
            if (DesignMode) return;

            base.OnLoad(e);

            // In referrer mode the parent form gets this wizard's Host before later steps use it.
            if (Mode == AUTOSETUP_MODE_ADD_REFERRER) ParentProps.Host = Host;

            // Without the intro hint, lblHint01 and the credentials panel move up by the gap
            // between the two hints, 48 - 10 = 38 px in the designer layout.
            if (Mode == AUTOSETUP_MODE_ADD || Mode == AUTOSETUP_MODE_EDIT)
            {
                lblHint0.Hide();
                int diff = lblHint01.Top - lblHint0.Top;
                lblHint01.Top -= diff;
                pnlCreds.Top -= diff;
                neverShowAgain.Hide();
            }

            if (Mode == AUTOSETUP_MODE_ADD)
            {
                btnSkipWizard.Show();
                btnCancel.Hide();

                // shift the navigation buttons
                int shift = btnCancel.Left - btnNext.Left;
                // In add mode Cancel is hidden, so Next and Back move right by the distance from
                // Next to Cancel, 545 - 471 = 74 px in the designer layout, to fill its slot.
                btnNext.Left += shift;
                btnBack.Left += shift;
            }

            if (Mode == AUTOSETUP_MODE_EDIT || Mode == AUTOSETUP_MODE_ADD_REFERRER)
            {
                btnSkipWizard.Hide();
                btnCancel.Show();
            }

            // apply quamelix theme
            base.ApplyTheme();

            // Paging starts on page 0 with _previousPage at int.MinValue, so the first
            // UpdateButtons and ShowPage calls never see the page as unchanged.
            _lastPage = 1;
            _activePage = 0;
            _previousPage = int.MinValue;
            _pageLocation = pnlStart.Location;

            // Indexing the first and last entries assumes DefaultResolutions has at least one
            // entry at this point.
            _minRes = DefaultResolutions[0];
            _maxRes = DefaultResolutions[DefaultResolutions.Count - 1];

            UpdateButtons();
            ShowPage();

            // Add and edit modes try to skip the credentials page when an authorization is already
            // saved.
            if (Mode == AUTOSETUP_MODE_ADD || Mode == AUTOSETUP_MODE_EDIT) ProceedIfAuthorized();
        }

        /// <summary>
        /// Refreshes the account row and, when an authorization is saved, schedules one simulated
        /// Next click 250 ms later on a thread-pool timer; btnNext_Click notices it is off the UI
        /// thread and re-posts itself with BeginInvoke.
        /// </summary>
        void ProceedIfAuthorized()
        {
            RefreshUIAuthorizedState();
            if (oauth.HasSavedAuthorization)
                tmr = new System.Threading.Timer(delegate (object param)
                {
                    // The one-shot timer disposes itself and clears the field before acting, and
                    // the oauth check skips the click once Dispose has set oauth to null.
                    if (tmr != null) tmr.Dispose();
                    tmr = null;
                    if (oauth != null) btnNext_Click(null, null);
                }, null, 250, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Returns false when authorization is missing or, on the older bandwidth-test path, when
        /// the test video cannot be fetched or created. Otherwise it copies the account into
        /// Channel and, on that path, names the channel after the video.
        /// </summary>
        bool ValidateAccount()
        {
            bool isValid = true;

            // A false authorization check ends validation before Channel is touched.
            if (!oauth.CheckAuthorizationState(this, Text)) return false;

            // oauth is given this wizard's channel only when it has none; the channel password is
            // set to the constant "0", not to any typed value.
            if (oauth.Channel == null) oauth.Channel = this.Channel;
            this.Channel.Username = oauth.Username;
            this.Channel.Password = "0";

            // The test video is needed only when the host does not use the new bandwidth test.
            if (isValid && !Host.UseNewBWTest())
            {
                Video video;

                try
                {
                    video = GetBwTestVideo();
                }
                catch (DailyMotion.ApiBase.ApiException ex)
                {
                    // The error text falls back in steps: the exception message, then the
                    // access_error "message" entry when the error response carries a Video, then a
                    // fixed text. A missing key makes TryGetValue set msg to its default, so the
                    // fixed text appears.
                    string msg = ex.Message;
                    DMApiException dm = ex as DMApiException;
                    if (dm != null && dm.ErrorResponse is Response<Video>)
                    {
                        Video v = ((Response<Video>)dm.ErrorResponse).result;
                        if (v != null && v.access_error != null) v.access_error.TryGetValue("message", out msg);
                    }

                    ParentProps.ShowError(this, string.IsNullOrEmpty(msg) ? "There was an error trying to create or access your live video." : msg, Text);
                    return false;

                }
                // A null result from GetBwTestVideo gets the same fixed error text as an empty API
                // message.
                if (video == null)
                {
                    ParentProps.ShowError(this, "There was an error trying to create or access your live video.", Text);
                    return false;
                }
                // With a video titled "My stream", Name becomes "DailyMotion - My stream" and
                // DisplayName "Dailymotion - user - channel - My stream". The video URL and title
                // become the channel link and stream channel.
                this.Channel.Name = ServiceName + " - " + video.title;
                this.Channel.DisplayName = MenuName + " - " + this.Channel.Username + " - " + video.channel + " - " + video.title;

                this.Channel.Link = video.url;
                this.Channel.StreamChannel = video.title;
                // Saves oauth data after the lookup, which may have set a new
                // BandwidthTestVideoId.
                oauth.SaveUserData();
            }

            return isValid;
        }

        /// <summary>
        /// Reuses the stored test video when its id is known and the GET returns a video with an
        /// id; otherwise it posts a new private, published live video tagged for bandwidth tests
        /// and stores its id. Errors on the GET are logged and swallowed so that creation is tried;
        /// on the POST only ApiException is rethrown, and ValidateAccount reports it.
        /// </summary>
        Video GetBwTestVideo()
        {
            Video video;
            string bwVidId = oauth.BandwidthTestVideoId;
            video = null;

            if (!string.IsNullOrEmpty(bwVidId))
                try
                {
                    video = oauth.CallAuthorizedMethodWithRefresh<Video>("video/" + DailyMotion.ApiBase.Utility.UrlEncode(bwVidId),
                        new FieldList<string>("access_error,channel,created_time,id,live_ingests,live_publish_url,title,url,tags"), "GET");
                }
                catch (Exception ex)
                {
                    video = null;
                    if (devDebug) Utility.WriteException(ex);
                    BriviRa.Quamelix.AddinFramework.Utils.LogException(ex, "Error in getting bandwidth test video", "", "");
                }

            // A video without an id counts as missing, as does any failed GET above.
            if (video == null || string.IsNullOrEmpty(video.id))
            {
                string tag = "QuameLix Bandwidth Test";
                string[] tags = new[] { tag };
                // The fields entry limits which properties the POST response returns.
                Dictionary<string, object> parms = new Dictionary<string, object>
                {
                    { "title" , tag },
                    { "channel" , "videogames" },
                    { "tags" , tags },
                    { "mode" , "live" },
                    { "private", true },
                    { "published", true },
                    { "fields", "access_error,channel,id,live_publish_url,mode,private,published,status,title,url" }
                };

                try
                {
                    video = oauth.CallAuthorizedMethodWithRefresh<Video>("me/videos", parms, "POST");
                }
                catch (Exception ex)
                {
                    video = null;
                    if (devDebug) Utility.WriteException(ex);
                    BriviRa.Quamelix.AddinFramework.Utils.LogException(ex, "Error in getting bandwidth test video", "", "");
                    // Only API errors propagate; any other failure returns null, and
                    // ValidateAccount shows the fixed message for it.
                    if (ex is DailyMotion.ApiBase.ApiException) throw;
                }
            }
            // Any non-null result stores its id, even an empty one.
            if (video != null) oauth.BandwidthTestVideoId = video.id;
            return video;
        }
        #endregion

        #region protected methods

        #region overrides

        /// <summary>
        /// Each activation moves the window to the top of the z-order through SetWindowPos, passing
        /// zero position and size.
        /// </summary>
        protected override void OnActivated(System.EventArgs e)
        {
            base.OnActivated(e);
            WinApi.SetWindowPos(this.Handle, WinApi.HWND_TOP, 0, 0, 0, 0, 67);
        }
        #endregion
        #endregion

        #region event handlers

        private void btnBack_Click(object sender, EventArgs e)
        {
            GoToPreviousPage();
        }

        private void GoToPreviousPage()
        {
            // _previousPage takes the old page before the decrement. On page 0 the page stays 0,
            // so both values match and UpdateButtons and ShowPage do nothing.
            _previousPage = _activePage--;

            if (_activePage < 0) _activePage = 0;

            UpdateButtons();
            ShowPage();
        }

        /// <summary>
        /// Shows the panel for _activePage. When the page did not change, it acts only on the last
        /// page, where it means Next was pressed on the final page and the wizard finishes.
        /// </summary>
        private void ShowPage()
        {
            if (_activePage == _previousPage)
            {
                if (_activePage == _lastPage) Finish();
                return;
            }

            switch (_activePage)
            {
                case 0:
                    pnlStart.Location = _pageLocation;
                    pnlStart.Show();
                    BringToFront(pnlStart);
                    txtUsername.Focus();
                    neverShowAgain.Visible = Mode == AUTOSETUP_MODE_ADD_REFERRER;
                    btnSkipWizard.Visible = Mode == AUTOSETUP_MODE_ADD;

                    // Focus goes to the first empty credential box; with text in both, txtUsername
                    // keeps the focus set above.
                    if (txtUsername.Text.Trim().Length == 0) txtUsername.Focus();
                    else if (txtPassword.Text.Trim().Length == 0) txtPassword.Focus();

                    pnlDataRate.Hide();
                    break;

                case 1:
                    pnlStart.Hide();
                    neverShowAgain.Hide();

                    pnlDataRate.Location = _pageLocation;
                    pnlDataRate.Show();
                    BringToFront(pnlDataRate);
                    // Every entry to page 1 starts a new bandwidth test.
                    TestBw();

                    btnNext.Text = GetLocalizedText("btnFinishWizard", "Finish");
                    break;
            }
        }

        /// <summary>
        /// Raises the page panel and then the checkbox and navigation buttons, so the bottom-row
        /// controls stay above the shown panel.
        /// </summary>
        private void BringToFront(Control control)
        {
            control.BringToFront();
            neverShowAgain.BringToFront();
            btnSkipWizard.BringToFront();
            btnBack.BringToFront();
            btnNext.BringToFront();
            btnCancel.BringToFront();
        }

        /// <summary>
        /// Resets the data-rate page and starts a bandwidth test. The first call loads the
        /// speed-bar page from resources, and OnCefLoadEnd zeroes the bar when loading ends; later
        /// calls zero it at once. Back and Next stay disabled until the test completes or fails.
        /// </summary>
        private void TestBw()
        {
            if (_cefDocLoaded)
                OnCefLoadEnd(null, null);
            else
            {
                cefSpeedBar.ApplyCefBackColor = true;
                cefSpeedBar.LoadEnd = OnCefLoadEnd;
                // The speed bar is 400 x 70 scaled pixels and centred horizontally in the panel.
                cefSpeedBar.ClientSize = new Size((int)(400 * x1f), (int)(70 * y1f));
                cefSpeedBar.Left = (pnlDataRate.Width - cefSpeedBar.Width) / 2;
                cefSpeedBar.Url = cefSpeedBar.DoResourceFileCheck(GetType().Assembly, null, "speed-bar.html");
            }

            // Clearing PreferredRtmpUrl drops the ingest from an earlier run; Finish sets it again
            // from _bestLocationUrl.
            Channel.PreferredRtmpUrl = "";
            // When ValidateAccount named nothing, as on the new test path, the display name falls
            // back to "Dailymotion - user".
            if (string.IsNullOrEmpty(Channel.DisplayName)) Channel.DisplayName = MenuName + " - " + Channel.Username;

            lnkAutoIngestResult.Text = GetLocalizedText("lblAutoIngestBefore");

            lnkAutoIngestResult.Links.Clear();
            lnkAutoIngestResult.Show();
            lnkAutoBitrateResult.Text = "";
            lblAutoBitrateResult.Hide();
            lvwResolutions.Hide();

            picLegendColor.Hide();
            lblLegendText.Hide();
            lnkLogs.Hide();
            btnRedoTest.Hide();
            lnkTip.Hide();
            pnlDataRate.Refresh();

            ResetControlSkins(pnlDataRate);

            btnBack.Enabled = btnNext.Enabled = false;

            // MaxBitrate is passed as text, and the channel's log file path here is also the
            // fallback for the logs link after success.
            var checkOptions = new TestBandwidthDialogOptions
            {
                MaxBitrate = MaxBitrate.ToString(),
                AutoClose = true,
                AutoCloseWithDetailsOpen = true,
                HideLine1 = true,
                HideLogsLink = true,
                devDebug = this.devDebug,
                pvDebug = this.pvDebug,
                LogFile = Channel.BandwidthTestLogfile
            };
            cefSpeedBar.Show();

            cefSpeedBar.Refresh();
            _bestLocationUrl = "";
            // The tester is kept so it can be stopped; its results arrive through the
            // OnTestBandwidthEx overrides below.
            _bwTester = TestBandwidthEx(checkOptions);
        }

        /// <summary>
        /// Marks the page as loaded and zeroes the bar with no unit or status; TestBw also calls it
        /// with null arguments, since neither is read.
        /// </summary>
        void OnCefLoadEnd(Overlay overlay, string url)
        {
            _cefDocLoaded = true;
            cefSpeedBar.CallJsFunction("SetTotal", 0);
            cefSpeedBar.CallJsFunction("SetCurrent", 0);
            cefSpeedBar.CallJsFunction("SetUOM", "");
            cefSpeedBar.CallJsFunction("SetStatus", "");
        }

        /// <summary>
        /// Applies the chosen resolution and closes with OK. The resolution is the selected row, or
        /// _minRes when nothing is selected. The mixer is offered 30 fps and that resolution when
        /// either differs, and the channel's bitrate, buffer and quality come from the resolution
        /// whatever the user answers.
        /// </summary>
        private void Finish()
        {
            DialogResult = DialogResult.OK;

            if (Mode == AUTOSETUP_MODE_ADD_REFERRER) DefaultResolutions = DefaultResolutions;

            // Row indices match DefaultResolutions indices because UpdateResolutionList adds one
            // row per entry in list order.
            _newMixerRes = lvwResolutions.SelectedIndices == null || lvwResolutions.SelectedIndices.Count == 0 ? _minRes : DefaultResolutions[lvwResolutions.SelectedIndices[0]];

            bool fpsChg = false;
            string fpsMsg = null;
            // The host's frame rate is read as text and parsed with invariant culture; any value
            // other than 30 asks for a change.
            decimal curFps = Convert.ToDecimal(Convert.ToString(Host.CallFunction2("getframerate")), NumberFormatInfo.InvariantInfo);
            if (curFps != 30)
            {
                fpsChg = true;
                fpsMsg = string.Format("{0} fps", 30);
            }

            // check if resolutions change is required
            bool resChg = false;
            string resMsg = null;
            // The mixer resolution arrives as "width,height", and a part that fails to parse
            // leaves 0. Only pixel counts are compared, so a current 1280x720 against a 1280x720
            // entry needs no change.
            string[] mixerRes = Host.GetProperty("resolution").Split(',');
            int curW, curH;
            int.TryParse(mixerRes[0], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out curW);
            int.TryParse(mixerRes[1], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out curH);
            if (curW * curH != _newMixerRes.Width * _newMixerRes.Height)
            {
                resChg = true;
                resMsg = string.Format("{0}p", _newMixerRes.Height);
            }

            DialogResult result;

            // ask confirmation if changes are required
            if (resChg || fpsChg)
            {
                // With both changes the text gets, for example, "720p @ 30 fps"; with one it gets
                // just "720p" or "30 fps".
                result = frmMessageBox.Show(this, string.Format(GetLocalizedText("msgConfirmMixerResFpsAdjustment"),
                    resChg && fpsChg == true ? string.Format("{0} @ {1}", resMsg, fpsMsg) : resChg ? resMsg : fpsMsg), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                // The mixer is changed only on Yes; the channel settings below are written in
                // either case.
                if (result == DialogResult.Yes)
                {
                    Host.CallFunction2("setframerate", 30);
                    Host.CallFunction2("setresolution", string.Format("{0},{1}", _newMixerRes.Width, _newMixerRes.Height));
                }
            }

            // The bitrate is the middle of the resolution's data-rate range: 2000 and 4000 give
            // 3000, written "3000k", with a buffer of 3000 times MaxBitrateToBufferSizeMultiplier.
            // Quality is 35 minus the mean quality, so 20 and 24 give 13.
            var halfAvg = (_newMixerRes.MinDataRate + _newMixerRes.MaxDataRate) / 2;

            Channel.MaxBitrate = string.Format("{0}k", halfAvg);
            Channel.BufferSize = string.Format("{0}k", halfAvg * MaxBitrateToBufferSizeMultiplier);
            Channel.Quality = string.Format("{0}", 35 - ((_newMixerRes.MinQuality + _newMixerRes.MaxQuality) / 2));
            // Codec mode, resolution override, output size and codec commands are reset from
            // ChannelDefaults2, not kept from the channel.
            Channel.CBR = ChannelDefaults2.CBR;
            Channel.DontUseDefaultMixerResolution = ChannelDefaults2.DontUseDefaultMixerResolution;
            Channel.VideoWidth = ChannelDefaults2.VideoWidth;
            Channel.VideoHeight = ChannelDefaults2.VideoHeight;
            Channel.CodecCommands = ChannelDefaults2.CodecCommands;
            Channel.PreferredRtmpUrl = _bestLocationUrl;

            // FixChannelSettings runs after every field is set and before the oauth data is saved.
            FixChannelSettings();
            oauth.SaveUserData();

            Close();
        }

        /// <summary>
        /// These may be raised off the UI thread, so each override calls the base and then runs the
        /// matching private handler on the form's thread through InvokeIfRequired.
        /// </summary>
        protected override void OnTestBandwidthExProgressChanged(BandwidthTester sender, TestBandwidthProgressEventArgs obj)
        {
            base.OnTestBandwidthExProgressChanged(sender, obj);
            DailyMotion.ApiBase.Utility.InvokeIfRequired(this, () => OnTestBandwidthProgressChanged(obj));
        }

        protected override void OnTestBandwidthExSuccess(BandwidthTester sender, TestBandwidthEventArgs obj)
        {
            base.OnTestBandwidthExSuccess(sender, obj);
            DailyMotion.ApiBase.Utility.InvokeIfRequired(this, () => OnTestBandwidthSuccess(obj));
        }

        protected override void OnTestBandwidthExFailure(BandwidthTester sender, TestBandwidthEventArgs obj)
        {
            base.OnTestBandwidthExFailure(sender, obj);
            DailyMotion.ApiBase.Utility.InvokeIfRequired(this, () => OnTestBandwidthFailure(obj));
        }

        /// <summary>
        /// Maps each test stage to speed-bar calls: percent during target lookup and packet loss,
        /// kbps during the speed test. Some stages write e.Status, and every non-null event pushes
        /// its status to the bar at the end.
        /// </summary>
        private void OnTestBandwidthProgressChanged(TestBandwidthProgressEventArgs e)
        {
            if (e == null) return;

            switch (e.Stage)
            {
                // Initializing
                case BandwidthTester.TestStage.Initializing:
                    cefSpeedBar.CallJsFunction("SetTotal", 0);
                    cefSpeedBar.CallJsFunction("SetCurrent", 0);
                    cefSpeedBar.CallJsFunction("SetUOM", "");
                    e.Status = "";
                    break;

                // Target server info
                case BandwidthTester.TestStage.TargetServerInfo:
                    cefSpeedBar.CallJsFunction("SetTotal", 100);
                    cefSpeedBar.CallJsFunction("SetCurrent", 0);
                    cefSpeedBar.CallJsFunction("SetUOM", "%");
                    e.Status = "";
                    break;

                // packet-loss progress
                case BandwidthTester.TestStage.PacketLossProgress:
                    // packet-ioss progress reading
                    int currProgress = (int)Math.Min((Decimal)e.ElapseCount * (decimal)1 / (Decimal)e.ElapseMax * (Decimal)100, 100);
                    cefSpeedBar.CallJsFunction("SetCurrent", currProgress);
                    e.Status = string.Format("{0}{1}", currProgress, "%");
                    break;

                // Ingest information
                case BandwidthTester.TestStage.IngestInfo:
                    // update bweting target
                    bool blank = string.IsNullOrEmpty(e.BestLocationUrl);
                    // The ingest text takes the best location name, or the parent's auto-ingest
                    // label when no URL was found; the link covers three characters from the last
                    // "(", the "(?)" marker.
                    lnkAutoIngestResult.Text = string.Format(GetLocalizedText("fmtAutoIngestAfter"), blank ? ParentProps.AutoIngestLabel : e.BestLocationName);
                    lnkAutoIngestResult.Links.Clear();

                    var lk = lnkAutoIngestResult.Links.Add(lnkAutoIngestResult.Text.LastIndexOf('('), 3);
                    lk.Name = IngestLinkName;

                    // The bitrate link is emptied here and filled only when the test succeeds.
                    lnkAutoBitrateResult.Text = string.Empty;
                    lnkAutoBitrateResult.Links.Clear();
                    lnkAutoBitrateResult.Show();
                    pnlDataRate.Invalidate();

                    
                    break;


                case BandwidthTester.TestStage.BestLocationFound:
                    // ingest information
                    blank = string.IsNullOrEmpty(e.BestLocationUrl);
                    lnkAutoIngestResult.Text = string.Format(GetLocalizedText("fmtAutoIngestAfter"), blank ? ParentProps.AutoIngestLabel : e.BestLocationName);
                    lnkAutoIngestResult.Links.Clear();

                    lk = lnkAutoIngestResult.Links.Add(lnkAutoIngestResult.Text.LastIndexOf('('), 3);
                    lk.Name = IngestLinkName;

                    // Speed testing progress
                    cefSpeedBar.CallJsFunction("SetTotal", 100);
                    cefSpeedBar.CallJsFunction("SetCurrent", 0);
                    cefSpeedBar.CallJsFunction("SetUOM", "%");
                    e.Status = "";

                    break;

                // packet-loss progress
                case BandwidthTester.TestStage.PacketLossTestProgress:
                    // packet-ioss progress
                    cefSpeedBar.CallJsFunction("SetCurrent", Math.Min((Decimal)e.ElapseCount * (decimal)1 / (Decimal)e.ElapseMax * (Decimal)100, 100));
                    break;

                case BandwidthTester.TestStage.SpeedTestStart:
                    // The speed-test total is the tester's maximum speed; later progress events
                    // only move the current value.
                    cefSpeedBar.CallJsFunction("SetTotal", e.MaxSpeed);
                    cefSpeedBar.CallJsFunction("SetCurrent", e.Speed);
                    cefSpeedBar.CallJsFunction("SetUOM", "kbps");
                    e.Status = "";
                    break;

                case BandwidthTester.TestStage.SpeedTestProgress:
                    // speed testing progress
                    cefSpeedBar.CallJsFunction("SetCurrent", e.Speed);
                    break;

                case BandwidthTester.TestStage.TestStart:
                    break;
            }

            cefSpeedBar.CallJsFunction("SetStatus", e.Status);
        }

        /// <summary>
        /// Shows the results of a finished test: the ingest location, the adjusted data rate, the
        /// resolution table and, when a log file exists, the logs link. OnTestBandwidthDone then
        /// re-enables navigation.
        /// </summary>
        private void OnTestBandwidthSuccess(TestBandwidthEventArgs e)
        {
            if (e == null) return;

            bool blank = string.IsNullOrEmpty(e.BestLocationUrl);
            // When the default ingest label wins, the stored URL is empty, so Finish leaves
            // PreferredRtmpUrl empty.
            _bestLocationUrl = ParentProps.DefaultIngestLabel.Equals(e.BestLocationName) ? "" : e.BestLocationUrl;
            lnkAutoIngestResult.Text = string.Format(GetLocalizedText("fmtAutoIngestAfter"),
                    blank ? ParentProps.AutoIngestLabel : e.BestLocationName);
            lnkAutoIngestResult.Links.Clear();
            var lk = lnkAutoIngestResult.Links.Add(lnkAutoIngestResult.Text.LastIndexOf('('), 3);
            lk.Name = IngestLinkName;
            lnkAutoIngestResult.Show();

            _dataRate = Math.Max(e.SuggestedMaxRate - MaxrateAllowance, MinimumMaxrate);
            // The adjusted rate, for example 3500 - 100 = 3400, goes into the localized bitrate
            // text, whose "(?)" link opens the data-rate tip.
            lnkAutoBitrateResult.Text = string.Format(GetLocalizedText("fmtAutoBitrateResult"), _dataRate);
            lnkAutoBitrateResult.Links.Clear();
            lk = lnkAutoBitrateResult.Links.Add(lnkAutoBitrateResult.Text.LastIndexOf('('), 3);
            lk.Name = DataRateLinkName;
            lnkAutoBitrateResult.Show();


            lblAutoBitrateResult.Show();

            picLegendColor.Show();
            lblLegendText.Show();

            lnkTip.Text = "";
            lnkTip.Show();

            // false makes the list compute real checks from _dataRate and the host's hardware
            // score.
            UpdateResolutionList(false);

            if (!string.IsNullOrEmpty(e.LogFile) && File.Exists(e.LogFile))
            {
                lnkLogs.Tag = e.LogFile;
                lnkLogs.Show();
            }

            // Falls back to the channel's log path; any exception from the file checks is
            // swallowed, and the link stays hidden.
            if (!lnkLogs.Visible)
            {
                try
                {
                    DirectoryInfo di = new DirectoryInfo(Assembly.GetExecutingAssembly().Location);
                    FileInfo fi = new FileInfo(Channel.BandwidthTestLogfile);
                    if (fi.Exists)
                    {
                        lnkLogs.Tag = fi.FullName;
                        lnkLogs.Show();
                    }
                }
                catch
                {
                }
            }

            OnTestBandwidthDone(e);
        }

        /// <summary>
        /// A cancelled test stops the tester and closes the wizard. A failure with no readings
        /// shows an error and returns to the credentials page, and a failure with readings is
        /// treated as done without filling in results.
        /// </summary>
        private void OnTestBandwidthFailure(TestBandwidthEventArgs e)
        {
            if (e == null) return;

            if (e.Canceled)
            {
                if (_bwTester != null) _bwTester.Stop();
                Close();
                return;
            }

            if (e.Readings == null || e.Readings.Count == 0)
            {
                ParentProps.ShowError(this, GetLocalizedText("lblBwTestFailed"), Text);
                GoToPreviousPage();
                return;
            }

            OnTestBandwidthDone(e);
        }

        void OnTestBandwidthDone(TestBandwidthEventArgs e)
        {
            // oauth is notified before e is checked, so that call happens even for a null event.
            oauth.OnAfterTestBandwidth();
            if (e == null) return;

            cefSpeedBar.Hide();
            pnlDataRate.Refresh();
            btnRedoTest.Show();
            btnRedoTest.Enabled = btnNext.Enabled = btnBack.Enabled = true;
            _bwTestDone = true;
            Refresh();
        }

        /// <summary>
        /// Scans DefaultResolutions from the last entry down and returns the area of the first
        /// entry whose MinDataRate is at most dataRate; if none qualifies, the base result stands.
        /// For entries needing 1000, 2000 and 3500 and a rate of 2400, the scan skips 3500 and
        /// returns the middle entry's width times height.
        /// </summary>
        protected override Int64 GetMaxPixelsByDataRate(Int32 dataRate)
        {
            Int64 maxPixels = base.GetMaxPixelsByDataRate(dataRate);

            for (Int32 i = DefaultResolutions.Count - 1; i >= 0; i--)
            {
                Resolution res = DefaultResolutions[i];
                if (dataRate < res.MinDataRate) continue;

                maxPixels = res.Width * res.Height;
                break;
            }

            return maxPixels;
        }

        /// <summary>
        /// Rebuilds one row per DefaultResolutions entry, with an upload check (area within the
        /// pixel limit for _dataRate) and a hardware check (score capable of that area). When not
        /// initializing, the last row passing both checks becomes _newMixerRes and is selected, or
        /// the first row is selected when none passes.
        /// </summary>
        private void UpdateResolutionList(bool init)
        {
            var list = DefaultResolutions;
            if (list == null || list.Count == 0) return;

            lvwResolutions.Show();

            Int64 currMaxPx = init ? 0 : GetMaxPixelsByDataRate(_dataRate);
            WinSPR weiScore = init ? null : Host.GetWeiScore();

            lvwResolutions.BeginUpdate();
            lvwResolutions.Items.Clear();
            _maxResIndex = -1;

            for (int i = 0; i < list.Count; i++)
            {
                var res = list[i];
                var item = lvwResolutions.Items.Add(res.Desc);
                item.UseItemStyleForSubItems = false;
                // With init the area is -1, so 0 >= -1 marks every upload cell as passing while
                // every hardware cell fails; weiScore stays null then and is never used, because
                // !init is tested first.
                var w = init ? -1 : res.Width * res.Height;
                bool isAllowedToUpload = currMaxPx >= w;

                var sub = item.SubItems.Add(isAllowedToUpload ? "/" : "X");
                sub.Name = isAllowedToUpload ? UploadChkKey : UploadUnchkKey;

                bool supportsRes = !init && weiScore.IsResCapable(w);

                sub = item.SubItems.Add(supportsRes ? "/" : "X");
                sub.Name = supportsRes ? HwChkKey : HwUnchkKey;

                if (!init)
                {
                    // Later rows overwrite earlier ones, so the result is the last passing row in
                    // list order.
                    if (isAllowedToUpload && supportsRes)
                    {
                        _newMixerRes = res;
                        _newMixerPixels = w;
                        _maxResIndex = i;
                    }
                }
            }

            lvwResolutions.EndUpdate();

            // Selecting a row raises SelectedIndexChanged, which fills in the tip text.
            if (!init)
            {
                if (_maxResIndex >= 0)
                {
                    var item = lvwResolutions.Items[_maxResIndex];
                    item.Selected = true;
                }
                else lvwResolutions.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Back is enabled past page 0 and Next always, and Next reads Finish on the last page;
        /// nothing changes when the page did not move.
        /// </summary>
        private void UpdateButtons()
        {
            if (_activePage == _previousPage) return;

            btnBack.Enabled = _activePage > 0;
            btnNext.Enabled = true;
            if (_activePage < _lastPage) btnNext.Text = GetLocalizedText("btnNext", "Next");
            else btnNext.Text = GetLocalizedText("btnFinishWizard", "Finish");
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // In add and referrer modes cancelling also drops the OAuth authorization and saves
            // that state; edit mode keeps it.
            if (Mode == AUTOSETUP_MODE_ADD || Mode == AUTOSETUP_MODE_ADD_REFERRER) oauth.DeauthorizeAndSave();
            Close();
        }

        /// <summary>
        /// Stops a running test and detaches the load callback; any result other than OK becomes
        /// Cancel. A ticked opt-out box sends its choice after the base handler runs.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (_bwTester != null) _bwTester.Stop();
            if (cefSpeedBar != null) cefSpeedBar.LoadEnd = null;

            if (DialogResult != DialogResult.OK) DialogResult = DialogResult.Cancel;

            base.OnClosing(e);

            if (neverShowAgain.Checked) SendOptOutChoice(1, 1);
        }

        /// <summary>
        /// Calls the host's CallFunction through reflection, ignoring case, with the request name,
        /// choice and reason; any failure, including a host without that method, is ignored.
        /// </summary>
        private void SendOptOutChoice(SByte choice, UInt32 reason)
        {
            // send choice to QuameLix
            try
            {
                Host.GetType().InvokeMember("CallFunction", BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, Host, new object[] {
                    "SendChannelWizardOptOutRequest", choice
                , reason });
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Also called from the timer thread with null arguments; off the UI thread it re-posts
        /// itself with BeginInvoke and returns. On a valid page it advances, clamped to _lastPage,
        /// so Next on the last page leaves the page unchanged and ShowPage calls Finish.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => { this.btnNext_Click(null, null); }));
                return;
            }

            if (ValidatePage())
            {
                _previousPage = _activePage++;
                if (_activePage > _lastPage) _activePage = _lastPage;

                // UpdateChannel runs before ShowPage, so the test started on page 1 sees the
                // service name and username.
                UpdateChannel();
                UpdateButtons();
                ShowPage();
            }
        }

        /// <summary>
        /// Only page 0 has a check, the account validation; page 1 always passes.
        /// </summary>
        bool ValidatePage()
        {
            bool isValid = true;

            switch (_activePage)
            {
                case 0:
                    isValid = ValidateAccount();
                    break;

                case 1:
                    break;
            }

            return isValid;
        }

        void UpdateChannel()
        {
            if (_activePage >= 0)
            {
                Channel.ServiceName = ServiceName;
                Channel.Username = oauth.Username;
            }
        }

        private void neverShowAgain_CheckedChanged(object sender, EventArgs e)
        {
            // Ticking the opt-out box disables Back and Next. Unticking restores them through
            // UpdateButtons and ShowPage, which act only when the page differs from _previousPage.
            if (neverShowAgain.Checked) btnNext.Enabled = btnBack.Enabled = false;
            else
            {
                UpdateButtons();
                ShowPage();
            }
        }

        /// <summary>
        /// Records the service name and username, then ends the dialog with OK without validating
        /// the account or running a test.
        /// </summary>
        private void btnSkipWizard_Click(object sender, EventArgs e)
        {
            UpdateChannel();
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Owner-draws each cell: a selection, hover or background fill, an icon on the recommended
        /// row's first cell, centred text, and on columns 1 and 2 a check or cross image chosen by
        /// whether the cell text is "/".
        /// </summary>
        private void lvRecommended_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // draw highlight first
            Color col = (e.Item.Selected ? _selColor : _hovIndex == e.ItemIndex ? _hovColor : lvwResolutions.BackColor);
            SolidBrush brs = new SolidBrush(col);
            var rc = e.Bounds;
            e.Graphics.FillRectangle(brs, rc);
            brs.Dispose();

            if (e.ColumnIndex == 0)
            {
                // draw the icon
                if (_maxResIndex == e.ItemIndex) // draw the highest possible res here
                {
                    Bitmap bmp = DailyMotion.Properties.Resources.img_icon;
                    rc = e.Bounds;
                    var w = bmp.Width;
                    var h = bmp.Height;
                    // The icon sits two icon widths in from the cell's left edge and is centred
                    // vertically.
                    var x = rc.X + (int)(w * 2);
                    var y = rc.Y + (rc.Height - h) / 2;

                    e.Graphics.DrawImage(bmp, x, y, w, h);
                }
            }

            // The text is drawn before the images, so in the check columns the image covers the
            // "/" or "X".
            e.DrawText(TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            if (e.ColumnIndex == 1 || e.ColumnIndex == 2)
            {
                Image img;
                switch (e.SubItem.Text)
                {
                    case "/":
                        img = DailyMotion.Properties.Resources.img_check;
                        break;

                    default:
                        img = DailyMotion.Properties.Resources.img_x;
                        break;
                }

                rc = e.Bounds;
                var w = img.Width;
                var h = img.Height;
                var x = rc.X + (rc.Width - w) / 2;
                var y = rc.Y + (rc.Height - h) / 2;

                e.Graphics.DrawImage(img, x, y, w, h);
            }
        }

        /// <summary>
        /// Fills the header cell inside its edges, draws lines along the bottom and right sides,
        /// and centres bold header text; each pen, brush, font and format created here is disposed.
        /// </summary>
        private void lvRecommended_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            Rectangle rc = e.Bounds;
            SolidBrush brs = new SolidBrush(lvwResolutions.BackColor);
            var rcBg = rc;
            // At scale 1 the fill runs from 3 px inside the left and top edges to 1 px inside the
            // right and bottom edges.
            rcBg.Offset((int)x1f, (int)y1f);
            rcBg.Inflate(-(int)(2 * x1f), -(int)(2 * y1f));
            e.Graphics.FillRectangle(brs, rcBg);
            brs.Dispose();
            // draw border for the lower area of the header
            Pen pen = new Pen(_lvBorderColor);
            e.Graphics.DrawLines(pen, new[] { new Point(rc.Left, (int)(rc.Bottom - y1f)), new Point(rc.Right, (int)(rc.Bottom - y1f)), new Point(rc.Right, rc.Top) });
            pen.Dispose();

            if (!string.IsNullOrEmpty(e.Header.Text))
            {
                Font fnt = new Font(e.Font, FontStyle.Bold);
                SolidBrush brsf = new SolidBrush(ForeColor);
                SizeF sizF = e.Graphics.MeasureString(e.Header.Text, fnt);
                var y = rc.Top + (rc.Height - (int)sizF.Height) / 2;
                Rectangle rect = new Rectangle(new Point(rc.X, y), rc.Size);
                StringFormat format = new StringFormat { Alignment = StringAlignment.Center };

                e.Graphics.DrawString(e.Header.Text, fnt, brsf, rect, format);

                format.Dispose();
                fnt.Dispose();
                brsf.Dispose();
            }
        }

        private void lvwResolutions_MouseMove(object sender, MouseEventArgs e)
        {
            ListViewItem item = lvwResolutions.GetItemAt(e.X, e.Y);
            // The list is repainted only when the hovered row changes.
            if (item != null && item.Index != _hovIndex)
            {
                _hovIndex = item.Index;
                lvwResolutions.Refresh();
            }
        }

        private void lvwResolutions_MouseLeave(object sender, EventArgs e)
        {
            // -1 matches no row, which clears the hover fill on the next paint.
            _hovIndex = -1;
            lvwResolutions.Refresh();
        }

        /// <summary>
        /// Shows a tip when the selected row fails the upload or hardware check. The tip text holds
        /// one or two "(?)" markers; the upload link takes the first and the hardware link the
        /// last, so when both fail they land on separate markers.
        /// </summary>
        private void lvRecommended_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvwResolutions.SelectedItems.Count == 0) return;

            var item = lvwResolutions.SelectedItems[0];
            bool up = item.SubItems[UploadColIdx].Text == "X";
            bool hw = item.SubItems[HwColIdx].Text == "X";
            if (up || hw)
            {
                // show the note
                if (up && hw) lnkTip.Text = string.Format(GetLocalizedText("lblTip"), GetLocalizedText("lblTipRequiredUploadAndHw"));
                else if (up) lnkTip.Text = string.Format(GetLocalizedText("lblTip"), GetLocalizedText("lblTipRequiredUpload"));
                else lnkTip.Text = string.Format(GetLocalizedText("lblTip"), GetLocalizedText("lblTipRequiredHw"));

                // find the start and end index of the links
                lnkTip.Links.Clear();
                if (up)
                {
                    // first link
                    var lk = lnkTip.Links.Add(lnkTip.Text.IndexOf("(?)"), 3);
                    lk.Name = UploadLinkName;
                }

                if (hw)
                {
                    var lk = lnkTip.Links.Add(lnkTip.Text.LastIndexOf("(?)"), 3);
                    lk.Name = HwLinkName;
                }
            }
            else lnkTip.Text = "";
        }

        private void btnRedoTest_Click(object sender, EventArgs e)
        {
            ValidateAccount();
            TestBw();
        }

        /// <summary>
        /// Shows the tooltip for a link and is also called by lnk_MouseMove on each move over a
        /// hovered link. The last position and link name stay in toolTip1.Tag, so a repeat call at
        /// the same spot for the same link does nothing. The text comes from the resource
        /// "linktip_" plus the name, and empty text shows nothing.
        /// </summary>
        private void rtb_LinkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
        {
            Control ctrl = (Control)sender;
            Point pos = ctrl.PointToClient(Control.MousePosition);
            // The tooltip appears 10 px right of and 18 px below the cursor.
            pos.Offset(10, 18);

            object[] val;
            if (toolTip1.Tag != null)
            {   // Avoid unnecessary reinvocation
                val = toolTip1.Tag as object[];
                if (val != null && val.Length == 2 && Object.Equals(val[1], e.Link.Name) && pos.Equals(val[0])) return;
            }

            string resMsg = string.Format("linktip_{0}", e.Link.Name);
            StringBuilder msgBuilder = new StringBuilder(GetLocalizedText(resMsg));
            if (msgBuilder.Length == 0) return;

            switch (e.Link.Name)
            {
                case IngestLinkName: // ingest link clicked
                    break;

                case DataRateLinkName: // maxrate link clicked

                    // The data-rate tip has three forms: above MaxBitrate it names _maxRes; below
                    // it names _newMixerRes, or _minRes when that is null; equal keeps the base
                    // text.
                    if (_dataRate > MaxBitrate)
                    {
                        msgBuilder.Length = 0; // clear string builder first
                        msgBuilder.AppendFormat(GetLocalizedText(string.Format("{0}_over", resMsg)), _dataRate, _maxRes.Desc);
                    }
                    else if (_dataRate < MaxBitrate)
                    {
                        msgBuilder.Length = 0; // clear string builder first
                        if (_newMixerRes == null)
                            msgBuilder.AppendFormat(GetLocalizedText(string.Format("{0}_under1", resMsg)), _dataRate,
                                _minRes.Desc);
                        else
                            msgBuilder.AppendFormat(GetLocalizedText(string.Format("{0}_under", resMsg)), _dataRate,
                                _newMixerRes.Desc);
                    }

                    break;

                case UploadLinkName: // upload link clicked
                    // The upload tip's placeholders are replaced as literal text, not through
                    // string.Format.
                    msgBuilder = msgBuilder.Replace("{0}", _minRes.Desc);
                    msgBuilder = msgBuilder.Replace("{1}", _maxRes.Desc);
                    break;

                case HwLinkName: // hardware link clicked
                    break;
            }

            // Shown for three times AutoPopDelay, which is 15000 ms with the designer's 5000.
            toolTip1.Show(msgBuilder.ToString(), ctrl, pos, toolTip1.AutoPopDelay * 3);
            toolTip1.Tag = new object[] { pos, e.Link.Name };
        }

        /// <summary>
        /// Finds the link in the Hover state by reading the non-public LinkLabel.Link.State
        /// property through reflection. With no hovered link all tooltips are removed; otherwise
        /// that link's tip is shown as if it were clicked.
        /// </summary>
        private void lnk_MouseMove(object sender, MouseEventArgs e)
        {
            LinkLabel lnk = sender as LinkLabel;
            if (lnk == null) return;
            Type linkType = (typeof(LinkLabel.Link));
            LinkLabel.Link _hoverLink = null;

            // Enumerate the links to see which one we're hovering over
            foreach (LinkLabel.Link link in lnk.Links)
            {
                PropertyInfo pi = linkType.GetProperty("State",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                LinkState state = (LinkState)pi.GetValue(link, null);
                if (state == LinkState.Hover)
                {
                    // if so, break
                    _hoverLink = link;
                    break;
                }
            }

            if (_hoverLink == null)
                toolTip1.RemoveAll();
            else
                rtb_LinkClicked(sender,
                    new LinkLabelLinkClickedEventArgs(_hoverLink, MouseButtons.Left));
        }

        private void lnk_MouseEnter(object sender, EventArgs e)
        {
            // lnk_MouseMove never reads its event argument, so passing null is harmless.
            lnk_MouseMove(sender, null);
        }

        private void lnk_MouseLeave(object sender, EventArgs e)
        {
            toolTip1.RemoveAll();
        }

        /// <summary>
        /// Opens the log file with its associated program through the shell. A missing file or a
        /// failed start is ignored, and closing the Process object only releases its handle.
        /// </summary>
        private void lnkLogs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                FileInfo fi = new FileInfo(Convert.ToString(lnkLogs.Tag));
                if (fi.Exists)
                {

                    ProcessStartInfo psi = new ProcessStartInfo
                    {
                        FileName = fi.FullName,
                        UseShellExecute = true,
                    };

                    Process p = new Process();
                    try
                    {
                        p.StartInfo = psi;
                        p.Start();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        p.Close();
                        p.Dispose();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// With a saved authorization the account box shows the username and the button offers to
        /// deauthorize. Without one, the box is cleared, the button offers to authorize and the
        /// hint label covers the box.
        /// </summary>
        void RefreshUIAuthorizedState()
        {
            if (oauth.HasSavedAuthorization)
            {
                txtUsername.Text = oauth.Username;
                btnAuthorize.Text = GetLocalizedText("lblDeauthorize");
            }

            else
            {
                txtUsername.Text = "";
                btnAuthorize.Text = GetLocalizedText("btnAuthorize");
            }

            lblClickAuthorize.Visible = !oauth.HasSavedAuthorization;
        }

        /// <summary>
        /// Switches between authorized and not authorized, then refreshes the account row; if an
        /// authorization now exists, the wizard advances by itself.
        /// </summary>
        private void btnAuth_Click(object sender, EventArgs e)
        {
            oauth.ToggleAuthorization(this);
            ProceedIfAuthorized();
        }
        #endregion

        #region IDisposable members

        /// <summary>
        /// Unhooks the designer-wired handlers listed, drops the logo image and both oauth
        /// references, and disposes the browser control before the components container. With oauth
        /// cleared, a pending auto-advance timer no longer clicks Next.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            btnCancel.Click -= new System.EventHandler(this.btnCancel_Click);
            btnBack.Click -= new System.EventHandler(this.btnBack_Click);
            btnNext.Click -= new System.EventHandler(this.btnNext_Click);
            btnRedoTest.Click -= new System.EventHandler(this.btnRedoTest_Click);
            neverShowAgain.CheckedChanged -= new System.EventHandler(this.neverShowAgain_CheckedChanged);
            btnSkipWizard.Click -= new System.EventHandler(this.btnSkipWizard_Click);
            lvwResolutions.DrawColumnHeader -= new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.lvRecommended_DrawColumnHeader);
            lvwResolutions.DrawSubItem -= new System.Windows.Forms.DrawListViewSubItemEventHandler(this.lvRecommended_DrawSubItem);
            lvwResolutions.MouseLeave -= new System.EventHandler(this.lvwResolutions_MouseLeave);
            lvwResolutions.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.lvwResolutions_MouseMove);
            lvwResolutions.SelectedIndexChanged -= new System.EventHandler(this.lvRecommended_SelectedIndexChanged);
            lnkAutoBitrateResult.MouseLeave -= new System.EventHandler(this.lnk_MouseLeave);
            lnkAutoBitrateResult.LinkClicked -= new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.rtb_LinkClicked);
            lnkAutoBitrateResult.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.lnk_MouseMove);
            lnkAutoBitrateResult.MouseEnter -= new System.EventHandler(this.lnk_MouseEnter);
            lnkAutoIngestResult.MouseLeave -= new System.EventHandler(this.lnk_MouseLeave);
            lnkAutoIngestResult.LinkClicked -= new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.rtb_LinkClicked);
            lnkAutoIngestResult.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.lnk_MouseMove);
            lnkAutoIngestResult.MouseEnter -= new System.EventHandler(this.lnk_MouseEnter);
            lnkLogs.LinkClicked -= new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkLogs_LinkClicked);
            lnkTip.MouseLeave -= new System.EventHandler(this.lnk_MouseLeave);
            lnkTip.LinkClicked -= new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.rtb_LinkClicked);
            lnkTip.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.lnk_MouseMove);
            lnkTip.MouseEnter -= new System.EventHandler(this.lnk_MouseEnter);
            pictureBox1.Image = null;
            this._oAuth = this.oauth = null;
            if (cefSpeedBar != null)
            {
                cefSpeedBar.Dispose();
                cefSpeedBar = null;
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
        /// Controls created by InitializeComponent; the four rows it adds to the list stay until
        /// UpdateResolutionList clears and refills the list.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Panel pnlDataRate;
        private System.Windows.Forms.Panel pnlStart;
        private System.Windows.Forms.Label lblHint0;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblHint1;
        private System.Windows.Forms.Label lblUsername;
        private QuameLix.ControlLibrary.BorderlessTextField txtUsername;
        private System.Windows.Forms.Label lblPassword;
        private QuameLix.ControlLibrary.BorderlessTextField txtPassword;
        private System.Windows.Forms.CheckBox neverShowAgain;
        private System.Windows.Forms.Button btnSkipWizard;
        private System.Windows.Forms.Label lblAutoBitrateResult;
        /// <summary>
        /// Owner-drawn list whose cells are painted by the DrawSubItem and DrawColumnHeader
        /// handlers above.
        /// </summary>
        private QuameLix.ControlLibrary.ListViewEx lvwResolutions;
        private System.Windows.Forms.ColumnHeader colResolution;
        private System.Windows.Forms.ColumnHeader colReqUpload;
        private System.Windows.Forms.ColumnHeader colComputerHw;
        private System.Windows.Forms.Button btnRedoTest;
        private System.Windows.Forms.Label lblLegendText;
        private System.Windows.Forms.Panel pnlCreds;
        private System.Windows.Forms.Label lblHint01;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.LinkLabel lnkAutoBitrateResult;
        private System.Windows.Forms.LinkLabel lnkAutoIngestResult;
        private System.Windows.Forms.LinkLabel lnkTip;
        private System.Windows.Forms.LinkLabel lnkLogs;
        private System.Windows.Forms.PictureBox picLegendColor;
        /// <summary>
        /// Embedded browser control showing the speed-bar page, driven through CallJsFunction.
        /// </summary>
        private QuameLix.ControlLibrary.CefControl cefSpeedBar;
        private System.Windows.Forms.Button btnAuthorize;
        private System.Windows.Forms.Label lblUsername2;
        private System.Windows.Forms.Label lblClickAuthorize;

        /// <summary>
        /// Lays out both pages at the same size, with pnlDataRate hidden until ShowPage moves it to
        /// pnlStart's position. The list is owner-drawn, single-select and not scrollable, and its
        /// 1 x 23 image list gives rows a 23 px height. Enter triggers Next and Escape triggers
        /// Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoSetup));
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
            "360p",
            "X",
            "X"}, -1);
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem(new string[] {
            "480p",
            "X",
            "X"}, -1);
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem(new string[] {
            "540p",
            "X",
            "X"}, -1);
            System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem(new string[] {
            "720p",
            "X",
            "X"}, -1);
            this.btnBack = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlDataRate = new System.Windows.Forms.Panel();
            this.cefSpeedBar = new QuameLix.ControlLibrary.CefControl();
            this.picLegendColor = new System.Windows.Forms.PictureBox();
            this.lnkLogs = new System.Windows.Forms.LinkLabel();
            this.lnkTip = new System.Windows.Forms.LinkLabel();
            this.lnkAutoBitrateResult = new System.Windows.Forms.LinkLabel();
            this.lnkAutoIngestResult = new System.Windows.Forms.LinkLabel();
            this.lblLegendText = new System.Windows.Forms.Label();
            this.btnRedoTest = new System.Windows.Forms.Button();
            this.lblAutoBitrateResult = new System.Windows.Forms.Label();
            this.lvwResolutions = new QuameLix.ControlLibrary.ListViewEx();
            this.colResolution = new System.Windows.Forms.ColumnHeader();
            this.colReqUpload = new System.Windows.Forms.ColumnHeader();
            this.colComputerHw = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.pnlStart = new System.Windows.Forms.Panel();
            this.lblHint01 = new System.Windows.Forms.Label();
            this.lblHint0 = new System.Windows.Forms.Label();
            this.pnlCreds = new System.Windows.Forms.Panel();
            this.lblClickAuthorize = new System.Windows.Forms.Label();
            this.lblUsername2 = new System.Windows.Forms.Label();
            this.btnAuthorize = new System.Windows.Forms.Button();
            this.lblHint1 = new System.Windows.Forms.Label();
            this.lblUsername = new System.Windows.Forms.Label();
            this.txtPassword = new QuameLix.ControlLibrary.BorderlessTextField();
            this.txtUsername = new QuameLix.ControlLibrary.BorderlessTextField();
            this.lblPassword = new System.Windows.Forms.Label();
            this.neverShowAgain = new System.Windows.Forms.CheckBox();
            this.btnSkipWizard = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pnlDataRate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLegendColor)).BeginInit();
            this.pnlStart.SuspendLayout();
            this.pnlCreds.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnBack
            // 
            this.btnBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBack.BackColor = System.Drawing.Color.DimGray;
            this.btnBack.Location = new System.Drawing.Point(402, 644);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(63, 23);
            this.btnBack.TabIndex = 4;
            this.btnBack.Text = "Back";
            this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnNext
            // 
            this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNext.BackColor = System.Drawing.Color.DimGray;
            this.btnNext.Location = new System.Drawing.Point(471, 644);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(63, 23);
            this.btnNext.TabIndex = 5;
            this.btnNext.Text = "Next";
            this.btnNext.UseVisualStyleBackColor = false;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.BackColor = System.Drawing.Color.DimGray;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(545, 644);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(63, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Visible = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pnlDataRate
            // 
            this.pnlDataRate.Controls.Add(this.cefSpeedBar);
            this.pnlDataRate.Controls.Add(this.picLegendColor);
            this.pnlDataRate.Controls.Add(this.lnkLogs);
            this.pnlDataRate.Controls.Add(this.lnkTip);
            this.pnlDataRate.Controls.Add(this.lnkAutoBitrateResult);
            this.pnlDataRate.Controls.Add(this.lnkAutoIngestResult);
            this.pnlDataRate.Controls.Add(this.lblLegendText);
            this.pnlDataRate.Controls.Add(this.btnRedoTest);
            this.pnlDataRate.Controls.Add(this.lblAutoBitrateResult);
            this.pnlDataRate.Controls.Add(this.lvwResolutions);
            this.pnlDataRate.Location = new System.Drawing.Point(98, 327);
            this.pnlDataRate.Name = "pnlDataRate";
            this.pnlDataRate.Size = new System.Drawing.Size(461, 308);
            this.pnlDataRate.TabIndex = 1;
            this.pnlDataRate.Visible = false;
            // 
            // cefSpeedBar
            // 
            this.cefSpeedBar.ExternalFunctions = "js_to_c";
            this.cefSpeedBar.Location = new System.Drawing.Point(13, 53);
            this.cefSpeedBar.Name = "cefSpeedBar";
            this.cefSpeedBar.ResourceName = null;
            this.cefSpeedBar.Size = new System.Drawing.Size(400, 70);
            this.cefSpeedBar.TabIndex = 3;
            this.cefSpeedBar.Url = null;
            // 
            // picLegendColor
            // 
            this.picLegendColor.Image = ((System.Drawing.Image)(resources.GetObject("picLegendColor.Image")));
            this.picLegendColor.Location = new System.Drawing.Point(13, 229);
            this.picLegendColor.Name = "picLegendColor";
            this.picLegendColor.Size = new System.Drawing.Size(12, 12);
            this.picLegendColor.TabIndex = 56;
            this.picLegendColor.TabStop = false;
            // 
            // lnkLogs
            // 
            this.lnkLogs.ActiveLinkColor = System.Drawing.Color.CornflowerBlue;
            this.lnkLogs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkLogs.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkLogs.Location = new System.Drawing.Point(273, 229);
            this.lnkLogs.Name = "lnkLogs";
            this.lnkLogs.Size = new System.Drawing.Size(111, 13);
            this.lnkLogs.TabIndex = 55;
            this.lnkLogs.TabStop = true;
            this.lnkLogs.Text = "Show logs";
            this.lnkLogs.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lnkLogs.VisitedLinkColor = System.Drawing.Color.LightSteelBlue;
            this.lnkLogs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkLogs_LinkClicked);
            // 
            // lnkTip
            // 
            this.lnkTip.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkTip.DisabledLinkColor = System.Drawing.Color.CornflowerBlue;
            this.lnkTip.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.lnkTip.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkTip.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkTip.Location = new System.Drawing.Point(10, 258);
            this.lnkTip.Name = "lnkTip";
            this.lnkTip.Size = new System.Drawing.Size(440, 41);
            this.lnkTip.TabIndex = 10;
            this.lnkTip.Text = "The required bandwidth (?) and recommended hardware (?) is possibly not sufficient for the chosen resolution.";
            this.lnkTip.VisitedLinkColor = System.Drawing.Color.LightSteelBlue;
            this.lnkTip.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.rtb_LinkClicked);
            this.lnkTip.MouseEnter += new System.EventHandler(this.lnk_MouseEnter);
            this.lnkTip.MouseLeave += new System.EventHandler(this.lnk_MouseLeave);
            this.lnkTip.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lnk_MouseMove);
            // 
            // lnkAutoBitrateResult
            // 
            this.lnkAutoBitrateResult.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkAutoBitrateResult.DisabledLinkColor = System.Drawing.Color.CornflowerBlue;
            this.lnkAutoBitrateResult.LinkArea = new System.Windows.Forms.LinkArea(44, 47);
            this.lnkAutoBitrateResult.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkAutoBitrateResult.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkAutoBitrateResult.Location = new System.Drawing.Point(10, 29);
            this.lnkAutoBitrateResult.Name = "lnkAutoBitrateResult";
            this.lnkAutoBitrateResult.Size = new System.Drawing.Size(440, 14);
            this.lnkAutoBitrateResult.TabIndex = 9;
            this.lnkAutoBitrateResult.TabStop = true;
            this.lnkAutoBitrateResult.Text = "Capable throughput to target server was {0} (?)";
            this.lnkAutoBitrateResult.UseCompatibleTextRendering = true;
            this.lnkAutoBitrateResult.VisitedLinkColor = System.Drawing.Color.LightSteelBlue;
            this.lnkAutoBitrateResult.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.rtb_LinkClicked);
            this.lnkAutoBitrateResult.MouseEnter += new System.EventHandler(this.lnk_MouseEnter);
            this.lnkAutoBitrateResult.MouseLeave += new System.EventHandler(this.lnk_MouseLeave);
            this.lnkAutoBitrateResult.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lnk_MouseMove);
            // 
            // lnkAutoIngestResult
            // 
            this.lnkAutoIngestResult.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkAutoIngestResult.DisabledLinkColor = System.Drawing.Color.CornflowerBlue;
            this.lnkAutoIngestResult.LinkArea = new System.Windows.Forms.LinkArea(30, 33);
            this.lnkAutoIngestResult.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkAutoIngestResult.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkAutoIngestResult.Location = new System.Drawing.Point(10, 10);
            this.lnkAutoIngestResult.Name = "lnkAutoIngestResult";
            this.lnkAutoIngestResult.Size = new System.Drawing.Size(440, 14);
            this.lnkAutoIngestResult.TabIndex = 8;
            this.lnkAutoIngestResult.TabStop = true;
            this.lnkAutoIngestResult.Text = "Best target server found: {0} (?)";
            this.lnkAutoIngestResult.UseCompatibleTextRendering = true;
            this.lnkAutoIngestResult.VisitedLinkColor = System.Drawing.Color.LightSteelBlue;
            this.lnkAutoIngestResult.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.rtb_LinkClicked);
            this.lnkAutoIngestResult.MouseEnter += new System.EventHandler(this.lnk_MouseEnter);
            this.lnkAutoIngestResult.MouseLeave += new System.EventHandler(this.lnk_MouseLeave);
            this.lnkAutoIngestResult.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lnk_MouseMove);
            // 
            // lblLegendText
            // 
            this.lblLegendText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLegendText.Location = new System.Drawing.Point(28, 229);
            this.lblLegendText.Name = "lblLegendText";
            this.lblLegendText.Size = new System.Drawing.Size(212, 13);
            this.lblLegendText.TabIndex = 5;
            this.lblLegendText.Text = "Recommended setting";
            // 
            // btnRedoTest
            // 
            this.btnRedoTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRedoTest.BackColor = System.Drawing.Color.DimGray;
            this.btnRedoTest.Location = new System.Drawing.Point(390, 224);
            this.btnRedoTest.Name = "btnRedoTest";
            this.btnRedoTest.Size = new System.Drawing.Size(63, 23);
            this.btnRedoTest.TabIndex = 6;
            this.btnRedoTest.Text = "Redo test";
            this.btnRedoTest.UseVisualStyleBackColor = false;
            this.btnRedoTest.Click += new System.EventHandler(this.btnRedoTest_Click);
            // 
            // lblAutoBitrateResult
            // 
            this.lblAutoBitrateResult.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAutoBitrateResult.Location = new System.Drawing.Point(10, 53);
            this.lblAutoBitrateResult.Name = "lblAutoBitrateResult";
            this.lblAutoBitrateResult.Size = new System.Drawing.Size(440, 39);
            this.lblAutoBitrateResult.TabIndex = 2;
            this.lblAutoBitrateResult.Text = "Based on the choice below, the wizard will pre-configure your channel settings to match the desired resolution. Your recommended resolution is:";
            // 
            // lvwResolutions
            // 
            this.lvwResolutions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lvwResolutions.AutoArrange = false;
            this.lvwResolutions.BackColor = System.Drawing.Color.FromArgb(33, 33, 33);
            this.lvwResolutions.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvwResolutions.CausesValidation = false;
            this.lvwResolutions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colResolution,
            this.colReqUpload,
            this.colComputerHw});
            this.lvwResolutions.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.lvwResolutions.FullRowSelect = true;
            this.lvwResolutions.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvwResolutions.HideSelection = false;
            listViewItem2.Tag = "";
            this.lvwResolutions.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3,
            listViewItem4});
            this.lvwResolutions.LabelWrap = false;
            this.lvwResolutions.Location = new System.Drawing.Point(13, 95);
            this.lvwResolutions.LockHeader = true;
            this.lvwResolutions.MultiSelect = false;
            this.lvwResolutions.Name = "lvwResolutions";
            this.lvwResolutions.OwnerDraw = true;
            this.lvwResolutions.Scrollable = false;
            this.lvwResolutions.ShowGroups = false;
            this.lvwResolutions.ShowItemToolTips = true;
            this.lvwResolutions.Size = new System.Drawing.Size(440, 125);
            this.lvwResolutions.SmallImageList = this.imageList1;
            this.lvwResolutions.TabIndex = 3;
            this.lvwResolutions.UseCompatibleStateImageBehavior = false;
            this.lvwResolutions.View = System.Windows.Forms.View.Details;
            this.lvwResolutions.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.lvRecommended_DrawColumnHeader);
            this.lvwResolutions.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.lvRecommended_DrawSubItem);
            this.lvwResolutions.SelectedIndexChanged += new System.EventHandler(this.lvRecommended_SelectedIndexChanged);
            this.lvwResolutions.MouseLeave += new System.EventHandler(this.lvwResolutions_MouseLeave);
            this.lvwResolutions.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvwResolutions_MouseMove);
            // 
            // colResolution
            // 
            this.colResolution.Name = "colResolution";
            this.colResolution.Text = "Resolution";
            this.colResolution.Width = 118;
            // 
            // colReqUpload
            // 
            this.colReqUpload.Name = "colReqUpload";
            this.colReqUpload.Text = "Required Upload";
            this.colReqUpload.Width = 118;
            // 
            // colComputerHw
            // 
            this.colComputerHw.Name = "colComputerHw";
            this.colComputerHw.Text = "Computer Hardware";
            this.colComputerHw.Width = 117;
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth4Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(1, 23);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // pnlStart
            // 
            this.pnlStart.Controls.Add(this.lblHint01);
            this.pnlStart.Controls.Add(this.lblHint0);
            this.pnlStart.Controls.Add(this.pnlCreds);
            this.pnlStart.Location = new System.Drawing.Point(98, 15);
            this.pnlStart.Name = "pnlStart";
            this.pnlStart.Size = new System.Drawing.Size(461, 308);
            this.pnlStart.TabIndex = 0;
            // 
            // lblHint01
            // 
            this.lblHint01.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblHint01.Location = new System.Drawing.Point(7, 48);
            this.lblHint01.Name = "lblHint01";
            this.lblHint01.Size = new System.Drawing.Size(295, 13);
            this.lblHint01.TabIndex = 1;
            this.lblHint01.Text = "This wizard will help you setup your Dailymotion channel.";
            // 
            // lblHint0
            // 
            this.lblHint0.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblHint0.Location = new System.Drawing.Point(8, 10);
            this.lblHint0.Name = "lblHint0";
            this.lblHint0.Size = new System.Drawing.Size(440, 28);
            this.lblHint0.TabIndex = 0;
            this.lblHint0.Text = "QuameLix has detected that no streaming channels are currently setup on your account. When you signed up for QuameLix, your account was associated with Dailymotion.";
            // 
            // pnlCreds
            // 
            this.pnlCreds.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlCreds.Controls.Add(this.lblClickAuthorize);
            this.pnlCreds.Controls.Add(this.lblUsername2);
            this.pnlCreds.Controls.Add(this.btnAuthorize);
            this.pnlCreds.Controls.Add(this.lblHint1);
            this.pnlCreds.Controls.Add(this.lblUsername);
            this.pnlCreds.Controls.Add(this.txtPassword);
            this.pnlCreds.Controls.Add(this.txtUsername);
            this.pnlCreds.Controls.Add(this.lblPassword);
            this.pnlCreds.Location = new System.Drawing.Point(11, 75);
            this.pnlCreds.Name = "pnlCreds";
            this.pnlCreds.Size = new System.Drawing.Size(440, 136);
            this.pnlCreds.TabIndex = 2;
            // 
            // lblClickAuthorize
            // 
            this.lblClickAuthorize.BackColor = System.Drawing.Color.White;
            this.lblClickAuthorize.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblClickAuthorize.ForeColor = System.Drawing.Color.DarkGray;
            this.lblClickAuthorize.Location = new System.Drawing.Point(88, 51);
            this.lblClickAuthorize.Name = "lblClickAuthorize";
            this.lblClickAuthorize.Padding = new System.Windows.Forms.Padding(3, 1, 0, 0);
            this.lblClickAuthorize.Size = new System.Drawing.Size(238, 23);
            this.lblClickAuthorize.TabIndex = 55;
            this.lblClickAuthorize.Text = "Click Authorize to link your Dailymotion account";
            this.lblClickAuthorize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblClickAuthorize.Visible = false;
            // 
            // lblUsername2
            // 
            this.lblUsername2.BackColor = System.Drawing.Color.Black;
            this.lblUsername2.ForeColor = System.Drawing.Color.White;
            this.lblUsername2.Location = new System.Drawing.Point(21, 51);
            this.lblUsername2.Name = "lblUsername2";
            this.lblUsername2.Size = new System.Drawing.Size(66, 23);
            this.lblUsername2.TabIndex = 54;
            this.lblUsername2.Text = "Account:";
            this.lblUsername2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnAuthorize
            // 
            this.btnAuthorize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAuthorize.BackColor = System.Drawing.Color.DimGray;
            this.btnAuthorize.Location = new System.Drawing.Point(329, 51);
            this.btnAuthorize.Name = "btnAuthorize";
            this.btnAuthorize.Size = new System.Drawing.Size(89, 22);
            this.btnAuthorize.TabIndex = 7;
            this.btnAuthorize.Text = "Authorize";
            this.btnAuthorize.UseVisualStyleBackColor = false;
            this.btnAuthorize.Click += new System.EventHandler(this.btnAuth_Click);
            // 
            // lblHint1
            // 
            this.lblHint1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblHint1.Location = new System.Drawing.Point(21, 20);
            this.lblHint1.Name = "lblHint1";
            this.lblHint1.Size = new System.Drawing.Size(396, 26);
            this.lblHint1.TabIndex = 0;
            this.lblHint1.Text = "Please enter your Dailymotion credentials.";
            // 
            // lblUsername
            // 
            this.lblUsername.BackColor = System.Drawing.Color.Black;
            this.lblUsername.Location = new System.Drawing.Point(21, 51);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lblUsername.Size = new System.Drawing.Size(66, 21);
            this.lblUsername.TabIndex = 1;
            this.lblUsername.Text = "Username:";
            this.lblUsername.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtPassword
            // 
            this.txtPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPassword.BackColor = System.Drawing.SystemColors.Window;
            this.txtPassword.Location = new System.Drawing.Point(88, 81);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.ReadOnly = false;
            this.txtPassword.Size = new System.Drawing.Size(328, 21);
            this.txtPassword.TabIndex = 4;
            this.txtPassword.Visible = false;
            // 
            // txtUsername
            // 
            this.txtUsername.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtUsername.BackColor = System.Drawing.SystemColors.Window;
            this.txtUsername.Enabled = false;
            this.txtUsername.Location = new System.Drawing.Point(88, 52);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.PasswordChar = '\0';
            this.txtUsername.ReadOnly = true;
            this.txtUsername.Size = new System.Drawing.Size(238, 21);
            this.txtUsername.TabIndex = 2;
            // 
            // lblPassword
            // 
            this.lblPassword.BackColor = System.Drawing.Color.Black;
            this.lblPassword.Location = new System.Drawing.Point(21, 81);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lblPassword.Size = new System.Drawing.Size(66, 21);
            this.lblPassword.TabIndex = 3;
            this.lblPassword.Text = "Password:";
            this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblPassword.Visible = false;
            // 
            // neverShowAgain
            // 
            this.neverShowAgain.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.neverShowAgain.Location = new System.Drawing.Point(16, 641);
            this.neverShowAgain.Name = "neverShowAgain";
            this.neverShowAgain.Size = new System.Drawing.Size(347, 31);
            this.neverShowAgain.TabIndex = 2;
            this.neverShowAgain.Text = "I no longer want to be linked to Dailymotion.";
            this.neverShowAgain.UseVisualStyleBackColor = true;
            this.neverShowAgain.Visible = false;
            this.neverShowAgain.CheckedChanged += new System.EventHandler(this.neverShowAgain_CheckedChanged);
            // 
            // btnSkipWizard
            // 
            this.btnSkipWizard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSkipWizard.BackColor = System.Drawing.Color.DimGray;
            this.btnSkipWizard.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnSkipWizard.Location = new System.Drawing.Point(94, 644);
            this.btnSkipWizard.Name = "btnSkipWizard";
            this.btnSkipWizard.Size = new System.Drawing.Size(81, 23);
            this.btnSkipWizard.TabIndex = 3;
            this.btnSkipWizard.Text = "Skip wizard";
            this.btnSkipWizard.UseVisualStyleBackColor = false;
            this.btnSkipWizard.Visible = false;
            this.btnSkipWizard.Click += new System.EventHandler(this.btnSkipWizard_Click);
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 5000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = DailyMotion.Properties.Resources.logo;
            this.pictureBox1.Location = new System.Drawing.Point(12, 15);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(77, 62);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 11;
            this.pictureBox1.TabStop = false;
            // 
            // AutoSetup
            // 
            this.AcceptButton = this.btnNext;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(33, 33, 33);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(634, 680);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.btnSkipWizard);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.neverShowAgain);
            this.Controls.Add(this.pnlDataRate);
            this.Controls.Add(this.pnlStart);
            this.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AutoSetup";
            this.Text = "Channel Setup Wizard";
            this.pnlDataRate.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picLegendColor)).EndInit();
            this.pnlStart.ResumeLayout(false);
            this.pnlCreds.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
