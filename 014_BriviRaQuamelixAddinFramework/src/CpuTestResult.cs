namespace BriviRa.Quamelix.AddinFramework
{
	using System;

	/// <summary>
	/// The host's CPU test result in percent: the whole load while streaming, and the encoding
	/// load per unit of the plug-in's base pixel rate.
	/// </summary>
	[Serializable]
	public class CpuTestResult
	{
		public float total;
		public float encoding;
	}
}
