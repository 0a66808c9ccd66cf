/*
 * Reads values from the application's appSettings through ConfigurationManager and layers defaults
 * over the raw lookup. The string overloads chain into each other, so a missing key, and
 * optionally a blank one, falls back to the caller's default. The int and long overloads fall back
 * when the value is missing, empty or not a valid number.
 */
namespace BriviRa.Quamelix.AddinFramework.Classes {
	using System;
	using System.Configuration;
	using System.Linq;

	public class AppConfig {

		public AppConfig() { }

		internal static string GetSetting(string key) { return ConfigurationManager.AppSettings[key]; }

		/// <summary>
		/// RefreshSection makes the next GetSetting read this section from the config file again,
		/// so edits made to the file after it was last read become visible.
		/// </summary>
		internal static void Refresh(string section) { ConfigurationManager.RefreshSection(section); }

		internal static string GetSetting(string key, string defaultValue) {
			string value = GetSetting(key);
			if (value == null) value = defaultValue;
			return value;
		}

		internal static string GetSetting(string key, string defaultValue, bool allowBlank) {
			bool isAbsent;
			return GetSetting(key, defaultValue, allowBlank, out isAbsent);
		}

		/// <summary>
		/// isAbsent reports only whether the key exists, apart from the returned value; with
		/// allowBlank false, a key set to an empty value returns defaultValue while isAbsent stays
		/// false.
		/// </summary>
		internal static string GetSetting(string key, string defaultValue, bool allowBlank, out bool isAbsent) {
			isAbsent = !ConfigurationManager.AppSettings.AllKeys.Contains(key);
			string value = GetSetting(key, defaultValue);
			if (!allowBlank && String.IsNullOrEmpty(value)) return defaultValue;
			return value;
		}

		internal static int GetSetting(string key, int defaultValue) {
			string valuestring = GetSetting(key);
			if (!String.IsNullOrEmpty(valuestring)) {
				int value;
				bool success = int.TryParse(valuestring, out value);
				if (success) return value;
			}
			return defaultValue;
		}

		internal static long GetSetting(string key, long defaultValue) {
			string valuestring = GetSetting(key);
			if (!String.IsNullOrEmpty(valuestring)) {
				long value;
				bool success = long.TryParse(valuestring, out value);
				if (success) return value;
			}
			return defaultValue;
		}
	}
}
