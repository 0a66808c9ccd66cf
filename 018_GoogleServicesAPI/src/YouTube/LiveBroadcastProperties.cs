/*
 * Settings for creating a live broadcast, held as a mutable struct. Nullable fields and null
 * references let a caller leave a setting unspecified instead of giving false or zero.
 */
namespace GoogleServicesAPI.YouTube
{
    using System;

    public struct LiveBroadcastProperties
    {
        public string Title;

        public string Description;

        public DateTime? StartTime;

        public DateTime? EndTime;

        public YouTubeClient.YouTubeVideoPrivacy? PrivacyStatus;

        public string Category;

        public string[] Tags;

        public bool? EnableMonitorStream;

        public long? BroadcastStreamDelayMs;

        public bool? EnableDvr;

        public bool? EnableClosedCaptions;

        public bool? EnableLowLatency;

        public bool? RecordFromStart;

        public bool? EnableContentEncryption;

        public bool? EnableEmbed;

        public bool? StartWithSlate;

        /// <summary>
        /// Any string is accepted here. LatencyPreferences and Projections hold the named values
        /// for this field and for Projection.
        /// </summary>
        public string LatencyPreference;

        public string Projection;
    }
}
