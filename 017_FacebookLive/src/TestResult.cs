using System;
using BriviRa.Quamelix.AddinFramework;

namespace FacebookLive
{
	/// <summary>
	/// The last bandwidth and CPU test of the wizard, kept in the profile as JSON: when it ran, the
	/// measured and recommended bitrates (kbps), the audio bitrate taken off, the CPU result and
	/// the recommended row of the resolution table with its encoder.
	/// </summary>
	public class TestResult
	{
		public DateTime TestTimeStamp;
		public int bitrate;
		public int audio_bitrate;
		public int recommended_bitrate;
		public CpuTestResult cpu;
		public int resfpsindex;
		public string encoder;
	}
}
