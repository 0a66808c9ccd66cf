// Stand-in for the window that hosts the embedded browser (CefSharp, a renderer that isn't here):
// it keeps the url, raises LoadEnd when Navigate loads it and runs no script. Calls from a page
// reach the form through OnExecuteExternal2, as the renderer's bound object would deliver them.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuameLix.ControlLibrary
{
    public class CefForm : Form
    {
        /// <summary>
        /// The address (or page content) that Navigate loads.
        /// </summary>
        protected string _url;

        public bool DevDebug { get; set; } = CefControl.DevDebug;

        /// <summary>
        /// Sizes the client area from the page's size, scaled to the window.
        /// </summary>
        public virtual void SetInitSize(int clientWidth, int clientHeight)
        {
            ClientSize = new Size((int)Math.Round(clientWidth * Overlay.ScaleX, 0), (int)Math.Round(clientHeight * Overlay.ScaleY, 0));
        }

        /// <summary>
        /// Places and sizes the window; a null position or limit is left as it is.
        /// </summary>
        public void SetInitSize(int? left, int? top, int width, int height, int? maxWidth, int? maxHeight)
        {
            SetInitSize(width, height);
            if (left.HasValue) Left = left.Value;
            if (top.HasValue) Top = top.Value;
            if (maxWidth.HasValue || maxHeight.HasValue)
                MaximumSize = new Size(maxWidth ?? MaximumSize.Width, maxHeight ?? MaximumSize.Height);
        }

        /// <summary>
        /// Loads the ControlLibrary's own page for a service (e.g. the wait-for-sign-in page).
        /// </summary>
        public void MakeSimpleInstance(string resourceFileName, string serviceName)
        {
            _url = CefControl.GetResourceFileContent(typeof(CefForm).Assembly, resourceFileName, true) ?? resourceFileName;
            if (!string.IsNullOrEmpty(serviceName))
                _url += (_url.Contains("?") ? "&" : "?") + "service=" + Uri.EscapeDataString(serviceName);
            Navigate();
        }

        /// <summary>
        /// Loads _url; LoadEnd follows at once since nothing is rendered.
        /// </summary>
        public void Navigate()
        {
            OnLoadEnd(new Overlay(_url), _url);
        }

        /// <summary>
        /// Resizes the browser view; the stand-in has none to resize.
        /// </summary>
        public void CefResize(int width, int height)
        {
        }

        /// <summary>
        /// Resizes the browser view, with the window too when asked; the stand-in has no view.
        /// </summary>
        public void CefResize(int width, int height, bool resizeWindow, bool center)
        {
        }

        protected virtual void OnLoadEnd(Overlay o, string url)
        {
        }

        /// <summary>
        /// A call from the page, split as in CefControl.
        /// </summary>
        protected virtual object OnExecuteExternal2(string Func, object[] args)
        {
            string methodName, callback, fnParam;
            CefControl.SplitExternalCall(Func, args, out methodName, out callback, out fnParam);
            if (!string.IsNullOrEmpty(methodName))
                ProcessJSCall(methodName, callback, fnParam);
            return null;
        }

        protected virtual void ProcessJSCall(string methodName, string callback, string param)
        {
            if (DevDebug)
                Utils.WriteToDebugView(string.Format("JS call: {0} ({1}) {2}", methodName, callback, param), "devdebug");
        }

        /// <summary>
        /// Hands a result to the page's callback. The stand-in runs no script, so the call goes to
        /// CefControl.PageCallback and is written to the debug view when asked.
        /// </summary>
        protected virtual void ProcessJSCallback(string callback, string result, bool writeToDebugView = false)
        {
            CefControl.PageCallback?.Invoke(this, callback, result);
            if (writeToDebugView)
                Utils.WriteToDebugView(string.Format("JS callback: {0} {1}", callback, result), "devdebug");
        }
    }
}
