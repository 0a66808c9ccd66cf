/*
 * Builds a stream properties dialog on top of a framework form. It shows one of two channel
 * layouts: the inherited login group with an ingest location list, or a custom group with RTMP
 * URL, stream name, share link and user agent fields. A StreamAuth instance is kept in
 * `_streamAuth` and `_oAuth` and is handed the current Channel before validation and on OK.
 * Drawing is suspended in the constructor and resumed only at the end of OnLoad, after the layout
 * has been applied. FetchChannels2 fills the ingest list, and btnOK_Click copies the selected
 * ingest value and user agent into the Channel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;


namespace BriviRa.StreamingSdk
{
    public class ChannelPropsForm1 : BriviRa.Quamelix.AddinFramework.ChannelPropsForm1
    {
        #region Fields

        public static string ServiceName = "StreamSdk";
        public static string MenuName = ServiceName;
        /// <summary>
        /// One icon instance is shared by every form of this class, so Dispose skips disposing it
        /// when the picture box still holds it.
        /// </summary>
        public static Bitmap ServiceIcon = BriviRa.Quamelix.AddinFramework.Properties.Resources.broadcaster_signed_in.ToBitmap();


        /// <summary>
        /// Chooses the layout: true shows grpChannel, false shows grpChannelCustom.
        /// </summary>
        protected bool _requiresLogin = false;
        private bool   _selectFlashUserAgent = true;
        private StreamAuth _streamAuth;

        #endregion


        public ChannelPropsForm1()
        {
            // Matched by DrawingControl.ResumeDrawing at the end of OnLoad, so the layout changes
            // made in between are not painted one by one.
            if (!DesignMode) DrawingControl.SuspendDrawing(this.Handle);
            InitializeComponent();
            _serviceName = ServiceName;
            // An image already set in InitializeComponent is kept; the shared icon is only a
            // fallback.
            if (pictureBox1.Image == null)
                pictureBox1.Image = ServiceIcon;
            // In design mode, neither the paint handler nor a StreamAuth is created, so
            // `_streamAuth` stays null there.
            if (DesignMode) return;
            grpChannelCustom.Paint += PaintBorderlessGroupBox;
            // Assigned through the property so that `_oAuth` and `_streamAuth` refer to the same
            // object.
            StreamAuth = new StreamAuth();
        }


        #region Properties

        [Browsable(false)]
        public override Guid ServiceId
        {
            get { return _serviceId; }
        }
        /// <summary>
        /// Virtual so that a subclass can return its own fixed id; each get builds an equal Guid
        /// from the same constant text.
        /// </summary>
        [Browsable(false)]
        public virtual Guid _serviceId
        {
            get { return new Guid("a9c5b493-db43-42ed-a514-b069e02c9bf2"); }
        }


        [Category("Channel Properties")]
        [Description("Gets/sets login requirement flag. If true, shows input boxes for Username, Password, Channel, and Ingest Location. Otherwise, shows input boxes for RTMP URL, Stream Name, Share Link, and User Agent.\r\n" +
                     "If true, streaming service must provide web API for user login, channel retrieval, and ingest point enumeration.")]
        [DefaultValue(false)]
        public bool RequiresLogin
        { get { return _requiresLogin; } set {
            _requiresLogin = value;
            grpChannel.Visible = _requiresLogin;
            grpChannelCustom.Visible = !_requiresLogin;
            // A subclass that overrides this to return true still gets the visibility switch, but
            // it must position the groups itself.
            if (SkipRepositionForRequiresLoginProperty) return;
            if(_requiresLogin == true)
            {
                // Places video encoding 6 px below the login group.
                grpVideoEncoding.Top = grpChannel.Top + grpChannel.Height + 6;
            }
            else
            {
                // The custom group takes the login group's slot. For example, with a top of 136
                // and the custom group's designer height of 167, video encoding lands at 136 + 167
                // + 6 = 309.
                grpChannelCustom.Top = grpChannel.Top;
                grpVideoEncoding.Top = grpChannelCustom.Top + grpChannelCustom.Height + 6;
            }
        } }


        [Browsable(false)]
        protected internal virtual bool SkipRepositionForRequiresLoginProperty
        { get; private set; }


        /// <summary>
        /// Reports the label from whichever layout is currently active.
        /// </summary>
        protected bool UserAgentVisible
        { get { return _requiresLogin ? lblFlashUserAgent.Visible : lblFlashUserAgent2.Visible; } }



        [Category("Channel Properties")]
        [Description("Gets/sets flag that allows selection of Flash User Agent.")]
        [DefaultValue(true)]
        public bool SelectFlashUserAgent
        {
            get { return _selectFlashUserAgent; } set // show/hide useragent fields if true/false
            {
                _selectFlashUserAgent = value;
                lblFlashUserAgent.Visible = cboFlashUserAgent.Visible = lblFlashUserAgent2.Visible = cboFlashUserAgent2.Visible = value;
                // Reapplies the layout, because showing or hiding the user agent rows goes through
                // the same repositioning path.
                RequiresLogin = _requiresLogin;
            } 
        }


        [Category("Channel Properties")]
        [Description("Gets/sets the text to show on the signup link on the Stream Properties dialog.")]
        public string SignUpLinkText
        { get { return lnkSignUpHere.Text; } set { lnkSignUpHere.Text = value; } }


        [Category("Channel Properties")]
        [Description("Gets/sets the URL on where new users will signup for the service.")]
        public string SignUpLinkUrl
        { get { return lnkSignUpHere.Tag != null ? lnkSignUpHere.Tag.ToString() : ""; } set {
            // Set SignUpLinkText first: the single link range is computed from the text length at
            // this moment and covers the whole text.
            lnkSignUpHere.Tag = value;
            lnkSignUpHere.Links.Clear();
            lnkSignUpHere.Links.Add(0, lnkSignUpHere.Text.Length, value);
        } }


        [Browsable(false)]
        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Channel Channel
        {
            get { return base.Channel; }
            set
            {
                base.Channel = value;
                // The null check covers design mode and disposal, where no StreamAuth exists.
                if (_streamAuth != null) _streamAuth.Channel = value;
            }
        }

        #endregion


        ~ChannelPropsForm1()
        {
            // Drops both references to the shared auth object.
            _oAuth = StreamAuth = null;
        }

        

        #region Components


        protected StreamAuth StreamAuth
        {
            get { return _streamAuth; }
            set { _oAuth = _streamAuth = value; }
        }

        #endregion


        #region Methods


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LinkColors = new LinkColors() {
                ActiveLinkColor = Color.SteelBlue, LinkColor = Color.SteelBlue,
                DisabledLinkColor = Color.CornflowerBlue, VisitedLinkColor = Color.LightSteelBlue
            };
            this.SuspendLayout();
            // Re-running the setter after base.OnLoad applies visibility and positions for the
            // final property values.
            SelectFlashUserAgent = _selectFlashUserAgent;
            this.ResumeLayout();
            if(!DesignMode) DrawingControl.ResumeDrawing(this.Handle);
        }

        protected override bool OnBeforeValidate()
        {
            // Refreshes the auth object's channel so that base validation sees the current
            // Channel.
            _streamAuth.Channel = Channel;
            return base.OnBeforeValidate();
        }

        protected override bool OnAfterValidate()
        {
            return base.OnAfterValidate();
        }

         

        internal override bool ChannelIsValid()
        {
            return base.ChannelIsValid();
        }

        

        internal override void btnOK_Click(object sender, EventArgs e)
        {
            OnBeforeSave(false);
            // A new Channel is assigned through the property, which also passes it to
            // `_streamAuth`.
            if(Channel == null) Channel = new Channel();
            // Stores the Value member of the selected ingest entry, or "" when nothing is selected
            // or the list is empty.
            Channel.PreferredRtmpUrl = cboIngest.SelectedValue != null ? cboIngest.SelectedValue.ToString() : "";
            // Reads the combo of the active layout; when user agent selection is off, "" is
            // stored.
            Channel.FlashUserAgent = SelectFlashUserAgent ? (RequiresLogin ? cboFlashUserAgent.Text : cboFlashUserAgent2.Text) : "";
            // Needed when Channel already existed, since only the setter path syncs it.
            _streamAuth.Channel = Channel;
            base.btnOK_Click(sender, e);
            OnAfterSave(false);
        }

        internal virtual IStreamStat CreateStreamMonitor()
        {
            // Returns null when there is no Channel; otherwise it delegates to the overload with
            // the channel's StreamChannel.
            if(Channel != null)
                return CreateStreamMonitor(Channel.StreamChannel);
            else
                return null;
        }

        internal override void FetchChannels()
        {
            FetchChannels2();
        }

        protected internal override void FetchChannels2()
        {
            // The flag is read before base.FetchChannels2 runs, so the decision uses its value
            // from before that call.
            var shouldFetchChannels = fetchChannels;
            base.FetchChannels2();
            if (shouldFetchChannels == false)
                return;
            using (var c = new WaitCursor())
            {
                var ingestPoints = OAuth.GetRtmpTargets();
                var bsRtmpTargets = new BindingSource() {
                    DataSource = ingestPoints != null && ingestPoints.Count > 0 ? ingestPoints : null
                };
                // The old source is cleared before DisplayMember and ValueMember change; the Key
                // of each entry is shown and its Value is what btnOK_Click saves.
                cboIngest.DataSource = null;
                cboIngest.BeginUpdate();
                cboIngest.DisplayMember = "Key";
                cboIngest.ValueMember = "Value";
                cboIngest.DataSource = bsRtmpTargets;
                cboIngest.EndUpdate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            _oAuth = StreamAuth = null;
            // The image is detached so the picture box no longer holds it; the shared service icon is not disposed.
            if (pictureBox1.Image != null)
            {
                if (pictureBox1.Image != ServiceIcon) pictureBox1.Image.Dispose();
                pictureBox1.Image = null;
            }
            // Removes the handler added in the constructor; removing a handler that was never
            // attached has no effect.
            grpChannelCustom.Paint -= PaintBorderlessGroupBox;
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }


        #endregion


        #region Designer Optimized Code

        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.ComboBox cboFlashUserAgent;
        protected System.Windows.Forms.Label lblFlashUserAgent;
        protected System.Windows.Forms.GroupBox grpChannelCustom;
        protected QuameLix.ControlLibrary.BorderlessTextField txtName;
        /// <summary>
        /// This copy lives in grpChannelCustom and is read when RequiresLogin is false.
        /// </summary>
        protected System.Windows.Forms.ComboBox cboFlashUserAgent2;
        protected System.Windows.Forms.Label lblFlashUserAgent2;
        protected System.Windows.Forms.Label lblStreamName;
        protected System.Windows.Forms.Label lblName;
        protected System.Windows.Forms.Label lblDescription;
        protected QuameLix.ControlLibrary.BorderlessTextField txtLink;
        protected QuameLix.ControlLibrary.BorderlessTextField txtDescription;
        protected System.Windows.Forms.Label lblLink;
        protected System.Windows.Forms.Label lblRtmpUrl;
        protected QuameLix.ControlLibrary.BorderlessTextField txtStreamName;
        protected QuameLix.ControlLibrary.BorderlessTextField txtRtmpUrl;
        protected System.Windows.Forms.Label lblChannelCustom;
        protected System.Windows.Forms.Label lblIngest;
        protected System.Windows.Forms.ComboBox cboIngest;


        /// <summary>
        /// Runs from the constructor before `_serviceName` and the icon are set. It adds the ingest
        /// controls to the inherited grpChannel and adds grpChannelCustom to the form.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelPropsForm1));
            this.cboFlashUserAgent = new System.Windows.Forms.ComboBox();
            this.lblFlashUserAgent = new System.Windows.Forms.Label();
            this.grpChannelCustom = new System.Windows.Forms.GroupBox();
            this.lblChannelCustom = new System.Windows.Forms.Label();
            this.txtName = new QuameLix.ControlLibrary.BorderlessTextField();
            this.cboFlashUserAgent2 = new System.Windows.Forms.ComboBox();
            this.lblFlashUserAgent2 = new System.Windows.Forms.Label();
            this.lblStreamName = new System.Windows.Forms.Label();
            this.lblName = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.txtLink = new QuameLix.ControlLibrary.BorderlessTextField();
            this.txtDescription = new QuameLix.ControlLibrary.BorderlessTextField();
            this.lblLink = new System.Windows.Forms.Label();
            this.lblRtmpUrl = new System.Windows.Forms.Label();
            this.txtStreamName = new QuameLix.ControlLibrary.BorderlessTextField();
            this.txtRtmpUrl = new QuameLix.ControlLibrary.BorderlessTextField();
            this.lblIngest = new System.Windows.Forms.Label();
            this.cboIngest = new System.Windows.Forms.ComboBox();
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
            // grpChannel
            // 
            this.grpChannel.Controls.Add(this.cboIngest);
            this.grpChannel.Controls.Add(this.lblIngest);
            this.grpChannel.Size = new System.Drawing.Size(462, 117);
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
            // 
            // chkRecordStream
            // 
            this.chkRecordStream.Location = new System.Drawing.Point(68, 498);
            this.chkRecordStream.TabIndex = 5;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(519, 561);
            this.btnCancel.TabIndex = 10;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(438, 561);
            this.btnOK.TabIndex = 9;
            // 
            // cboStreamChannel
            // 
            this.cboStreamChannel.Size = new System.Drawing.Size(387, 21);
            // 
            // grpVideoEncoding
            // 
            this.grpVideoEncoding.Location = new System.Drawing.Point(71, 309);
            this.grpVideoEncoding.TabIndex = 2;
            // 
            // grpAudioEncoding
            // 
            this.grpAudioEncoding.Location = new System.Drawing.Point(71, 396);
            this.grpAudioEncoding.TabIndex = 3;
            // 
            // lnkSignUpHere
            // 
            this.lnkSignUpHere.LinkArea = new System.Windows.Forms.LinkArea(0, 25);
            this.lnkSignUpHere.Location = new System.Drawing.Point(70, 566);
            this.lnkSignUpHere.TabIndex = 8;
            // 
            // pnlBwTest
            // 
            this.pnlBwTest.Location = new System.Drawing.Point(367, 90);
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
            this.pnlMainBorder.Size = new System.Drawing.Size(468, 439);
            // 
            // numMaxBitrate
            // 
            this.numMaxBitrate.TabIndex = 4;
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(479, 502);
            // 
            // flpStreamDelay
            // 
            this.flpStreamDelay.Location = new System.Drawing.Point(65, 532);
            this.flpStreamDelay.TabIndex = 7;
            // 
            // grpNetworkConnection
            // 
            this.grpNetworkConnection.Location = new System.Drawing.Point(71, 446);
            this.grpNetworkConnection.TabIndex = 4;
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
            // grpChannelCustom
            // 
            this.grpChannelCustom.Controls.Add(this.lblChannelCustom);
            this.grpChannelCustom.Controls.Add(this.txtName);
            this.grpChannelCustom.Controls.Add(this.cboFlashUserAgent2);
            this.grpChannelCustom.Controls.Add(this.lblFlashUserAgent2);
            this.grpChannelCustom.Controls.Add(this.lblStreamName);
            this.grpChannelCustom.Controls.Add(this.lblName);
            this.grpChannelCustom.Controls.Add(this.lblDescription);
            this.grpChannelCustom.Controls.Add(this.txtLink);
            this.grpChannelCustom.Controls.Add(this.txtDescription);
            this.grpChannelCustom.Controls.Add(this.lblLink);
            this.grpChannelCustom.Controls.Add(this.lblRtmpUrl);
            this.grpChannelCustom.Controls.Add(this.txtStreamName);
            this.grpChannelCustom.Controls.Add(this.txtRtmpUrl);
            this.grpChannelCustom.ForeColor = System.Drawing.Color.DarkGray;
            this.grpChannelCustom.Location = new System.Drawing.Point(71, 136);
            this.grpChannelCustom.Name = "grpChannelCustom";
            this.grpChannelCustom.Size = new System.Drawing.Size(462, 167);
            this.grpChannelCustom.TabIndex = 1;
            this.grpChannelCustom.TabStop = false;
            this.grpChannelCustom.Text = " Channel ";
            // 
            // lblChannelCustom
            // 
            this.lblChannelCustom.AutoSize = true;
            this.lblChannelCustom.Location = new System.Drawing.Point(5, 2);
            this.lblChannelCustom.Name = "lblChannelCustom";
            this.lblChannelCustom.Size = new System.Drawing.Size(46, 13);
            this.lblChannelCustom.TabIndex = 49;
            this.lblChannelCustom.Text = "Channel";
            // 
            // txtName
            // 
            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName.BackColor = System.Drawing.SystemColors.Window;
            this.txtName.Location = new System.Drawing.Point(79, 20);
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
            this.cboFlashUserAgent2.Location = new System.Drawing.Point(79, 135);
            this.cboFlashUserAgent2.Name = "cboFlashUserAgent2";
            this.cboFlashUserAgent2.Size = new System.Drawing.Size(283, 21);
            this.cboFlashUserAgent2.TabIndex = 11;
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
            // txtLink
            // 
            this.txtLink.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLink.BackColor = System.Drawing.SystemColors.Window;
            this.txtLink.Location = new System.Drawing.Point(79, 112);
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
            this.txtDescription.Location = new System.Drawing.Point(79, 43);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.PasswordChar = '\0';
            this.txtDescription.ReadOnly = false;
            this.txtDescription.Size = new System.Drawing.Size(377, 20);
            this.txtDescription.TabIndex = 3;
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
            // txtStreamName
            // 
            this.txtStreamName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStreamName.BackColor = System.Drawing.SystemColors.Window;
            this.txtStreamName.Location = new System.Drawing.Point(79, 89);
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
            this.txtRtmpUrl.Location = new System.Drawing.Point(79, 66);
            this.txtRtmpUrl.Name = "txtRtmpUrl";
            this.txtRtmpUrl.PasswordChar = '\0';
            this.txtRtmpUrl.ReadOnly = false;
            this.txtRtmpUrl.Size = new System.Drawing.Size(377, 20);
            this.txtRtmpUrl.TabIndex = 5;
            // 
            // lblIngest
            // 
            this.lblIngest.BackColor = System.Drawing.Color.Black;
            this.lblIngest.ForeColor = System.Drawing.Color.White;
            this.lblIngest.Location = new System.Drawing.Point(5, 89);
            this.lblIngest.Name = "lblIngest";
            this.lblIngest.Size = new System.Drawing.Size(66, 21);
            this.lblIngest.TabIndex = 6;
            this.lblIngest.Text = "Location:";
            this.lblIngest.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboIngest
            // 
            this.cboIngest.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboIngest.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboIngest.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboIngest.FormattingEnabled = true;
            this.cboIngest.Location = new System.Drawing.Point(71, 90);
            this.cboIngest.Name = "cboIngest";
            this.cboIngest.Size = new System.Drawing.Size(293, 21);
            this.cboIngest.TabIndex = 7;
            // 
            // ChannelPropsForm1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(606, 601);
            this.Controls.Add(this.grpChannelCustom);
            this.Name = "ChannelPropsForm1";
            this.Text = "StreamProperties";
            this.Controls.SetChildIndex(this.pnlMainBorder, 0);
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
            this.grpChannelCustom.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion
   }
}
