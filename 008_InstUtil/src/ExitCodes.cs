namespace InstUtil
{
    /// <summary>
    /// Process exit codes of InstUtil. 2 is kept free: Main returns it when an installed plug-in was updated.
    /// </summary>
    internal enum ExitCodes
    {
        NoError = 0,
        Unknown = 1,
        ArgumentError = 3,
        InstallFileNotFound = 4,
        InstallHashCheckFailed = 5,
        InstallFailed = 6,
        UninstallFailed = 7,
        ShouldInstallMissingPlugins = 8
    }
}
