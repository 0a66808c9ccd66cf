using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml;

namespace QuameLix.CommonUtils.App
{
    /// <summary>
    /// The client's settings: the custom settings file (XmlSettings2.xml) and the start arguments.
    /// The file holds one element per setting, named by its key, either directly under the root or in
    /// a section named after the client, which wins:
    /// &lt;settings&gt;&lt;GSINJECTSLEEPTIME&gt;2000&lt;/GSINJECTSLEEPTIME&gt;&lt;broadcaster&gt;&lt;WRITETODEBUGVIEW&gt;all&lt;/WRITETODEBUGVIEW&gt;&lt;/broadcaster&gt;&lt;/settings&gt;
    /// </summary>
    public static class CustomConfig
    {
        private static Dictionary<string, string> startupDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static string customSettingsPath;

        /// <summary>
        /// The loaded settings file; an empty document when the file is missing or can't be read.
        /// </summary>
        public static XmlDocument CustomSettings { get; private set; } = new XmlDocument();

        /// <summary>
        /// Name of the client section of the settings file that is read before the shared settings.
        /// </summary>
        public static string ClientName { get; set; }

        /// <summary>
        /// Keeps the start arguments (key:value) for CheckConfig; keys are matched ignoring case, the first
        /// of two keys that differ only in case wins.
        /// </summary>
        public static void LoadStartupDic(Dictionary<string, string> dic)
        {
            var newDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (dic != null)
            {
                foreach (var kvp in dic)
                {
                    if (!newDic.ContainsKey(kvp.Key))
                        newDic.Add(kvp.Key, kvp.Value);
                }
            }
            startupDic = newDic;
        }

        /// <summary>
        /// Loads the settings file; a missing or malformed file leaves an empty document.
        /// </summary>
        public static void LoadCustomSettings(string path)
        {
            customSettingsPath = path;
            var doc = new XmlDocument();
            try
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    doc.Load(path);
            }
            catch (Exception)
            {
                doc = new XmlDocument();
            }
            CustomSettings = doc;
        }

        /// <summary>
        /// Reads configKey from the settings file; if it isn't there, startupArgsKey from the start arguments;
        /// if neither is there, returns defaultValIfAbsent. A value that doesn't convert to T gives
        /// defaultValIfInvalid. For bool, 1/yes/true and 0/no/false are accepted, and a bare switch (an
        /// argument without a value) counts as true.
        /// </summary>
        public static T CheckConfig<T>(string configKey, string startupArgsKey, T defaultValIfAbsent, T defaultValIfInvalid)
        {
            string raw;
            if (!TryGetValue(configKey, startupArgsKey, out raw))
                return defaultValIfAbsent;

            T result;
            return TryConvert(raw, out result) ? result : defaultValIfInvalid;
        }

        /// <summary>
        /// As CheckConfig above; refreshAppConfig reloads the settings file first. There is no stored
        /// data besides the file and the start arguments, so tryStoredData adds no other source.
        /// </summary>
        public static T CheckConfig<T>(string configKey, string startupArgsKey, bool refreshAppConfig, T defaultValIfAbsent, T defaultValIfInvalid, bool tryStoredData)
        {
            if (refreshAppConfig)
                ResetCustomSettings();
            return CheckConfig<T>(configKey, startupArgsKey, defaultValIfAbsent, defaultValIfInvalid);
        }

        /// <summary>
        /// Reloads the settings file last given to LoadCustomSettings, so later reads see its current
        /// content (an empty document when none was loaded).
        /// </summary>
        public static void ResetCustomSettings()
        {
            LoadCustomSettings(customSettingsPath);
        }

        private static bool TryGetValue(string configKey, string startupArgsKey, out string raw)
        {
            raw = null;
            if (!string.IsNullOrEmpty(configKey))
            {
                XmlElement root = CustomSettings?.DocumentElement;
                XmlNode node = null;
                if (root != null)
                {
                    if (!string.IsNullOrEmpty(ClientName))
                        node = FindChild(FindChild(root, ClientName), configKey);
                    if (node == null)
                        node = FindChild(root, configKey);
                }
                if (node != null)
                {
                    raw = node.InnerText;
                    return true;
                }
            }
            if (!string.IsNullOrEmpty(startupArgsKey) && startupDic.TryGetValue(startupArgsKey, out raw))
                return true;
            return false;
        }

        private static XmlNode FindChild(XmlNode parent, string name)
        {
            if (parent == null)
                return null;
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && string.Equals(child.Name, name, StringComparison.OrdinalIgnoreCase))
                    return child;
            }
            return null;
        }

        private static bool TryConvert<T>(string raw, out T result)
        {
            result = default(T);
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            string val = (raw ?? "").Trim();
            try
            {
                if (type == typeof(string))
                {
                    result = (T)(object)(raw ?? "");
                    return true;
                }
                if (type == typeof(bool))
                {
                    if (val.Length == 0 || val == "1" || val.Equals("yes", StringComparison.OrdinalIgnoreCase) || val.Equals("true", StringComparison.OrdinalIgnoreCase))
                        result = (T)(object)true;
                    else if (val == "0" || val.Equals("no", StringComparison.OrdinalIgnoreCase) || val.Equals("false", StringComparison.OrdinalIgnoreCase))
                        result = (T)(object)false;
                    else
                        return false;
                    return true;
                }
                if (val.Length == 0)
                    return false;
                if (type.IsEnum)
                {
                    result = (T)Enum.Parse(type, val, true);
                    return true;
                }
                result = (T)TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.InvariantCulture, val);
                return true;
            }
            catch (Exception)
            {
                result = default(T);
                return false;
            }
        }
    }
}
