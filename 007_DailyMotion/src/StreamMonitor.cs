namespace DailyMotion
{
    /// <summary>
    /// The live video's stream monitor: every 15 seconds (as the other outputs poll) the settings
    /// form fetches the audience through its fetch handler and hands the count in with
    /// SetViewerCount; ShowAds writes the ad status into its properties.
    /// </summary>
    public class StreamMonitor : BriviRa.StreamingSdk.StreamMonitor
    {
        public StreamMonitor(bool supportsAds)
            : base(15000)
        {
            SetProperty<bool>(PropSupportsAds, supportsAds);
        }

        /// <summary>
        /// The current viewers; the peak follows it and the total adds only the increases between
        /// two counts.
        /// </summary>
        public void SetViewerCount(int viewers)
        {
            if (viewers > _viewers)
                _totalViewers += viewers - _viewers;
            _viewers = viewers;
            if (_viewers > _maxViewers)
                _maxViewers = _viewers;
        }
    }
}
