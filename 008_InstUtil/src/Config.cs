/*
 * Reads settings from the main program's configuration file, which the static constructor opens
 * once. Each section is looked up on first use and held in a static field, so later reads reuse
 * it. DataAccess.ConnectionString depends on GetAppSettings, and nothing here writes to the file.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;

namespace InstUtil
{
    static class Config
    {
        private static ConfigurationFileMap _fileMap;
        private static Configuration _configuration;
        private static AppSettingsSection _appSettings;
        private static ConfigurationSectionGroup _applicationSettingsGroup;
        private static ClientSettingsSection _applicationSettingsSection;
        /// <summary>
        /// Settings come from the main program's QuameLix.Core.exe configuration in the startup
        /// folder, not from this helper's own config file.
        /// </summary>
        static Config()
        {
            _configuration = ConfigurationManager.OpenExeConfiguration(Path.Combine(Application.StartupPath, "QuameLix.Core.exe"));
        }
        /// <summary>
        /// Reads the setting of the same name from the application settings section.
        /// </summary>
        internal static String QuameLix_Core_com_quamelix_www_quamelix2_XbsControllerService
        {
            get
            {
                return GetApplicationSettings("QuameLix_Core_com_quamelix_www_quamelix2_XbsControllerService");
            }
        }

        /// <summary>
        /// A key missing from appSettings gives a null entry, so reading Value throws;
        /// ConnectionString catches that and uses its default.
        /// </summary>
        internal static string GetAppSettings(string key)
        {
            if (_appSettings == null)
            {
                _appSettings = (AppSettingsSection)_configuration.GetSection("appSettings");
            }
            return _appSettings.Settings[key].Value;
        }
        /// <summary>
        /// Returns the inner text of the key's value element in the
        /// QuameLix.Core.Properties.Settings section of applicationSettings, so the stored value
        /// comes back without its XML tags.
        /// </summary>
        internal static string GetApplicationSettings(string key)
        {
            if (_applicationSettingsGroup == null)
            {
                _applicationSettingsGroup = _configuration.GetSectionGroup("applicationSettings");
            }
            if (_applicationSettingsSection == null)
            {
                _applicationSettingsSection = (ClientSettingsSection)_applicationSettingsGroup.Sections.Get("QuameLix.Core.Properties.Settings");
            }
            return _applicationSettingsSection.Settings.Get(key).Value.ValueXml.InnerText;
        }

    }
}
