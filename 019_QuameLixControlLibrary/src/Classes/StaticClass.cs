namespace QuameLix.ControlLibrary.Classes
{
    /// <summary>
    /// Settings of the control library that the hosting program sets at start.
    /// </summary>
    public static class StaticClass
    {
        /// <summary>
        /// Also append what Utils.WriteToDebugView writes to LogFileFullPath.
        /// </summary>
        public static bool WriteToDebugViewFile { get; set; }

        /// <summary>
        /// Full path of the debug log file.
        /// </summary>
        public static string LogFileFullPath { get; set; }
    }
}
