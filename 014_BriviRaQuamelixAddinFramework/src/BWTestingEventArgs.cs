/*
 * EventArgs with a poll interval in milliseconds and average bytes sent per second.
 */
using System;

namespace BriviRa.Quamelix.AddinFramework
{
    public class BWTestingEventArgs : EventArgs
    {
        public int TestingPollMs { get; set; }
        public int AvgSendBytesPerSec { get; set; }

        public BWTestingEventArgs()
        {
        }
    }
}
