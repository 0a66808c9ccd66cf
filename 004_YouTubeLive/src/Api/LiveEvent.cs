namespace Api
{
    /// <summary>
    /// One broadcast of the pre-stream dialog (the new-event template first, then the default, upcoming
    /// and active broadcasts), in the page's field names.
    /// </summary>
    public class LiveEvent
    {
        public string id;
        public string title;
        public string description;
        public string tags;
        public string category;
        public string privacy;
        public string latencyPreference;
        public string dateStart;
        public string dateEnd;
        public bool enable360video;
        public bool enableDvr;
        public bool useBackupServer;
        public bool manualTransition;
        public bool @default;
        public bool scheduled;
        public bool endStreamEvent;
        public string ingestionType;
    }
}
