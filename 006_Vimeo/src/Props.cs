/*
 * Settings form for one streaming channel, built on a base channel properties form, that adds
 * account authorization through an Auth object created in the constructor. When channel data is
 * shown, SetChannelToUi awaits the stored token, restores the saved owner choice in the stream
 * channel combo and redraws the account link. Clicking that link authorizes or deauthorizes and
 * refreshes the channel list. Validation runs in two steps: OnBeforeValidate fills the hidden
 * password box, and OnAfterValidate clears it, saves the owner id and checks the account's live
 * capabilities. Error dialogs are raised through Utility.InvokeIfRequired.
 */
using BriviRa.Quamelix.AddinFramework;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using QuameLix.ControlLibrary;

namespace Vimeo
{
    public class Props : BriviRa.StreamingSdk.ChannelPropsForm1
    {
        /// <summary>
        /// Shared by the handlers below and set to null in Dispose, which is why SetChannelToUi
        /// checks it after its await.
        /// </summary>
        internal Auth auth;

        public static string ServiceName = "Vimeo";
        /// <summary>
        /// Copied from ServiceName when the type is initialized, so a later change to ServiceName
        /// does not update MenuName.
        /// </summary>
        public static string MenuName = ServiceName;
        public static Bitmap ServiceIcon = Vimeo.Properties.Resources.icon_16x16;

        /// <summary>
        /// Builds a new Guid on each read, but always with the same fixed value.
        /// </summary>
        public override Guid _serviceId { get { return new Guid("95fb8159-e219-4cc6-89a6-3cf156034fc9"); } }

        public Props()
        {
            this.InitializeComponent();
            this._serviceName = ServiceName;

            // In the designer no Auth is created, so auth stays null there.
            if (this.DesignMode)
                return;

            // The same instance serves as the base form's StreamAuth and as the local auth field.
            StreamAuth = auth = new Auth(this);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // These colors match the ones InitializeComponent sets on lnkUsername.
            this.LinkColors = new LinkColors
            {
                ActiveLinkColor = Color.SteelBlue,
                LinkColor = Color.SteelBlue,
                DisabledLinkColor = Color.CornflowerBlue,
                VisitedLinkColor = Color.LightSteelBlue,
            };
        }

        protected override void LoadResourceManagers()
        {
            base.LoadResourceManagers();

            AssemblyName aName = Assembly.GetExecutingAssembly().GetName();
            string aAssemblyName = aName.Name;
            // Appends a file-based resource manager named after this assembly, read from the
            // host's localization path, after the managers the base class loaded.
            ResMgrs.Add(ResourceManager.CreateFileBasedResourceManager(aAssemblyName, this.Host.LocalizationPath, null));
        }

        protected override bool UseKbitAudioRate { get { return true; } }

        /// <summary>
        /// Owner and title are read before the delegate runs; dr stays None if the delegate never
        /// runs.
        /// </summary>
        internal DialogResult ShowError(string message)
        {
            var owner = (IWin32Window)this;
            var text = this.Text;
            var validationMessage = message;
            DialogResult dr = DialogResult.None;
            string sresult = null;
            Utility.InvokeIfRequired(this, () => { dr = frmMessageBox.Show(1, owner, validationMessage, text, null, (MessageBoxButtons?)null, (string)null, (MessageBoxIcon?)MessageBoxIcon.Exclamation, (MessageBoxDefaultButton?)null, true, (HelpEventHandler)null, null, ref sresult, (DialogResult?)null); });

            return dr;
        }

        /// <summary>
        /// Lets the caller choose buttons and the close result; with no icon given it falls back to
        /// Exclamation.
        /// </summary>
        internal DialogResult ShowError(IWin32Window owner, string message, string title, MessageBoxButtons? mbb = null, string otherButtons = null, MessageBoxIcon? mbi = null, DialogResult? closeButtonResult = null, string otherParams = null)
        {
            var dr = DialogResult.None;
            string sresult = null;
            Utility.InvokeIfRequired(this, () => { dr = frmMessageBox.Show(1, owner, message, title, otherParams, mbb, otherButtons, mbi ?? MessageBoxIcon.Exclamation, null, true, null, null, ref sresult, closeButtonResult); });

            return dr;
        }

