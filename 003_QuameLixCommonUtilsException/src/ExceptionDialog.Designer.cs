namespace QuameLix.CommonUtils.Exception
{
    partial class ExceptionDialog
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
            this.picIcon = new System.Windows.Forms.PictureBox();
            this.lblErrorHeading = new System.Windows.Forms.Label();
            this.ErrorBox = new System.Windows.Forms.TextBox();
            this.lblScopeHeading = new System.Windows.Forms.Label();
            this.ScopeBox = new System.Windows.Forms.TextBox();
            this.lblActionHeading = new System.Windows.Forms.Label();
            this.ActionBox = new System.Windows.Forms.TextBox();
            this.btnMore = new System.Windows.Forms.Button();
            this.btn1 = new System.Windows.Forms.Button();
            this.btn2 = new System.Windows.Forms.Button();
            this.btn3 = new System.Windows.Forms.Button();
            this.txtMore = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
            this.SuspendLayout();
            //
            // picIcon
            //
            this.picIcon.Location = new System.Drawing.Point(12, 12);
            this.picIcon.Name = "picIcon";
            this.picIcon.Size = new System.Drawing.Size(32, 32);
            this.picIcon.TabStop = false;
            //
            // lblErrorHeading
            //
            this.lblErrorHeading.AutoSize = true;
            this.lblErrorHeading.Font = new System.Drawing.Font(System.Drawing.SystemFonts.MessageBoxFont, System.Drawing.FontStyle.Bold);
            this.lblErrorHeading.Location = new System.Drawing.Point(56, 12);
            this.lblErrorHeading.Name = "lblErrorHeading";
            this.lblErrorHeading.Text = "What happened";
            //
            // ErrorBox
            //
            this.ErrorBox.BackColor = System.Drawing.SystemColors.Control;
            this.ErrorBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ErrorBox.Location = new System.Drawing.Point(56, 32);
            this.ErrorBox.Multiline = true;
            this.ErrorBox.Name = "ErrorBox";
            this.ErrorBox.ReadOnly = true;
            this.ErrorBox.Size = new System.Drawing.Size(452, 48);
            this.ErrorBox.TabStop = false;
            //
            // lblScopeHeading
            //
            this.lblScopeHeading.AutoSize = true;
            this.lblScopeHeading.Font = new System.Drawing.Font(System.Drawing.SystemFonts.MessageBoxFont, System.Drawing.FontStyle.Bold);
            this.lblScopeHeading.Location = new System.Drawing.Point(56, 86);
            this.lblScopeHeading.Name = "lblScopeHeading";
            this.lblScopeHeading.Text = "How this will affect you";
            //
            // ScopeBox
            //
            this.ScopeBox.BackColor = System.Drawing.SystemColors.Control;
            this.ScopeBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ScopeBox.Location = new System.Drawing.Point(56, 106);
            this.ScopeBox.Multiline = true;
            this.ScopeBox.Name = "ScopeBox";
            this.ScopeBox.ReadOnly = true;
            this.ScopeBox.Size = new System.Drawing.Size(452, 48);
            this.ScopeBox.TabStop = false;
            //
            // lblActionHeading
            //
            this.lblActionHeading.AutoSize = true;
            this.lblActionHeading.Font = new System.Drawing.Font(System.Drawing.SystemFonts.MessageBoxFont, System.Drawing.FontStyle.Bold);
            this.lblActionHeading.Location = new System.Drawing.Point(56, 160);
            this.lblActionHeading.Name = "lblActionHeading";
            this.lblActionHeading.Text = "What you can do about it";
            //
            // ActionBox
            //
            this.ActionBox.BackColor = System.Drawing.SystemColors.Control;
            this.ActionBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ActionBox.Location = new System.Drawing.Point(56, 180);
            this.ActionBox.Multiline = true;
            this.ActionBox.Name = "ActionBox";
            this.ActionBox.ReadOnly = true;
            this.ActionBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.ActionBox.Size = new System.Drawing.Size(452, 96);
            this.ActionBox.TabStop = false;
            //
            // btnMore
            //
            this.btnMore.Location = new System.Drawing.Point(12, 290);
            this.btnMore.Name = "btnMore";
            this.btnMore.Size = new System.Drawing.Size(100, 25);
            this.btnMore.TabIndex = 3;
            this.btnMore.Text = "More details";
            this.btnMore.Click += new System.EventHandler(this.btnMore_Click);
            //
            // btn1
            //
            this.btn1.Location = new System.Drawing.Point(265, 290);
            this.btn1.Name = "btn1";
            this.btn1.Size = new System.Drawing.Size(77, 25);
            this.btn1.TabIndex = 0;
            //
            // btn2
            //
            this.btn2.Location = new System.Drawing.Point(348, 290);
            this.btn2.Name = "btn2";
            this.btn2.Size = new System.Drawing.Size(77, 25);
            this.btn2.TabIndex = 1;
            //
            // btn3
            //
            this.btn3.Location = new System.Drawing.Point(431, 290);
            this.btn3.Name = "btn3";
            this.btn3.Size = new System.Drawing.Size(77, 25);
            this.btn3.TabIndex = 2;
            //
            // txtMore
            //
            this.txtMore.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8.25F);
            this.txtMore.Location = new System.Drawing.Point(12, 327);
            this.txtMore.Multiline = true;
            this.txtMore.Name = "txtMore";
            this.txtMore.ReadOnly = true;
            this.txtMore.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtMore.Size = new System.Drawing.Size(496, 220);
            this.txtMore.TabIndex = 4;
            this.txtMore.Visible = false;
            this.txtMore.WordWrap = false;
            //
            // ExceptionDialog
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(520, 327);
            this.Controls.Add(this.picIcon);
            this.Controls.Add(this.lblErrorHeading);
            this.Controls.Add(this.ErrorBox);
            this.Controls.Add(this.lblScopeHeading);
            this.Controls.Add(this.ScopeBox);
            this.Controls.Add(this.lblActionHeading);
            this.Controls.Add(this.ActionBox);
            this.Controls.Add(this.btnMore);
            this.Controls.Add(this.btn1);
            this.Controls.Add(this.btn2);
            this.Controls.Add(this.btn3);
            this.Controls.Add(this.txtMore);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExceptionDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "{0} Error";
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox picIcon;
        private System.Windows.Forms.Label lblErrorHeading;
        internal System.Windows.Forms.TextBox ErrorBox;
        private System.Windows.Forms.Label lblScopeHeading;
        internal System.Windows.Forms.TextBox ScopeBox;
        private System.Windows.Forms.Label lblActionHeading;
        internal System.Windows.Forms.TextBox ActionBox;
        private System.Windows.Forms.Button btnMore;
        private System.Windows.Forms.Button btn1;
        private System.Windows.Forms.Button btn2;
        private System.Windows.Forms.Button btn3;
        internal System.Windows.Forms.TextBox txtMore;
    }
}
