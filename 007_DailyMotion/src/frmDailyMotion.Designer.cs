using System;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework.Properties;

namespace DailyMotion
{
    partial class frmDailyMotion
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Label lblLiveVideoCategories;
        private Label lblLiveVideoChannels;
        private ComboBox cboCategory;
        private Label lblTitle;
        private QuameLix.ControlLibrary.BorderlessTextField txtTitle;
        protected Panel pnlAuthorize;
        protected Label lblAuthorize;
        private Label lblServer;
        private QuameLix.ControlLibrary.ComboBoxPing cboIngestWithPing;
        private Button btnSetupWizard;
        private Button btnDeleteVideos;
        private CheckBox chkAutoRecord;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtTitle = new QuameLix.ControlLibrary.BorderlessTextField();
            this.lblTitle = new System.Windows.Forms.Label();
            this.pnlAuthorize = new System.Windows.Forms.Panel();
            this.lblAuthorize = new System.Windows.Forms.Label();
            this.lblLiveVideoCategories = new System.Windows.Forms.Label();
            this.lblLiveVideoChannels = new System.Windows.Forms.Label();
            this.cboCategory = new System.Windows.Forms.ComboBox();
            this.lblServer = new System.Windows.Forms.Label();
            this.cboIngestWithPing = new QuameLix.ControlLibrary.ComboBoxPing();
            this.btnSetupWizard = new System.Windows.Forms.Button();
            this.btnDeleteVideos = new System.Windows.Forms.Button();
            this.chkAutoRecord = new System.Windows.Forms.CheckBox();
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
            this.pnlAuthorize.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpChannelCustom
            // 
            this.grpChannelCustom.Margin = new System.Windows.Forms.Padding(4);
            this.grpChannelCustom.Padding = new System.Windows.Forms.Padding(4);
            this.grpChannelCustom.Size = new System.Drawing.Size(601, 151);
            this.grpChannelCustom.Location = new System.Drawing.Point(71, 12);
            // 
            // txtName
            // 
            this.txtName.Margin = new System.Windows.Forms.Padding(5);
            this.txtName.Size = new System.Drawing.Size(523, 20);
            // 
            // cboFlashUserAgent2
            // 
            this.cboFlashUserAgent2.Margin = new System.Windows.Forms.Padding(2);
            // 
            // txtLink
            // 
            this.txtLink.Margin = new System.Windows.Forms.Padding(5);
            this.txtLink.Size = new System.Drawing.Size(523, 20);
            // 
            // txtDescription
            // 
            this.txtDescription.Margin = new System.Windows.Forms.Padding(5);
            this.txtDescription.Size = new System.Drawing.Size(523, 20);
            // 
            // txtStreamName
            // 
            this.txtStreamName.Margin = new System.Windows.Forms.Padding(5);
            this.txtStreamName.Size = new System.Drawing.Size(368, 20);
            // 
            // txtRtmpUrl
            // 
            this.txtRtmpUrl.Margin = new System.Windows.Forms.Padding(5);
            this.txtRtmpUrl.Size = new System.Drawing.Size(523, 20);
            // 
            // lblIngest
            // 
            this.lblIngest.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblIngest.Visible = false;
            this.lblIngest.Location = new System.Drawing.Point(7, -18);
            // 
            // cboIngest
            // 
            this.cboIngest.Margin = new System.Windows.Forms.Padding(4);
            this.cboIngest.Size = new System.Drawing.Size(350, 21);
            this.cboIngest.Location = new System.Drawing.Point(71, 134);
            // 
            // grpChannel
            // 
            this.grpChannel.Margin = new System.Windows.Forms.Padding(5);
            this.grpChannel.Padding = new System.Windows.Forms.Padding(5);
            this.grpChannel.Controls.Add(this.chkAutoRecord);
            this.grpChannel.Controls.Add(this.lblServer);
            this.grpChannel.Controls.Add(this.cboIngestWithPing);
            this.grpChannel.Controls.Add(this.cboCategory);
            this.grpChannel.Controls.Add(this.pnlAuthorize);
            this.grpChannel.Controls.Add(this.lblLiveVideoCategories);
            this.grpChannel.Controls.Add(this.lblLiveVideoChannels);
            this.grpChannel.Controls.Add(this.lblTitle);
            this.grpChannel.Controls.Add(this.txtTitle);
            this.grpChannel.Size = new System.Drawing.Size(519, 160);
            this.grpChannel.Controls.SetChildIndex(this.txtTitle, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblTitle, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveVideoChannels, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveVideoCategories, 0);
            this.grpChannel.Controls.SetChildIndex(this.pnlAuthorize, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboCategory, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboIngestWithPing, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblServer, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtPassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLivePassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.pnlBwTest, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.chkAutoRecord, 0);
            // 
            // chkRecordStream
            // 
            this.chkRecordStream.Margin = new System.Windows.Forms.Padding(5);
            this.chkRecordStream.Location = new System.Drawing.Point(71, 363);
            // 
            // btnCancel
            // 
            this.btnCancel.Margin = new System.Windows.Forms.Padding(5);
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Location = new System.Drawing.Point(517, 453);
            // 
            // btnOK
            // 
            this.btnOK.Margin = new System.Windows.Forms.Padding(5);
            this.btnOK.TabIndex = 12;
            this.btnOK.Location = new System.Drawing.Point(436, 453);
            // 
            // lblStreamChannel
            // 
            this.lblStreamChannel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStreamChannel.Text = "";
            this.lblStreamChannel.Size = new System.Drawing.Size(88, 26);
            this.lblStreamChannel.TabIndex = 3;
            this.lblStreamChannel.Visible = false;
            this.lblStreamChannel.Location = new System.Drawing.Point(0, 0);
            // 
            // txtUsername
            // 
            this.txtUsername.Margin = new System.Windows.Forms.Padding(5);
            this.txtUsername.ReadOnly = true;
            this.txtUsername.Enabled = false;
            this.txtUsername.Size = new System.Drawing.Size(350, 21);
            // 
            // lblLiveUsername
            // 
            this.lblLiveUsername.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLiveUsername.Size = new System.Drawing.Size(66, 21);
            // 
            // txtPassword
            // 
            this.txtPassword.Margin = new System.Windows.Forms.Padding(5);
            this.txtPassword.Visible = false;
            this.txtPassword.Location = new System.Drawing.Point(89, 192);
            this.txtPassword.Size = new System.Drawing.Size(561, 20);
            // 
            // lblLivePassword
            // 
            this.lblLivePassword.Location = new System.Drawing.Point(7, 195);
            this.lblLivePassword.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLivePassword.Visible = false;
            // 
            // cboStreamChannel
            // 
            this.cboStreamChannel.Margin = new System.Windows.Forms.Padding(5);
            this.cboStreamChannel.Size = new System.Drawing.Size(444, 21);
            this.cboStreamChannel.Location = new System.Drawing.Point(71, 43);
            this.cboStreamChannel.SelectedIndexChanged += new System.EventHandler(this.cboStreamChannel_SelectedIndexChanged);
            // 
            // grpVideoEncoding
            // 
            this.grpVideoEncoding.Margin = new System.Windows.Forms.Padding(5);
            this.grpVideoEncoding.Padding = new System.Windows.Forms.Padding(5);
            this.grpVideoEncoding.Location = new System.Drawing.Point(71, 178);
            // 
            // grpAudioEncoding
            // 
            this.grpAudioEncoding.Margin = new System.Windows.Forms.Padding(5);
            this.grpAudioEncoding.Padding = new System.Windows.Forms.Padding(5);
            this.grpAudioEncoding.Location = new System.Drawing.Point(71, 259);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::DailyMotion.Properties.Resources.logo;
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBox1.Size = new System.Drawing.Size(62, 62);
            this.pictureBox1.Location = new System.Drawing.Point(3, 11);
            // 
            // lnkSignUpHere
            // 
            this.lnkSignUpHere.LinkArea = new System.Windows.Forms.LinkArea(0, 37);
            this.lnkSignUpHere.Location = new System.Drawing.Point(71, 428);
            this.lnkSignUpHere.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lnkSignUpHere.Size = new System.Drawing.Size(192, 13);
            this.lnkSignUpHere.Tag = "https://xspl.it/lwpg2f";
            this.lnkSignUpHere.Text = "No Dailymotion account? Sign up here.";
            // 
            // pnlBwTest
            // 
            this.pnlBwTest.Size = new System.Drawing.Size(90, 21);
            this.pnlBwTest.Location = new System.Drawing.Point(424, 134);
            this.pnlBwTest.TabIndex = 6;
            // 
            // lblTestBW
            // 
            this.lblTestBW.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTestBW.Size = new System.Drawing.Size(90, 21);
            // 
            // txtnumBitrate
            // 
            this.txtnumBitrate.Margin = new System.Windows.Forms.Padding(4);
            // 
            // cboMode
            // 
            this.cboMode.Margin = new System.Windows.Forms.Padding(2);
            // 
            // cboAudioCodec
            // 
            this.cboAudioCodec.Margin = new System.Windows.Forms.Padding(2);
            // 
            // cboAudioBitrate
            // 
            this.cboAudioBitrate.Margin = new System.Windows.Forms.Padding(2);
            // 
            // cboAudioFormat
            // 
            this.cboAudioFormat.Margin = new System.Windows.Forms.Padding(2);
            // 
            // pnlMainBorder
            // 
            this.pnlMainBorder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.pnlMainBorder.Margin = new System.Windows.Forms.Padding(5);
            this.pnlMainBorder.Size = new System.Drawing.Size(525, 347);
            // 
            // numMaxBitrate
            // 
            this.numMaxBitrate.Margin = new System.Windows.Forms.Padding(5);
            // 
            // lblVersion
            // 
            this.lblVersion.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblVersion.Location = new System.Drawing.Point(474, 363);
            // 
            // numMaxBitrate2
            // 
            this.numMaxBitrate2.Margin = new System.Windows.Forms.Padding(5);
            // 
            // flpStreamDelay
            // 
            this.flpStreamDelay.Location = new System.Drawing.Point(68, 403);
            this.flpStreamDelay.Margin = new System.Windows.Forms.Padding(5);
            // 
            // grpNetworkConnection
            // 
            this.grpNetworkConnection.Location = new System.Drawing.Point(71, 309);
            this.grpNetworkConnection.Margin = new System.Windows.Forms.Padding(5);
            this.grpNetworkConnection.Padding = new System.Windows.Forms.Padding(5);
            // 
            // cboAdapter
            // 
            this.cboAdapter.Margin = new System.Windows.Forms.Padding(2);
            // 
            // btnDeleteChannel
            // 
            this.btnDeleteChannel.Margin = new System.Windows.Forms.Padding(2);
            this.btnDeleteChannel.Location = new System.Drawing.Point(70, 453);
            // 
            // flpMultitrack
            // 
            this.flpMultitrack.Location = new System.Drawing.Point(89, 384);
            // 
            // txtTitle
            // 
            this.txtTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTitle.BackColor = System.Drawing.SystemColors.Window;
            this.txtTitle.Location = new System.Drawing.Point(71, 111);
            this.txtTitle.Margin = new System.Windows.Forms.Padding(4);
            this.txtTitle.Name = "txtTitle";
            this.txtTitle.PasswordChar = '\0';
            this.txtTitle.ReadOnly = false;
            this.txtTitle.Size = new System.Drawing.Size(444, 20);
            this.txtTitle.TabIndex = 6;
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = System.Drawing.Color.Black;
            this.lblTitle.ForeColor = System.Drawing.Color.White;
            this.lblTitle.Location = new System.Drawing.Point(5, 111);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(66, 21);
            this.lblTitle.TabIndex = 3;
            this.lblTitle.Text = "Title:";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlAuthorize
            // 
            this.pnlAuthorize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlAuthorize.BackColor = System.Drawing.Color.Transparent;
            this.pnlAuthorize.Controls.Add(this.lblAuthorize);
            this.pnlAuthorize.Location = new System.Drawing.Point(424, 19);
            this.pnlAuthorize.Margin = new System.Windows.Forms.Padding(0);
            this.pnlAuthorize.Name = "pnlAuthorize";
            this.pnlAuthorize.Size = new System.Drawing.Size(91, 21);
            this.pnlAuthorize.TabIndex = 49;
            // 
            // lblAuthorize
            // 
            this.lblAuthorize.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblAuthorize.ForeColor = System.Drawing.Color.White;
            this.lblAuthorize.Location = new System.Drawing.Point(0, 0);
            this.lblAuthorize.Name = "lblAuthorize";
            this.lblAuthorize.Size = new System.Drawing.Size(91, 21);
            this.lblAuthorize.TabIndex = 0;
            this.lblAuthorize.Text = "Authorize";
            this.lblAuthorize.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblLiveVideoCategories
            // 
            this.lblLiveVideoCategories.BackColor = System.Drawing.Color.Black;
            this.lblLiveVideoCategories.ForeColor = System.Drawing.Color.White;
            this.lblLiveVideoCategories.Location = new System.Drawing.Point(5, 87);
            this.lblLiveVideoCategories.Name = "lblLiveVideoCategories";
            this.lblLiveVideoCategories.Size = new System.Drawing.Size(100, 21);
            this.lblLiveVideoCategories.TabIndex = 3;
            this.lblLiveVideoCategories.Text = "Category:";
            this.lblLiveVideoCategories.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblLiveVideoChannels
            // 
            this.lblLiveVideoChannels.BackColor = System.Drawing.Color.Black;
            this.lblLiveVideoChannels.ForeColor = System.Drawing.Color.White;
            this.lblLiveVideoChannels.Location = new System.Drawing.Point(5, 43);
            this.lblLiveVideoChannels.Name = "lblLiveVideoChannels";
            this.lblLiveVideoChannels.Size = new System.Drawing.Size(100, 21);
            this.lblLiveVideoChannels.TabIndex = 2;
            this.lblLiveVideoChannels.Text = "Live Video:";
            this.lblLiveVideoChannels.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboCategory
            // 
            this.cboCategory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cboCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCategory.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboCategory.Location = new System.Drawing.Point(71, 87);
            this.cboCategory.Name = "cboCategory";
            this.cboCategory.Size = new System.Drawing.Size(444, 21);
            this.cboCategory.TabIndex = 4;
            // 
            // lblServer
            // 
            this.lblServer.BackColor = System.Drawing.Color.Black;
            this.lblServer.ForeColor = System.Drawing.Color.White;
            this.lblServer.Location = new System.Drawing.Point(5, 134);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(66, 21);
            this.lblServer.TabIndex = 50;
            this.lblServer.Text = "Server:";
            this.lblServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboIngestWithPing
            // 
            this.cboIngestWithPing.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cboIngestWithPing.AutoAdjustItemHeight = false;
            this.cboIngestWithPing.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cboIngestWithPing.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboIngestWithPing.FormattingEnabled = true;
            this.cboIngestWithPing.Location = new System.Drawing.Point(71, 134);
            this.cboIngestWithPing.Name = "cboIngestWithPing";
            this.cboIngestWithPing.PingInterval = ((ushort)(300));
            this.cboIngestWithPing.PingMaxSamples = ((ushort)(300));
            this.cboIngestWithPing.PingTimeout = ((ushort)(350));
            this.cboIngestWithPing.SelectedValue = "";
            this.cboIngestWithPing.SeparatorColor = System.Drawing.Color.Black;
            this.cboIngestWithPing.SeparatorMargin = 1;
            this.cboIngestWithPing.SeparatorStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            this.cboIngestWithPing.SeparatorWidth = 1;
            this.cboIngestWithPing.Size = new System.Drawing.Size(350, 21);
            this.cboIngestWithPing.TabIndex = 32;
            this.cboIngestWithPing.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBoxPing1_KeyPress);
            // 
            // btnSetupWizard
            // 
            this.btnSetupWizard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSetupWizard.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnSetupWizard.ForeColor = System.Drawing.Color.White;
            this.btnSetupWizard.Location = new System.Drawing.Point(332, 453);
            this.btnSetupWizard.Name = "btnSetupWizard";
            this.btnSetupWizard.Size = new System.Drawing.Size(95, 23);
            this.btnSetupWizard.TabIndex = 11;
            this.btnSetupWizard.Text = "Setup wizard...";
            this.btnSetupWizard.UseVisualStyleBackColor = false;
            this.btnSetupWizard.Click += new System.EventHandler(this.btnSetupWizard_Click);
            // 
            // btnDeleteVideos
            // 
            this.btnDeleteVideos.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDeleteVideos.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnDeleteVideos.ForeColor = System.Drawing.Color.White;
            this.btnDeleteVideos.Location = new System.Drawing.Point(231, 453);
            this.btnDeleteVideos.Name = "btnDeleteVideos";
            this.btnDeleteVideos.Size = new System.Drawing.Size(95, 23);
            this.btnDeleteVideos.TabIndex = 10;
            this.btnDeleteVideos.Text = "Delete Videos";
            this.btnDeleteVideos.UseVisualStyleBackColor = false;
            this.btnDeleteVideos.Click += new System.EventHandler(this.btnDeleteVideos_Click);
            // 
            // chkAutoRecord
            // 
            this.chkAutoRecord.AutoSize = true;
            this.chkAutoRecord.Location = new System.Drawing.Point(71, 67);
            this.chkAutoRecord.Name = "chkAutoRecord";
            this.chkAutoRecord.Size = new System.Drawing.Size(261, 17);
            this.chkAutoRecord.TabIndex = 6;
            this.chkAutoRecord.Text = "Automatically record this live stream in Dailymotion";
            this.chkAutoRecord.UseVisualStyleBackColor = true;
            // 
            // frmDailyMotion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 487);
            this.Controls.Add(this.btnSetupWizard);
            this.Controls.Add(this.btnDeleteVideos);
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "frmDailyMotion";
            this.RequiresLogin = true;
            this.SelectFlashUserAgent = false;
            this.SignUpLinkText = "No Dailymotion account? Sign up here.";
            this.SignUpLinkUrl = "https://xspl.it/lwpg2f";
            this.Text = "Dailymotion Properties";
            this.Controls.SetChildIndex(this.flpMultitrack, 0);
            this.Controls.SetChildIndex(this.btnDeleteChannel, 0);
            this.Controls.SetChildIndex(this.pnlMainBorder, 0);
            this.Controls.SetChildIndex(this.grpNetworkConnection, 0);
            this.Controls.SetChildIndex(this.flpStreamDelay, 0);
            this.Controls.SetChildIndex(this.lblVersion, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.chkRecordStream, 0);
            this.Controls.SetChildIndex(this.grpAudioEncoding, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.grpVideoEncoding, 0);
            this.Controls.SetChildIndex(this.lnkSignUpHere, 0);
            this.Controls.SetChildIndex(this.grpChannelCustom, 0);
            this.Controls.SetChildIndex(this.grpChannel, 0);
            this.Controls.SetChildIndex(this.btnDeleteVideos, 0);
            this.Controls.SetChildIndex(this.btnSetupWizard, 0);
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
            this.pnlAuthorize.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
