/*
 * CEF control that widens ProcessJSCallback to internal access and resizes the embedded browser
 * after each dialog resize handled by the base class.
 */
using System.Windows.Forms;
using QuameLix.ControlLibrary;

namespace FacebookLive
{
    class CefWizard : CefControl
    {
        internal new void ProcessJSCallback(string callback, string result, bool writeToDebugView = false)
        {
            base.ProcessJSCallback(callback, result, writeToDebugView);
        }

        protected override void OnDialogResize(DialogResizeEventArgs e)
        {
            base.OnDialogResize(e);
            this.CefResize();
        }
    }
}
