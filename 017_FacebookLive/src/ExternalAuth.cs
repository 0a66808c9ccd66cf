/*
 * Runs an OAuth login in the system browser and waits in a modal CEF dialog for the result.
 * DoAuthProc starts a local port listener and encodes its port into the auth URL's state
 * parameter. It then opens the URL externally and blocks in ShowDialog. When the listener receives
 * the post-back, preExternalAuthHandler stops it, brings the main window forward and gives the
 * content to FacebookLiveAuth.ProcessAuthResult. It then closes the dialog so DoAuthProc can
 * return the outcome. Dispose closes the handler if one was created.
 */
using FacebookLive.ApiBase;
using BriviRa.Quamelix.AddinFramework;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using QuameLix.CommonUtils;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.Classes;

namespace FacebookLive
{
    class ExternalAuth : IDisposable
    {
        IntPtr mainHandle;
        private CefForm cefExternalAuth;
        private FacebookLiveAuth oauthInst;
        Action<System.Net.WebException> webExceptionHandler;

        ExternalAuthHandler externalAuthHandler;
        bool authComplete;

        /// <summary>
        /// Created lazily on first access and wired to preExternalAuthHandler once, so later
        /// accesses reuse the same listener object.
        /// </summary>
        ExternalAuthHandler ExternalAuthHandler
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

        /// <summary>
        /// Relies on DoAuthProc having stored oauthInst beforehand; the listener is stopped first
        /// so no second post-back is handled.
        /// </summary>
        void preExternalAuthHandler(string param, string content)
        {
            ExternalAuthHandler.StopPortListener();
            if (mainHandle != IntPtr.Zero)
            {
                // The window handle is passed to the script helper as an invariant decimal string.
                var h = mainHandle.ToInt64().ToString(NumberFormatInfo.InvariantInfo);
                ScriptPluginDllHelper.Instance.CallXjsDllMethod("QuameLix.Window.SetState", new List<string> { h });
                ScriptPluginDllHelper.Instance.CallXjsDllMethod("QuameLix.Window.SetForegroundWindow", new List<string> { h });
            }

            authComplete = oauthInst.ProcessAuthResult(content);
            if (cefExternalAuth != null)
            {
                // Setting DialogResult on the modal form closes it, which makes ShowDialog in
                // DoAuthProc return.
                cefExternalAuth.DialogResult = DialogResult.Cancel;
            }
        }

        public bool DoAuthProc(FacebookLiveAuth oauthInst, Form authWindowForm, IAddinHost host, string authUrl,out bool authComplete)
        {
            authComplete = false;
            this.authComplete = false;
            this.oauthInst = oauthInst;

            // The handle is captured only on the first call, so later calls keep the first form's
            // handle.
            if (mainHandle == IntPtr.Zero)
            {
                mainHandle = authWindowForm.Handle;
            }
            // Clears any listener left from an earlier attempt before a new port is requested.
            ExternalAuthHandler.StopPortListener(false);
            string cbPort;
            // A null or empty port means no listener started; the method then returns false
            // without opening the browser.
            if (!string.IsNullOrEmpty(cbPort = ExternalAuthHandler.StartPortListener("facebook", null, StaticClass.UseExternalBrowserForAuth2)))
            {
                // For port 5000 the state JSON is {"cbport":5000}, which is sent base64-encoded as
                // "eyJjYnBvcnQiOjUwMDB9".
                authUrl = QuameLix.CommonUtils.Utils.AddQueryStrings(authUrl, true, true, $"state={Convert.ToBase64String(Encoding.UTF8.GetBytes($"{{\"cbport\":{cbPort}}}"))}");
                BriviRa.Quamelix.AddinFramework.Utils.OpenLinkInBrowser(authUrl);

                cefExternalAuth = new CefForm();
                cefExternalAuth.FormBorderStyle = FormBorderStyle.FixedDialog;
                cefExternalAuth.Text = authWindowForm.Text;
                cefExternalAuth.SetInitSize(null, null, 694, 464, null, null);
                cefExternalAuth.StartPosition = FormStartPosition.CenterParent;

                cefExternalAuth.MakeSimpleInstance("externalBrowserLoginLoader.html", "Facebook");
                cefExternalAuth.ShowDialog(authWindowForm);

                // Copies the flag set by the callback while the dialog was open; it stays false if
                // the user closed the dialog first.
                authComplete = this.authComplete;

                cefExternalAuth.Dispose();
                cefExternalAuth = null;
                // Stops the listener again for the case where the dialog closed without a
                // post-back.
                ExternalAuthHandler.StopPortListener();
                return true;
            }
            return false;
        }
        public void Dispose()
        {
            if(externalAuthHandler != null)
            {
                externalAuthHandler.Close();
            }
        }
    }
}
