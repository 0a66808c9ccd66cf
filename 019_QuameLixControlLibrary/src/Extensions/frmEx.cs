using System;
using System.Windows.Forms;

namespace QuameLix.ControlLibrary.Extensions
{
    /// <summary>
    /// Runs an action on a control's UI thread.
    /// </summary>
    public static class frmEx
    {
        /// <summary>
        /// Runs the action now when on the control's thread (or before it has a handle), else
        /// invokes it there and waits for it.
        /// </summary>
        public static void InvokeIfRequired(this Control control, Action action)
        {
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }

        /// <summary>
        /// InvokeIfRequired that, with async, queues the action from another thread without waiting.
        /// </summary>
        public static void InvokeIfRequired(this Control control, Action action, bool async)
        {
            InvokeIfRequired(control, action, async, false);
        }

        /// <summary>
        /// InvokeIfRequired that, with async, queues the action from another thread without
        /// waiting, and with skipIfDisposed does nothing once the control is disposed.
        /// </summary>
        public static void InvokeIfRequired(this Control control, Action action, bool async, bool skipIfDisposed)
        {
            if (skipIfDisposed && (control.IsDisposed || control.Disposing))
                return;
            if (control.InvokeRequired)
            {
                if (async)
                    control.BeginInvoke(action);
                else
                    control.Invoke(action);
            }
            else
                action();
        }

        /// <summary>
        /// InvokeIfRequired that does nothing once the control is disposed (a dialog closed while
        /// the call was on its way).
        /// </summary>
        public static void InvokeIfRequired2(this Control control, Action action)
        {
            InvokeIfRequired(control, action, false, true);
        }

        /// <summary>
        /// Like InvokeIfRequired, but from another thread it queues the action without waiting.
        /// </summary>
        public static void BeginInvokeIfRequired(this Control control, Action action)
        {
            if (control.InvokeRequired)
                control.BeginInvoke(action);
            else
                action();
        }
    }
}
