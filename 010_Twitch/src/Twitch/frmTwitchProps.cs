using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using BriviRa.Quamelix.AddIn;
using BriviRa.Quamelix.AddinFramework;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.Extensions;

namespace Twitch
{
    /// <summary>
    /// Twitch's settings dialog: the account is signed in through the browser (OAuthTwitch and
    /// ExternalAuth), the channel comes from the signed-in account, the ingest server is chosen
    /// from the service's list (or auto), and the setup wizard (AutoSetup) can be run from here.
    /// </summary>
    public partial class frmTwitchProps : BriviRa.StreamingSdk.ChannelPropsForm1, ITwitchChannelProps
    {
        /// <summary>
        /// Used as the channel name prefix and, lower-cased, as the popup's service value.
        /// </summary>
        public static string ServiceName = "Twitch";
        public static string MenuName = "Twitch";
        public static Bitmap ServiceIcon = Properties.Resources.twitch_16;

        /// <summary>
        /// Timeout (ms) of the port 443 check, shared with the setup wizard.
        /// </summary>
        internal const int PortCheckTimeoutInt = 1000;

        /// <summary>
        /// The same id as the setup wizard's, so both store the service's data in one place.
        /// </summary>
        private static readonly Guid serviceId = new Guid("13C9F3DF-B6B1-4fde-8B0B-371D686E85BC");

        internal OAuthTwitch oauth;
        private StreamMonitor monitor;
        private System.ComponentModel.IContainer components;
        private Button btnAuthorize;
        private Button btnSetupWizard;

        public override Guid _serviceId { get { return serviceId; } }

        protected override bool SkipRepositionForRequiresLoginProperty { get { return true; } }

        public frmTwitchProps()
        {
            InitializeComponent();
            _serviceName = ServiceName;

            if (DesignMode)
                return;

            RequiresLogin = true;
            SelectFlashUserAgent = false;
            // The base's _oAuth and oauth refer to the same instance and are cleared together in
            // Dispose.
            _oAuth = oauth = new OAuthTwitch(this);
        }

        public frmTwitchProps(ChannelPropsArgs args)
            : this()
        {
            if (args != null)
            {
                isAdding = args.ShowWizardOnLoad;
                Host = args.AddinHost;
                Channel = args.Channel;
                // Each debug flag is on only when its property is exactly 1.
                devDebug = args.GetIntegerProperty("devDebug") == 1;
                pvDebug = args.GetIntegerProperty("pvDebug") == 1;
            }
        }

        #region Members used by OAuthTwitch, AutoSetup and SearchCategories

        internal Channel ChannelDefaultsInt { get { return ChannelDefaults2; } }

        internal Dictionary<string, string> AudioFormatsExInt { get { return AudioFormatsEx; } }

        protected internal override int PortCheckTimeout { get { return PortCheckTimeoutInt; } }

        public string Caption { get { return Text; } }

        public DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons mbb, MessageBoxIcon mbi, MessageBoxDefaultButton mbdb, IWin32Window owner = null)
        {
            var dr = DialogResult.None;
            // The box is shown on the form's thread; dr is filled inside the delegate.
            this.InvokeIfRequired(() =>
            {
                dr = frmMessageBox.Show(owner ?? this, text, caption, mbb, mbi, mbdb);
            });
            return dr;
        }

        /// <summary>
        /// Reports a failed web request of the sign-in to the user.
        /// </summary>
        internal void handleWebException(Form owner, WebException wex)
        {
            if (wex == null)
                return;
            ShowMessageBox(wex.Message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, owner);
        }

        #endregion

        /// <summary>
        /// The key under which the chosen ingest server's name is kept for the account.
        /// </summary>
        internal string IngestProfileId
        {
            // The format is "<ServiceId>-ingest-<username>". With no channel the last part is
            // empty, and every such case shares one key.
            get { return string.Format("{0}-{1}-{2}", ServiceId, "ingest", Channel == null ? null : Channel.Username); }
        }

