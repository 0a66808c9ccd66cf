namespace BriviRa.Quamelix.AddIn
{
    using BriviRa.Quamelix.AddinFramework;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using QuameLix.ControlLibrary;

    /// <summary>
    /// Settings of a custom output: the server URL (rtmp://, rtmps://, srt://, rtsp://, rtp://, or
    /// an http(s):// WHIP endpoint) and the stream key, with an optional user name and password for
    /// servers that ask for them. OAuthCustom reads them from the channel when the stream starts.
    /// </summary>
    public class CustomRtmpProps : ChannelPropsForm1
    {
        public static string ServiceName = "CustomRTMP";
        public static string MenuName = "Custom RTMP";
        public static Bitmap ServiceIcon = Properties.Resources.icon_16x16;

        private Label lblServerUrl;
        private BorderlessTextField txtServerUrl;
        private Label lblStreamKey;
        private BorderlessTextField txtStreamKey;

        public CustomRtmpProps()
            : base()
        {
            Init();
        }

        public CustomRtmpProps(ChannelPropsArgs args)
            : base(args)
        {
            Init();
        }

        private void Init()
        {
            _serviceName = ServiceName;
            // The credentials are optional here; there is no channel list to fetch with them.
            FetchChannelsOnUsernameInput = false;
            InitializeComponent();
            if (pictureBox1.Image == null)
                pictureBox1.Image = ServiceIcon;
        }

        public override Guid ServiceId
        {
            get { return new Guid("5b0e8e5c-7b6f-4c4e-9a55-3f0c2d1e6a71"); }
        }

        internal override IAuth OAuth
        {
            get { return _oAuth ?? (_oAuth = IsDisposed ? _oAuth : new OAuthCustom(this)); }
        }

        /// <summary>
        /// Checks the server URL and sets the channel's service type from its scheme: srt and rtsp
        /// by name, http(s) is WHIP, rtmp(s/e/t) and rtp are RTMP (an rtp:// URL is told apart by
        /// its prefix). The URL is trimmed. False when it is empty, has no scheme or host, or has a
        /// scheme that no output sends to.
        /// </summary>
        internal bool ValidateServerUrl(ref string serverUrl, Channel channel)
        {
            serverUrl = (serverUrl ?? string.Empty).Trim();
            Uri uri;
            if (serverUrl.Length == 0 || !serverUrl.Contains("://") ||
                !Uri.TryCreate(serverUrl, UriKind.Absolute, out uri) || string.IsNullOrEmpty(uri.Host))
                return false;

            string serviceType;
            switch (uri.Scheme.ToLowerInvariant())
            {
                case "rtmp":
                case "rtmps":
                case "rtmpe":
                case "rtmpt":
                case "rtp":
                    serviceType = Channel.ServiceTypes.RTMP;
                    break;
                case "srt":
                    serviceType = Channel.ServiceTypes.SRT;
                    break;
                case "rtsp":
                    serviceType = Channel.ServiceTypes.RTSP;
                    break;
                case "http":
                case "https":
                    serviceType = Channel.ServiceTypes.WHIP;
                    break;
                default:
                    return false;
            }
            if (channel != null)
                channel.ServiceType = serviceType;
            return true;
        }

        protected internal override void SetChannelToUi()
        {
            base.SetChannelToUi();
            txtServerUrl.Text = Channel.RtmpUrl;
            txtStreamKey.Text = Channel.StreamName;
        }

        protected internal override void SetChannelFromUi()
        {
            // The base names the channel after the service's channel list, which a custom output
            // doesn't have; the channel keeps its own name.
            var name = Channel.Name;
            base.SetChannelFromUi();
            Channel.Name = string.IsNullOrEmpty(name) ? MenuName : name;
            Channel.StreamChannel = string.Empty;

            var serverUrl = txtServerUrl.Text;
            ValidateServerUrl(ref serverUrl, Channel);
            Channel.RtmpUrl = serverUrl;
            Channel.StreamName = txtStreamKey.Text.Trim();
            Channel.Username = txtUsername.Text.Trim();
            Channel.Password = txtPassword.Text.Trim();
        }

        internal override bool ChannelIsValid()
        {
            var serverUrl = txtServerUrl.Text;
            if (serverUrl.Trim().Length == 0)
                return Refuse(GetLocalizedText("ServerUrlIsEmpty"), txtServerUrl);

            if (!ValidateServerUrl(ref serverUrl, Channel))
                return Refuse(GetLocalizedText("InvalidServerUrl"), txtServerUrl);

            // As when the stream starts: SRT, RTSP, WHIP and RTP need no stream key.
            if (Channel.ServiceType == Channel.ServiceTypes.RTMP &&
                !serverUrl.StartsWith("rtp://", StringComparison.InvariantCultureIgnoreCase) &&
                txtStreamKey.Text.Trim().Length == 0)
                return Refuse(GetLocalizedText("StreamNameIsEmpty"), txtStreamKey);

            _preset = _preset.Trim();
            string errMsg;
            if (!isHw && !string.IsNullOrEmpty(_preset) && !CheckPresetsInput(_preset, out errMsg))
                return Refuse(errMsg, null);

            if (!isHw && !numMaxBitrate2.AutoInput && ((numMaxBitrate.Value > 0
                || System.Text.RegularExpressions.Regex.IsMatch(_cbrmode, @"[12]")) && numMaxBitrate.Value < MinimumMaxrate))
                return Refuse(string.Format(GetLocalizedText("msgMaxBitrateIsTooLow_" + cboMode.Text), MinimumMaxrate), numMaxBitrate);

            return true;
        }

        private bool Refuse(string message, Control focus)
        {
            frmMessageBox.Show(this, message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            if (focus != null)
                focus.Focus();
            return false;
        }

        /// <summary>
        /// The server URL and stream key take the rows of the user name and password, which move
        /// onto the row of the channel list (not used here).
        /// </summary>
        private void InitializeComponent()
        {
            this.lblServerUrl = new System.Windows.Forms.Label();
            this.txtServerUrl = new QuameLix.ControlLibrary.BorderlessTextField();
            this.lblStreamKey = new System.Windows.Forms.Label();
            this.txtStreamKey = new QuameLix.ControlLibrary.BorderlessTextField();
            this.grpChannel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblServerUrl
            // 
            this.lblServerUrl.BackColor = System.Drawing.Color.Black;
            this.lblServerUrl.ForeColor = System.Drawing.Color.White;
            this.lblServerUrl.Location = new System.Drawing.Point(5, 19);
            this.lblServerUrl.Name = "lblServerUrl";
            this.lblServerUrl.Size = new System.Drawing.Size(66, 20);
            this.lblServerUrl.Text = "Server URL:";
            this.lblServerUrl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtServerUrl
            // 
            this.txtServerUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtServerUrl.BackColor = System.Drawing.SystemColors.Window;
            this.txtServerUrl.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtServerUrl.Location = new System.Drawing.Point(71, 19);
            this.txtServerUrl.Name = "txtServerUrl";
            this.txtServerUrl.Size = new System.Drawing.Size(444, 20);
            this.txtServerUrl.TabIndex = 1;
            this.txtServerUrl.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
            // 
            // lblStreamKey
            // 
            this.lblStreamKey.BackColor = System.Drawing.Color.Black;
            this.lblStreamKey.ForeColor = System.Drawing.Color.White;
            this.lblStreamKey.Location = new System.Drawing.Point(5, 42);
            this.lblStreamKey.Name = "lblStreamKey";
            this.lblStreamKey.Size = new System.Drawing.Size(66, 20);
            this.lblStreamKey.Text = "Stream key:";
            this.lblStreamKey.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtStreamKey
            // 
            this.txtStreamKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStreamKey.BackColor = System.Drawing.SystemColors.Window;
            this.txtStreamKey.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtStreamKey.Location = new System.Drawing.Point(71, 42);
            this.txtStreamKey.Name = "txtStreamKey";
            this.txtStreamKey.PasswordChar = '*';
            this.txtStreamKey.Size = new System.Drawing.Size(444, 20);
            this.txtStreamKey.TabIndex = 2;
            this.txtStreamKey.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
            // 
            // the user name and password, on the third row
            // 
            this.lblLiveUsername.Location = new System.Drawing.Point(5, 65);
            this.txtUsername.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.txtUsername.Location = new System.Drawing.Point(71, 65);
            this.txtUsername.Size = new System.Drawing.Size(150, 20);
            this.lblLivePassword.Location = new System.Drawing.Point(226, 65);
            this.lblLivePassword.Size = new System.Drawing.Size(60, 20);
            this.txtPassword.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.txtPassword.Location = new System.Drawing.Point(286, 65);
            this.txtPassword.Size = new System.Drawing.Size(134, 20);
            this.lblStreamChannel.Visible = false;
            this.cboStreamChannel.Visible = false;
            this.lnkSignUpHere.Visible = false;
            // 
            // grpChannel
            // 
            this.grpChannel.Controls.Add(this.lblServerUrl);
            this.grpChannel.Controls.Add(this.txtServerUrl);
            this.grpChannel.Controls.Add(this.lblStreamKey);
            this.grpChannel.Controls.Add(this.txtStreamKey);
            // 
            // CustomRtmpProps
            // 
            this.Name = "CustomRtmpProps";
            this.Text = "Custom RTMP Properties";
            this.grpChannel.ResumeLayout(false);
            this.grpChannel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
