/*
 * Provides the channel properties dialog for the Kick service on top of a shared
 * channel-properties form, adding an authorize button and token handling through an Auth object
 * bound to the form. SetChannelToUi loads and checks the stored token, confirms the fetched user
 * still matches the saved username and then refreshes the account display and channel list. During
 * validation, and again in SetChannelFromUi, a "url|key" value is split into the channel's RTMP
 * URL and stream name. CreateStreamMonitor builds one cached StreamMonitor, but only once the
 * token checks out and the requested user is the account itself or one of its channels.
 */
namespace Kick
{
    using Kick.ApiBase;

    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using QuameLix.ControlLibrary.Extensions;

    using _frmMessageBox = QuameLix.ControlLibrary.frmMessageBox;

    public sealed class Props : BriviRa.StreamingSdk.ChannelPropsForm1
	{
		private Guid serviceId = new Guid("32C47ECE-C0B5-4402-8CC6-490141EBA8AB");
		internal Auth auth;
		private StreamMonitor monitor;
		private System.ComponentModel.IContainer components;

		public override Guid _serviceId => serviceId;

		protected override bool SkipRepositionForRequiresLoginProperty => true;

		public static string MenuName = "Kick";
		public static string ServiceName = "Kick";
		public static Bitmap ServiceIcon = Properties.Resources.icon_16x16;

		public Props()
		{
			InitializeComponent();
			this._serviceName = ServiceName;

			if (this.DesignMode)
				return;

			this.ShowLoadingIndicator();

			// _oAuth and auth hold the same object; Dispose tests _oAuth but disposes through
			// auth.
			this._oAuth = auth = new Auth(this);

			if (this.Channel != null)
				auth.Channel = this.Channel;

			postInit();
		}

		/// <summary>
		/// Chains to this(), so Auth exists before Channel is assigned here; auth.Channel is
		/// therefore left unset and gets filled in OnLoad.
		/// </summary>
		public Props(BriviRa.Quamelix.AddinFramework.ChannelPropsArgs args) : this()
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

		private void postInit()
		{
			// Walks backwards because entries are removed while indexing with ElementAt. Keys
			// beginning "0|" or "1|" are dropped, so "1|x" goes and "2|x" stays. Bitrate entries
			// for formats 0 and 1 are then removed to match.
			for (int i = AudioFormatsEx.Count - 1; i >= 0; i--)
			{
				var item = AudioFormatsEx.ElementAt(i);

				if (System.Text.RegularExpressions.Regex.IsMatch(item.Key, @"^[01]\|"))
					AudioFormatsEx.Remove(item.Key);
			}

			AudioBitrates.Remove(0);
			AudioBitrates.Remove(1);
		}

		protected override void OnLoad(EventArgs e)
		{
			if (this.DesignMode)
				return;

			// Ensure the channel is not null
			if (this.Channel == null)
				this.Channel = ChannelDefaults2.Clone();

			// Ensure the OAuth channel is not null
			if (auth.Channel == null)
				auth.Channel = this.Channel;

			// Marks changes as programmatic for the duration of base.OnLoad. The earlier value is
			// restored afterwards, so a caller that had already set the flag keeps it.
			var oldValue = programmaticChange;

			if (!oldValue)
				programmaticChange = true;

			base.OnLoad(e);

			this.LinkColors = new BriviRa.Quamelix.AddinFramework.LinkColors
			{
				ActiveLinkColor = Color.SteelBlue,
				LinkColor = Color.SteelBlue,
				DisabledLinkColor = Color.CornflowerBlue,
				VisitedLinkColor = Color.LightSteelBlue
			};

			this.HideLoadingIndicator();

			programmaticChange = oldValue;
        }

