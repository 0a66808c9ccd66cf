using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QuameLix.CommonUtils;
using QuameLix.CommonUtils.App;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.Classes;
using CustomConfig = QuameLix.CommonUtils.App.CustomConfig;

namespace QuameLix
{
	/// <summary>
	/// Global settings for the broadcaster; most values are read from config or the startup
	/// arguments on first use and then cached.
	/// </summary>
	internal class StaticClass
	{
		#region properties
		internal static System.Xml.XmlDocument CustomSettings => CustomConfig.CustomSettings;

		public static Version MainClientVersion;

		static private Dictionary<string, string> loginParamsDic;
		static private string baseAppPath = null;
		/// <summary>
		/// The "main" path, which should contain the exe files
		/// </summary>
		internal static string BaseAppPath
		{
			get
			{
				// Computed once and cached, so it reflects loginParamsDic as it was on the first
				// read.
				if (string.IsNullOrEmpty(baseAppPath))
				{
					string myPath = System.Windows.Forms.Application.StartupPath;

					//Check if the "PID" launch parameter's value corresponds to the actual Process ID of an encoder that 
					//we may need to inject into later on
					int parentPid = 0;
					string strPid = "";
					if (loginParamsDic != null && loginParamsDic.ContainsKey("PID"))
					{
						strPid = loginParamsDic["PID"];
					}
					// When PID is missing or invalid, parentPid stays 0 and the parent is treated
					// as 32-bit.
					int.TryParse(strPid, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out parentPid);

					bool isParent64bit = false;
					bool isMe64bit = Environment.Is64BitProcess;
					if (parentPid > 0)
					{
						string mainEncoderPath = Utils.GetProcessExePath((uint)parentPid);
						Trace.WriteLine("myParentPath2" + mainEncoderPath);
						if (!string.IsNullOrEmpty(mainEncoderPath))
						{
							mainEncoderPath = Path.GetDirectoryName(mainEncoderPath);
							// Bitness is inferred from the folder. A parent in the same folder has
							// our bitness; a parent in any other folder is assumed to have the
							// opposite one.
							isParent64bit = mainEncoderPath.Equals(myPath, StringComparison.InvariantCultureIgnoreCase) ? isMe64bit : !isMe64bit;
						}
						else
						{
							// Fallback when the exe path cannot be read; if OpenProcess fails,
							// isParent64bit stays false.
							IntPtr procHandle = WinApi.OpenProcess(WinApi.ProcessAccessFlags.All, false, parentPid);
							if (procHandle != IntPtr.Zero)
							{
								isParent64bit = WinApi.Is64BitProcess(procHandle);
								WinApi.CloseHandle(procHandle);
							}
						}
					}

					//Same-bitness: myPath is enough
					if (isParent64bit == isMe64bit)
					{
						baseAppPath = Path.Combine(myPath);
					}
					else  //opposite bitness: base path is the parent folder
					{
						// With opposite bitness this exe is taken to live one folder below the
						// base, so the base is the parent folder.
						baseAppPath = Path.Combine(myPath, "..\\");
					}
				}
				return baseAppPath;
			}
		}

