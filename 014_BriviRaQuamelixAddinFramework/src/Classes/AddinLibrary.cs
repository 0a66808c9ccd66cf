using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace BriviRa.Quamelix.AddinFramework.Classes {
	/// <summary>
	/// Represents a library with you can use in an Addin
	/// </summary>
	public class AddinLibrary {

		public AddinLibrary() { }

		public AddinLibrary(Assembly assembly) {
			Name = Path.GetFileNameWithoutExtension(new FileInfo(assembly.ManifestModule.ScopeName).Name);
			Version = assembly.GetVersionFromFile();
		}

		[JsonProperty(PropertyName = "Name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "ServiceName")]
		public string ServiceName { get; set; }

		[JsonProperty(PropertyName = "DescriptiveName")]
		public string DescriptiveName { get; set; }

		[JsonProperty(PropertyName = "Version")]
		public string Version { get; set; }

		[JsonProperty(PropertyName = "DownloadUrl")]
		public string DownloadUrl { get; set; }

		[JsonProperty(PropertyName = "MD5Hash")]
		public string MD5Hash { get; set; }

		[JsonProperty(PropertyName = "UpdateType")]
		public UpdateType UpdateType { get; set; }

		/// <summary>
		/// DefaultValue only informs the serializer; a new instance still starts with ReferrerId 0.
		/// </summary>
		[System.ComponentModel.DefaultValue(-1)]
		[JsonProperty(PropertyName = "ReferrerId")]
		public int ReferrerId { get; set; }

		/// <summary>
		/// Informs QuameLix whether this plugin requires permission from the user to be executed by QuameLix. If so, QuameLix will ask the user whether the plugin should be allowed to be executed.
		/// </summary>
		[JsonProperty]
		public bool RequiresDllPermission { get; set; }

		public static AddinLibrary FromJson(string json) { return Utils.FromJson<AddinLibrary>(json); }
	}
}
