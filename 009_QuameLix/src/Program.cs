/*
 * Main lets only one copy of the app run at a time, using a named system mutex. It passes the
 * startup arguments to StaticClass.LoginParams, builds the main form off-screen and copies
 * prefixed arguments into the form and into static fields. If the form reports a valid parent
 * process, it installs the exception handlers and runs the message loop.
 */
using System;
using QuameLix.CommonUtils;
using System.Globalization;
using QuameLix.CommonUtils.Exception;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using QuameLix.ControlLibrary.Classes;
using QuameLix.ControlLibrary;
using System.Drawing;

namespace QuameLix
{
	static class Program
	{
		/// <summary>
		/// These are expression-bodied, so the configuration is read again on every access and
		/// never cached.
		/// </summary>
		internal static bool pvDebug => StaticClass.CheckConfig("", "pvdebug", false);
		internal static bool devDebug => StaticClass.CheckConfig("", "devdebug", false);

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			//allow only 1 instance of this exe
			bool bOne;
			// bOne is true only when this call created the mutex, so a second launch skips
			// straight to releasing its handle.
			Mutex mu = new Mutex(true, "E3DD902B-9081-46d6-8F59-22BB54D5AC2B", out bOne);
			if (bOne)
			{
				// This must run before anything reads configuration, because the setter fills the
				// startup dictionary and loads the settings file that CheckConfig uses.
				StaticClass.LoginParams = args;

				Form1 f1 = new Form1(false)
				{
					StartPosition = FormStartPosition.Manual,
					Location = new Point(-4096, -4096)
				};

				// parse parameters      
				if (args != null && args.Length > 0)
				{
					foreach (string strArg in args)
					{
						if (strArg.StartsWith("PID:", StringComparison.OrdinalIgnoreCase))
						{
							string[] strs = strArg.Split(':');
							// For "PID:1234", strs[1] is "1234". A value that fails to parse
							// leaves ParentProcessId unchanged.
							if (int.TryParse(strs[1], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out int iProcessId))
							{
								f1.ParentProcessId = iProcessId;
							}
						}
						else if (strArg.StartsWith("hwnd:", StringComparison.OrdinalIgnoreCase))
						{
							string[] strs = strArg.Split(':');

							if (long.TryParse(strs[1], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out long ptr))
							{
								hWnd = new IntPtr(ptr);
							}
						}
						else if (strArg.StartsWith("GUID:", StringComparison.OrdinalIgnoreCase))
						{
							string[] strs = strArg.Split(':');
							f1.GameSourceGuid = strs[1];
						}
						else if (strArg.StartsWith("MCV:", StringComparison.OrdinalIgnoreCase)) // mainclient version number
						{
							StaticClass.MainClientVersion = new Version(strArg.Split(':')[1]);
						}
						else if (!string.IsNullOrEmpty(strArg))
						{
							// The split is limited to two parts, so the value keeps its own
							// colons. For example, "GSR:C:\cfg" gives the key "GSR" and the value
							// "C:\cfg".
							string[] strVal = strArg.Split(new[] { ':' }, 2);
							if (strVal != null && strVal.Length >= 2 && !string.IsNullOrEmpty(strVal[0]) && !string.IsNullOrEmpty(strVal[1]))
							{
								// "FDR" stands for FolderName
								if (strVal[0].Equals("FDR", StringComparison.OrdinalIgnoreCase))
									Form1.GSBaseFolderName = strVal[1];
								else if (strVal[0].Equals("GSN", StringComparison.OrdinalIgnoreCase))
									Form1.GSDllName = strVal[1]; // Name of the source DLL
								else if (strVal[0].Equals("GSR", StringComparison.OrdinalIgnoreCase))
									Form1.GSRootFolder = strVal[1]; // config root folder
							}
						}
					}
				}
				// When this check fails, no handlers are installed and Main falls through to
				// release the mutex.
				if (f1.IsParentProcessValid())
				{
					UnhandledException.Instance.AddSentryHandler();
					UnhandledException.Instance.AppName = "QuameLix Broadcaster";
					UnhandledException.Instance.ContactInfo = "https://forum.example/bc (or contact the Support Team at support@forum.example)";
					UnhandledException.Instance.DialogIcon = Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location);
					UnhandledException.Instance.AddHandler();
					Application.Run(f1);
				}
			}
			mu.Close();
		}

		/// <summary>
		/// This is set only by a "hwnd:" argument that parses as a long, and otherwise stays
		/// IntPtr.Zero.
		/// </summary>
		internal static IntPtr hWnd = IntPtr.Zero;
	}
}
