using System;
using System.Runtime.InteropServices;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// Window queries over the Windows API.
    /// </summary>
    public static class Win32
    {
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TOPMOST = 0x00000008;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Whether the window is set to stay above non-topmost windows.
        /// </summary>
        public static bool IsWindowTopMost(IntPtr hWnd)
        {
            return (GetWindowLong(hWnd, GWL_EXSTYLE) & WS_EX_TOPMOST) == WS_EX_TOPMOST;
        }
    }
}
