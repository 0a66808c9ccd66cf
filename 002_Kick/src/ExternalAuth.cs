/*
 * Runs a browser sign-in: DoAuthProc opens the auth URL in the external browser with a local
 * callback port encoded in its state, then shows a modal dialog while it waits. The lazily created
 * handler listens on that port and calls preExternalAuthHandler when the browser returns. That
 * callback stops the listener, restores and focuses the main window, records the result of
 * ProcessAuthResult and cancels the dialog, which unblocks DoAuthProc to read the outcome and
 * clean up.
 */
using BriviRa.Quamelix.AddinFramework;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.Classes;

namespace Kick
{
    internal partial class ExternalAuth : IDisposable
    {
        /// <summary>
        /// Captured from the auth window form on the first DoAuthProc call and kept for later runs;
        /// the callback uses it to restore and bring that window forward.
        /// </summary>
        private IntPtr mainHandle;
        private Auth oauthInst;
        private ExternalAuthHandler externalAuthHandler;
        private ExternalAuthHandler ExternalAuthHandler
        {
            get
            {
                // Created once and wired to preExternalAuthHandler so the listener's callback
                // reaches this instance.
                if (externalAuthHandler == null)
                {
                    externalAuthHandler = new ExternalAuthHandler();
                    externalAuthHandler.OnAuthPostHandler = preExternalAuthHandler;
                }
                return externalAuthHandler;
            }
        }
        private bool authComplete = false;
        private const string serviceName = "kick";

        /// <summary>
        /// Runs when the browser calls back; setting the dialog's DialogResult closes the modal
        /// dialog, which lets ShowDialog in DoAuthProc return with authComplete already set.
        /// </summary>
        private void preExternalAuthHandler(string param, string content)
        {
            ExternalAuthHandler.StopPortListener();

            if (mainHandle != IntPtr.Zero)
            {
                var mainHandleStr = mainHandle.ToInt64().ToString(NumberFormatInfo.InvariantInfo);
                ScriptPluginDllHelper.Instance.CallXjsDllMethod("QuameLix.Window.SetState", new List<string> { mainHandleStr });
                ScriptPluginDllHelper.Instance.CallXjsDllMethod("QuameLix.Window.SetForegroundWindow", new List<string> { mainHandleStr });
            }

            authComplete = oauthInst.ProcessAuthResult(content);

            if (cefExternalAuth != null)
            {
                cefExternalAuth.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Returns false, with nothing opened, when no listener port could be started; true means
        /// the flow ran, and the out authComplete tells whether sign-in succeeded.
        /// </summary>
        public bool DoAuthProc(Auth oauthInst, Form authWindowForm, IAddinHost host, string authUrl, out bool authComplete)
        {
            authComplete = false;
            this.authComplete = false;
            this.oauthInst = oauthInst;

            if (mainHandle == IntPtr.Zero)
            {
                mainHandle = authWindowForm.Handle;
            }

            // Stops any listener left from an earlier attempt before opening a new port.
            ExternalAuthHandler.StopPortListener(false);

            string port;
            // For a port of 51234 the state carries the Base64 form of the text {"cbport":51234}.
            if (!string.IsNullOrEmpty(port = ExternalAuthHandler.StartPortListener(serviceName, null, StaticClass.UseExternalBrowserForAuth2)))
            {
                // The state param is a base64-encoded JSON object carrying "cbport", the port opened on localhost
                // which the browser calls back so that the returned query strings can be received.
                authUrl = QuameLix.CommonUtils.Utils.AddQueryStrings(authUrl, true, true, $"state={Convert.ToBase64String(Encoding.UTF8.GetBytes($"{{\"cbport\":{port}}}"))}");

                BriviRa.Quamelix.AddinFramework.Utils.OpenLinkInBrowser(authUrl);
                this.cefExternalAuth = new CefForm();
                cefExternalAuth.FormBorderStyle = FormBorderStyle.FixedDialog;
                // We need the external auth form to have the same title as our auth window form.
                cefExternalAuth.Text = authWindowForm.Text;
                this.cefExternalAuth.SetInitSize(null, null, 694, 464, null, null);
                this.cefExternalAuth.StartPosition = FormStartPosition.CenterParent;
                this.cefExternalAuth.MakeSimpleInstance("externalBrowserLoginLoader.html", serviceName);
                // This blocks until the callback closes the dialog or the user dismisses it. In
                // the second case, authComplete stays false.
                this.cefExternalAuth.ShowDialog(authWindowForm);
                authComplete = this.authComplete;
                // The dialog is disposed and the listener stopped on every return path after
                // ShowDialog, whether the callback or the user closed it.
                this.cefExternalAuth.Dispose();
                this.cefExternalAuth = null;
                ExternalAuthHandler.StopPortListener();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Closes the handler only if it was ever created.
        /// </summary>
        public void Dispose()
        {
            if (externalAuthHandler != null)
            {
                externalAuthHandler.Close();
            }
        }
    }
}