        protected override void OnLoad(EventArgs e)
        {
            if (DesignMode)
                return;

            oauth.ChannelDefaults = ChannelDefaults2;
            if (Channel == null)
                Channel = ChannelDefaults2.Clone();

            // The load runs with programmaticChange set, so change handlers can tell it from user
            // edits. The prior value is restored afterwards, not simply reset to false.
            var oldValue = programmaticChange;
            programmaticChange = true;
            base.OnLoad(e);
            programmaticChange = oldValue;
        }

        protected internal override void SetChannelToUi()
        {
            // The saved account's token is loaded; the channel and ingest lists are fetched only
            // when it is still valid.
            oauth.Username = Channel.Username;
            oauth.LoadToken();
            fetchChannels = oauth.IsAuthorized;

            base.SetChannelToUi();

            // The saved name is applied only after the base call has filled the ingest list. With
            // an empty list it is not applied.
            var ingestName = oauth.LoadIngestServer(Host, IngestProfileId);
            if (!string.IsNullOrEmpty(ingestName) && cboIngest.Items.Count > 0)
                cboIngest.Text = ingestName;

            refreshUIAuthorizedState();
        }

        private void refreshUIAuthorizedState()
        {
            // A valid token alone is not enough; without a username the form shows the sign-in
            // prompt.
            var authorized = oauth.IsAuthorized && !string.IsNullOrEmpty(oauth.Username);
            // The prompt text is set programmatically, so it is not taken as a user edit.
            programmaticChange = true;
            txtUsername.Text = authorized ? oauth.Username : string.Format(GetLocalizedText("lblClickAuthorize", Properties.Resources.lblClickAuthorize), MenuName);
            programmaticChange = false;
            btnAuthorize.Text = authorized ? GetLocalizedText("lblDeauthorize", Properties.Resources.lblDeauthorize) : GetLocalizedText("btnAuthorize", "Authorize");
            cboStreamChannel.Enabled = cboIngest.Enabled = authorized;
        }

        /// <summary>
        /// Signs in through the browser, or signs out when an account is signed in.
        /// </summary>
        private void btnAuthorize_Click(object sender, EventArgs e)
        {
            if (oauth.IsAuthorized)
            {
                Deauthorize();
            }
            else if (CheckPort443(true))
            {
                bool authValid;
                using (var auth = new ExternalAuth())
                    auth.DoAuthProc(oauth, this, Host, ex => handleWebException(this, ex), out authValid);
            }

            // Runs after both sign-in and sign-out. After sign-out the username is null, and
            // fetching is skipped.
            Channel.Username = oauth.Username;
            refreshUIAuthorizedState();
            fetchChannels = oauth.IsAuthorized;
            if (fetchChannels)
                FetchChannels2();
        }

        /// <summary>
        /// Drops the token, saved with the account, so the next start asks to sign in again.
        /// </summary>
        internal void Deauthorize()
        {
            // The emptied token is saved before it is reloaded, so the reload cannot bring the old
            // one back.
            oauth.Token = "";
            oauth.tokenResult = null;
            oauth.SaveToken();
            oauth.LoadToken(true);
            oauth.Username = null;
            cboStreamChannel.DataSource = null;
            cboIngest.DataSource = null;
        }

        private void btnSetupWizard_Click(object sender, EventArgs e)
        {
            SetChannelFromUi();
            if (ShowWizardDialog(AutoSetupChannel.Modes.ManualSetup) == DialogResult.OK)
            {
                programmaticChange = true;
                SetChannelToUi();
                programmaticChange = false;
            }
        }

        private DialogResult ShowWizardDialog(byte mode)
        {
            DialogResult dr;
            using (var autosetup = new AutoSetup(oauth)
            {
                Mode = mode,
                Host = Host,
                Channel = Channel ?? ChannelDefaults2.Clone(),
                Icon = Icon,
            })
            {
                // A hidden form cannot own the wizard, so it falls back to its owner, then to the
                // host's main form.
                var owner = Visible ? (IWin32Window)this : (Owner ?? Host.CallFunction2("getmainform") as Form);
                dr = autosetup.ShowDialog(owner);
                if (dr == DialogResult.OK)
                {
                    // Only an OK result replaces the channel; the lists are then fetched again.
                    Channel = autosetup.Channel;
                    fetchChannels = true;
                }
            }
            return dr;
        }

