/*
 * Borderless, taskbar-less form that hosts a cBalloonTip for the encoding-settings popup. The
 * parameterised constructor sets ParentProps before giving the control its data and page content.
 * This order matters because the control reads ParentProps through its Parent when the page
 * finishes loading. The form's client size follows the control through the Resize handler.
 * Navigation notices from the control are re-raised as BeforeNavigation. Closing marks the control
 * so it stops handling page calls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QuameLix.ControlLibrary;
using BriviRa.Quamelix.AddinFramework;
using System.Security.Cryptography;
using FacebookLive.ApiBase;
using CommonUtils = QuameLix.CommonUtils;
using Localizer = QuameLix.Localization.Localize.Localizer;
using BriviRa.Quamelix.AddinFramework.Classes;

namespace FacebookLive
{
    public class fBalloontip : Form
    {
        private System.ComponentModel.IContainer components;
        protected internal cBalloonTip cBalloonTip;

        internal event EventHandler BeforeNavigation;
        public FacebookLiveProps ParentProps { get; internal set; }

        public fBalloontip() : base()
        {
            this.InitializeComponent();
            if (this.DesignMode)
            {
                return;
            }
        }

        public fBalloontip(string serviceDesc, string curResJson, bool is720plusCapable, decimal curFpsJson, FacebookLiveProps parent) : this()
        {
            // Set before the page loads, because cBalloonTip.OnLoadEnd reaches the host through
            // this property.
            ParentProps = parent;
            this.cBalloonTip.BeforeNavigation = BeforeNavigationHandler;
            // Passes the adjusted resolution list, which the control later turns into the
            // resolutions JSON.
            this.cBalloonTip.Init(serviceDesc, curResJson, this.ParentProps.ResList_Adjusted, is720plusCapable, curFpsJson);

            var asm = this.GetType().Assembly;
            var asmtime = System.IO.File.GetLastWriteTimeUtc(asm.Location);
            var content = CefControl.GetResourceFileContent(asm, "encoding_settings_balloon.html", true);

            // The loaded resource content is assigned as the control's Url.
            this.cBalloonTip.Url = content;
            cBalloonTip.Show();

        }

        /// <summary>
        /// Raises BeforeNavigation to any subscribers, then always returns true.
        /// </summary>
        private bool BeforeNavigationHandler(string arg)
        {
            BeforeNavigation?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Makes the form's client area match the control, so the form follows size changes from
        /// dialog-resized.
        /// </summary>
        private void cBalloonTip_Resize(object sender, EventArgs e)
        {
            var w = cBalloonTip.Width;
            var h = cBalloonTip.Height;
            this.ClientSize = new Size(w, h);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // The control is marked as closing only when no handler cancelled the close.
            if (!e.Cancel)
            {
                cBalloonTip.IsClosingFromJs = true;
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Detaches the control's handlers before disposal so no resize or navigation callback
            // reaches a disposed form.
            this.cBalloonTip.Resize -= cBalloonTip_Resize;
            this.cBalloonTip.BeforeNavigation = null;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Starts the control and form at 208 x 89 with the control at the origin. It routes page
        /// calls through "js_to_c" and wires the resize handler that keeps both sizes in step.
        /// </summary>
        private void InitializeComponent()
        {
            this.cBalloonTip = new cBalloonTip();
            this.SuspendLayout();
            this.cBalloonTip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(61)))), ((int)(((byte)(61)))));
            this.cBalloonTip.ExternalFunctions = "js_to_c";
            this.cBalloonTip.Location = new System.Drawing.Point(0, 0);
            this.cBalloonTip.Name = "cBalloonTip";
            this.cBalloonTip.ResourceName = null;
            this.cBalloonTip.Size = new System.Drawing.Size(208, 89);
            this.cBalloonTip.TabIndex = 0;
            this.cBalloonTip.Url = null;
            this.cBalloonTip.Resize += new EventHandler(cBalloonTip_Resize);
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
    }
}