        private void lnkUsername_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // These names must match the anchor names that refreshUIAuthorizedState writes into
            // RawText; any other name only triggers the refresh.
            switch (e.Link.Name)
            {
                case "deauthorize":
                    this.txtUsername.Text = null;
                    auth.Deauthorize();
                    fetchChannels = true;
                    break;
                case "authorize":
                    // fetchChannels takes the inverse of Authorize's result.
                    fetchChannels = !auth.Authorize();
                    this.Channel.Username = auth.Username;
                    break;
            }

            refreshUIAuthorizedState();
        }

        private void refreshUIAuthorizedState()
        {
            FetchChannels2();

            // The signed-in view needs both a token and a non-empty username; otherwise only an
            // authorize link is shown, with MenuName formatted into its text.
            if (auth.HasAccessToken && !String.IsNullOrEmpty(auth.Username))
            {
                txtUsername.Text = auth.Username;
                this.lnkUsername.RawText = String.Format("{0} - <a name='authorize'>{1}</a> | <a name='deauthorize'>{2}</a>",
                    auth.Username, this.GetLocalizedText("lblSwitchAccount"), this.GetLocalizedText("lblDeauthorize"));
            }
            else
            {
                this.lnkUsername.RawText = String.Format("<a name='authorize'>{0}</a>", String.Format(this.GetLocalizedText("lblAuthorize"), MenuName));
            }
        }

        /// <summary>
        /// Runs as async void, so LoadTokenAsync failures are caught here: fetchChannels is set to
        /// false and the message is shown.
        /// </summary>
        protected override async void SetChannelToUi()
        {
            try
            {
                fetchChannels = await auth.LoadTokenAsync(isAdding);
            }
            catch (Exception ex)
            {
                this.fetchChannels = false;

                var message = Utility.GetExceptionMessages(ex, 0);

                // "{1}{1}{0}{1}{1}" puts two newlines on each side of the message, so "timeout"
                // becomes blank line, blank line, "timeout", blank line, blank line inside
                // msgAPIError.
                this.ShowError(String.Format(GetLocalizedText("msgAPIError"), String.Format("{1}{1}{0}{1}{1}", message, Environment.NewLine)));
            }

            // The form may have been hidden or disposed while the await was pending; after
            // Dispose, auth is null.
            if (this.Visible && !this.IsDisposed && auth != null)
            {
                this.Channel.Username = auth.Username;
                base.SetChannelToUi();

                if (this.Channel.StreamChannel != this.cboStreamChannel.Text)
                {
                    var csi = this.cboStreamChannel.Items;
                    if (csi != null && csi.Count > 1)
                    {
                        string owner_prefix_id = null;
                        try
                        {
                            // An ApiException is reported and leaves owner_prefix_id null, so the
                            // selection falls back to index 0. Other exception types are not
                            // caught here.
                            owner_prefix_id = auth.LoadOwnerId(Channel, true);
                        }
                        catch (global::Vimeo.ApiBase.ApiException ex)
                        {
                            this.ShowError(String.Format(GetLocalizedText("msgAPIError"), String.Format("{1}{1}{0}{1}{1}", ex.Message, Environment.NewLine)));
                        }

                        // set the index to the default selection - the user.
                        if (String.IsNullOrEmpty(owner_prefix_id))
                            this.cboStreamChannel.SelectedIndex = 0;
                        // if we have an owner prefix id, pick out the option what was picked
                        else
                            this.cboStreamChannel.SelectedValue = owner_prefix_id;
                    }
                }

                refreshUIAuthorizedState();
            }
        }

