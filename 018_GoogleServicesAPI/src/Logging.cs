/*
 * Forwards a caller-supplied logger to the Google client library's process-wide
 * ApplicationContext.
 */
using Google;
using Google.Apis.Logging;

namespace GoogleServicesAPI
{
    public static class Logging
    {
        public static void RegisterLogger(ILogger logger)
        {
            ApplicationContext.RegisterLogger(logger);
        }
    }
}
