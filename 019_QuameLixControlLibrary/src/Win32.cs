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

        [DllImport("user32.dll", EntryPoint = "GetWindowTextW", CharSet = CharSet.Unicode)]
        private static extern int GetWindowTextW(IntPtr hWnd, System.Text.StringBuilder lpString, int nMaxCount);

        /// <summary>
        /// The window's title (up to 255 characters); empty when it has none.
        /// </summary>
        public static string GetWindowText(IntPtr hWnd)
        {
            var text = new System.Text.StringBuilder(256);
            GetWindowTextW(hWnd, text, text.Capacity);
            return text.ToString();
        }

        /// <summary>
        /// Whether the window is set to stay above non-topmost windows.
        /// </summary>
        public static bool IsWindowTopMost(IntPtr hWnd)
        {
            return (GetWindowLong(hWnd, GWL_EXSTYLE) & WS_EX_TOPMOST) == WS_EX_TOPMOST;
        }
    }
}
