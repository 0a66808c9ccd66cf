// Replacement for the Google.Apis.YouTube.v3 client library (see YouTubeService.cs): the data classes that
// GoogleServicesAPI and YouTubeLive use, with the YouTube Data API v3's JSON names. A date field keeps the
// service's text in <Name>Raw and reads it as a DateTime through <Name>.
using System;
using System.Collections.Generic;
using Google.Apis.Requests;
using Google.Apis.Util;
using Newtonsoft.Json;

namespace Google.Apis.YouTube.v3.Data
{
    public class Thumbnail
    {
        [JsonProperty("url")] public virtual string Url { get; set; }
        [JsonProperty("width")] public virtual long? Width { get; set; }
        [JsonProperty("height")] public virtual long? Height { get; set; }
    }

    public class ThumbnailDetails
    {
        [JsonProperty("default")] public virtual Thumbnail Default__ { get; set; }
        [JsonProperty("medium")] public virtual Thumbnail Medium { get; set; }
        [JsonProperty("high")] public virtual Thumbnail High { get; set; }
        [JsonProperty("standard")] public virtual Thumbnail Standard { get; set; }
        [JsonProperty("maxres")] public virtual Thumbnail Maxres { get; set; }
    }

    public class ThumbnailSetResponse : IDirectResponseSchema
    {
        [JsonProperty("items")] public virtual IList<ThumbnailDetails> Items { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class ResourceId
    {
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("videoId")] public virtual string VideoId { get; set; }
        [JsonProperty("channelId")] public virtual string ChannelId { get; set; }
        [JsonProperty("playlistId")] public virtual string PlaylistId { get; set; }
    }

    // Channels

