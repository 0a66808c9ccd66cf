using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// A window handle as an IWin32Window (e.g. to own a dialog), and the active window's handle.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }

        [DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
        private static extern IntPtr NativeGetActiveWindow();

        /// <summary>
        /// The active window of this thread's message queue; zero when there is none.
        /// </summary>
        public static IntPtr GetActiveWindow()
        {
            return NativeGetActiveWindow();
        }
    }
}
