namespace DailyMotion
{
    /// <summary>
    /// Unknown comes first, so it is the value of default(VideoStatus).
    /// </summary>
    public enum VideoStatus
    {
        Unknown,
        Waiting,
        Processing,
        Published,
        Rejected,
        Ready,
        Deleted,
        EncodingError,
    }
}
