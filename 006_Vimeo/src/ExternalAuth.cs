using BriviRa.Quamelix.AddinFramework;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.Classes;

namespace Vimeo
{
    /// <summary>
    /// Runs the sign-in in the external browser: a localhost listener receives the callback with the
    /// code while a waiting dialog blocks the settings dialog.
    /// </summary>
    internal class ExternalAuth : IDisposable
    {
        private IntPtr mainHandle;
        private Auth oauthInst;
        private CefForm cefExternalAuth;
        private ExternalAuthHandler externalAuthHandler;
        private ExternalAuthHandler ExternalAuthHandler
        {
            get
            {
                if (externalAuthHandler == null)
                {
                    externalAuthHandler = new ExternalAuthHandler();
                    externalAuthHandler.OnAuthPostHandler = preExternalAuthHandler;
                }
                return externalAuthHandler;
            }
        }
        private bool authComplete = false;
        private const string serviceName = "vimeo";

        private void preExternalAuthHandler(string param, string content)
        {
            // Only one callback is handled per sign-in.
            ExternalAuthHandler.StopPortListener();

            // The user was last in the browser: the host window is restored and brought forward.
            if (mainHandle != IntPtr.Zero)
            {
                var mainHandleStr = mainHandle.ToInt64().ToString(NumberFormatInfo.InvariantInfo);
                ScriptPluginDllHelper.Instance.CallXjsDllMethod("QuameLix.Window.SetState", new List<string> { mainHandleStr });
                ScriptPluginDllHelper.Instance.CallXjsDllMethod("QuameLix.Window.SetForegroundWindow", new List<string> { mainHandleStr });
            }

            // Exchanges the code for the token and reads the user.
            authComplete = oauthInst.ProcessAuthResult(content);

            // Closing the waiting dialog lets DoAuthProc go on.
            if (cefExternalAuth != null)
                cefExternalAuth.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Opens the authorize page with the callback port in its state and waits for the callback;
        /// cancelled is true unless the sign-in completed. False when no listener could be started.
        /// </summary>
        public bool DoAuthProc(Auth oauthInst, Props props, out bool cancelled)
        {
            cancelled = true;
            authComplete = false;
            this.oauthInst = oauthInst;

            if (mainHandle == IntPtr.Zero)
                mainHandle = props.Handle;

            ExternalAuthHandler.StopPortListener(false);

            string port;
            if (string.IsNullOrEmpty(port = ExternalAuthHandler.StartPortListener(serviceName, null, StaticClass.UseExternalBrowserForAuth2)))
                return false;

            // The state is the base64 of {"cbport":PORT}, which the product's callback page reads to
            // hand the code on to this listener.
            string state = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{{\"cbport\":{port}}}"));
            BriviRa.Quamelix.AddinFramework.Utils.OpenLinkInBrowser(Api.GetOauthUrl(state));

            cefExternalAuth = new CefForm();
            cefExternalAuth.FormBorderStyle = FormBorderStyle.FixedDialog;
            cefExternalAuth.Text = props.Text;
            cefExternalAuth.SetInitSize(null, null, 694, 464, null, null);
            cefExternalAuth.StartPosition = FormStartPosition.CenterParent;
            cefExternalAuth.MakeSimpleInstance("externalBrowserLoginLoader.html", serviceName);
            // Until the callback closes it or the user does.
            cefExternalAuth.ShowDialog(props);
            cancelled = !authComplete;
            cefExternalAuth.Dispose();
            cefExternalAuth = null;
            ExternalAuthHandler.StopPortListener();
            return true;
        }

        public void Dispose()
        {
            if (externalAuthHandler != null)
                externalAuthHandler.Close();
        }
    }
}
