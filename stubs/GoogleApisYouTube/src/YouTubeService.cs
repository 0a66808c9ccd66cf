// Replacement for the Google.Apis.YouTube.v3 client library, which no registry serves: only the services,
// requests and data classes that GoogleServicesAPI and YouTubeLive use, written from those callers. Each request
// is a ClientServiceRequest of the served Google.Apis core, which builds the REST call from the request's
// [RequestParameter] properties, sends it with the caller's credential and parses the JSON answer; the uploads
// (videos.insert, thumbnails.set) are the served ResumableUpload. Base address: https://www.googleapis.com/youtube/v3/.
using System.Collections.Generic;
using System.IO;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.Util;
using Google.Apis.YouTube.v3.Data;

namespace Google.Apis.YouTube.v3
{
    public class YouTubeService : BaseClientService
    {
        public YouTubeService(Initializer initializer) : base(initializer)
        {
            Channels = new ChannelsResource(this);
            LiveBroadcasts = new LiveBroadcastsResource(this);
            LiveChatMessages = new LiveChatMessagesResource(this);
            LiveStreams = new LiveStreamsResource(this);
            PlaylistItems = new PlaylistItemsResource(this);
            Thumbnails = new ThumbnailsResource(this);
            VideoCategories = new VideoCategoriesResource(this);
            Videos = new VideosResource(this);
        }

        public override IList<string> Features => new string[0];

        public override string Name => "youtube";

        public override string BaseUri => BaseUriOverride ?? "https://www.googleapis.com/youtube/v3/";

        public override string BasePath => "youtube/v3/";

        public override string BatchUri => "https://www.googleapis.com/batch/youtube/v3";

        public override string BatchPath => "batch/youtube/v3";

        public class Scope
        {
            public static string Youtube = "https://www.googleapis.com/auth/youtube";

            public static string YoutubeForceSsl = "https://www.googleapis.com/auth/youtube.force-ssl";

            public static string YoutubeReadonly = "https://www.googleapis.com/auth/youtube.readonly";

            public static string YoutubeUpload = "https://www.googleapis.com/auth/youtube.upload";

            public static string Youtubepartner = "https://www.googleapis.com/auth/youtubepartner";
        }

        public virtual ChannelsResource Channels { get; }

        public virtual LiveBroadcastsResource LiveBroadcasts { get; }

        public virtual LiveChatMessagesResource LiveChatMessages { get; }

        public virtual LiveStreamsResource LiveStreams { get; }

        public virtual PlaylistItemsResource PlaylistItems { get; }

        public virtual ThumbnailsResource Thumbnails { get; }

        public virtual VideoCategoriesResource VideoCategories { get; }

        public virtual VideosResource Videos { get; }
    }

    /// <summary>
    /// A request of the YouTube Data API: each [RequestParameter] property of the request is named in
    /// RequestParameters (the core refuses a parameter it doesn't find there); "part" and the path parameters
    /// are required.
    /// </summary>
    public abstract class YouTubeBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        protected YouTubeBaseServiceRequest(IClientService service) : base(service)
        {
        }

        protected override void InitParameters()
        {
            base.InitParameters();
            // Only the [RequestParameter] properties that a request declares are registered, found
            // by reflection. Unlike the library, no standard query parameters such as fields, key,
            // quotaUser or prettyPrint are added here or offered on the request.
            AddParameters(this, RequestParameters);
        }

