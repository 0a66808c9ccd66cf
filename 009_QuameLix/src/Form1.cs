using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace QuameLix
{
	/// <summary>
	/// The helper's window. Program builds it off-screen, hands it the start arguments and runs it only
	/// when the process that started this one is the parent that the PID: argument names.
	/// </summary>
	internal class Form1 : Form
	{
		/// <summary>
		/// Id of the process that started the helper, from the PID: argument (0 if not given).
		/// </summary>
		internal int ParentProcessId { get; set; }

		/// <summary>
		/// The game source this helper serves, from the GUID: argument.
		/// </summary>
		internal string GameSourceGuid { get; set; }

		/// <summary>
		/// Folder name of the game source (FDR: argument).
		/// </summary>
		internal static string GSBaseFolderName { get; set; }

		/// <summary>
		/// Name of the game source DLL (GSN: argument).
		/// </summary>
		internal static string GSDllName { get; set; }

		/// <summary>
		/// Root folder of the game source's config (GSR: argument).
		/// </summary>
		internal static string GSRootFolder { get; set; }

		internal Form1(bool showInTaskbar)
		{
			ShowInTaskbar = showInTaskbar;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ClientSize = new Size(1, 1);
			Text = "QuameLix";
		}

		/// <summary>
		/// True when ParentProcessId is the id of the process that started this one.
		/// </summary>
		internal bool IsParentProcessValid()
		{
			if (ParentProcessId <= 0)
			{
				Utils.WriteToDebugView("No parent process id given");
				return false;
			}

			uint realParentId = Utils.GetParentProcessId((uint)System.Diagnostics.Process.GetCurrentProcess().Id);
			if (realParentId != (uint)ParentProcessId)
			{
				Utils.WriteToDebugView(string.Format(CultureInfo.InvariantCulture, "Parent process {0} is not the one given ({1})", realParentId, ParentProcessId));
				return false;
			}
			return true;
		}
	}
}
