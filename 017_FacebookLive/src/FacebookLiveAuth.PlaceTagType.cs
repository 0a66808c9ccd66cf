namespace FacebookLive
{
    partial class FacebookLiveAuth
    {
        /// <summary>
        /// The kinds of tag that SearchById is asked about: a check-in place or a content tag.
        /// </summary>
        internal static class PlaceTagType
        {
            internal const string checkin = "checkin";
            internal const string tag = "tag";
        }
    }
}
