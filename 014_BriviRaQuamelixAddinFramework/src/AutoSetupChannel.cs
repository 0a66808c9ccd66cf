namespace BriviRa.Quamelix.AddinFramework
{
	using System.ComponentModel;
	using System.Linq;

	/// <summary>
	/// A channel's setup wizard: the settings dialog that chooses a resolution and bitrate from a
	/// bandwidth test. The resolutions offered are the defaults (what the provider supports for the
	/// codec, else the host's list), with the included ones added and the excluded ones taken out.
	/// </summary>
	public class AutoSetupChannel : ChannelProps, IAutoSetupChannel
	{
		/// <summary>
		/// How the wizard was opened: at the start while adding a channel, from a link in the
		/// settings, or for a new channel.
		/// </summary>
		public static class Modes
		{
			public const byte Startup = 0;
			public const byte ManualSetup = 1;
			public const byte New = 2;
		}

		private ResolutionList _defaultResolutions;
		private int? _maxBitrate;

		public AutoSetupChannel()
			: base()
		{
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte Mode { get; set; } = Modes.Startup;

		/// <summary>
		/// The highest bitrate (kbps) that the bandwidth test tries.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MaxBitrate
		{
			get { return _maxBitrate ?? DefaultHighestBitrate; }
			set { _maxBitrate = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ResolutionList ExcludedResolutions { get; set; }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ResolutionList IncludedResolutions { get; set; }

		/// <summary>
		/// Read once from the provider's supported resolutions for the channel's codec, or the
		/// host's list when the provider names none, ordered from the smallest. Assigning it keeps
		/// the list given.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ResolutionList DefaultResolutions
		{
			get
			{
				if (_defaultResolutions == null && !IsDesignerHosted)
				{
					// Before a channel is given (a wizard sizing itself while it is built), the
					// codec of the provider's default channel.
					string codec = Channel != null && !string.IsNullOrEmpty(Channel.VCodec) ? Channel.VCodec : DefaultCodec ?? (OAuth != null ? ChannelDefaults2.VCodec : null);
					ResolutionList list = OAuth.GetSupportedResolutions(codec);
					if ((list == null || list.Count == 0) && Host != null && Host.AllResolutions != null)
						list = (ResolutionList)Host.AllResolutions.Clone();
					if (list != null) list.Sort();
					_defaultResolutions = list;
				}
				return _defaultResolutions;
			}
			set { _defaultResolutions = value; }
		}

		/// <summary>
		/// The defaults with the included resolutions added and the excluded ones removed, ordered
		/// from the smallest.
		/// </summary>
		[Browsable(false)]
		public ResolutionList SelectedResolutions
		{
			get
			{
				var selected = new ResolutionList();
				if (DefaultResolutions != null) selected.AddRange(DefaultResolutions);
				if (IncludedResolutions != null)
					selected.AddRange(IncludedResolutions.Where(r => !selected.Any(s => SameSize(s, r))));
				if (ExcludedResolutions != null)
					selected.RemoveAll(s => ExcludedResolutions.Any(r => SameSize(s, r)));
				selected.Sort();
				return selected;
			}
		}

		/// <summary>
		/// The most pixels a stream of dataRate kbps carries, as the host reckons it (0 without a
		/// host). A wizard may refine it with its own resolution table.
		/// </summary>
		protected internal virtual long GetMaxPixelsByDataRate(int dataRate)
		{
			return Host != null ? Host.GetMaxPixelsByDataRate(dataRate) : 0;
		}

		private static bool SameSize(Resolution a, Resolution b)
		{
			return a != null && b != null && a.Width == b.Width && a.Height == b.Height;
		}
	}
}
