namespace GoogleServicesAPI.YouTube
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Groups video metadata so that only the sections with at least one value set are sent; fields
    /// left null count as unchanged.
    /// </summary>
    public class VideoProperties
    {
        #region Public Fields

        /// <summary>
        ///     The video's title.
        /// </summary>
        /// <remarks>
        ///     The property value has a maximum length of 100 characters and may contain all valid UTF-8 characters except &lt; and
        ///     &gt;.
        /// </remarks>
        public string Title;

        /// <summary>
        ///     The video's description.
        /// </summary>
        /// <remarks>
        ///     The property value has a maximum length of 5,000 bytes and can contain <see href="http://en.wikipedia.org/wiki/UTF-8">UTF-8</see> characters.
        /// </remarks>
        public string Description;

        /// <summary>
        /// Keywords for the video; a non-null array, even an empty one, makes the snippet part
        /// count as updated.
        /// </summary>
        public string[] Tags;

        /// <summary>
        ///     The YouTube video category associated with the video.
        /// </summary>
        public string CategoryId;

        /// <summary>
        ///     The language of the vidoe's snippet.
        /// </summary>
        /// <seealso href="http://code.google.com/intl/de-DE/apis/youtube/2.0/reference.html#iso639">
        ///     ISO 639-1 two-letter
        ///     language code
        /// </seealso>
        public string DefaultLanguage;

        /// <summary>
        ///     The language spoken in this video's audio track.
        /// </summary>
        /// <seealso href="http://code.google.com/intl/de-DE/apis/youtube/2.0/reference.html#iso639">
        ///     ISO 639-1 two-letter
        ///     language code
        /// </seealso>
        public string DefaultAudioLanguage;

        /// <summary>
        ///     This value indicates if the video can be embedded on another website.
        /// </summary>
        public bool? Embeddable;

        /// <summary>
        ///     The video's license.
        /// </summary>
        public YouTubeClient.YouTubeVideoLicense? License;

        /// <summary>
        /// Whether extended statistics on the watch page are public; null leaves the current
        /// setting alone.
        /// </summary>
        public bool? PublicStatsViewable;

        /// <summary>
        ///     The date and time that the video is scheduled to publish.
        /// </summary>
        public DateTime? PublishAt;

        /// <summary>
        ///     The video's privacy setting.
        /// </summary>
        public YouTubeClient.YouTubeVideoPrivacy? Privacy;

        /// <summary>
        ///     Textual description of the location where the video was recorded.
        /// </summary>
        public string LocationDescription;

        /// <summary>
        ///     Latitude coordinate of the location where the video was recorded.
        /// </summary>
        public double? Latitude;

        /// <summary>
        ///     Longitude coordinate of the location where the video was recorded.
        /// </summary>
        public double? Longitude;

        /// <summary>
        ///     The date and time that the video was recorded.
        /// </summary>
        public DateTime? RecordingDate;

        #endregion

        #region Public Properties

        /// <summary>
        /// True when any recording field is set; a location description of empty string still
        /// counts, since only null is checked.
        /// </summary>
        public bool HasRecordingDetails
        {
            get
            {
                return LocationDescription != null || Latitude.HasValue || Longitude.HasValue || RecordingDate.HasValue;
            }
        }

        /// <summary>
        /// True when any status field has a value, including an explicit false.
        /// </summary>
        public bool HasStatus
        {
            get
            {
                return Embeddable.HasValue || License.HasValue || PublicStatsViewable.HasValue || PublishAt.HasValue ||
                       Privacy.HasValue;
            }
        }

        /// <summary>
        /// Only title, description, tags and category decide this; the two language fields never
        /// cause the snippet part to be sent on their own.
        /// </summary>
        public bool HasSnippet
        {
            get
            {
                return Title != null || Description != null || Tags != null || CategoryId != null;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Builds the part names for the update request from the Has flags. Properties with no
        /// values set return an empty collection. Example: Title plus Privacy gives "snippet" and
        /// "status".
        /// </summary>
        internal IEnumerable<string> GetUpdatedParts()
        {
            // A set, so each part name appears at most once.
            ICollection<string> parts = new HashSet<string>();
            if (HasSnippet)
            {
                parts.Add("snippet");
            }

            if (HasStatus)
            {
                parts.Add("status");
            }

            if (HasRecordingDetails)
            {
                parts.Add("recordingDetails");
            }

            return parts;
        }

        #endregion
    }
}
