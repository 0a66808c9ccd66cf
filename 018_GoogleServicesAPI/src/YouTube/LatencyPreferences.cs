/*
 * Known string values for LiveBroadcastProperties.LatencyPreference, which is itself typed as a
 * plain string.
 */
namespace GoogleServicesAPI.YouTube
{
    public static class LatencyPreferences
    {
        public const string Normal = "normal";
        
        public const string Low = "low";

        public const string UltraLow = "ultraLow";
    }
}
