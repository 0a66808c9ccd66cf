/*
 * Wraps the YouTube Data API v3 .NET client: channels, video categories, video uploads, video
 * metadata, live broadcasts, live streams and live chat messages. Each call builds a new
 * YouTubeService from the initializer supplied by the GoogleAuth base class. Many synchronous
 * methods hand their async counterpart to RunTaskSynchronously, and most bodies run inside
 * ExecuteWithExceptionHandling or ExecuteWithExceptionHandlingAsync. They check Authorized first
 * and return null, false or nothing when it is false. Uploads are driven by the nested
 * UploadInstance, which owns the content stream and the cancellation sources and reports progress
 * and completion through two events. Updates merge the caller's properties over the current
 * resource, so unset fields keep their current values.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ChannelData = Google.Apis.YouTube.v3.Data.Channel;
using CommentData = Google.Apis.YouTube.v3.Data.Comment;
using VideoData = Google.Apis.YouTube.v3.Data.Video;

namespace GoogleServicesAPI.YouTube
{
    /// <summary>
    /// Authorization state, the service initializer, the paged-list helper and the execution
    /// wrappers all come from the GoogleAuth base class. This class adds only the YouTube-specific
    /// requests and the merging of properties.
    /// </summary>
    public class YouTubeClient : GoogleAuth
    {
        /// <summary>
        /// Fifty serves three roles: the page size for channel and playlist-item listing, the
        /// default batch size for video lookups, and the cap that
        /// GetVideoListResponseTaskEnumerable applies to any larger batch size.
        /// </summary>
        private const int MaxResultsMaxValue = 50;

        private const int KB = 1024;
        /// <summary>
        /// Used for the default upload chunk ceiling of 10 * MB, which is 10,485,760 bytes.
        /// </summary>
        private const int MB = 1048576;

        /// <summary>
        /// Holds uploads keyed by string. The Uploading property reports true whenever it has at
        /// least one entry.
        /// </summary>
        private readonly Dictionary<string, UploadInstance> _currentUploads;

        private const string DefaultCategoryV2 = "Games";

        /// <summary>
        /// Wraps one resumable video insert. It exposes the library's live progress through
        /// IUploadInstance, records the session URI the library reports, and owns two linked
        /// cancellation sources. On disposal it cancels the internal source and closes the upload's
        /// content stream.
        /// </summary>
        private class UploadInstance : IUploadInstance, IDisposable
        {
            /// <summary>
            /// GetContentLength returns this value when neither the stream length nor the file size
            /// can be read, so callers must treat ContentLength as unknown when they see -1.
            /// </summary>
            public const int InvalidContentLength = -1;

            private readonly ResumableUpload<VideoData, VideoData> _uploadRequest;

            /// <summary>
            /// Stays null until the library raises UploadSessionData. Until then
            /// GetVideoIdFromInitializeUploadResponse has no session to read and returns null.
            /// </summary>
            private Uri _uploadUri;

            /// <summary>
            /// Linked to the caller's token, so it reports cancellation both when the caller
            /// cancels and when CancelUpload is called.
            /// </summary>
            private CancellationTokenSource _externalCancellationTokenSource;
            /// <summary>
            /// Linked to the external source, so cancelling either the caller's token or the
            /// external source also cancels this one. Dispose cancels only this inner source.
            /// </summary>
            private CancellationTokenSource _internalCancellationTokenSource;

            /// <summary>
            /// The request must not have started yet: the session handler is attached here, and a
            /// session reported before attachment would never be recorded.
            /// </summary>
            internal UploadInstance(string filePath, ResumableUpload<VideoData, VideoData> uploadRequest)
            {
                this.FilePath = filePath;

                _uploadRequest = uploadRequest;
                // Keeps only the most recent session URI. A resumed upload that reports a new
                // session overwrites the earlier one.
                _uploadRequest.UploadSessionData += sessionData => _uploadUri = sessionData.UploadUri;

                // The length is read once at construction. Later changes to the stream or file are
                // not reflected, and -1 means the length could not be determined.
                this.ContentLength = this.GetContentLength();
            }

            #region CancellationTokens

            /// <summary>
            /// Runs at the start of every UploadAsync and ResumeAsync call, so each run replaces
            /// both sources with a fresh pair linked to that run's token.
            /// </summary>
            private void SetCancellationTokens(CancellationToken cancellationToken)
            {
                // Creating a linked source from an already-cancelled token produces a source that
                // is already cancelled, so IsCancelUploadCalled turns true at once.
                _externalCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                // The internal source is chained to the external one, so cancelling the outer
                // source or the caller's token cascades into it.
                _internalCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(_externalCancellationTokenSource.Token);
            }

            #endregion

            #region IUploadInstanceProperties

            /// <summary>
            /// Looks at the exception stored in the latest progress. Disposing the instance closes
            /// the content stream under the library, which surfaces as ObjectDisposedException, so
            /// both that and OperationCanceledException count as cancellation.
            /// </summary>
            public bool IsCancelled
            {
                get
                {
                    Exception exception = _uploadRequest.GetProgress().Exception;

                    return exception is ObjectDisposedException
                        || exception is OperationCanceledException;
                }
            }

            /// <summary>
            /// False before the first UploadAsync or ResumeAsync, because the external source does
            /// not exist yet. It turns true after CancelUpload or after the caller's linked token
            /// is cancelled.
            /// </summary>
            public bool IsCancelUploadCalled
            {
                get
                {
                    return _externalCancellationTokenSource != null && _externalCancellationTokenSource.IsCancellationRequested;
                }
            }

            public string FilePath { get; private set; }

            /// <summary>
            /// Each read asks the library for its current progress, so two consecutive reads can
            /// return different values while a chunk is in flight.
            /// </summary>
            public long BytesSent
            {
                get
                {
                    return _uploadRequest.GetProgress().BytesSent;
                }
            }

            public long ContentLength { get; private set; }

            /// <summary>
            /// Tries three sources in order: the upload stream's length, then the size of the file
            /// at FilePath, then -1. For example, a stream that throws on Length while the path
            /// still exists yields the file size.
            /// </summary>
            private long GetContentLength()
            {
                try
                {
                    return _uploadRequest.ContentStream.Length;
                }
                catch (Exception)
                {
                    try
                    {
                        return new FileInfo(this.FilePath).Length;
                    }
                    catch (Exception)
                    {
                        return InvalidContentLength;
                    }
                }
            }

            /// <summary>
            /// Read live from the library's progress on every access, so it moves from NotStarted
            /// through Uploading to Completed or Failed as the upload advances.
            /// </summary>
            public UploadStatus UploadStatus
            {
                get
                {
                    return _uploadRequest.GetProgress().Status;
                }
            }

            /// <summary>
            /// Null while the upload is healthy. After a failure it holds the exception the library
            /// recorded, which IsCancelled inspects.
            /// </summary>
            public Exception Exception
            {
                get
                {
                    return _uploadRequest.GetProgress().Exception;
                }
            }

            #endregion

            #region InternalUploadAsyncFuncs

            /// <summary>
            /// Starts a new upload session through the library's UploadAsync, after replacing the
            /// cancellation sources.
            /// </summary>
            internal async Task<IUploadProgress> UploadAsync(CancellationToken cancellationToken = default(CancellationToken))
            {
                return await this.ExecuteCancellableAsyncFunc(_uploadRequest.UploadAsync, cancellationToken).ConfigureAwait(false);
            }

            /// <summary>
            /// Continues an interrupted session through the library's ResumeAsync, using the same
            /// token handling as UploadAsync.
            /// </summary>
            internal async Task<IUploadProgress> ResumeAsync(CancellationToken cancellationToken = default(CancellationToken))
            {
                return await this.ExecuteCancellableAsyncFunc(_uploadRequest.ResumeAsync, cancellationToken).ConfigureAwait(false);
            }

            /// <summary>
            /// The library receives the caller's token itself, not the linked sources. An upload
            /// cancelled through CancelUpload therefore stops when the next progress report
            /// disposes the instance and closes its stream.
            /// </summary>
            private async Task<IUploadProgress> ExecuteCancellableAsyncFunc(Func<CancellationToken, Task<IUploadProgress>> cancellableUploadAsyncFunc, CancellationToken cancellationToken)
            {
                this.SetCancellationTokens(cancellationToken);

                // The result is the library's final progress for this run, including the status
                // and any exception.
                return await cancellableUploadAsyncFunc(cancellationToken).ConfigureAwait(false);
            }

            #endregion

            #region CancelUpload

            /// <summary>
            /// Requests cancellation and returns the upload_id from the recorded session URI. The
            /// result is null if the session has not been reported yet or if the URI has no such
            /// parameter.
            /// </summary>
            public string CancelUpload()
            {
                // Before the first upload run no source exists, so nothing is cancelled, and the
                // id lookup still runs.
                if (_externalCancellationTokenSource != null)
                {
                    _externalCancellationTokenSource.Cancel();
                }

                return this.GetVideoIdFromInitializeUploadResponse();
            }

            /// <summary>
            /// Only Dispose calls this, so disposal stops the linked token chain without touching
            /// the caller's own token.
            /// </summary>
            private void CancelUploadInternal()
            {
                if (_internalCancellationTokenSource != null)
                {
                    _internalCancellationTokenSource.Cancel();
                }
            }

            /// <summary>
            /// Reads the identifier from the session URI's query string rather than from a response
            /// body.
            /// </summary>
            private string GetVideoIdFromInitializeUploadResponse()
            {
                // The served ResumableUpload keeps no initiation response; it hands on the session URI it gave.
                Uri uploadUri = _uploadUri;
                if (uploadUri == null)
                {
                    return null;
                }

                // ParseQueryString returns null for a missing key. For example, a session URI
                // whose query contains upload_id=abc gives "abc".
                return System.Web.HttpUtility.ParseQueryString(uploadUri.Query)["upload_id"];
            }

            #endregion

            #region Dispose

            /// <summary>
            /// Set before any cleanup runs, so a second Dispose, or a progress event that checks
            /// this flag, will not repeat the work.
            /// </summary>
            public bool Disposed { get; private set; }

            /// <summary>
            /// Safe to call more than once, because the first call sets Disposed. The finalizer
            /// path only sets the flag, since the stream and token sources are managed objects that
            /// may already have been finalized.
            /// </summary>
            protected void Dispose(bool disposing)
            {
                if (this.Disposed)
                {
                    return;
                }

                // The flag is set before cleanup, so an exception during cleanup still leaves the
                // instance marked as disposed.
                this.Disposed = true;

                if (disposing)
                {
                    try
                    {
                        // The internal source is cancelled before the stream is closed, so the
                        // cancellation request comes before the library's next read fails on a
                        // disposed stream.
                        this.CancelUploadInternal();

                        // The instance owns the stream it was handed. Closing it here releases the
                        // file that CreateFileStream opened.
                        Stream contentStream = _uploadRequest.ContentStream;
                        if (contentStream != null)
                        {
                            // Errors from cancellation or stream disposal are swallowed, because
                            // Dispose is called from event handlers and catch blocks where a new
                            // exception would escape unhandled.
                            contentStream.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            /// <summary>
            /// Only reached if Dispose was never called, and it performs no managed cleanup.
            /// </summary>
            ~UploadInstance()
            {
                this.Dispose(disposing: false);
            }

            public void Dispose()
            {
                this.Dispose(disposing: true);
                // After a full dispose the finalizer has nothing left to do, so it is suppressed.
                GC.SuppressFinalize(this);
            }

            #endregion
        }

        /// <summary>
        /// Represents a YouTube client instance.
        /// </summary>
        /// <param name="appName">The application name associated with the application which the client supports.</param>
        /// <param name="clientIdentifier">The client identifier associated with the application which the YouTube client supports.</param>
        /// <param name="clientSecret">The client secret associated with the application which the YouTube client supports.</param>
        /// <param name="accessToken">The access token of a logged in user of the application the which the YouTube client supports.</param>
        /// <param name="refreshToken">The refresh token associated with the client identifier being used.</param>
        public YouTubeClient(string appName, string clientIdentifier, string clientSecret, string accessToken = null, string refreshToken = null, DateTime? accessTokenIssued = null, DateTime? accessTokenExpiry = null, string backupClientIdentifier = null, string backupClientSecret = null, Uri backupTokenServerUri = null, string apiKey = null, string redirectUri = null)
            : this(appName, clientIdentifier, clientSecret, null, accessToken, refreshToken, accessTokenIssued, accessTokenExpiry, backupClientIdentifier, backupClientSecret, backupTokenServerUri, apiKey, redirectUri)
        {
        }

        /// <summary>
        /// Represents a YouTube client instance.
        /// </summary>
        /// <param name="appName">The application name associated with the application which the client supports.</param>
        /// <param name="clientIdentifier">The client identifier associated with the application which the YouTube client supports.</param>
        /// <param name="clientSecret">The client secret associated with the application which the YouTube client supports.</param>
        /// <param name="accessToken">The access token of a logged in user of the application the which the YouTube client supports.</param>
        /// <param name="refreshToken">The refresh token associated with the client identifier being used.</param>
        public YouTubeClient(string appName, string clientIdentifier, string clientSecret, IEnumerable<string> scopes = null, string accessToken = null, string refreshToken = null, DateTime? accessTokenIssued = null, DateTime? accessTokenExpiry = null, string backupClientIdentifier = null, string backupClientSecret = null, Uri backupTokenServerUri = null, string apiKey = null, string redirectUri = null)
            : base(clientIdentifier, clientSecret, scopes ?? new[] { YouTubeService.Scope.Youtube, YouTubeService.Scope.YoutubeReadonly, YouTubeService.Scope.YoutubeUpload, YouTubeService.Scope.Youtubepartner }, accessToken, refreshToken, accessTokenIssued, accessTokenExpiry, backupClientIdentifier, backupClientSecret, backupTokenServerUri, apiKey, redirectUri)
        {
            // AppName is set after the base constructor runs, so it must not be needed during base
            // construction. GetInitializer reads it on every call. When scopes is null, the base
            // receives the four scopes Youtube, YoutubeReadonly, YoutubeUpload and Youtubepartner.
            this.AppName = appName;

            // Starts empty, so Uploading is false on a new client.
            _currentUploads = new Dictionary<string, UploadInstance>();
        }

        #region General

        /// <summary>
        /// Reports only whether the upload map has entries. It does not look at the state of any
        /// upload.
        /// </summary>
        public bool Uploading
        {
            get
            {
                return _currentUploads.Count > 0;
            }
        }

        /// <summary>
        /// Gets the YouTube API initializer.
        /// </summary>
        protected override BaseClientService.Initializer GetInitializer()
        {
            // Every YouTubeService in this class is built from this override, so each request
            // carries the client's application name on top of the base settings.
            BaseClientService.Initializer initializer = base.GetInitializer();
            initializer.ApplicationName = this.AppName;

            return initializer;
        }

        #endregion

        #region Channels

        /// <summary>
        /// Given its value once, in the constructor, and read by GetInitializer for every request.
        /// </summary>
        public string AppName { get; private set; }

        /// <summary>
        /// Gets the lists of active YouTube channels for a user.
        /// </summary>
        /// <remarks>Requires read access.</remarks>
        public IEnumerable<ChannelData> GetChannels()
        {
            // Returns null when unauthorized. Otherwise it returns every channel the signed-in
            // user owns, across all result pages.
            return this.ExecuteWithExceptionHandling(() =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                YouTubeService service = new YouTubeService(this.GetInitializer());

                // contentDetails must be among the parts, because GetUploadedVideoIds reads each
                // channel's uploads playlist id from it.
                ChannelsResource.ListRequest request = new ChannelsResource.ListRequest(service, "id,snippet,contentDetails,status");
                request.Mine = true;
                // Fifty channels per page, so the pager makes fewer round trips.
                request.MaxResults = MaxResultsMaxValue;

                // The base helper walks the page tokens and yields items from all pages.
                return this.GetAllItemsEnumerableFromPagedListRequest<ChannelData>(request);
            });
        }

        /// <summary>
        /// Maps a short label such as "Games" to a category id. It finds the _categoriesV2 entry
        /// whose value matches, takes that entry's key ("Gaming"), then looks the key up in
        /// Categories to get the id. Any failure returns null: no matching label, a title missing
        /// from Categories, or a null argument.
        /// </summary>
        public string CategoryIdV2ToV3(string categoryKeyV2)
        {
            try
            {
                // First throws when nothing matches, and the catch turns that into null. The
                // comparison is exact and case-sensitive.
                var categoryKeyV3 = _categoriesV2.First(kvp => kvp.Value.Equals(categoryKeyV2)).Key;
                // Reading Categories may fill the cache with a network request on first use.
                return this.Categories[categoryKeyV3];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Does the reverse of CategoryIdV2ToV3: finds the Categories entry whose id matches, then
        /// maps its title through _categoriesV2. For example, the id stored for "Gaming" gives
        /// "Games". An unknown id returns null.
        /// </summary>
        public string CategoryIdV3ToV2(string categoryKeyV3)
        {
            try
            {
                var categoryKeyV2 = this.Categories.First(kvp => kvp.Value.Equals(categoryKeyV3)).Key;
                return _categoriesV2[categoryKeyV2];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Maps category title to id. It is sorted by title, filled lazily by the Categories getter
        /// and kept for the client's lifetime.
        /// </summary>
        private readonly IDictionary<string, string> _categories = new SortedDictionary<string, string>();
        public IDictionary<string, string> Categories
        {
            get
            {
                // Fills only while the cache is empty. If the fetch returns null or no category
                // qualifies, the next read tries the network again.
                if (_categories.Count == 0)
                {
                    IEnumerable<VideoCategory> categories = this.GetCategories();
                    if (categories != null)
                    {
                        // Each qualifying category is added once, keyed by its title.
                        foreach (VideoCategory item in categories)
                        {
                            VideoCategorySnippet snippet = item.Snippet;
                            // If two categories share a title, the first one in the response wins
                            // and later ones are skipped.
                            if (_categories.ContainsKey(snippet.Title))
                            {
                                continue;
                            }

                            // Assignable is nullable. A null value compares unequal to true in the
                            // check below, so such categories are left out.
                            bool? isAssignable = snippet.Assignable;
                            const bool isAssignableV3 = true;
                            // Only assignable categories whose title is a key of _categoriesV2 are
                            // kept, so the cache can hold at most the 15 titles listed there.
                            if (isAssignable == isAssignableV3 && _categoriesV2.ContainsKey(snippet.Title))
                            {
                                _categories.Add(snippet.Title, item.Id);
                            }
                        }
                    }
                }

                return _categories;
            }
        }

        /// <summary>
        /// Gets a fresh list of video categories.
        /// </summary>
        public IEnumerable<VideoCategory> GetCategories()
        {
            // Blocks the caller until the async fetch completes. Each call makes a new request and
            // does not touch the Categories cache.
            return RunTaskSynchronously(GetCategoriesAsync);
        }

        /// <summary>
        /// Maps each category title to a short label. It also acts as the allow-list that
        /// Categories filters against, and both conversion methods depend on it.
        /// </summary>
        private static readonly IDictionary<string, string> _categoriesV2 = new Dictionary<string, string>()
        {
            { "Film & Animation", "Film" },
            { "Autos & Vehicles", "Autos" },
            { "Music", "Music" },
            { "Pets & Animals", "Animals" },
            { "Sports", "Sports"  },
            { "Travel & Events", "Travel" },
            { "Gaming", "Games" },
            { "People & Blogs", "People" },
            { "Comedy", "Comedy" },
            { "Entertainment", "Entertainment" },
            { "News & Politics", "News" },
            { "Howto & Style", "Howto" },
            { "Education", "Education" },
            { "Science & Technology", "Tech" },
            { "Nonprofits & Activism", "Nonprofit" },
        };

        /// <summary>
        /// Gets a fresh list of YouTube video categories asynchronously.
        /// </summary>
        public async Task<IEnumerable<VideoCategory>> GetCategoriesAsync()
        {
            // Returns null when unauthorized. Otherwise it returns the items of a single list
            // response with no paging.
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                YouTubeService service = new YouTubeService(this.GetInitializer());

                VideoCategoriesResource.ListRequest request = new VideoCategoriesResource.ListRequest(service, "snippet");
                // The region is fixed to "US", so the titles and ids returned, and everything
                // cached from them, are those for that region.
                request.RegionCode = "US";

                VideoCategoryListResponse response = await request.ExecuteAsync().ConfigureAwait(false);

                // The caller receives the raw items, including categories that are not assignable.
                return response.Items;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// ChannelId, ChannelTitle and ChannelThumbnails stay null until LoadChannelDetails
        /// succeeds.
        /// </summary>
        public string ChannelId { get; private set; }

        public string ChannelTitle { get; private set; }

        public ThumbnailDetails ChannelThumbnails { get; private set; }

        /// <summary>
        /// Loads the channel details of the logged in application user into the YouTubeClient.
        /// </summary>
        public bool LoadChannelDetails()
        {
            // Uses the first channel GetChannels returns. It returns false when unauthorized or
            // when the user has no channel, and in both cases the earlier channel values are left
            // unchanged.
            return this.ExecuteWithExceptionHandling(() =>
            {
                IEnumerable<ChannelData> channelData = this.GetChannels();
                if (channelData == null)
                {
                    return false;
                }

                ChannelData channel = channelData.FirstOrDefault();
                if (channel == null)
                {
                    return false;
                }

                this.ChannelId = channel.Id;
                // The request for channels included "snippet", so the snippet is read without a
                // null check.
                this.ChannelTitle = channel.Snippet.Title;
                this.ChannelThumbnails = channel.Snippet.Thumbnails;

                return true;
            });
        }

        #endregion

        #region Videos

        #region VideoUpload

        /// <summary>
        /// Occurs when a video upload is complete.
        /// </summary>
        public event VideoUploadCompletedEventHandler OnVideoUploadCompleted;

        /// <summary>
        /// This event occurs when the video upload progress changes.
        /// </summary>
        public event VideoUploadProgressEventHandler OnVideoUploadProgress;

        /// <summary>
        /// Represents a method that will handle a video upload completed event.
        /// </summary>
        public delegate void VideoUploadCompletedEventHandler(IUploadInstance uploadInstance, VideoData video);

        /// <summary>
        /// Represents a method that will handle a video upload progress event.
        /// </summary>
        public delegate void VideoUploadProgressEventHandler(IUploadInstance uploadInstance);

        /// <summary>
        /// Opens the file for reading while letting other readers share it. The stream is handed to
        /// an UploadInstance, which disposes it.
        /// </summary>
        private static FileStream CreateFileStream(string filePath)
        {
            return new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Inheritable);
        }

        /// <summary>
        /// Opens the file, then delegates to the stream overload. An unreadable path throws from
        /// the FileStream constructor before any API call is made.
        /// </summary>
        public IUploadInstance UploadVideo(string filePath, string title, string description, string[] tags, string categoryId, bool? embeddable, YouTubeVideoLicense? license, bool? publicStatsViewable, DateTime? publishAt, YouTubeVideoPrivacy? privacy, string locationDescription, double? latitude, double? longitude, DateTime? recordingDate, bool? autoLevels, bool? notifySubscribers, bool? stabilize)
        {
            FileStream fileStream = CreateFileStream(filePath);

            return this.UploadVideo(fileStream, title, description, tags, categoryId, embeddable, license, publicStatsViewable, publishAt, privacy, locationDescription, latitude, longitude, recordingDate, autoLevels, notifySubscribers, stabilize);
        }

        /// <summary>
        /// Uploads a video to the user's YouTube channel asynchronously.
        /// </summary>
        private IUploadInstance UploadVideo(FileStream fileStream, string title, string description, string[] tags, string categoryId, bool? embeddable, YouTubeVideoLicense? license, bool? publicStatsViewable, DateTime? publishAt, YouTubeVideoPrivacy? privacy, string locationDescription, double? latitude, double? longitude, DateTime? recordingDate, bool? autoLevels, bool? notifySubscribers, bool? stabilize)
        {
            // Collects the flat arguments into a VideoProperties. A null argument leaves that
            // property unset, so the API receives nothing for it.
            VideoProperties videoProperties = new VideoProperties()
            {
                Title = title,
                Description = description,
                Tags = tags,
                CategoryId = categoryId,
                Embeddable = embeddable,
                License = license,
                PublicStatsViewable = publicStatsViewable,
                PublishAt = publishAt,
                Privacy = privacy,
                LocationDescription = locationDescription,
                Latitude = latitude,
                Longitude = longitude,
                RecordingDate = recordingDate,
            };

            // Only these three options are carried over. The chunk-size fields stay null, so
            // BeginUploadVideo uses its defaults.
            UploadVideoOptions options = new UploadVideoOptions()
            {
                AutoLevels = autoLevels,
                NotifySubscribers = notifySubscribers,
                Stabilize = stabilize,
            };

            // The instance comes back while the upload is still running in the background. A null
            // result means the client is not authorized.
            IUploadInstance request = this.BeginUploadVideo(fileStream, videoProperties, options);

            return request;
        }

        #region Begin Upload

        /// <summary>
        /// Uploads a video to the user's YouTube channel.
        /// </summary>
        public IUploadInstance BeginUploadVideo(string filePath, VideoProperties videoProperties, UploadVideoOptions uploadVideoOptions, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Same as the stream overload, except that the file is opened here first.
            FileStream fileStream = CreateFileStream(filePath);

            return this.BeginUploadVideo(fileStream, videoProperties, uploadVideoOptions, cancellationToken);
        }

        /// <summary>
        /// Uploads a video to the user's YouTube channel.
        /// </summary>
        public IUploadInstance BeginUploadVideo(FileStream fileStream, VideoProperties videoProperties, UploadVideoOptions uploadVideoOptions, CancellationToken cancellationToken = default(CancellationToken))
        {
            // When unauthorized, the method returns null before any request is built or any upload
            // starts.
            if (!this.Authorized)
            {
                return null;
            }

            YouTubeService service = new YouTubeService(this.GetInitializer());

            // Initialising a video with none of the updateable properties set will set all the properties to null. So to avoid this, we use the original file or
            // create one to be updated with any changes in the video properties, and only update the properties that will have been set in the video property object.
            VideoData newVideo = SetVideoProperties(new VideoData(), videoProperties);

            // Always starts with "id" and is followed by each part VideoProperties reports as
            // updated. For example, a title and a privacy value give "id,snippet,status".
            string parts = string.Join(",", new string[] { "id" }.Concat(videoProperties.GetUpdatedParts()));

            VideosResource.InsertMediaUpload request = new VideosResource.InsertMediaUpload(service, newVideo, parts, fileStream, "video/*");
            request.AutoLevels = uploadVideoOptions.AutoLevels;
            request.NotifySubscribers = uploadVideoOptions.NotifySubscribers;
            request.Stabilize = uploadVideoOptions.Stabilize;

            // The defaults are four chunks and a 10 MB ceiling. Files of at least ceiling times
            // count (41,943,040 bytes with the defaults) keep the library's own chunk size.
            int minChunkCount = uploadVideoOptions.MinChunkCount ?? 4;
            int maxChunkSize = uploadVideoOptions.MaxChunkSize ?? 10 * MB;
            long contentLength = fileStream.Length;
            // For smaller files, the chunk size is set so that the upload takes about
            // minChunkCount chunks.
            if (contentLength < maxChunkSize * minChunkCount)
            {
                // A quarter of the content, with the defaults. For example, a 20,971,520-byte file
                // gives 5,242,880.
                long bytesMinCount = contentLength / minChunkCount;
                // Integer division, so the quarter is rounded down to a whole number of library
                // minimum chunks.
                long bytesMinCountAdjusted = bytesMinCount / ResumableUpload.MinimumChunkSize;
                long bytesMinCountFinal = ResumableUpload.MinimumChunkSize * bytesMinCountAdjusted;
                // The result is at least the library minimum. A file so small that a quarter of it
                // is below that minimum rounds to 0 and is sent in minimum-size chunks.
                request.ChunkSize = (int)Math.Max(ResumableUpload.MinimumChunkSize, bytesMinCountFinal);
            }

            // The stream's Name is its full path, which FilePath then exposes and GetContentLength
            // falls back to.
            UploadInstance uploadInstance = new UploadInstance(fileStream.Name, request);

            // The handler closes over the instance, so the progress callback can check for
            // cancellation and dispose the same object the caller holds.
            request.ProgressChanged += progress =>
            {
                this.UploadVideoProgressChanged(uploadInstance, progress);
            };

            // Raised when the service returns the created video. The handler disposes the instance
            // and then raises OnVideoUploadCompleted.
            request.ResponseReceived += video =>
            {
                this.UploadVideoResponseReceived(uploadInstance, video);
            };

            // The returned task is not awaited, so BeginUploadVideo returns at once. Errors
            // rethrown below reach only this discarded wrapper task, not the caller.
            this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                try
                {
                    await uploadInstance.UploadAsync(cancellationToken).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // An upload that never started, or that was cancelled, is disposed here to
                        // release the file. Once an upload has started, it is disposed by the
                        // progress and completion handlers instead.
                        if (uploadInstance.UploadStatus == UploadStatus.NotStarted || ex is OperationCanceledException)
                        {
                            if (!uploadInstance.Disposed)
                            {
                                uploadInstance.Dispose();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Both exception types mean the upload was cancelled, through disposal or
                    // through a token, so they end the task quietly.
                    if (ex is ObjectDisposedException || ex is OperationCanceledException)
                    {
                        // Upload request is cancelled if the instance object is disposed
                        return;
                    }

                    // Any other failure is rethrown into the base wrapper. Callers still see the
                    // failure through the instance's Exception and UploadStatus.
                    throw;
                }
            }).ConfigureAwait(false);

            return uploadInstance;
        }

        #endregion

        #region Resume Upload

        /// <summary>
        /// Blocks until the resumed upload finishes or fails.
        /// </summary>
        public void ResumeUpload(IUploadInstance uploadInstance, CancellationToken cancellationToken = default(CancellationToken))
        {
            RunTaskSynchronously(() =>
            {
                return this.ResumeUploadAsync(uploadInstance, cancellationToken);
            });
        }

        /// <summary>
        /// Only instances created by this class can be resumed. Any other IUploadInstance
        /// implementation, or null, makes the call return without doing anything.
        /// </summary>
        public async Task ResumeUploadAsync(IUploadInstance uploadInstance, CancellationToken cancellationToken = default(CancellationToken))
        {
            await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                UploadInstance uploadInstance2 = uploadInstance as UploadInstance;
                if (uploadInstance2 == null)
                {
                    return;
                }

                if (!this.Authorized)
                {
                    return;
                }

                // The cancellation sources are replaced, and the stored session is reused by the
                // library's ResumeAsync.
                await uploadInstance2.ResumeAsync(cancellationToken).ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        #endregion

        /// <summary>
        /// Runs for every progress report. If cancellation was requested, it first disposes the
        /// instance, which closes the stream so the library's next read fails. It then raises
        /// OnVideoUploadProgress in either case.
        /// </summary>
        private void UploadVideoProgressChanged(UploadInstance uploadInstance, IUploadProgress uploadProgress)
        {
            if (uploadInstance.IsCancelUploadCalled)
            {
                if (!uploadInstance.Disposed)
                {
                    uploadInstance.Dispose();
                }
            }

            // The event is copied to a local, so a handler removed concurrently cannot turn the
            // null check and the call into a null invocation.
            VideoUploadProgressEventHandler videoUploadProgressChanged = this.OnVideoUploadProgress;
            if (videoUploadProgressChanged != null)
            {
                videoUploadProgressChanged(uploadInstance);
            }
        }

        /// <summary>
        /// Disposes the instance first, releasing the file, then raises OnVideoUploadCompleted with
        /// the video the service returned.
        /// </summary>
        private void UploadVideoResponseReceived(UploadInstance uploadInstance, VideoData video)
        {
            if (!uploadInstance.Disposed)
            {
                uploadInstance.Dispose();
            }

            VideoUploadCompletedEventHandler videoUploadCompleted = this.OnVideoUploadCompleted;
            if (videoUploadCompleted != null)
            {
                videoUploadCompleted(uploadInstance, video);
            }
        }

        #endregion

        #region GetVideos

        /// <summary>
        /// Searches the users uploaded videos. (Obsolete)
        /// </summary>
        /// <remarks>Requires read access.</remarks>
        [Obsolete]
        public IEnumerable<VideoData> GetUploadedVideos(string query, string category, string tags, string developerTags)
        {
            // Forwards with private search disabled. The search arguments take no part in the
            // lookup.
            return this.GetUploadedVideos(query, category, tags, developerTags, false);
        }

        /// <summary>
        /// Searches the users uploaded videos. (Obsolete)
        /// </summary>
        /// <remarks>Requires read access.</remarks>
        [Obsolete]
        public IEnumerable<VideoData> GetUploadedVideos(string query, string category, string tags, string developerTags, bool enablePrivateSearch)
        {
            // Forwards with a start index of 1 and a maxResults of 0.
            return this.GetUploadedVideos(1, 0, query, category, tags, developerTags, enablePrivateSearch);
        }

        /// <summary>
        /// Searches the users uploaded videos. (Obsolete)
        /// </summary>
        /// <remarks>Requires read access.</remarks>
        [Obsolete]
        public IEnumerable<VideoData> GetUploadedVideos(int startIndex, int maxResults, string query, string category, string tags, string developerTags)
        {
            // Forwards with private search disabled.
            return this.GetUploadedVideos(startIndex, maxResults, query, category, tags, developerTags, false);
        }

        /// <summary>
        /// Searches the users uploaded videos. (Obsolete)
        /// </summary>
        /// <remarks>Requires read access.</remarks>
        [Obsolete]
        public IEnumerable<VideoData> GetUploadedVideos(int startIndex, int maxResults, string searchQuery, string category, string tags, string developerTags, bool enablePrivateSearch)
        {
            // Only maxResults is forwarded, as the batch size for the uploads-playlist lookup. The
            // start index and search arguments do not change the result.
            return GetUploadedVideos(maxVideosPerRequest: maxResults);
        }

        /// <summary>
        /// Gets the videos contained in the user's uploads playlist.
        /// </summary>
        /// <remarks>Requires read access.</remarks>
        public IEnumerable<VideoData> GetUploadedVideos(int maxVideosPerRequest = MaxResultsMaxValue)
        {
            // Collects the ids from every uploads playlist of the user's channels, then fetches
            // their metadata in batches of up to maxVideosPerRequest.
            return this.ExecuteWithExceptionHandling(() =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                // Null here means either unauthorized or no channel list, and both cases pass null
                // on to the caller.
                IEnumerable<string> uploadedVideoIds = this.GetUploadedVideoIds();
                if (uploadedVideoIds == null)
                {
                    return null;
                }

                // The result is lazy, so the video requests run as the caller enumerates it.
                return this.GetVideos(uploadedVideoIds, maxVideosPerRequest);
            });
        }

        /// <summary>
        /// Gets the video IDs contained in the user's uploads playlist.
        /// </summary>
        /// <remarks>Requires read access.</remarks>
        public IEnumerable<string> GetUploadedVideoIds()
        {
            // Goes through GetChannels, so an unauthorized client gets null here without a
            // separate check.
            return this.ExecuteWithExceptionHandling(() =>
            {
                IEnumerable<ChannelData> channels = this.GetChannels();
                if (channels == null)
                {
                    return null;
                }

                var uploadedVideoIds = new List<string>();
                // Each channel's uploads playlist id is taken from
                // ContentDetails.RelatedPlaylists.Uploads and listed with every page of its items.
                foreach (IEnumerable<PlaylistItem> playlistItems in channels
                    .Select(channel => channel.ContentDetails.RelatedPlaylists.Uploads)
                    .Select(uploadPlaylistId => this.ListPlaylistItems(uploadPlaylistId, isPlaylist: true)))
                {
                    // Ids are added in playlist order, channel by channel. Duplicates are kept.
                    uploadedVideoIds.AddRange(playlistItems.Select(item => item.Snippet.ResourceId.VideoId));
                }

                return uploadedVideoIds;
            });
        }

        /// <summary>
        /// Gets the metadata for a video uploaded by the user. (Obsolete)
        /// </summary>
        /// <remarks>Requires read access.</remarks>
        /// <param name="videoId"></param>
        /// <returns></returns>
        [Obsolete]
        public VideoData GetUploadedVideo(string videoId)
        {
            // Simply a single-video lookup by id.
            return this.GetVideo(videoId);
        }

        /// <summary>
        /// Gets the metadata for a video.
        /// </summary>
        public IEnumerable<VideoData> GetVideos(IEnumerable<string> videoIds, int maxVideosPerRequest = MaxResultsMaxValue)
        {
            // Returns null, not an empty sequence, when videoIds is null or empty or when the
            // client is unauthorized.
            return this.ExecuteWithExceptionHandling(() =>
            {
                if (videoIds == null)
                {
                    return null;
                }

                // The input is materialized once, so a lazy source is enumerated only one time and
                // its length is known for batching.
                string[] videoIdsArray = videoIds.ToArray();
                if (videoIdsArray.Length == 0)
                {
                    return null;
                }

                if (!this.Authorized)
                {
                    return null;
                }

                // Hands back a lazy sequence. Requests start only when it is enumerated, which
                // happens after this wrapper has returned.
                return this.GetVideosEnumerable(videoIdsArray, maxVideosPerRequest);
            });
        }

        /// <summary>
        /// Gets the metadata for a collection of videos.
        /// </summary>
        private IEnumerable<VideoData> GetVideosEnumerable(string[] videoIds, int maxResultsPerRequest)
        {
            // SelectMany pulls one batch task at a time and blocks on Result, so batches are
            // requested and read one after another. The items keep the order of the ids as the
            // service returns them.
            return this.GetVideoListResponseTaskEnumerable(videoIds, maxResultsPerRequest)
                .SelectMany(batch => batch.Result.Items);
        }

        private IEnumerable<Task<VideoListResponse>> GetVideoListResponseTaskEnumerable(string[] videoIds, int maxResultsPerRequest)
        {
            // Batch sizes above 50 are capped at 50. For example, 120 ids with a batch size of 100
            // become batches of 50, 50 and 20.
            int maxResultsPerRequestAdjusted = Math.Min(maxResultsPerRequest, MaxResultsMaxValue);

            int idTotal = videoIds.Length;
            int idRemaining = idTotal;

            while (idRemaining > 0)
            {
                // The offset is the number of ids already sent, so each batch takes the next slice
                // of the array.
                string[] perRequestIds = videoIds.Skip(idTotal - idRemaining).Take(maxResultsPerRequestAdjusted).ToArray();

                int perRequestIdCount = perRequestIds.Length;
                // A batch size of zero or less makes Take return nothing, and this check ends the
                // sequence instead of looping forever.
                if (perRequestIdCount < 1)
                {
                    break;
                }

                // Reduced before yielding, so the next iteration starts after this batch even if
                // the caller stops enumerating early.
                idRemaining -= perRequestIdCount;

                // Each batch gets its own service and asks for the id, snippet and status parts.
                // The task starts as soon as this line runs.
                Task<VideoListResponse> task = new VideosResource.ListRequest(new YouTubeService(this.GetInitializer()), "id,snippet,status")
                {
                    Id = string.Join(",", perRequestIds),
                }.ExecuteAsync();

                // Yielded one at a time, so the next request is created only when the consumer
                // asks for the next batch.
                yield return task;
            }
        }

        /// <summary>
        /// Gets the metadata for a video owned or managed by the user. (Obsolete)
        /// </summary>
        /// <remarks>Requires read access.</remarks>
        [Obsolete]
        public VideoData GetVideo(string userName, string videoId)
        {
            // The user name is ignored, and the lookup uses only the video id.
            return this.GetVideo(videoId);
        }

        /// <summary>
        /// Gets the metadata for a video.
        /// </summary>
        public VideoData GetVideo(string videoId)
        {
            // Wraps the list lookup for one id and returns null when the lookup returns null.
            return this.ExecuteWithExceptionHandling<VideoData>(() =>
            {
                IEnumerable<VideoData> video = this.GetVideos(new string[] { videoId }, MaxResultsMaxValue);
                if (video == null)
                {
                    return null;
                }

                // One id yields at most one item. SingleOrDefault returns null when the service
                // knows no such video.
                return video.SingleOrDefault();
            });
        }

        #endregion

        #region UpdateVideo

        [Obsolete]
        public bool UpdateVideoById(string videoId, string title, string description, string category, string tags, YouTubeVideoPrivacy? privacy)
        {
            // Forwards with developerTags set to null.
            return this.UpdateVideoById(videoId, title, description, category, tags, null, privacy);
        }

        [Obsolete]
        public bool UpdateVideoById(string videoId, string title, string description, string category, string tags, string developerTags, YouTubeVideoPrivacy? privacy)
        {
            // Fetches the current video first, so the update merges over the service's copy.
            return this.UpdateVideo(video: GetVideo(videoId), title: title, description: description, category: category, tags: tags, developerTags: developerTags, privacy: privacy, allowEmbed: null);
        }

        /// <summary>
        /// Updates a video's metadata.
        /// </summary>
        /// <remarks>Requires write access.</remarks>
        [Obsolete]
        public bool UpdateVideo(VideoData video)
        {
            // With every override null, the flags of the resulting VideoProperties decide which
            // sections are sent.
            return this.UpdateVideo(video: video, title: null, description: null, category: null, tags: null, developerTags: null, privacy: null, allowEmbed: null);
        }

        /// <summary>
        /// Updates the metadata for a video. (Obsolete)
        /// </summary>
        /// <remarks>Requires write access.</remarks>
        [Obsolete]
        public bool UpdateVideo(VideoData video, string title, string description, string category, string tags, YouTubeVideoPrivacy? privacy)
        {
            // Forwards with developerTags set to null and allowEmbed left unset.
            return this.UpdateVideo(video: video, title: title, description: description, category: category, tags: tags, developerTags: null, privacy: privacy);
        }

        /// <summary>
        /// Updates the metadata for a video. (Obsolete)
        /// </summary>
        /// <remarks>Requires write access.</remarks>
        [Obsolete]
        public bool UpdateVideo(VideoData video, string title, string description, string category, string tags, string developerTags, YouTubeVideoPrivacy? privacy)
        {
            // Forwards with allowEmbed left unset.
            return this.UpdateVideo(video: video, title: title, description: description, category: category, tags: tags, developerTags: developerTags, privacy: privacy, allowEmbed: null);
        }

        /// <summary>
        /// Updates the metadata for a video. (Obsolete)
        /// </summary>
        /// <remarks>Requires write access.</remarks>
        [Obsolete]
        public bool UpdateVideo(VideoData video, string title, string description, string category, string tags, string developerTags, YouTubeVideoPrivacy? privacy, bool? allowEmbed)
        {
            // Maps the legacy arguments onto VideoProperties. developerTags is accepted but not
            // copied.
            return this.ExecuteWithExceptionHandling(() =>
            {
                VideoProperties videoProperties = new VideoProperties()
                {
                    Title = title,
                    Description = description,
                    CategoryId = category,
                    Privacy = privacy,
                    Embeddable = allowEmbed,
                };

                if (tags != null)
                {
                    // Splits on commas and drops empty entries, so "a,,b" gives ["a", "b"]. Spaces
                    // around names are kept.
                    videoProperties.Tags = tags.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                }

                // True when the service returned an updated video. Null from an unauthorized
                // client becomes false.
                return this.UpdateVideo(video, videoProperties) != null;
            });
        }

        /// <summary>
        /// Updates the metadata for a video.
        /// </summary>
        /// <remarks>Requires write access.</remarks>
        public VideoData UpdateVideo(VideoData video, VideoProperties videoProperties)
        {
            // Blocks until the async update completes and returns the service's copy of the video.
            return RunTaskSynchronously(() =>
            {
                return this.UpdateVideoAsync(video, videoProperties);
            });
        }

        /// <summary>
        /// Updates the metadata for a video asynchronously.
        /// </summary>
        /// <remarks>Requires write access.</remarks>
        public async Task<VideoData> UpdateVideoAsync(VideoData video, VideoProperties videoProperties)
        {
            // Returns null when unauthorized. Otherwise it sends a merged copy of the video and
            // returns the service's response.
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                YouTubeService service = new YouTubeService(this.GetInitializer());

                // Builds the merged video. This may also copy current values back into
                // videoProperties for sections the caller did not touch.
                VideoData updatedVideo = SetVideoProperties(video, videoProperties);

                // "id" goes last here. The service reads the part names as a set, so the order has
                // no effect.
                string parts = string.Join(",", videoProperties.GetUpdatedParts().Concat(new string[] { "id" }));

                VideosResource.UpdateRequest updateRequest = new VideosResource.UpdateRequest(service, updatedVideo, parts);

                VideoData response = await updateRequest.ExecuteAsync().ConfigureAwait(false);

                return response;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a new video that carries only the Id plus merged snippet, status and recording
        /// details. A value set on videoProperties wins, and an unset one falls back to the
        /// existing video's value. For sections not flagged, the original section is kept and its
        /// values are written back into videoProperties.
        /// </summary>
        private static VideoData SetVideoProperties(VideoData video, VideoProperties videoProperties)
        {
            VideoSnippet originalSnippet = video.Snippet ?? new VideoSnippet();
            VideoStatus originalStatus = video.Status ?? new VideoStatus();
            VideoRecordingDetails originalRecordingDetails = video.RecordingDetails ?? new VideoRecordingDetails();
            GeoPoint originalLocation = originalRecordingDetails.Location ?? new GeoPoint();

            // Starting from a new object means that sections not assigned below are absent from
            // the request body.
            VideoData updatedVideo = new VideoData()
            {
                Id = video.Id,
            };

            // Snippet
            if (videoProperties.HasSnippet)
            {
                // Each field takes the caller's value when set. For example, Title "New" over an
                // original description "D" gives Title "New" and Description "D".
                updatedVideo.Snippet = new VideoSnippet()
                {
                    Title = videoProperties.Title ?? originalSnippet.Title,
                    Description = videoProperties.Description ?? originalSnippet.Description,
                    Tags = videoProperties.Tags ?? originalSnippet.Tags,
                    CategoryId = videoProperties.CategoryId ?? originalSnippet.CategoryId,
                    DefaultLanguage = videoProperties.DefaultLanguage ?? originalSnippet.DefaultLanguage,
                    DefaultAudioLanguage = videoProperties.DefaultAudioLanguage ?? originalSnippet.DefaultAudioLanguage,
                };
            }
            else
            {
                // Keep original snippet if no new properties are set
                updatedVideo.Snippet = video.Snippet;

                // Copies the kept snippet back into the caller's VideoProperties, so the object
                // reflects what is being sent.
                videoProperties.Title = updatedVideo.Snippet.Title;
                videoProperties.Description = updatedVideo.Snippet.Description;
                videoProperties.Tags = updatedVideo.Snippet.Tags.ToArray();
                videoProperties.CategoryId = updatedVideo.Snippet.CategoryId;
                videoProperties.DefaultLanguage = updatedVideo.Snippet.DefaultLanguage;
            }

            // Status
            if (videoProperties.HasStatus)
            {
                // ToStringParameter returns null for an unset enum, so the original license and
                // privacy strings survive unless replaced.
                updatedVideo.Status = new VideoStatus()
                {
                    License = ToStringParameter(videoProperties.License) ?? originalStatus.License, // API defaults to YouTube
                    Embeddable = videoProperties.Embeddable ?? originalStatus.Embeddable,
                    PublicStatsViewable = videoProperties.PublicStatsViewable ?? originalStatus.PublicStatsViewable,
                    PublishAt = videoProperties.PublishAt ?? originalStatus.PublishAt,
                    PrivacyStatus = ToStringParameter(videoProperties.Privacy) ?? originalStatus.PrivacyStatus, // API defaults to public
                };
            }
            else
            {
                // Keep original status if no new properties are set
                updatedVideo.Status = video.Status;

                // Update video properties
                YouTubeVideoLicense license;
                // If the stored license string does not parse, the out value is the enum's zero
                // member, CreativeCommons.
                Enum.TryParse<YouTubeVideoLicense>(video.Status.License, true, out license);

                // Copies the kept status back into the caller's properties, using the parsed enum
                // values.
                videoProperties.License = license;
                videoProperties.Embeddable = video.Status.Embeddable;
                videoProperties.PublicStatsViewable = video.Status.PublicStatsViewable;
                videoProperties.PublishAt = video.Status.PublishAt;

                YouTubeVideoPrivacy privacy;
                // An unparsable privacy string leaves the out value at its zero member, Public.
                Enum.TryParse<YouTubeVideoPrivacy>(video.Status.PrivacyStatus, true, out privacy);

                videoProperties.Privacy = privacy;
            }

            // RecordingDetails
            if (videoProperties.HasRecordingDetails)
            {
                // Latitude and longitude are merged one at a time, so setting only the latitude
                // keeps the original longitude.
                updatedVideo.RecordingDetails = new VideoRecordingDetails()
                {
                    LocationDescription = videoProperties.LocationDescription ?? originalRecordingDetails.LocationDescription,
                    Location = new GeoPoint()
                    {
                        Latitude = videoProperties.Latitude ?? originalLocation.Latitude,
                        Longitude = videoProperties.Longitude ?? originalLocation.Longitude,
                    },
                    RecordingDate = videoProperties.RecordingDate ?? originalRecordingDetails.RecordingDate,
                };
            }
            else
            {
                // Keep original recording details if no new properties are set
                updatedVideo.RecordingDetails = video.RecordingDetails;
            }

            return updatedVideo;
        }

        #endregion

        #region DeleteVideo

        /// <summary>
        /// Deletes a video.
        /// </summary>
        /// <remarks>Requires write access.</remarks>
        public bool DeleteVideo(VideoData video)
        {
            // Deletes by the video's Id. A null video throws before any request is made.
            return this.DeleteVideoById(video.Id);
        }

        /// <summary>
        /// Deletes a video asynchronously.
        /// </summary>
        /// <remarks>Requires write access.</remarks>
        public async Task<bool> DeleteVideoAsync(VideoData video)
        {
            // The async form of DeleteVideo, with the same Id lookup.
            return await this.DeleteVideoByIdAsync(video.Id).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes a video with the specified ID.
        /// </summary>
        /// <remarks>Requires write access.</remarks>
        public bool DeleteVideoById(string videoId)
        {
            // Blocks until the delete request completes.
            return RunTaskSynchronously(() =>
            {
                return this.DeleteVideoByIdAsync(videoId);
            });
        }

        /// <summary>
        /// Deletes a video with the specified ID asynchronously.
        /// </summary>
        private async Task<bool> DeleteVideoByIdAsync(string videoId)
        {
            // Returns false when unauthorized. Otherwise it returns true when the service answered
            // with a non-null body.
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return false;
                }

                YouTubeService service = new YouTubeService(this.GetInitializer());

                VideosResource.DeleteRequest request = new VideosResource.DeleteRequest(service, videoId);

                string response = await request.ExecuteAsync().ConfigureAwait(false);

                return response != null;
            }).ConfigureAwait(false);
        }

        #endregion

        /// <summary>
        /// When isPlaylist is true, id names a playlist whose items are listed. Otherwise id
        /// filters by playlist-item id. In both cases every page is walked.
        /// </summary>
        public IEnumerable<PlaylistItem> ListPlaylistItems(string id, bool isPlaylist)
        {
            return this.ExecuteWithExceptionHandling(() =>
            {
                // A null, empty or whitespace id returns null before any authorization check or
                // request.
                if (string.IsNullOrWhiteSpace(id))
                {
                    return null;
                }

                if (!this.Authorized)
                {
                    return null;
                }

                PlaylistItemsResource.ListRequest request = new YouTubeService(this.GetInitializer()).PlaylistItems.List("id,snippet,contentDetails,status");
                // Fifty items per page keeps the number of paging round trips low.
                request.MaxResults = MaxResultsMaxValue;

                if (isPlaylist)
                {
                    request.PlaylistId = id;
                }
                else
                {
                    request.Id = id;
                }

                return this.GetAllItemsEnumerableFromPagedListRequest<PlaylistItem>(request);
            });
        }

        #endregion

        #region UtilityMethods

        /// <summary>
        /// The numeric values are not API strings. ToStringParameter converts them, and
        /// CreativeCommons, as the zero member, is what a failed parse leaves.
        /// </summary>
        public enum YouTubeVideoLicense
        {
            CreativeCommons = 0,
            YouTube = 1,
        }

        /// <summary>
        /// Public is the zero member, so a failed parse in SetVideoProperties yields Public.
        /// </summary>
        public enum YouTubeVideoPrivacy
        {
            Public = 0,
            Unlisted = 1,
            Private = 2,
        }

        /// <summary>
        /// Converts a YouTubeVideoPrivacy? object to a string parameter as used by the YouTube API.
        /// </summary>
        public static string ToStringParameter(YouTubeVideoPrivacy? privacy)
        {
            switch (privacy)
            {
                case YouTubeVideoPrivacy.Private:

                    return "private";

                case YouTubeVideoPrivacy.Public:

                    return "public";

                case YouTubeVideoPrivacy.Unlisted:

                    return "unlisted";
            }

            return null;
        }

        /// <summary>
        /// Converts a DateTime? object to a string parameter as used by the YouTube API.
        /// </summary>
        public static string ToStringParameter(DateTime? date)
        {
            if (date == null)
            {
                return null;
            }

            return date.Value.ToString("yyyy-MM-ddTHH:mm:ss.fZ");
        }

        /// <summary>
        /// Converts a YouTubeVideoLicense? object to a string parameter as used by the YouTube API.
        /// </summary>
        public static string ToStringParameter(YouTubeVideoLicense? license)
        {
            switch (license)
            {
                case YouTubeVideoLicense.CreativeCommons:

                    return "creativeCommon";

                case YouTubeVideoLicense.YouTube:

                    return "youtube";
            }

            return null;
        }

        /// <summary>
        /// Converts a LiveStreamCdnFormat value to a string parameter as used by the YouTube API.
        /// </summary>
        public static string ToStringParameter(LiveStreamCdnFormat enumValue)
        {
            string value = enumValue.ToString();
            if (!value.StartsWith("_"))
            {
                return value;
            }

            return value.Remove(0, 1);
        }

        /// <summary>
        /// Converts a LiveStreamCdnResolution value to a string parameter as used by the YouTube API.
        /// </summary>
        public static string ToStringParameter(LiveStreamCdnResolution enumValue)
        {
            if (enumValue == LiveStreamCdnResolution._variable)
            {
                return "variable";
            }

            string value = enumValue.ToString();
            if (!value.StartsWith("_"))
            {
                return value;
            }

            return value.Remove(0, 1);
        }

        /// <summary>
        /// Converts a LiveStreamCdnFrameRate value to a string parameter as used by the YouTube API.
        /// </summary>
        public static string ToStringParameter(LiveStreamCdnFrameRate enumValue)
        {
            if (enumValue == LiveStreamCdnFrameRate._variable)
            {
                return "variable";
            }

            string value = enumValue.ToString();
            if (!value.StartsWith("_"))
            {
                return value;
            }

            return value.Remove(0, 1);
        }

        #endregion

        #region LiveStreaming

        #region Enums

        /// <summary>
        /// The numeric values equal the pixel heights. Zero is reserved for the variable setting.
        /// </summary>
        public enum LiveStreamCdnResolution
        {
            /// <summary>
            /// A value of 0 denotes a variable resolution, which means that the resolution is best-effort. A best-effort resolution is dynamically determined based on the quality of the incoming stream.
            /// </summary>
            _variable = 0,
            _240p = 240,
            _360p = 360,
            _480p = 480,
            _720p = 720,
            _1080p = 1080,
            _1440p = 1440,
            _2160p = 2160,
        }

        /// <summary>
        /// The numeric values equal the frames per second. Zero is reserved for the variable
        /// setting.
        /// </summary>
        public enum LiveStreamCdnFrameRate
        {
            /// <summary>
            /// A value of 0 denotes a variable frame rate, which means that the frame rate is best-effort. A best-effort frame rate is dynamically determined based on the quality of the incoming stream.
            /// </summary>
            _variable = 0,
            _30fps = 30,
            _60fps = 60,
        }

        /// <summary>
        /// Each resolution value is even, so OR-ing in _hfr (1) gives a distinct odd value. For
        /// example, 720 | 1 = 721 is _720p_hfr.
        /// </summary>
        [Flags]
        public enum LiveStreamCdnFormat
        {
            _720p = 720,
            _720p_hfr = _720p | _hfr,

            _1080p = 1080,
            _1080p_hfr = _1080p | _hfr,

            _1440p = 1440,
            _1440p_hfr = _1440p | _hfr,

            _2160p = 2160,
            _2160p_hfr = _2160p | _hfr,

            _240p = 240,

            _360p = 360,

            _480p = 480,

            _hfr = 1, // High framerate. Usually 60 FPS.
        }

        #endregion

        #region CdnSettings_Interface

        /// <summary>
        /// This CdnSettings surrogate solves the problem of framerate/format/resolution mismatch, which should originally match each other:
        /// https://developers.google.com/youtube/v3/live/docs/liveStreams
        /// </summary>
        public class CdnSettings2 : CdnSettings
        {
            /// <summary>
            /// True when Format ends in "_hfr", which matches the strings ToStringParameter
            /// produces for the high-frame-rate format members, for example "720p_hfr".
            /// </summary>
            public virtual bool IsHighFramerate
            {
                get
                {
                    return this.Format != null && this.Format.EndsWith("_hfr");
                }
            }
        }

        #endregion

        #region LiveBroadcasts

        /// <summary>
        /// Gets the broadcasts of a user.
        /// </summary>
        [Obsolete]
        public LiveBroadcastListResponse ListLiveBroadcasts(string id, LiveBroadcastsResource.ListRequest.BroadcastStatusEnum? broadcastStatus = default, uint? maxResults = default, string pageToken = null)
        {
            // Lists by broadcast id, leaving the mine and default filters unset.
            return this.ListLiveBroadcasts(id, mine: null, getDefault: null, broadcastStatus: broadcastStatus, maxResults: maxResults, pageToken: pageToken);
        }

        /// <summary>
        /// Gets the broadcasts of a user.
        /// </summary>
        [Obsolete]
        public LiveBroadcastListResponse ListLiveBroadcasts(bool mine, LiveBroadcastsResource.ListRequest.BroadcastStatusEnum? broadcastStatus = default, uint? maxResults = default, string pageToken = null)
        {
            // Lists the user's own broadcasts when mine is true.
            return this.ListLiveBroadcasts(id: null, mine: new bool?(mine), getDefault: null, broadcastStatus: broadcastStatus, maxResults: maxResults, pageToken: pageToken);
        }

        /// <summary>
        /// Gets the default broadcast of a user.
        /// </summary>
        [Obsolete]
        public LiveBroadcastListResponse ListLiveBroadcasts(bool getDefault)
        {
            // Asks only for the user's default broadcast, with no status, page size or token.
            return this.ListLiveBroadcasts(id: null, mine: null, getDefault: new bool?(getDefault), broadcastStatus: null, maxResults: null, pageToken: null);
        }

        /// <summary>
        /// Gets the broadcasts of a user.
        /// </summary>
        [Obsolete]
        private LiveBroadcastListResponse ListLiveBroadcasts(string id, bool? mine, bool? getDefault, LiveBroadcastsResource.ListRequest.BroadcastStatusEnum? broadcastStatus, uint? maxResults, string pageToken)
        {
            // Blocks until the single-page request completes.
            return RunTaskSynchronously(() =>
            {
                return this.ListLiveBroadcastsAsync(id, mine, getDefault, broadcastStatus, maxResults, pageToken);
            });
        }

        /// <summary>
        /// Gets the broadcasts a user async.
        /// </summary>
        [Obsolete]
        private async Task<LiveBroadcastListResponse> ListLiveBroadcastsAsync(string id, bool? mine, bool? getDefault, LiveBroadcastsResource.ListRequest.BroadcastStatusEnum? broadcastStatus, uint? maxResults, string pageToken)
        {
            // Returns one response page. Callers page through results by passing back the next
            // page token themselves.
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                LiveBroadcastsResource.ListRequest request = new LiveBroadcastsResource.ListRequest(new YouTubeService(this.GetInitializer()), "id,snippet,contentDetails,status");

                // Each filter is set only when supplied, so unset arguments add nothing to the
                // request.
                if (!string.IsNullOrWhiteSpace(id))
                {
                    request.Id = id;
                }

                if (mine != null)
                {
                    request.Mine = mine;
                }

                if (getDefault != null)
                {
                    request.Default = getDefault;
                }

                if (broadcastStatus != null)
                {
                    request.BroadcastStatus = broadcastStatus;
                }

                if (maxResults != null)
                {
                    // Widens the unsigned count to the long the request expects.
                    request.MaxResults = (long?)maxResults;
                }

                if (!string.IsNullOrWhiteSpace(pageToken))
                {
                    request.PageToken = pageToken;
                }

                return await request.ExecuteAsync().ConfigureAwait(false);
            }).ConfigureAwait(false);

        }

        /// <summary>
        /// Gets a fresh lists of the broadcasts for the user that match a specified lifecycle status.
        /// Pass in the broadcastStatus parameter with a null/default value to retrieve the user's default broadcast, if it still exists.
        /// </summary>
        public IEnumerable<LiveBroadcast> GetLiveBroadcasts(LiveBroadcastsResource.ListRequest.BroadcastStatusEnum? broadcastStatus)
        {
            // Lists by lifecycle status only, across all pages.
            return this.GetLiveBroadcasts(broadcastIds: null, mine: null, getDefault: null, broadcastStatus: broadcastStatus);
        }

        /// <summary>
        /// Gets a fresh lists of the broadcasts for the user that havethe specified broadcast IDs.
        /// </summary>
        public IEnumerable<LiveBroadcast> GetLiveBroadcasts(IEnumerable<string> broadcastIds)
        {
            // Lists broadcasts by id. A null or empty collection adds no id filter.
            return this.GetLiveBroadcasts(broadcastIds: broadcastIds, mine: null, getDefault: null, broadcastStatus: null);
        }

        /// <summary>
        /// Gets a fresh list of the user's default broadcasts, if it still exists.
        /// </summary>
        public LiveBroadcast GetDefaultLiveBroadcast()
        {
            // Returns the first default broadcast, or null when unauthorized or when none exists.
            IEnumerable<LiveBroadcast> broadcasts = this.GetLiveBroadcasts(broadcastIds: null, mine: null, getDefault: true, broadcastStatus: null);
            if (broadcasts == null)
            {
                return null;
            }

            return broadcasts.FirstOrDefault();
        }

        /// <summary>
        /// Gets a fresh list of all broadcasts owned by the user.
        /// </summary>
        public IEnumerable<LiveBroadcast> GetOwnedLiveBroadcasts()
        {
            // All broadcasts owned by the user, across every page.
            return this.GetLiveBroadcasts(broadcastIds: null, mine: true, getDefault: null, broadcastStatus: null);
        }

        /// <summary>
        /// Gets a fresh lists of the broadcasts that havethe specified broadcast IDs.
        /// </summary>
        private IEnumerable<LiveBroadcast> GetLiveBroadcasts(IEnumerable<string> broadcastIds, bool? mine, bool? getDefault, LiveBroadcastsResource.ListRequest.BroadcastStatusEnum? broadcastStatus)
        {
            return this.ExecuteWithExceptionHandling(() =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                // Null filters are copied onto the request as null, so only the supplied ones take
                // effect.
                LiveBroadcastsResource.ListRequest request = new LiveBroadcastsResource.ListRequest(new YouTubeService(this.GetInitializer()), "id,snippet,contentDetails,status")
                {
                    Mine = mine,
                    BroadcastStatus = broadcastStatus,
                    Default = getDefault
                };

                // Ids are joined with commas into one filter. An empty collection sends no filter.
                if (broadcastIds != null && broadcastIds.Any())
                {
                    request.Id = string.Join(",", broadcastIds);
                }

                // The base helper follows page tokens and yields every matching broadcast.
                return this.GetAllItemsEnumerableFromPagedListRequest<LiveBroadcast>(request);
            });
        }

        /// <summary>
        /// Inserts a new live broadcast.
        /// </summary>
        /// <param name="title">The title, 1024 chars max.</param>
        /// <param name="description">The description, 5000 chars max.</param>
        /// <param name="startTime">When the broadcast is scheduled to start, can't be past time.</param>
        /// <param name="endTime">When the broadcast is scheduled to end.</param>
        /// <param name="privacyStatus">The privacy status.</param>
        public LiveBroadcast InsertLiveBroadcast(string title, string description, DateTime startTime, DateTime endTime, YouTubeVideoPrivacy privacyStatus, string category, string tags, bool? enableMonitorStream = default, long? broadcastStreamDelayMs = default, bool? enableDvr = default, bool? recordFromStart = default, bool? enableContentEncryption = default, bool? enableEmbed = default, bool? startWithSlate = default, bool? enableLowLatency = default, string latencyPreference = default, string projection = default, string thumbnailFilePath = null)
        {
            // Blocks until the broadcast is inserted. Category, tags and thumbnail are applied
            // later in the background.
            return RunTaskSynchronously(() =>
            {
                return this.InsertLiveBroadcastAsync(title, description, startTime, endTime, privacyStatus, category, tags, enableMonitorStream, broadcastStreamDelayMs, enableDvr, recordFromStart, enableContentEncryption, enableEmbed, startWithSlate, enableLowLatency, latencyPreference, projection, thumbnailFilePath);
            });
        }

        /// <summary>
        /// Inserts a new live broadcast asynchronously.
        /// </summary>
        /// <param name="title">The title, 1024 chars max.</param>
        /// <param name="description">The description, 5000 chars max.</param>
        /// <param name="startTime">When the broadcast is scheduled to start, can't be past time.</param>
        /// <param name="endTime">When the broadcast is scheduled to end.</param>
        /// <param name="privacyStatus">The privacy status.</param>
        public async Task<LiveBroadcast> InsertLiveBroadcastAsync(string title, string description, DateTime startTime, DateTime endTime, YouTubeVideoPrivacy privacyStatus, string category, string tags, bool? enableMonitorStream, long? broadcastStreamDelayMs, bool? enableDvr, bool? recordFromStart, bool? enableContentEncryption, bool? enableEmbed, bool? startWithSlate, bool? enableLowLatency, string latencyPreference = default, string projection = default, string thumbnailFilePath = null)
        {
            // Returns null when unauthorized or when the service returns no broadcast. Otherwise
            // it returns the inserted broadcast right away.
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                YouTubeService service = new YouTubeService(this.GetInitializer());

                // "contentDetails" is added only when a content option is supplied, so a plain
                // insert sends only the snippet and status.
                string parts = "id,snippet,status";
                LiveBroadcast liveBroadcast = new LiveBroadcast
                {
                    Snippet = new LiveBroadcastSnippet()
                    {
                        Title = title,
                        Description = description,
                        ScheduledStartTime = startTime,
                        ScheduledEndTime = endTime,
                    },
                    Status = new LiveBroadcastStatus()
                    {
                        PrivacyStatus = ToStringParameter(privacyStatus)
                    },
                };

                // Stays null unless the latency preference is "ultraLow", in which case closed
                // captions are sent as disabled.
                bool? enableClosedCaptions = default;
                if (enableMonitorStream != null
                    || broadcastStreamDelayMs != null
                    || enableDvr != null
                    || enableContentEncryption != null
                    || enableEmbed != null
                    || startWithSlate != null
                    || enableLowLatency != null
                    || !string.IsNullOrEmpty(latencyPreference)
                    || !string.IsNullOrEmpty(projection)
                    )
                {
                    parts += ",contentDetails";

                    enableClosedCaptions = null;

                    if (!string.IsNullOrEmpty(latencyPreference))
                    {
                        if (latencyPreference == "low")
                        {
                            enableLowLatency = true;
                        }

                        if (latencyPreference == "ultraLow")
                        {
                            enableClosedCaptions = false;
                        }
                    }

                    // "low" sets low latency on, "normal" sets it off, and "ultraLow" clears it
                    // and disables closed captions. Any other preference leaves enableLowLatency
                    // as the caller passed it.
                    if (!string.IsNullOrEmpty(latencyPreference))
                    {
                        if (latencyPreference == "low")
                        {
                            enableLowLatency = true;
                        }
                        else if (latencyPreference == "normal")
                        {
                            enableLowLatency = false;
                        }
                        else if (latencyPreference == "ultraLow")
                        {
                            enableLowLatency = null;
                            enableClosedCaptions = false;
                        }
                    }

                    // Options left null are sent as null. Empty strings for latency preference and
                    // projection become null so they are omitted.
                    liveBroadcast.ContentDetails = new LiveBroadcastContentDetails()
                    {
                        MonitorStream = new MonitorStreamInfo()
                        {
                            EnableMonitorStream = enableMonitorStream,
                            BroadcastStreamDelayMs = broadcastStreamDelayMs,
                        },

                        EnableDvr = enableDvr,
                        RecordFromStart = recordFromStart,
                        EnableContentEncryption = enableContentEncryption,
                        EnableEmbed = enableEmbed,
                        StartWithSlate = startWithSlate,
                        EnableLowLatency = enableLowLatency,
                        LatencyPreference = string.IsNullOrEmpty(latencyPreference) ? default : latencyPreference,
                        EnableClosedCaptions = enableClosedCaptions,
                        Projection = string.IsNullOrEmpty(projection) ? default : projection,
                    };
                }

                LiveBroadcastsResource.InsertRequest request = new LiveBroadcastsResource.InsertRequest(service, liveBroadcast, parts);

                LiveBroadcast response = await request.ExecuteAsync().ConfigureAwait(false);
                LiveBroadcast entry = response;
                // A null response returns null, and the background follow-up is not started.
                if (entry == null)
                {
                    return null;
                }

                // The task is not awaited, so the broadcast returns while its video's title,
                // category, tags and thumbnail are applied in the background. Failures there stay
                // inside the wrapper and do not reach the caller.
                Task.Factory.StartNew(() =>
                {
                    this.ExecuteWithExceptionHandling(() =>
                    {
                        VideoProperties properties = new VideoProperties
                        {
                            Title = title,
                            CategoryId = category,
                            Tags = (tags ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        };
                        this.SetInsertedLiveBroadcastProperties(entry, properties, thumbnailFilePath);
                    });
                }).ConfigureAwait(false);

                return entry;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Treats the broadcast id as a video id and polls for that video, waiting one second
        /// between misses. When the video appears, it uploads the thumbnail and updates the
        /// metadata once. If it never appears, it gives up without reporting.
        /// </summary>
        private void SetInsertedLiveBroadcastProperties(LiveBroadcast entry, VideoProperties properties, string thumbnailFilePath = null)
        {
            const int maxAttempts = 3;
            int attemptNumber = 0;

            // Attempt numbers run from 0 to 3, so there are up to four lookups and about four
            // seconds of waiting before giving up.
            while (attemptNumber <= maxAttempts)
            {
                VideoData entryVideo = GetVideo(entry.Id);
                if (entryVideo == null)
                {
                    Thread.Sleep(1000);
                    attemptNumber++;
                    continue;
                }

                // UpdateVideoThumbnail will delete return VideoProperty data, so update it after thumbnail upload
                if (!string.IsNullOrEmpty(thumbnailFilePath))
                {
                    this.UpdateVideoThumbnail(entryVideo.Id, thumbnailFilePath);
                }

                // Merges the given title, category and tags over the fetched video. Properties
                // left null keep the video's current values.
                this.UpdateVideo(entryVideo, properties);

                // Stops after one successful pass, so the thumbnail and metadata are applied at
                // most once.
                break;
            }
        }

        /// <summary>
        /// Updates the metadata for a live broadcast event.
        /// </summary>
        public LiveBroadcast UpdateLiveBroadcast(LiveBroadcast liveBroadcast, LiveBroadcastProperties propertiesToUpdate, string thumbnailFilePath = null)
        {
            // Blocks until the broadcast update completes. Video metadata may follow later in the
            // background.
            return RunTaskSynchronously(() =>
            {
                return this.UpdateLiveBroadcastAsync(liveBroadcast, propertiesToUpdate, thumbnailFilePath);
            });
        }

        /// <summary>
        /// Updates the metadata for a live broadcast event asynchronously.
        /// All properties are optional in propertiesToUpdate.
        /// </summary>
        public async Task<LiveBroadcast> UpdateLiveBroadcastAsync(LiveBroadcast liveBroadcast, LiveBroadcastProperties propertiesToUpdate, string thumbnailFilePath = null)
        {
            // Returns null when unauthorized or when the service returns nothing. Otherwise it
            // sends a merged copy of the broadcast and returns the service's response.
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                YouTubeService service = new YouTubeService(this.GetInitializer());

                LiveBroadcastSnippet originalSnippet = liveBroadcast.Snippet ?? new LiveBroadcastSnippet();
                LiveBroadcastStatus originalStatus = liveBroadcast.Status ?? new LiveBroadcastStatus();
                LiveBroadcastContentDetails originalContentDetails = liveBroadcast.ContentDetails ?? new LiveBroadcastContentDetails();
                MonitorStreamInfo originalMonitorStreamInfo = originalContentDetails?.MonitorStream ?? new MonitorStreamInfo();

                // Changes the caller's propertiesToUpdate in place: "low" turns low latency on,
                // "normal" turns it off, and "ultraLow" clears it and disables closed captions.
                if (!string.IsNullOrEmpty(propertiesToUpdate.LatencyPreference))
                {
                    if (propertiesToUpdate.LatencyPreference == "low")
                    {
                        propertiesToUpdate.EnableLowLatency = true;
                    }
                    else if (propertiesToUpdate.LatencyPreference == "normal")
                    {
                        propertiesToUpdate.EnableLowLatency = false;
                    }
                    else if (propertiesToUpdate.LatencyPreference == "ultraLow")
                    {
                        propertiesToUpdate.EnableLowLatency = null;
                        propertiesToUpdate.EnableClosedCaptions = false;
                    }
                }

                // Title and description fall back to the current snippet. The scheduled times are
                // set below only when one side has a value.
                LiveBroadcastSnippet updatedSnippet = new LiveBroadcastSnippet()
                {
                    Title = propertiesToUpdate.Title ?? originalSnippet.Title,
                    Description = propertiesToUpdate.Description ?? originalSnippet.Description,
                };

                // A new start time wins over the current one. If neither exists, the field stays
                // unset and is left out.
                if (propertiesToUpdate.StartTime != null)
                {
                    updatedSnippet.ScheduledStartTime = propertiesToUpdate.StartTime;
                }
                else if (originalSnippet.ScheduledStartTime != null)
                {
                    updatedSnippet.ScheduledStartTime = originalSnippet.ScheduledStartTime;
                }

                // The end time is merged the same way as the start time.
                if (propertiesToUpdate.EndTime != null)
                {
                    updatedSnippet.ScheduledEndTime = propertiesToUpdate.EndTime;
                }
                else if (originalSnippet.ScheduledEndTime != null)
                {
                    updatedSnippet.ScheduledEndTime = originalSnippet.ScheduledEndTime;
                }

                // Builds a fresh broadcast with only the merged sections, so fields this code does
                // not copy are not sent back.
                LiveBroadcast updatedLiveBroadcast = new LiveBroadcast
                {
                    Id = liveBroadcast.Id,
                    Snippet = updatedSnippet,
                    Status = new LiveBroadcastStatus()
                    {
                        PrivacyStatus = ToStringParameter(propertiesToUpdate.PrivacyStatus) ?? originalStatus.PrivacyStatus,
                    },

                    ContentDetails = new LiveBroadcastContentDetails()
                    {
                        MonitorStream = new MonitorStreamInfo()
                        {
                            BroadcastStreamDelayMs = propertiesToUpdate.BroadcastStreamDelayMs ?? originalMonitorStreamInfo.BroadcastStreamDelayMs,
                            EnableMonitorStream = propertiesToUpdate.EnableMonitorStream ?? originalMonitorStreamInfo.EnableMonitorStream,
                        },

                        EnableContentEncryption = propertiesToUpdate.EnableContentEncryption ?? originalContentDetails.EnableContentEncryption,
                        EnableDvr = propertiesToUpdate.EnableDvr ?? originalContentDetails.EnableDvr,
                        EnableClosedCaptions = propertiesToUpdate.EnableClosedCaptions ?? originalContentDetails.EnableClosedCaptions,
                        EnableLowLatency = propertiesToUpdate.EnableLowLatency,
                        EnableEmbed = propertiesToUpdate.EnableEmbed ?? originalContentDetails.EnableEmbed,
                        RecordFromStart = propertiesToUpdate.RecordFromStart ?? originalContentDetails.RecordFromStart,
                        StartWithSlate = propertiesToUpdate.StartWithSlate ?? originalContentDetails.StartWithSlate,
                        LatencyPreference = string.IsNullOrEmpty(propertiesToUpdate.LatencyPreference) ? originalContentDetails.LatencyPreference : propertiesToUpdate.LatencyPreference,
                        Projection = string.IsNullOrEmpty(propertiesToUpdate.Projection) ? originalContentDetails.Projection : propertiesToUpdate.Projection,
                    },
                };

                // All four parts are sent, so each section on the service is replaced by the
                // merged values built above.
                LiveBroadcastsResource.UpdateRequest request = new LiveBroadcastsResource.UpdateRequest(service, updatedLiveBroadcast, "id,snippet,status,contentDetails");

                LiveBroadcast response = await request.ExecuteAsync().ConfigureAwait(false);
                LiveBroadcast entry = response;
                if (entry == null)
                {
                    return null;
                }

                // UpdateVideo only if category or tags is set to prevent obsolete v2 API related exceptions
                if (propertiesToUpdate.Category != null || propertiesToUpdate.Tags != null)
                {
                    // Runs in the background and is not awaited, so the broadcast returns before
                    // the video metadata and thumbnail are applied.
                    Task.Factory.StartNew(() =>
                    {
                        this.ExecuteWithExceptionHandling(() =>
                        {
                            // Maps the broadcast properties onto the video's properties. Unset
                            // fields stay null and keep the video's current values.
                            VideoProperties properties = new VideoProperties
                            {
                                CategoryId = propertiesToUpdate.Category,
                                Tags = propertiesToUpdate.Tags,
                                Title = propertiesToUpdate.Title,
                                Description = propertiesToUpdate.Description,
                                Privacy = propertiesToUpdate.PrivacyStatus,
                            };
                            this.SetInsertedLiveBroadcastProperties(entry, properties, thumbnailFilePath);
                        });
                    }).ConfigureAwait(false);
                }

                return entry;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocks until the thumbnail upload finishes and returns its final progress, or null when
        /// unauthorized.
        /// </summary>
        private IUploadProgress UpdateVideoThumbnail(string videoId, string thumbnailFilePath)
        {
            return RunTaskSynchronously(() =>
            {
                return this.UpdateVideoThumbnailAsync(videoId, thumbnailFilePath);
            });
        }

        private async Task<IUploadProgress> UpdateVideoThumbnailAsync(string videoId, string thumbnailFilePath)
        {
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                YouTubeService service = new YouTubeService(this.GetInitializer());

                // The file is opened only for reading and stays open until the upload finishes,
                // when the using block closes it.
                using (FileStream fileStream = new FileStream(thumbnailFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The content type comes from the extension, ignoring case: .jpg and .jpeg
                    // give image/jpeg, .png gives image/png, and anything else gives
                    // application/octet-stream.
                    return await service.Thumbnails.Set(videoId, fileStream, (thumbnailFilePath.EndsWith(".jpg", StringComparison.InvariantCultureIgnoreCase) || thumbnailFilePath.EndsWith(".jpeg", StringComparison.InvariantCultureIgnoreCase)) ? "image/jpeg" : (thumbnailFilePath.EndsWith(".png", StringComparison.InvariantCultureIgnoreCase)) ? "image/png" : "application/octet-stream").UploadAsync().ConfigureAwait(false);
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Binds a live broadcast with a live stream.
        /// </summary>
        /// <remarks>Alternatively, this could use AutoStart and AutoStop on the broadcast snippet.</remarks>
        public LiveBroadcast BindLiveBroadcast(string id, string streamId)
        {
            // Blocks until the bind request completes.
            return RunTaskSynchronously(() =>
            {
                return this.BindLiveBroadcastAsync(id, streamId);
            });
        }

        /// <summary>
        /// Binds a live broadcast with a live stream asynchronously.
        /// </summary>
        public async Task<LiveBroadcast> BindLiveBroadcastAsync(string id, string streamId)
        {
            // Returns null when unauthorized. Otherwise it returns the broadcast's id and status
            // after binding.
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                YouTubeService service = new YouTubeService(this.GetInitializer());

                LiveBroadcastsResource.BindRequest request = new LiveBroadcastsResource.BindRequest(service, id, "id,status");
                // A blank stream id leaves StreamId unset. UnbindLiveBroadcastAsync relies on this
                // to detach the current stream.
                if (!string.IsNullOrWhiteSpace(streamId))
                {
                    request.StreamId = streamId;
                }

                return await request.ExecuteAsync().ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Unbinds a live broadcast from a live stream.
        /// </summary>
        public LiveBroadcast UnbindLiveBroadcast(string id)
        {
            // Blocks until the unbind completes.
            return RunTaskSynchronously(() =>
            {
                return this.UnbindLiveBroadcastAsync(id);
            });
        }

        /// <summary>
        /// Unbinds a live broadcast from a live stream asynchronously.
        /// </summary>
        public async Task<LiveBroadcast> UnbindLiveBroadcastAsync(string id)
        {
            // Unbinding is a bind request with no stream id.
            return await this.BindLiveBroadcastAsync(id, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Transitions a broadcast's status.
        /// </summary>
        /// <param name="id">The broadcast identifier.</param>
        /// <param name="broadcastStatus">The desired broadcast status state.</param>
        public LiveBroadcast TransitionLiveBroadcast(string id, LiveBroadcastsResource.TransitionRequest.BroadcastStatusEnum broadcastStatus)
        {
            // Blocks until the transition request completes.
            return RunTaskSynchronously(() =>
            {
                return this.TransitionLiveBroadcastAsync(id, broadcastStatus);
            });
        }

        /// <summary>
        /// Transitions a broadcast's status asynchronously.
        /// </summary>
        /// <param name="id">The broadcast identifier.</param>
        /// <param name="broadcastStatus">The desired broadcast status state.</param>
        public async Task<LiveBroadcast> TransitionLiveBroadcastAsync(string id, LiveBroadcastsResource.TransitionRequest.BroadcastStatusEnum broadcastStatus)
        {
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                YouTubeService service = new YouTubeService(this.GetInitializer());

                // The transition returns the broadcast's id and status. The service decides
                // whether the requested state change is allowed.
                return await new LiveBroadcastsResource.TransitionRequest(service, broadcastStatus, id, "id,status").ExecuteAsync().ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes a broadcast.
        /// </summary>
        /// <remarks>Requires write access.</remarks>
        public bool DeleteLiveBroadcast(string id)
        {
            // Blocks until the delete completes and returns whether the service answered.
            return RunTaskSynchronously(() =>
            {
                return this.DeleteLiveBroadcastAsync(id);
            });
        }

        /// <summary>
        /// Deletes a broadcast asynchronously.
        /// </summary>
        /// <remarks>Requires write access.</remarks>
        public async Task<bool> DeleteLiveBroadcastAsync(string id)
        {
            // Returns false when unauthorized. Otherwise it returns true when the delete returned
            // a non-null body.
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return false;
                }

                YouTubeService service = new YouTubeService(this.GetInitializer());

                LiveBroadcastsResource.DeleteRequest request = new LiveBroadcastsResource.DeleteRequest(service, id);

                string response = await request.ExecuteAsync().ConfigureAwait(false);

                return response != null;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the statistic of the viewers count for live streaming broadcast in YouTube.
        /// Documentation: https://developers.google.com/youtube/v3/live/docs/liveBroadcasts#liveStreamingDetails.concurrentViewers
        /// </summary>
        public ulong? GetConcurrentViewers(string id)
        {
            // Blocks until the viewer count has been read.
            return RunTaskSynchronously(() =>
            {
                return this.GetConcurrentViewersAsync(id);
            });
        }

        /// <summary>
        /// Gets the statistic of the viewers count for live streaming broadcast in YouTube.
        /// Documentation: https://developers.google.com/youtube/v3/live/docs/liveBroadcasts#liveStreamingDetails.concurrentViewers
        /// </summary>
        public async Task<ulong?> GetConcurrentViewersAsync(string id)
        {
            // Returns null when unauthorized or when no video matches the id. Otherwise it returns
            // the first match's concurrent viewer count, which may itself be null.
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return default;
                }

                // Only liveStreamingDetails is requested, since the viewer count is the only value
                // read.
                VideosResource.ListRequest request = new VideosResource.ListRequest(new YouTubeService(this.GetInitializer()), "liveStreamingDetails")
                {
                    Id = id
                };

                VideoListResponse results = await request.ExecuteAsync().ConfigureAwait(false);
                if (results != null && results.Items.Any())
                {
                    return results.Items.First().LiveStreamingDetails.ConcurrentViewers;
                }

                return default;
            }).ConfigureAwait(false);
        }
        #endregion

        #region LiveStreams

        /// <summary>
        /// Gets the list of live streams of a user.
        /// </summary>
        [Obsolete]
        public LiveStreamListResponse ListLiveStreams(string id, uint? maxResults = default, string pageToken = null)
        {
            // Lists streams by id for one page, leaving mine unset.
            return this.ListLiveStreamsCore(id, mine: null, maxResults: maxResults, pageToken: pageToken);
        }

        /// <summary>
        /// Gets the list of live streams of a user.
        /// </summary>
        [Obsolete]
        public LiveStreamListResponse ListLiveStreams(bool mine, uint? maxResults = default, string pageToken = null)
        {
            // Lists the user's own streams for one page when mine is true.
            return this.ListLiveStreamsCore(id: null, mine: new bool?(mine), maxResults: maxResults, pageToken: pageToken);
        }

        /// <summary>
        /// Gets the list of live streams of a user.
        /// </summary>
        [Obsolete]
        private LiveStreamListResponse ListLiveStreamsCore(string id, bool? mine, uint? maxResults, string pageToken)
        {
            // Blocks until the single-page request completes.
            return RunTaskSynchronously(() =>
            {
                return this.ListLiveStreamsCoreAsync(id, mine, maxResults, pageToken);
            });
        }

        /// <summary>
        /// Gets the list of live streams of a user async.
        /// </summary>
        [Obsolete]
        private async Task<LiveStreamListResponse> ListLiveStreamsCoreAsync(string id, bool? mine, uint? maxResults, string pageToken)
        {
            // Returns a single page of streams. Callers follow the next page token themselves.
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                LiveStreamsResource.ListRequest request = new LiveStreamsResource.ListRequest(new YouTubeService(this.GetInitializer()), "id,snippet,cdn,status");

                if (!string.IsNullOrWhiteSpace(id))
                {
                    request.Id = id;
                }

                if (mine != null)
                {
                    request.Mine = mine;
                }

                if (maxResults != null)
                {
                    // Widens the unsigned count to the long the request expects.
                    request.MaxResults = (long?)maxResults;
                }

                if (!string.IsNullOrWhiteSpace(pageToken))
                {
                    request.PageToken = pageToken;
                }

                return await request.ExecuteAsync().ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets a fresh list of the user's streams specified by the id parameter(s).
        /// </summary>
        public IEnumerable<LiveStream> GetLiveStreams(IEnumerable<string> streamIds)
        {
            // Lists streams by id across every page. A null or empty collection applies no id
            // filter.
            return this.GetLiveStreams(streamIds: streamIds, mine: null);
        }

        /// <summary>
        /// Gets a fresh list of the user's live streams.
        /// </summary>
        public IEnumerable<LiveStream> GetOwnedLiveStreams()
        {
            // Lists all streams owned by the user, across every page.
            return this.GetLiveStreams(streamIds: null, mine: true);
        }

        /// <summary>
        /// Gets a fresh lists of the streams for the user.
        /// </summary>
        private IEnumerable<LiveStream> GetLiveStreams(IEnumerable<string> streamIds, bool? mine)
        {
            return this.ExecuteWithExceptionHandling(() =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                // mine is copied as given. Null leaves the filter off.
                LiveStreamsResource.ListRequest request = new LiveStreamsResource.ListRequest(new YouTubeService(this.GetInitializer()), "id,snippet,cdn,status")
                {
                    Mine = mine
                };

                if (streamIds != null && streamIds.Any())
                {
                    request.Id = string.Join(",", streamIds);
                }

                // The base helper follows page tokens to yield every matching stream.
                return this.GetAllItemsEnumerableFromPagedListRequest<LiveStream>(request);
            });
        }

        /// <summary>
        /// Inserts a new live stream.
        /// </summary>
        /// <param name="title">The title, 1024 chars max.</param>
        /// <param name="description">The description, 5000 chars max.</param>
        /// <param name="resolution">The resolution.</param>
        /// <param name="frameRate">The framerate.</param>
        public LiveStream InsertLiveStream(string title, string description, LiveStreamCdnResolution resolution, LiveStreamCdnFrameRate frameRate, string ingestionType = "rtmp")
        {
            // Blocks until the stream with the given resolution and frame rate is inserted.
            return RunTaskSynchronously(() =>
            {
                return this.InsertLiveStreamAsync(title, description, resolution, frameRate, ingestionType);
            });
        }

        /// <summary>
        /// Inserts a new live stream variable framerate.
        /// </summary>
        /// <param name="title">The title, 1024 chars max.</param>
        /// <param name="description">The description, 5000 chars max.</param>
        /// <param name="resolution">The resolution.</param>
        public LiveStream InsertLiveStream(string title, string description, LiveStreamCdnResolution resolution, string ingestionType = "rtmp")
        {
            // Blocks until the stream is inserted. The frame rate is left unset.
            return RunTaskSynchronously(() =>
            {
                return this.InsertLiveStreamAsync(title, description, resolution, ingestionType);
            });
        }

        /// <summary>
        /// Inserts a new live stream asynchronously.
        /// </summary>
        /// <param name="title">The title, 1024 chars max.</param>
        /// <param name="description">The description, 5000 chars max.</param>
        /// <param name="resolution">The resolution.</param>
        /// <param name="frameRate">The framerate.</param>
        public async Task<LiveStream> InsertLiveStreamAsync(string title, string description, LiveStreamCdnResolution resolution, LiveStreamCdnFrameRate frameRate, string ingestionType = "rtmp")
        {
            // The CDN settings are built through a delegate, so nothing is built until after the
            // authorization check inside the wrapper.
            Func<CdnSettings> createCdnSettingsFunc = () => CreateCdnSettings(resolution, frameRate, ingestionType);
            return await this.InsertLiveStreamAsyncInternal(title, description, createCdnSettingsFunc).ConfigureAwait(false);
        }

        /// <summary>
        /// Inserts a new live stream.
        /// </summary>
        /// <param name="title">The title, 1024 chars max.</param>
        /// <param name="description">The description, 5000 chars max.</param>
        /// <param name="format">The format.</param>
        [Obsolete]
        public LiveStream InsertLiveStream(string title, string description, LiveStreamCdnFormat format, string ingestionType = "rtmp")
        {
            // Blocks until the stream is inserted with the combined format value.
            return RunTaskSynchronously(() =>
            {
                return this.InsertLiveStreamAsync(title, description, format, ingestionType);
            });
        }

        /// <summary>
        /// Inserts a new live stream asynchronously.
        /// </summary>
        /// <param name="title">The title, 1024 chars max.</param>
        /// <param name="description">The description, 5000 chars max.</param>
        /// <param name="format">The format.</param>
        [Obsolete]
        public async Task<LiveStream> InsertLiveStreamAsync(string title, string description, LiveStreamCdnFormat format, string ingestionType = "rtmp")
        {
            // Sets only the format string and the ingestion type. Resolution and frame rate stay
            // unset.
            Func<CdnSettings> createCdnSettingsFunc = () => CreateCdnSettings(format, ingestionType);
            return await this.InsertLiveStreamAsyncInternal(title, description, createCdnSettingsFunc).ConfigureAwait(false);
        }

        /// <summary>
        /// Inserts a new live stream variable resolution.
        /// </summary>
        /// <param name="title">The title, 1024 chars max.</param>
        /// <param name="description">The description, 5000 chars max.</param>
        /// <param name="frameRate">The framerate.</param>
        public LiveStream InsertLiveStream(string title, string description, LiveStreamCdnFrameRate frameRate, string ingestionType = "rtmp")
        {
            // Blocks until the stream is inserted. The resolution is left unset.
            return RunTaskSynchronously(() =>
            {
                return this.InsertLiveStreamAsync(title, description, frameRate, ingestionType);
            });
        }

        /// <summary>
        /// Inserts a new live stream variable resolution asynchronously.
        /// </summary>
        /// <param name="title">The title, 1024 chars max.</param>
        /// <param name="description">The description, 5000 chars max.</param>
        /// <param name="frameRate">The framerate.</param>
        public async Task<LiveStream> InsertLiveStreamAsync(string title, string description, LiveStreamCdnFrameRate frameRate, string ingestionType = "rtmp")
        {
            // A null resolution leaves that CDN field unset. Only the frame rate and ingestion
            // type are written.
            Func<CdnSettings> createCdnSettingsFunc = () => CreateCdnSettings(null, frameRate, ingestionType);
            return await this.InsertLiveStreamAsyncInternal(title, description, createCdnSettingsFunc).ConfigureAwait(false);
        }

        /// <summary>
        /// Inserts a new live stream variable framerate asynchronously.
        /// </summary>
        /// <param name="title">The title, 1024 chars max.</param>
        /// <param name="description">The description, 5000 chars max.</param>
        /// <param name="resolution">The resolution.</param>
        public async Task<LiveStream> InsertLiveStreamAsync(string title, string description, LiveStreamCdnResolution resolution, string ingestionType = "rtmp")
        {
            // A null frame rate leaves that CDN field unset. Only the resolution and ingestion
            // type are written.
            Func<CdnSettings> createCdnSettingsFunc = () => CreateCdnSettings(resolution, null, ingestionType);
            return await this.InsertLiveStreamAsyncInternal(title, description, createCdnSettingsFunc).ConfigureAwait(false);
        }

        /// <summary>
        /// Inserts a new live stream asynchronously with the CDN settings created by the given function.
        /// </summary>
        /// <param name="title">The title, 1024 chars max.</param>
        /// <param name="description">The description, 5000 chars max.</param>
        private async Task<LiveStream> InsertLiveStreamAsyncInternal(string title, string description, Func<CdnSettings> createCdnSettingsFunc)
        {
            // Returns null when unauthorized. Otherwise it returns the created stream with its id,
            // snippet, cdn and status parts.
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                YouTubeService service = new YouTubeService(this.GetInitializer());

                LiveStream liveStream = new LiveStream
                {
                    Snippet = new LiveStreamSnippet()
                    {
                        Title = title,
                        Description = description,
                    },
                    Cdn = createCdnSettingsFunc(),
                };

                LiveStreamsResource.InsertRequest request = new LiveStreamsResource.InsertRequest(service, liveStream, "id,snippet,cdn,status");

                LiveStream response = await request.ExecuteAsync().ConfigureAwait(false);

                return response;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Updates a live stream's metadata.
        /// </summary>
        public LiveStream UpdateLiveStream(LiveStream liveStream, string title, string description, LiveStreamCdnResolution resolution, LiveStreamCdnFrameRate frameRate, string ingestionType = "rtmp", bool useOldApi = false)
        {
            // Blocks until the stream update completes. useOldApi is passed on as false.
            return RunTaskSynchronously(() =>
            {
                return this.UpdateLiveStreamAsync(liveStream, title, description, resolution, frameRate, ingestionType, useOldApi: false);
            });
        }

        /// <summary>
        /// Updates a live stream's metadata asynchronously.
        /// </summary>
        public async Task<LiveStream> UpdateLiveStreamAsync(LiveStream liveStream, string title, string description, LiveStreamCdnResolution resolution, LiveStreamCdnFrameRate frameRate, string ingestionType = "rtmp", bool useOldApi = false)
        {
            // The stream's current Cdn is passed in as the base, so the caller's liveStream.Cdn
            // object is changed in place and sent as the new settings.
            Func<CdnSettings> createCdnSettingsFunc = () => CreateCdnSettings(resolution, frameRate, ingestionType, liveStream.Cdn);
            return await this.UpdateLiveStreamAsyncInternal(liveStream, title, description, createCdnSettingsFunc).ConfigureAwait(false);
        }

        /// <summary>
        /// Updates a live stream's metadata.
        /// </summary>
        [Obsolete]
        public LiveStream UpdateLiveStream(LiveStream liveStream, string title, string description, LiveStreamCdnFormat format, string ingestionType = "rtmp", bool useOldApi = false)
        {
            // Blocks until the format-based update completes. useOldApi is passed on as false.
            return RunTaskSynchronously(() =>
            {
                return this.UpdateLiveStreamAsync(liveStream, title, description, format, ingestionType, useOldApi: false);
            });
        }

        /// <summary>
        /// Updates a live stream's metadata asynchronously.
        /// </summary>
        [Obsolete]
        public async Task<LiveStream> UpdateLiveStreamAsync(LiveStream liveStream, string title, string description, LiveStreamCdnFormat format, string ingestionType = "rtmp", bool useOldApi = false)
        {
            // As in the resolution overload, the existing Cdn object is updated in place with the
            // new format and ingestion type.
            Func<CdnSettings> createCdnSettingsFunc = () => CreateCdnSettings(format, ingestionType, liveStream.Cdn);
            return await this.UpdateLiveStreamAsyncInternal(liveStream, title, description, createCdnSettingsFunc).ConfigureAwait(false);
        }

        /// <summary>
        /// Merges the title and description over the current snippet, then sends the snippet
        /// together with CDN settings from the delegate. Returns null when unauthorized.
        /// </summary>
        private async Task<LiveStream> UpdateLiveStreamAsyncInternal(LiveStream liveStream, string title, string description, Func<CdnSettings> createCdnSettingsFunc)
        {
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                YouTubeService service = new YouTubeService(this.GetInitializer());

                LiveStreamSnippet originalSnippet = liveStream.Snippet ?? new LiveStreamSnippet();

                LiveStream updatedLiveStream = new LiveStream
                {
                    Id = liveStream.Id,
                    Snippet = new LiveStreamSnippet()
                    {
                        Title = title ?? originalSnippet.Title,
                        Description = description ?? originalSnippet.Description,
                    },

                    Cdn = createCdnSettingsFunc(),
                };

                // All listed parts are sent, so the snippet and cdn on the service are replaced by
                // the merged values.
                LiveStreamsResource.UpdateRequest request = new LiveStreamsResource.UpdateRequest(service, updatedLiveStream, "id,snippet,cdn,status");

                LiveStream response = await request.ExecuteAsync().ConfigureAwait(false);

                return response;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Starts from the given settings, or a new object when none is given. Only non-null
        /// arguments overwrite fields, so a null frame rate keeps whatever the base settings
        /// already held.
        /// </summary>
        private static CdnSettings CreateCdnSettings(LiveStreamCdnResolution? resolution, LiveStreamCdnFrameRate? frameRate, string ingestionType, CdnSettings oldSettings = null)
        {
            CdnSettings cdn = oldSettings ?? new CdnSettings();

            if (ingestionType != null)
            {
                cdn.IngestionType = ingestionType;
            }

            if (resolution != null)
            {
                cdn.Resolution = ToStringParameter(resolution.Value);
            }

            if (frameRate != null)
            {
                cdn.FrameRate = ToStringParameter(frameRate.Value);
            }

            return cdn;
        }

        /// <summary>
        /// Works the same way for the combined format value: a null format or ingestion type leaves
        /// the existing value in place.
        /// </summary>
        private static CdnSettings CreateCdnSettings(LiveStreamCdnFormat? format, string ingestionType, CdnSettings oldSettings = null)
        {
            CdnSettings cdn = oldSettings ?? new CdnSettings();

            if (ingestionType != null)
            {
                cdn.IngestionType = ingestionType;
            }

            if (format != null)
            {
                cdn.Format = ToStringParameter(format.Value);
            }

            return cdn;
        }

        /// <summary>
        /// Deletes a live stream.
        /// </summary>
        /// <remarks>Requires write access.</remarks>
        public bool DeleteLiveStream(string id)
        {
            // Blocks until the delete completes and returns whether the service answered.
            return RunTaskSynchronously(() =>
            {
                return this.DeleteLiveStreamAsync(id);
            });
        }

        /// <summary>
        /// Deletes a live stream asynchronously.
        /// </summary>
        /// <remarks>Requires write access.</remarks>
        public async Task<bool> DeleteLiveStreamAsync(string id)
        {
            // Returns false when unauthorized. Otherwise it returns true when the delete returned
            // a non-null body.
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return false;
                }

                YouTubeService service = new YouTubeService(this.GetInitializer());

                LiveStreamsResource.DeleteRequest request = new LiveStreamsResource.DeleteRequest(service, id);

                string response = await request.ExecuteAsync().ConfigureAwait(false);

                return response != null;
            }).ConfigureAwait(false);
        }

        #endregion

        #region Comments

        #region LiveChatMessages

        /// <summary>
        /// Gets live chat messages.
        /// </summary>
        /// <remarks>Requires read access.</remarks>
        public LiveChatMessageListResponse ListLiveMessages(string liveChatId, uint? maxResults, string pageToken)
        {
            // Forwards with no profile image size.
            return this.ListLiveMessages(liveChatId, maxResults, pageToken, null);
        }

        /// <summary>
        /// Gets live chat messages.
        /// </summary>
        /// <remarks>Requires read access.</remarks>
        public LiveChatMessageListResponse ListLiveMessages(string liveChatId, uint? maxResults, string pageToken, long? profileImageSize)
        {
            // Blocks until one page of chat messages is read.
            return RunTaskSynchronously(() =>
            {
                return this.ListLiveMessagesAsync(liveChatId, maxResults, pageToken, profileImageSize);
            });
        }

        /// <summary>
        /// Gets live chat messages asynchronously.
        /// </summary>
        /// <remarks>Requires read access.</remarks>
        private async Task<LiveChatMessageListResponse> ListLiveMessagesAsync(string liveChatId, uint? maxResults, string pageToken, long? profileImageSize)
        {
            // Returns one page of messages for the chat, or null when unauthorized. Callers poll
            // by passing back the page token from the previous response.
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                YouTubeService service = new YouTubeService(this.GetInitializer());

                // Requests each message's id, snippet and author details.
                LiveChatMessagesResource.ListRequest request = new LiveChatMessagesResource.ListRequest(service, liveChatId, "id,snippet,authorDetails");

                if (maxResults != null)
                {
                    request.MaxResults = (long?)maxResults;
                }

                if (!string.IsNullOrWhiteSpace(pageToken))
                {
                    request.PageToken = pageToken;
                }

                if (profileImageSize != null)
                {
                    // Set only when supplied. Otherwise the service picks its default size.
                    request.ProfileImageSize = profileImageSize;
                }

                return await request.ExecuteAsync().ConfigureAwait(false);
            }).ConfigureAwait(false);

        }

        /// <summary>
        /// Inserts a new text message to the specified comment stream.
        /// </summary>
        /// <remarks>Requires write access.</remarks>
        public LiveChatMessage InsertLiveMessage(string liveChatId, string text)
        {
            // Blocks until the message is posted.
            return RunTaskSynchronously(() =>
            {
                return this.InsertLiveMessageAsync(liveChatId, text);
            });
        }

        /// <summary>
        /// Inserts a new text message to the specified comment stream asynchronously.
        /// </summary>
        /// <remarks>Requires write access.</remarks>
        private async Task<LiveChatMessage> InsertLiveMessageAsync(string liveChatId, string text)
        {
            // Returns null when unauthorized. Otherwise it returns the message as the service
            // stored it.
            return await this.ExecuteWithExceptionHandlingAsync(async () =>
            {
                if (!this.Authorized)
                {
                    return null;
                }

                YouTubeService service = new YouTubeService(this.GetInitializer());

                string parts = "snippet";

                // A text message needs the chat id, the type "textMessageEvent" and the text
                // details together in the snippet.
                LiveChatMessage liveChatMessage = new LiveChatMessage
                {
                    Snippet = new LiveChatMessageSnippet
                    {
                        TextMessageDetails = new LiveChatTextMessageDetails
                        {
                            MessageText = text
                        },
                        LiveChatId = liveChatId,
                        Type = "textMessageEvent"
                    }
                };

                // Only the snippet part is sent, which holds everything the message carries.
                LiveChatMessagesResource.InsertRequest request = new LiveChatMessagesResource.InsertRequest(service, liveChatMessage, parts);

                LiveChatMessage response = await request.ExecuteAsync().ConfigureAwait(false);

                return response;
            }).ConfigureAwait(false);
        }

        #endregion
        #endregion

        #endregion
    }
}
