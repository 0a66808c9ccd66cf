namespace BriviRa.Quamelix.AddinFramework.Classes
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Reflection;

	/// <summary>
	/// The framework's view of the installed add-ins: which plug-in folder serves a channel's
	/// service, whether a plug-in was built for this framework, and the debug switch.
	/// </summary>
	public static class CoreAddinManager
	{
		/// <summary>
		/// Set from the "devdebug" start option: more detail in the debug view.
		/// </summary>
		public static bool devDebug;

		/// <summary>
		/// Social sign-in services and the channel service that each one signs in.
		/// </summary>
		private static readonly Dictionary<string, string> socialLoginServices = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
		{
			{ "google", "YouTubeLive" },
			{ "youtube", "YouTubeLive" },
			{ "facebook", "FacebookLive" },
			{ "twitch", "Twitch" },
			{ "kick", "Kick" },
			{ "dailymotion", "DailyMotion" },
			{ "vimeo", "Vimeo" },
		};

		/// <summary>
		/// A plug-in's folder (and assembly) is named after the service it serves; the names are
		/// compared ignoring case.
		/// </summary>
		public static bool IsServiceNameMatch(string pluginName, string serviceName)
		{
			if (string.IsNullOrEmpty(pluginName) || string.IsNullOrEmpty(serviceName)) return false;
			return string.Equals(pluginName.Trim(), serviceName.Trim(), StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// The channel service that a social sign-in service signs in; an unknown one is taken as
		/// the service's own name.
		/// </summary>
		public static string GetServiceNameBySocialLogin(string socialLoginService)
		{
			if (string.IsNullOrEmpty(socialLoginService)) return "";
			string serviceName;
			return socialLoginServices.TryGetValue(socialLoginService, out serviceName) ? serviceName : socialLoginService;
		}

		public static bool IsVersionCompatible(string assemblyPath)
		{
			string version;
			return IsVersionCompatible(assemblyPath, out version);
		}

		/// <summary>
		/// A plug-in is compatible when it is a readable assembly whose reference to this framework
		/// asks for no newer version than the one running. version receives the plug-in's file
		/// version (its assembly version when it has none).
		/// </summary>
		public static bool IsVersionCompatible(string assemblyPath, out string version)
		{
			version = null;
			try
			{
				if (!File.Exists(assemblyPath)) return false;
				AssemblyName plugin = AssemblyName.GetAssemblyName(assemblyPath);
				string fileVersion = FileVersionInfo.GetVersionInfo(assemblyPath).FileVersion;
				version = !string.IsNullOrEmpty(fileVersion) ? fileVersion.Replace(", ", ".") : plugin.Version.ToString();

				AssemblyName framework = typeof(CoreAddinManager).Assembly.GetName();
				// an assembly of that name read before (another copy of the plug-in) is reused
				Assembly loaded = AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies().FirstOrDefault(a => a.FullName == plugin.FullName)
					?? Assembly.ReflectionOnlyLoadFrom(assemblyPath);
				AssemblyName reference = loaded.GetReferencedAssemblies().FirstOrDefault(a => a.Name == framework.Name);
				return reference == null || reference.Version == null || reference.Version <= framework.Version;
			}
			catch (Exception ex)
			{
				Utils.WriteToDebugView(string.Format("IsVersionCompatible {0}: {1}", assemblyPath, ex.Message));
				return false;
			}
		}
	}
}