		static private string[] loginParams;
		/// <summary>
		/// forwarded startup args - to our child(ren)
		/// </summary>
		internal static string[] LoginParams
		{
			get { return loginParams; }
			set
			{
				loginParams = value;

				// Without arguments, loginParamsDic keeps its previous value (null at first), so
				// PID and MCV lookups find nothing.
				if (loginParams != null && loginParams.Count() > 0)
				{
					loginParamsDic = Utils.SplitStartArgs(loginParams, null);
					CustomConfig.LoadStartupDic(loginParamsDic);
				}
				CustomConfig.ClientName = "broadcaster";
				// Reading BaseAppPath here fixes its cached value, using the PID from the
				// dictionary that was just built.
				CustomConfig.LoadCustomSettings(Path.Combine(BaseAppPath, "XmlSettings2.xml"));

				//reading the Main Client Version
				string version = null;
				// A version from the MCV argument parsed in Main wins over the raw dictionary
				// value.
				if (MainClientVersion == null)
				{
					if (loginParamsDic != null && loginParamsDic.ContainsKey("MCV"))
					{
						version = loginParamsDic["MCV"];
					}
				}
				else
				{
					version = MainClientVersion.ToString();
				}

				VersionUtil.ClientVersion = version;

				//adjust static ControlLibrary variables
				CefControl.DebugLevel = DebugLevel;
				CefControl.DevDebug = Program.devDebug;
				CefControl.PvDebug = Program.pvDebug;
				CefControl.DebugLevel = DebugLevel;

				ControlLibrary.Classes.StaticClass.WriteToDebugViewFile = CheckConfig("WRITETODEBUGVIEWFILE", "writetodebugviewfile", false);
				ControlLibrary.Classes.StaticClass.LogFileFullPath = CheckConfig("DEBUGLOGFILEFULLPATH", "debuglogfilefullpath", "");

			}
		}
		/// <summary>
		/// Check if the argument/configKey exists in the config file. if it does, use the configKey value, and then if it doesn't, check for the corresponding argument value (starupArgsKey). If both configKey and startupArgsKey doesn't exist use the default value.
		/// If defaultValIfInvalid is not provided, it defaults to defaultValIfAbsent
		/// </summary>
		/// <typeparam name="T">Type of value we're interested in</typeparam>
		/// <param name="configKey">Key in the XmlSettings2.xml to check for. Leave blank or set null if there is no configKey equivalent</param>
		/// <param name="startupArgsKey">Key to check for in the starartup parameters. Leave blank or set null if there is no startupArgsKey equivalent</param>
		/// <param name="defaultValIfAbsent">What to return if both configKey and starupArgsKey aren't found, and no valid value</param>
		/// <returns>Read and valid value</returns>
		internal static T CheckConfig<T>(string configKey, string startupArgsKey, T defaultVal)
		{
			return CheckConfig(configKey, startupArgsKey, defaultVal, defaultVal);
		}
		internal static T CheckConfig<T>(string configKey, string startupArgsKey, T defaultValIfAbsent, T defaultValIfInvalid)
		{
			return CustomConfig.CheckConfig(configKey, startupArgsKey, defaultValIfAbsent, defaultValIfInvalid);
		}

