/*
 * Checks a custom channel's stream settings and, if configured to, probes the streaming server
 * before a stream is reported as ready. CheckRtmp(StartStreamArgs) first calls GetRtmp. If the
 * host is available, it clears four status flags and asks the host to start a bandwidth test with
 * OnRtmpCmdRecv as the callback. It then waits on a ManualResetEvent in 200 ms steps until a
 * result arrives, the timeout passes or another exit condition holds. OnRtmpCmdRecv matches
 * incoming status strings against patterns, records the first match of each kind and signals the
 * event on rejection or on connection success. Configuration switches are read once and cached in
 * static fields shared by all instances.
 */
namespace BriviRa.Quamelix.AddIn
{
    using BriviRa.Quamelix.AddinFramework;
    using BriviRa.Quamelix.AddinFramework.Classes;
    using System;
    using System.Threading;
    using System.Windows.Forms;
    using System.Text.RegularExpressions;
    using QuameLix.ControlLibrary;

    public class OAuthCustom : OAuth
    {
        /// <summary>
        /// Supplies the host, the channel, URL validation and localized texts. If it is null,
        /// GetRtmp returns true with both outputs null.
        /// </summary>
        private CustomRtmpProps _parent;
        
        private IAddinHost host;
        /// <summary>
        /// Created for each validation run and set by OnRtmpCmdRecv. It is null outside the wait,
        /// so the callback checks for null before calling Set.
        /// </summary>
        private ManualResetEvent mre;
        /// <summary>
        /// Holds the bool the host returned when the test was started, so that stopBwTest by
        /// default only stops a test that reported it started.
        /// </summary>
        private bool isBwtStarted;

        /// <summary>
        /// These strings are used as regular expressions with case-insensitive matching, so the
        /// unescaped dots match any character.
        /// </summary>
        private const string BroadcastConnectFailedPattern = "NetConnection.Connect.(Rejected|Failed)";
        private const string NetConnectionConnectSuccess = "NetConnection.Connect.Success";
        private const string NetStreamPublishStart = "NetStream.Publish.Start";
        private const string NetStreamPublishRejected = "NetStream.Publish.(Rejected|Denied|BadName)";

        /// <summary>
        /// Each flag is null until its status is seen, then true. OnRtmpCmdRecv sets each one at
        /// most once per run, and ResetRtmpStatus clears them.
        /// </summary>
        internal bool? _connectionRejected;
        internal bool? _connectSuccess;
        internal bool? _connectAuthSuccess;
        internal bool? _connectAuthRejected;

        /// <summary>
        /// Static caches filled on the first property read and never refreshed, so later changes to
        /// the settings are not picked up.
        /// </summary>
        private static bool? skipPostStartStreamPortCheck;
        private static bool? validateRtmpConnection;
        private static long? validateRtmpConnectionTimeout;

