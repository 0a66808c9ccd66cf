/*
 * Result holder with connection and publish outcome flags, a readings list that stays null until
 * assigned, and an average send rate in kilobits per second.
 */
using System.Collections.Generic;

namespace BriviRa.Quamelix.AddinFramework
{
    public class BWTestResult
    {
        public bool ConnectionRejected { get; set; }
        public bool ConnectionSuccess { get; set; }
        public bool PublishStarted { get; set; }
        public bool PublishRejected { get; set; }

        public List<long> Readings { get; set; }
        public long AvgSendKilobitsPerSecond { get; set; }


        public BWTestResult()
        {
        }
    }
}