		protected override bool OnBeforeValidate(bool isBwTesting)
		{
			//Set stream key to dummy value during validation
			txtPassword.Text = "0";

			// A null selection and an empty string are both rejected.
			var stringValue = cboStreamChannel.SelectedValue?.ToString();
			if (string.IsNullOrEmpty(stringValue))
			{
				_frmMessageBox.Show(string.Format(base.GetLocalizedText("StreamChannelIsEmpty"), MenuName), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}

			var values = stringValue.Split(new string[] { "|" }, StringSplitOptions.None);
			this.Channel.RtmpUrl = values[0];

			if (values.Length > 1)
				this.Channel.StreamName = values[1];

			return base.OnBeforeValidate(isBwTesting);
		}

		protected override bool OnAfterValidate(bool isBwTesting)
		{
			// Clears the "0" placeholder that OnBeforeValidate put into the password field.
			txtPassword.Text = "";
			return base.OnAfterValidate(isBwTesting);
		}

		protected override void SetChannelFromUi()
		{
			base.SetChannelFromUi();
			// Link is read after base.SetChannelFromUi has written it, and is split the same way
			// as the stream channel value.
			var originalLink = this.Channel.Link;

			if (!string.IsNullOrEmpty(originalLink))
			{
				var values = originalLink.Split(new string[] { "|" }, StringSplitOptions.None);
				this.Channel.RtmpUrl = values[0];

				if (values.Length > 1)
					this.Channel.StreamName = values[1];
			}
		}

		protected override bool UseKbitAudioRate => true;

        internal Dictionary<string, string> AudioFormatsExInt => AudioFormatsEx;

		bool isNvenc => isNV || isNV2 || isNVHevc;

		internal BriviRa.Quamelix.AddinFramework.Channel ChannelDefaultsInt => ChannelDefaults2;

        internal bool AudioBitratesContainsKey(int iaf) => AudioBitrates.ContainsKey(iaf);

        internal bool AudioBitratesContains(int iaf, int iabr) => AudioBitrates[iaf].Contains(iabr);

        internal void ShowError(string message) => ShowError(this, message, this.Text);

        /// <summary>
        /// Returns without waiting for the box. With checkPort443, the box is shown only when
        /// CheckPort443(true) returns true. A hidden or disabled owner falls back to
        /// Form.ActiveForm.
        /// </summary>
        internal void ShowError(Form owner, string message, string title = null, MessageBoxIcon? icon = null, bool checkPort443 = false) => this.BeginInvokeIfRequired(() =>
        {
			if (!checkPort443 || CheckPort443(true))
				ShowError((IWin32Window)(owner != null && owner.Visible && owner.Enabled ? owner : Form.ActiveForm), message, title ?? this.Text, mbi: icon);
        });

        /// <summary>
        /// Runs synchronously on the UI thread so the dialog result can be returned.
        /// </summary>
        internal DialogResult ShowError(IWin32Window owner, string message, string title, MessageBoxButtons? mbb = null, string otherButtons = null, MessageBoxIcon? mbi = null, DialogResult? closeButtonResult = null, string otherParams = null)
		{
			DialogResult dr = DialogResult.None;
			string sresult = null;
			this.InvokeIfRequired(() =>
			{
				dr = _frmMessageBox.Show(1, owner, message, title, otherParams, mbb, otherButtons, mbi, null, true, null, null, ref sresult, closeButtonResult);
			});
			return dr;
		}

		private void btnAuthorize_Click(object sender, EventArgs e)
		{
			auth.ToggleAuthorization(this);
			this.Channel.Username = auth.Username;
			refreshUIAuthorizedState();
		}

		private void refreshUIAuthorizedState()
		{
			// The account counts as authorized only when both a token and a username are present;
			// either way the channel list is fetched again.
			if (auth.HasAuthToken && !string.IsNullOrEmpty(auth.Username))
			{
				txtUsername.Text = auth.Username;
				btnAuthorize.Text = GetLocalizedText("lblDeauthorize");
			}
			else
			{
				txtUsername.Text = GetLocalizedText("lblClickAuthorize");
				btnAuthorize.Text = GetLocalizedText("btnAuthorize");
			}

			this.FetchChannels2();
		}

		protected override void SetChannelToUi()
		{
			try
			{
				this.ShowLoadingIndicator();

				bool wasSettingsValidated;
				bool shouldSaveSettings;
				auth.LoadTokenInfoAsNeeded(out wasSettingsValidated, out shouldSaveSettings, this.isAdding);

				// When adding a channel or when no token is stored, channel fetching is switched
				// off.
				if (this.isAdding || !auth.HasAuthToken)
					this.fetchChannels = false;

				try
				{
					// Makes at most two passes. Once the user has been fetched, the loop stops,
					// deauthorizing first if that user differs from the saved Username. Otherwise
					// a second pass happens only when the token validates, shouldSaveSettings is
					// true and the refresh succeeds.
					for (int i = 0; i < 2; i++)
					{
						if (auth.GetUserAsNeeded(true))
						{
							if (auth.User.name != this.Channel.Username)
							{
								auth.DeauthorizeAndSave(false);
								this.fetchChannels = false;
							}

							break;
						}

						if (!wasSettingsValidated)
							wasSettingsValidated = auth.HasAuthToken && auth.CheckToken(out shouldSaveSettings);

						if (!wasSettingsValidated || !shouldSaveSettings || !auth.RefreshAuthTokenAsNeeded(shouldSaveSettings))
						{
							this.fetchChannels = false;
							break;
						}
					}
				}
				catch (ApiException ex)
				{
					// The finally block still runs, so the UI is filled and refreshed after the
					// error is shown.
					ShowError(string.Format(GetLocalizedText("msgAPIError"), $"{Environment.NewLine}{Environment.NewLine}{ex.Message}{Environment.NewLine}{Environment.NewLine}"));
					return;
				}
				finally
				{
					base.SetChannelToUi();
					// The codec list stays usable only when it offers more than one choice.
					this.cboCodec.Enabled = this.cboCodec.Items.Count > 1;
					refreshUIAuthorizedState();
				}
			}
			finally
			{
				this.HideLoadingIndicator();
			}
		}

		public override BriviRa.Quamelix.AddinFramework.IStreamStat CreateStreamMonitor(string userName)
		{
			// Created once and cached; later calls return the same monitor whatever userName is
			// passed.
			if (monitor == null)
			{
				var hasAuthToken = auth.HasAuthToken;
				var wasSettingsValidated = false;
				var shouldSaveSettings = false;

				if (!hasAuthToken)
				{
					auth.LoadTokenInfoAsNeeded(out wasSettingsValidated, out shouldSaveSettings, false);
					hasAuthToken = auth.HasAuthToken;

					if (!hasAuthToken)
						return null;
				}

				if (hasAuthToken)
				{
					if (!wasSettingsValidated)
						wasSettingsValidated = (hasAuthToken && auth.CheckToken(out shouldSaveSettings));

					// A validated token that still needs saving (shouldSaveSettings true) does not
					// count as authorized here.
					var isAuthorized = wasSettingsValidated && !shouldSaveSettings && auth.GetUserAsNeeded(false);

					if (!isAuthorized)
						return null;

					// A user who is neither the account itself nor one of its channels clears the
					// API access token and gets no monitor.
					if (userName != auth.User.name && !auth.GetChannels().ContainsKey(userName))
					{
						Api.ClearAccessToken();
						return null;
					}
				}

				monitor = new StreamMonitor(auth, userName)
				{
					Interval = 15_000,
				};
			}

			return monitor;
		}

		protected override void Dispose(bool disposing)
		{
			if (this._oAuth != null)
			{
				auth.Dispose();
				this._oAuth = auth = null;
			}

			if (pictureBox1.Image != null)
			{
				pictureBox1.Image.Dispose();
				pictureBox1.Image = null;
			}

			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Adjusts the inherited controls, hiding and disabling several and moving them to negative
		/// coordinates. It then adds btnAuthorize to grpChannel and wires its Click handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnAuthorize = new System.Windows.Forms.Button();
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
			//grpChannelCustom
			//
			this.grpChannelCustom.Location = new System.Drawing.Point(79, 14);
			this.grpChannelCustom.Size = new System.Drawing.Size(517, 75);
			this.grpChannelCustom.Visible = false;
			//
			//txtName
			//
			this.txtName.Enabled = false;
			this.txtName.Location = new System.Drawing.Point(79, -159);
			this.txtName.Size = new System.Drawing.Size(432, 20);
			this.txtName.TabStop = false;
			this.txtName.Visible = false;
			//
			//cboFlashUserAgent2
			//
			this.cboFlashUserAgent2.Enabled = false;
			this.cboFlashUserAgent2.Location = new System.Drawing.Point(79, -52);
			this.cboFlashUserAgent2.TabStop = false;
			this.cboFlashUserAgent2.Visible = false;
			//
			//lblFlashUserAgent2
			//
			this.lblFlashUserAgent2.Enabled = false;
			this.lblFlashUserAgent2.Location = new System.Drawing.Point(5, -44);
			this.lblFlashUserAgent2.Visible = false;
			//
			//lblStreamName
			//
			this.lblStreamName.Location = new System.Drawing.Point(1, 43);
			this.lblStreamName.TabIndex = 0;
			this.lblStreamName.Text = "Stream Key:";
			//
			//lblName
			//
			this.lblName.Enabled = false;
			this.lblName.Location = new System.Drawing.Point(5, -159);
			this.lblName.Visible = false;
			//
			//lblDescription
			//
			this.lblDescription.Enabled = false;
			this.lblDescription.Location = new System.Drawing.Point(5, -136);
			this.lblDescription.Visible = false;
			//
			//txtLink
			//
			this.txtLink.Enabled = false;
			this.txtLink.Location = new System.Drawing.Point(79, -67);
			this.txtLink.Size = new System.Drawing.Size(432, 20);
			this.txtLink.TabStop = false;
			this.txtLink.Visible = false;
			//
			//txtDescription
			//
			this.txtDescription.Enabled = false;
			this.txtDescription.Location = new System.Drawing.Point(79, -136);
			this.txtDescription.Size = new System.Drawing.Size(432, 20);
			this.txtDescription.TabStop = false;
			this.txtDescription.Visible = false;
			//
			//lblLink
			//
			this.lblLink.Enabled = false;
			this.lblLink.Location = new System.Drawing.Point(5, -67);
			this.lblLink.Visible = false;
			//
			//lblRtmpUrl
			//
			this.lblRtmpUrl.Location = new System.Drawing.Point(1, 48);
			this.lblRtmpUrl.TabIndex = 3;
			this.lblRtmpUrl.Text = "Server:";
			//
			//txtStreamName
			//
			this.txtStreamName.Location = new System.Drawing.Point(75, -46);
			this.txtStreamName.PasswordChar = '*';
			this.txtStreamName.Size = new System.Drawing.Size(345, 20);
			this.txtStreamName.TabIndex = 1;
			this.txtStreamName.TabStop = false;
			//
			//txtRtmpUrl
			//
			this.txtRtmpUrl.Enabled = false;
			this.txtRtmpUrl.Location = new System.Drawing.Point(79, -51);
			this.txtRtmpUrl.Size = new System.Drawing.Size(432, 20);
			this.txtRtmpUrl.TabStop = false;
			this.txtRtmpUrl.Visible = false;
			//
			//lblIngest
			//
			this.lblIngest.Location = new System.Drawing.Point(-85, 151);
			this.lblIngest.Size = new System.Drawing.Size(77, 21);
			this.lblIngest.TabIndex = 2;
			this.lblIngest.Text = "Server:";
			//
			//cboIngest
			//
			this.cboIngest.Location = new System.Drawing.Point(-23, -60);
			this.cboIngest.MaxDropDownItems = 20;
			this.cboIngest.Size = new System.Drawing.Size(339, 21);
			this.cboIngest.TabIndex = 3;
			//
			//grpChannel
			//
			this.grpChannel.Controls.Add(this.btnAuthorize);
			this.grpChannel.Location = new System.Drawing.Point(78, 14);
			this.grpChannel.Margin = new System.Windows.Forms.Padding(4);
			this.grpChannel.Padding = new System.Windows.Forms.Padding(4);
			this.grpChannel.Size = new System.Drawing.Size(519, 71);
			this.grpChannel.Controls.SetChildIndex(this.lblLivePassword, 0);
			this.grpChannel.Controls.SetChildIndex(this.lblChannel, 0);
			this.grpChannel.Controls.SetChildIndex(this.txtPassword, 0);
			this.grpChannel.Controls.SetChildIndex(this.txtUsername, 0);
			this.grpChannel.Controls.SetChildIndex(this.lblLiveUsername, 0);
			this.grpChannel.Controls.SetChildIndex(this.lblStreamChannel, 0);
			this.grpChannel.Controls.SetChildIndex(this.cboStreamChannel, 0);
			this.grpChannel.Controls.SetChildIndex(this.lblIngest, 0);
			this.grpChannel.Controls.SetChildIndex(this.cboIngest, 0);
			this.grpChannel.Controls.SetChildIndex(this.pnlBwTest, 0);
			this.grpChannel.Controls.SetChildIndex(this.btnAuthorize, 0);
			//
			//chkRecordStream
			//
			this.chkRecordStream.Location = new System.Drawing.Point(75, 271);
			this.chkRecordStream.Margin = new System.Windows.Forms.Padding(4);
			//
			//btnCancel
			//
			this.btnCancel.Location = new System.Drawing.Point(530, 376);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
			this.btnCancel.TabIndex = 14;
			//
			//btnOK
			//
			this.btnOK.Location = new System.Drawing.Point(449, 376);
			this.btnOK.Margin = new System.Windows.Forms.Padding(4);
			this.btnOK.TabIndex = 13;
			//
			//lblStreamChannel
			//
			this.lblStreamChannel.Location = new System.Drawing.Point(5, 43);
			this.lblStreamChannel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblStreamChannel.TabIndex = 3;
			//
			//txtUsername
			//
			this.txtUsername.Enabled = false;
			this.txtUsername.Margin = new System.Windows.Forms.Padding(5);
			this.txtUsername.ReadOnly = true;
			this.txtUsername.Size = new System.Drawing.Size(350, 20);
			this.txtUsername.TabStop = false;
			//
			//lblLiveUsername
			//
			this.lblLiveUsername.Location = new System.Drawing.Point(5, 18);
			this.lblLiveUsername.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblLiveUsername.Size = new System.Drawing.Size(66, 21);
			//
			//txtPassword
			//
			this.txtPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.txtPassword.Enabled = false;
			this.txtPassword.Location = new System.Drawing.Point(71, -42);
			this.txtPassword.Margin = new System.Windows.Forms.Padding(5);
			this.txtPassword.Size = new System.Drawing.Size(74, 20);
			this.txtPassword.TabIndex = 0;
			this.txtPassword.TabStop = false;
			this.txtPassword.Visible = false;
			//
			//lblLivePassword
			//
			this.lblLivePassword.Enabled = false;
			this.lblLivePassword.Location = new System.Drawing.Point(5, -42);
			this.lblLivePassword.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblLivePassword.TabIndex = 0;
			this.lblLivePassword.Visible = false;
			//
			//cboStreamChannel
			//
			this.cboStreamChannel.Margin = new System.Windows.Forms.Padding(4);
			this.cboStreamChannel.Location = new System.Drawing.Point(71, 43);
			this.cboStreamChannel.Size = new System.Drawing.Size(350, 21);
			this.cboStreamChannel.TabIndex = 4;
			//
			//grpVideoEncoding
			//
			this.grpVideoEncoding.Location = new System.Drawing.Point(78, 91);
			this.grpVideoEncoding.Margin = new System.Windows.Forms.Padding(4);
			this.grpVideoEncoding.Padding = new System.Windows.Forms.Padding(4);
			//
			//grpAudioEncoding
			//
			this.grpAudioEncoding.Location = new System.Drawing.Point(78, 166);
			this.grpAudioEncoding.Margin = new System.Windows.Forms.Padding(4);
			this.grpAudioEncoding.Padding = new System.Windows.Forms.Padding(4);
			this.grpAudioEncoding.Size = new System.Drawing.Size(519, 48);
			//
			//pictureBox1
			//
			this.pictureBox1.Image = global::Kick.Properties.Resources.properties_icon;
			this.pictureBox1.Location = new System.Drawing.Point(3, 11);
			this.pictureBox1.Margin = new System.Windows.Forms.Padding(4);
			this.pictureBox1.Size = new System.Drawing.Size(66, 67);
			//
			//lnkSignUpHere
			//
			this.lnkSignUpHere.LinkArea = new System.Windows.Forms.LinkArea(0, 30);
			this.lnkSignUpHere.Location = new System.Drawing.Point(75, 348);
			this.lnkSignUpHere.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lnkSignUpHere.Size = new System.Drawing.Size(159, 13);
			this.lnkSignUpHere.TabIndex = 10;
			this.lnkSignUpHere.Tag = "https://signup-link.example/kick";
			this.lnkSignUpHere.Text = "No Kick account? Sign up here.";
			//
			//pnlBwTest
			//
			this.pnlBwTest.Location = new System.Drawing.Point(424, 43);
			this.pnlBwTest.TabIndex = 5;
			//
			//txtnumBitrate
			//
			this.txtnumBitrate.Margin = new System.Windows.Forms.Padding(4);
			this.txtnumBitrate.TabIndex = 3;
			//
			//cboMode
			//
			this.cboMode.Margin = new System.Windows.Forms.Padding(2);
			this.cboMode.TabIndex = 5;
			//
			//lblQMode
			//
			this.lblQMode.TabIndex = 4;
			//
			//cboAudioCodec
			//
			this.cboAudioCodec.Margin = new System.Windows.Forms.Padding(2);
			//
			//cboAudioBitrate
			//
			this.cboAudioBitrate.Margin = new System.Windows.Forms.Padding(2);
			//
			//cboAudioFormat
			//
			this.cboAudioFormat.Margin = new System.Windows.Forms.Padding(2);
			//
			//pnlMainBorder
			//
			this.pnlMainBorder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlMainBorder.Location = new System.Drawing.Point(75, 12);
			this.pnlMainBorder.Margin = new System.Windows.Forms.Padding(4);
			this.pnlMainBorder.Size = new System.Drawing.Size(525, 256);
			this.pnlMainBorder.TabIndex = 0;
			//
			//lblNVQuality
			//
			this.lblNVQuality.BackColor = System.Drawing.Color.Transparent;
			//
			//lblVStrictCBR
			//
			this.lblVStrictCBR.BackColor = System.Drawing.Color.Transparent;
			//
			//lblChannel
			//
			this.lblChannel.TabIndex = 0;
			//
			//lblVersion
			//
			this.lblVersion.Location = new System.Drawing.Point(488, 271);
			this.lblVersion.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			//
			//lblNVExtra
			//
			this.lblNVExtra.BackColor = System.Drawing.Color.Transparent;
			//
			//lblNVBuffer
			//
			this.lblNVBuffer.BackColor = System.Drawing.Color.Transparent;
			//
			//lblNVResolution
			//
			this.lblNVResolution.BackColor = System.Drawing.Color.Transparent;
			//
			//lblNVPreset
			//
			this.lblNVPreset.BackColor = System.Drawing.Color.Transparent;
			//
			//lblNVKeyint
			//
			this.lblNVKeyint.BackColor = System.Drawing.Color.Transparent;
			//
			//flpStreamDelay
			//
			this.flpStreamDelay.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.flpStreamDelay.Location = new System.Drawing.Point(72, 315);
			this.flpStreamDelay.Margin = new System.Windows.Forms.Padding(4);
			this.flpStreamDelay.Size = new System.Drawing.Size(226, 20);
			//
			//numStreamDelay
			//
			this.numStreamDelay.Maximum = new decimal(new int[] {
            1999,
            0,
            0,
            0});
			//
			//lblNVFPS
			//
			this.lblNVFPS.BackColor = System.Drawing.Color.Transparent;
			//
			//grpNetworkConnection
			//
			this.grpNetworkConnection.Location = new System.Drawing.Point(78, 217);
			this.grpNetworkConnection.Margin = new System.Windows.Forms.Padding(4);
			this.grpNetworkConnection.Padding = new System.Windows.Forms.Padding(4);
			this.grpNetworkConnection.Size = new System.Drawing.Size(519, 47);
			//
			//cboAdapter
			//
			this.cboAdapter.Margin = new System.Windows.Forms.Padding(2);
			//
			//btnDeleteChannel
			//
			this.btnDeleteChannel.Location = new System.Drawing.Point(75, 376);
			this.btnDeleteChannel.Margin = new System.Windows.Forms.Padding(2);
			this.btnDeleteChannel.TabIndex = 11;
			//
			//flpMultitrack
			//
			this.flpMultitrack.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.flpMultitrack.Location = new System.Drawing.Point(93, 294);
			this.flpMultitrack.Size = new System.Drawing.Size(319, 17);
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
			//Props
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(616, 410);
			this.Location = new System.Drawing.Point(0, 0);
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "Props";
			this.RequiresLogin = true;
			this.SignUpLinkText = "No Kick account? Sign up here.";
			this.SignUpLinkUrl = "https://signup-link.example/kick";
			this.Text = "Kick Properties";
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

		private System.Windows.Forms.Button btnAuthorize;
	}
}