        public OAuthCustom(CustomRtmpProps parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// The parameterless overload always reports success without any check.
        /// </summary>
        public override bool CheckRtmp()
        {
            return true;
        }

        public override bool CheckRtmp(StartStreamArgs streamArgs)
        {
            // If GetRtmp fails, validation is switched off, or the host is null, the result of
            // GetRtmp is returned without probing.
            var res = GetRtmp(streamArgs);
            if (res && ValidateRtmpConnection)
            {
                host = _parent.Host;
                if (host != null)
                {
                    // reset all status variable first
                    ResetRtmpStatus();
                    // Closes any event left over from an earlier run before a new one replaces it.
                    if (mre != null)
                    {
                        mre.Close();
                    }
                    try
                    {
                        mre = new ManualResetEvent(false);
                        var isInvoking = true;                                                                                      

                        // Status callbacks can arrive while the loop below is waiting, and they
                        // set the flags and the event.
                        startBwTest(streamArgs);        // start bwtest to receiving status code
                        // Counts only the 200 ms waits that timed out. With the 3000 ms default,
                        // the fifteenth timeout brings count to 3000 and ends the loop.
                        var count = 0L;
                        do
                        {
                            if (mre.WaitOne(200))
                            {
                                // got async result
                                break;
                            }
                            count += 200;
                        }
                        // Waiting also stops once any of the three deciding flags is set, even
                        // without the event, or when DoEvents returns true. A publish-start status
                        // alone does not end the wait.
                        while (count < ValidateRtmpConnectionTimeout &&
                            (_connectSuccess == null && 
                            _connectionRejected == null && 
                            _connectAuthRejected == null && 
                            QuameLix.ControlLibrary.Utils.DoEvents() == false && 
                            isInvoking != false)
                        );
                        // With the default argument, this stops the test only if the host reported
                        // that it started.
                        stopBwTest();
                    }
                    finally
                    {
                        // Nulling the event makes later callbacks skip Set, because they test for
                        // null first.
                        mre.Close();
                        mre = null;
                    }
                    // Only a seen connection success counts. A publish rejection after a
                    // successful connect still yields true; its only effect is to end the wait
                    // early.
                    res = _connectSuccess == true;
                }
            }
            return res;
        }

        private void stopBwTest(bool checkIfNeeded = true)
        {
            if (!checkIfNeeded || isBwtStarted)
            {
                host.CallFunction2("stopbwtest");
                isBwtStarted = false;
            }
        }

        private void startBwTest(StartStreamArgs streamArgs)
        {
            // The host's return value is cast to bool. The Action passed with it receives each
            // status string from the test.
            isBwtStarted = (bool)host.CallFunction2("startbwtest", streamArgs, new Action<string>(OnRtmpCmdRecv));
        }

        private void OnRtmpCmdRecv(string cmd)
        {
            AddinFramework.Utils.WriteToDebugView(cmd);
            // Each pattern is tested only while its flag is still null, so a flag records the
            // first match and is never reset here.
            if (_connectionRejected == null && Regex.IsMatch(cmd, BroadcastConnectFailedPattern, RegexOptions.IgnoreCase))
            {
                _connectionRejected = true;
            }
            if (_connectSuccess == null && Regex.IsMatch(cmd, NetConnectionConnectSuccess, RegexOptions.IgnoreCase))
            {
                _connectSuccess = true;
            }
            if (_connectAuthSuccess == null && Regex.IsMatch(cmd, NetStreamPublishStart, RegexOptions.IgnoreCase))
            {
                _connectAuthSuccess = true;
            }
            if (_connectAuthRejected == null && Regex.IsMatch(cmd, NetStreamPublishRejected, RegexOptions.IgnoreCase))
            {
                _connectAuthRejected = true;
            }

            // Rejection is tested first. A connection success alone releases the waiter, without
            // waiting for a publish result.
            if (_connectionRejected == true || _connectAuthRejected == true)
            {
                // connection is rejected, stopping...
                if (mre != null)
                {
                    mre.Set();
                }
            }
            else if (_connectSuccess == true)
            {
                // connection success, stopping...
                if (mre != null)
                {
                    mre.Set();
                }
            }
        }

        private void ResetRtmpStatus()
        {
            _connectSuccess = _connectionRejected = _connectAuthSuccess = _connectAuthRejected = null;
        }

        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            // Both outputs start as null. The method returns true whenever it does not throw.
            rtmpUrl = streamName = null;
            if (_parent != null)
            {
                var channel = _parent.Channel;
                if (channel != null)
                {
                    rtmpUrl = channel.RtmpUrl;
                    streamName = channel.StreamName;

                    // Can rewrite rtmpUrl through ref, and this happens before the emptiness
                    // check.
                    _parent.ValidateServerUrl(ref rtmpUrl, channel);

                    // Validate CusomRTMP url and stream name before starting stream
                    if (string.IsNullOrEmpty(rtmpUrl))
                    {
                        throw new ShowMessageException(_parent.GetLocalizedText("ServerUrlIsEmpty"));
                    }

                    if (channel.IsWhipServiceTypeNow)
                    {
                        // Turn off record stream if sent over WHIP
                        channel.RecordStream = false;
                    }
                    else if ("srt".Equals(channel.ServiceType) || "rtsp".Equals(channel.ServiceType))
                    {
                        // Reset delay for SRT or RTSP protocol
                        channel.Delay = 0;
                    }
                    else if (!rtmpUrl.StartsWith(
                        @"rtp://",
                        StringComparison.InvariantCultureIgnoreCase)
                    )
                    {
                        // ignore UDP (RTP stream)
                        // validate stream name and username or password for regular stream
                        if (string.IsNullOrEmpty(streamName))
                        {
                            throw new ShowMessageException(_parent.GetLocalizedText("StreamNameIsEmpty"));
                        }

                        // Credentials are passed on only when both are non-empty. Otherwise both
                        // settings are set to null, so one field alone never reaches the
                        // configuration.
                        if (!string.IsNullOrEmpty(channel.Username) &&
                            !string.IsNullOrEmpty(channel.Password))
                        {
                            channel.SetRtmpConfig("rtmp_user", channel.Username);
                            channel.SetRtmpConfig("rtmp_pwd", channel.Password);
                        }
                        else
                        {
                            channel.SetRtmpConfig("rtmp_user", (string)null);
                            channel.SetRtmpConfig("rtmp_pwd", (string)null);
                        }
                    }
                }
            }
            return true;
        }
        public override bool GetRtmp(StartStreamArgs streamArgs)
        {
            // This only ever sets the flag to true and never clears a true value already on
            // streamArgs.
            if (SkipPostStartStreamPortCheck)
            {
                streamArgs.SkipPostStartStreamPortCheck = true;
            }
            return base.GetRtmp(streamArgs);
        }

        internal static bool SkipPostStartStreamPortCheck
        {
            get
            {
                if (!skipPostStartStreamPortCheck.HasValue)
                {
                    // Read from configuration on first access only. The result is then reused for
                    // the rest of the process.
                    skipPostStartStreamPortCheck = StaticClass
                        .CheckConfig<bool>(
                        @"SKIPPOSTSTARTSTREAMPORTCHECKONCUSTOMRTMP",
                        @"skippoststartstreamportcheckoncustomrtmp",
                        false);
                }
                return skipPostStartStreamPortCheck.Value;
            }
        }

        internal static bool ValidateRtmpConnection
        {
            get
            {
                if (!validateRtmpConnection.HasValue)
                {
                    // Passes true in the same last-argument position where the timeout below
                    // passes 3000.
                    validateRtmpConnection = StaticClass
                        .CheckConfig<bool>(
                        @"VALIDATECUSTOMRTMPCONNECTION",
                        @"validatecustomrtmpconnection",
                        true);
                }
                return validateRtmpConnection.Value;
            }
        }

        internal static long ValidateRtmpConnectionTimeout
        {
            get
            {
                if (!validateRtmpConnectionTimeout.HasValue)
                {
                    // Compared in milliseconds against count, which grows by 200 per timed-out
                    // wait. A value of 3000 allows about fifteen waits.
                    validateRtmpConnectionTimeout = StaticClass
                        .CheckConfig<long>(
                        @"VALIDATECUSTOMRTMPCONNECTIONTIMEOUT",
                        @"validatecustomrtmpconnectiontimeout",
                        3_000L);
                }
                return validateRtmpConnectionTimeout.Value;
            }
        }
    }
}
