using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using QuameLix.ControlLibrary;
using BriviRa.Quamelix.AddinFramework.Classes;
using System.Drawing;

namespace BriviRa.Quamelix.AddinFramework
{
    public class StartStreamArgs
    {
        /// <summary>
        /// Represents the Channel used for streaming.
        /// </summary>
        public Channel Channel;
        /// <summary>
        /// Copy rtmp info to clipboard if quamelix broadcaster fails to launch?
        /// </summary>
        public bool CopyToClipboard;
        /// <summary>
        /// Modify broadcaster settings.
        /// </summary>
        public bool EditBroadcastXml;
        /// <summary>
        /// The RTMP URL to be used when starting a new stream.
        /// </summary>
        public string RtmpUrl;
        /// <summary>
        /// The stream name to be ysed when starting a new stream.
        /// </summary>
        public string StreamName;
        /// <summary>
        /// Link to be shown to public when viewing the stream. Updated by the call back.
        /// </summary>
        public string ShareLink;
        /// <summary>
        /// Represents the Monitoring object.
        /// </summary>
        public IStreamStat StreamMonitor;

        private string _flashUserAgent;

        /// <summary>
        /// Needs Broadcaster 1496 or better to work. Overrides channel setting if not empty. Channel setting overrides config flag FLASHUSERAGENT if channel is not empty. FlashUserAgent overrides all others.
        /// For streaming to own flash-enabled webpage or for ingests like ustream which like to validate domain leave empty.
        /// </summary>
        public string FlashUserAgent
        {
            get { return _flashUserAgent; }
            set 
            { 
                // Copied into Channel only at set time. Assign Channel first; a Channel set later
                // does not receive this value.
                _flashUserAgent = value; 
                if (Channel != null)
                    Channel.FlashUserAgent = _flashUserAgent;
            }
        }


        /// <summary>
        /// Represents a snapshot copy of the ping table (with headers) with the following fetched information: Server, TCPPacketLoss, UDPPacketLoss, UDPPacketLoss2seq, Latency, DroppedFrames, CPUUsage, Uptime, Status, Ingests, and Syscodes(User, System).
        /// </summary>
        public string[][] PingTable;

        /// <summary>
        /// Will be non-null if unhandled error occurs. Check if non-null to verify if stream started correctly.
        /// </summary>
        public Exception Exception;

        public bool dontUseHwCodec;
        public bool xsplitbwtest;
        public int MaxRtmpResponseTime;

        /// <summary>
        /// Set by ChannelProps when calling StartStream. Dont use.
        /// </summary>
        public object formToBeDisposed;


        /// <summary>
        /// Specify fixed, static, resolution X, if needed
        /// </summary>
        public int padXNeeded = 0;

        /// <summary>
        /// Specify fixed, static, resolution Y, if needed
        /// </summary>
        public int padYNeeded = 0;

        public bool useChannelFPS = false;


        /// <summary>
        /// If auto ingest is true, this will be the name of the selected ingest.
        /// </summary>
        public string AutoIngestName;
        /// <summary>
        /// If auto ingest is true, this will be the url of the selected ingest.
        /// </summary>
        public string AutoIngestUrl;
        /// <summary>
        /// Elapsed wain in auto ingest methods.
        /// </summary>
        public int AutoIngestTime = PingThread.AutoIngestWaitTime;
        
        /// <summary>
        /// This holds info about broadcet thatgets passed from StartStream/StopStream calls into the core manager.
        /// </summary>
        internal bool devDebug;
        /// <summary>
        /// This holds info about broadcet thatgets passed from StartStream/StopStream calls into the core manager.
        /// </summary>
        internal bool pvDebug;

        /// <summary>
        /// Starts null, and the Ingests helpers below throw until a dictionary is assigned.
        /// IngestsAdd also throws on a key already present.
        /// </summary>
        public Dictionary<string, string> Ingests;

        public string IngestPopupUrl;
        public Size IngestPopupSize;


        /// <summary>
        /// Set gui elements visible. This callback is called after a successful connect.
        /// </summary>
        protected internal Action<StartStreamArgs> Callback;

        public void IngestsClear()
        {
            Ingests.Clear();
        }

