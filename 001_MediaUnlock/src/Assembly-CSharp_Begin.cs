namespace MediaUnlock
{
	using System;
	using System.Runtime.InteropServices;
	using ZenbeTro;

internal static class MediaGraphHelper
{
	private static VHCOMMediaLibUnlockClass unlockObject;

	private static VHCOMGraphClass[] graphs = new VHCOMGraphClass[2];

	internal static void Unlock()
	{
		MediaGraphHelper.unlockObject = new VHCOMMediaLibUnlockClass();
		MediaGraphHelper.unlockObject.special_unlock("UNLOCK_KEY_PLACEHOLDER", "LICENSEE_PLACEHOLDER");
	}

	internal static void ReleaseUnlock()
	{
		bool flag = (object)MediaGraphHelper.unlockObject != null;
		if (flag)
		{
			bool flag2 = Marshal.IsComObject(MediaGraphHelper.unlockObject) && Marshal.ReleaseComObject(MediaGraphHelper.unlockObject) != 0;
		}
		MediaGraphHelper.unlockObject = null;
	}

	internal static void CreateGraph(int pipeId)
	{
		MediaGraphHelper.CreateGraph(pipeId, false);
	}

	internal static void CreateGraph(object pipeId, bool isSecondary)
	{
		VHCOMGraphClass vhcomgraphClass = new VHCOMGraphClass();
		// Slot 0 holds the primary graph and slot 1 the secondary, so each role keeps at most one
		// graph.
		MediaGraphHelper.graphs[isSecondary ? 1 : 0] = vhcomgraphClass;
		// A pipe id of 3 gives the pipe name \\.\pipe\quamelix.core.capture_3.
		string arg = "\\\\.\\pipe\\quamelix.core.capture_{0}";
		vhcomgraphClass.Init(string.Format(arg, pipeId));
		vhcomgraphClass.set_PropertyStr("media_capture_module", "main.cpp_sys_sndloopback");
	}

	internal static void ReleaseGraph()
	{
		MediaGraphHelper.ReleaseGraph(false);
	}

	internal static void ReleaseGraph(bool isSecondary)
	{
		VHCOMGraphClass vhcomgraphClass = MediaGraphHelper.graphs[isSecondary ? 1 : 0];
		bool flag = vhcomgraphClass != null;
		if (flag)
		{
			// The capture module is set to "exit" while the graph reference is still held, before
			// it is released.
			vhcomgraphClass.set_PropertyStr("media_capture_module", "exit");
			bool flag2 = System.Runtime.InteropServices.Marshal.IsComObject(vhcomgraphClass) && System.Runtime.InteropServices.Marshal.ReleaseComObject(vhcomgraphClass) == 0;
		}
		// The slot is cleared even when empty, so repeated calls do nothing further.
		MediaGraphHelper.graphs[isSecondary ? 1 : 0] = null;
	}
}

internal class AssemblyInfoAttribute : Attribute
{
	public AssemblyInfoAttribute(string str)
	{
	}
}

}
