/*
 * Registers a metrics callback that asks Auth for the viewer count and updates the current, peak
 * and cumulative counters. The cumulative total grows only by increases: 5→8 adds 3, 8→6 adds
 * nothing, and 6→9 adds 3. A -1 result leaves every counter unchanged.
 */
using System.Web.Script.Serialization;
using Kick.ApiBase;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;

namespace Kick {
    class StreamMonitor : BriviRa.StreamingSdk.StreamMonitor {
        private Auth auth;
        private int oldViewers;
        public StreamMonitor(Auth auth, string userName) : base() {
            this.auth = auth;
            SetFetchChannelMetricsHandler(onFetchChannelMetrics);
        }
     
        /// <summary>
        /// Called periodically to fetch channel metrics.
        /// </summary>
        private void onFetchChannelMetrics() {
            // Nothing is fetched or updated while the viewer count is hidden.
            if (HideViewerCount) {
                return;
            }
            try {
                int viewerCount = auth.GetViewerCount();
                if (viewerCount >= 0) { // Gracefully capture return value from Api.
                    _viewers = viewerCount;
                    if (_viewers > _maxViewers)
                        _maxViewers = _viewers;
                    if (oldViewers < _viewers) {
                        _totalViewers += (_viewers - oldViewers);
                    }
                    oldViewers = _viewers;
                }
                Utility.WriteToDebugView(string.Format("viewers_count: {0} | max_viewers: {1} | total_viewers: {2}", _viewers, _maxViewers, _totalViewers));
            } catch (System.Exception ex) {
                // Exceptions are logged so that a failed poll does not escape the callback.
                Utils.LogException(ex, "Get-viewer-count had an error");
            }
        }
    }
}
