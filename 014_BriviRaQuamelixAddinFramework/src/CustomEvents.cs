using System.IO;

namespace BriviRa.Quamelix.AddinFramework
{
    /// <summary>
    /// Shared handler signatures for bandwidth-test, channel, CPU-test and error events.
    /// </summary>
    public delegate void BWTConnectionHandler(BWTEventArgs e);

    public delegate void ChannelsChangedHandler(object sender, ChannelsChangedEventArgs e);

    public delegate void BWTestingHandler(BWTestingEventArgs e);

    public delegate void CpuTestHandler(CpuTestEventArgs e);

    public delegate void ErrorEventHandler(object sender, ErrorEventHandlerArgs e);

    /// <summary>
    /// Severity attached to reported exceptions; Unspecified covers unclassified cases.
    /// </summary>
    public enum ExceptionTypes
    {
        Error,
        Warning,
        Unspecified,
        /// <summary>
        /// The stream can't start; the same as Error.
        /// </summary>
        Fatal = Error,
        /// <summary>
        /// The channel's settings need changing before it can stream.
        /// </summary>
        Configuration,
        /// <summary>
        /// The service can't be reached now.
        /// </summary>
        Unavailable,
        /// <summary>
        /// The stream can't go out, but the local recording may go on.
        /// </summary>
        RecordingOnly
    }
}
