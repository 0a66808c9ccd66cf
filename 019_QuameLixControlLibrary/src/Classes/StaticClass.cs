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

        private static bool? useExternalBrowserForAuth2;

        /// <summary>
        /// Whether sign-in pages open in the system browser (with the sign-in callback listening on
        /// this machine) instead of an embedded browser window; the same setting the framework reads.
        /// </summary>
        public static bool UseExternalBrowserForAuth2
        {
            get
            {
                if (!useExternalBrowserForAuth2.HasValue)
                    useExternalBrowserForAuth2 = QuameLix.CommonUtils.App.CustomConfig.CheckConfig<bool>("USEEXTERNALBROWSERFORAUTH2", "useexternalbrowserforauth2", true, true);

                return useExternalBrowserForAuth2.Value;
            }
        }
    }
}
