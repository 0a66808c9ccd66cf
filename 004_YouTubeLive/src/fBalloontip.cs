/*
 * A borderless form outside the taskbar hosts a cBalloonTip control that shows encoding settings
 * from the assembly's encoding_settings_balloon.html resource. The form keeps its size matched to
 * the control, and unhooks the control's Resize handler on dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QuameLix.Localization;

namespace YouTubeLive
{
	public class fBalloontip : Form
	{
		private System.ComponentModel.IContainer components;
		
		public frmYouTubeLive ParentProps {
			get; internal set;
		}
		
		public fBalloontip()
		{
			InitializeComponent();
		}
		public fBalloontip(String serviceDesc, String curResJson, int curAudioRate,
		                   bool is720plusCapable, decimal mixerFps, decimal closestFps,
		                   frmYouTubeLive parent)
		{
			ParentProps = parent;
			InitializeComponent();
			// The control is created in InitializeComponent, so Init, Url and Show must come after
			// that call.
			this.cBalloonTip.Init(serviceDesc, curResJson, curAudioRate, is720plusCapable, mixerFps, closestFps);
			Assembly asm = this.GetType().Assembly;
			DateTime lastUpdateDate = System.IO.File.GetLastWriteTimeUtc(asm.Location);
			String urlBalloontip = QuameLix.ControlLibrary.CefControl.GetResourceFileContent(asm, "encoding_settings_balloon.html", true);
			this.cBalloonTip.Url = urlBalloontip;
			this.cBalloonTip.Show();
		}
		
		private void cBalloonTip_Resize(object sender, EventArgs e)
		{
			int resWidth = this.cBalloonTip.Width;
			int resHeight = this.cBalloonTip.Height;
			// The form has no border, so setting its client area to the control's size keeps the
			// balloon fitted exactly.
			this.ClientSize = new Size(resWidth, resHeight);
		}
		
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (!e.Cancel) {
				// The flag is set only when no handler has cancelled the close.
				this.cBalloonTip.IsClosingFromJs = true;
			}
			base.OnFormClosing(e);
		}
		
		protected override void Dispose(bool disposing)
		{
			this.cBalloonTip.Resize -= new System.EventHandler(this.cBalloonTip_Resize);
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		void InitializeComponent()
		{
			this.cBalloonTip = new YouTubeLive.cBalloonTip();
			this.SuspendLayout();
			//
			// cBalloonTip
			//
			this.cBalloonTip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(61)))), ((int)(((byte)(61)))));
			this.cBalloonTip.ExternalFunctions = "js_to_c";
			this.cBalloonTip.Location = new System.Drawing.Point(0, 0);
			this.cBalloonTip.Name = "cBalloonTip";
			this.cBalloonTip.ResourceName = null;
			this.cBalloonTip.Size = new System.Drawing.Size(208, 89);
			this.cBalloonTip.TabIndex = 0;
			this.cBalloonTip.Url = null;
			this.cBalloonTip.Resize += new System.EventHandler(this.cBalloonTip_Resize);
			//
			// fBalloontip
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(208, 89);
			this.Controls.Add(this.cBalloonTip);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "fBalloontip";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "fBalloontip";
			this.TransparencyKey = System.Drawing.SystemColors.Control;
			this.ResumeLayout(false);
		}
		
		protected internal cBalloonTip cBalloonTip;
	}
}
