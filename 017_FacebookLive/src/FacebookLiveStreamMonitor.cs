using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using BriviRa;
using BriviRa.Data;
using BriviRa.Helpers;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using QuameLix.CommonUtils.CLRWrapper;
using QuameLix.CommonUtils.CLRWrapper.ExtDispInterfaceWrapper;
using QuameLix.ControlLibrary;
using ChannelPropsForm1 = BriviRa.StreamingSdk.ChannelPropsForm1;

namespace FacebookLive
{
    /// <summary>
    /// Keeps track of changes to stream viewer and time.
    /// </summary>
    public class FacebookLiveStreamMonitor : StreamMonitor
    {
        public ChannelPropsForm1 ParentProps;
        public Dictionary<int, bool> TimeLimitWarnings;
        private int? facebookLiveTimeLimitTest = null;
        public int FacebookLiveTimeLimit;
        public int FacebookLiveTimeLimitTest
        {
            get
            {
                if (!facebookLiveTimeLimitTest.HasValue)
                {
                    // The parsed value is cached after the first read; anything that is not an
                    // integer counts as 0, which turns test mode off.
                    string value = StaticClass.CheckConfig("FBLIVETIMELIMITTEST", "fblivetimelimittest", "0");
                    int result;
                    facebookLiveTimeLimitTest = int.TryParse(value, out result) ? result : 0;
                }
                return facebookLiveTimeLimitTest.Value;
            }
        }
        protected internal bool StopStream = false;
        private bool showGoLiveReminder = true;
        private int oldViewers;

        public FacebookLiveStreamMonitor(ChannelPropsForm1 parent)
        {
            ParentProps = parent;
            TimeLimitWarnings = new Dictionary<int, bool>();
            string notify = StaticClass.CheckConfig("FBLIVETIMENOTIFY", "fblivetimenotify", "10|5|1");
            if (!string.IsNullOrEmpty(notify))
            {
                string[] notifyArr = notify.Split('|');
                // Entries that are not numbers, and repeated values, are skipped. With "10|x|5|5"
                // the warnings are 10 and 5.
                for (int i = 0, warning; i < notifyArr.Length; i++)
                {
                    if (int.TryParse(notifyArr[i], out warning) && !TimeLimitWarnings.ContainsKey(warning))
                        TimeLimitWarnings.Add(warning, true);
                }
            }

            Properties.SetDataProperty("PropAdsReadCountdownTextFromStatus", new byte[] { 1 });
        }

        /// <summary>
        /// override adding polling for new status
        /// </summary>
        /// <param name="stopStream"></param>
        public override void CheckStreamStatus(out bool stopStream)
        {
            //dev notes: since StopStream could be changed from other thread, the return should not be 
            // affected. thus placed a local variable
            stopStream = StopStream;

            // if go live reminder should be shown t first update
            if (showGoLiveReminder)
            {
                // This is cleared before the check, so the reminder is tried only on the first
                // status check, even when there is no saved stream key.
                showGoLiveReminder = false;
                FacebookLiveProps channelprops = ParentProps as FacebookLiveProps;
                FacebookLiveAuth oauth = channelprops.oauth;
                bool hasSavedStreamKeyAuth = oauth.HasSavedStreamKeyAuth(oauth.Channel);
                if (hasSavedStreamKeyAuth)
                    ParentProps.Host.CallFunction2("showgrowlnotice", ParentProps.GetLocalizedText("msgGoLiveReminder"));
            }
        }

        /// <summary>
        /// custom stream status, callback from facebook pooling for stream status
        /// </summary>
        /// <param name="viewers"></param>
        /// <param name="secondsLeft"></param>
        public void UpdateMonitor(int viewers, int secondsLeft)
        {
            _viewers = viewers;

            // Int32.MaxValue means no time limit was reported; the time limit checks are skipped
            // but peak and total are still updated for this poll.
            if (secondsLeft == Int32.MaxValue)
            {
            }
            // When the test limit is set, secondsLeft is shortened by the difference between the
            // real and test limits, so the stream ends as if the limit were the test value.
            // Example: with a limit of 14400 and a test value of 600, 13800 is subtracted, so the
            // stream stops once 13800 seconds or fewer remain.
            else if (secondsLeft - (this.FacebookLiveTimeLimitTest > 0 ? this.FacebookLiveTimeLimit - this.FacebookLiveTimeLimitTest : 0) <= 0)
            {
                StopStream = true;
                frmMessageBox.Show(string.Format(ParentProps.GetLocalizedText("msgStreamTimeLimitReached"), FacebookLiveTimeLimit / 60), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else if (TimeLimitWarnings != null && TimeLimitWarnings.Count > 0 && TimeLimitWarnings.ContainsValue(true))
            {
                // The largest warning still pending is handled first, and only one warning is
                // shown per poll. With "10|5|1", the 10-minute notice is shown, then 5, then 1.
                int warningMins = TimeLimitWarnings.Where(v => v.Value).Select(k => k.Key).Max();

                if (secondsLeft - (this.FacebookLiveTimeLimitTest > 0 ? this.FacebookLiveTimeLimit - this.FacebookLiveTimeLimitTest : 0) <= warningMins * 60)
                {
                    // Marking the warning false keeps it from repeating on later polls and lets
                    // Max move on to the next smaller warning.
                    TimeLimitWarnings[warningMins] = false;
                    ParentProps.Host.CallFunction2("showgrowlnotice", string.Format(ParentProps.GetLocalizedText("msgStreamTimeLimitUpdate"), warningMins), string.Empty, "info");
                }
            }

            // if new viewers stream live maximum reach changed, update to maxViewers
            if (_viewers > _maxViewers)
                _maxViewers = _viewers;

            // get max number of viewers per pool
            if (oldViewers < _viewers) // viewers changed?
            {
                // The total only grows by rises in the viewer count between polls, so viewers who
                // leave and others who join in the same interval are not counted.
                _totalViewers += (_viewers - oldViewers);
            }

            // move to next viewer
            oldViewers = _viewers;
        }

        /// <summary>
        /// base update stream since facebook supports ads
        /// </summary>
        public override void Start()
        {
            FacebookLiveProps channelprops = ParentProps as FacebookLiveProps;
            if (channelprops.SupportsAds)
            {
                string error_msg = null;
                FacebookAdBreakConfig ad_config = null;
                try
                {
                    bool breakExists = channelprops.oauth.AdBreakExists(out ad_config, out error_msg);
                    // The polling interval is changed only when an ad break exists and is enabled.
                    // Any exception from the ad lookup is ignored, so the monitor still starts.
                    if (breakExists && ad_config.is_enabled && this.Interval != ad_config.failure_reason_polling_interval)
                    {
                        this.Interval = ad_config.failure_reason_polling_interval;
                        this.Properties.SetDataProperty("SupportsAds", new byte[] { 1 });
                    }
                }
                catch (Exception)
                {
                }
            }
            // The base monitor starts whether or not ads are set up.
            base.Start();
        }
    }
}
