/*
 * Provides the channel settings dialog for a live-video destination, with two ways to sign in: web
 * sign-in with an access token, or a manually entered stream key. SetChannelToUi loads saved
 * credentials, bitrate limits and the post-on and post-as lists, then decides whether to show the
 * embedded HTML wizard (cefWizard) or the classic controls. The wizard calls back through
 * cefWizard_ProcessJSCall and receives state as a serialized WizardConfig from setWizardConfig.
 * doTestsInWizard runs bandwidth and CPU tests and stores a TestResult in profile data;
 * getRecommendedBitrate and getRecommendedResolutionFps then pick a row of ResList_Adjusted. The
 * validate and save overrides turn the selected destination into channel RTMP config keys that
 * GeneratePostOptionsList reads back on the next load.
 */
using FacebookLive.ApiBase;
using FacebookLive.Properties;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using QuameLix.CommonUtils.Json;
using Channel = BriviRa.Quamelix.AddinFramework.Channel;
using ChannelPropsForm1 = BriviRa.StreamingSdk.ChannelPropsForm1;
using Utils = QuameLix.ControlLibrary.Utils;
using System.Globalization;
using QuameLix.ControlLibrary;
using BriviRa.Quamelix.AddinFramework.Models;
using QuameLix.Localization.Localize;

namespace FacebookLive
{
    public partial class FacebookLiveProps : ChannelPropsForm1
    {
        #region ProfileDataNames Class
        /// <summary>
        /// Shows a busy image over a form for the length of a using block. The constructor docks a
        /// picture box over the whole parent and brings it to the front. Dispose hides the box,
        /// removes it from the parent and disposes both the image and the box.
        /// </summary>
        internal class LoadingPanel : IDisposable
        {
            private Form Parent;
            private PictureBox _loadingIndicator;
            /// <summary>
            /// The box is built on first access and takes the parent's background colour, so Parent
            /// must be assigned before this property is read, as the constructor does.
            /// </summary>
            private PictureBox LoadingIndicator
            {
                get
                {
                    if (_loadingIndicator == null)
                        _loadingIndicator = new PictureBox()
                        {
                            BackColor = Parent.BackColor,
                            Image = BriviRa.Quamelix.AddinFramework.Properties.Resources.download,
                            SizeMode = PictureBoxSizeMode.CenterImage,
                            Dock = DockStyle.Fill
                        };
                    return _loadingIndicator;
                }
            }

            public LoadingPanel(Form parent)
            {
                Parent = parent;
                // Suspending layout around the Add means the parent runs one layout pass for the
                // new filled control instead of one per property change.
                Parent.SuspendLayout();
                Parent.Controls.Add(LoadingIndicator);
                Parent.ResumeLayout();
                ShowLoadingIndicator();
            }

            protected virtual void ShowLoadingIndicator()
            {
                LoadingIndicator.BringToFront();
                LoadingIndicator.Show();
            }

            protected virtual void HideLoadingIndicator()
            {
                LoadingIndicator.Hide();
            }

            public void Dispose()
            {
                HideLoadingIndicator();
                Parent.SuspendLayout();
                // The image is disposed and detached while the box is still in the parent, and the
                // box itself is disposed last, after it has left the Controls collection.
                LoadingIndicator.Image.Dispose();
                LoadingIndicator.Image = null;
                Parent.Controls.Remove(LoadingIndicator);
                Parent.ResumeLayout();
                LoadingIndicator.Dispose();
            }
        }

        /// <summary>
        /// Key names passed to GetProfileData and SetProfileData for the saved view mode, the last
        /// test result JSON and the chosen authentication mode.
        /// </summary>
        private class ProfileDataNames
        {
            internal const string ViewMode = "viewMode";
            internal const string LastTestResult = "lastTestResult";
            internal const string UseStreamKeyAuth = "useStreamKeyAuth";
        }
        /// <summary>
        /// Persisted as its integer value by the View property, so renumbering these members would
        /// change how existing saved profiles are read.
        /// </summary>
        private enum ViewMode
        {
            Advanced = 0,
            Wizard = 1
        }
        #endregion

        public static string ServiceName = "FacebookLive";
        public static string MenuName = "Facebook Live";
        /// <summary>
        /// A new Guid is built from the same literal on each read, so every instance and every call
        /// yields an equal service id.
        /// </summary>
        public override Guid _serviceId => new Guid("A785DACE-89C1-44E0-80B4-0880C0E55E9A");
        public static Bitmap ServiceIcon = FacebookLive.Properties.Resources.fblive_16;
        /// <summary>
        /// Shown in place of stream-key characters while the key box does not have focus.
        /// </summary>
        private const char maskChar = '*';
        /// <summary>
        /// A PasswordChar of '\0' turns masking off, so the key is readable while the box has
        /// focus.
        /// </summary>
        private const char unmaskChar = '\0';
        /// <summary>
        /// Upper bound for the video bitrate box before the rounded audio rate is subtracted in
        /// SetVideoBitrateLimits; for 130 audio the video maximum becomes 35870.
        /// </summary>
        private const int MaxBitrate = 36000;
        public const string AacKey = "AAC";
        /// <summary>
        /// Channel RTMP config key under which the id of the temporary live video created for a
        /// bandwidth test is kept until OnAfterTestBandwidth2 deletes it.
        /// </summary>
        private const string BandwidthTestVideoIdKey = "bwtVideoId";
        internal FacebookLiveAuth oauth;
        /// <summary>
        /// Rows of six numbers read as: a key into ResListByFps, width, height, the bitrate cap
        /// used by getRecommendedBitrate, the upper bitrate used for the maximum, and the lower
        /// bitrate threshold. Rows 4 and 6 repeat 720 and 1080 with keys 721 and 1081 so that they
        /// can map to 60 fps, and ResList_Adjusted raises only those two rows.
        /// </summary>
        internal static List<List<int>> ResList = new List<List<int>>
        {
            /*0*/ new List<int> { 240, 426, 240, 400, 700, 300 },
            /*1*/ new List<int> { 360, 640, 360, 750, 1000, 400 },
            /*2*/ new List<int> { 480, 854, 480, 1000, 2000, 500 },
            /*3*/ new List<int> { 720, 1280, 720, 2500, 4000, 1500 },
            /*4*/ new List<int> { 721, 1280, 720, 2500, 4000, 1500 },
            /*5*/ new List<int> { 1080, 1920, 1080, 4500, 6000, 3000 },
            /*6*/ new List<int> { 1081, 1920, 1080, 4500, 6000, 3000 }
        };
        /// <summary>
        /// Maps a row's first column to its frame rate; 721 and 1081 are the only keys that give
        /// 60, which keeps the 30 and 60 fps rows of the same height apart.
        /// </summary>
        internal static Dictionary<int, decimal> ResListByFps = new Dictionary<int, decimal>
            {
                { 240, 30 },
                { 360, 30 },
                { 480, 30 },
                { 720, 30 },
                { 721, 60 },
                { 1080, 30 },
                { 1081, 60 }
};
        /// <summary>
        /// Re-entry guard for the wizard's get-config, start-streaming and save callbacks; volatile
        /// so a write on one thread is seen by a read on another.
        /// </summary>
        private volatile bool isHandlingJsButtonClick;
        private FacebookLiveProps.ViewMode? viewMode;
        /// <summary>
        /// Last WizardConfig snapshot prepared by setWizardConfig; cfgLock covers filling and
        /// serializing it so that two threads cannot interleave their changes.
        /// </summary>
        WizardConfig cfg;
        readonly object cfgLock = new object();
        internal FacebookLiveStreamMonitor monitor;
        private fBalloontip balloonTip;
        /// <summary>
        /// Width and height last parsed by SetBalloonTip, from the encoder's chosen size or from
        /// the mixer size when no size is chosen; ChannelIsValid2 falls back to them.
        /// </summary>
        private int mixerWidth, mixerHeight;
        private decimal? _mixerFps, _closestFps;
        private JavaScriptSerializer jsonSerializer;
        /// <summary>
        /// Resolution JSON last sent to the balloon tip; null or empty makes SetBalloonTip take its
        /// create branch again.
        /// </summary>
        private string CurResJsonFlag = string.Empty;
        private decimal CurFpsJsonFlag;
        /// <summary>
        /// Per-instance copy of ResList adjusted for 60 fps and audio, built once by
        /// ResList_Adjusted.
        /// </summary>
        private List<List<int>> resList_Adjusted;
        private static List<decimal> supportedFps;
        /// <summary>
        /// Bounds derived from the audio rate by SetVideoBitrateLimits; minimumMaxrate is also
        /// checked in ChannelIsValid2 and sent to the wizard as min_bitrate.
        /// </summary>
        private int maximumMaxrate;
        private int minimumMaxrate;
        /// <summary>
        /// Set in SetChannelToUi for a new or preinstalled channel with no saved sign-in, so that
        /// the first successful wizard login applies the stored test recommendations.
        /// </summary>
        private bool setRecommendedValuesOnLogin;
        /// <summary>
        /// Current post-on target, shared between GeneratePostOptionsList, the combo handler, the
        /// wizard callbacks and setWizardConfig.
        /// </summary>
        private PostOnEnum postOn;
        /// <summary>
        /// Key of the selected post-as entry in "owner|target" form; setWizardConfig sends the part
        /// after the first '|' to the wizard.
        /// </summary>
        private string postAs2;
        private System.ComponentModel.IContainer components;
        protected override bool UseKbitAudioRate => true;
        internal string defaultIngestLabel;
        internal string AutoIngestLabel => string.Empty;
        /// <summary>
        /// The getter falls back to the localized default label on first read and stores it, so
        /// later reads skip the lookup until a setter call replaces it.
        /// </summary>
        internal string DefaultIngestLabel
        {
            set
            {
                defaultIngestLabel = value;
            }
            get
            {
                return defaultIngestLabel = defaultIngestLabel ?? GetLocalizedText("DefaultRTMPServer");
            }
        }
        private SocialInfo socialInfo;
        /// <summary>
        /// Scope lists that a user must hold to post to each target; UNKNONWN maps to null, and
        /// DoAuthForScopes then passes no scope list.
        /// </summary>
        private Dictionary<PostOnEnum, List<string>> postOnPermissions = new Dictionary<PostOnEnum, List<string>>
        {
            { PostOnEnum.EVENT, Api.EventScopeList },
            { PostOnEnum.GROUP_WALL, Api.GroupScopeList },
            { PostOnEnum.PAGE_WALL, Api.PageScopeList },
            { PostOnEnum.USER_WALL, Api.UserScopeList },
            { PostOnEnum.UNKNONWN, null }
        };
        /// <summary>
        /// Shared across instances; filled on first read of FpsFactor.
        /// </summary>
        static decimal? fpsFactor;
        /// <summary>
        /// Encoder dialog captured in OnVideoEncodingConfigBeforeShowDialog so that
        /// OnAfterInitFields can reset its buffer fields.
        /// </summary>
        private QuameLix.ControlLibrary.VideoEncodingConfig custVec;
        /// <summary>
        /// The designer path returns right after InitializeComponent, so no auth object or handlers
        /// exist there.
        /// </summary>
        public FacebookLiveProps()
        {
            InitializeComponent();
            if (DesignMode)
                return;

            // Index 0 puts the wizard browser at the top of the z-order, over the classic
            // controls.
            this.Controls.SetChildIndex(cefWizard, 0);

            _serviceName = ServiceName;
            SetPluginDefaults();
            if (!DesignMode)
                StreamAuth = oauth = new FacebookLiveAuth(this);
            // Detaches the base form's username handlers, since the username here comes from the
            // sign-in and not from typing.
            txtUsername.Validated -= txtUsername_Validated;
            txtUsername.TextChanged -= txtUsername_TextChanged;
            lnkUsername.LinkClicked += btnGetAuth2_Click;
            Utils.PatchButton(btnBwTest, null);
            btnBwTest.Click += _btnTestBwClickHandler;
            txtStreamName.Enter += txtStreamName_Enter;
            txtStreamName.Leave += txtStreamName_Leave;
            // Calling the Leave handler once applies the mask before the key box ever gets focus.
            txtStreamName_Leave(txtStreamName, EventArgs.Empty);
        }
        private void txtStreamName_Leave(object sender, EventArgs e)
        {
            txtStreamName.PasswordChar = maskChar;
        }

        private void txtStreamName_Enter(object sender, EventArgs e)
        {
            txtStreamName.PasswordChar = unmaskChar;
        }

        /// <summary>
        /// Hides the ingest picker and locks the audio codec combo so the user keeps the codec the
        /// base form selects.
        /// </summary>
        private void SetPluginDefaults()
        {
            cboIngest.Visible = false;
            DisableComboBox(cboAudioCodec);
        }

        /// <summary>
        /// Removing the owner-draw handlers and resetting DrawMode makes the disabled combo draw as
        /// a plain box.
        /// </summary>
        private void DisableComboBox(ComboBox comboBox)
        {
            comboBox.DrawMode = DrawMode.Normal;
            comboBox.DrawItem -= base.PresetComboBox_DrawItem;
            comboBox.DropDownClosed -= base.PresetComboBox_DropDownClosed;
            comboBox.Enabled = false;
        }

        /// <summary>
        /// Without args the form keeps the defaults from the parameterless constructor; the debug
        /// flags are on only when the property equals 1.
        /// </summary>
        public FacebookLiveProps(ChannelPropsArgs args)
            : this()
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

        /// <summary>
        /// Raises the channel's buffer size to at least the multiplier times the max bitrate. With
        /// "4000k" and a multiplier m, a buffer below 4000·m is rewritten as that value in the "0k"
        /// form, for example "8000k" when m is 2. A failed parse gives 0 for either value.
        /// </summary>
        private void FixBufferSize(Channel channel)
        {
            decimal maxBitrate;
            decimal.TryParse(channel.MaxBitrate.Replace("k", ""), out maxBitrate);
            var minBufferSize = MaxBitrateToBufferSizeMultiplier * maxBitrate;
            {
                decimal bufferSize;
                decimal.TryParse(channel.BufferSize.Replace("k", ""), out bufferSize);
                if (bufferSize < minBufferSize)
                    channel.BufferSize = minBufferSize.ToString("0k");
            }
        }
        /// <summary>
        /// programmaticChange stays true from here until OnShown, so the combo handlers ignore the
        /// changes made while the form is filled.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            var prev = programmaticChange;
            programmaticChange = true;
            base.OnLoad(e);

            var customBottom = grpChannelCustom.Bottom;
            // Places the video group under the custom-channel group with a 6-pixel gap scaled by
            // the vertical DPI factor.
            grpVideoEncoding.Top = customBottom + (int)(6f * Utils.DpiScaleY);

            // The server list holds only the default label, and the box is read-only, so the
            // entered stream key always pairs with the default server.
            cboServer.Items.Add(DefaultIngestLabel);
            cboServer.Text = DefaultIngestLabel;

            lnkGetStreamKey.RawText = GetLocalizedText("lnkGetStreamKey");
            btnBwTest.Text = GetLocalizedText("lblTestBW");
            lblVideoEncoding2.Text = GetLocalizedText("lblVideoEncoding");
            SetBalloonTip();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            programmaticChange = false;
        }

