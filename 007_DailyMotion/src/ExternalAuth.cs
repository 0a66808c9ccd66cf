/*
 * Runs a sign-in through the user's external browser. DoAuthProc starts a local port listener,
 * puts the port into the auth URL's state parameter, opens the URL, and blocks on a modal waiting
 * dialog. When the listener posts back, preExternalAuthHandler stops listening, brings the main
 * window forward, passes the content to ProcessAuthResult and closes the dialog. The authComplete
 * field carries that result back to DoAuthProc.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using BriviRa.Quamelix.AddinFramework;
using QuameLix.CommonUtils;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.Classes;

namespace DailyMotion
{
    class ExternalAuth : IDisposable
    {
        #region Constants
        private const string serviceName = "dailymotion";
        #endregion

        /// <summary>
        /// Taken from the first form passed to DoAuthProc and kept for later calls.
        /// </summary>
        IntPtr mainHandle;

        CefForm cefExternalAuth;

        #region External browser auth
        oAuthDailyMotion oauthInst;
        private ExternalAuthHandler externalAuthHandler;
        /// <summary>
        /// Created on first use, with its post callback wired before any listener is started.
        /// </summary>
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
        private void preExternalAuthHandler(string param, string content)
        {
            this.ExternalAuthHandler.StopPortListener();

            if (this.mainHandle != IntPtr.Zero)
            {
                // The handle is passed to the script helper as an invariant-culture decimal
                // string.
                string sMainHandle = this.mainHandle.ToInt64().ToString(NumberFormatInfo.InvariantInfo);
                ScriptPluginDllHelper.Instance.CallXjsDllMethod("QuameLix.Window.SetState", new List<string>(
                    new string[] { sMainHandle }));
                ScriptPluginDllHelper.Instance.CallXjsDllMethod("QuameLix.Window.SetForegroundWindow", new List<string>(
                    new string[] { sMainHandle }));
            }

            this.authComplete = this.oauthInst.ProcessAuthResult(content);

            // Setting DialogResult closes the modal dialog so ShowDialog in DoAuthProc returns;
            // the null check covers a callback when no dialog is open.
            if (this.cefExternalAuth != null)
            {
                cefExternalAuth.DialogResult = DialogResult.Cancel;
            }
        }
        #endregion

        #region IDisposable Members

        bool authComplete;
        /// <summary>
        /// Returns false, opening nothing, when no listener port is obtained; otherwise returns
        /// true, with authComplete holding what ProcessAuthResult returned, or false if the dialog
        /// closed without a callback.
        /// </summary>
        public bool DoAuthProc(oAuthDailyMotion oauthInst, Form authWindowForm, IAddinHost host, string authUrl, out bool authComplete)
        {
            authComplete = false;
            this.authComplete = false;

            this.oauthInst = oauthInst;

            if (this.mainHandle == IntPtr.Zero)
            {
                this.mainHandle = authWindowForm.Handle;
            }

            //stop listening port from any other listener service
            this.ExternalAuthHandler.StopPortListener(false);
            string currentPort;
            if (!String.IsNullOrEmpty(currentPort = this.ExternalAuthHandler.StartPortListener(ExternalAuth.serviceName, null, StaticClass.UseExternalBrowserForAuth2)))
            {
                // The state value is JSON such as {"cbport":8080}, UTF-8 encoded and then Base64
                // encoded.
                authUrl = QuameLix.CommonUtils.Utils.AddQueryStrings(authUrl, true, true, string.Format("state={0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{{\"cbport\":{0}}}", currentPort)))));
                BriviRa.Quamelix.AddinFramework.Utils.OpenLinkInBrowser(authUrl);

                cefExternalAuth = new CefForm();
                cefExternalAuth.FormBorderStyle = FormBorderStyle.FixedDialog;
                cefExternalAuth.Text = authWindowForm.Text;
                cefExternalAuth.SetInitSize(null, null, 694, 464, null, null);
                cefExternalAuth.StartPosition = FormStartPosition.CenterParent;
                cefExternalAuth.MakeSimpleInstance("externalBrowserLoginLoader.html", ExternalAuth.serviceName);
                cefExternalAuth.ShowDialog(authWindowForm);
                authComplete = this.authComplete;
                cefExternalAuth.Dispose();
                cefExternalAuth = null;

                this.ExternalAuthHandler.StopPortListener();
                return true;
            }
            return false;
        }

        public void Dispose()
        {
            // Reads the field rather than the property, so disposing never creates an unused
            // handler.
            if (this.externalAuthHandler != null)
                this.externalAuthHandler.Close();
        }
        #endregion
    }
}
