namespace BriviRa.Quamelix.AddinFramework
{
	using System;

	/// <summary>
	/// The machine's performance rating (the system assessment's scores, 1.0 to 9.9), as the host
	/// reads it, and what it allows to encode: the CPU score sets the largest frame and the
	/// largest pixel rate (pixels a second).
	/// </summary>
	[Serializable]
	public class WinSPR
	{
		public float CPUScore { get; set; }
		public float D3DScore { get; set; }
		public float DiskScore { get; set; }
		public float GraphicsScore { get; set; }
		public float MemoryScore { get; set; }
		public float WinSPRLevel { get; set; }

		/// <summary>
		/// CPU score thresholds and the frame (pixels) and pixel rate each allows.
		/// </summary>
		private static readonly float[] ScoreSteps = { 0F, 5.0F, 6.5F, 7.5F };
		private static readonly long[] MaxPixelsByStep = { 1280 * 720, 1920 * 1080, 1920 * 1080, 2560 * 1440 };
		private static readonly long[] MaxPixelRateByStep = { 1280L * 720 * 30, 1920L * 1080 * 30, 1920L * 1080 * 60, 2560L * 1440 * 60 };

		private int Step
		{
			get
			{
				int step = 0;
				for (int i = 0; i < ScoreSteps.Length; i++)
					if (CPUScore >= ScoreSteps[i]) step = i;
				return step;
			}
		}

		/// <summary>
		/// Whether a frame of this many pixels can be encoded.
		/// </summary>
		public bool IsResCapable(long pixels)
		{
			return pixels <= MaxPixelsByStep[Step];
		}

		/// <summary>
		/// Whether frames of this size can be encoded at this rate.
		/// </summary>
		public bool IsFpsCapable(decimal fps, int width, int height)
		{
			long pixels = (long)width * height;
			return IsResCapable(pixels) && pixels * fps <= MaxPixelRateByStep[Step];
		}
	}
}