        public void IngestsAdd(string key, string value)
        {
            Ingests.Add(key, value);
        }

        public void IngestsRemove(string key)
        {
            Ingests.Remove(key);
        }

        /// <summary>
        /// Overrides the (channel.ServiceName Matches SkipStreamPortCheck property), used by CoreAddinManager StartStream to determine if code should check stream port post start stream.
        /// </summary>
        public bool SkipPostStartStreamPortCheck
        {
            get
            {
                // True when either the flag is set or ServiceName matches the configured pattern,
                // so setting false cannot override a match. Channel.ServiceName must not be null
                // when Channel is set.
                return skipPostStartStreamPortCheck || (Channel != null ? Regex.IsMatch(Channel.ServiceName, SkipStreamPortCheck, RegexOptions.IgnoreCase) : false);
            }
            set { skipPostStartStreamPortCheck = value; }
        }
        private bool skipPostStartStreamPortCheck = false;

        private static string skipStreamPortCheck;

        private static string SkipStreamPortCheck
        {
            get
            {
                // Read from config once and kept in a static for the process, so later config
                // changes are ignored. A null result is fetched again on the next get.
                if (skipStreamPortCheck == null)
                    skipStreamPortCheck = StaticClass.CheckConfig<string>("SKIPSTREAMPORTCHECK", "skipstreamportcheck", ".");
                return skipStreamPortCheck;
            }
        }

        /// <summary>
        /// Set in CoreAddinManager Startstream if stream port check determines a port is blocked.
        /// Passes a Callback property, which should be called here, but if caller doesnt, St@rtstream will do it regardless.  
        /// </summary>
        protected internal System.Action<StartStreamArgs> AutoIngestElapsedCallback;

        /// <summary>
        /// Set to true to cancel any special autoIngest stuff if needed.
        /// </summary>
        public bool Cancel;

        /// <summary>
        /// The wait time taken to produce valid AutoIngestname and AutoIngestUrl.
        /// </summary>
        public long AutoIngestElapsedTime;

        /// <summary>
        /// The Ping History if its running.
        /// </summary>
        public DisplayStore PingData;

        /// <summary>
        /// Internal use only
        /// </summary>
        public string OutputId;

        /// <summary>
        /// Max time not spent on PING, in miliseconds.
        /// </summary>
        public ushort PingTimeout = PingThread.PingTimeoutDef;

        /// <summary>
        /// Time between pings, in miliseconds.
        /// </summary>
        public ushort PingInterval = PingThread.PingIntervalDef;

        /// <summary>
        /// Number of ping samples to hold
        /// </summary>
        public ushort PingMaxSamples = 300;

        /// <summary>
        /// Will have the following values if creating a ping table: Index, Number of Ping Samples, Delta Ping Sample, Number of Delta Ping Samples.
        /// </summary>
        public Dictionary<string, object> ExtraMeta = new Dictionary<string, object>();

        public StartStreamArgs()
        {
        }

        public StartStreamArgs(Channel channel, bool copyToClipboard)
            : this()
        {
            // RtmpUrl and StreamName are copied once; later channel changes do not reach them.
            this.Channel = channel;
            CopyToClipboard = copyToClipboard;
            // A null channel leaves RtmpUrl and StreamName null.
            if (channel != null)
            {
                RtmpUrl = channel.RtmpUrl;
                StreamName = channel.StreamName;
            }
        }

        public string ShareLinkNotificationMessage { get; set; }

        public bool SkipShareLinkNotification { get; set; }

        public StartStreamArgs Clone()
        {
            // Shallow copy: Channel, Ingests, ExtraMeta, PingTable, PingData and the callbacks are
            // shared with the original, so changing their contents affects both.
            return MemberwiseClone() as StartStreamArgs;
        }

        internal ChannelProps GetParentProps()
        {
            if (formToBeDisposed == null)
                return null;
            // Also null when the stored object is not a ChannelProps.
            return formToBeDisposed as ChannelProps;
        }

        /// <summary>
        /// Allow suppress prestream dialog display. If disabled, it will be shown.
        /// </summary>
        public bool SuppressPrestreamDialog { get; set; }
    }
}
