/*
 * Turns painting of a window off and back on by sending it the Win32 WM_SETREDRAW message. Calls
 * should be paired, suspend before a batch of changes and resume after. The Control and Form
 * resume overloads also call Refresh, so changes made while suspended get painted.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace BriviRa.Quamelix.AddinFramework
{
	public static class DrawingControl
	{
		private const int WM_SETREDRAW = 11;
		[DllImport("user32.dll")]
		private static extern int SendMessage(IntPtr hWnd, Int32 wMsg,
							  bool wParam, Int32 lParam);

		//SuspendDrawing
		public static void SuspendDrawing(IntPtr handle)
		{
			// Passing false as wParam tells the window to stop redrawing itself until a later
			// true.
			int oldvalue = SendMessage(handle, WM_SETREDRAW, false, 0);
		}

		public static void SuspendDrawing(Control parent)
		{
			SuspendDrawing(parent.Handle);
		}

		public static void SuspendDrawing(Form form)
		{
			SuspendDrawing(form.Handle);
		}

		//ResumeDrawing
		public static void ResumeDrawing(IntPtr handle)
		{
			SendMessage(handle, WM_SETREDRAW, true, 0);
		}

		public static void ResumeDrawing(Control parent)
		{
			ResumeDrawing(parent.Handle);
			parent.Refresh();
		}

		public static void ResumeDrawing(Form form)
		{
			ResumeDrawing(form.Handle);
			form.Refresh();
		}
	}
}
