namespace DailyMotion
{
    partial class DeleteVideos
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.videos = new System.Windows.Forms.ListBox();
            this.btnDeleteSelected = new System.Windows.Forms.Button();
            this.lblProgress = new System.Windows.Forms.Label();
            this.btnStopDeleting = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // videos
            // 
            this.videos.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.videos.FormattingEnabled = true;
            this.videos.ItemHeight = 16;
            this.videos.Location = new System.Drawing.Point(8, 6);
            this.videos.Name = "videos";
            this.videos.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.videos.Size = new System.Drawing.Size(542, 292);
            this.videos.TabIndex = 0;
            // 
            // btnDeleteSelected
            // 
            this.btnDeleteSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDeleteSelected.Location = new System.Drawing.Point(424, 312);
            this.btnDeleteSelected.Name = "btnDeleteSelected";
            this.btnDeleteSelected.Size = new System.Drawing.Size(125, 32);
            this.btnDeleteSelected.TabIndex = 1;
            this.btnDeleteSelected.Text = "Delete selected";
            this.btnDeleteSelected.UseVisualStyleBackColor = true;
            this.btnDeleteSelected.Click += new System.EventHandler(this.btnDeleteSelected_Click);
            // 
            // lblProgress
            // 
            this.lblProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblProgress.AutoSize = true;
            this.lblProgress.Location = new System.Drawing.Point(8, 316);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(0, 17);
            this.lblProgress.TabIndex = 2;
            // 
            // btnStopDeleting
            // 
            this.btnStopDeleting.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStopDeleting.Location = new System.Drawing.Point(424, 312);
            this.btnStopDeleting.Name = "btnStopDeleting";
            this.btnStopDeleting.Size = new System.Drawing.Size(125, 32);
            this.btnStopDeleting.TabIndex = 3;
            this.btnStopDeleting.Text = "Stop deleting";
            this.btnStopDeleting.UseVisualStyleBackColor = true;
            this.btnStopDeleting.Visible = false;
            this.btnStopDeleting.Click += new System.EventHandler(this.btnStopDeleting_Click);
            // 
            // DeleteVideos
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(558, 348);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.btnDeleteSelected);
            this.Controls.Add(this.videos);
            this.Controls.Add(this.btnStopDeleting);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeleteVideos";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DeleteVideos";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListBox videos;
        private System.Windows.Forms.Button btnDeleteSelected;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.Button btnStopDeleting;
    }
}