        /// <summary>
        /// Closing is cancelled while a wizard test is running. Otherwise the balloon tip is
        /// unhooked and closed, and the wizard is marked as closing so it skips later script calls.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (isTesting)
            {
                e.Cancel = true;
            }
            else
            {
                if (balloonTip != null)
                {
                    balloonTip.BeforeNavigation -= balloonTip_BeforeNavigation;
                    balloonTip.Close();
                    balloonTip = null;
                }

                cefWizard.IsClosingFromJs = true;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Runs with the loading overlay shown. It chooses token or stream-key mode from the saved
        /// data and clears the username and token when no user loaded. It then checks the port,
        /// loads bitrates and lists, and queues the choice between wizard and classic view to run
        /// after the method returns.
        /// </summary>
        protected override void SetChannelToUi()
        {
            using (var loadingPanel = new LoadingPanel(this))
            {
                if (string.IsNullOrEmpty(oauth.Username))
                    oauth.Username = Channel.Username;

                FacebookUser facebookUser = null;
                // Token credentials are loaded only when no stream key is saved for this channel;
                // in the other branch facebookUser stays null, so the next block clears the token
                // fields.
                if (!oauth.HasSavedStreamKeyAuth(Channel))
                {
                    oauth.LoadTokenCredentials();
                    facebookUser = oauth.CurrentUser;
                    rbAuthToken.Checked = true;
                }
                else
                {
                    rbAuthStreamKey.Checked = UseStreamKeyAuth || UseStreamKeyAuthDefault;
                }
                if (facebookUser == null)
                {
                    oauth.Username = Channel.Username = string.Empty;
                    oauth.AccessTokenJson = new AuthToken();
                }
                RefreshUIAuthorizedState();

                // Recommendations are applied on login only for a new or preinstalled channel that
                // has no saved sign-in.
                setRecommendedValuesOnLogin = (isAdding || Channel.IsPreInstalled) && !oauth.HasSavedAuthorization;

                try
                {
                    try
                    {
                        bool isPortOpen = true;
                        // During the initial load the port check is queued with BeginInvoke and
                        // its result is ignored, so isPortOpen stays true; after the form is shown
                        // the check runs inline and a closed port stops the load.
                        if (programmaticChange)
                        {
                            BeginInvoke(new MethodInvoker(() => CheckPort443(showPromptIfClosed: true)));
                        }
                        else
                        {
                            isPortOpen = CheckPort443(showPromptIfClosed: true);
                        }
                        if (!isPortOpen)
                            return;

                        base.SetChannelToUi();

                        SetVideoBitrateLimits(Channel.ABitRate);

                        decimal maxBitrate;
                        // The saved value is clamped in three steps: raised to minimumMaxrate,
                        // lowered to the box maximum, then raised to the larger of the two box
                        // minimums. For example "200k" with a minimum of 320 becomes 320.
                        decimal.TryParse(Channel.MaxBitrate.Replace("k", ""), NumberStyles.Float, NumberFormatInfo.CurrentInfo, out maxBitrate);
                        maxBitrate = Math.Max(maxBitrate, minimumMaxrate);
                        if (maxBitrate > numMaxBitrate2.Maximum)
                            maxBitrate = numMaxBitrate2.Maximum;
                        var minValue = Math.Max(numMaxBitrate2.Minimum2, numMaxBitrate2.Minimum);
                        if (maxBitrate < minValue)
                            maxBitrate = minValue;
                        numMaxBitrate2.Value = maxBitrate;

                        FillPostOnList(cboLiveVideoPostOn);
                        FillPostAsList(cboStreamChannel, isEditing);
                    }
                    catch (FacebookLive.ApiBase.ApiException ex)
                    {
                        oauth.Deauthorize();
                        ShowError(ex.Message);
                        return;
                    }
                }
                finally
                {
                    // The codec picker is enabled only when there is more than one codec to
                    // choose.
                    cboCodec.Enabled = cboCodec.Items.Count > 1;
                    // Deferred to the message loop so that it runs after the form has been set up
                    // and the rest of SetChannelToUi has returned.
                    BeginInvoke(new Action(() =>
                    {
                        if (rbAuthStreamKey.Checked)
                            rbAuthStreamKey_CheckedChanged(rbAuthStreamKey, EventArgs.Empty);

                        // The classic view is forced when the config skips the wizard or
                        // stream-key mode is in use. A new or preinstalled channel not made from a
                        // query opens the wizard in its "loading" state, which runs the tests. Any
                        // other channel follows the saved View.
                        if (SkipWizardOnOpen || oauth.HasSavedStreamKeyAuth(Channel) || UseStreamKeyAuth || UseStreamKeyAuthDefault)
                        {
                            showWizard(false, null, false);
                            return;
                        }
                        if (isAdding || Channel.IsPreInstalled)
                        {
                            if (Channel.GetRtmpConfig("IsCreatedFromQuery") != "1")
                            {
                                showWizard(true, "loading", true);
                                return;
                            }
                        }
                        showWizard(View == FacebookLiveProps.ViewMode.Wizard, null, false);
                    }));
                }
            }
        }

        /// <summary>
        /// Parsed once from the host's "socialinfo" JSON property and cached; an empty property
        /// leaves it null, and the next read tries again.
        /// </summary>
        internal SocialInfo SocialInfo
        {
            get
            {
                if (socialInfo == null)
                {
                    var socialInfoProp = Host.GetProperty("socialinfo");
                    if (!string.IsNullOrEmpty(socialInfoProp))
                        socialInfo = BriviRa.Quamelix.AddinFramework.Utils.FromJson<SocialInfo>(socialInfoProp);
                }
                return socialInfo;
            }
        }

        /// <summary>
        /// Two checks on top of the base ones. A bitrate below minimumMaxrate blocks saving, with a
        /// message chosen by the encoder mode. Outside a bandwidth test, a bitrate below the
        /// minimum for the chosen resolution and frame rate asks for confirmation, and Cancel puts
        /// focus back on the bitrate box.
        /// </summary>
        protected override bool ChannelIsValid2(bool isBwTesting)
        {
            bool b = base.ChannelIsValid2(isBwTesting);

            if (b && numMaxBitrate2.Value < minimumMaxrate)
            {
                frmMessageBox.Show(this, string.Format(GetLocalizedText("msgMaxBitrateIsTooLow_" + cboMode.Text), minimumMaxrate), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                numMaxBitrate2.Focus();
                b = false;
            }
            if (b && !isBwTesting)
            {
                // With no encoder size set, both being 0, the mixer size parsed by SetBalloonTip
                // is used.
                var resolution = (_videoWidth == 0 && _videoHeight == 0) ? new[] { mixerWidth, mixerHeight } : new[] { _videoWidth, _videoHeight };
                var min = FacebookLiveAuth.GetNewMaxBitrate(resolution[0], resolution[1], numMaxBitrate2.Value, kbitAudioRateRounded, false, true, closestFps, out int[] arres);
                if (numMaxBitrate2.Value < min)
                {
                    var dr = frmMessageBox.Show(this, string.Format(GetLocalizedText(IsInAdvancedMode ? "msgBelowMinBitrate" : "msgBelowMinBitrate_EasyMode"), numMaxBitrate2.Value, min, $"{arres[2]}p @ {ResListByFps[arres[0]]}"), Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    b = dr == System.Windows.Forms.DialogResult.OK;
                    if (!b)
                        numMaxBitrate2.Focus();
                }
            }
            return b;
        }

        #region UI Methods

        /// <summary>
        /// The message box is shown on the owner's thread through InvokeIfRequired, so this can be
        /// called from a worker thread; the title defaults to the owner's caption.
        /// </summary>
        protected internal DialogResult ShowError(string message, Control owner = null, string titleText = null)
        {
            if (owner == null)
                owner = this;

            if (string.IsNullOrEmpty(titleText))
                titleText = owner.Text;

            var dr = DialogResult.None;
            Utility.InvokeIfRequired(owner, () =>
            {
                dr = frmMessageBox.Show(owner, message, titleText, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            });
            return dr;
        }

        internal void ShowErrorForResponse(Response obj, string defaultMessage)
        {
            var message = GetErrorForResponse(obj, defaultMessage);
            Utility.WriteToDebugView(message);
            ShowError(message);
        }

        internal static string GetErrorForResponse(Response obj, string defaultMessage)
        {
            return ResponseHelper.GetErrorMessageOrDefault(obj, defaultMessage);
        }
        #endregion

        /// <summary>
        /// After the base test hook, the temporary live video made for the test is deleted and its
        /// id and stream name are cleared, so a normal save does not keep the test key.
        /// </summary>
        protected override bool OnAfterTestBandwidth2()
        {
            var b = base.OnAfterTestBandwidth2();
            if (!string.IsNullOrEmpty(BandwidthTestVideoId))
            {
                oauth.DeleteLiveVideo(BandwidthTestVideoId);
                BandwidthTestVideoId = null;
                Channel.StreamName = string.Empty;
            }
            return b;
        }

        /// <summary>
        /// "0" fills the base password field, which neither sign-in mode uses, and the real checks
        /// are then chosen by the mode radio button.
        /// </summary>
        protected override bool OnBeforeValidate(bool isBwTesting)
        {
            bool b = base.OnBeforeValidate();
            if (!b) return false;
            txtPassword.Text = "0";
            b = (rbAuthToken.Checked) ? OnBeforeValidateWebAuth(isBwTesting) : OnBeforeValidateStreamKeyAuth(isBwTesting);
            return b;
        }

        /// <summary>
        /// Web sign-in path. A post-on choice, a valid sign-in and a post-as target are required.
        /// It swaps in the page token when the target is not the user, enforces the friend minimum
        /// and the scopes for the post-on type, and for a bandwidth test creates a throw-away live
        /// video and copies its ingest URL and key onto the channel.
        /// </summary>
        private bool OnBeforeValidateWebAuth(bool isBwTesting)
        {
            bool b;
            object value = cboLiveVideoPostOn.SelectedValue;
            b = value != null;
            if (b)
            {
                var destination = cboStreamChannel.SelectedValue != null ? cboStreamChannel.SelectedValue.ToString() : string.Empty;
                if (!oauth.CheckAuthorizationState())
                    return false;
                if (string.IsNullOrEmpty(destination))
                {
                    ShowError(GetLocalizedText("msgPostAsIsRequired"));
                    if (cboStreamChannel.Enabled) cboStreamChannel.Focus();
                    return false;
                }

                string accessToken = oauth.AccessTokenJson.access_token;
                var currentUser = oauth.CurrentUser;

                string selectedId;
                PostOnEnum postOn;
                string rawPostAs;
                oauth.ReadPostAsValues(destination, out selectedId, out postOn, out rawPostAs);
                // Posting as a page uses that page's token from the current user; posting as the
                // user keeps the user token.
                if (selectedId != oauth.UserId)
                    accessToken = currentUser.GetTokenFromPageId(selectedId);

                // The friend count is fetched once and cached on the current user object, so later
                // validations reuse it.
                if (MinFriendsCountForStream > 0)
                {
                    var friends = currentUser.friends ?? (currentUser.friends = Api.GetFriendsCount(oauth.UserId, accessToken));
                    if (friends.total_count < MinFriendsCountForStream)
                    {
                        ShowError(string.Format(GetLocalizedText("msgMinFriendsCountForStream"), MinFriendsCountForStream));
                        return false;
                    }
                }

                // Read through a closure so the check can run again after re-authorization
                // replaces oauth.CurrentUser.
                Func<bool> hasPerms = () =>
                {
                    var permissions = currentUser.permissions;
                    return permissions != null && permissions.HasPermissions(postOnPermissions[postOn]);
                };
                b = hasPerms();
                if (!b)
                {
                    ShowError(GetLocalizedText("msgNoPermissionToCreateLiveVideo"));
                    // Missing scopes start a new sign-in that reloads both lists; validation then
                    // passes only if the refreshed user has the scopes.
                    b = DoAuth(reloadPostOnList: true, reloadPostAsList: true);
                    lnkUsername.Focus();
                    if (b)
                    {
                        currentUser = oauth.CurrentUser;
                        b = hasPerms();
                        if (!b)
                            ShowError(GetLocalizedText("msgNoPermissionToCreateLiveVideo"));
                    }
                    return b;
                }

                b = true;

                // The stream URL is split at "/rtmp/": for "prefix/rtmp/KEY" the channel URL
                // becomes "prefix/rtmp/" and the stream name "KEY". The video id is saved so
                // OnAfterTestBandwidth2 can delete it.
                if (isBwTesting)
                {
                    LiveVideo liveVideo = null;
                    try
                    {
                        liveVideo = Api.CreateLiveVideo(accessToken, rawPostAs, false, null, null, null, null, null, null, null, null, null);

                        var splitter = "/rtmp/";
                        Channel.RtmpUrl = liveVideo.stream_url.Split(new[] { splitter }, StringSplitOptions.None)[0] + splitter;
                        BandwidthTestVideoId = liveVideo.id;
                        Channel.StreamName = liveVideo.stream_url.Split(new[] { splitter }, StringSplitOptions.None)[1];
                    }
                    catch (Exception e) { ShowError(e.Message); return false; }
                }
            }

            return b;
        }
        /// <summary>
        /// Stream-key path. The key is trimmed and required. An empty display name is filled from
        /// the key's visible tail, or from the current time when that tail is empty. The username
        /// and the single post-as entry come from the name.
        /// </summary>
        private bool OnBeforeValidateStreamKeyAuth(bool isBwTesting)
        {
            if (txtStreamName.Text.Length > 0)
                txtStreamName.Text = txtStreamName.Text.Trim();
            if (string.IsNullOrEmpty(txtStreamName.Text))
            {
                frmMessageBox.Show(this,
                    string.Format(GetLocalizedText("StreamNameIsEmpty"), GetMenuName()), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtStreamName.Focus();
                return false;
            }
            Channel.StreamName = txtStreamName.Text;
            string unmaskedStreamName = GetUnmaskedStreamNamePart(txtStreamName.Text);
            // Timestamp fallback, used when the visible tail of the key is empty.
            if (string.IsNullOrEmpty(unmaskedStreamName)) unmaskedStreamName = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            if (txtName.Text.Length > 0)
                txtName.Text = txtName.Text.Trim();
            if (string.IsNullOrEmpty(txtName.Text))
            {
                txtName.Text = unmaskedStreamName;
            }
            else
            {
                var prevStreamName = GetUnmaskedStreamNamePart(Channel.StreamName);
                if (txtName.Text.Equals(prevStreamName)
                    && !unmaskedStreamName.Equals(prevStreamName))
                {
                    txtName.Text = unmaskedStreamName;
                }
            }
            // In stream-key mode the hidden username follows the display name, which
            // ChannelNameOverride and Save rely on.
            if (string.IsNullOrEmpty(txtUsername.Text.Trim()))
                txtUsername.Text = txtName.Text;

            if (string.IsNullOrEmpty(cboStreamChannel.Text))
                BindList(cboStreamChannel, new Dictionary<string, string> { { "", txtUsername.Text } }, null);

            return true;
        }

        /// <summary>
        /// Returns the tail of the key shown in names. With the default length of 7, a 20-character
        /// key gives its last 7 characters; a 6-character key is no longer than 7, so half of it,
        /// the last 3 characters, is used.
        /// </summary>
        private string GetUnmaskedStreamNamePart(string streamName)
        {
            if (string.IsNullOrEmpty(streamName))
                return streamName;

            int length = streamName.Length;
            var unmaskedLength = StreamNameUnmaskedLength >= length ? length / 2 : StreamNameUnmaskedLength;
            return streamName.Substring(length - unmaskedLength);
        }

        /// <summary>
        /// Only web sign-in stores destination data; stream-key channels keep their key through
        /// Save.
        /// </summary>
        protected override void OnBeforeSave()
        {
            if (rbAuthToken.Checked)
                OnBeforeSaveWebAuth();
        }

        /// <summary>
        /// Stores the destination as "owner|target|postOnNumber" under live_video_post_as. For
        /// events it also stores an event-type marker, "1" when the target matches a user event and
        /// "5" when it matches a page event, which GeneratePostOptionsList reads back.
        /// </summary>
        private void OnBeforeSaveWebAuth()
        {
            var destination = cboStreamChannel.SelectedValue == null ? "" : cboStreamChannel.SelectedValue.ToString();
            object _postOn = cboLiveVideoPostOn.SelectedValue;

            if (_postOn != null)
            {
                PostOnEnum postOn = (PostOnEnum)_postOn;
                destination += "|" + (int)postOn;
                Channel.SetRtmpConfig("live_video_post_as", destination);

                // Other target types clear the event marker so a stale value cannot change the
                // next load.
                if (postOn != PostOnEnum.EVENT)
                {
                    Channel.SetRtmpConfig("live_video_post_on_event_type", null);
                    return;
                }

                bool seted = false;
                // Index 1 is the target id, the event id for events, taken from the
                // "owner|target|postOn" string built just above.
                var selectedId = destination.Split('|')[1];
                var userEvent = oauth.CurrentUser == null ? null : oauth.CurrentUser.GetUserEvent(selectedId);
                if (userEvent != null)
                {
                    Channel.SetRtmpConfig("live_video_post_on_event_type", "1");
                    seted = true;
                }
                if (!seted)
                {
                    var pageEvent = oauth.CurrentUser == null ? null : oauth.CurrentUser.GetPageEvent(selectedId);
                    Channel.SetRtmpConfig("live_video_post_on_event_type", (pageEvent == null) ? null : "5");
                }
            }
        }

        /// <summary>
        /// Outside a bandwidth test, stream-key mode copies the display name into the username and
        /// the single post-as entry before the base save reads them.
        /// </summary>
        protected override void Save(bool isBwTesting)
        {
            if (!isBwTesting)
            {
                if (rbAuthStreamKey.Checked)
                {
                    txtUsername.Text = txtName.Text;
                    BindList(cboStreamChannel, new Dictionary<string, string> { { "", txtUsername.Text } }, null);
                }
            }
            base.Save(isBwTesting);
        }

        /// <summary>
        /// After the base save, the channel name is rebuilt from the menu name, both user-id keys
        /// are written, and the stream name is kept only in stream-key mode. oauth.SaveUserData
        /// then stores the auth state and which mode is used.
        /// </summary>
        protected override void Save()
        {
            base.Save();

            if (Channel != null)
            {
                Channel.Name = Channel.DisplayName = ChannelNameOverride;
                Channel.SetRtmpConfig("fb-uid", oauth.UserId);
                Channel.SetRtmpConfig("social-uid", oauth.UserId);
                SetChannelDisplayName(MenuName, Channel, true);
                Channel.StreamName = (rbAuthStreamKey.Checked) ? txtStreamName.Text : "";
            }
            oauth.SaveUserData(null, rbAuthStreamKey.Checked);
        }

        /// <summary>
        /// "menu name - suffix", where the suffix is the selected post-as label when signed in with
        /// a token and the display name otherwise; RefreshUIAuthorizedState splits this format at
        /// the first " - ".
        /// </summary>
        protected override string ChannelNameOverride
        {
            get
            {
                return MenuName + " - " + ((rbAuthToken.Checked && oauth.HasSavedAuthorization) ? cboStreamChannel.Text : txtName.Text);
            }
        }

        #region Get Authentication Event Handlers
        /// <summary>
        /// Dispatches on the anchor names written by RefreshUIAuthorizedState: "authorize" signs
        /// in, and any other name signs out.
        /// </summary>
        private void btnGetAuth2_Click(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (e.Link.Name == "authorize")
				DoAuth();
            else
            {
                Deauthorize();
            }
        }

        /// <summary>
        /// Clears and saves the sign-in, copies whatever oauth then holds into the channel and text
        /// boxes, reloads token credentials and rebuilds the UI and post-as list.
        /// </summary>
        private void Deauthorize()
        {
            oauth.DeauthorizeAndSave();
            Channel.Username = oauth.Username;
            txtUsername.Text = oauth.Username ?? string.Empty;
            txtPassword.Text = oauth.Password ?? string.Empty;
            oauth.LoadTokenCredentials();
            RefreshUIAuthorizedState();
            FillPostAsList(cboStreamChannel, true);
        }

		/// <summary>
		/// The sign-in runs on the UI thread through InvokeIfRequired. On success the username is
		/// copied to the channel and text boxes, "0" fills the password field, credentials are
		/// reloaded and the post-on and post-as lists are rebuilt as requested.
		/// </summary>
		private bool DoAuth(string scopes = null, bool reloadPostOnList = true, bool reloadPostAsList = true)
		{
		    bool result = false;
			Utility.InvokeIfRequired(this, () =>
			{
				result = oauth.TryAuthorizeAndSave(scopes);
			});
            if (result)
            {
                Channel.Username = oauth.Username;
                if (string.IsNullOrEmpty(oauth.Username))
                {
                    txtUsername.Text = txtPassword.Text = string.Empty;
                }
                else
                {
                    txtUsername.Text = oauth.Username;
                    txtPassword.Text = "0";
                }

                oauth.LoadTokenCredentials();
                RefreshUIAuthorizedState();
                if (reloadPostOnList) 
                    ReloadPostOnList();
                if (reloadPostAsList)
                    FillPostAsList(cboStreamChannel, true);
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the post-on list with its change handler detached, so no re-authorization or
        /// post-as reload starts while binding, then restores the previous choice if it is still
        /// listed.
        /// </summary>
        private void ReloadPostOnList()
        {
            var cbo = cboLiveVideoPostOn;
            var value = cbo.SelectedValue;
            cbo.SelectedIndexChanged -= cboLiveVideoPostOn_SelectedIndexChanged;
            FillPostOnList(cbo);
            cbo.SelectedIndexChanged += cboLiveVideoPostOn_SelectedIndexChanged;
            if (value != null)
                cbo.SelectedValue = value;
        }

        /// <summary>
        /// Signed in: selects token mode and shows the name with switch and sign-out anchors. Not
        /// signed in: shows a single sign-in anchor and, when stream-key auth is saved or
        /// configured, restores the key and the display name.
        /// </summary>
        private void RefreshUIAuthorizedState()
        {
            if (oauth.HasSavedAuthorization)
            {
                rbAuthToken.Checked = true;
                txtUsername.Text = oauth.Username;
                lnkUsername.RawText = string.Format("{0} - <a name='authorize'>{1}</a> | <a name='deauthorize'>{2}</a>",
                    oauth.Username, GetLocalizedText("lblSwitchAccount", Resources.lblSwitchAccount), GetLocalizedText("lblDeauthorize", Resources.lblDeauthorize));
            }
            else
            {
                lnkUsername.RawText = string.Format(@"<a name='authorize'>{0}</a>",
                    string.Format(GetLocalizedText("lblClickAuthorize", Resources.lblClickAuthorize), MenuName));

                if (oauth.HasSavedStreamKeyAuth(Channel) || UseStreamKeyAuth || UseStreamKeyAuthDefault)
                {
                    rbAuthStreamKey.Checked = true;
                    if (Channel.StreamName != null)
                        txtStreamName.Text = Channel.StreamName;
                    if (Channel.Name != null)
                    {
                        // Splits at the first " - " only, so "Menu - My - Name" gives "My - Name";
                        // a name without the separator falls back to the key's visible tail.
                        var channelNameParts = Channel.Name.Split(new[] { " - " }, 2, StringSplitOptions.None);
                        txtName.Text = channelNameParts.Length > 1 ? channelNameParts[1] : GetUnmaskedStreamNamePart(txtStreamName.Text);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Internal wrapper that exposes the base port check to other types in the assembly.
        /// </summary>
        internal bool CheckPort443Int(bool showPromptIfClosed)
        {
            return CheckPort443(showPromptIfClosed);
        }

        /// <summary>
        /// The encoder dialog gets a callback run after its fields load, and is kept so that
        /// callback can reach its controls.
        /// </summary>
        protected override void OnVideoEncodingConfigBeforeShowDialog(QuameLix.ControlLibrary.VideoEncodingConfig vec)
        {
            base.OnVideoEncodingConfigBeforeShowDialog(vec);
            vec.AfterInitFields = OnAfterInitFields;
            custVec = vec;
        }
        /// <summary>
        /// On reset both buffer boxes are set to the current max bitrate times the buffer
        /// multiplier, matching the floor used by FixBufferSize.
        /// </summary>
        private void OnAfterInitFields(bool reset)
        {
            if (reset)
                custVec.numBuffer.Value = custVec.numBuffer2.Value = numMaxBitrate2.Value * MaxBitrateToBufferSizeMultiplier;
        }

        #region Controls Event Handlers

        /// <summary>
        /// Binds every PrivacyEnum member, keyed by its name and shown with its localized text.
        /// </summary>
        protected internal void FillPrivacyList(ComboBox cbo)
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            list = Enum.GetValues(typeof(PrivacyEnum)).Cast<PrivacyEnum>().ToDictionary(x => x.ToString(), y => GetLocalizedText(y.ToString()));

            var bindingSource = new BindingSource { DataSource = list };
            cbo.DataSource = null;
            cbo.BeginUpdate();
            cbo.DisplayMember = "Value";
            cbo.ValueMember = "Key";
            cbo.DataSource = bindingSource;
            cbo.EndUpdate();
        }

        /// <summary>
        /// Lists post-on targets with localized labels. When a user is loaded and their permission
        /// set lacks a target's scopes, the label gets a "requires permission" suffix that
        /// cboLiveVideoPostOn_SelectedIndexChanged looks for. UNKNONWN is always removed, and group
        /// and event are removed when the config hides them.
        /// </summary>
        protected void FillPostOnList(ComboBox cbo)
        {
            FacebookUser currUser;
            var userPermissions = getUserPermissions(out currUser);

            Dictionary<PostOnEnum, string> list = new Dictionary<PostOnEnum, string>();
            list = Enum.GetValues(typeof(PostOnEnum)).Cast<PostOnEnum>()
                .ToDictionary(x => x, y =>
                {
                    string s = null;
                    if (currUser == null)
                        s = GetLocalizedText(y.ToString());
                    else if (userPermissions != null && !userPermissions.HasPermissions(postOnPermissions[y]))
                    {
                        s = $"{GetLocalizedText(y.ToString())} - {GetLocalizedText("lblRequiresPermission", Resources.lblRequiresPermission)}";
                    }
                    else
                        s = GetLocalizedText(y.ToString());


                    // An empty localized text falls back to the assembly's own resource string for
                    // the enum name.
                    if (string.IsNullOrEmpty(s))
                        s = Resources.ResourceManager.GetString(y.ToString(), Resources.Culture);

                    return s;
                });
            list.Remove(PostOnEnum.UNKNONWN);
            if (HidePostOnGroup)
                list.Remove(PostOnEnum.GROUP_WALL);
            if (HidePostOnEvent)
                list.Remove(PostOnEnum.EVENT);

            var bindingSource = new BindingSource { DataSource = list };
            cbo.DataSource = null;
            cbo.BeginUpdate();
            cbo.DisplayMember = "Value";
            cbo.ValueMember = "Key";
            cbo.DataSource = bindingSource;
            cbo.EndUpdate();
        }

        /// <summary>
        /// Returns null permissions when no user is loaded, and sets the out user either way.
        /// </summary>
        private FacebookPermissions getUserPermissions(out FacebookUser user)
        {
            user = oauth.CurrentUser;
            FacebookPermissions userPerms = null;

            if (user != null)
                userPerms = user.permissions;
            return userPerms;
        }

        /// <summary>
        /// Signed in, the list comes from the saved destination or, when readPostAsValue is false,
        /// from "userId||currentPostOn" so that only the new post-on type is used. Signed out, one
        /// empty entry is bound. The postAs2 value left by the last build is reselected.
        /// </summary>
        protected void FillPostAsList(ComboBox cbo, bool readPostAsValue = true)
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            if (oauth.HasSavedAuthorization)
            {
                string rawPostAs = readPostAsValue ? Channel.GetRtmpConfig("live_video_post_as") : $"{oauth.UserId}|{string.Empty}|{cboLiveVideoPostOn.SelectedValue}";

                GeneratePostOptionsList(out list, rawPostAs, out postAs2, readPostAsValue);
            }
            else
                list.Add(string.Empty, string.Empty);

            BindList(cbo, list, postAs2);
        }

        /// <summary>
        /// Clears DataSource before setting the member names so the combo never binds with stale
        /// members. The given value is selected if present, and otherwise the first item.
        /// </summary>
        private static void BindList(ComboBox cbo, Dictionary<string, string> list, string selectedValue)
        {
            BindingSource bindingSource = new BindingSource { DataSource = list };

            cbo.DataSource = null;
            cbo.BeginUpdate();
            cbo.DisplayMember = "Value";
            cbo.ValueMember = "Key";
            cbo.DataSource = bindingSource;
            cbo.EndUpdate();

            if (!string.IsNullOrEmpty(selectedValue))
                cbo.SelectedValue = selectedValue;
            if (cbo.SelectedIndex == -1 && list.Count > 0)
                cbo.SelectedIndex = 0;
        }

        /// <summary>
        /// Parses the saved destination, selects its post-on type (USER_WALL when unknown) and
        /// reads the selection back. A type missing from the combo, such as one hidden by config,
        /// ends as UNKNONWN. Entries are then built for that type, and an empty result gets one
        /// blank entry.
        /// </summary>
        protected void GeneratePostOptionsList(out Dictionary<string, string> list, string postAs, out string postAs2, bool findSavedId = false)
        {
            list = new Dictionary<string, string>();

            string selectedId, rawPostAs;
            postAs2 = oauth.ReadPostAsValues(postAs, out selectedId, out postOn, out rawPostAs);
            cboLiveVideoPostOn.SelectedValue = (postOn == PostOnEnum.UNKNONWN) ? PostOnEnum.USER_WALL : postOn;
            if (cboLiveVideoPostOn.SelectedValue == null)
                postOn = PostOnEnum.UNKNONWN;
            else
                postOn = (PostOnEnum)cboLiveVideoPostOn.SelectedValue;

            var user = oauth.CurrentUser;
            switch (postOn)
            {
                // Posting as the user has a single entry keyed "uid|uid".
                case PostOnEnum.USER_WALL:
                    list.Add(oauth.UserId + "|" + oauth.UserId, oauth.Username);
                    break;

                // On event stream
                case PostOnEnum.EVENT:
                    // The event marker saved by OnBeforeSaveWebAuth decides whether the saved id
                    // is looked up among user events ("1") or page events ("5").
                    var eventType = Channel.GetRtmpConfig("live_video_post_on_event_type");
                    if (user.events != null)
                        GenerateUserEventList(ref list, user.events, findSavedId && eventType == "1" ? rawPostAs : null);
                    if (user.accounts != null)
                    {
                        GeneratePageEventList(ref list, user.accounts, user.id, findSavedId && eventType == "5" ? rawPostAs : null);
                    }
                    break;

                // If on Group Stream
                case PostOnEnum.GROUP_WALL:
                    if (user.groups != null)
                        GenerateGroupList(ref list, user.groups, findSavedId ? rawPostAs : null);
                    break;

                // If on Page Stream
                case PostOnEnum.PAGE_WALL:
                    if (user.accounts != null)
                    {
                        GeneratePageList(ref list, user.accounts, findSavedId ? rawPostAs : null);
                    }
                    break;
            }

            if (list.Count == 0)
                list.Add("", "");
        }

        /// <summary>
        /// Entries listing the user as owner are added to list directly, and entries listing the
        /// page as owner are collected in dest and appended after every account, so the user
        /// entries come first.
        /// </summary>
        private void GeneratePageEventList(ref Dictionary<string, string> list, FacebookAccounts accounts, string userId, string savedId = null)
        {
            var dest = new Dictionary<string, string>();
            foreach (var account in accounts.data)
            {
                if (account.events != null)
                {
                    GeneratePageEventList(ref list, ref dest, account.events, userId, account.id, account.name, savedId);
                }
            }
            if (dest.Count > 0) Utility.AddRange(list, dest);
        }
        /// <summary>
        /// Writes each event twice, as "userId|eventId" and as "accountId|eventId". The indexer
        /// replaces an existing key instead of throwing. When more pages exist, it adds a
        /// "next|pageevents|accountId|url" entry for cboStreamChannel_SelectedIndexChanged.
        /// </summary>
        private Paging GeneratePageEventList(ref Dictionary<string, string> list, ref Dictionary<string, string> asPageToPageEventList, FacebookEvents events, string userId, string accountId, string accountName, string savedId = null)
        {
            if (!string.IsNullOrEmpty(savedId))
                oauth.CurrentUser.GetPageEvent(savedId, true);
            foreach (FacebookEvent userEvent in events.data)
            {
                list[userId + "|" + userEvent.id] = string.Format(GetLocalizedText("EventTextTemplate"), oauth.Username, userEvent.name);
                asPageToPageEventList[accountId + "|" + userEvent.id] = string.Format(GetLocalizedText("EventTextTemplate"), accountName, userEvent.name);
            }
            var pagination = events.paging;
            if (pagination != null && !string.IsNullOrEmpty(pagination.next))
            {
                list.Add($"next|pageevents|{accountId}|{pagination.next}", GetLocalizedText("LoadMorePageEvents"));
            }
            return pagination;
        }
        /// <summary>
        /// Keys events as "uid|eventId" and adds a "next|userevents|url" entry when more pages
        /// exist.
        /// </summary>
        private void GenerateUserEventList(ref Dictionary<string, string> list, FacebookEvents events, string savedId = null)
        {
            if (!string.IsNullOrEmpty(savedId))
                oauth.CurrentUser.GetUserEvent(savedId, true);
            foreach (FacebookEvent userEvent in events.data)
            {
                list[oauth.UserId + "|" + userEvent.id] = string.Format(GetLocalizedText("EventTextTemplate"), oauth.Username, userEvent.name);
            }
            var pagination = events.paging;
            if (pagination != null && !string.IsNullOrEmpty(pagination.next))
            {
                list.Add($"next|userevents|{pagination.next}", GetLocalizedText("LoadMoreUserEvents"));
            }
        }

        /// <summary>
        /// Keys pages as "pageId|pageId" because a page posts as itself; Add throws if a key
        /// already exists. A "next|url" entry marks more pages.
        /// </summary>
        private void GeneratePageList(ref Dictionary<string, string> list, FacebookAccounts accounts, string savedId = null)
        {
            if (!string.IsNullOrEmpty(savedId))
                oauth.CurrentUser.GetPage(savedId);
            foreach (FacebookAccount account in accounts.data)
                list.Add(account.id + "|" + account.id, account.name);

            var pagination = accounts.paging;
            if (pagination != null && !string.IsNullOrEmpty(pagination.next))
            {
                list.Add($"next|{pagination.next}", GetLocalizedText("LoadMorePages"));
            }
        }

        /// <summary>
        /// Keys groups as "uid|groupId" because the user posts into the group; a "next|url" entry
        /// marks more groups.
        /// </summary>
        private void GenerateGroupList(ref Dictionary<string, string> list, FacebookGroups groups, string savedId = null)
        {
            if (!string.IsNullOrEmpty(savedId))
                oauth.CurrentUser.GetGroup(savedId);
            foreach (FacebookGroup group in groups.data)
                list.Add(oauth.UserId + "|" + group.id, string.Format(GetLocalizedText("GroupTextTemplate"), oauth.Username, group.name));

            var pagination = groups.paging;
            if (pagination != null && !string.IsNullOrEmpty(pagination.next))
            {
                list.Add("next|" + pagination.next, GetLocalizedText("LoadMoreGroups"));
            }
        }
        #endregion

        /// <summary>
        /// The monitor is made once per form and reused, polls every 15000 ms and fetches metrics
        /// through OnFetchChannelMetrics.
        /// </summary>
        public override IStreamStat CreateStreamMonitor(string channelName)
        {
            if (monitor == null)
            {
                monitor = new FacebookLiveStreamMonitor(this)
                {
                    Interval = 15000
                };
                monitor.SetFetchChannelMetricsHandler(OnFetchChannelMetrics);
            }
            return monitor;
        }

        /// <summary>
        /// Skipped while the viewer count is hidden. Counts are shown only for the LIVE,
        /// LIVE_STOPPED, PROCESSING and VOD states; a failed update sets StopStream, and the
        /// monitor stops whenever StopStream is set.
        /// </summary>
        private void OnFetchChannelMetrics()
        {
            if (monitor == null || monitor.HideViewerCount)
                return;
            var viewerCount = 0;
            var streamStatus = 0;
            string streamStatusText = null, status = null;
            if (oauth.UpdateMonitor(out viewerCount, out streamStatus, out streamStatusText, out status))
            {
                if (!string.IsNullOrEmpty(streamStatusText) && (streamStatusText.Equals("LIVE") || streamStatusText.Equals("LIVE_STOPPED") || streamStatusText.Equals("PROCESSING") || streamStatusText.Equals("VOD")))
                {
                    monitor.UpdateMonitor(viewerCount, streamStatus);
                }
            }
            else
                monitor.StopStream = true;
            if (monitor.StopStream)
                monitor.Stop();
        }

        /// <summary>
        /// Picking a target marked "requires permission" first asks for its scopes; the post-as
        /// list is then rebuilt for the new type without reading the saved destination.
        /// </summary>
        private void cboLiveVideoPostOn_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (programmaticChange) return;
            if (cboLiveVideoPostOn.Text.Contains(GetLocalizedText("lblRequiresPermission")))
            {
                var cboSender = (ComboBox)sender;
                postOn = (PostOnEnum)cboSender.SelectedValue;
                DoAuthForScopes(postOn);
            }
            FillPostAsList(cboStreamChannel, false);
        }

        /// <summary>
        /// Joins the target's scopes with commas for the sign-in and reloads only the post-on list;
        /// when the stored postOn differs afterwards, the combo is set back to the requested
        /// target.
        /// </summary>
        private bool DoAuthForScopes(PostOnEnum postOn)
        {

            var scopes = postOnPermissions[postOn];

            string param = null;
            if (scopes != null && scopes.Count > 0)
                param = string.Join(",", scopes.ToArray());

            var result = DoAuth(param, reloadPostOnList: true, reloadPostAsList: false);
            if (result)
            {
                if (postOn != this.postOn)
                    cboLiveVideoPostOn.SelectedValue = postOn;
            }
            return result;
        }


        /// <summary>
        /// Parsed once from the host's frame-rate property with the invariant culture; a failed
        /// parse caches 0.
        /// </summary>
        private decimal mixerFps
        {
            get
            {
                if (!_mixerFps.HasValue)
                {
                    decimal fps;
                    decimal.TryParse(framerateMixer, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out fps);
                    _mixerFps = fps;
                }
                return _mixerFps.Value;
            }
        }
        /// <summary>
        /// Nearest supported rate to the mixer rate, cached. A tie goes to the later item because
        /// the comparison is strict: 45 is 15 from both 30 and 60 and gives 60, while 29.97 gives
        /// 30.
        /// </summary>
        private decimal closestFps
        {
            get
            {
                if (!_closestFps.HasValue)
                {
                    _closestFps = SupportedFps.Aggregate((n1, n2) => Math.Abs(n1 - mixerFps) < Math.Abs(n2 - mixerFps) ? n1 : n2);
                }
                return _closestFps.Value;
            }
        }

        /// <summary>
        /// MouseLeave also fires when the pointer moves onto a child or overlay, so the tip is
        /// hidden only if the pointer is really outside the icon.
        /// </summary>
        private void pbExtra_MouseLeave(object sender, EventArgs e)
        {
            if (RectangleToScreen(pbExtra.DisplayRectangle).Contains(MousePosition))
                return;
            if (balloonTip != null && !balloonTip.IsDisposed)
                balloonTip.Hide();
        }

        private void pbExtra_MouseMove(object sender, MouseEventArgs e)
        {
            pbExtra_MouseEnter(sender, e);
        }

        /// <summary>
        /// Places the tip 5 DPI-scaled pixels left of the cursor and its own height plus 5 pixels
        /// above it, then shows it and brings it to the front.
        /// </summary>
        private void pbExtra_MouseEnter(object sender, EventArgs e)
        {
            var location = Cursor.Position;
            location.Offset((int)(-(5f * Utils.DpiScaleX)), -balloonTip.Height - (int)(Utils.DpiScaleY * 5f));
            if (balloonTip != null && !balloonTip.IsDisposed)
            {
                balloonTip.Location = location;
                if (!balloonTip.Visible)
                    balloonTip.Show();
                balloonTip.BringToFront();
            }
        }

        /// <summary>
        /// Works out the current size from the encoder settings, or the mixer when none is set. The
        /// first call, or one after an audio change, takes the create branch, which makes the tip
        /// if needed and hooks its navigation event. Later calls send only the resolution or frame
        /// rate that changed. 1280 x 720 gives key "720p"; a size outside the five listed, such as
        /// 1366 x 768, gives "768p".
        /// </summary>
        private void SetBalloonTip(bool audioBitrateChanged = false)
        {
            if (audioBitrateChanged)
                CurResJsonFlag = null;

            string resolution = (_videoWidth == 0 && _videoHeight == 0) ? $"{this.videoWidthMixer} x {this.videoHeightMixer}" : $"{_videoWidth} x {_videoHeight}";
            var resArr = resolution.Split(new string[] { " x " }, 2, StringSplitOptions.None);
            mixerWidth = Convert.ToInt32(resArr[0]);
            mixerHeight = Convert.ToInt32(resArr[1]);
            var resLabel = resolution.Equals("426 x 240") ? "240p" : resolution.Equals("640 x 360") ? "360p" : resolution.Equals("854 x 480") ? "480p" : resolution.Equals("1280 x 720") ? "720p" : resolution.Equals("1920 x 1080") ? "1080p" : $"{mixerHeight}p";
            var curResJson = $"{{\"key\":\"{resLabel}\", \"size\":\"{resolution}\"}}";
            // _framerate is parsed with the current culture here, while mixerFps uses the
            // invariant culture.
            var curFpsJson = (!string.IsNullOrEmpty(_framerate)) ? decimal.Parse(_framerate) : mixerFps;
            if (CurResJsonFlag != curResJson)
            {
                var weiScore = Host.GetWeiScore();
                var isResCapable = weiScore.IsFpsCapable(closestFps, mixerWidth, mixerHeight);
                if (string.IsNullOrEmpty(CurResJsonFlag))
                {
                    Utility.InvokeIfRequired(this, () =>
                    {
                        if (balloonTip == null || balloonTip.IsDisposed)
                        {
                            balloonTip = new fBalloontip(MenuName, curResJson, isResCapable, curFpsJson, this);
                        }
                    });
                    CurFpsJsonFlag = curFpsJson;
                    balloonTip.BeforeNavigation += balloonTip_BeforeNavigation;
                }
                else
                    balloonTip.cBalloonTip.SetSelectedResolution(curResJson);
                CurResJsonFlag = curResJson;
            }

            if (CurFpsJsonFlag != curFpsJson)
            {
                balloonTip.cBalloonTip.SetSelectedFramerate(curFpsJson);
                CurFpsJsonFlag = curFpsJson;
            }
        }

        /// <summary>
        /// Posted to the overlay's context; if another window became active while the tip loaded,
        /// this form takes activation back.
        /// </summary>
        private void balloonTip_BeforeNavigation(object sender, EventArgs e)
        {
            Overlay.Context.Post(state =>
            {
                var fgHwnd = WindowWrapper.GetActiveWindow();
                Utils.WriteToDebugView($"fg window balloonTip_LoadEnd3 pre-activate: {fgHwnd.ToInt64()}/{fgHwnd.ToInt64():X} {Win32.GetWindowText(fgHwnd)}", "pvdebug");

                if (fgHwnd != Handle)
                {
                    Activate();
                    Utils.WriteToDebugView($"fg window balloonTip_LoadEnd3 post-activate: {fgHwnd.ToInt64()}/{fgHwnd.ToInt64():X} {Win32.GetWindowText(fgHwnd)}", "pvdebug");
                }
            }, null);
        }

        /// <summary>
        /// After the encoder dialog closes, the chosen size and frame rate are read back and the
        /// balloon tip is updated.
        /// </summary>
        protected override void OnVideoEncodingConfigAfterShowDialog(QuameLix.ControlLibrary.VideoEncodingConfig vec)
        {
            base.OnVideoEncodingConfigAfterShowDialog(vec);
            GetResolutionValues(vec.cboResolution.SelectedIndex, out _videoWidth, out _videoHeight);
            _framerate = vec.GetFps();
            SetBalloonTip();
        }

        /// <summary>
        /// Parsed once from the audio bitrate text; with kbit rates on, values over 1000 are
        /// divided by 1000, so "128000" and "128" both give 128. SetVideoBitrateLimits clears the
        /// cache.
        /// </summary>
        private float kbitAudioRate
        {
            get
            {
                if (!_kbitAudioRate.HasValue)
                {
                    float num;
                    float.TryParse(cboAudioBitrate.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out num);
                    if (num > 1000 && UseKbitAudioRate)
                        num /= 1000;
                    _kbitAudioRate = num;
                }
                return _kbitAudioRate.Value;
            }
        }

        private float? _kbitAudioRate;

        /// <summary>
        /// Audio rate rounded up to the next 10: 128 gives 130, 96 gives 100. This value is
        /// subtracted from every bitrate row and limit.
        /// </summary>
        private int kbitAudioRateRounded
        {
            get
            {
                if (!_kbitAudioRateRounded.HasValue)
                {
                    _kbitAudioRateRounded = (int)(Math.Ceiling(kbitAudioRate / 10d) * 10d);
                }
                return _kbitAudioRateRounded.Value;
            }
        }
        private int? _kbitAudioRateRounded;
        private int? _videoHeightMixer;
        private int? _videoWidthMixer;
        private string _framerateMixer;
        /// <summary>
        /// Clears the cached audio rates, then derives the video limits from the new rate. With 60
        /// fps allowed, the 300 floor is raised by its FpsFactor share: with a factor of 0.5 it
        /// becomes 450. With 130 audio the limits become 320 to 35870, and the current value is
        /// clamped into them.
        /// </summary>
        private void SetVideoBitrateLimits(string sAudioRate)
        {
            _kbitAudioRate = null;
            _kbitAudioRateRounded = null;
            var maxBitrateMaximum = ResList.Max(r => r[4]);
            int min = 300;
            if (Allow60FpsForFacebookLive)
            {
                maxBitrateMaximum = (int)((decimal)maxBitrateMaximum / 30 * 30 * FpsFactor + maxBitrateMaximum);
                min = (int)((decimal)min / 30 * 30 * FpsFactor + min);
            }

            maximumMaxrate = MaxBitrate - kbitAudioRateRounded;
            minimumMaxrate = min - kbitAudioRateRounded;

            this.numMaxBitrate2.Maximum = Math.Max(this.numMaxBitrate2.Value, maximumMaxrate);
            // When the default maximum is below the box maximum, hardware encoding caps the box at
            // the default, and software encoding raises the default to the box maximum.
            if (this.DefaultMaxBitrate < this.numMaxBitrate2.Maximum)
            {
                if (isHw)
                    this.numMaxBitrate2.Maximum = this.DefaultMaxBitrate;
                else
                    this.DefaultMaxBitrate = (int)numMaxBitrate2.Maximum;
            }

            this.numMaxBitrate.Minimum = this.numMaxBitrate2.Minimum = this.numMaxBitrate2.Minimum = 0;

            if (numMaxBitrate2.Value > maximumMaxrate)
            {
                numMaxBitrate2.Value = maximumMaxrate;
            }
            else if (numMaxBitrate2.Value < minimumMaxrate)
            {
                numMaxBitrate2.Value = minimumMaxrate;
            }
            this.numMaxBitrate.Maximum = this.numMaxBitrate2.Maximum;
            this.numMaxBitrate2.Minimum2 = minimumMaxrate;
        }

        /// <summary>
        /// An audio change alters every limit and table row, so the limits are recomputed and the
        /// balloon tip is rebuilt.
        /// </summary>
        protected override void OnAudioBitrateChanged(object sender, CancelEventArgs e)
        {
            base.OnAudioBitrateChanged(sender, e);
            SetVideoBitrateLimits(cboAudioBitrate.Text);
            SetBalloonTip(true);
        }

        /// <summary>
        /// Stored on the channel so the id survives until OnAfterTestBandwidth2 removes the test
        /// video.
        /// </summary>
        protected internal string BandwidthTestVideoId
        {
            get { return Channel.GetRtmpConfig(BandwidthTestVideoIdKey); }
            set { Channel.SetRtmpConfig(BandwidthTestVideoIdKey, value); }
        }

        /// <summary>
        /// Preinstalled channels are reset from the defaults before the base fixes their settings.
        /// </summary>
        protected override void OnBeforeFixChannelSettings(bool isEditing)
        {
            base.OnBeforeFixChannelSettings(isEditing);
            if (Channel != null && Channel.IsPreInstalled)
            {
                Channel.CopyFrom2(ChannelDefaults2);
            }
        }
        internal static int MinFriendsCountForStream => StaticClass.FacebookMinFriendsCountForStream;

        bool isDialogEntered;
        /// <summary>
        /// isDialogEntered blocks a second click while the dialog is open; the flag is cleared in
        /// finally even when validation fails.
        /// </summary>
        private void btnManageScheduledLiveVideos_Click(object sender, EventArgs e)
        {
            if (isDialogEntered)
                return;
            isDialogEntered = true; 

            var valid = OnBeforeValidate(false);
            try
            {
                if (!valid) return;

                var args = new StartStreamArgs { Channel = Channel };
                oauth.ShowPreBroadcastDialog(args, "manage", (string)cboStreamChannel.SelectedValue, cboStreamChannel.Text,
                    this, null, null, PostOnEnum.UNKNONWN, null, null);
            }
            finally
            {
                isDialogEntered = false;
            }
        }

        public override bool SupportsAds => StaticClass.FacebookSupportAds;

        /// <summary>
        /// Selecting a "next|..." entry fetches the next page of groups, events or pages and
        /// splices it in where that entry was; selecting any other entry records its key as
        /// postAs2.
        /// </summary>
        private void cboStreamChannel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cboStreamChannel.SelectedItem == null)
                return;

            KeyValuePair<string, string> item = (KeyValuePair<string, string>)cboStreamChannel.SelectedItem;
            if (!string.IsNullOrEmpty(item.Key) && item.Key.StartsWith("next|"))
            {
                var postOnValue = (PostOnEnum)cboLiveVideoPostOn.SelectedValue;

                switch (postOnValue)
                {
                    case PostOnEnum.GROUP_WALL:
                        #region If on Group Stream
                        // load more groups
                        FacebookGroups groups = oauth.FetchNextGroups(item.Key.Substring(5));
                        if (groups != null)
                        {
                            var bs = (BindingSource)cboStreamChannel.DataSource;
                            if (bs != null)
                            {
                                var dict = (Dictionary<string, string>)bs.DataSource;
                                if (dict != null)
                                {
                                    // The marker is removed, the new page is inserted at the
                                    // marker's index, and the combo is rebound with that index
                                    // selected. For [A, B, next] with next at 2, fetching [C, D,
                                    // next2] gives [A, B, C, D, next2] with C selected.
                                    // ToDictionary throws if a fetched key is already listed.
                                    var selectedIndex = cboStreamChannel.SelectedIndex;
                                    dict.Remove(item.Key);
                                    var t = dict.ToList();
                                    dict = new Dictionary<string, string>();
                                    GenerateGroupList(ref dict, groups);
                                    t.InsertRange(selectedIndex, dict.ToList());
                                    dict = t.ToDictionary(x => x.Key, x => x.Value);
                                    BindList(cboStreamChannel, dict, null);
                                    cboStreamChannel.SelectedIndex = selectedIndex;
                                }
                            }
                        }
                        #endregion
                        break;

                    case PostOnEnum.EVENT:
                        #region On Event
                        // Substring(16) drops "next|userevents|", leaving the paging URL.
                        if (item.Key.StartsWith("next|userevents|"))
                        {
                            var events = oauth.FetchNextUserEvents(item.Key.Substring(16));
                            if (events != null)
                            {
                                var bs = (BindingSource)cboStreamChannel.DataSource;
                                if (bs != null)
                                {
                                    var dict = (Dictionary<string, string>)bs.DataSource;
                                    if (dict != null)
                                    {
                                        var selectedIndex = cboStreamChannel.SelectedIndex;
                                        dict.Remove(item.Key);
                                        var t = dict.ToList();
                                        dict = new Dictionary<string, string>();
                                        GenerateUserEventList(ref dict, events);
                                        t.InsertRange(selectedIndex, dict.ToList());
                                        dict = t.ToDictionary(x => x.Key, x => x.Value);
                                        BindList(cboStreamChannel, dict, null);
                                        cboStreamChannel.SelectedIndex = selectedIndex;
                                    }
                                }
                            }
                        }
                        else if (item.Key.StartsWith("next|pageevents|"))
                        {
                            // Split into at most 4 parts, so a '|' inside the paging URL stays
                            // part of _values[3].
                            var _values = item.Key.Split(new char[] { '|' }, 4);
                            var accountId = _values[2];
                            var events = oauth.FetchNextPageEvents(accountId, _values[3]);
                            if (events != null)
                            {
                                var bs = (BindingSource)cboStreamChannel.DataSource;
                                if (bs != null)
                                {
                                    var dict = (Dictionary<string, string>)bs.DataSource;
                                    if (dict != null)
                                    {
                                        var selectedIndex = cboStreamChannel.SelectedIndex;
                                        dict.Remove(item.Key);
                                        var t = dict.ToList();
                                        dict = new Dictionary<string, string>();
                                        // The page name comes from the loaded accounts by id;
                                        // these events are listed once under the user and once
                                        // under the page, as GeneratePageEventList does.
                                        var accountName = oauth.CurrentUser.accounts.data.Find(ac => ac.id == accountId).name;
                                        
                                        Dictionary<string, string> asPageToPageEventList = new Dictionary<string, string>();
                                        GeneratePageEventList(ref dict, ref asPageToPageEventList, events, oauth.CurrentUser.id, accountId, accountName, null);
                                        if (asPageToPageEventList.Count > 0)
                                            Utility.AddRange(dict, asPageToPageEventList);

                                        t.InsertRange(selectedIndex, dict.ToList());
                                        dict = t.ToDictionary(x => x.Key, x => x.Value);
                                        BindList(cboStreamChannel, dict, null);
                                        cboStreamChannel.SelectedIndex = selectedIndex;
                                    }
                                }
                            }
                        }
                        #endregion
                        break;

                    case PostOnEnum.PAGE_WALL:
                        #region On Page Stream
                        // load more accounts/pages
                        FacebookAccounts accounts = oauth.FetchNextAccounts(item.Key.Substring(5));
                        if (accounts != null)
                        {
                            var bs = (BindingSource)cboStreamChannel.DataSource;
                            if (bs != null)
                            {
                                var dict = (Dictionary<string, string>)bs.DataSource;
                                if (dict != null)
                                {
                                    var selectedIndex = cboStreamChannel.SelectedIndex;
                                    dict.Remove(item.Key);
                                    var t = dict.ToList();
                                    dict = new Dictionary<string, string>();
                                    GeneratePageList(ref dict, accounts);
                                    t.InsertRange(selectedIndex, dict.ToList());
                                    dict = t.ToDictionary(x => x.Key, x => x.Value);
                                    BindList(cboStreamChannel, dict, null);
                                    cboStreamChannel.SelectedIndex = selectedIndex;
                                }
                            }
                        }
                        #endregion
                        break;
                }
            }
            else
            {
                // Non-paging entries hold the "owner|target" key that setWizardConfig and the save
                // path use.
                postAs2 = item.Key;
            }
        }

        /// <summary>
        /// Config flags shared by all instances, read on first use and cached in the nullable
        /// statics below.
        /// </summary>
        internal static bool ShowVideoGameTag
        {
            get
            {
                return showVideoGameTag.HasValue ? showVideoGameTag.Value :
                    (showVideoGameTag = StaticClass.CheckConfig("FBSHOWVIDEOGAMETAG", "fbshowvideogametag", true)).Value;
            }
        }

        private static bool? showVideoGameTag;

        internal static bool HidePostOnGroup
        {
            get
            {
                return hidePostOnGroup.HasValue ? hidePostOnGroup.Value :
                    (hidePostOnGroup = StaticClass.CheckConfig("FBHIDEPOSTONGROUP", "fbhidepostongroup", true)).Value;
            }
        }

        private static bool? hidePostOnGroup;

        internal static bool HidePostOnEvent
        {
            get
            {
                return hidePostOnEvent.HasValue ? hidePostOnEvent.Value :
                    (hidePostOnEvent = StaticClass.CheckConfig("FBHIDEPOSTONEVENT", "fbhidepostonevent", true)).Value;
            }
        }

        private static bool? hidePostOnEvent;

        /// <summary>
        /// In token mode the wizard opens on its form; in stream-key mode the button opens the
        /// authentication help link instead.
        /// </summary>
        private void btnEasySetup_Click(object sender, EventArgs e)
        {
            if (rbAuthToken.Checked)
            {
                grpChannelCustom.SendToBack();
                showWizard(true, null, false);
            }
            else
                pbAuthHelp_Click(sender, e);
        }

        /// <summary>
        /// 30 is always supported and 60 is added when allowed; closestFps snaps the mixer rate to
        /// this list.
        /// </summary>
        internal static List<decimal> SupportedFps
        {
            get
            {
                if (supportedFps == null)
                {
                    supportedFps = new List<decimal> { 30 };
                    if (Allow60FpsForFacebookLive)
                        supportedFps.Add(60);
                }
                return supportedFps;
            }
        }

        internal static bool Allow60FpsForFacebookLive => true;

        /// <summary>
        /// Share of a 30 fps bitrate added for 60 fps rows and limits, read from config once; at
        /// 0.5 a 60 fps row needs 1.5 times its 30 fps value.
        /// </summary>
        public static decimal FpsFactor
        {
            get
            {
                return fpsFactor.HasValue
                    ? fpsFactor.Value
                    : (fpsFactor = StaticClass.CheckConfig("FACEBOOKFPSFACTOR", "FACEBOOKfpsfactor", 0.5m)).Value;
            }
        }
        /// <summary>
        /// Largest adjusted column-3 cap, cached; with a factor of 0.5 and 130 audio it is 6620,
        /// the bitrate doTestsInWizard uses for the test.
        /// </summary>
        public int MaxVideoBitrateRecommended
        {
            get
            {
                if (!maxVideoBitrateRecommended.HasValue)
                    maxVideoBitrateRecommended = ResList_Adjusted.Max(r => r[3]);
                return maxVideoBitrateRecommended.Value;
            }
        }
        int? maxVideoBitrateRecommended;
        /// <summary>
        /// Built once per form from a copy of ResList, so the shared static rows are never changed.
        /// </summary>
        internal List<List<int>> ResList_Adjusted
        {
            get
            {
                if (resList_Adjusted == null)
                {
                    var temp = ResList.Select(a => new List<int>(a.ToArray())).ToArray().ToList();

                    // Only rows 4 and 6, the 60 fps rows, are scaled. With a factor of 0.5 row 6
                    // goes from 4500, 6000, 3000 to 6750, 9000, 4500.
                    if (Allow60FpsForFacebookLive)
                        foreach (var i in new[] { 4, 6 })
                        {
                            temp[i][3] = (int)((decimal)temp[i][3] / 30 * 30 * FpsFactor + temp[i][3]);
                            temp[i][4] = (int)((decimal)temp[i][4] / 30 * 30 * FpsFactor + temp[i][4]);
                            temp[i][5] = (int)((decimal)temp[i][5] / 30 * 30 * FpsFactor + temp[i][5]);
                        }

                    // The audio share is then taken from every bitrate column: with 130 audio, row
                    // 6 becomes 6620, 8870, 4370. This uses the audio rate at the time of the
                    // first build.
                    foreach (var list in temp)
                    {
                        list[3] -= kbitAudioRateRounded;
                        list[4] -= kbitAudioRateRounded;
                        list[5] -= kbitAudioRateRounded;
                    }

                    resList_Adjusted = temp;
                }
                return resList_Adjusted;
            }
        }

        /// <summary>
        /// Applies the stored test result: the bitrate, the encoder (software is replaced by a
        /// recommended hardware codec when one exists), and the size and frame rate from the
        /// recommended row of ResList_Adjusted.
        /// </summary>
        private void SetRecommendedValues()
        {
            numMaxBitrate2.SetValueSafe((decimal)LastTestResult.recommended_bitrate);

            if (!string.IsNullOrEmpty(LastTestResult.encoder))
            {
                if (LastTestResult.encoder.Equals("libx264ext"))
                {
                    var autoEncoder = checkOtherVideoEncoders(true);
                    if (!string.IsNullOrEmpty(autoEncoder))
                        LastTestResult.encoder = autoEncoder;
                }
                cboCodecValue = LastTestResult.encoder;
            }
            // resfpsindex must be a valid row index of ResList_Adjusted; the frame rate is looked
            // up from that row's first column.
            var recom = ResList_Adjusted[LastTestResult.resfpsindex];
            _videoWidth = recom[1];
            _videoHeight = recom[2];
            Utils.WriteToDebugView($"recommended: _videoWidth={_videoWidth}, _videoHeight={_videoHeight}", "devdebug");
            lblNVResolution.Text = GetResolutionsText(_videoWidth, _videoHeight);
            var fs = ResListByFps[recom[0]];
            _framerate = fs.ToString("0.##");
            Utils.WriteToDebugView($"recommended: _framerate={_framerate}", "devdebug");
            lblNVFPS.Text = _framerate;            
        }

        /// <summary>
        /// Test tuning values, each read from config on first use and cached; the connect timeout
        /// defaults to the test duration.
        /// </summary>
        internal long CpuTestBaseFactor => (long)(cpuTestBaseFactor.HasValue ? cpuTestBaseFactor.Value :
                        (cpuTestBaseFactor = StaticClass.CheckConfig("FBCPUTESTFACTOR", "fbcputestfactor", 15552000L)));
        private long? cpuTestBaseFactor;
        internal float CpuTestThreshold => (float)(cpuTestThreshold.HasValue ? cpuTestThreshold.Value :
                        (cpuTestThreshold = StaticClass.CheckConfig("FBCPUTESTTHRESHOLD", "fbcputestthreshold", 60f)));
        private float? cpuTestThreshold;
        internal int BwtDurationMs => (int)(bwtDurationMs.HasValue ? bwtDurationMs.Value :
            (bwtDurationMs = StaticClass.CheckConfig("FBBWTDURMS", "fbbwtdurms", 5000)));
        internal int BwtPollMs => (int)(bwtPollMs.HasValue ? bwtPollMs.Value :
            (bwtPollMs = StaticClass.CheckConfig("FBBWTPOLLMS", "bwtpollms", 1000)));
        internal int BwtConnTimeoutMs => (int)(bwtConnTimeoutMs.HasValue ? bwtConnTimeoutMs.Value :
            (bwtConnTimeoutMs = StaticClass.CheckConfig("FBBWTCONNTIMEOUTMS", "fbbwtconntimeoutms", BwtDurationMs)));
        internal int BwtConnPollMs => (int)(bwtConnPollMs.HasValue ? bwtConnPollMs.Value :
            (bwtConnPollMs = StaticClass.CheckConfig("FBBWTCONNPOLLMS", "bwtconnpollms", 1000)));
        internal int CpuTestSamples => (int)(cpuTestSamples.HasValue ? cpuTestSamples.Value :
            (cpuTestSamples = StaticClass.CheckConfig("FBCPUTESTSAMPLES", "fbcputestsamples", 5)));

        private int? bwtDurationMs, bwtPollMs, bwtConnTimeoutMs, bwtConnPollMs, cpuTestSamples;
        private bool? skipWizardOnOpen;
        /// <summary>
        /// False when the host property is missing or does not parse as a bool.
        /// </summary>
        internal bool IsStreaming { get { bool v; bool.TryParse(Host.GetProperty("isstreaming"), out v); return v; } }

        /// <summary>
        /// Profile keys combine the service id with the username or the user id; without an auth
        /// object the base values are used.
        /// </summary>
        public override string ProfileId => (oauth != null) ? ServiceId + oauth.Username : base.ProfileId;
        public override string ProfileId2 => (oauth != null) ? ServiceId + oauth.UserId : base.ProfileId2;
        internal bool IsInAdvancedMode => !cefWizard.Visible;
        /// <summary>
        /// Read from config once; the nullable cache keeps a false result from being looked up
        /// again.
        /// </summary>
        internal bool SkipWizardOnOpen => (bool)((skipWizardOnOpen.HasValue) ? skipWizardOnOpen :
                        (skipWizardOnOpen = StaticClass.CheckConfig((string)null, "skipfbwizardonopen", false)));
        internal bool UseStreamKeyAuthDefault
        {
            get
            {
                return (bool)((useStreamKeyAuthDefault.HasValue) ? useStreamKeyAuthDefault : (useStreamKeyAuthDefault = StaticClass.CheckConfig("USESTREAMKEYAUTH", "usestreamkeyauth", false)));
            }
            set
            {
            }
        }
        bool? useStreamKeyAuthDefault;
        bool? useStreamKeyAuth;
        /// <summary>
        /// Saved per user id and channel name, so each channel remembers its own mode; the setter
        /// writes only when the value changes.
        /// </summary>
        bool UseStreamKeyAuth
        {
            get
            {
                if (!useStreamKeyAuth.HasValue)
                    useStreamKeyAuth = GetProfileData<int>(ProfileId2 + ChannelNameOverride, ProfileDataNames.UseStreamKeyAuth) != 0;
                return useStreamKeyAuth.Value;
            }
            set
            {
                if (!useStreamKeyAuth.HasValue || useStreamKeyAuth.Value != value)
                {
                    useStreamKeyAuth = value;
                    SetProfileData(ProfileId2 + ChannelNameOverride, ProfileDataNames.UseStreamKeyAuth, useStreamKeyAuth.Value ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// Number of trailing key characters shown in names, 7 unless config sets another value.
        /// </summary>
        int StreamNameUnmaskedLength => (int)(streamNameUnmaskedLength.HasValue ? streamNameUnmaskedLength : (streamNameUnmaskedLength = StaticClass.CheckConfig("FBSTREAMNAMEUNMASKEDLENGTH", "fbstreamnameunmaskedlength", 7))).Value;
        int? streamNameUnmaskedLength;
        /// <summary>
        /// Every web sign-in control, including the bandwidth test panel, is enabled only in token
        /// mode.
        /// </summary>
        private void rbAuthToken_CheckedChanged(object sender, EventArgs e)
        {
            lblLiveUsername.Enabled = lnkUsername.Enabled = lblLiveVideoPostOn.Enabled = cboLiveVideoPostOn.Enabled = lblLiveVideoPostTo.Enabled = cboStreamChannel.Enabled = btnManageScheduledLiveVideos.Enabled = pnlBwTest.Enabled = lblTestBW.Enabled = rbAuthToken.Checked;
        }

        private void pbAuthHelp_Click(object sender, EventArgs e)
        {
            QuameLix.ControlLibrary.Utils.OpenLinkInBrowser(@"https://help.example/stream-auth");
        }

        /// <summary>
        /// The custom-channel group is shown, enabled and brought to front only in stream-key mode,
        /// and the Easy Setup button switches to the key guide text.
        /// </summary>
        private void rbAuthStreamKey_CheckedChanged(object sender, EventArgs e)
        {
            grpChannelCustom.Visible = grpChannelCustom.Enabled = lblName.Enabled = txtName.Enabled = lblServer.Enabled = cboServer.Enabled = lblStreamName.Enabled = txtStreamName.Enabled = rbAuthStreamKey.Checked;
            if (rbAuthStreamKey.Checked)
            {
                grpChannelCustom.BringToFront();
                btnEasySetup.Text = GetLocalizedText("btnStreamKeyGuide");
            }
            else
            {
                grpChannelCustom.SendToBack();
                btnEasySetup.Text = GetLocalizedText(btnEasySetup.Name);
            }
        }

        /// <summary>
        /// Opens the URL stored in the clicked link's data and marks the link as visited.
        /// </summary>
        private void lnkGetStreamKey_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string link = (e.Link.LinkData) as string;
            Utils.OpenLinkInBrowser(link);
            e.Link.Visited = true;
        }

        /// <summary>
        /// Detaches the handlers, disposes the two images and drops the auth object before the
        /// designer components and the base form are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            btnManageScheduledLiveVideos.Click -= new EventHandler(btnManageScheduledLiveVideos_Click);
            cboStreamChannel.SelectedIndexChanged -= cboStreamChannel_SelectedIndexChanged;
            cboLiveVideoPostOn.SelectedIndexChanged -= cboLiveVideoPostOn_SelectedIndexChanged;
            pbExtra.MouseEnter -= pbExtra_MouseEnter;
            pbExtra.MouseLeave -= pbExtra_MouseLeave;
            pbExtra.MouseMove -= pbExtra_MouseMove;
            btnEasySetup.Click -= btnEasySetup_Click;
            rbAuthStreamKey.CheckedChanged -= rbAuthToken_CheckedChanged;
            rbAuthToken.CheckedChanged -= rbAuthToken_CheckedChanged;
            btnBwTest.Click -= _btnTestBwClickHandler;
            txtStreamName.Enter -= txtStreamName_Enter;
            txtStreamName.Leave -= txtStreamName_Leave;
            lnkGetStreamKey.LinkClicked -= lnkGetStreamKey_LinkClicked;
            pbAuthHelp.Click -= pbAuthHelp_Click;
            if (pictureBox1.Image != null)
            {
                pictureBox1.Image.Dispose();
                pictureBox1.Image = null;
            }
            if (pbExtra.Image != null)
            {
                pbExtra.Image.Dispose();
                pbExtra.Image = null;
            }
            StreamAuth = null;

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Besides placement, it wires the combo, click and mouse handlers that
        /// Dispose later detaches.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblLiveVideoPostOn = new System.Windows.Forms.Label();
            this.lblLiveVideoPostTo = new System.Windows.Forms.Label();
            this.cboLiveVideoPostOn = new System.Windows.Forms.ComboBox();
            this.pbExtra = new System.Windows.Forms.PictureBox();
            this.btnManageScheduledLiveVideos = new System.Windows.Forms.Button();
            this.lnkUsername = new QuameLix.ControlLibrary.LinkLabelEx();
            this.btnEasySetup = new System.Windows.Forms.Button();
            this.rbAuthStreamKey = new System.Windows.Forms.RadioButton();
            this.rbAuthToken = new System.Windows.Forms.RadioButton();
            this.lblCredentialType = new System.Windows.Forms.Label();
            this.cboServer = new System.Windows.Forms.ComboBox();
            this.lblServer = new System.Windows.Forms.Label();
            this.btnBwTest = new System.Windows.Forms.Button();
            this.lnkGetStreamKey = new QuameLix.ControlLibrary.LinkLabelEx();
            this.pbAuthHelp = new System.Windows.Forms.PictureBox();
            this.flpCredentialTypes = new System.Windows.Forms.FlowLayoutPanel();
            this.lblPersistentStreamKeyInfo = new System.Windows.Forms.Label();
            this.flpVideoEncoding = new System.Windows.Forms.FlowLayoutPanel();
            this.lblVideoEncoding2 = new System.Windows.Forms.Label();
            this.tlpPersistentStreamKeyInfo = new System.Windows.Forms.TableLayoutPanel();
            this.cefWizard = new CefWizard();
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
            ((System.ComponentModel.ISupportInitialize)(this.pbExtra)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbAuthHelp)).BeginInit();
            this.flpCredentialTypes.SuspendLayout();
            this.flpVideoEncoding.SuspendLayout();
            this.tlpPersistentStreamKeyInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpChannelCustom
            // 
            this.grpChannelCustom.Controls.Add(this.tlpPersistentStreamKeyInfo);
            this.grpChannelCustom.Controls.Add(this.lnkGetStreamKey);
            this.grpChannelCustom.Controls.Add(this.lblServer);
            this.grpChannelCustom.Controls.Add(this.cboServer);
            this.grpChannelCustom.Location = new System.Drawing.Point(75, 51);
            this.grpChannelCustom.Margin = new System.Windows.Forms.Padding(4);
            this.grpChannelCustom.Padding = new System.Windows.Forms.Padding(4);
            this.grpChannelCustom.Size = new System.Drawing.Size(513, 129);
            this.grpChannelCustom.Controls.SetChildIndex(this.txtRtmpUrl, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblRtmpUrl, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblLink, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.txtLink, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblDescription, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblName, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblStreamName, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblFlashUserAgent2, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.cboFlashUserAgent2, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.txtName, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblChannelCustom, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.txtStreamName, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.cboServer, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblServer, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lnkGetStreamKey, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.tlpPersistentStreamKeyInfo, 0);
            // 
            // txtName
            // 
            this.txtName.Enabled = false;
            this.txtName.Location = new System.Drawing.Point(67, 2);
            this.txtName.Size = new System.Drawing.Size(444, 21);
            // 
            // cboFlashUserAgent2
            // 
            this.cboFlashUserAgent2.Margin = new System.Windows.Forms.Padding(2);
            // 
            // lblStreamName
            // 
            this.lblStreamName.Location = new System.Drawing.Point(1, 50);
            this.lblStreamName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStreamName.Size = new System.Drawing.Size(65, 21);
            this.lblStreamName.TabIndex = 4;
            this.lblStreamName.Text = "Stream Key";
            // 
            // lblName
            // 
            this.lblName.Enabled = false;
            this.lblName.Location = new System.Drawing.Point(1, 2);
            this.lblName.Size = new System.Drawing.Size(65, 21);
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(5, -20);
            // 
            // txtLink
            // 
            this.txtLink.Location = new System.Drawing.Point(79, -20);
            this.txtLink.Margin = new System.Windows.Forms.Padding(5);
            this.txtLink.Size = new System.Drawing.Size(435, 20);
            // 
            // txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(79, 66);
            this.txtDescription.Visible = false;
            // 
            // lblLink
            // 
            this.lblLink.Location = new System.Drawing.Point(5, -20);
            // 
            // lblRtmpUrl
            // 
            this.lblRtmpUrl.Location = new System.Drawing.Point(5, -20);
            // 
            // txtStreamName
            // 
            this.txtStreamName.Location = new System.Drawing.Point(67, 50);
            this.txtStreamName.Margin = new System.Windows.Forms.Padding(5);
            this.txtStreamName.Size = new System.Drawing.Size(444, 21);
            this.txtStreamName.TabIndex = 5;
            // 
            // txtRtmpUrl
            // 
            this.txtRtmpUrl.Enabled = false;
            this.txtRtmpUrl.Location = new System.Drawing.Point(79, -20);
            this.txtRtmpUrl.Margin = new System.Windows.Forms.Padding(5);
            this.txtRtmpUrl.Size = new System.Drawing.Size(435, 20);
            // 
            // lblChannelCustom
            // 
            this.lblChannelCustom.Enabled = false;
            this.lblChannelCustom.Location = new System.Drawing.Point(5, -13);
            // 
            // lblIngest
            // 
            this.lblIngest.Location = new System.Drawing.Point(7, -18);
            this.lblIngest.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblIngest.Visible = false;
            // 
            // cboIngest
            // 
            this.cboIngest.Location = new System.Drawing.Point(0, 0);
            this.cboIngest.Margin = new System.Windows.Forms.Padding(4);
            this.cboIngest.Size = new System.Drawing.Size(0, 21);
            // 
            // grpChannel
            // 
            this.grpChannel.Controls.Add(this.lnkUsername);
            this.grpChannel.Controls.Add(this.flpCredentialTypes);
            this.grpChannel.Controls.Add(this.lblCredentialType);
            this.grpChannel.Controls.Add(this.btnManageScheduledLiveVideos);
            this.grpChannel.Controls.Add(this.cboLiveVideoPostOn);
            this.grpChannel.Controls.Add(this.lblLiveVideoPostOn);
            this.grpChannel.Controls.Add(this.txtDescription);
            this.grpChannel.Controls.Add(this.lblLiveVideoPostTo);
            this.grpChannel.Margin = new System.Windows.Forms.Padding(5);
            this.grpChannel.Padding = new System.Windows.Forms.Padding(5);
            this.grpChannel.Size = new System.Drawing.Size(519, 147);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveVideoPostTo, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtDescription, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveVideoPostOn, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboLiveVideoPostOn, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtPassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLivePassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.pnlBwTest, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.btnManageScheduledLiveVideos, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblCredentialType, 0);
            this.grpChannel.Controls.SetChildIndex(this.flpCredentialTypes, 0);
            this.grpChannel.Controls.SetChildIndex(this.lnkUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveUsername, 0);
            // 
            // chkRecordStream
            // 
            this.chkRecordStream.Location = new System.Drawing.Point(71, 374);
            this.chkRecordStream.Margin = new System.Windows.Forms.Padding(5);
            this.chkRecordStream.TabIndex = 23;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(517, 482);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(5);
            this.btnCancel.TabIndex = 29;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(436, 482);
            this.btnOK.Margin = new System.Windows.Forms.Padding(5);
            this.btnOK.TabIndex = 28;
            // 
            // lblStreamChannel
            // 
            this.lblStreamChannel.Location = new System.Drawing.Point(0, 0);
            this.lblStreamChannel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStreamChannel.Size = new System.Drawing.Size(62, 19);
            this.lblStreamChannel.TabIndex = 3;
            this.lblStreamChannel.Text = "";
            this.lblStreamChannel.Visible = false;
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(71, 20);
            this.txtUsername.Margin = new System.Windows.Forms.Padding(5);
            this.txtUsername.ReadOnly = true;
            this.txtUsername.Size = new System.Drawing.Size(0, 0);
            this.txtUsername.Visible = false;
            // 
            // lblLiveUsername
            // 
            this.lblLiveUsername.Location = new System.Drawing.Point(5, 41);
            this.lblLiveUsername.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLiveUsername.Size = new System.Drawing.Size(65, 21);
            this.lblLiveUsername.TabIndex = 3;
            this.lblLiveUsername.Text = "Username";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(71, 267);
            this.txtPassword.Margin = new System.Windows.Forms.Padding(5);
            this.txtPassword.Size = new System.Drawing.Size(561, 20);
            this.txtPassword.Visible = false;
            // 
            // lblLivePassword
            // 
            this.lblLivePassword.Location = new System.Drawing.Point(7, 268);
            this.lblLivePassword.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLivePassword.Visible = false;
            // 
            // cboStreamChannel
            // 
            this.cboStreamChannel.FormattingEnabled = true;
            this.cboStreamChannel.Location = new System.Drawing.Point(71, 89);
            this.cboStreamChannel.Size = new System.Drawing.Size(444, 21);
            this.cboStreamChannel.TabIndex = 8;
            this.cboStreamChannel.SelectedIndexChanged += new System.EventHandler(this.cboStreamChannel_SelectedIndexChanged);
            // 
            // grpVideoEncoding
            // 
            this.grpVideoEncoding.Controls.Add(this.flpVideoEncoding);
            this.grpVideoEncoding.Location = new System.Drawing.Point(71, 183);
            this.grpVideoEncoding.Margin = new System.Windows.Forms.Padding(5);
            this.grpVideoEncoding.Padding = new System.Windows.Forms.Padding(5);
            this.grpVideoEncoding.TabIndex = 1;
            this.grpVideoEncoding.Controls.SetChildIndex(this.cboCodec1, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.lblNCodec, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.lblNMaxBitrate, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.numMaxBitrate, 0);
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
            this.grpVideoEncoding.Controls.SetChildIndex(this.flpVideoEncoding, 0);
            // 
            // grpAudioEncoding
            // 
            this.grpAudioEncoding.Location = new System.Drawing.Point(71, 266);
            this.grpAudioEncoding.Margin = new System.Windows.Forms.Padding(5);
            this.grpAudioEncoding.Padding = new System.Windows.Forms.Padding(5);
            this.grpAudioEncoding.TabIndex = 2;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::FacebookLive.Properties.Resources.fblive_128_1;
            this.pictureBox1.Location = new System.Drawing.Point(3, 9);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBox1.Size = new System.Drawing.Size(62, 65);
            // 
            // lnkSignUpHere
            // 
            this.lnkSignUpHere.LinkArea = new System.Windows.Forms.LinkArea(0, 34);
            this.lnkSignUpHere.Location = new System.Drawing.Point(71, 442);
            this.lnkSignUpHere.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lnkSignUpHere.Size = new System.Drawing.Size(186, 13);
            this.lnkSignUpHere.TabIndex = 25;
            this.lnkSignUpHere.Tag = "https://www.facebook.com/";
            this.lnkSignUpHere.Text = "No Facebook account? Sign up here.";
            // 
            // pnlBwTest
            // 
            this.pnlBwTest.Location = new System.Drawing.Point(190, 117);
            this.pnlBwTest.Size = new System.Drawing.Size(90, 23);
            this.pnlBwTest.TabIndex = 10;
            // 
            // lblTestBW
            // 
            this.lblTestBW.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTestBW.Size = new System.Drawing.Size(90, 23);
            // 
            // txtnumBitrate
            // 
            this.txtnumBitrate.Margin = new System.Windows.Forms.Padding(4);
            // 
            // cboMode
            // 
            this.cboMode.Margin = new System.Windows.Forms.Padding(2);
            this.cboMode.TabIndex = 14;
            // 
            // lblQMode
            // 
            this.lblQMode.TabIndex = 13;
            // 
            // lblNMaxBitrate
            // 
            this.lblNMaxBitrate.TabIndex = 11;
            // 
            // lblNCodec
            // 
            this.lblNCodec.TabIndex = 9;
            // 
            // cboAudioCodec
            // 
            this.cboAudioCodec.Margin = new System.Windows.Forms.Padding(2);
            this.cboAudioCodec.TabIndex = 16;
            // 
            // lblNACodec
            // 
            this.lblNACodec.TabIndex = 15;
            // 
            // cboAudioBitrate
            // 
            this.cboAudioBitrate.Margin = new System.Windows.Forms.Padding(2);
            this.cboAudioBitrate.TabIndex = 18;
            // 
            // cboAudioFormat
            // 
            this.cboAudioFormat.Margin = new System.Windows.Forms.Padding(2);
            this.cboAudioFormat.TabIndex = 20;
            // 
            // lblNAudioBitrate
            // 
            this.lblNAudioBitrate.TabIndex = 17;
            // 
            // lblNAudioFormat
            // 
            this.lblNAudioFormat.TabIndex = 19;
            // 
            // pnlMainBorder
            // 
            this.pnlMainBorder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMainBorder.Margin = new System.Windows.Forms.Padding(5);
            this.pnlMainBorder.Size = new System.Drawing.Size(525, 360);
            // 
            // numMaxBitrate
            // 
            this.numMaxBitrate.Margin = new System.Windows.Forms.Padding(5);
            // 
            // lblVideoEncoding
            // 
            this.lblVideoEncoding.Location = new System.Drawing.Point(5, 0);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(474, 374);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            // 
            // numMaxBitrate2
            // 
            this.numMaxBitrate2.Margin = new System.Windows.Forms.Padding(5);
            this.numMaxBitrate2.TabIndex = 12;
            // 
            // cboCodec1
            // 
            this.cboCodec1.Margin = new System.Windows.Forms.Padding(2);
            this.cboCodec1.TabIndex = 10;
            // 
            // flpStreamDelay
            // 
            this.flpStreamDelay.Location = new System.Drawing.Point(68, 414);
            this.flpStreamDelay.Margin = new System.Windows.Forms.Padding(5);
            this.flpStreamDelay.TabIndex = 24;
            // 
            // grpNetworkConnection
            // 
            this.grpNetworkConnection.Location = new System.Drawing.Point(71, 320);
            this.grpNetworkConnection.Margin = new System.Windows.Forms.Padding(5);
            this.grpNetworkConnection.Padding = new System.Windows.Forms.Padding(5);
            this.grpNetworkConnection.TabIndex = 3;
            // 
            // cboAdapter
            // 
            this.cboAdapter.Margin = new System.Windows.Forms.Padding(2);
            this.cboAdapter.TabIndex = 22;
            // 
            // lblAdapter
            // 
            this.lblAdapter.TabIndex = 21;
            // 
            // btnDeleteChannel
            // 
            this.btnDeleteChannel.Location = new System.Drawing.Point(70, 482);
            this.btnDeleteChannel.Margin = new System.Windows.Forms.Padding(2);
            this.btnDeleteChannel.TabIndex = 26;
            // 
            // flpMultitrack
            // 
            this.flpMultitrack.Location = new System.Drawing.Point(89, 395);
            // 
            // lblLiveVideoPostOn
            // 
            this.lblLiveVideoPostOn.BackColor = System.Drawing.Color.Black;
            this.lblLiveVideoPostOn.ForeColor = System.Drawing.Color.White;
            this.lblLiveVideoPostOn.Location = new System.Drawing.Point(5, 64);
            this.lblLiveVideoPostOn.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLiveVideoPostOn.Name = "lblLiveVideoPostOn";
            this.lblLiveVideoPostOn.Size = new System.Drawing.Size(65, 21);
            this.lblLiveVideoPostOn.TabIndex = 5;
            this.lblLiveVideoPostOn.Text = "Post On";
            this.lblLiveVideoPostOn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblLiveVideoPostTo
            // 
            this.lblLiveVideoPostTo.BackColor = System.Drawing.Color.Black;
            this.lblLiveVideoPostTo.ForeColor = System.Drawing.Color.White;
            this.lblLiveVideoPostTo.Location = new System.Drawing.Point(5, 88);
            this.lblLiveVideoPostTo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLiveVideoPostTo.Name = "lblLiveVideoPostTo";
            this.lblLiveVideoPostTo.Size = new System.Drawing.Size(65, 21);
            this.lblLiveVideoPostTo.TabIndex = 7;
            this.lblLiveVideoPostTo.Text = "Post As";
            this.lblLiveVideoPostTo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboLiveVideoPostOn
            // 
            this.cboLiveVideoPostOn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboLiveVideoPostOn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboLiveVideoPostOn.FormattingEnabled = true;
            this.cboLiveVideoPostOn.Location = new System.Drawing.Point(71, 65);
            this.cboLiveVideoPostOn.Name = "cboLiveVideoPostOn";
            this.cboLiveVideoPostOn.Size = new System.Drawing.Size(444, 21);
            this.cboLiveVideoPostOn.TabIndex = 6;
            this.cboLiveVideoPostOn.SelectedIndexChanged += new System.EventHandler(this.cboLiveVideoPostOn_SelectedIndexChanged);
            // 
            // pbExtra
            // 
            this.pbExtra.Image = global::FacebookLive.Properties.Resources.icon_questionmark;
            this.pbExtra.Location = new System.Drawing.Point(88, 2);
            this.pbExtra.Margin = new System.Windows.Forms.Padding(0, 0, 4, 3);
            this.pbExtra.Name = "pbExtra";
            this.pbExtra.Size = new System.Drawing.Size(12, 12);
            this.pbExtra.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbExtra.TabIndex = 78;
            this.pbExtra.TabStop = false;
            this.pbExtra.MouseEnter += new System.EventHandler(this.pbExtra_MouseEnter);
            this.pbExtra.MouseLeave += new System.EventHandler(this.pbExtra_MouseLeave);
            this.pbExtra.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pbExtra_MouseMove);
            // 
            // btnManageScheduledLiveVideos
            // 
            this.btnManageScheduledLiveVideos.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnManageScheduledLiveVideos.ForeColor = System.Drawing.Color.White;
            this.btnManageScheduledLiveVideos.Location = new System.Drawing.Point(5, 117);
            this.btnManageScheduledLiveVideos.Name = "btnManageScheduledLiveVideos";
            this.btnManageScheduledLiveVideos.Size = new System.Drawing.Size(183, 23);
            this.btnManageScheduledLiveVideos.TabIndex = 9;
            this.btnManageScheduledLiveVideos.Text = "Manage scheduled live videos";
            this.btnManageScheduledLiveVideos.UseVisualStyleBackColor = false;
            this.btnManageScheduledLiveVideos.Click += new System.EventHandler(this.btnManageScheduledLiveVideos_Click);
            // 
            // lnkUsername
            // 
            this.lnkUsername.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkUsername.BackColor = System.Drawing.Color.White;
            this.lnkUsername.DisabledLinkColor = System.Drawing.Color.CornflowerBlue;
            this.lnkUsername.ForeColor = System.Drawing.Color.Black;
            this.lnkUsername.LinkArea = new System.Windows.Forms.LinkArea(12, 14);
            this.lnkUsername.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkUsername.Location = new System.Drawing.Point(71, 41);
            this.lnkUsername.Name = "lnkUsername";
            this.lnkUsername.Padding = new System.Windows.Forms.Padding(2, 4, 0, 0);
            this.lnkUsername.RawText = "Full name - <a href=\"switchAccount\">Switch account</a>";
            this.lnkUsername.Size = new System.Drawing.Size(444, 21);
            this.lnkUsername.TabIndex = 4;
            this.lnkUsername.TabStop = true;
            this.lnkUsername.Text = "Full name - Switch account";
            this.lnkUsername.UseCompatibleTextRendering = true;
            this.lnkUsername.VisitedLinkColor = System.Drawing.Color.LightSteelBlue;
            // 
            // btnEasySetup
            // 
            this.btnEasySetup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEasySetup.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnEasySetup.ForeColor = System.Drawing.Color.White;
            this.btnEasySetup.Location = new System.Drawing.Point(339, 482);
            this.btnEasySetup.Name = "btnEasySetup";
            this.btnEasySetup.Size = new System.Drawing.Size(89, 23);
            this.btnEasySetup.TabIndex = 27;
            this.btnEasySetup.Text = "Easy Setup";
            this.btnEasySetup.UseVisualStyleBackColor = false;
            this.btnEasySetup.Click += new System.EventHandler(this.btnEasySetup_Click);
            // 
            // rbAuthStreamKey
            // 
            this.rbAuthStreamKey.AutoSize = true;
            this.rbAuthStreamKey.Location = new System.Drawing.Point(127, 6);
            this.rbAuthStreamKey.Margin = new System.Windows.Forms.Padding(5, 6, 3, 3);
            this.rbAuthStreamKey.Name = "rbAuthStreamKey";
            this.rbAuthStreamKey.Size = new System.Drawing.Size(79, 17);
            this.rbAuthStreamKey.TabIndex = 2;
            this.rbAuthStreamKey.TabStop = true;
            this.rbAuthStreamKey.Text = "Stream Key";
            this.rbAuthStreamKey.UseVisualStyleBackColor = true;
            this.rbAuthStreamKey.CheckedChanged += new System.EventHandler(this.rbAuthStreamKey_CheckedChanged);
            // 
            // rbAuthToken
            // 
            this.rbAuthToken.AutoSize = true;
            this.rbAuthToken.Location = new System.Drawing.Point(0, 6);
            this.rbAuthToken.Margin = new System.Windows.Forms.Padding(0, 6, 3, 3);
            this.rbAuthToken.Name = "rbAuthToken";
            this.rbAuthToken.Size = new System.Drawing.Size(119, 17);
            this.rbAuthToken.TabIndex = 1;
            this.rbAuthToken.Text = "Web Authentication";
            this.rbAuthToken.UseVisualStyleBackColor = true;
            this.rbAuthToken.CheckedChanged += new System.EventHandler(this.rbAuthToken_CheckedChanged);
            // 
            // lblCredentialType
            // 
            this.lblCredentialType.BackColor = System.Drawing.Color.Black;
            this.lblCredentialType.ForeColor = System.Drawing.Color.White;
            this.lblCredentialType.Location = new System.Drawing.Point(5, 17);
            this.lblCredentialType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblCredentialType.Name = "lblCredentialType";
            this.lblCredentialType.Size = new System.Drawing.Size(65, 21);
            this.lblCredentialType.TabIndex = 0;
            this.lblCredentialType.Text = "Credentials";
            this.lblCredentialType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboServer
            // 
            this.cboServer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboServer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboServer.FormattingEnabled = true;
            this.cboServer.Location = new System.Drawing.Point(67, 26);
            this.cboServer.Name = "cboServer";
            this.cboServer.Size = new System.Drawing.Size(445, 21);
            this.cboServer.TabIndex = 3;
            // 
            // lblServer
            // 
            this.lblServer.BackColor = System.Drawing.Color.Black;
            this.lblServer.ForeColor = System.Drawing.Color.White;
            this.lblServer.Location = new System.Drawing.Point(1, 26);
            this.lblServer.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(65, 21);
            this.lblServer.TabIndex = 2;
            this.lblServer.Text = "Server";
            this.lblServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnBwTest
            // 
            this.btnBwTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBwTest.AutoSize = true;
            this.btnBwTest.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnBwTest.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnBwTest.ForeColor = System.Drawing.Color.White;
            this.btnBwTest.Location = new System.Drawing.Point(413, 0);
            this.btnBwTest.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.btnBwTest.Name = "btnBwTest";
            this.btnBwTest.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btnBwTest.Size = new System.Drawing.Size(96, 27);
            this.btnBwTest.TabIndex = 7;
            this.btnBwTest.Text = "Test bandwidth";
            this.btnBwTest.UseVisualStyleBackColor = false;
            // 
            // lnkGetStreamKey
            // 
            this.lnkGetStreamKey.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkGetStreamKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkGetStreamKey.BackColor = System.Drawing.SystemColors.Window;
            this.lnkGetStreamKey.DisabledLinkColor = System.Drawing.Color.CornflowerBlue;
            this.lnkGetStreamKey.ForeColor = System.Drawing.Color.SteelBlue;
            this.lnkGetStreamKey.LinkArea = new System.Windows.Forms.LinkArea(0, 14);
            this.lnkGetStreamKey.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkGetStreamKey.Location = new System.Drawing.Point(361, 50);
            this.lnkGetStreamKey.Name = "lnkGetStreamKey";
            this.lnkGetStreamKey.RawText = "<a href=\"https://help.example/stream-key\">Get stream key</a>";
            this.lnkGetStreamKey.Size = new System.Drawing.Size(149, 21);
            this.lnkGetStreamKey.TabIndex = 4;
            this.lnkGetStreamKey.TabStop = true;
            this.lnkGetStreamKey.Text = "Get stream key";
            this.lnkGetStreamKey.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lnkGetStreamKey.VisitedLinkColor = System.Drawing.Color.DarkSlateBlue;
            this.lnkGetStreamKey.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkGetStreamKey_LinkClicked);
            // 
            // pbAuthHelp
            // 
            this.pbAuthHelp.Image = global::FacebookLive.Properties.Resources.icon_questionmark;
            this.pbAuthHelp.Location = new System.Drawing.Point(212, 8);
            this.pbAuthHelp.Margin = new System.Windows.Forms.Padding(3, 8, 3, 3);
            this.pbAuthHelp.Name = "pbAuthHelp";
            this.pbAuthHelp.Size = new System.Drawing.Size(12, 12);
            this.pbAuthHelp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbAuthHelp.TabIndex = 56;
            this.pbAuthHelp.TabStop = false;
            this.pbAuthHelp.Click += new System.EventHandler(this.pbAuthHelp_Click);
            // 
            // flpCredentialTypes
            // 
            this.flpCredentialTypes.BackColor = System.Drawing.Color.Transparent;
            this.flpCredentialTypes.Controls.Add(this.rbAuthToken);
            this.flpCredentialTypes.Controls.Add(this.rbAuthStreamKey);
            this.flpCredentialTypes.Controls.Add(this.pbAuthHelp);
            this.flpCredentialTypes.Location = new System.Drawing.Point(71, 13);
            this.flpCredentialTypes.Name = "flpCredentialTypes";
            this.flpCredentialTypes.Size = new System.Drawing.Size(443, 24);
            this.flpCredentialTypes.TabIndex = 57;
            // 
            // lblPersistentStreamKeyInfo
            // 
            this.lblPersistentStreamKeyInfo.Location = new System.Drawing.Point(0, 0);
            this.lblPersistentStreamKeyInfo.Margin = new System.Windows.Forms.Padding(0);
            this.lblPersistentStreamKeyInfo.Name = "lblPersistentStreamKeyInfo";
            this.lblPersistentStreamKeyInfo.Size = new System.Drawing.Size(405, 40);
            this.lblPersistentStreamKeyInfo.TabIndex = 6;
            this.lblPersistentStreamKeyInfo.Text = "Enable PERSISTENT STREAM KEY on your Facebook Live Producer page to avoid updating " +
    "your stream settings every time.";
            // 
            // flpVideoEncoding
            // 
            this.flpVideoEncoding.AutoSize = true;
            this.flpVideoEncoding.Controls.Add(this.lblVideoEncoding2);
            this.flpVideoEncoding.Controls.Add(this.pbExtra);
            this.flpVideoEncoding.Location = new System.Drawing.Point(6, -3);
            this.flpVideoEncoding.Name = "flpVideoEncoding";
            this.flpVideoEncoding.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.flpVideoEncoding.Size = new System.Drawing.Size(107, 19);
            this.flpVideoEncoding.TabIndex = 35;
            // 
            // lblVideoEncoding2
            // 
            this.lblVideoEncoding2.AutoSize = true;
            this.lblVideoEncoding2.Location = new System.Drawing.Point(3, 2);
            this.lblVideoEncoding2.Name = "lblVideoEncoding2";
            this.lblVideoEncoding2.Size = new System.Drawing.Size(82, 13);
            this.lblVideoEncoding2.TabIndex = 79;
            this.lblVideoEncoding2.Text = "Video Encoding";
            // 
            // tlpPersistentStreamKeyInfo
            // 
            this.tlpPersistentStreamKeyInfo.BackColor = System.Drawing.Color.Transparent;
            this.tlpPersistentStreamKeyInfo.ColumnCount = 2;
            this.tlpPersistentStreamKeyInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpPersistentStreamKeyInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpPersistentStreamKeyInfo.Controls.Add(this.lblPersistentStreamKeyInfo, 0, 0);
            this.tlpPersistentStreamKeyInfo.Controls.Add(this.btnBwTest, 1, 0);
            this.tlpPersistentStreamKeyInfo.Location = new System.Drawing.Point(1, 76);
            this.tlpPersistentStreamKeyInfo.Margin = new System.Windows.Forms.Padding(2, 3, 3, 3);
            this.tlpPersistentStreamKeyInfo.Name = "tlpPersistentStreamKeyInfo";
            this.tlpPersistentStreamKeyInfo.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.tlpPersistentStreamKeyInfo.RowCount = 1;
            this.tlpPersistentStreamKeyInfo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpPersistentStreamKeyInfo.Size = new System.Drawing.Size(513, 40);
            this.tlpPersistentStreamKeyInfo.TabIndex = 51;
            // 
            // cefWizard
            // 
            this.cefWizard.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
            this.cefWizard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cefWizard.ExternalFunctions = "js_to_c";
            this.cefWizard.Location = new System.Drawing.Point(0, 0);
            this.cefWizard.Name = "cefWizard";
            this.cefWizard.ResourceName = null;
            this.cefWizard.Size = new System.Drawing.Size(600, 514);
            this.cefWizard.TabIndex = 34;
            this.cefWizard.Url = null;
            // 
            // FacebookLiveProps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 514);
            this.Controls.Add(this.btnEasySetup);
            this.Controls.Add(this.cefWizard);
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.MinimumSize = new System.Drawing.Size(616, 553);
            this.Name = "FacebookLiveProps";
            this.RequiresLogin = true;
            this.SelectFlashUserAgent = false;
            this.SignUpLinkText = "No Facebook account? Sign up here.";
            this.SignUpLinkUrl = "https://www.facebook.com/";
            this.Text = "Facebook Live Properties";
            this.Controls.SetChildIndex(this.pnlMainBorder, 0);
            this.Controls.SetChildIndex(this.cefWizard, 0);
            this.Controls.SetChildIndex(this.btnEasySetup, 0);
            this.Controls.SetChildIndex(this.flpMultitrack, 0);
            this.Controls.SetChildIndex(this.btnDeleteChannel, 0);
            this.Controls.SetChildIndex(this.grpNetworkConnection, 0);
            this.Controls.SetChildIndex(this.lblVersion, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.chkRecordStream, 0);
            this.Controls.SetChildIndex(this.grpAudioEncoding, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.flpStreamDelay, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.grpVideoEncoding, 0);
            this.Controls.SetChildIndex(this.lnkSignUpHere, 0);
            this.Controls.SetChildIndex(this.grpChannel, 0);
            this.Controls.SetChildIndex(this.grpChannelCustom, 0);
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
            ((System.ComponentModel.ISupportInitialize)(this.pbExtra)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbAuthHelp)).EndInit();
            this.flpCredentialTypes.ResumeLayout(false);
            this.flpCredentialTypes.PerformLayout();
            this.flpVideoEncoding.ResumeLayout(false);
            this.flpVideoEncoding.PerformLayout();
            this.tlpPersistentStreamKeyInfo.ResumeLayout(false);
            this.tlpPersistentStreamKeyInfo.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        protected System.Windows.Forms.Label lblLiveVideoPostOn;
        protected System.Windows.Forms.Label lblLiveVideoPostTo;
        private System.Windows.Forms.ComboBox cboLiveVideoPostOn;
        private System.Windows.Forms.PictureBox pbExtra;
        private System.Windows.Forms.Button btnManageScheduledLiveVideos;
        private LinkLabelEx lnkUsername;
        private System.Windows.Forms.Button btnEasySetup;
        private System.Windows.Forms.ComboBox cboServer;
        private System.Windows.Forms.RadioButton rbAuthStreamKey;
        private System.Windows.Forms.RadioButton rbAuthToken;
        private System.Windows.Forms.Label lblCredentialType;
        protected System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.Button btnBwTest;
        private LinkLabelEx lnkGetStreamKey;
        public PictureBox pbAuthHelp;
        /// <summary>
        /// Embedded browser hosting the HTML wizard; its script calls arrive in
        /// cefWizard_ProcessJSCall.
        /// </summary>
        private CefWizard cefWizard;
        private System.Windows.Forms.FlowLayoutPanel flpCredentialTypes;
        private System.Windows.Forms.Label lblPersistentStreamKeyInfo;
        private System.Windows.Forms.FlowLayoutPanel flpVideoEncoding;
        private System.Windows.Forms.Label lblVideoEncoding2;
        private System.Windows.Forms.TableLayoutPanel tlpPersistentStreamKeyInfo;
        /// <summary>
        /// Runs on a worker thread in most callers. It optionally validates and saves, then on a
        /// copy of the channel set to the top recommended bitrate it runs the bandwidth test and
        /// then the CPU test, reporting progress to the wizard. The results go into LastTestResult,
        /// the recommended row and encoder are chosen and saved, and finally the wizard form is
        /// shown.
        /// </summary>
        private void doTestsInWizard(bool callShow = true, bool resave = true, bool setRecommendedValues = true)
        {
            if (callShow)
            {
                setWizardTestProgress(0);
            }

            isTesting = true;
            this.WizardConfig.progress = 0; // 0%
            var isStreaming = IsStreaming;
            try
            {
                bool proceed;
                if (!resave)
                {
                    proceed = true;
                    // During a live stream no test runs, so progress is only advanced in the other
                    // cases; each step is queued to the thread pool.
                    if (!isStreaming)
                        ThreadPool.QueueUserWorkItem(s => setWizardTestProgressIncrement(5));
                }
                else
                {
                    proceed = ValidateAndSave(true);
                    if (proceed)
                    {
                        if (!isStreaming)
                            ThreadPool.QueueUserWorkItem(s => setWizardTestProgressIncrement(3));
                        proceed = OnBeforeTestBandwidth2();
                        if (!isStreaming)
                            ThreadPool.QueueUserWorkItem(s => setWizardTestProgressIncrement(2));
                    }
                }

                if (proceed)
                {
                    // The test uses a clone, so the recommended bitrate and rounded audio rate
                    // never reach the real channel.
                    var channel = Channel.Clone();

                    channel.MaxBitrate = (MaxVideoBitrateRecommended).ToString(NumberFormatInfo.InvariantInfo);
                    channel.ABitRate = kbitAudioRateRounded.ToString(NumberFormatInfo.InvariantInfo);

                    BWTestResult bwtResult = null;
                    CpuTestResult cpuTestResult = null;

                    if (!isStreaming)
                    {
                        var bwt_evt = new ManualResetEventSlim(false);
                        try
                        {
                            bwtResult = Host.StartBWTest(channel, BwtConnPollMs, BwtConnTimeoutMs, BwtPollMs, BwtDurationMs,
                                e =>
                                {
                                    // The connection phase maps to 5 to 15 percent: 2500 ms into a
                                    // 5000 ms timeout gives 5, shown as 10 percent.
                                    var v = e.Connected ? 10 : (int)Math.Round((decimal)e.ConnectionPollMs * 1M / (decimal)BwtConnTimeoutMs * 10, 0);
                                    Utils.WriteToDebugView($"p={v}, ConnectionPollMs={e.ConnectionPollMs}, Connected={e.Connected}");

                                    setWizardTestProgress(v + 5); // 5% -> 15%
                                },
                                e =>
                                {
                                    // The sending phase maps to 15 to 35 percent: 2500 of 5000 ms
                                    // gives 10, shown as 25 percent.
                                    var v = e.TestingPollMs >= BwtDurationMs ? 20 : (int)Math.Round((decimal)e.TestingPollMs * 1M / (decimal)BwtDurationMs * 20M, 0);
                                    Utils.WriteToDebugView($"p={v}, TestingPollMs={e.TestingPollMs}, AvgSendBytesPerSec={e.AvgSendBytesPerSec}");

                                    setWizardTestProgress(v + 15); // 15% -> 35%
                                });
                        }
                        catch (Exception exc)
                        {
                            // A failed bandwidth test is logged only; bwtResult stays null and the
                            // stored bitrate keeps its previous value.
                            Utils.LogException(exc, $"Bandwidth test failed on {Channel.Name}");
                        }
                        bwt_evt.Set();

                        ManualResetEventSlim cpuTest_wh = null;
                        cpuTest_wh = new ManualResetEventSlim(false);
                        try
                        {
                            cpuTestResult = Host.DoCpuTest(CpuTestSamples,
                                e =>
                                {
                                    // CPU sampling maps to 35 to 100 percent: 2 of 5 samples gives
                                    // 26, shown as 61 percent.
                                    var v = e.SamplingCount >= CpuTestSamples ? 65 : (int)Math.Round(((decimal)e.SamplingCount * 1M) / (decimal)CpuTestSamples * 65M, 0);
                                    Utils.WriteToDebugView($"p={v}, SamplingCount={e.SamplingCount}, CpuTotalPercent={e.CpuTotalPercent}, CpuEncodingPercent={e.CpuEncodingPercent}");

                                    setWizardTestProgress(v + 35); // 35% -> 100%
                                });
                        }
                        catch (Exception exc)
                        {
                            Utils.ShowException(exc, $"CPU test failed on {Channel.Name}", showErrorMsgBox: true);
                        }

                        cpuTest_wh.Set();

                        // wait until the two finish
                        while (!bwt_evt.Wait(100))
                        {
                            if (Utils.DoEvents())
                            {
                                break;
                            }
                        }
                        // Each wait pumps messages every 100 ms and stops early when
                        // Utils.DoEvents returns true.
                        if (cpuTest_wh != null)
                        {
                            while (!cpuTest_wh.Wait(100))
                            {
                                if (Utils.DoEvents())
                                {
                                    break;
                                }
                            }
                        }

                        // A first run creates the result; the time stamp and audio rate are
                        // refreshed on every test that actually ran.
                        if (LastTestResult == null)
                        {
                            LastTestResult = new TestResult();
                        }
                        LastTestResult.TestTimeStamp = DateTime.Now;
                        LastTestResult.audio_bitrate = (int)kbitAudioRate;
                    }

                    // Deletes the temporary test video made during validation, if any.
                    OnAfterTestBandwidth2();

                    int resFpsIndex = 0;
                    string encoder = null;

                    if (LastTestResult != null)
                    {
                        // The bitrate, recommendation, CPU data and encoder are updated and saved
                        // together under the lock. The budget passed to getRecommendedBitrate is
                        // the measured rate minus the audio rate.
                        lock (testResultLock)
                        {
                            if (bwtResult != null) LastTestResult.bitrate = (int)bwtResult.AvgSendKilobitsPerSecond;
                            LastTestResult.recommended_bitrate = getRecommendedBitrate(LastTestResult.bitrate - LastTestResult.audio_bitrate, out resFpsIndex);
                            if (cpuTestResult != null) LastTestResult.cpu = cpuTestResult;
                            LastTestResult.resfpsindex = resFpsIndex = getRecommendedResolutionFps(LastTestResult.cpu, resFpsIndex, out encoder);
                            LastTestResult.encoder = encoder;

                            saveTestResult();
                        }
                    }
                    // Recommended values are applied to the controls only when requested; the
                    // saved result is updated either way.
                    if (setRecommendedValues)
                        SetRecommendedValues();
                }

                // The final form state is sent from the thread pool.
                ThreadPool.QueueUserWorkItem(s =>
                {
                    setWizardConfig("form");
                });
            }
            finally
            {
                isTesting = false;
            }
        }
        /// <summary>
        /// Set for the whole test run; OnFormClosing refuses to close while it is true.
        /// </summary>
        private volatile bool isTesting;
        /// <summary>
        /// Adds to the shared progress value and sends the wizard a "loading" state with it.
        /// </summary>
        private void setWizardTestProgressIncrement(int progress)
        {
            this.WizardConfig.progress += progress;
            setWizardConfig("loading");
        }
        private void setWizardTestProgress(int progress)
        {
            this.WizardConfig.progress = progress;
            setWizardConfig("loading");
        }
        private void resetWizardTestProgress()
        {
            this.WizardConfig.progress = 0; // 0%
            setWizardConfig("loading");
        }

        /// <summary>
        /// Converts a bit rate to kbit when kbit rates are on: 128000 gives 128, truncated toward
        /// zero.
        /// </summary>
        private int getKbitAudio(int abitrate)
        {
            if (!UseKbitAudioRate)
                return abitrate;
            return (int)(abitrate / 1000f);
        }
        /// <summary>
        /// Works out the state: "login" without a loaded user, "form" for an empty state. The first
        /// call installs the load handler and loads the wizard page, and the handler then sets
        /// size, language and state. Later calls start tests when signed in with no stored result,
        /// or push the config directly.
        /// </summary>
        private void showWizard(bool show = true, string state = "form", bool setRecommendedValuesFromTest = true)
        {
            var isLoggedIn = oauth.HasSavedAuthorization && oauth.CurrentUser != null && !string.IsNullOrEmpty(oauth.CurrentUser.id);
            if (!isLoggedIn)
            {
                state = "login";
            }
            else if (string.IsNullOrEmpty(state))
            {
                state = "form";
            }

            cefWizard.Visible = show;
            // LoadEnd doubles as a first-call flag; the handler captures show, state and the
            // recommendation flag from this first call.
            if (cefWizard.LoadEnd == null)
            {
                cefWizard.LoadEnd = (o, url) =>
                {
                    // Sends the client size divided by the overlay scale factors, so the page
                    // receives unscaled dimensions.
                    cefWizard.ProcessJSCallback("set-dialog-size", $"width={(int)(ClientSize.Width / QuameLix.ControlLibrary.Overlay.ScaleX)}&height={(int)(ClientSize.Height / QuameLix.ControlLibrary.Overlay.ScaleY)}", devDebug);
                    if (!show)
                        cefWizard.Hide();
                    cefWizard_LoadEnd(o, url);

                    if (show)
                    {
                        cefWizard.Show();
                        // Tests start only for the "loading" state and only when no result exists
                        // or the stored one is at least a whole day old.
                        if (LastTestResult == null || (DateTime.Now - LastTestResult.TestTimeStamp).Days >= 1)
                        {
                            if (state == "loading")
                            {
                                setWizardTestProgress(0);
                                ThreadPool.QueueUserWorkItem(s =>
                                {
                                    doTestsInWizard(false, true, setRecommendedValuesFromTest);
                                });
                            }
                        }
                        else
                        {
                            if (isLoggedIn) state = "form";

                            // A fresh result on a new channel sets the bitrate to the measured
                            // rate minus the audio rate.
                            if (isAdding)
                                numMaxBitrate2.SetValueSafe((decimal)LastTestResult.bitrate - (int)kbitAudioRate);
                        }
                    }

                    setWizardConfig(state);
                };
                // The page is read from an embedded assembly resource and passed through the
                // remote-debug helper before loading.
                var cefUrl = CefControl.GetResourceFileContent(GetType().Assembly, "facebook_live_properties.html", true);
                cefWizard.Url = Utils.HandleRemoteDebugQuameLix(cefUrl);
                cefWizard.OnProcessJSCall = cefWizard_ProcessJSCall;
                return;
            }
            else
            {
                // With no stored result a signed-in user is sent through the tests; otherwise the
                // state is sent as is.
                if (isLoggedIn && LastTestResult == null)
                {
                    setWizardTestProgress(0);
                    ThreadPool.QueueUserWorkItem(s =>
                    {
                        doTestsInWizard(false, true, setRecommendedValuesFromTest);
                    });
                }
                else
                    setWizardConfig(state);
            }
            if (show && !cefWizard.Visible)
                cefWizard.Show();
        }

        /// <summary>
        /// Copies the current UI, auth and test data into the shared WizardConfig and serializes it
        /// under cfgLock, then sends the JSON to the page as "set-config" outside the lock.
        /// </summary>
        private void setWizardConfig(string state = "form")
        {
            #region Form
            string serializedConfig;
            lock (cfgLock)
            {
                cfg = this.WizardConfig;
                cfg.state = state;
                var user = oauth.CurrentUser;
                if (user != null)
                {
                    cfg.fullname = user.name;
                }
                else
                {
                    cfg.fullname = null;
                }
                cfg.social = "quamelix";
                // post_as gets only the part after the first '|': "uid|pageId" sends "pageId", and
                // an empty postAs2 sends "".
                cfg.SetPostToString(postOn);

                cfg.post_as = string.IsNullOrEmpty(postAs2) ? "" : postAs2.Split(new[] { '|' }, 2)[1];
                cfg.bitrate = (int)numMaxBitrate2.Value;
                cfg.min_bitrate = minimumMaxrate;

                // The encoder list is built once per config. The software codec gets a "Software"
                // suffix, and the hardware families are added with a "Hardware" suffix only when
                // their flag allows. libh264aver keys and keys matching none of the prefixes are
                // left out.
                if (cfg.encoderlist == null)
                {
                    cfg.encoderlist = new Dictionary<string, string>();
                    foreach (var key in base.VideoCodecs)
                    {
                        if (key.Key == "libx264ext")
                            cfg.encoderlist[key.Key] = $"{key.Value} ({GetLocalizedText("lblSoftware")})";
                        if (key.Key.StartsWith("libh264aver"))
                        {
                            continue;
                        }
                        if (key.Key.StartsWith("libh264vceext") || key.Key.StartsWith("libh264vce2ext") || key.Key.StartsWith("libav1vce2ext") || key.Key.StartsWith("libhevcvce2ext"))
                        {
                            if (!_vceAllowed) continue;
                            cfg.encoderlist[key.Key] = $"{key.Value} ({GetLocalizedText("lblHardware")})";
                        }

                        if (key.Key.StartsWith("libh264nvext") || key.Key.StartsWith("libhevcnvext") || key.Key.StartsWith("libav1nvext"))
                        {
                            if (!_nvAllowed) continue;
                            cfg.encoderlist[key.Key] = $"{key.Value} ({GetLocalizedText("lblHardware")})";
                        }

                        if (key.Key.StartsWith("libh264qsext") || key.Key.StartsWith("libh264qs2ext") || key.Key.StartsWith("libhevcqs2ext") || key.Key.StartsWith("libav1qs2ext"))
                        {
                            if (!_qsAllowed) continue;
                            cfg.encoderlist[key.Key] = $"{key.Value} ({GetLocalizedText("lblHardware")})";
                        }
                    }
                }

                cfg.encoder = cboCodecValue;
                // An encoder missing from the list falls back to the second entry when there are
                // two or more, otherwise to the first, or to null when the list is empty.
                if (!cfg.encoderlist.ContainsKey(cfg.encoder))
                {
                    cfg.encoder = cfg.encoderlist.ElementAtOrDefault(cfg.encoderlist.Count > 1 ? 1 : 0).Key;
                }
                decimal framerate;
                decimal.TryParse(_framerate, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out framerate);
                Utils.WriteToDebugView($"setWizardConfig: _videoWidth={_videoWidth}, _videoHeight={_videoHeight}, framerate={framerate}", "devdebug");
                // Any set size or rate builds a "height x fps" key such as "720x60", using mixer
                // values for the unset half. A key not in formatlist, or no custom setting, gives
                // "currentStageFormat".
                if (_videoWidth != 0 || _videoHeight != 0 || framerate != (decimal)0)
                {
                    cfg.format = $"{(_videoHeight > 0 ? _videoHeight : videoHeightMixer)}x{(!string.IsNullOrEmpty(_framerate) ? Convert.ToDecimal(_framerate) : Convert.ToDecimal(framerateMixer)):0.##}";
                    if (!cfg.formatlist.ContainsKey(cfg.format))
                        cfg.format = "currentStageFormat";
                }
                else
                    cfg.format = "currentStageFormat";

                cfg.isStreaming = IsStreaming ? 1 : 0;
                if (LastTestResult != null)
                {
                    // The threshold is the measured video budget, never below the minimum bitrate.
                    // The stored resfpsindex is left as the test set it.
                    cfg.bitrate_threshold = Math.Max(LastTestResult.bitrate - (int)kbitAudioRate, cfg.min_bitrate);
                    // With a factor of 0.5 and 130 audio, a threshold of 4872 fails the 6620 cap
                    // of row 6 but meets its 4370 floor, so 4872 is recommended as is.
                    cfg.recommended_bitrate = getRecommendedBitrate(cfg.bitrate_threshold, out _);
                    // The format threshold reports the stored row as "height x fps"; row 4 gives
                    // "720x60".
                    var a = ResList_Adjusted[LastTestResult.resfpsindex];
                    var v = a[2];
                    cfg.format_threshold = $"{v}x{ResListByFps[a[0]]:0.##}";
                    cfg.test_timestamp = (long)((FacebookLive.ApiBase.Utility.DateTimeToUnixTimeStamp(LastTestResult.TestTimeStamp.ToUniversalTime()) * 1000));
                }

                cfg.save_video = chkRecordStream.Checked;
                cfg.pagelist = new Dictionary<string, string>();
                cfg.grouplist = new Dictionary<string, string>();
                cfg.eventlist = new Dictionary<string, string>();
                // Permission flags use 0 for granted and 1 for missing, and start at 1. Each list
                // gets a "null" placeholder when it is empty or not permitted, and a "loadMore"
                // entry when the service has more pages.
                cfg.page_permission = 1;
                cfg.event_permission = 1;
                cfg.group_permission = 1;
                var userPermissions = getUserPermissions(out user);
                if (userPermissions != null)
                {

                    cfg.page_permission = userPermissions.HasPermissions(postOnPermissions[PostOnEnum.PAGE_WALL]) ? 0 : 1;
                    if (cfg.page_permission == 0)
                    {
                        var pageAccounts = user.accounts;
                        if (pageAccounts != null)
                        {
                            var accounts = pageAccounts.data;
                            if (accounts != null && accounts.Count > 0)
                            {
                                cfg.pagelist = accounts.ToDictionary(k => k.id, v => v.name);
                                var paging = pageAccounts.paging;
                                if (paging != null && !string.IsNullOrEmpty(paging.next))
                                    cfg.pagelist.Add("loadMore", "Load more...");
                            }
                            else cfg.pagelist.Add("null", "");

                        }
                        else cfg.pagelist.Add("null", "");
                    }
                    else
                        cfg.pagelist.Add("null", "");

                    if (!HidePostOnGroup)
                    {
                        cfg.group_permission = userPermissions.HasPermissions(postOnPermissions[PostOnEnum.GROUP_WALL]) ? 0 : 1;
                        if (cfg.group_permission == 0)
                        {
                            var groupsAndPagination = user.groups;
                            if (groupsAndPagination != null)
                            {

                                var groups = groupsAndPagination.data;
                                if (groups != null && groups.Count > 0)
                                {
                                    cfg.grouplist = groups.ToDictionary(k => k.id, v => v.name);
                                    var paging = groupsAndPagination.paging;
                                    if (paging != null && !string.IsNullOrEmpty(paging.next))
                                        cfg.grouplist.Add("loadMore", "Load more...");
                                }
                                else cfg.grouplist.Add("null", "");

                            }
                            else cfg.grouplist.Add("null", "");
                        }
                        else
                            cfg.grouplist.Add("null", "");
                    }

                    if (!HidePostOnEvent)
                    {
                        cfg.event_permission = userPermissions.HasPermissions(postOnPermissions[PostOnEnum.EVENT]) ? 0 : 1;
                        if (cfg.event_permission == 0)
                        {
                            var eventsAndPagination = user.events;
                            if (eventsAndPagination != null)
                            {
                                var events = eventsAndPagination.data;
                                if (events != null && events.Count > 0)
                                {
                                    cfg.eventlist = events.ToDictionary(k => k.id, v => v.name);
                                    var paging = eventsAndPagination.paging;
                                    if (paging != null && !string.IsNullOrEmpty(paging.next))
                                        cfg.eventlist.Add("loadMore", "Load more...");
                                }
                                else cfg.eventlist.Add("null", "");

                            }
                            else cfg.eventlist.Add("null", "");
                        }
                        else
                            cfg.eventlist.Add("null", "");
                    }


                }
                else
                {
                    // Without a loaded permission set every list gets the placeholder; hidden
                    // group and event lists stay empty.
                    cfg.pagelist.Add("null", "");
                    if (!HidePostOnGroup)
                        cfg.grouplist.Add("null", "");
                    if (!HidePostOnEvent)
                        cfg.eventlist.Add("null", "");
                }

                // Serialized inside the lock; cfg is the shared WizardConfig instance.
                serializedConfig = JsonSerializer.Serialize(cfg);
            }

            // Sent after the lock is released, using the copy serialized inside it.
            cefWizard.cTrigger("set-config", serializedConfig, devDebug);
            #endregion
        }

        /// <summary>
        /// Scans rows from highest to lowest. At the first row whose cap the budget reaches, it
        /// returns the cap; at the first whose floor it reaches, it keeps the budget. With a factor
        /// of 0.5 and 130 audio, 8000 returns 6620 at row 6, 5000 returns 5000 at row 6, and 100
        /// matches nothing and returns 100 at row 0.
        /// </summary>
        private int getRecommendedBitrate(int bwtVideoBitrate, out int resFpsIndex)
        {
            var recommended = bwtVideoBitrate;
            resFpsIndex = 0;
            for (int i = ResList_Adjusted.Count - 1; i >= 0; i--)
            {
                var res = ResList_Adjusted[i];
                if (recommended >= res[3])
                {
                    recommended = res[3];
                    resFpsIndex = i;
                    break;
                }
                else if (recommended >= res[5]) { resFpsIndex = i; break; }
            }
            Utils.WriteToDebugView($"bwtVideoBitrate={bwtVideoBitrate}, recommended={recommended}, resFpsIndex={resFpsIndex}", "devdebug");
            return recommended;
        }

        /// <summary>
        /// Walks down from the bandwidth row to the first row the machine can encode. Software
        /// encoding is chosen when no recommended hardware codec exists and the estimated load is
        /// within the threshold; with more than one codec, a hardware codec is taken at that row.
        /// If no row qualifies, the index is returned unchanged and the software encoder is used.
        /// </summary>
        private int getRecommendedResolutionFps(CpuTestResult cpuTestResult, int resFpsIndex, out string encoder)
        {
            encoder = null;
            int w, h;
            decimal f;
            for (int i = resFpsIndex; i >= 0; i--)
            {
                var res = ResList_Adjusted[i];
                var fpsIndex = res[0];
                w = res[1];
                h = res[2];
                f = ResListByFps[fpsIndex];

                // Pixel rate over the base factor: with the default 15552000, 1920x1080 at 60 fps
                // gives 8 and 1280x720 at 30 fps gives about 1.78.
                float pixelRateFactor = (float)((decimal)(w * h) * f / (decimal)CpuTestBaseFactor);
                float cpuLoad = cpuTestResult != null
                    ? cpuTestResult.total + cpuTestResult.encoding * pixelRateFactor
                    : 0f;

                var nvencCodec = checkOtherVideoEncoders(true);

                // Load is the total CPU plus encoding CPU times that factor: 20 + 5·8 = 60 meets
                // the default threshold of 60. Without CPU data the load is 0, so this test
                // passes.
                if (string.IsNullOrEmpty(nvencCodec) && cpuLoad <= CpuTestThreshold)
                {
                    encoder = "libx264ext";
                    resFpsIndex = i;
                    break;
                }

                if (VideoCodecs.Count > 1)
                {
                    if (string.IsNullOrEmpty(nvencCodec))
                    {
                        encoder = checkOtherVideoEncoders(false);
                    }
                    else
                        encoder = nvencCodec;
                    resFpsIndex = i;
                    break;
                }
            }
            // With a single codec and too high a load at every row, the loop never assigns an
            // encoder, and this default fills it.
            if (string.IsNullOrEmpty(encoder)) // fail-safe
            {
                encoder = "libx264ext";
            }
            Utils.WriteToDebugView($"resFpsIndex={resFpsIndex}, encoder={encoder}", "devdebug");
            return resFpsIndex;
        }

        /// <summary>
        /// Skips keys starting with the software codec name. When asked for the recommended one it
        /// returns the first NVENC H.264 key the base deems recommended, otherwise the first other
        /// key; it returns null when there is one codec or none qualifies.
        /// </summary>
        private string checkOtherVideoEncoders(bool getRecommendedOnly)
        {
            string nvencCodec = null;
            if (VideoCodecs.Count > 1)
            {
                foreach (var kv in VideoCodecs)
                {
                    if (!kv.Key.StartsWith("libx264ext"))
                    {
                        if (getRecommendedOnly)
                        {
                            if (kv.Key.StartsWith("libh264nvext"))
                            {
                                if (IsNvencCodecRecommended(kv.Key, kv.Value))
                                    nvencCodec = kv.Key;
                            }
                        }
                        else
                            nvencCodec = kv.Key;
                    }
                    if (!string.IsNullOrEmpty(nvencCodec))
                        break;
                }
            }
            return nvencCodec;
        }


        /// <summary>
        /// Builds format keys from the adjusted rows, highest first: "1080x60", "1080x30", "720x60"
        /// and so on, each shown as "1080p @ 60 fps", plus the "currentStageFormat" entry. The
        /// local named width holds column 2, the height.
        /// </summary>
        private Dictionary<string, string> getFormatList()
        {
            Dictionary<string, string> formatList = new Dictionary<string, string>();

            for (int i = ResList_Adjusted.Count - 1; i >= 0; i--)
            {
                var res = ResList_Adjusted[i];

                int width = res[2];
                var fpsIndex = res[0];
                decimal f = ResListByFps[fpsIndex];
                formatList[width + "x" + f.ToString("0.##")] = width + "p @ " + f.ToString("0.##") + " fps";
            }
            formatList["currentStageFormat"] = GetLocalizedText("msgCurrentStageFormat");
            return formatList;
        }

        /// <summary>
        /// One serializer per form, made on first use and shared by the config and the test-result
        /// code.
        /// </summary>
        private JavaScriptSerializer JsonSerializer => jsonSerializer ?? (jsonSerializer = new JavaScriptSerializer());

        /// <summary>
        /// Dispatches the wizard's script calls by method name; calls arriving while the wizard is
        /// closing are dropped, and unknown names go to the wizard's common handler.
        /// </summary>
        private void cefWizard_ProcessJSCall(string methodName, string callback, string param)
        {
            if (cefWizard.IsClosingAndSkipCefCallsOnClosing)
                return;
            // Switching to the classic view copies the page's choices into the config, turns off
            // start-on-save, and either shows the stream-key group or applies the config to the
            // controls before hiding the wizard.
            if (methodName == "advanced-settings-clicked")
            {
                setUiToWizardConfig(param);
                StartStreamOnSave = false;
                FacebookLive.ApiBase.Utility.InvokeIfRequired(this, () =>
                {
                    if (!rbAuthToken.Checked)
                    {
                        grpChannelCustom.BringToFront();
                    }
                    else
                        setWizardConfigToControls();
                    cefWizard.Hide();
                });
            }
            else if (methodName == "login-button-clicked" || methodName == "switch-account")
            {
                // After a successful sign-in the tests run if no result is stored; otherwise the
                // stored recommendations are applied when setRecommendedValuesOnLogin allows, and
                // the form state is sent.
                if (DoAuth(reloadPostOnList: true, reloadPostAsList: true))
                {
                    rbAuthToken.Checked = true;
                    if (lastTestResult == null)
                    {
                        doTestsInWizard(true, true, true);
                    }
                    else
                    {
                        if (setRecommendedValuesOnLogin)
                            SetRecommendedValues();

                        setWizardConfig("form");
                    }
                }
            }
            else if (methodName == "remove-authorization")
            {
                // Signing out also stops recommendations from being applied at a later sign-in.
                setRecommendedValuesOnLogin = false;
                Deauthorize();
                if (oauth.HasSavedAuthorization)
                {
                    if (lastTestResult == null)
                    {
                        doTestsInWizard(true, true, true);
                    }
                    else
                        setWizardConfig("form");
                }
                else
                    setWizardConfig("login");
            }
            else if (methodName == "get-config")
            {
                // The three button calls share the re-entry guard, so a second call arriving while
                // one is handled returns without doing anything.
                if (isHandlingJsButtonClick)
                    return;
                isHandlingJsButtonClick = true;
                try
                {
                    setUiToWizardConfig(param);
                    Utility.InvokeIfRequired(this, setWizardConfigToControls);
                    doTestsInWizard(false, true, true);
                }
                finally
                {
                    isHandlingJsButtonClick = false;
                }
            }
            else if (methodName == "start-streaming-clicked")
            {
                if (isHandlingJsButtonClick)
                    return;
                isHandlingJsButtonClick = true;
                try
                {
                    setUiToWizardConfig(param);
                    Utility.InvokeIfRequired(this, setWizardConfigToControls);
                    StartStreamOnSave = true;
                    Utility.InvokeIfRequired(this, () =>
                    {
                        btnOK.PerformClick();
                    });
                }
                finally
                {
                    isHandlingJsButtonClick = false;
                }
            }
            else if (methodName == "save-button-clicked")
            {
                if (isHandlingJsButtonClick) return;
                isHandlingJsButtonClick = true;
                try
                {
                    setUiToWizardConfig(param);
                    Utility.InvokeIfRequired(this, () =>
                    {
                        setWizardConfigToControls();
                        btnOK.PerformClick();
                    });
                }
                finally
                {
                    isHandlingJsButtonClick = false;
                }
            }
            else if (methodName == "facebook-load-more-accounts-clicked")
            {
                // Only the page list can load more here; the fetched pages replace the "loadMore"
                // entry and the first fetched page becomes the target. post_to defaults to "page".
                var queryString = Utils.SplitQueryString(param);
                if (!queryString.TryGetValue("post_to", out var postTo)) postTo = "page";
                if (postTo == "page")
                {
                    FacebookAccounts accounts = oauth.FetchNextAccounts(null);
                    if (accounts != null)
                    {
                        this.WizardConfig.pagelist.Remove("loadMore");
                        Utility.AddRange(this.WizardConfig.pagelist,
                            accounts.data.ToDictionary(k => k.id, v => v.name));
                        this.WizardConfig.post_as = accounts.data[0].id;
                    }
                }
                this.WizardConfig.post_to = postTo;
                postOn = this.WizardConfig.GetPostOnValue();
                setWizardConfig("form");
            }
            else if (methodName == "get-group-permission")
            {
                // Permission requests reload the post-as list for the new scopes and then test or
                // show the form, like the sign-in path.
                if (DoAuthForScopes(PostOnEnum.GROUP_WALL))
                {
                    FillPostAsList(cboStreamChannel, false);

                    if (lastTestResult == null)
                    {
                        doTestsInWizard(true, true, true);
                    }
                    else
                        setWizardConfig("form");
                }
            }
            else if (methodName == "get-page-permission")
            {
                if (DoAuthForScopes(PostOnEnum.PAGE_WALL))
                {
                    FillPostAsList(cboStreamChannel, false);

                    if (lastTestResult == null)
                    {
                        doTestsInWizard(true, true, true);
                    }
                    else
                        setWizardConfig("form");
                }
            }
            else
            {
                cefWizard.HandleCommonJsMethods(methodName, param);
            }
        }
        /// <summary>
        /// Only a successful save while closing persists the view mode and authentication mode, so
        /// failed or test saves leave both unchanged.
        /// </summary>
        public override bool ValidateAndSave(bool isBwTesting, bool isClosing = false)
        {
            var r = base.ValidateAndSave(isBwTesting, isClosing);
            if (r)
            {
                if (isClosing)
                {
                    View = cefWizard.Visible ? ViewMode.Wizard : ViewMode.Advanced;
                    UseStreamKeyAuth = rbAuthStreamKey.Checked;
                }
            }
            return r;
        }
        /// <summary>
        /// Applies the config to the classic controls. For page, group and event targets the
        /// post-as list is rebuilt when its item count differs from the config's list, then the
        /// target, format, encoder, bitrate and record option are set.
        /// </summary>
        private void setWizardConfigToControls()
        {
            var w = this.WizardConfig;
            PostOnEnum postOn = w.GetPostOnValue();
            cboLiveVideoPostOn.SelectedValue = postOn;
            var postAs = w.GetPostAsValue(oauth.CurrentUser == null ? null : oauth.CurrentUser.id, postOn);
            if (postOn == PostOnEnum.PAGE_WALL || postOn == PostOnEnum.GROUP_WALL || postOn == PostOnEnum.EVENT)
            {
                var bs = (BindingSource)cboStreamChannel.DataSource;
                if (bs != null)
                {
                    var dict = (Dictionary<string, string>)bs.DataSource;
                    if (dict != null)
                    {
                        // The count check compares the bound combo items with the entries the
                        // wizard holds for the same type.
                        var count = postOn == PostOnEnum.PAGE_WALL ? w.pagelist.Count : (postOn == PostOnEnum.GROUP_WALL ? w.grouplist.Count : w.eventlist.Count);
                        if (dict.Count != count)
                        {
                            string generatedPostAs;
                            GeneratePostOptionsList(out dict, postAs, out generatedPostAs, false);
                            BindList(cboStreamChannel, dict, generatedPostAs);
                        }
                    }
                }
            }
            cboStreamChannel.SelectedValue = postAs;
            getFormat(w.format, out _videoWidth, out _videoHeight, out _framerate);
            lblNVResolution.Text = GetResolutionsText(_videoWidth, _videoHeight);
            lblNVFPS.Text = string.IsNullOrEmpty(_framerate) ? "Current" : _framerate;
            if (!string.IsNullOrEmpty(w.encoder))
                cboCodecValue = w.encoder;
            numMaxBitrate2.SetValueSafe((decimal)w.bitrate);
            chkRecordStream.Checked = w.save_video;
        }

        /// <summary>
        /// Finds the row whose "height x fps" key equals format and returns its width, height and
        /// rate text; "currentStageFormat" or a key with no match returns zeros and a null rate.
        /// </summary>
        private void getFormat(string format, out int videoWidth, out int videoHeight, out string framerate)
        {
            videoWidth = videoHeight = 0;
            framerate = null;
            if (format != "currentStageFormat")
            {
                foreach (var rp in ResList_Adjusted)
                {
                    var _hgt = rp[2];
                    var _fps = ResListByFps[rp[0]];

                    if (string.Format("{0}x{1:0.##}", _hgt, _fps) == format)
                    {
                        videoWidth = rp[1];
                        videoHeight = _hgt;
                        framerate = _fps.ToString("0.##");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the page's query string into the config; an encoder name is unescaped, and a
        /// bitrate that does not parse becomes 0.
        /// </summary>
        private void setUiToWizardConfig(string param)
        {
            var queryString = Utils.SplitQueryString(param);
            this.WizardConfig.post_to = queryString["post_to"];
            this.WizardConfig.post_as = queryString["post_as"];
            this.WizardConfig.format = queryString["format"];
            this.WizardConfig.encoder = queryString["encoder"].SafeUnescapeDataString();
            int bitrate;
            int.TryParse(queryString["bitrate"], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out bitrate);
            this.WizardConfig.bitrate = bitrate;
            this.WizardConfig.save_video = queryString["save_video"] == "1";
        }

        /// <summary>
        /// Asks the host for the page's translation file for the current culture and sends it with
        /// the folder name and culture code, each escaped.
        /// </summary>
        private void cefWizard_LoadEnd(QuameLix.ControlLibrary.Overlay o, string url)
        {
            string localeFolder = @"facebook_live_properties_chrome";

            var languageCSV = Localizer.CultureJS;
            var languageFile = (string)Host.CallFunction2("getlanguage", localeFolder, languageCSV);
            cefWizard.ProcessJSCallback("set-language-file", $"value={Utils.SafeEscapeDataString(languageFile)}&name={Utils.SafeEscapeDataString(localeFolder)}&code={Utils.SafeEscapeDataString(languageCSV)}", devDebug);
        }

        /// <summary>
        /// Read from profile data once and cached; the setter writes only when the value changes
        /// but always updates the cache.
        /// </summary>
        private ViewMode View
        {
            get
            {
                return viewMode.HasValue ? viewMode.Value : (viewMode = (ViewMode)GetProfileData<int>(ProfileId2, ProfileDataNames.ViewMode)).Value;
            }
            set
            {
                if (!viewMode.HasValue || viewMode.Value != value)
                    SetProfileData(ProfileId2, ProfileDataNames.ViewMode, (int)value);
                viewMode = value;
            }
        }

        /// <summary>
        /// The mixer size is read once by getMixerResolution and cached.
        /// </summary>
        private int videoHeightMixer
        {
            get
            {
                if (!_videoHeightMixer.HasValue)
                    getMixerResolution();
                return _videoHeightMixer.Value;
            }
        }

        private int videoWidthMixer
        {
            get
            {
                if (!_videoWidthMixer.HasValue)
                    getMixerResolution();
                return _videoWidthMixer.Value;
            }
        }

        /// <summary>
        /// Parses the host's "width,height" property with the invariant culture, so "1920,1080"
        /// gives 1920 and 1080; a part that fails to parse gives 0.
        /// </summary>
        private void getMixerResolution()
        {
            var mixerResolution = Host.GetProperty("resolution").Split(new[] { ',' });
            int _w, _h;
            int.TryParse(mixerResolution[0], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out _w);
            int.TryParse(mixerResolution[1], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out _h);
            _videoWidthMixer = _w;
            _videoHeightMixer = _h;

        }
        /// <summary>
        /// Raw mixer frame-rate text from the host, read once; mixerFps parses it.
        /// </summary>
        private string framerateMixer
        {
            get
            {
                if (_framerateMixer == null)
                    _framerateMixer = Host.GetProperty("framerate");

                return _framerateMixer;
            }
        }

        /// <summary>
        /// Created on first use with the top adjusted column-4 rate as max_bitrate (8870 with a
        /// factor of 0.5 and 130 audio) and the format list, and shared by all wizard paths.
        /// </summary>
        private WizardConfig WizardConfig
        {
            get
            {
                if (wizardConfig == null)
                {
                    wizardConfig = new WizardConfig();
                    wizardConfig.max_bitrate = ResList_Adjusted.Max(r => r[4]);
                    wizardConfig.formatlist = getFormatList();
                }
                return wizardConfig;
            }
            set
            {
                wizardConfig = value;
            }
        }

        private WizardConfig wizardConfig;
        private string lastTestResultString;
        private TestResult lastTestResult;
        private readonly object testResultLock = new object();
        /// <summary>
        /// On first read the JSON is loaded from profile data under the service id; a missing or
        /// empty value leaves the result null. A non-null string means loading has been done, and
        /// the setter changes only the object.
        /// </summary>
        private TestResult LastTestResult
        {
            get
            {
                if (lastTestResultString == null)
                {
                    lastTestResultString = GetProfileData<string>(ServiceId.ToString(), ProfileDataNames.LastTestResult);
                    if (!string.IsNullOrEmpty(lastTestResultString))
                        lastTestResult = JsonSerializer.Deserialize<TestResult>(lastTestResultString);
                }
                return lastTestResult;
            }
            set
            {
                lastTestResult = value;
            }
        }
        /// <summary>
        /// Serializes the current result into profile data and keeps the JSON as the cached string;
        /// a failure is written to the debug log and rethrown to the caller.
        /// </summary>
        private void saveTestResult()
        {
            if (LastTestResult == null) return;
            Utils.WriteToDebugView($"saveTestResult - thread: {Thread.CurrentThread.ManagedThreadId}", "devdebug");
            try
            {
                SetProfileData(ServiceId.ToString(), ProfileDataNames.LastTestResult, (lastTestResultString = JsonSerializer.Serialize(LastTestResult)));
            }
            catch (Exception e)
            {
                Utils.WriteToDebugView(e.ToString(), "devdebug");
                throw;
            }
        }

    }
}