        protected override bool OnBeforeValidate()
        {
            // The output needs a signed-in account.
            if (!oauth.IsAuthorized)
            {
                ShowMessageBox(string.Format(GetLocalizedText("lblClickAuthorize", Properties.Resources.lblClickAuthorize), MenuName), Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return false;
            }

            // The account has no password here; the channel keeps the same fixed text that the
            // setup wizard writes.
            txtUsername.Text = oauth.Username;
            // The same fixed text as Save writes into Channel.Password.
            txtPassword.Text = "password";
            return base.OnBeforeValidate();
        }

        protected internal override void Save()
        {
            base.Save();

            Channel.Username = oauth.Username;
            Channel.Password = "password";
            // For example, "Twitch - mychannel", or "Twitch - <username>" when no stream channel
            // is set.
            Channel.Name = ServiceName + " - " + (string.IsNullOrEmpty(Channel.StreamChannel) ? Channel.Username : Channel.StreamChannel);

            // The ingest is kept by name; auto (an empty URL) lets the start pick the server.
            oauth.SaveIngestServer(Host, IngestProfileId, cboIngest.Text);
        }

        public override bool SupportsAds { get { return true; } }

        public override IStreamStat CreateStreamMonitor(string userName)
        {
            // One monitor is made per dialog and reused for every later call; it polls with the
            // account's stored token.
            if (monitor == null)
            {
                // The stored token is loaded only when not signed in and a channel exists to name
                // the account.
                if (!oauth.IsAuthorized && Channel != null)
                {
                    oauth.Username = Channel.Username;
                    oauth.LoadToken();
                }
                monitor = new StreamMonitor(oauth)
                {
                    Interval = 15000,
                };
            }
            return monitor;
        }

        protected override void Dispose(bool disposing)
        {
            if (oauth != null)
            {
                oauth.Dispose();
                // Both references are cleared, so a second Dispose does not dispose oauth again.
                _oAuth = oauth = null;
            }

            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnAuthorize = new System.Windows.Forms.Button();
            this.btnSetupWizard = new System.Windows.Forms.Button();
            this.grpChannel.SuspendLayout();
            this.SuspendLayout();
            //
            // grpChannel
            //
            this.grpChannel.Controls.Add(this.btnAuthorize);
            this.grpChannel.Controls.Add(this.btnSetupWizard);
            //
            // txtUsername
            //
            this.txtUsername.ReadOnly = true;
            this.txtUsername.TabStop = false;
            //
            // txtPassword
            //
            this.txtPassword.Visible = false;
            this.lblLivePassword.Visible = false;
            //
            // btnAuthorize
            //
            this.btnAuthorize.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnAuthorize.ForeColor = System.Drawing.Color.White;
            this.btnAuthorize.Location = new System.Drawing.Point(364, 17);
            this.btnAuthorize.Name = "btnAuthorize";
            this.btnAuthorize.Size = new System.Drawing.Size(91, 23);
            this.btnAuthorize.TabIndex = 2;
            this.btnAuthorize.Text = "Authorize";
            this.btnAuthorize.UseVisualStyleBackColor = false;
            this.btnAuthorize.Click += new System.EventHandler(this.btnAuthorize_Click);
            //
            // btnSetupWizard
            //
            this.btnSetupWizard.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnSetupWizard.ForeColor = System.Drawing.Color.White;
            this.btnSetupWizard.Location = new System.Drawing.Point(364, 45);
            this.btnSetupWizard.Name = "btnSetupWizard";
            this.btnSetupWizard.Size = new System.Drawing.Size(91, 23);
            this.btnSetupWizard.TabIndex = 3;
            this.btnSetupWizard.Text = "Setup wizard";
            this.btnSetupWizard.UseVisualStyleBackColor = false;
            this.btnSetupWizard.Click += new System.EventHandler(this.btnSetupWizard_Click);
            //
            // frmTwitchProps
            //
            this.Name = "frmTwitchProps";
            this.Text = "Twitch";
            this.grpChannel.ResumeLayout(false);
            this.grpChannel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
