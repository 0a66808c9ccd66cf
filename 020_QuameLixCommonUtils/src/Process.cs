using System;
using System.Diagnostics;
using System.Globalization;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;

namespace QuameLix.CommonUtils
{
    /// <summary>
    /// Process lookups by id: the parent's id and the executable path, read through the Windows API
    /// (toolhelp snapshot, OpenProcess/QueryFullProcessImageName), with WMI as the other way.
    /// </summary>
    public static class Process
    {
        /// <summary>
        /// SNAPPROCESS puts every running process into the snapshot. LIMITED_INFORMATION is enough
        /// for the image name and is granted for more processes than full query rights.
        /// </summary>
        private const uint TH32CS_SNAPPROCESS = 0x00000002;
        private const uint PROCESS_QUERY_LIMITED_INFORMATION = 0x00001000;
        /// <summary>
        /// CreateToolhelp32Snapshot reports failure with this value, not with zero.
        /// </summary>
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>
        /// The layout must match PROCESSENTRY32W. th32DefaultHeapID is pointer-sized, so IntPtr
        /// keeps the offsets right in 32- and 64-bit processes. szExeFile holds 260 characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct PROCESSENTRY32
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            public IntPtr th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            public uint th32ParentProcessID;
            public int pcPriClassBase;
            public uint dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szExeFile;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);