        protected override bool OnBeforeTestBandwidth3(TestBandwidthDialogOptions options)
        {
            // When running bandwidth testing for the first time, the dialogs should use its parents lower control so that on the Bandwidth dain dialog, 
            // it stays on the same spot where the Bandwidth Test button was initially clicked. This was achieved by setting this flag to true to treat 
            // the parent dialog as its real parent.
            options.UseChannelPropsFromParentForm = true;

            return base.OnBeforeTestBandwidth3(options);
        }

        protected override bool OnAfterTestBandwidth3(TestBandwidthDialogOptions options)
        {
            try
            {
                // The bandwidth test event is deleted after every test. An API failure is only
                // reported, and the base result is still returned.
                auth.DeleteBwTestEvent();
            }
            catch (global::Vimeo.ApiBase.ApiException ex)
            {
                this.ShowError(String.Format(GetLocalizedText("msgDeleteEvent_APIError"), String.Format("{1}{1}{0}{1}{1}", ex.Message, Environment.NewLine)));
            }

            return base.OnAfterTestBandwidth3(options);
        }

        protected override bool OnBeforeValidate(bool isBwTesting)
        {
            // The password box is disabled and placed off-screen. It holds "0" only while base
            // validation runs, and OnAfterValidate clears it again.
            this.txtPassword.Text = "0";

            return base.OnBeforeValidate(isBwTesting);
        }

        protected override bool OnAfterValidate(bool isBwTesting)
        {
            this.txtPassword.Text = "";

            var valid = base.OnAfterValidate(isBwTesting);
            // Without a token, the base result is returned as is: no owner id is saved and no
            // capability check is made.
            if (!auth.HasAccessToken)
                return valid;

            // Convert.ToString turns a null SelectedValue into an empty string.
            auth.SaveOwnerId(Channel, Convert.ToString(cboStreamChannel.SelectedValue));

            string message;
            bool? hasLiveSubscription;
            bool? canCreateLive;

            // The base result is replaced here. Capabilities the API leaves null count as false.
            valid = auth.GetUserCapabilities(out message, out hasLiveSubscription, out canCreateLive);
            var userHasLiveSubscription = hasLiveSubscription ?? false;
            var userCanCreateLive = canCreateLive ?? false;

            if (!valid)
            {
                ShowError(String.Format(GetLocalizedText("msgAPIError"), String.Format("{1}{1}{0}{1}{1}", message, Environment.NewLine)));
                return false;
            }

            // During a bandwidth test every missing capability is a hard failure. The combined
            // message is shown first when both are missing, otherwise the specific one.
            if (isBwTesting)
            {
                if (!userHasLiveSubscription && !userCanCreateLive)
                {
                    ShowError(GetLocalizedText("UserHasNoLiveSubscriptionAndRoleCantCreateLive"));
                    return false;
                }

                valid = userHasLiveSubscription;
                if (!valid)
                {
                    ShowError(GetLocalizedText("UserHasNoLiveSubscription"));
                    return false;
                }

                valid = userCanCreateLive;
                if (!valid)
                {
                    ShowError(GetLocalizedText("UserRoleCantCreateLive"));
                    return false;
                }
            }
            else
            {
                // Outside testing the user gets a Yes/No prompt, and Yes accepts the channel even
                // though a capability is missing.
                if (!userHasLiveSubscription && !userCanCreateLive)
                {
                    var result = ShowError(this, GetLocalizedText("UserHasNoLiveSubscriptionAndRoleCantCreateLive1"), Text, MessageBoxButtons.YesNo, null, MessageBoxIcon.Exclamation);
                    return result == DialogResult.Yes;
                }

                valid = userHasLiveSubscription;
                if (!valid)
                {
                    var result = ShowError(this, GetLocalizedText("UserHasNoLiveSubscription1"), Text, MessageBoxButtons.YesNo, null, MessageBoxIcon.Exclamation);
                    return result == DialogResult.Yes;
                }

                valid = userCanCreateLive;
                if (!valid)
                {
                    var result = ShowError(this, GetLocalizedText("UserRoleCantCreateLive1"), Text, MessageBoxButtons.YesNo, null, MessageBoxIcon.Exclamation);
                    return result == DialogResult.Yes;
                }
            }

            // This line is reached only when both capabilities are present, so valid is true.
            return valid;
        }

