/*
 * A WinForms properties dialog for a streaming channel, built on SocialChannel1. The constructor
 * freezes drawing, builds the designer controls and creates a StreamAuth, and OnLoad unfreezes
 * drawing after applying the user-agent and login flags. RequiresLogin switches between the login
 * group, which holds the ingest list, and the custom RTMP group. On OK, the ingest choice and user
 * agent are copied into Channel, and that Channel goes to the StreamAuth before the base save
 * runs. Service profiles are loaded and stored through Host under a key built from ServiceId plus
 * the channel's username.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using QuameLix.ControlLibrary;
using BriviRa.Quamelix.AddinFramework.Properties;

namespace BriviRa.StreamingSdk
{

	public class SocialChannelProps1 : SocialChannel1
	{
		public SocialChannelProps1()
		{
			// Drawing is frozen only outside the designer, and OnLoad unfreezes it under the same
			// condition, so the two calls stay paired.
			if (!DesignMode)
				BriviRa.Quamelix.AddinFramework.DrawingControl.SuspendDrawing(Handle);
			InitializeComponent();

			_serviceName = ServiceName;

			// An image set by the designer is kept; otherwise the shared static icon is used,
			// which Dispose must not dispose.
			if (pictureBox1.Image == null)
				pictureBox1.Image = ServiceIcon;

			// In the designer no StreamAuth is made; OnBeforeValidate and btnOK_Click use
			// _streamAuth without a null check, so they rely on this having run.
			if (DesignMode)
				return;
			StreamAuth = new BriviRa.StreamingSdk.StreamAuth();
		}

		public static string ServiceName = "StreamSdk";
		/// <summary>
		/// Static initializers run in textual order, so MenuName takes ServiceName's starting
		/// value; later changes to ServiceName do not reach MenuName.
		/// </summary>
		public static string MenuName = ServiceName;
		public static Bitmap ServiceIcon = BriviRa.Quamelix.AddinFramework.Properties.Resources.Broadcaster_Logo;

		[DefaultValueAttribute(false)]
		[DescriptionAttribute("Gets/sets login requirement flag. If true, shows input boxes for Username, Password, Channel, and Ingest Location. Otherwise, shows input boxes for RTMP URL, Stream Name, Share Link, and User Agent.\r\nIf true, streaming service must provide web API for user login, channel retrieval, and ingest point enumeration.")]
		[CategoryAttribute("Channel Properties")]
		public bool RequiresLogin
		{
			get { return _requiresLogin; }
			set
			{
				_requiresLogin = value;
				// Exactly one of the two channel groups is visible at a time.
				grpChannel.Visible = _requiresLogin;
				grpChannelCustom.Visible = !_requiresLogin;
			}
		}
		private bool _requiresLogin;

		protected bool UserAgentVisible
		{
			// Reads the label of the active group; Control.Visible reads false while a parent is
			// hidden, so this follows both flags and the form's own visibility.
			get { return _requiresLogin ? lblFlashUserAgent.Visible : lblFlashUserAgent2.Visible; }
		}

		[CategoryAttribute("Channel Properties"), DescriptionAttribute("Gets/sets flag that allows selection of Flash User Agent."), DefaultValueAttribute(true)]
		public bool SelectFlashUserAgent
		{
			get { return _selectFlashUserAgent; }
			set
			{
				_selectFlashUserAgent = value;
				// Both label/combo pairs get the flag, whichever group is active.
				lblFlashUserAgent.Visible = cboFlashUserAgent.Visible = lblFlashUserAgent2.Visible = cboFlashUserAgent2.Visible = value;
				// Reapplies the login flag so the group visibility is set again after the pairs
				// change.
				RequiresLogin = _requiresLogin;
			}
		}

		[DescriptionAttribute("Gets/sets the text to show on the signup link on the Stream Properties dialog."), CategoryAttribute("Channel Properties")]
		public string SignUpLinkText
		{
			get { return lnkSignUpHere.Text; }
			set { lnkSignUpHere.Text = value; }
		}

		[DescriptionAttribute("Gets/sets the URL on where new users will signup for the service."), CategoryAttribute("Channel Properties")]
		public string SignUpLinkUrl
		{
			// The URL lives in Tag; an unset Tag reads as an empty string.
			get { return lnkSignUpHere.Tag == null ? "" : lnkSignUpHere.Tag.ToString(); }
			set
			{
				lnkSignUpHere.Tag = value;
				lnkSignUpHere.Links.Clear();
				// The link's span is the text length at this moment; with empty text it covers
				// zero characters.
				var d = lnkSignUpHere.Links.Add(0, lnkSignUpHere.Text.Length, value);
			}
		}

		[DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden), DefaultValueAttribute((string)null), Browsable(!true)]
		public override Channel Channel
		{
			get { return base.Channel; }
			set
			{
				base.Channel = value;
				// _streamAuth is null in the designer, hence the check.
				if (_streamAuth != null)
					_streamAuth.Channel = value;
			}
		}

		~SocialChannelProps1()
		{
			_oAuth = StreamAuth = null;
		}

		protected StreamAuth StreamAuth
		{
			get { return _streamAuth; }
			// One assignment gives the same object to _oAuth and _streamAuth.
			set { _oAuth = _streamAuth = value; }
		}
		private StreamAuth _streamAuth;
		#region Event Handlers
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			LinkColors = new LinkColors
			{
				ActiveLinkColor = System.Drawing.Color.SteelBlue,
				LinkColor = System.Drawing.Color.SteelBlue,
				DisabledLinkColor = System.Drawing.Color.CornflowerBlue,
				VisitedLinkColor = System.Drawing.Color.LightSteelBlue
			};

			SuspendLayout();
			// Runs the setter again so the stored flag, and through it RequiresLogin, reaches the
			// controls that InitializeComponent created, all within one layout pass.
			SelectFlashUserAgent = _selectFlashUserAgent;
			ResumeLayout();


			if (!DesignMode)
			{
				DrawingControl.ResumeDrawing(Handle);
				Refresh();
			}
		}

		protected override bool OnBeforeValidate()
		{
			_streamAuth.Channel = Channel;
			return base.OnBeforeValidate();
		}

		protected override bool OnAfterValidate()
		{
			return base.OnAfterValidate();
		}

		protected override void OnBeforeSave()
		{
			base.OnBeforeSave();
		}
		protected override void OnAfterSave()
		{
			base.OnAfterSave();
		}
		#endregion

		internal override bool ChannelIsValid()
		{
			return base.ChannelIsValid();
		}

		internal override void btnOK_Click(object sender, EventArgs e)
		{
			OnBeforeSave(false);
			if (Channel == null)
				Channel = new Channel();
			// SelectedValue is the pair's Value, as set up in FetchChannels2; with nothing
			// selected the URL becomes empty.
			Channel.PreferredRtmpUrl = this.cboIngest.SelectedValue == null ? "" : cboIngest.SelectedValue.ToString();
			// Example: RequiresLogin false, SelectFlashUserAgent true and the second combo showing
			// "FME/2.5" give "FME/2.5"; with selection off the result is empty.
			Channel.FlashUserAgent = SelectFlashUserAgent ? (RequiresLogin ? cboFlashUserAgent.Text : cboFlashUserAgent2.Text) : "";
			_streamAuth.Channel = Channel;
			base.btnOK_Click(sender, e);
			OnAfterSave(false);
		}

		internal virtual IStreamStat CreateStreamMonitor()
		{
			if (Channel != null)
				return CreateStreamMonitor(Channel.StreamChannel);
			return null;
		}

		internal override void FetchChannels()
		{
			FetchChannels2();
		}

		protected internal override void FetchChannels2()
		{
			// The flag is read before the base call, so any change that call makes to it does not
			// affect this decision.
			bool canFetchChannels = fetchChannels;
			base.FetchChannels2();
			if (!canFetchChannels)
				return;

			using (new WaitCursor())
			{
				var rtmp = OAuth.GetRtmpTargets();
				// An empty target list is bound as null, the same as no list.
				var rtmp2 = rtmp == null || rtmp.Count == 0 ? null : rtmp;

				var s = new BindingSource
				{
					DataSource = rtmp2
				};

				// The DataSource is detached before the display and value members change, then
				// rebinds with Key shown and Value used for PreferredRtmpUrl.
				cboIngest.DataSource = null;
				cboIngest.BeginUpdate();
				cboIngest.DisplayMember = "Key";
				cboIngest.ValueMember = "Value";
				cboIngest.DataSource = s;
				cboIngest.EndUpdate();
			}
		}

		protected override void ReloadProperties()
		{
			if (Channel == null)
				base.ReloadProperties();
			else
			{
				// Example: ServiceId "svc" and Username "bob" give the key "svcbob"; the save and
				// clear methods build the same key.
				string id = ServiceId + Channel.Username;
				_serviceProfiles = ServicePropertiesList.Deserialize(Host.LoadShareServiceData(id));
				_serviceProfiles.Id = id;
			}
			//if no profile exist, add
			if (_serviceProfiles.Count == 0)
				_serviceProfiles.Add(new ServiceProperties());
		}

		public override Control CreateSocialConfigurationGUI()
		{
			return CreateSocialConfigurationGUI(Channel);
		}

		public override Control CreateSocialConfigurationGUI(Channel channel)
		{
			// Only a stored value of 1 skips the intro.
			var skip = ServiceProfiles[0].GetIntegerProperty("dontShowAgain") == 1;
			if (channel != null)
				return CreateSocialConfigurationGUI(channel, skip, channel.Username);
			return base.CreateSocialConfigurationGUI();
		}

		public override Control CreateSocialConfigurationGUI(Channel channel, bool skipIntro, string userName)
		{
			// userName is not passed on.
			return CreateSocialConfigurationGUI(channel, skipIntro);
		}

		public virtual Control CreateSocialConfigurationGUI(Channel channel, bool skipIntro)
		{
			// Returns null here; a subclass supplies the real control.
			return null;
		}

		public void SaveServiceProfile()
		{
			var id = ServiceId + (Channel == null ? "" : Channel.Username);
			Host.StoreShareServiceData(id, ServiceProfiles.Serialize());
		}

		public void ClearServiceProfile()
		{
			var id = ServiceId + (Channel == null ? "" : Channel.Username);
			// Stores the serialized empty list, which overwrites the saved profiles.
			ServiceProfiles.Clear();
			Host.StoreShareServiceData(id, ServiceProfiles.Serialize());
		}

		protected override void Dispose(bool disposing)
		{
			_oAuth = StreamAuth = null;

			if (!(pictureBox1.Image == null))
			{
				// The shared static icon is left alive because other instances may still show it.
				if (pictureBox1.Image != ServiceIcon)
					pictureBox1.Image.Dispose();
				this.pictureBox1.Image = (System.Drawing.Image)null;
			}
			if ((disposing && (components != null)) == true)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SocialChannelProps1));
			this.lblIngest = new System.Windows.Forms.Label();
			this.cboIngest = new System.Windows.Forms.ComboBox();
			this.grpChannelCustom = new System.Windows.Forms.GroupBox();
			this.txtName = new QuameLix.ControlLibrary.BorderlessTextField();
			this.cboFlashUserAgent2 = new System.Windows.Forms.ComboBox();
			this.txtLink = new QuameLix.ControlLibrary.BorderlessTextField();
			this.txtDescription = new QuameLix.ControlLibrary.BorderlessTextField();
			this.txtStreamName = new QuameLix.ControlLibrary.BorderlessTextField();
			this.txtRtmpUrl = new QuameLix.ControlLibrary.BorderlessTextField();
			this.lblFlashUserAgent2 = new System.Windows.Forms.Label();
			this.lblStreamName = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblLink = new System.Windows.Forms.Label();
			this.lblRtmpUrl = new System.Windows.Forms.Label();
			this.cboFlashUserAgent = new System.Windows.Forms.ComboBox();
			this.lblFlashUserAgent = new System.Windows.Forms.Label();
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
			this.grpChannelCustom.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkRecordStream
			// 
			this.chkRecordStream.Location = new System.Drawing.Point(71, 435);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(458, 488);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(377, 488);
			// 
			// grpVideoEncoding
			// 
			this.grpVideoEncoding.Location = new System.Drawing.Point(71, 289);
			// 
			// grpAudioEncoding
			// 
			this.grpAudioEncoding.Location = new System.Drawing.Point(71, 376);
			// 
			// lnkSignUpHere
			// 
			this.lnkSignUpHere.Location = new System.Drawing.Point(72, 493);
			// 
			// cboMode
			// 
			this.cboMode.TabIndex = 6;
			// 
			// lblQMode
			// 
			this.lblQMode.TabIndex = 5;
			// 
			// pnlMainBorder
			// 
			this.pnlMainBorder.Location = new System.Drawing.Point(68, 9);
			this.pnlMainBorder.Size = new System.Drawing.Size(468, 421);
			// 
			// numMaxBitrate
			// 
			this.numMaxBitrate.TabIndex = 4;
			// 
			// flpStreamDelay
			// 
			this.flpStreamDelay.Location = new System.Drawing.Point(71, 453);
			// 
			// lblIngest
			// 
			this.lblIngest.AutoSize = true;
			this.lblIngest.Location = new System.Drawing.Point(7, 101);
			this.lblIngest.Name = "lblIngest";
			this.lblIngest.Size = new System.Drawing.Size(51, 13);
			this.lblIngest.TabIndex = 6;
			this.lblIngest.Text = "Location:";
			// 
			// cboIngest
			// 
			this.cboIngest.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cboIngest.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboIngest.FormattingEnabled = true;
			this.cboIngest.Location = new System.Drawing.Point(89, 98);
			this.cboIngest.Name = "cboIngest";
			this.cboIngest.Size = new System.Drawing.Size(511, 21);
			this.cboIngest.TabIndex = 7;
			this.grpChannel.Controls.Add(this.lblIngest);
			this.grpChannel.Controls.Add(this.cboIngest);
			this.grpChannel.Controls.Add(this.lblFlashUserAgent);
			this.grpChannel.Controls.Add(this.cboFlashUserAgent);
			// 
			// grpChannelCustom
			// 
			this.grpChannelCustom.Controls.Add(this.txtName);
			this.grpChannelCustom.Controls.Add(this.cboFlashUserAgent2);
			this.grpChannelCustom.Controls.Add(this.txtLink);
			this.grpChannelCustom.Controls.Add(this.txtDescription);
			this.grpChannelCustom.Controls.Add(this.txtStreamName);
			this.grpChannelCustom.Controls.Add(this.txtRtmpUrl);
			this.grpChannelCustom.Controls.Add(this.lblFlashUserAgent2);
			this.grpChannelCustom.Controls.Add(this.lblStreamName);
			this.grpChannelCustom.Controls.Add(this.lblName);
			this.grpChannelCustom.Controls.Add(this.lblDescription);
			this.grpChannelCustom.Controls.Add(this.lblLink);
			this.grpChannelCustom.Controls.Add(this.lblRtmpUrl);
			this.grpChannelCustom.ForeColor = System.Drawing.Color.DarkGray;
			this.grpChannelCustom.Location = new System.Drawing.Point(71, 114);
			this.grpChannelCustom.Name = "grpChannelCustom";
			this.grpChannelCustom.Size = new System.Drawing.Size(462, 169);
			this.grpChannelCustom.TabIndex = 1;
			this.grpChannelCustom.TabStop = false;
			this.grpChannelCustom.Text = " Channel ";
			// 
			// txtName
			// 
			this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtName.BackColor = System.Drawing.SystemColors.Window;
			this.txtName.Location = new System.Drawing.Point(80, 20);
			this.txtName.Name = "txtName";
			this.txtName.PasswordChar = '\0';
			this.txtName.ReadOnly = false;
			this.txtName.Size = new System.Drawing.Size(377, 20);
			this.txtName.TabIndex = 1;
			// 
			// cboFlashUserAgent2
			// 
			this.cboFlashUserAgent2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cboFlashUserAgent2.FormattingEnabled = true;
			this.cboFlashUserAgent2.Items.AddRange(new object[] {
            "QuameLix/?",
            "FME/2.5",
            "FMLE/3.0"});
			this.cboFlashUserAgent2.Location = new System.Drawing.Point(80, 135);
			this.cboFlashUserAgent2.Name = "cboFlashUserAgent2";
			this.cboFlashUserAgent2.Size = new System.Drawing.Size(270, 21);
			this.cboFlashUserAgent2.TabIndex = 11;
			// 
			// txtLink
			// 
			this.txtLink.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtLink.BackColor = System.Drawing.SystemColors.Window;
			this.txtLink.Location = new System.Drawing.Point(80, 112);
			this.txtLink.Name = "txtLink";
			this.txtLink.PasswordChar = '\0';
			this.txtLink.ReadOnly = false;
			this.txtLink.Size = new System.Drawing.Size(377, 20);
			this.txtLink.TabIndex = 9;
			// 
			// txtDescription
			// 
			this.txtDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtDescription.BackColor = System.Drawing.SystemColors.Window;
			this.txtDescription.Location = new System.Drawing.Point(80, 43);
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.PasswordChar = '\0';
			this.txtDescription.ReadOnly = false;
			this.txtDescription.Size = new System.Drawing.Size(377, 20);
			this.txtDescription.TabIndex = 3;
			// 
			// txtStreamName
			// 
			this.txtStreamName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtStreamName.BackColor = System.Drawing.SystemColors.Window;
			this.txtStreamName.Location = new System.Drawing.Point(80, 89);
			this.txtStreamName.Name = "txtStreamName";
			this.txtStreamName.PasswordChar = '\0';
			this.txtStreamName.ReadOnly = false;
			this.txtStreamName.Size = new System.Drawing.Size(377, 20);
			this.txtStreamName.TabIndex = 7;
			// 
			// txtRtmpUrl
			// 
			this.txtRtmpUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtRtmpUrl.BackColor = System.Drawing.SystemColors.Window;
			this.txtRtmpUrl.Location = new System.Drawing.Point(80, 66);
			this.txtRtmpUrl.Name = "txtRtmpUrl";
			this.txtRtmpUrl.PasswordChar = '\0';
			this.txtRtmpUrl.ReadOnly = false;
			this.txtRtmpUrl.Size = new System.Drawing.Size(377, 20);
			this.txtRtmpUrl.TabIndex = 5;
			// 
			// lblFlashUserAgent2
			// 
			this.lblFlashUserAgent2.BackColor = System.Drawing.Color.Black;
			this.lblFlashUserAgent2.ForeColor = System.Drawing.Color.White;
			this.lblFlashUserAgent2.Location = new System.Drawing.Point(5, 135);
			this.lblFlashUserAgent2.Name = "lblFlashUserAgent2";
			this.lblFlashUserAgent2.Size = new System.Drawing.Size(74, 20);
			this.lblFlashUserAgent2.TabIndex = 10;
			this.lblFlashUserAgent2.Text = "User Agent:";
			this.lblFlashUserAgent2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblStreamName
			// 
			this.lblStreamName.BackColor = System.Drawing.Color.Black;
			this.lblStreamName.ForeColor = System.Drawing.Color.White;
			this.lblStreamName.Location = new System.Drawing.Point(5, 89);
			this.lblStreamName.Name = "lblStreamName";
			this.lblStreamName.Size = new System.Drawing.Size(74, 20);
			this.lblStreamName.TabIndex = 6;
			this.lblStreamName.Text = "Stream Name:";
			this.lblStreamName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblName
			// 
			this.lblName.BackColor = System.Drawing.Color.Black;
			this.lblName.ForeColor = System.Drawing.Color.White;
			this.lblName.Location = new System.Drawing.Point(5, 20);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(74, 20);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Name:";
			this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblDescription
			// 
			this.lblDescription.BackColor = System.Drawing.Color.Black;
			this.lblDescription.ForeColor = System.Drawing.Color.White;
			this.lblDescription.Location = new System.Drawing.Point(5, 43);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(74, 20);
			this.lblDescription.TabIndex = 2;
			this.lblDescription.Text = "Description:";
			this.lblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLink
			// 
			this.lblLink.BackColor = System.Drawing.Color.Black;
			this.lblLink.ForeColor = System.Drawing.Color.White;
			this.lblLink.Location = new System.Drawing.Point(5, 112);
			this.lblLink.Name = "lblLink";
			this.lblLink.Size = new System.Drawing.Size(74, 20);
			this.lblLink.TabIndex = 8;
			this.lblLink.Text = "Share Link:";
			this.lblLink.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblRtmpUrl
			// 
			this.lblRtmpUrl.BackColor = System.Drawing.Color.Black;
			this.lblRtmpUrl.ForeColor = System.Drawing.Color.White;
			this.lblRtmpUrl.Location = new System.Drawing.Point(5, 66);
			this.lblRtmpUrl.Name = "lblRtmpUrl";
			this.lblRtmpUrl.Size = new System.Drawing.Size(74, 20);
			this.lblRtmpUrl.TabIndex = 4;
			this.lblRtmpUrl.Text = "RTMP URL:";
			this.lblRtmpUrl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cboFlashUserAgent
			// 
			this.cboFlashUserAgent.FormattingEnabled = true;
			this.cboFlashUserAgent.Items.AddRange(new object[] {
            "QuameLix/?",
            "FME/2.5",
            "FMLE/3.0"});
			this.cboFlashUserAgent.Location = new System.Drawing.Point(89, 125);
			this.cboFlashUserAgent.Name = "cboFlashUserAgent";
			this.cboFlashUserAgent.Size = new System.Drawing.Size(257, 21);
			this.cboFlashUserAgent.TabIndex = 9;
			// 
			// lblFlashUserAgent
			// 
			this.lblFlashUserAgent.AutoSize = true;
			this.lblFlashUserAgent.Location = new System.Drawing.Point(7, 128);
			this.lblFlashUserAgent.Name = "lblFlashUserAgent";
			this.lblFlashUserAgent.Size = new System.Drawing.Size(63, 13);
			this.lblFlashUserAgent.TabIndex = 8;
			this.lblFlashUserAgent.Text = "User Agent:";
			// 
			// SocialChannelProps1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(547, 524);
			this.Controls.Add(this.grpChannelCustom);
			this.Name = "SocialChannelProps1";
			this.Text = "SocialChannelProps";
			this.Controls.SetChildIndex(this.pnlMainBorder, 0);
			this.Controls.SetChildIndex(this.lblVersion, 0);
			this.Controls.SetChildIndex(this.flpStreamDelay, 0);
			this.Controls.SetChildIndex(this.grpNetworkConnection, 0);
			this.Controls.SetChildIndex(this.pictureBox1, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.chkRecordStream, 0);
			this.Controls.SetChildIndex(this.grpAudioEncoding, 0);
			this.Controls.SetChildIndex(this.lnkSignUpHere, 0);
			this.Controls.SetChildIndex(this.grpVideoEncoding, 0);
			this.Controls.SetChildIndex(this.grpChannelCustom, 0);
			this.Controls.SetChildIndex(this.grpChannel, 0);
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
			this.grpChannelCustom.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		protected System.Windows.Forms.Label lblIngest;
		protected System.Windows.Forms.ComboBox cboIngest;
		protected System.Windows.Forms.GroupBox grpChannelCustom;
		protected System.Windows.Forms.ComboBox cboFlashUserAgent2;
		protected System.Windows.Forms.Label lblFlashUserAgent2;
		protected System.Windows.Forms.Label lblStreamName;
		protected System.Windows.Forms.Label lblName;
		protected BorderlessTextField txtName;
		protected System.Windows.Forms.Label lblDescription;
		protected BorderlessTextField txtLink;
		protected BorderlessTextField txtDescription;
		protected System.Windows.Forms.Label lblLink;
		protected System.Windows.Forms.Label lblRtmpUrl;
		protected BorderlessTextField txtStreamName;
		protected BorderlessTextField txtRtmpUrl;
		/// <summary>
		/// Starts true to match the DefaultValue(true) on SelectFlashUserAgent.
		/// </summary>
		private bool _selectFlashUserAgent = true;
		protected System.Windows.Forms.ComboBox cboFlashUserAgent;
		protected System.Windows.Forms.Label lblFlashUserAgent;
		
		private System.ComponentModel.IContainer components;
	}
}
