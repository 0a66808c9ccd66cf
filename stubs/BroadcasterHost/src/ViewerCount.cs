// Part of the broadcaster core's stand-in (see Program.cs): the viewer count that the core shows for
// a live output, read from the IStreamStat that the plug-in's settings class creates for it
// (ChannelProps.CreateStreamMonitor with the channel's stream channel: the live run's, or one made
// for the read) once the monitor has polled.
using System;
using System.Threading;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;

namespace BroadcasterHost
{
    internal static class ViewerCount
    {
        /// <summary>
        /// The count after the monitor's first polls (up to wait); null when the plug-in gives no
        /// monitor or counts no viewers. For an output that the plug-in finds live itself: a monitor
        /// of fresh settings, run for the wait.
        /// </summary>
        public static int? Read(HostActions actions, Channel channel, TimeSpan wait)
        {
            var plugin = actions.Catalog.FindFor(channel);
            if (plugin == null)
                throw new InvalidOperationException("No plug-in for the service " + channel.ServiceName);
            using (var props = actions.CreateSettings(plugin, channel, false))
            {
                IStreamStat stat = props.CreateStreamMonitor(channel.StreamChannel);
                if (stat == null || !stat.SupportViewerCount)
                    return null;
                stat.Start();
                try
                {
                    return Wait(actions.Host, channel, stat, wait);
                }
                finally
                {
                    stat.Stop();
                }
            }
        }

        /// <summary>
        /// The count of a running monitor once it reports one (up to wait), recorded; null when it
        /// counts no viewers.
        /// </summary>
        public static int? Wait(StandInHost host, Channel channel, IStreamStat stat, TimeSpan wait)
        {
            if (stat == null || !stat.SupportViewerCount)
                return null;
            var until = DateTime.UtcNow + wait;
            while (stat.Viewers == 0 && DateTime.UtcNow < until)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            host.Record("viewers", StandInHost.ChannelText(channel) + ": " + stat.Viewers);
            return stat.Viewers;
        }
    }
}
