/*
 * Describes a plugin DLL whose name falls back to filename without its extension, and whose
 * servicename falls back to name.
 */
using System;

namespace BriviRa.Quamelix.AddinFramework.Classes {
	using System.IO;

	public class KnownPluginDll {
		/// <summary>
		/// Filename, with or without extension
		/// </summary>
		public string filename;

		private string _name;
		/// <summary>
		/// Name, with or without extension
		/// </summary>
		public string name {
			// The derived name is cached in _name on first read, so later changes to filename
			// don't affect it until name is cleared.
			get {
				if (String.IsNullOrEmpty(_name) && !String.IsNullOrEmpty(filename))
					_name = Path.GetFileNameWithoutExtension(filename);
				return _name;
			}
			set { _name = value; }
		}

		private string _servicename;
		public string servicename {
			get {
				if (String.IsNullOrEmpty(_servicename) && !String.IsNullOrEmpty(name))
					_servicename = name;
				return _servicename;
			}
			set { _servicename = value; }
		}
		public string servicename2 { get; set; }
		public string socialloginservicename { get; set; }
	}
}
