/*
 * Plain data holders for a bandwidth test dialog and its events: the options passed in, progress
 * and result event arguments, channel-save and channel-change notifications, and a set of link
 * colors. They carry no logic beyond string formatting. The progress arguments extend the result
 * arguments, so one progress ToString prints the result fields followed by the progress fields.
 */
namespace BriviRa.Quamelix.AddinFramework
{
	using System;
	using System.Windows.Forms;

	public class TestBandwidthDialogOptions
	{
		public string MaxBitrate { get; set; }
		public bool AutoClose { get; set; }
		public bool UseCoreBwTestUi = false;
		public bool OpenDetails { get; set; }
		public bool AutoCloseWithDetailsOpen { get; set; }
		public bool HideCloseButton { get; set; }
		public bool HideLogsLink { get; set; }
		public bool HideLine1 { get; set; }

		/// <summary>
		/// Thresholds are fractions of one, so the defaults are 96% for green and 95% for yellow.
		/// </summary>
		public float MinGreenPct = 0.96f;
		public float MinYellowPct = 0.95f;
		public string LogFile { get; set; }

		public Form ParentForm { get; set; }
		public bool UseChannelPropsFromParentForm { get; set; }

		public bool pvDebug = false;
		public bool devDebug = false;

	}




	public class TestBandwidthProgressEventArgs : TestBandwidthEventArgs 
	{
		public BandwidthTester.TestStage Stage { get; set; }
		public int Speed { get; set; }
		public int ElapseCount { get; set; }
		public string StageText { get; set; }
		public int ElapseMax { get; set; }
		public int MaxSpeed { get; set; }

		public override string ToString()
		{
			// The placeholders are numbered out of argument order. {0} is the base ToString
			// output, and ElapseCount, ElapseMax, MaxSpeed, Speed, Stage and StageText follow it.
			return string.Format("{0}, ElapseCount={5}, ElapseMax={6}, MaxSpeed={4}, Speed={3}, Stage={1}, StageText={2}", base.ToString(), Stage, StageText, Speed, MaxSpeed, ElapseCount, ElapseMax);
		}
	}


	public class TestBandwidthEventArgs : EventArgs
	{
		public int SuggestedMaxRate { get; set; }
		public int Dropped { get; set; }
		public int NotDropped { get; set; }
		public int DipCount { get; set; }
		public bool? AutoClose { get; set; }
		public System.Drawing.Image LightImage { get; set; }
		public string BestLocationName { get; set; }
		public string BestLocationUrl { get; set; }
		public bool Canceled { get; set; }
		public System.Collections.Generic.List<int> Readings { get; set; }
		public Light Light { get; set; }
		public string LogFile { get; set; }
		public string Status { get; set; }
		public int AverageDataRate { get; set; }

		public override string ToString()
		{
			// Null reference fields format as empty text, so this can run on a partly filled
			// instance without throwing.
			return string.Format("AutoClose={0}, BestLocationName={1}, BestLocationUrl={2}, Canceled={3}, DipCount={4}, Dropped={5}, Light={6}, LogFile={7}, NotDropped={8}, Readings={9}, Status={10}, SuggestedMaxRate={11}, AverageDataRate={12}", AutoClose, BestLocationName, BestLocationUrl, Canceled, DipCount, Dropped, Light, LogFile, NotDropped, Readings, Status, SuggestedMaxRate, AverageDataRate);
		}

	}

	public class SaveChannelsEventArgs : EventArgs
	{
		public bool ShowWidgetsOffer { get; set; }

		public string RelatedWidgetsCsv { get; set; }

		public string ServiceName { get; set; }
	}


	/// <summary>
	/// As a struct it is copied on assignment, so changing a copy leaves the source unchanged.
	/// </summary>
	public struct LinkColors
	{
		public System.Drawing.Color ActiveLinkColor { get; set; }
		public System.Drawing.Color LinkColor { get; set; }
		public System.Drawing.Color DisabledLinkColor { get; set; }
		public System.Drawing.Color VisitedLinkColor { get; set; }
	}


	public class ChannelsChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The list is stored as given, with no null check.
		/// </summary>
		public ChannelsChangedEventArgs(ChannelList channelList)
		{
			ChannelList = channelList;
		}

		public ChannelList ChannelList
		{ get; set; }
	}
}
