namespace YouTubeLive
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using BriviRa.Quamelix.AddinFramework;
    using BriviRa.Quamelix.AddinFramework.Classes;
    using Google;
    using QuameLix.ControlLibrary.Classes;
    using QuameLix.ControlLibrary.Extensions;

    using _frmMessageBox = QuameLix.ControlLibrary.frmMessageBox;
    using StaticClass = BriviRa.Quamelix.AddinFramework.Classes.StaticClass;
    using Utils = BriviRa.Quamelix.AddinFramework.Utils;

    /// <summary>
    /// The YouTube Live output's settings dialog: the Google account (sign-in in the system browser,
    /// sign-out), the encoding, and what the plug-in's other classes ask of it (its oAuthYouTubeLive, the
    /// stream monitor, the stored account tokens, the port check, the API error message and the
    /// resolution and frame-rate tables).
    /// </summary>
    public sealed class frmYouTubeLive : BriviRa.StreamingSdk.ChannelPropsForm1
    {
        private Guid serviceId = new Guid("6CAFFE7A-3C74-4eab-960E-48E944BF5CA8");
        internal oAuthYouTubeLive oauth;
        internal StreamMonitor YTMonitor;
        private System.ComponentModel.IContainer components;

        public override Guid _serviceId => serviceId;

        protected override bool SkipRepositionForRequiresLoginProperty => true;

        public static string MenuName = "YouTube Live";
        public static string ServiceName = "YouTubeLive";
        public static Bitmap ServiceIcon = Properties.Resources.youtube_icon3;

        private const string AuthServiceName = "youtube";
        private const string AccountsProfileSuffix = "accounts";

        /// <summary>
        /// Each row holds a ResListByFps key, width, height and three bitrates in kbps: recommended,
        /// maximum and the lowest that still selects the row. 721, 1081, 1441 and 2161 are the keys of
        /// the 60 fps variants (their rates are raised by FpsFactor where they are used).
        /// </summary>
        internal static List<List<int>> ResList = new List<List<int>>
        {
            /*0*/ new List<int> { 240, 426, 240, 400, 700, 300 },
            /*1*/ new List<int> { 360, 640, 360, 750, 1000, 400 },
            /*2*/ new List<int> { 480, 854, 480, 1000, 2000, 500 },
            /*3*/ new List<int> { 720, 1280, 720, 2500, 4000, 1500 },
            /*4*/ new List<int> { 721, 1280, 720, 2500, 4000, 1500 },
            /*5*/ new List<int> { 1080, 1920, 1080, 4500, 6000, 3000 },
            /*6*/ new List<int> { 1081, 1920, 1080, 4500, 6000, 3000 },
            /*7*/ new List<int> { 1440, 2560, 1440, 9000, 13000, 6000 },
            /*8*/ new List<int> { 1441, 2560, 1440, 9000, 13000, 6000 },
            /*9*/ new List<int> { 2160, 3840, 2160, 20000, 34000, 13000 },
            /*10*/ new List<int> { 2161, 3840, 2160, 20000, 34000, 13000 }
        };

        /// <summary>The frame rate of each ResList row, keyed by its column 0 (same order as ResList).</summary>
        internal static Dictionary<int, decimal> ResListByFps = new Dictionary<int, decimal>
        {
            { 240, 30 },
            { 360, 30 },
            { 480, 30 },
            { 720, 30 },
            { 721, 60 },
            { 1080, 30 },
            { 1081, 60 },
            { 1440, 30 },
            { 1441, 60 },
            { 2160, 30 },
            { 2161, 60 }
        };

        private static List<decimal> supportedFps;
        private static decimal? fpsFactor;
        private static bool? setFpsInApiCall;
        private static bool? youtubeListDefaultStream;

        internal static bool Allow60FpsForYouTubeLive => true;

        internal static List<decimal> SupportedFps
        {
            get
            {
                if (supportedFps == null)
                {
                    supportedFps = new List<decimal> { 30 };
                    if (Allow60FpsForYouTubeLive)
                        supportedFps.Add(60);
                }
                return supportedFps;
            }
        }

        /// <summary>How much more a 60 fps row's bitrates are than its 30 fps row's (0.5: half as much again).</summary>
        public static decimal FpsFactor
        {
            get
            {
                return fpsFactor.HasValue
                    ? fpsFactor.Value
                    : (fpsFactor = StaticClass.CheckConfig("YOUTUBEFPSFACTOR", "youtubefpsfactor", 0.5m)).Value;
            }
        }

        /// <summary>Whether a new live stream is created with its resolution as well as its frame rate.</summary>
        internal static bool SetFpsInApiCall
        {
            get
            {
                return setFpsInApiCall.HasValue
                    ? setFpsInApiCall.Value
                    : (setFpsInApiCall = StaticClass.CheckConfig("YTSETFPSINAPICALL", "ytsetfpsinapicall", true)).Value;
            }
        }

        /// <summary>Whether the channel's default broadcast is listed and used (off unless configured).</summary>
        internal static bool YoutubeListDefaultStream
        {
            get
            {
                return youtubeListDefaultStream.HasValue
                    ? youtubeListDefaultStream.Value
                    : (youtubeListDefaultStream = StaticClass.CheckConfig("YOUTUBELISTDEFAULTSTREAM", "youtubelistdefaultstream", false)).Value;
            }
        }

        /// <summary>The result of the last port check (null before the first one).</summary>
        internal bool? PreviousCheck443Result { get; private set; }

        public frmYouTubeLive()
        {
            InitializeComponent();
            this._serviceName = ServiceName;

            if (this.DesignMode)
                return;

            StreamAuth = oauth = new oAuthYouTubeLive(this);
            oauth.MaxBitrateToBufferSizeMultiplier = MaxBitrateToBufferSizeMultiplier;
            oauth.UseKbitAudioRate = UseKbitAudioRate;

            YTMonitor = new StreamMonitor(15000);
            YTMonitor.SetFetchChannelMetricsHandler(YTMonitor.ManageStatus);
        }

        public frmYouTubeLive(ChannelPropsArgs args) : this()
        {
            if (args != null)
            {
                isAdding = args.ShowWizardOnLoad;
                this.Host = args.AddinHost;
                this.Channel = args.Channel;
                devDebug = (args.GetIntegerProperty("devDebug") == 1);
                pvDebug = (args.GetIntegerProperty("pvDebug") == 1);
            }
        }

        protected override bool UseKbitAudioRate => true;

        internal Channel ChannelDefaultsInt => ChannelDefaults2;

        protected override void OnLoad(EventArgs e)
        {
            if (this.DesignMode)
                return;

            if (this.Channel == null)
                this.Channel = ChannelDefaults2.Clone();

            if (oauth.Channel == null)
                oauth.Channel = this.Channel;

            var oldValue = programmaticChange;
            if (!oldValue)
                programmaticChange = true;

            base.OnLoad(e);

            programmaticChange = oldValue;
        }

        protected override void SetChannelToUi()
        {
            if (!string.IsNullOrEmpty(Channel.Username))
                LoadTokenCredentials();
            if (!oauth.YTClientAuthorized)
                this.fetchChannels = false;

            base.SetChannelToUi();
            refreshUIAuthorizedState();
        }

        protected override bool OnBeforeValidate(bool isBwTesting)
        {
            if (!oauth.YTClientAuthorized || string.IsNullOrEmpty(oauth.Username))
            {
                ShowApiError(this, null, GetLocalizedText("msgNotAuthenticated", Properties.Resources.msgNotAuthenticated), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, null);
                return false;
            }
            // The account stands in for the password, and its one "channel" is the default.
            txtUsername.Text = oauth.Username;
            txtPassword.Text = "0";
            if (string.IsNullOrEmpty(cboStreamChannel.Text))
            {
                this.fetchChannels = true;
                this.FetchChannels2();
            }
            return base.OnBeforeValidate(isBwTesting);
        }

        protected override bool OnAfterValidate(bool isBwTesting)
        {
            txtPassword.Text = "";
            return base.OnAfterValidate(isBwTesting);
        }

        /// <summary>Checks that the API's host can be reached on port 443, and keeps the result.</summary>
        internal bool CheckPort443Int(bool showPromptIfClosed)
        {
            PreviousCheck443Result = CheckPort443(showPromptIfClosed);
            return PreviousCheck443Result.Value;
        }

        #region Accounts

        /// <summary>Where the signed-in accounts are stored (one ServiceProperties per account).</summary>
        private string AccountsProfileId => ServiceId.ToString() + AccountsProfileSuffix;

        private ServicePropertiesList LoadAccounts()
        {
            var accounts = Host == null ? null : ServicePropertiesList.Deserialize(Host.LoadShareServiceData(AccountsProfileId));
            return accounts ?? new ServicePropertiesList();
        }

        private void SaveAccount(string username)
        {
            if (Host == null || string.IsNullOrEmpty(username))
                return;
            var accounts = LoadAccounts();
            accounts.RemoveAll(a => a.GetStringProperty("username") == username);
            accounts.Add(oauth.CreateNewAccount(username));
            Host.StoreShareServiceData(AccountsProfileId, accounts.Serialize());
        }

        private void RemoveAccount(string username)
        {
            if (Host == null || string.IsNullOrEmpty(username))
                return;
            var accounts = LoadAccounts();
            accounts.RemoveAll(a => a.GetStringProperty("username") == username);
            Host.StoreShareServiceData(AccountsProfileId, accounts.Serialize());
        }

        /// <summary>
        /// Loads the stored tokens of the output's account into the client (which refreshes an expired
        /// access token with the refresh token); a refreshed token is stored again. False when there is
        /// no stored account or it no longer signs in.
        /// </summary>
        internal bool LoadTokenCredentials()
        {
            string username = (Channel != null && !string.IsNullOrEmpty(Channel.Username)) ? Channel.Username : oauth.Username;
            if (string.IsNullOrEmpty(username))
                return false;
            ServiceProperties account = LoadAccounts().FirstOrDefault(a => a.GetStringProperty("username") == username);
            if (account == null)
            {
                oauth.RevokeToken();
                return false;
            }
            if (!oauth.LoadToken(account))
                return false;
            oauth.Username = username;
            if (oauth.YTClient.AccessToken != account.GetStringProperty("access_token"))
            {
                keepClientTokens();
                SaveAccount(username);
            }
            return true;
        }

        private void keepClientTokens()
        {
            var client = oauth.YTClient;
            oauth.AccessToken = client.AccessToken;
            oauth.RefreshToken = client.RefreshToken;
            oauth.TokenIssued = client.AccessTokenIssued?.ToString("o", CultureInfo.InvariantCulture);
            oauth.TokenExpiry = client.AccessTokenExpiry?.ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// After the code exchange: reads the account's channel and profile name, keeps the tokens and,
        /// with save, stores the account and makes it the output's.
        /// </summary>
        internal void postAuthProc(bool save)
        {
            oauth.YTClientLoadChannelDetails();
            string username = oauth.getUsername(true);
            oauth.Username = username;
            keepClientTokens();
            if (Channel != null)
                Channel.Username = username;
            if (save)
                SaveAccount(username);
            this.InvokeIfRequired(refreshUIAuthorizedState);
        }

        /// <summary>The signed-in account's token, refresh token, name and channel, for the core.</summary>
        internal SocialInfo GetTokenDetails()
        {
            if (!oauth.YTClientAuthorized)
                return null;
            var client = oauth.YTClient;
            return new SocialInfo
            {
                token = client.AccessToken,
                refresh = client.RefreshToken,
                name = oauth.Username,
                id = client.ChannelId,
            };
        }

        #endregion

        #region Sign-in

        private void btnAuthorize_Click(object sender, EventArgs e)
        {
            if (oauth.YTClientAuthorized && !string.IsNullOrEmpty(oauth.Username))
                signOut();
            else
                signIn();
        }

        /// <summary>
        /// The Google sign-in in the system browser: the authorization URL carries the port of a
        /// listener on this machine in its state; the product's callback page hands the code to it, and
        /// the code is exchanged for the tokens.
        /// </summary>
        private void signIn()
        {
            string content = null;
            var handler = new ExternalAuthHandler();
            handler.OnAuthPostHandler = (param, body) => content = body;
            try
            {
                string port = handler.StartPortListener(AuthServiceName, null, StaticClass.UseExternalBrowserForAuth2);
                if (string.IsNullOrEmpty(port))
                    return;
                string authUrl = QuameLix.CommonUtils.Utils.AddQueryStrings(oauth.GetAuthorizationUri(), true, true,
                    $"state={Convert.ToBase64String(Encoding.UTF8.GetBytes($"{{\"cbport\":{port}}}"))}");
                Utils.OpenLinkInBrowser(authUrl);

                var waited = Stopwatch.StartNew();
                while (content == null && waited.Elapsed < TimeSpan.FromMinutes(5) && !IsDisposed)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
            }
            finally
            {
                handler.StopPortListener();
                handler.Close();
            }
            if (content == null || !content.StartsWith("{"))
                return;

            OAuthResultXbcBeta result = Utils.FromJson<OAuthResultXbcBeta>(content);
            if (string.IsNullOrEmpty(result.code))
            {
                ShowApiError(this, null, !string.IsNullOrEmpty(result.error) ? result.error : GetLocalizedText("msgAPIError", Properties.Resources.msgAPIError), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, null);
                return;
            }
            if (oauth.ExchangeOAuthCodeToToken(result.code) == null && string.IsNullOrEmpty(oauth.Username))
            {
                ShowApiError(this, oauth.LastYtException, GetLocalizedText("msgAPIError", Properties.Resources.msgAPIError), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, null);
                return;
            }
            this.fetchChannels = true;
            this.FetchChannels2();
        }

        /// <summary>Revokes the account's token at Google and forgets the stored account.</summary>
        private void signOut()
        {
            string username = oauth.Username;
            oauth.YTClient.RevokeToken();
            oauth.RevokeToken();
            RemoveAccount(username);
            if (Channel != null)
                Channel.Username = null;
            refreshUIAuthorizedState();
        }

        private void refreshUIAuthorizedState()
        {
            if (oauth.YTClientAuthorized && !string.IsNullOrEmpty(oauth.Username))
            {
                txtUsername.Text = oauth.Username;
                btnAuthorize.Text = GetLocalizedText("lblDeauthorize", Properties.Resources.lblDeauthorize);
            }
            else
            {
                txtUsername.Text = "";
                btnAuthorize.Text = GetLocalizedText("lblAuthorize", Properties.Resources.lblAuthorize);
            }
        }

        #endregion

        /// <summary>
        /// Shows a failed call's message: message (formatted with the ingestion type when one is given)
        /// followed by the reason and text that the API gave for exception.
        /// </summary>
        internal DialogResult ShowApiError(IWin32Window owner, Exception exception, string message, string title,
            MessageBoxButtons buttons, MessageBoxIcon icon, string ingestionType)
        {
            var text = new StringBuilder(string.IsNullOrEmpty(ingestionType) ? message ?? "" : string.Format(message ?? "{0}", ingestionType));
            var gx = exception as GoogleApiException;
            string reason = oAuthYouTubeLive.GetGoogleApiExceptionReason(gx);
            string detail = gx != null && gx.Error != null ? gx.Error.Message : exception?.Message;
            if (!string.IsNullOrEmpty(reason) || !string.IsNullOrEmpty(detail))
            {
                if (text.Length > 0)
                    text.Append(Environment.NewLine).Append(Environment.NewLine);
                text.Append(string.IsNullOrEmpty(reason) ? detail : string.IsNullOrEmpty(detail) ? reason : reason + ": " + detail);
            }
            DialogResult dr = DialogResult.None;
            this.InvokeIfRequired(() => { dr = _frmMessageBox.Show(owner, text.ToString(), title, buttons, icon); });
            return dr;
        }

        /// <summary>
        /// The output's stream monitor: it polls the broadcast that went live (started with its id by
        /// the stream start, or, for a settings dialog of an output that is already live, the broadcast
        /// id saved in the output).
        /// </summary>
        public override IStreamStat CreateStreamMonitor(string channelName)
        {
            if (!YTMonitor.Initialized)
            {
                string videoId = Channel == null ? null : Channel.GetRtmpConfig("videoId");
                if (string.IsNullOrEmpty(videoId) || videoId == "0" || !LoadTokenCredentials())
                    return null;
                YTMonitor.Init(oauth.YTClient, videoId, false, false,
                    GetProfileData<bool>(ServiceId + oauth.YTClient.ChannelId, "manualTransition"));
            }
            return YTMonitor;
        }

        protected override void Dispose(bool disposing)
        {
            if (oauth != null)
            {
                oauth.Dispose();
                this._oAuth = oauth = null;
            }

            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnAuthorize = new System.Windows.Forms.Button();
            this.grpChannel.SuspendLayout();
            this.SuspendLayout();
            //
            //txtUsername
            //
            this.txtUsername.Enabled = false;
            this.txtUsername.ReadOnly = true;
            this.txtUsername.Size = new System.Drawing.Size(350, 20);
            this.txtUsername.TabStop = false;
            //
            //txtPassword
            //
            this.txtPassword.Enabled = false;
            this.txtPassword.TabStop = false;
            this.txtPassword.Visible = false;
            //
            //lblLivePassword
            //
            this.lblLivePassword.Enabled = false;
            this.lblLivePassword.Visible = false;
            //
            //grpChannel
            //
            this.grpChannel.Controls.Add(this.btnAuthorize);
            this.grpChannel.Controls.SetChildIndex(this.btnAuthorize, 0);
            //
            //btnAuthorize
            //
            this.btnAuthorize.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnAuthorize.ForeColor = System.Drawing.Color.White;
            this.btnAuthorize.Location = new System.Drawing.Point(424, 17);
            this.btnAuthorize.Name = "btnAuthorize";
            this.btnAuthorize.Size = new System.Drawing.Size(91, 23);
            this.btnAuthorize.TabIndex = 2;
            this.btnAuthorize.Text = "Authorize";
            this.btnAuthorize.UseVisualStyleBackColor = false;
            this.btnAuthorize.Click += new System.EventHandler(this.btnAuthorize_Click);
            //
            //frmYouTubeLive
            //
            this.Name = "frmYouTubeLive";
            this.RequiresLogin = true;
            this.SignUpLinkText = "No YouTube account? Sign up here.";
            this.SignUpLinkUrl = "https://signup-link.example/youtube";
            this.Text = "YouTube Live Properties";
            this.grpChannel.ResumeLayout(false);
            this.grpChannel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnAuthorize;
    }
}
