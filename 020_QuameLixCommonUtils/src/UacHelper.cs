using System;
using System.Security.Principal;

namespace QuameLix.CommonUtils
{
    /// <summary>
    /// Whether this process runs with administrator rights.
    /// </summary>
    public static class UacHelper
    {
        /// <summary>
        /// True when the process's user is in the Administrators role (false when that can't be told).
        /// </summary>
        public static bool IsProcessElevated
        {
            get
            {
                try
                {
                    using (var identity = WindowsIdentity.GetCurrent())
                    {
                        return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
