using System;
using Microsoft.Win32;

namespace QuameLix.CommonUtils
{
    /// <summary>
    /// Registry reads that tolerate a missing key or denied access.
    /// </summary>
    public static class RegistryUtil2
    {
        /// <summary>
        /// Opens subKey under root for reading and hands it to read; false when the key is missing
        /// or cannot be read, else what read returns.
        /// </summary>
        public static bool ReadRegistry(RegistryKey root, string subKey, Func<RegistryKey, bool> read)
        {
            if (root == null || read == null)
                return false;
            try
            {
                using (var rk = root.OpenSubKey(subKey, false))
                {
                    return rk != null && read(rk);
                }
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