		private static int? gsInjectSleepTime = null;
		internal static int GsInjectSleepTime
		{
			get
			{
				if (gsInjectSleepTime == null)
					gsInjectSleepTime = CheckConfig("GSINJECTSLEEPTIME", "gsinjectsleeptime", 3000);
				return gsInjectSleepTime.Value;
			}
		}
		private static bool? appStoreGameAutoInject = null;
		internal static bool AppStoreGameAutoInject
		{
			get
			{
				if (appStoreGameAutoInject == null)
					appStoreGameAutoInject = CheckConfig("APPSTOREGAMEAUTOINJECT", "appstoregameautoinject", true);
				return appStoreGameAutoInject.Value;
			}
		}
		private static string appStorePath = null;
		internal static string AppStorePath
		{
			get
			{
				if (appStorePath == null)
					appStorePath = CheckConfig("APPSTOREPATH", "appstorepath", "\\WindowsApps\\");
				return appStorePath;
			}
		}
		private static string appStoreHostExeName = null;
		internal static string AppStoreHostExeName
		{
			get
			{
				if (appStoreHostExeName == null)
					appStoreHostExeName = CheckConfig("APPSTOREHOSTEXENAME", "appstorehostexename", "ApplicationFrameHost");
				return appStoreHostExeName;
			}
		}
		private static List<string> appStoreAutoInjectExcludedExeNames = null;
		internal static List<string> AppStoreAutoInjectExcludedExeNames
		{
			get
			{
				if (appStoreAutoInjectExcludedExeNames == null)
					appStoreAutoInjectExcludedExeNames = CheckConfig("APPSTOREAUTOINJECTEXCLUDEDEXENAMES", "appstoreautoinjectexcludedexenames", "WinStore.Mobile.exe|SkypeHost.exe").Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries).ToList();
				return appStoreAutoInjectExcludedExeNames;
			}
		}
		private static uint? appStoreAutoInjectMaxTryCount = null;
		internal static uint AppStoreAutoInjectMaxTryCount
		{
			get
			{
				if (appStoreAutoInjectMaxTryCount == null)
					appStoreAutoInjectMaxTryCount = CheckConfig("APPSTOREAUTOINJECTMAXTRYCOUNT", "appstoreautoinjectmaxtrycount", 0U);
				return appStoreAutoInjectMaxTryCount.Value;
			}
		}
		private static string gameDllList = null;
		internal static string GameDllList
		{
			get
			{
				if (gameDllList == null)
				{
					gameDllList = CheckConfig("GAMEDLLLIST", "gamedlllist", "d3d8.dll|d3d9.dll|dxgi.dll|ogl32.dll");
				}
				return gameDllList;
			}
		}
		private static string gameSourceFolder = null;
		internal static string GameSourceFolder
		{
			get
			{
				if (gameSourceFolder == null)
				{
					// An empty string is cached like any other value, since only null triggers a
					// re-read.
					gameSourceFolder = CheckConfig("GAMESOURCE32FOLDER", "gamesource32folder", "", "");
				}
				return gameSourceFolder;
			}
		}
		private static List<string> gameSourceDLLNames = null;
		internal static List<string> GameSourceDLLNames
		{
			get
			{
				if (gameSourceDLLNames == null)
				{
					string strDLLs = CheckConfig<string>("GAMESOURCE32DLLNAMES", "gamesource32dllnames", "", "");
					string[] strDllArray = strDLLs.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
					gameSourceDLLNames = new List<string>();
					foreach (string strDLLName in strDllArray)
						gameSourceDLLNames.Add(strDLLName);
				}
				return gameSourceDLLNames;
			}
		}
		private static bool? useDX12 = null;
		internal static bool UseDX12
		{
			get
			{
				if (useDX12 == null)
				{
					useDX12 = StaticClass.CheckConfig("", "DX12", false);
				}
				return useDX12.Value;
			}
		}

		private static string debugLevel = null;
		/// <summary>
		/// 0 no info, 1 max info
		/// </summary>
		internal static string DebugLevel
		{
			get
			{
				// An empty config value is not cached, so it is looked up again on every read.
				if (String.IsNullOrEmpty(debugLevel))
				{
					string debugLevLocal = CheckConfig("WRITETODEBUGVIEW", "writetodebugview", String.Format("default|exception|startstream|userMessage|component{0}", Program.devDebug ? "|devdebug" : ""));
					// The case-sensitive words "all" and "none" are mapped to the numeric levels 1
					// and 0.
					if (debugLevLocal.Equals("all")) debugLevLocal = "1";
					else if (debugLevLocal.Equals("none")) debugLevLocal = "0";
					debugLevel = debugLevLocal;
				}
				return debugLevel;
			}
		}



		/// <summary>
		/// These matches are case-sensitive as written; callers should compare lowercased text.
		/// </summary>
		internal static string[] NegativeValues = new string[] { "no", "0", "false" };
		internal static string[] PositiveValues = new string[] { "yes", "1", "true" };

		private static string logPrefix = null;
		internal static string LogPrefix
		{
			get
			{
				if (String.IsNullOrEmpty(logPrefix))
				{
					logPrefix = CheckConfig("LOGPREFIX", "logprefix", "XBC DEBUG: ");
				}
				return logPrefix;
			}
		}
		#endregion
	}
}
