using System.Diagnostics;
using System.Reflection;

namespace QuameLix.CommonUtils
{
    /// <summary>
    /// Version information shared by the parts of the client.
    /// </summary>
    public static class VersionUtil
    {
        /// <summary>
        /// Version of the main client, as handed in by the program that loaded the settings (null if unknown).
        /// </summary>
        public static string ClientVersion { get; set; }

        /// <summary>
        /// The operating system's version (major, minor, build, revision) as the runtime reports it.
        /// </summary>
        public static System.Version OSVersion2
        {
            get { return System.Environment.OSVersion.Version; }
        }

        /// <summary>
        /// The assembly's informational version (AssemblyInformationalVersionAttribute), falling back to its
        /// file version and then its assembly version.
        /// </summary>
        public static string GetAssemblyInformationalVersion(Assembly assembly)
        {
            if (assembly == null)
                return null;

            var informational = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            if (!string.IsNullOrEmpty(informational?.InformationalVersion))
                return informational.InformationalVersion;

            var fileVersion = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>();
            if (!string.IsNullOrEmpty(fileVersion?.Version))
                return fileVersion.Version;

            return assembly.GetName().Version?.ToString();
        }
    }
}