        internal static void AddParameters(object request, IDictionary<string, IParameter> parameters)
        {
            foreach (var property in request.GetType().GetProperties())
            {
                var attribute = Utilities.GetCustomAttribute<RequestParameterAttribute>(property);
                if (attribute == null || parameters.ContainsKey(attribute.Name))
                {
                    continue;
                }
                parameters.Add(attribute.Name, new Parameter
                {
                    Name = attribute.Name,
                    ParameterType = attribute.Type == RequestParameterType.Path ? "path" : "query",
                    IsRequired = attribute.Type == RequestParameterType.Path || attribute.Name == "part"
                });
            }
        }
    }

    /// <summary>A list, insert or update call on one collection: GET/POST/PUT {collection}?part=...</summary>
    public abstract class YouTubeCollectionRequest<TBody, TResponse> : YouTubeBaseServiceRequest<TResponse>
    {
        private readonly string collection;
        private readonly string httpMethod;
        private readonly TBody body;

        protected YouTubeCollectionRequest(IClientService service, string collection, string httpMethod, TBody body, string part)
            : base(service)
        {
            this.collection = collection;
            this.httpMethod = httpMethod;
            this.body = body;
            Part = part;
            InitParameters();
        }

        [RequestParameter("part", RequestParameterType.Query)]
        public virtual string Part { get; private set; }

        public override string MethodName => httpMethod == "GET" ? "list" : httpMethod == "POST" ? "insert" : "update";

        public override string HttpMethod => httpMethod;

        public override string RestPath => collection;

        protected override object GetBody() => body;
    }

    /// <summary>DELETE {collection}?id=...; the service answers 204 and the request gives its (empty) text.</summary>
    public abstract class YouTubeDeleteRequest : YouTubeBaseServiceRequest<string>
    {
        private readonly string collection;

        protected YouTubeDeleteRequest(IClientService service, string collection, string id) : base(service)
        {
            this.collection = collection;
            Id = id;
            InitParameters();
        }

        [RequestParameter("id", RequestParameterType.Query)]
        public virtual string Id { get; private set; }

        public override string MethodName => "delete";

        public override string HttpMethod => "DELETE";

        public override string RestPath => collection;
    }

    public class ChannelsResource
    {
        private readonly IClientService service;

        public ChannelsResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string part) => new ListRequest(service, part);

        /// <summary>
        /// Unlike the library's channels.list, this request offers only id, mine, maxResults and
        /// pageToken. Filters such as forUsername or hl cannot be set.
        /// </summary>
        public class ListRequest : YouTubeCollectionRequest<object, ChannelListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "channels", "GET", null, part)
            {
            }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; set; }

            [RequestParameter("mine", RequestParameterType.Query)]
            public virtual bool? Mine { get; set; }

            [RequestParameter("maxResults", RequestParameterType.Query)]
            public virtual long? MaxResults { get; set; }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }
        }
    }

    public class VideoCategoriesResource
    {
        private readonly IClientService service;

        public VideoCategoriesResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string part) => new ListRequest(service, part);

        public class ListRequest : YouTubeCollectionRequest<object, VideoCategoryListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "videoCategories", "GET", null, part)
            {
            }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; set; }

            [RequestParameter("regionCode", RequestParameterType.Query)]
            public virtual string RegionCode { get; set; }

            [RequestParameter("hl", RequestParameterType.Query)]
            public virtual string Hl { get; set; }
        }
    }

    public class PlaylistItemsResource
    {
        private readonly IClientService service;

        public PlaylistItemsResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string part) => new ListRequest(service, part);

        public class ListRequest : YouTubeCollectionRequest<object, PlaylistItemListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "playlistItems", "GET", null, part)
            {
            }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; set; }

            [RequestParameter("playlistId", RequestParameterType.Query)]
            public virtual string PlaylistId { get; set; }

            [RequestParameter("maxResults", RequestParameterType.Query)]
            public virtual long? MaxResults { get; set; }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }
        }
    }

    public class VideosResource
    {
        private readonly IClientService service;

        public VideosResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string part) => new ListRequest(service, part);

        public virtual UpdateRequest Update(Video body, string part) => new UpdateRequest(service, body, part);

        public virtual DeleteRequest Delete(string id) => new DeleteRequest(service, id);

        public virtual InsertMediaUpload Insert(Video body, string part, Stream stream, string contentType)
            => new InsertMediaUpload(service, body, part, stream, contentType);

        public class ListRequest : YouTubeCollectionRequest<object, VideoListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "videos", "GET", null, part)
            {
            }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; set; }

            [RequestParameter("myRating", RequestParameterType.Query)]
            public virtual string MyRating { get; set; }

            [RequestParameter("maxResults", RequestParameterType.Query)]
            public virtual long? MaxResults { get; set; }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }
        }

        public class UpdateRequest : YouTubeCollectionRequest<Video, Video>
        {
            public UpdateRequest(IClientService service, Video body, string part) : base(service, "videos", "PUT", body, part)
            {
            }
        }

        public class DeleteRequest : YouTubeDeleteRequest
        {
            public DeleteRequest(IClientService service, string id) : base(service, "videos", id)
            {
            }
        }

        /// <summary>videos.insert: a resumable upload of the file to upload/youtube/v3/videos with the video's metadata.</summary>
        public class InsertMediaUpload : ResumableUpload<Video, Video>
        {
            public InsertMediaUpload(IClientService service, Video body, string part, Stream stream, string contentType)
                : base(service, string.Format("/{0}/{1}{2}", "upload", service.BasePath, "videos"), "POST", stream, contentType)
            {
                Part = part;
                Body = body;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; set; }

            [RequestParameter("autoLevels", RequestParameterType.Query)]
            public virtual bool? AutoLevels { get; set; }

            [RequestParameter("notifySubscribers", RequestParameterType.Query)]
            public virtual bool? NotifySubscribers { get; set; }

            [RequestParameter("stabilize", RequestParameterType.Query)]
            public virtual bool? Stabilize { get; set; }

            [RequestParameter("key", RequestParameterType.Query)]
            public virtual string Key { get; set; }
        }
    }

    public class ThumbnailsResource
    {
        private readonly IClientService service;

        public ThumbnailsResource(IClientService service)
        {
            this.service = service;
        }

        public virtual SetMediaUpload Set(string videoId, Stream stream, string contentType)
            => new SetMediaUpload(service, videoId, stream, contentType);

        /// <summary>thumbnails.set: a resumable upload of the image to upload/youtube/v3/thumbnails/set?videoId=...</summary>
        public class SetMediaUpload : ResumableUpload<string, ThumbnailSetResponse>
        {
            public SetMediaUpload(IClientService service, string videoId, Stream stream, string contentType)
                : base(service, string.Format("/{0}/{1}{2}", "upload", service.BasePath, "thumbnails/set"), "POST", stream, contentType)
            {
                VideoId = videoId;
            }

            [RequestParameter("videoId", RequestParameterType.Query)]
            public virtual string VideoId { get; private set; }
        }
    }

    public class LiveBroadcastsResource
    {
        private readonly IClientService service;

        public LiveBroadcastsResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string part) => new ListRequest(service, part);

        public virtual InsertRequest Insert(LiveBroadcast body, string part) => new InsertRequest(service, body, part);

        public virtual UpdateRequest Update(LiveBroadcast body, string part) => new UpdateRequest(service, body, part);

        public virtual BindRequest Bind(string id, string part) => new BindRequest(service, id, part);

        public virtual TransitionRequest Transition(TransitionRequest.BroadcastStatusEnum broadcastStatus, string id, string part)
            => new TransitionRequest(service, broadcastStatus, id, part);

        public virtual DeleteRequest Delete(string id) => new DeleteRequest(service, id);

        public class ListRequest : YouTubeCollectionRequest<object, LiveBroadcastListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "liveBroadcasts", "GET", null, part)
            {
            }

            public enum BroadcastStatusEnum
            {
                [StringValue("active")] Active,
                [StringValue("all")] All,
                [StringValue("completed")] Completed,
                [StringValue("upcoming")] Upcoming
            }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; set; }

            [RequestParameter("mine", RequestParameterType.Query)]
            public virtual bool? Mine { get; set; }

            [RequestParameter("default", RequestParameterType.Query)]
            public virtual bool? Default { get; set; }

            [RequestParameter("broadcastStatus", RequestParameterType.Query)]
            public virtual BroadcastStatusEnum? BroadcastStatus { get; set; }

            [RequestParameter("maxResults", RequestParameterType.Query)]
            public virtual long? MaxResults { get; set; }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }
        }

        public class InsertRequest : YouTubeCollectionRequest<LiveBroadcast, LiveBroadcast>
        {
            public InsertRequest(IClientService service, LiveBroadcast body, string part) : base(service, "liveBroadcasts", "POST", body, part)
            {
            }
        }

        public class UpdateRequest : YouTubeCollectionRequest<LiveBroadcast, LiveBroadcast>
        {
            public UpdateRequest(IClientService service, LiveBroadcast body, string part) : base(service, "liveBroadcasts", "PUT", body, part)
            {
            }
        }

        /// <summary>POST liveBroadcasts/bind?id=...&amp;part=...[&amp;streamId=...]; without a stream id it unbinds.</summary>
        public class BindRequest : YouTubeBaseServiceRequest<LiveBroadcast>
        {
            public BindRequest(IClientService service, string id, string part) : base(service)
            {
                Id = id;
                Part = part;
                InitParameters();
            }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; private set; }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }

            [RequestParameter("streamId", RequestParameterType.Query)]
            public virtual string StreamId { get; set; }

            public override string MethodName => "bind";

            public override string HttpMethod => "POST";

            public override string RestPath => "liveBroadcasts/bind";
        }

        /// <summary>POST liveBroadcasts/transition?broadcastStatus=...&amp;id=...&amp;part=...</summary>
        public class TransitionRequest : YouTubeBaseServiceRequest<LiveBroadcast>
        {
            public TransitionRequest(IClientService service, BroadcastStatusEnum broadcastStatus, string id, string part) : base(service)
            {
                BroadcastStatus = broadcastStatus;
                Id = id;
                Part = part;
                InitParameters();
            }

            public enum BroadcastStatusEnum
            {
                [StringValue("complete")] Complete,
                [StringValue("live")] Live,
                [StringValue("testing")] Testing
            }

            [RequestParameter("broadcastStatus", RequestParameterType.Query)]
            public virtual BroadcastStatusEnum BroadcastStatus { get; private set; }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; private set; }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }

            public override string MethodName => "transition";

            public override string HttpMethod => "POST";

            public override string RestPath => "liveBroadcasts/transition";
        }

        public class DeleteRequest : YouTubeDeleteRequest
        {
            public DeleteRequest(IClientService service, string id) : base(service, "liveBroadcasts", id)
            {
            }
        }
    }

    public class LiveStreamsResource
    {
        private readonly IClientService service;

        public LiveStreamsResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string part) => new ListRequest(service, part);

        public virtual InsertRequest Insert(LiveStream body, string part) => new InsertRequest(service, body, part);

        public virtual UpdateRequest Update(LiveStream body, string part) => new UpdateRequest(service, body, part);

        public virtual DeleteRequest Delete(string id) => new DeleteRequest(service, id);

        public class ListRequest : YouTubeCollectionRequest<object, LiveStreamListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "liveStreams", "GET", null, part)
            {
            }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; set; }

            [RequestParameter("mine", RequestParameterType.Query)]
            public virtual bool? Mine { get; set; }

            [RequestParameter("maxResults", RequestParameterType.Query)]
            public virtual long? MaxResults { get; set; }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }
        }

        public class InsertRequest : YouTubeCollectionRequest<LiveStream, LiveStream>
        {
            public InsertRequest(IClientService service, LiveStream body, string part) : base(service, "liveStreams", "POST", body, part)
            {
            }
        }

        public class UpdateRequest : YouTubeCollectionRequest<LiveStream, LiveStream>
        {
            public UpdateRequest(IClientService service, LiveStream body, string part) : base(service, "liveStreams", "PUT", body, part)
            {
            }
        }

        public class DeleteRequest : YouTubeDeleteRequest
        {
            public DeleteRequest(IClientService service, string id) : base(service, "liveStreams", id)
            {
            }
        }
    }

    public class LiveChatMessagesResource
    {
        private readonly IClientService service;

        public LiveChatMessagesResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string liveChatId, string part) => new ListRequest(service, liveChatId, part);

        public virtual InsertRequest Insert(LiveChatMessage body, string part) => new InsertRequest(service, body, part);

        public class ListRequest : YouTubeCollectionRequest<object, LiveChatMessageListResponse>
        {
            public ListRequest(IClientService service, string liveChatId, string part) : base(service, "liveChat/messages", "GET", null, part)
            {
                LiveChatId = liveChatId;
            }

            [RequestParameter("liveChatId", RequestParameterType.Query)]
            public virtual string LiveChatId { get; private set; }

            [RequestParameter("maxResults", RequestParameterType.Query)]
            public virtual long? MaxResults { get; set; }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }

            [RequestParameter("profileImageSize", RequestParameterType.Query)]
            public virtual long? ProfileImageSize { get; set; }
        }

        public class InsertRequest : YouTubeCollectionRequest<LiveChatMessage, LiveChatMessage>
        {
            public InsertRequest(IClientService service, LiveChatMessage body, string part) : base(service, "liveChat/messages", "POST", body, part)
            {
            }
        }
    }
}