    public class Channel : IDirectResponseSchema
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("snippet")] public virtual ChannelSnippet Snippet { get; set; }
        [JsonProperty("contentDetails")] public virtual ChannelContentDetails ContentDetails { get; set; }
        [JsonProperty("status")] public virtual ChannelStatus Status { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class ChannelSnippet
    {
        [JsonProperty("title")] public virtual string Title { get; set; }
        [JsonProperty("description")] public virtual string Description { get; set; }
        [JsonProperty("customUrl")] public virtual string CustomUrl { get; set; }
        [JsonProperty("thumbnails")] public virtual ThumbnailDetails Thumbnails { get; set; }
    }

    public class ChannelContentDetails
    {
        [JsonProperty("relatedPlaylists")] public virtual RelatedPlaylistsData RelatedPlaylists { get; set; }

        public class RelatedPlaylistsData
        {
            [JsonProperty("uploads")] public virtual string Uploads { get; set; }
            [JsonProperty("likes")] public virtual string Likes { get; set; }
        }
    }

    public class ChannelStatus
    {
        [JsonProperty("privacyStatus")] public virtual string PrivacyStatus { get; set; }
        [JsonProperty("isLinked")] public virtual bool? IsLinked { get; set; }
        [JsonProperty("longUploadsStatus")] public virtual string LongUploadsStatus { get; set; }
    }

    public class ChannelListResponse : IDirectResponseSchema
    {
        [JsonProperty("items")] public virtual IList<Channel> Items { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    // Video categories

    public class VideoCategory : IDirectResponseSchema
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("snippet")] public virtual VideoCategorySnippet Snippet { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class VideoCategorySnippet
    {
        [JsonProperty("title")] public virtual string Title { get; set; }
        [JsonProperty("assignable")] public virtual bool? Assignable { get; set; }
        [JsonProperty("channelId")] public virtual string ChannelId { get; set; }
    }

    public class VideoCategoryListResponse : IDirectResponseSchema
    {
        [JsonProperty("items")] public virtual IList<VideoCategory> Items { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    // Videos

    public class Video : IDirectResponseSchema
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("snippet")] public virtual VideoSnippet Snippet { get; set; }
        [JsonProperty("status")] public virtual VideoStatus Status { get; set; }
        [JsonProperty("recordingDetails")] public virtual VideoRecordingDetails RecordingDetails { get; set; }
        [JsonProperty("liveStreamingDetails")] public virtual VideoLiveStreamingDetails LiveStreamingDetails { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class VideoSnippet
    {
        [JsonProperty("publishedAt")] public virtual string PublishedAtRaw { get; set; }
        [JsonIgnore] public virtual DateTime? PublishedAt { get => Utilities.GetDateTimeFromString(PublishedAtRaw); set => PublishedAtRaw = Utilities.GetStringFromDateTime(value); }
        [JsonProperty("channelId")] public virtual string ChannelId { get; set; }
        [JsonProperty("title")] public virtual string Title { get; set; }
        [JsonProperty("description")] public virtual string Description { get; set; }
        [JsonProperty("thumbnails")] public virtual ThumbnailDetails Thumbnails { get; set; }
        [JsonProperty("tags")] public virtual IList<string> Tags { get; set; }
        [JsonProperty("categoryId")] public virtual string CategoryId { get; set; }
        [JsonProperty("liveBroadcastContent")] public virtual string LiveBroadcastContent { get; set; }
        [JsonProperty("defaultLanguage")] public virtual string DefaultLanguage { get; set; }
        [JsonProperty("defaultAudioLanguage")] public virtual string DefaultAudioLanguage { get; set; }
    }

    public class VideoStatus
    {
        [JsonProperty("uploadStatus")] public virtual string UploadStatus { get; set; }
        [JsonProperty("privacyStatus")] public virtual string PrivacyStatus { get; set; }
        [JsonProperty("license")] public virtual string License { get; set; }
        [JsonProperty("embeddable")] public virtual bool? Embeddable { get; set; }
        [JsonProperty("publicStatsViewable")] public virtual bool? PublicStatsViewable { get; set; }
        [JsonProperty("publishAt")] public virtual string PublishAtRaw { get; set; }
        [JsonIgnore] public virtual DateTime? PublishAt { get => Utilities.GetDateTimeFromString(PublishAtRaw); set => PublishAtRaw = Utilities.GetStringFromDateTime(value); }
    }

    public class GeoPoint
    {
        [JsonProperty("latitude")] public virtual double? Latitude { get; set; }
        [JsonProperty("longitude")] public virtual double? Longitude { get; set; }
        [JsonProperty("altitude")] public virtual double? Altitude { get; set; }
    }

    public class VideoRecordingDetails
    {
        [JsonProperty("locationDescription")] public virtual string LocationDescription { get; set; }
        [JsonProperty("location")] public virtual GeoPoint Location { get; set; }
        [JsonProperty("recordingDate")] public virtual string RecordingDateRaw { get; set; }
        [JsonIgnore] public virtual DateTime? RecordingDate { get => Utilities.GetDateTimeFromString(RecordingDateRaw); set => RecordingDateRaw = Utilities.GetStringFromDateTime(value); }
    }

    public class VideoLiveStreamingDetails
    {
        [JsonProperty("concurrentViewers")] public virtual ulong? ConcurrentViewers { get; set; }
        [JsonProperty("activeLiveChatId")] public virtual string ActiveLiveChatId { get; set; }
        /// <summary>
        /// These times are kept as text only, with no DateTime reader beside them as the library
        /// gives.
        /// </summary>
        [JsonProperty("actualStartTime")] public virtual string ActualStartTimeRaw { get; set; }
        [JsonProperty("actualEndTime")] public virtual string ActualEndTimeRaw { get; set; }
        [JsonProperty("scheduledStartTime")] public virtual string ScheduledStartTimeRaw { get; set; }
    }

    public class VideoListResponse : IDirectResponseSchema
    {
        [JsonProperty("items")] public virtual IList<Video> Items { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    // Playlist items

    public class PlaylistItem : IDirectResponseSchema
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("snippet")] public virtual PlaylistItemSnippet Snippet { get; set; }
        [JsonProperty("contentDetails")] public virtual PlaylistItemContentDetails ContentDetails { get; set; }
        [JsonProperty("status")] public virtual PlaylistItemStatus Status { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class PlaylistItemSnippet
    {
        [JsonProperty("playlistId")] public virtual string PlaylistId { get; set; }
        [JsonProperty("title")] public virtual string Title { get; set; }
        [JsonProperty("position")] public virtual long? Position { get; set; }
        [JsonProperty("resourceId")] public virtual ResourceId ResourceId { get; set; }
    }

    public class PlaylistItemContentDetails
    {
        [JsonProperty("videoId")] public virtual string VideoId { get; set; }
    }

    public class PlaylistItemStatus
    {
        [JsonProperty("privacyStatus")] public virtual string PrivacyStatus { get; set; }
    }

    public class PlaylistItemListResponse : IDirectResponseSchema
    {
        [JsonProperty("items")] public virtual IList<PlaylistItem> Items { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    // Live broadcasts

    public class LiveBroadcast : IDirectResponseSchema
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("snippet")] public virtual LiveBroadcastSnippet Snippet { get; set; }
        [JsonProperty("status")] public virtual LiveBroadcastStatus Status { get; set; }
        [JsonProperty("contentDetails")] public virtual LiveBroadcastContentDetails ContentDetails { get; set; }
        [JsonProperty("statistics")] public virtual LiveBroadcastStatistics Statistics { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class LiveBroadcastSnippet
    {
        [JsonProperty("publishedAt")] public virtual string PublishedAtRaw { get; set; }
        [JsonIgnore] public virtual DateTime? PublishedAt { get => Utilities.GetDateTimeFromString(PublishedAtRaw); set => PublishedAtRaw = Utilities.GetStringFromDateTime(value); }
        [JsonProperty("channelId")] public virtual string ChannelId { get; set; }
        [JsonProperty("title")] public virtual string Title { get; set; }
        [JsonProperty("description")] public virtual string Description { get; set; }
        [JsonProperty("thumbnails")] public virtual ThumbnailDetails Thumbnails { get; set; }
        [JsonProperty("scheduledStartTime")] public virtual string ScheduledStartTimeRaw { get; set; }
        [JsonIgnore] public virtual DateTime? ScheduledStartTime { get => Utilities.GetDateTimeFromString(ScheduledStartTimeRaw); set => ScheduledStartTimeRaw = Utilities.GetStringFromDateTime(value); }
        [JsonProperty("scheduledEndTime")] public virtual string ScheduledEndTimeRaw { get; set; }
        [JsonIgnore] public virtual DateTime? ScheduledEndTime { get => Utilities.GetDateTimeFromString(ScheduledEndTimeRaw); set => ScheduledEndTimeRaw = Utilities.GetStringFromDateTime(value); }
        /// <summary>
        /// The actual start and end times stay text here, with no DateTime reader beside them as
        /// the library has.
        /// </summary>
        [JsonProperty("actualStartTime")] public virtual string ActualStartTimeRaw { get; set; }
        [JsonProperty("actualEndTime")] public virtual string ActualEndTimeRaw { get; set; }
        [JsonProperty("isDefaultBroadcast")] public virtual bool? IsDefaultBroadcast { get; set; }
        [JsonProperty("liveChatId")] public virtual string LiveChatId { get; set; }
    }

    public class LiveBroadcastStatus
    {
        [JsonProperty("lifeCycleStatus")] public virtual string LifeCycleStatus { get; set; }
        [JsonProperty("privacyStatus")] public virtual string PrivacyStatus { get; set; }
        [JsonProperty("recordingStatus")] public virtual string RecordingStatus { get; set; }
        [JsonProperty("selfDeclaredMadeForKids")] public virtual bool? SelfDeclaredMadeForKids { get; set; }
    }

    public class MonitorStreamInfo
    {
        [JsonProperty("enableMonitorStream")] public virtual bool? EnableMonitorStream { get; set; }
        [JsonProperty("broadcastStreamDelayMs")] public virtual long? BroadcastStreamDelayMs { get; set; }
        [JsonProperty("embedHtml")] public virtual string EmbedHtml { get; set; }
    }

    public class LiveBroadcastContentDetails
    {
        [JsonProperty("boundStreamId")] public virtual string BoundStreamId { get; set; }
        [JsonProperty("monitorStream")] public virtual MonitorStreamInfo MonitorStream { get; set; }
        [JsonProperty("enableDvr")] public virtual bool? EnableDvr { get; set; }
        [JsonProperty("enableClosedCaptions")] public virtual bool? EnableClosedCaptions { get; set; }
        [JsonProperty("enableLowLatency")] public virtual bool? EnableLowLatency { get; set; }
        [JsonProperty("latencyPreference")] public virtual string LatencyPreference { get; set; }
        [JsonProperty("recordFromStart")] public virtual bool? RecordFromStart { get; set; }
        [JsonProperty("enableContentEncryption")] public virtual bool? EnableContentEncryption { get; set; }
        [JsonProperty("enableEmbed")] public virtual bool? EnableEmbed { get; set; }
        [JsonProperty("startWithSlate")] public virtual bool? StartWithSlate { get; set; }
        [JsonProperty("projection")] public virtual string Projection { get; set; }
        [JsonProperty("enableAutoStart")] public virtual bool? EnableAutoStart { get; set; }
        [JsonProperty("enableAutoStop")] public virtual bool? EnableAutoStop { get; set; }
    }

    public class LiveBroadcastStatistics
    {
        [JsonProperty("totalChatCount")] public virtual ulong? TotalChatCount { get; set; }
    }

    public class LiveBroadcastListResponse : IDirectResponseSchema
    {
        [JsonProperty("items")] public virtual IList<LiveBroadcast> Items { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    // Live streams

    public class LiveStream : IDirectResponseSchema
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("snippet")] public virtual LiveStreamSnippet Snippet { get; set; }
        [JsonProperty("cdn")] public virtual CdnSettings Cdn { get; set; }
        [JsonProperty("status")] public virtual LiveStreamStatus Status { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class LiveStreamSnippet
    {
        [JsonProperty("publishedAt")] public virtual string PublishedAtRaw { get; set; }
        [JsonIgnore] public virtual DateTime? PublishedAt { get => Utilities.GetDateTimeFromString(PublishedAtRaw); set => PublishedAtRaw = Utilities.GetStringFromDateTime(value); }
        [JsonProperty("channelId")] public virtual string ChannelId { get; set; }
        [JsonProperty("title")] public virtual string Title { get; set; }
        [JsonProperty("description")] public virtual string Description { get; set; }
        [JsonProperty("isDefaultStream")] public virtual bool? IsDefaultStream { get; set; }
    }

    public class CdnSettings
    {
        [JsonProperty("format")] public virtual string Format { get; set; }
        [JsonProperty("ingestionType")] public virtual string IngestionType { get; set; }
        [JsonProperty("resolution")] public virtual string Resolution { get; set; }
        [JsonProperty("frameRate")] public virtual string FrameRate { get; set; }
        [JsonProperty("ingestionInfo")] public virtual IngestionInfo IngestionInfo { get; set; }
    }

    public class IngestionInfo
    {
        [JsonProperty("streamName")] public virtual string StreamName { get; set; }
        [JsonProperty("ingestionAddress")] public virtual string IngestionAddress { get; set; }
        [JsonProperty("backupIngestionAddress")] public virtual string BackupIngestionAddress { get; set; }
        [JsonProperty("rtmpsIngestionAddress")] public virtual string RtmpsIngestionAddress { get; set; }
        [JsonProperty("rtmpsBackupIngestionAddress")] public virtual string RtmpsBackupIngestionAddress { get; set; }
        [JsonProperty("passphrase")] public virtual string Passphrase { get; set; }
    }

    public class LiveStreamStatus
    {
        [JsonProperty("streamStatus")] public virtual string StreamStatus { get; set; }
        [JsonProperty("healthStatus")] public virtual LiveStreamHealthStatus HealthStatus { get; set; }
    }

    public class LiveStreamHealthStatus
    {
        [JsonProperty("status")] public virtual string Status { get; set; }
    }

    public class LiveStreamListResponse : IDirectResponseSchema
    {
        [JsonProperty("items")] public virtual IList<LiveStream> Items { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    // Comments (named by GoogleServicesAPI's using alias only)

    public class Comment : IDirectResponseSchema
    {
        /// <summary>
        /// Only id and etag are kept; the library's Comment also carries a snippet, which is
        /// dropped here when an answer is read.
        /// </summary>
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    // Live chat

    public class LiveChatMessage : IDirectResponseSchema
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("snippet")] public virtual LiveChatMessageSnippet Snippet { get; set; }
        [JsonProperty("authorDetails")] public virtual LiveChatMessageAuthorDetails AuthorDetails { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class LiveChatMessageSnippet
    {
        [JsonProperty("type")] public virtual string Type { get; set; }
        [JsonProperty("liveChatId")] public virtual string LiveChatId { get; set; }
        [JsonProperty("authorChannelId")] public virtual string AuthorChannelId { get; set; }
        /// <summary>
        /// No DateTime reader for publishedAt here, unlike the library's snippet.
        /// </summary>
        [JsonProperty("publishedAt")] public virtual string PublishedAtRaw { get; set; }
        [JsonProperty("displayMessage")] public virtual string DisplayMessage { get; set; }
        [JsonProperty("textMessageDetails")] public virtual LiveChatTextMessageDetails TextMessageDetails { get; set; }
    }

    public class LiveChatTextMessageDetails
    {
        [JsonProperty("messageText")] public virtual string MessageText { get; set; }
    }

    public class LiveChatMessageAuthorDetails
    {
        [JsonProperty("channelId")] public virtual string ChannelId { get; set; }
        [JsonProperty("displayName")] public virtual string DisplayName { get; set; }
        [JsonProperty("profileImageUrl")] public virtual string ProfileImageUrl { get; set; }
    }

    public class LiveChatMessageListResponse : IDirectResponseSchema
    {
        [JsonProperty("items")] public virtual IList<LiveChatMessage> Items { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
        [JsonProperty("pollingIntervalMillis")] public virtual long? PollingIntervalMillis { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }
}