        /// <summary>
        /// Gives same-assembly code access to the base form's ChannelDefaults2.
        /// </summary>
        internal Channel ChannelDefaultsInt { get { return ChannelDefaults2; } }

        /// <summary>
        /// The image, _oAuth and auth are released whether or not disposing is true; only
        /// components depends on it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (pictureBox1.Image != null)
            {
                pictureBox1.Image.Dispose();

                pictureBox1.Image = null;
            }

            _oAuth = null;
            this.auth = null;

            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Inherited ingest, username and password controls are placed at negative Y so they sit
        /// out of view. lnkUsername is added to grpChannel and wired to its click handler, and its
        /// placeholder RawText is replaced by refreshUIAuthorizedState.
        /// </summary>
        private void InitializeComponent()
        {
            this.lnkUsername = new QuameLix.ControlLibrary.LinkLabelEx();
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
            this.SuspendLayout();
            // 
            // grpChannelCustom
            // 
            this.grpChannelCustom.Location = new System.Drawing.Point(71, 12);
            // 
            // lblIngest
            // 
            this.lblIngest.Enabled = false;
            this.lblIngest.Location = new System.Drawing.Point(7, -58);
            // 
            // cboIngest
            // 
            this.cboIngest.Enabled = false;
            this.cboIngest.Location = new System.Drawing.Point(95, -57);
            this.cboIngest.Size = new System.Drawing.Size(350, 21);
            this.cboIngest.TabStop = false;
            // 
            // grpChannel
            // 
            this.grpChannel.Controls.Add(this.lnkUsername);
            this.grpChannel.Location = new System.Drawing.Point(92, 15);
            this.grpChannel.Size = new System.Drawing.Size(519, 75);
            this.grpChannel.Controls.SetChildIndex(this.txtPassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLivePassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.pnlBwTest, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.lnkUsername, 0);
            // 
            // chkRecordStream
            // 
            this.chkRecordStream.Location = new System.Drawing.Point(89, 277);
            this.chkRecordStream.TabIndex = 4;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(533, 388);
            this.btnCancel.TabIndex = 11;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(452, 388);
            this.btnOK.TabIndex = 10;
            // 
            // lblStreamChannel
            // 
            this.lblStreamChannel.Location = new System.Drawing.Point(5, 47);
            this.lblStreamChannel.Size = new System.Drawing.Size(66, 20);
            this.lblStreamChannel.TabIndex = 3;
            this.lblStreamChannel.Text = "Team:";
            // 
            // txtUsername
            // 
            this.txtUsername.Enabled = false;
            this.txtUsername.Location = new System.Drawing.Point(95, -46);
            this.txtUsername.Size = new System.Drawing.Size(501, 20);
            this.txtUsername.TabStop = false;
            // 
            // txtPassword
            // 
            this.txtPassword.Enabled = false;
            this.txtPassword.Location = new System.Drawing.Point(95, -52);
            this.txtPassword.Size = new System.Drawing.Size(501, 20);
            this.txtPassword.TabStop = false;
            // 
            // lblLivePassword
            // 
            this.lblLivePassword.Enabled = false;
            this.lblLivePassword.Location = new System.Drawing.Point(7, -52);
            // 
            // cboStreamChannel
            // 
            this.cboStreamChannel.Location = new System.Drawing.Point(77, 45);
            this.cboStreamChannel.Size = new System.Drawing.Size(344, 21);
            this.cboStreamChannel.TabIndex = 4;
            // 
            // grpVideoEncoding
            // 
            this.grpVideoEncoding.Location = new System.Drawing.Point(92, 96);
            this.grpVideoEncoding.TabIndex = 1;
            // 
            // grpAudioEncoding
            // 
            this.grpAudioEncoding.Location = new System.Drawing.Point(92, 173);
            this.grpAudioEncoding.TabIndex = 2;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Vimeo.Properties.Resources.icon_64x64;
            this.pictureBox1.Size = new System.Drawing.Size(64, 64);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            // 
            // lnkSignUpHere
            // 
            this.lnkSignUpHere.LinkArea = new System.Windows.Forms.LinkArea(0, 31);
            this.lnkSignUpHere.Location = new System.Drawing.Point(89, 352);
            this.lnkSignUpHere.Size = new System.Drawing.Size(167, 13);
            this.lnkSignUpHere.Tag = "https://signup.example/live";
            this.lnkSignUpHere.Text = "No Vimeo account? Sign up here.";
            // 
            // pnlBwTest
            // 
            this.pnlBwTest.Location = new System.Drawing.Point(424, 19);
            this.pnlBwTest.TabIndex = 2;
            // 
            // pnlMainBorder
            // 
            this.pnlMainBorder.Location = new System.Drawing.Point(89, 12);
            this.pnlMainBorder.Size = new System.Drawing.Size(525, 258);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(499, 277);
            this.lblVersion.TabIndex = 5;
            // 
            // flpStreamDelay
            // 
            this.flpStreamDelay.Location = new System.Drawing.Point(89, 320);
            // 
            // grpNetworkConnection
            // 
            this.grpNetworkConnection.Location = new System.Drawing.Point(92, 222);
            this.grpNetworkConnection.TabIndex = 3;
            // 
            // btnDeleteChannel
            // 
            this.btnDeleteChannel.Location = new System.Drawing.Point(89, 388);
            this.btnDeleteChannel.TabIndex = 9;
            // 
            // flpMultitrack
            // 
            this.flpMultitrack.Location = new System.Drawing.Point(107, 297);
            this.flpMultitrack.TabIndex = 6;
            // 
            // lnkUsername
            // 
            this.lnkUsername.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkUsername.BackColor = System.Drawing.Color.White;
            this.lnkUsername.DisabledLinkColor = System.Drawing.Color.CornflowerBlue;
            this.lnkUsername.ForeColor = System.Drawing.Color.Black;
            this.lnkUsername.LinkArea = new System.Windows.Forms.LinkArea(7, 6);
            this.lnkUsername.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkUsername.Location = new System.Drawing.Point(77, 19);
            this.lnkUsername.Name = "lnkUsername";
            this.lnkUsername.Padding = new System.Windows.Forms.Padding(2, 4, 0, 0);
            this.lnkUsername.RawText = "Name - <a name=\'authorize\'>Change</a> | <a name=\'deauthorize\'>Remove</a>";
            this.lnkUsername.Size = new System.Drawing.Size(344, 20);
            this.lnkUsername.TabIndex = 1;
            this.lnkUsername.TabStop = true;
            this.lnkUsername.Text = "Name - Change | Remove";
            this.lnkUsername.UseCompatibleTextRendering = true;
            this.lnkUsername.VisitedLinkColor = System.Drawing.Color.LightSteelBlue;
            this.lnkUsername.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkUsername_LinkClicked);
            // 
            // Props
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(626, 428);
            this.FetchChannelsOnUsernameInput = false;
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "Props";
            this.RequiresLogin = true;
            this.SignUpLinkText = "No Vimeo account? Sign up here.";
            this.SignUpLinkUrl = "https://signup.example/live";
            this.Text = "Vimeo Properties";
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
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Disposed in Dispose only when disposing is true.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// The only control this class creates itself; every other control comes from the base
        /// form.
        /// </summary>
        private LinkLabelEx lnkUsername;
    }
}
