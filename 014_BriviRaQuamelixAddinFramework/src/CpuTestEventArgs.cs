namespace BriviRa.Quamelix.AddinFramework
{
	using System;

	/// <summary>
	/// Progress of the host's CPU test: samples taken so far and the last readings in percent.
	/// </summary>
	public class CpuTestEventArgs : EventArgs
	{
		public int SamplingCount { get; set; }
		public float CpuTotalPercent { get; set; }
		public float CpuEncodingPercent { get; set; }
	}
}
