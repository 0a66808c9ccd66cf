using System;
using System.Linq;
using Newtonsoft.Json;

namespace BriviRa.Quamelix.AddinFramework.Classes {
	using System.ComponentModel.Design;

	/// <summary>
	/// Represents an Addin
	///  </summary>
	public class Plugin {

		/// <summary>
		/// The public parameterless constructor lets the JSON deserializer create instances.
		/// </summary>
		public Plugin() { }

		[JsonProperty(PropertyName = "Name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "DescriptiveName")]
		public string DescriptiveName { get; set; }

		[JsonProperty(PropertyName = "Version")]
		public string Version { get; set; }

		[JsonProperty(PropertyName = "DownloadUrl")]
		public string DownloadUrl { get; set; }

		[JsonProperty(PropertyName = "MD5Hash")]
		public string MD5Hash { get; set; }

		[JsonProperty(PropertyName = "PluginType")]
		public PluginTypes PluginType { get; set; }

		[JsonProperty(PropertyName = "ServiceName")]
		public string ServiceName { get; set; }

		/// <summary>
		/// Without JsonProperty this is still serialized under its own name, because Json.NET
		/// includes public properties by default. The same holds for RequiresDllPermission, whose
		/// bare JsonProperty keeps the property name as the key.
		/// </summary>
		public string Updated { get; set; }

		/// <summary>
		/// Informs QuameLix whether this plugin requires permission from the user to be executed by QuameLix. If so, QuameLix will ask the user whether the plugin should be allowed to be executed.
		/// </summary>
		[JsonProperty]
		public bool RequiresDllPermission { get; set; }

		public static Plugin FromJson(string json) { return Utils.FromJson<Plugin>(json); }
	}
}
