namespace QuameLix.CommonUtils.App
{
    /// <summary>
    /// Facts about this build that the client states when it talks to the services; set once at start.
    /// </summary>
    public static class RequestHeaders
    {
        /// <summary>A public test release.</summary>
        public static bool IsPTR { get; set; }

        /// <summary>A developer build.</summary>
        public static bool IsDevBuild { get; set; }
    }
}
