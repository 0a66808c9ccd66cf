/*
 * Passes each OAuth call to the base class, except ShowAds. ShowAds first checks the ads state on
 * the stream monitor and refuses a new batch while ads are running. Otherwise it marks ads as
 * running, stores the countdown length and the UTC start time, and then calls the base.
 */
using System;
using System.Collections.Generic;

using BriviRa.Quamelix.AddinFramework;

namespace BriviRa.StreamingSdk
{
	public class StreamAuth : OAuth
	{
		public StreamAuth() { }

		public Channel Channel { get; set; }

		public override bool CheckRtmp()
		{
			return base.CheckRtmp();
		}

		public override Dictionary<string, string> GetChannels()
		{
			return base.GetChannels();
		}

		public override bool GetRtmp(out string rtmpUrl, out string streamName)
		{
			return base.GetRtmp(out rtmpUrl, out streamName);
		}

		public override Dictionary<string, string> GetRtmpTargets()
		{
			return base.GetRtmpTargets();
		}

		public override bool ShowAds(Channel channel, ref ushort length, IStreamStat streamStat)
		{
			bool gotFreeSlot = true;

			// Check status
			var monitor = streamStat as StreamMonitor;
			// When streamStat is not a StreamMonitor, no state is checked or recorded and the base
			// alone decides.
			if (monitor != null)
			{
				if (monitor.IsAdsRunning)
				{
					gotFreeSlot = false; // Since we are already running ads, don't show another batch
				}
				else
				{
					monitor.IsAdsRunning = true;

					monitor.Properties.SetIntegerProperty(StreamMonitor.PropAdsStatusCountdown, length);
					monitor.Properties.SetDateTimeProperty(StreamMonitor.PropAdsStatusStartTime, DateTime.UtcNow);
				}
			}

			// The short-circuit means base.ShowAds is never called while ads are already running.
			return gotFreeSlot && base.ShowAds(channel, ref length, streamStat);
		}
	}
}
