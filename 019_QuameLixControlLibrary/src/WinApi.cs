using System;
using System.Runtime.InteropServices;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// Windows API declarations used by the client.
    /// </summary>
    public static class WinApi
    {
        [Flags]
        public enum ProcessAccessFlags : uint
        {
            All = 0x001F0FFF
        }

        public const uint WM_ACTIVATE = 0x0006;

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Places a window at the top of the Z order (SetWindowPos's hWndInsertAfter).
        /// </summary>
        public static readonly IntPtr HWND_TOP = IntPtr.Zero;

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr OpenProcess(ProcessAccessFlags processAccess, bool bInheritHandle, int processId);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool IsWow64Process(IntPtr hProcess, [MarshalAs(UnmanagedType.Bool)] out bool wow64Process);

        /// <summary>
        /// Whether the process behind the handle is a 64-bit process: on a 64-bit system, one that doesn't
        /// run under WOW64.
        /// </summary>
        public static bool Is64BitProcess(IntPtr hProcess)
        {
            if (!Environment.Is64BitOperatingSystem)
                return false;
            bool isWow64;
            if (!IsWow64Process(hProcess, out isWow64))
                return false;
            return !isWow64;
        }
    }
}
