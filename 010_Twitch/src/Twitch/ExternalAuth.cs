/*
 * Runs an OAuthTwitch sign-in through the system browser and a local callback listener. DoAuthProc
 * gets the authorization URL, starts a port listener, puts the port into the URL's state
 * parameter, opens the URL, and blocks on a modal dialog. When the listener posts back,
 * preExternalAuthHandler exchanges any returned code for a token and closes the dialog, so
 * DoAuthProc can read the result.
 */
using System.Windows.Forms;
using BriviRa.Quamelix.AddIn;
using BriviRa.Quamelix.AddinFramework;
using System.Net;
using QuameLix.ControlLibrary.Classes;
using QuameLix.ControlLibrary;

namespace Twitch
{
    class ExternalAuth : System.IDisposable
    {
        System.IntPtr mainHandle;
        CefForm cefExternalAuth;
        OAuthTwitch oauthInst;
        System.Action<WebException> webExceptionHandler;

        QuameLix.ControlLibrary.Classes.ExternalAuthHandler externalAuthHandler;
        /// <summary>
        /// Creates the handler on first use and wires its post callback to preExternalAuthHandler,
        /// so all later accesses share one handler.
        /// </summary>
        QuameLix.ControlLibrary.Classes.ExternalAuthHandler ExternalAuthHandler
        {
            get
            {
                if (this.externalAuthHandler == null)
                {
                    this.externalAuthHandler = new QuameLix.ControlLibrary.Classes.ExternalAuthHandler();
                    this.externalAuthHandler.OnAuthPostHandler = new QuameLix.ControlLibrary.Classes.ExternalAuthHandler.OnAuthPost(this.preExternalAuthHandler);
                }
                return this.externalAuthHandler;
            }
        }
        void preExternalAuthHandler(string param, string content)
        {
            this.ExternalAuthHandler.StopPortListener();
            // The handle is set only by DoAuthProc; while it is zero, the calls that restore and
            // focus the window are skipped.
            if (this.mainHandle != System.IntPtr.Zero)
            {
                // Invariant formatting writes the handle as plain decimal digits whatever the
                // current culture.
                string mainHandleStr = this.mainHandle.ToInt64().ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                QuameLix.ControlLibrary.Classes.ScriptPluginDllHelper.Instance.CallXjsDllMethod("QuameLix.Window.SetState", new System.Collections.Generic.List<string>() { mainHandleStr });
                QuameLix.ControlLibrary.Classes.ScriptPluginDllHelper.Instance.CallXjsDllMethod("QuameLix.Window.SetForegroundWindow", new System.Collections.Generic.List<string>() { mainHandleStr });
            }
            // Only content that starts with a brace is parsed; other content requests no token but
            // still closes the dialog.
            if (content.StartsWith("{") == true)
            {
                OAuthResultXbcBeta oauthXbcBetaResult = BriviRa.Quamelix.AddinFramework.Utils.FromJson<OAuthResultXbcBeta>(content);
                if (string.IsNullOrEmpty(oauthXbcBetaResult.code) == false)
                {
                    this.oauthInst.RequestToken2(oauthXbcBetaResult.code);
                }
                else if (string.IsNullOrEmpty(oauthXbcBetaResult.error) == false)
                {
                    string errStr = oauthXbcBetaResult.error;
                }
            }
            if (this.cefExternalAuth != null)
            {
                // Setting DialogResult closes the modal form, which returns control to ShowDialog
                // in DoAuthProc.
                this.cefExternalAuth.DialogResult = DialogResult.Cancel;
            }
        }
        /// <summary>
        /// Returns true once a listener port was obtained and the dialog has run; authValid
        /// separately reports whether the instance ended up authorized.
        /// </summary>
        public bool DoAuthProc(OAuthTwitch oauthInst, Form authWindowForm, IAddinHost host, System.Action<WebException> webExceptionHandler, out bool authValid)
        {
            this.oauthInst = oauthInst;
            this.webExceptionHandler = webExceptionHandler;
            authValid = false;
            string authUrl = oauthInst.RequestCode2();

            // Only the first form's handle is kept, and it is reused on later calls.
            if (mainHandle == System.IntPtr.Zero)
            {
                mainHandle = authWindowForm.Handle;
            }
            ExternalAuthHandler.StopPortListener(false);
            string callbackPortNumber;
            // A null or empty port means no listener, so the method returns false before opening
            // the browser.
            if (!string.IsNullOrEmpty(callbackPortNumber = this.ExternalAuthHandler.StartPortListener("twitch", null, StaticClass.UseExternalBrowserForAuth2)))
            {
                // For port 51234 the text Base64-encoded into state is {"cbport":51234}.
                authUrl = QuameLix.CommonUtils.Utils.AddQueryStrings(authUrl, true, true, new string[]
                {
                    string.Format("state={0}", System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(string.Format("{{\"cbport\":{0}}}", callbackPortNumber))))
                });
                BriviRa.Quamelix.AddinFramework.Utils.OpenLinkInBrowser(authUrl);

                cefExternalAuth = new CefForm();
                cefExternalAuth.FormBorderStyle = FormBorderStyle.FixedDialog;
                cefExternalAuth.Text = authWindowForm.Text;
                cefExternalAuth.SetInitSize(null, null, width: 694, height: 464, maxWidth: null, maxHeight: null);
                cefExternalAuth.StartPosition = FormStartPosition.CenterParent;
                cefExternalAuth.MakeSimpleInstance("externalBrowserLoginLoader.html", "Twitch");
                // Blocks until the form closes, either through the callback or by the user.
                cefExternalAuth.ShowDialog(authWindowForm);
                cefExternalAuth.Dispose();
                cefExternalAuth = null;

                // Also covers a dialog closed by the user before any callback arrived.
                this.ExternalAuthHandler.StopPortListener();

                if (this.oauthInst.IsAuthorized)
                {
                    authValid = true;
                }
                // Mirrors authValid, so a failed attempt clears the flag.
                this.oauthInst.isUsingAuthToken = authValid;
                return true;
            }
            return false;
        }
        public void Dispose()
        {
            // Reads the field, not the property, so Dispose never creates a handler.
            if (this.externalAuthHandler != null)
            {
                this.externalAuthHandler.Close();
            }
        }
    }
}
