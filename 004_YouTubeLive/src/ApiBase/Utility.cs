using System;

namespace YouTubeLive.ApiBase
{
    /// <summary>
    /// Static helpers of the YouTube Live plug-in: Unix time stamps.
    /// </summary>
    public static class Utility
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Returns the UTC time of the given seconds since 1970-01-01 UTC.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(long unixTimeStamp)
        {
            return UnixEpoch.AddSeconds(unixTimeStamp);
        }
    }
}