        [DllImport("kernel32.dll", EntryPoint = "Process32FirstW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool Process32First(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

        [DllImport("kernel32.dll", EntryPoint = "Process32NextW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool Process32Next(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr OpenProcess(uint dwDesiredAccess, bool bInheritHandle, uint dwProcessId);

        [DllImport("kernel32.dll", EntryPoint = "QueryFullProcessImageNameW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool QueryFullProcessImageName(IntPtr hProcess, uint dwFlags, StringBuilder lpExeName, ref uint lpdwSize);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Returns the id of the process that started process <paramref name="id"/>, or 0 if id is 0 or
        /// the process isn't found. Only the direct parent is looked up.
        /// </summary>
        /// <param name="useNativeApi">look in a toolhelp snapshot of the running processes</param>
        /// <param name="wmiFirst">ask WMI before the native API</param>
        /// <param name="useWmi">ask WMI (Win32_Process) when the other way finds nothing</param>
        /// <param name="wmiTimeoutMs">how long the WMI query may take</param>
        /// <param name="logErrors">write failures to the trace output</param>
        public static uint GetParentProcessId(uint id, bool useNativeApi, bool wmiFirst, bool useWmi, double wmiTimeoutMs, bool logErrors)
        {
            // 0 is also the not-found answer, so a 0 input is answered without any lookup.
            if (id == 0)
                return 0;

            uint parentId = 0;
            // A source that finds 0 counts as not found, so the next enabled source is asked. With
            // useNativeApi and useWmi both false the answer is always 0.
            if (useWmi && wmiFirst)
                parentId = WmiQueryUInt(id, "ParentProcessId", wmiTimeoutMs, logErrors);
            if (parentId == 0 && useNativeApi)
                parentId = SnapshotParentId(id, logErrors);
            if (parentId == 0 && useWmi && !wmiFirst)
                parentId = WmiQueryUInt(id, "ParentProcessId", wmiTimeoutMs, logErrors);
            return parentId;
        }

        /// <summary>
        /// Returns the full path of the executable of process <paramref name="id"/>, or null if not found.
        /// </summary>
        /// <param name="wmiFirst">ask WMI before the native API</param>
        /// <param name="useWmi">ask WMI (Win32_Process.ExecutablePath) when the native API finds nothing</param>
        /// <param name="wmiTimeoutMs">how long the WMI query may take</param>
        /// <param name="logErrors">write failures to the trace output</param>
        public static string GetProcessExePath(uint id, bool wmiFirst, bool useWmi, double wmiTimeoutMs, bool logErrors)
        {
            if (id == 0)
                return null;

            string path = null;
            if (useWmi && wmiFirst)
                path = WmiQueryString(id, "ExecutablePath", wmiTimeoutMs, logErrors);
            // Unlike GetParentProcessId there is no switch for the native API: it is always tried
            // when WMI gave nothing.
            if (string.IsNullOrEmpty(path))
                path = NativeExePath(id, logErrors);
            if (string.IsNullOrEmpty(path) && useWmi && !wmiFirst)
                path = WmiQueryString(id, "ExecutablePath", wmiTimeoutMs, logErrors);
            return string.IsNullOrEmpty(path) ? null : path;
        }

        private static uint SnapshotParentId(uint id, bool logErrors)
        {
            IntPtr snapshot = IntPtr.Zero;
            try
            {
                snapshot = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0);
                if (snapshot == IntPtr.Zero || snapshot == INVALID_HANDLE_VALUE)
                    return 0;

                // dwSize must be set before Process32First, or the call fails and the loop body
                // never runs.
                PROCESSENTRY32 entry = new PROCESSENTRY32 { dwSize = (uint)Marshal.SizeOf(typeof(PROCESSENTRY32)) };
                for (bool ok = Process32First(snapshot, ref entry); ok; ok = Process32Next(snapshot, ref entry))
                {
                    // The snapshot is a single moment. The returned parent may since have exited,
                    // and its id may belong to another process by now.
                    if (entry.th32ProcessID == id)
                        return entry.th32ParentProcessID;
                }
            }
            catch (System.Exception ex)
            {
                if (logErrors)
                    Trace.WriteLine("GetParentProcessId: " + ex.Message);
            }
            finally
            {
                if (snapshot != IntPtr.Zero && snapshot != INVALID_HANDLE_VALUE)
                    CloseHandle(snapshot);
            }
            return 0;
        }

        private static string NativeExePath(uint id, bool logErrors)
        {
            IntPtr handle = IntPtr.Zero;
            try
            {
                // OpenProcess signals failure with zero, unlike the snapshot call, so only zero is
                // checked.
                handle = OpenProcess(PROCESS_QUERY_LIMITED_INFORMATION, false, id);
                if (handle == IntPtr.Zero)
                    return null;

                // On input size is the buffer's capacity in characters; on success it holds the
                // length written. A path longer than 1024 characters fails and gives null.
                uint size = 1024;
                StringBuilder sb = new StringBuilder((int)size);
                if (QueryFullProcessImageName(handle, 0, sb, ref size))
                    return sb.ToString(0, (int)size);
            }
            catch (System.Exception ex)
            {
                if (logErrors)
                    Trace.WriteLine("GetProcessExePath: " + ex.Message);
            }
            finally
            {
                if (handle != IntPtr.Zero)
                    CloseHandle(handle);
            }
            return null;
        }

        private static object WmiQuery(uint id, string property, double timeoutMs, bool logErrors)
        {
            try
            {
                EnumerationOptions options = new EnumerationOptions { Timeout = TimeSpan.FromMilliseconds(timeoutMs) };
                // The id is formatted with the invariant culture, so it never carries group
                // separators in the WQL text.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", string.Format(CultureInfo.InvariantCulture, "SELECT {0} FROM Win32_Process WHERE ProcessId={1}", property, id), options))
                using (ManagementObjectCollection results = searcher.Get())
                {
                    foreach (ManagementObject mo in results)
                    {
                        // Only the first match is read, and it is disposed on the way out.
                        using (mo)
                        {
                            return mo[property];
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (logErrors)
                    Trace.WriteLine("WMI Win32_Process." + property + ": " + ex.Message);
            }
            return null;
        }

        private static uint WmiQueryUInt(uint id, string property, double timeoutMs, bool logErrors)
        {
            object val = WmiQuery(id, property, timeoutMs, logErrors);
            uint result;
            // Going through ToString accepts whatever numeric type WMI boxed. Null or unparsable
            // values give 0, the not-found answer.
            return val != null && uint.TryParse(val.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        private static string WmiQueryString(uint id, string property, double timeoutMs, bool logErrors)
        {
            object val = WmiQuery(id, property, timeoutMs, logErrors);
            return val == null ? null : val.ToString();
        }
    }
}
