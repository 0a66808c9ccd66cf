using BriviRa.Quamelix.AddIn;
using BriviRa.Quamelix.AddinFramework;

namespace Twitch
{
    /// <summary>
    /// Polls the live stream's viewer count through OAuthTwitch while streaming; ShowAds writes the
    /// ad status into its properties.
    /// </summary>
    public class StreamMonitor : BriviRa.StreamingSdk.StreamMonitor
    {
        private OAuthTwitch oauth;
        private int oldViewers;

        public StreamMonitor(OAuthTwitch oauth)
            : base()
        {
            this.oauth = oauth;
            SetProperty<bool>(PropSupportsAds, true);
            SetFetchChannelMetricsHandler(onFetchChannelMetrics);
        }

        private void onFetchChannelMetrics()
        {
            if (HideViewerCount || oauth == null)
                return;

            try
            {
                _viewers = oauth.GetViewerCount();
                if (_viewers > _maxViewers)
                    _maxViewers = _viewers;
                // The total adds only the increases between polls.
                if (oldViewers < _viewers)
                    _totalViewers += _viewers - oldViewers;
                oldViewers = _viewers;
            }
            catch (System.Exception ex)
            {
                Utils.LogException(ex, "Get-viewer-count had an error");
            }
        }
    }
}
