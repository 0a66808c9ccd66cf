using System;
using GoogleServicesAPI.YouTube;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using BriviRa.Quamelix.AddinFramework;


namespace YouTubeLive
{
    /// <summary>
    /// Polls one broadcast: until it reports live it reads the lifecycle status and may push it
    /// forward, then it reads concurrent viewers instead.
    /// </summary>
    public class StreamMonitor : BriviRa.StreamingSdk.StreamMonitor
    {
        /// <summary>
        /// Define a Google YouTube API client
        /// </summary>
        private YouTubeClient ytClient;

        /// <summary>
        /// The broadcast ID to be used when obtaining concurrent viewers
        /// </summary>
        private string broadcastId;

        /// <summary>
        /// When enabled, transitions broadcast from ready to testing and from testing to live
        /// </summary>
        private bool? enableMonitorStream = null;

        /// <summary>
        /// If broadcast is live, stop checking its status and check concurrent viewers
        /// </summary>
        private bool isLive = false;

        /// <summary>
        /// Set once Init has been called
        /// </summary>
        public bool Initialized = false;

        /// <summary>
        /// Keep track of old viewers to calculate total views
        /// </summary>
        private int oldViewers = 0;

        private bool isDefault;
        private bool isManualTransition;

        /// <summary>
        /// Interval is left at the base default here; ManageStatus does nothing useful until Init
        /// has run.
        /// </summary>
        public StreamMonitor() { }
        public StreamMonitor(int interval)
        {
            this.Interval = interval;
        }

        /// <summary>
        /// Init YouTube API client and broadcast id.
        /// </summary>
        public void Init(YouTubeClient ytClient, string broadcastId, bool enableMonitorStream, bool isDefault, bool isManualTransition)
        {
            this.ytClient = ytClient;
            this.broadcastId = broadcastId;
            this.enableMonitorStream = enableMonitorStream;
            this.isDefault = isDefault;
            this.isManualTransition = isManualTransition;
            Initialized = true;
        }

        /// <summary>
        /// Manage LiveBroadcast Status
        /// </summary>
        public new void ManageStatus()
        {
            // The else branch also runs when Init was never called, so viewer polling would use a
            // null client and its exception would be caught and logged.
            if (!isLive && Initialized)
            {
                Utils.WriteToDebugView("YouTubeLive Broadcast Id: " + broadcastId);

                String lifeCycleStatus = null;
                try
                {
                    LiveBroadcastListResponse listResponse = ytClient.ListLiveBroadcasts(broadcastId);
                    if (listResponse != null)
                    {
                        // An empty item list leaves the status null, so no transition below
                        // matches and the next poll tries again.
                        LiveBroadcast broadcast = listResponse.Items.Count > 0 ? listResponse.Items[0] : null;
                        lifeCycleStatus = broadcast?.Status?.LifeCycleStatus;
                    }
                    else
                    {
                        Exception ex = ytClient.LastException;
                        Utils.LogException(ex, "Possible error listing LiveBroadcasts for " + broadcastId);
                        Utils.WriteToDebugView("Possible error LiveBroadcasts for " + broadcastId);
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "Error getting LifeCycleStatus for " + broadcastId);
                    Utils.WriteToDebugView("Error getting LifeCycleStatus for " + broadcastId);
                }
                Utils.WriteToDebugView("YouTubeLive LifeCycleStatus: " + lifeCycleStatus);

                // Once live is seen, isLive never resets, so later calls only count viewers and no
                // further transitions are attempted.
                if (lifeCycleStatus == "live")
                {
                    isLive = true;
                    return;
                }
 
                //handle transition events
                if (isManualTransition)
                    return; //do nothing in this case, user want to manage this own his/hers

                // enableMonitorStream is only non-null after Init, which the Initialized check
                // above guarantees.
                if (enableMonitorStream.Value)
                {
                    String targetLifeCycleStatus = null;

                    try
                    {
                        // Only one step is taken per poll: ready goes to testing now, and testing
                        // goes to live on a later poll once the status reports testing.
                        if (!isDefault && lifeCycleStatus == "ready")
                        {
                            ytClient.TransitionLiveBroadcast(broadcastId, LiveBroadcastsResource.TransitionRequest.BroadcastStatusEnum.Testing);
                            targetLifeCycleStatus = "testing";
                        }
                        else if (!isDefault && lifeCycleStatus == "testing")
                        {
                            ytClient.TransitionLiveBroadcast(broadcastId, LiveBroadcastsResource.TransitionRequest.BroadcastStatusEnum.Live);
                            targetLifeCycleStatus = "live";
                        }
                    }
                    catch (Exception ex)
                    {
                        // targetLifeCycleStatus is set only after the call returns, so on failure
                        // it is still null and the message shows an empty target.
                        Utils.LogException(ex, "Error transitioning from " + lifeCycleStatus + " to " + targetLifeCycleStatus + " for " + broadcastId);
                        Utils.WriteToDebugView("Error transitioning from " + lifeCycleStatus + " to " + targetLifeCycleStatus + " for " + broadcastId);
                    }
                }
                else if (!isDefault && lifeCycleStatus == "ready")
                {
                    //when Monitor Stream is disabled, only transition from ready to live, END USER HANDLE THE TRANSITIONS
                    try
                    {
                        ytClient.TransitionLiveBroadcast(broadcastId, LiveBroadcastsResource.TransitionRequest.BroadcastStatusEnum.Live);
                    }
                    catch (Exception ex)
                    {
                        Utils.LogException(ex, "Error transitioning from " + lifeCycleStatus + " to live for " + broadcastId);
                        Utils.WriteToDebugView("Error transitioning from " + lifeCycleStatus + " to live for " + broadcastId);
                    }
                }
            }
            else
            {
                // check if viewership should be hidden
                if (this.HideViewerCount)
                    return;

                // Stays null when the request throws, so the counts keep their last values.
                ulong? viewers = null;
                try
                {
                    viewers = ytClient.GetConcurrentViewers(broadcastId);
                    Utils.WriteToDebugView(string.Format("{0} result: {1}", "GetConcurrentViewers", (object)viewers), category: "devdebug");
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "Error getting viewer from broadcast " + broadcastId);
                    Utils.WriteToDebugView("Error getting viewers from broadcast " + broadcastId);
                }

                // Casting a ulong above int.MaxValue gives a negative int, which SetViewerCount
                // then ignores.
                if (viewers != null)
                    SetViewerCount((int)viewers);
            }
        }

        /// <summary>
        /// Verify if it should be updated
        /// If higher than maxViewers then set maxViewers
        /// </summary>
        /// <param name="viewers"></param>
        private void SetViewerCount(int viewers)
        {
            // skip if something went wrong with request
            if (viewers < 0)
                return;

            // Total views only grow by rises in the concurrent count: 10, 7, 12 adds 10, then 0,
            // then 5, for a total of 15.
            _viewers = viewers;
            if (_viewers > _maxViewers)
                _maxViewers = _viewers;

            if (oldViewers < _viewers)
                _totalViewers += _viewers - oldViewers;

            oldViewers = _viewers;
        }
    }
}
