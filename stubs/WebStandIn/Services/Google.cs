// Part of the web stand-in (stubs/WebStandIn): Google's sign-in (accounts.google.com: authorize, token with
// a code or a refresh token; oauth2.googleapis.com: token, revoke), the account's userinfo
// (www.googleapis.com/oauth2/v2/userinfo) and the YouTube Data API v3 calls that the YouTube Live plug-in and
// GoogleServicesAPI make (www.googleapis.com/youtube/v3: channels, videoCategories, playlistItems, videos
// list/update/delete, liveBroadcasts list/insert/update/bind/transition/delete, liveStreams
// list/insert/update/delete, liveChat/messages list/insert; www.googleapis.com/upload/youtube/v3: the resumable
// uploads of videos.insert and thumbnails.set), worked out from the stand-in's own accounts, broadcasts,
// streams and videos. Each answer holds the parts that the request names; errors have the API's shape
// ({"error":{"code","message","errors":[{"domain","reason","message"}]}}).
// A broadcast goes created -> (bound to a stream) ready -> testing -> live -> complete; testing and live need
// its stream to be receiving, which is what the encoder's push would do: POST
// http://127.0.0.1:PORT/youtube/ingest?streamName=KEY[&viewers=N] makes the stream with that key active (with
// N concurrent viewers), DELETE makes it inactive.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WebStandIn.Services
{
    public sealed class Google : IService
    {
        private const string Service = "google";
        private const string Api = "/youtube/v3";
        private const string Upload = "/upload/youtube/v3";
        private const string ApiHost = "www.googleapis.com";

        public void Register(Router router)
        {
            router.Map("accounts.google.com", "GET", "/o/oauth2/auth", r => r.StandIn.SignIn.Authorize(r, Service, r.StandIn.State<GoogleState>().SignedInSubject));
            router.Map("accounts.google.com", "POST", "/o/oauth2/token", Token);
            router.Map("accounts.google.com", "/o/oauth2/revoke", Revoke);
            router.Map("accounts.google.com", "/", r => oauthError(404, "not_found", "No such page"));
            router.Map("oauth2.googleapis.com", "POST", "/token", Token);
            router.Map("oauth2.googleapis.com", "/revoke", Revoke);
            router.Map("oauth2.googleapis.com", "/", r => oauthError(404, "not_found", "No such page"));

            router.Map(ApiHost, "GET", "/oauth2/v2/userinfo", UserInfo);
            router.Map(ApiHost, "GET", Api + "/channels", Channels);
            router.Map(ApiHost, "GET", Api + "/videoCategories", VideoCategories);
            router.Map(ApiHost, "GET", Api + "/playlistItems", PlaylistItems);
            router.Map(ApiHost, "GET", Api + "/videos", r => List(r, s => s.Videos, "youtube#videoListResponse", null));
            router.Map(ApiHost, "PUT", Api + "/videos", UpdateVideo);
            router.Map(ApiHost, "DELETE", Api + "/videos", r => Delete(r, s => s.Videos, "videoNotFound"));
            router.Map(ApiHost, "POST", Api + "/liveBroadcasts/bind", Bind);
            router.Map(ApiHost, "POST", Api + "/liveBroadcasts/transition", Transition);
            router.Map(ApiHost, "GET", Api + "/liveBroadcasts", r => List(r, s => s.Broadcasts, "youtube#liveBroadcastListResponse", BroadcastStatusFilter));
            router.Map(ApiHost, "POST", Api + "/liveBroadcasts", InsertBroadcast);
            router.Map(ApiHost, "PUT", Api + "/liveBroadcasts", UpdateBroadcast);
            router.Map(ApiHost, "DELETE", Api + "/liveBroadcasts", r => Delete(r, s => s.Broadcasts, "liveBroadcastNotFound"));
            router.Map(ApiHost, "GET", Api + "/liveStreams", r => List(r, s => s.Streams, "youtube#liveStreamListResponse", null));
            router.Map(ApiHost, "POST", Api + "/liveStreams", InsertStream);
            router.Map(ApiHost, "PUT", Api + "/liveStreams", UpdateStream);
            router.Map(ApiHost, "DELETE", Api + "/liveStreams", r => Delete(r, s => s.Streams, "liveStreamNotFound"));
            router.Map(ApiHost, "GET", Api + "/liveChat/messages", ListChatMessages);
            router.Map(ApiHost, "POST", Api + "/liveChat/messages", InsertChatMessage);
            router.Map(ApiHost, "POST", Upload + "/videos", r => StartUpload(r, "video"));
            router.Map(ApiHost, "PUT", Upload + "/videos", PutUpload);
            router.Map(ApiHost, "POST", Upload + "/thumbnails/set", r => StartUpload(r, "thumbnail"));
            router.Map(ApiHost, "PUT", Upload + "/thumbnails/set", PutUpload);
            router.Map(ApiHost, "/", r => apiError(404, "notFound", "Not Found", "global"));

            router.Map("127.0.0.1", "POST", "/youtube/ingest", r => Ingest(r, true));
            router.Map("127.0.0.1", "DELETE", "/youtube/ingest", r => Ingest(r, false));
        }

        public sealed class GoogleAccount
        {
            public string Subject;
            public string Email;
            public string Name;
            public string GivenName;
            public string FamilyName;
            public string ChannelId;
            public bool LiveStreamingEnabled = true;
        }

        /// <summary>A resumable upload: the file's metadata, its announced length and the bytes received.</summary>
        public sealed class UploadSession
        {
            public string Id;
            public string Kind;
            public string Owner;
            public string Part;
            public JObject Metadata;
            public string VideoId;
            public long? Length;
            public readonly MemoryStream Received = new MemoryStream();
            public JObject Result;
        }

        /// <summary>The stand-in's Google: accounts (each with a YouTube channel), broadcasts, streams, videos.</summary>
        public sealed class GoogleState
        {
            public readonly object Sync = new object();

            /// <summary>The account that the sign-in page signs in.</summary>
            public string SignedInSubject = "104000000000000000001";

            /// <summary>How long the access tokens that it issues last.</summary>
            public int TokenLifetimeSeconds = 3600;

            public readonly List<GoogleAccount> Accounts = new List<GoogleAccount>
            {
                newAccount("104000000000000000001", "Stand-in Streamer", "Stand-in", "Streamer"),
                newAccount("104000000000000000002", "Other Creator", "Other", "Creator"),
            };

            /// <summary>The resources by id; each keeps its owner's subject in "_owner" (never sent).</summary>
            public readonly List<JObject> Broadcasts = new List<JObject>();
            public readonly List<JObject> Streams = new List<JObject>();
            public readonly List<JObject> Videos = new List<JObject>();
            public readonly List<JObject> ChatMessages = new List<JObject>();
            public readonly Dictionary<string, UploadSession> Uploads = new Dictionary<string, UploadSession>();

            /// <summary>
            /// Google keeps a refresh token valid across refreshes: each refresh token that was handed out,
            /// with the stand-in's current one of its grant (Tokens renews both on a refresh).
            /// </summary>
            public readonly Dictionary<string, string> RefreshTokens = new Dictionary<string, string>();

            /// <summary>The video categories of the US region: id, title, assignable.</summary>
            public readonly List<Tuple<string, string, bool>> Categories = new List<Tuple<string, string, bool>>
            {
                Tuple.Create("1", "Film & Animation", true),
                Tuple.Create("2", "Autos & Vehicles", true),
                Tuple.Create("10", "Music", true),
                Tuple.Create("15", "Pets & Animals", true),
                Tuple.Create("17", "Sports", true),
                Tuple.Create("18", "Short Movies", false),
                Tuple.Create("19", "Travel & Events", true),
                Tuple.Create("20", "Gaming", true),
                Tuple.Create("22", "People & Blogs", true),
                Tuple.Create("23", "Comedy", true),
                Tuple.Create("24", "Entertainment", true),
                Tuple.Create("25", "News & Politics", true),
                Tuple.Create("26", "Howto & Style", true),
                Tuple.Create("27", "Education", true),
                Tuple.Create("28", "Science & Technology", true),
                Tuple.Create("29", "Nonprofits & Activism", true),
                Tuple.Create("30", "Movies", false),
            };

            public GoogleAccount Account(string subject) => Accounts.FirstOrDefault(a => a.Subject == subject);

            public GoogleAccount SignedIn => Account(SignedInSubject);

            public JObject Broadcast(string id) => Broadcasts.FirstOrDefault(b => (string)b["id"] == id);

            public JObject Stream(string id) => Streams.FirstOrDefault(s => (string)s["id"] == id);

            public JObject Video(string id) => Videos.FirstOrDefault(v => (string)v["id"] == id);

            private static GoogleAccount newAccount(string subject, string name, string given, string family) => new GoogleAccount
            {
                Subject = subject,
                Name = name,
                GivenName = given,
                FamilyName = family,
                Email = given.ToLowerInvariant().Replace("-", "") + "." + family.ToLowerInvariant() + "@gmail.example",
                ChannelId = "UC" + subject.Substring(subject.Length - 10) + "standInChannel",
            };
        }

        #region Sign-in

        private static Response Token(Request r)
        {
            string grantType = r.Param("grant_type");
            string clientId = r.Param("client_id");
            // Any non-empty client_id and client_secret are accepted here, and the secret is never
            // compared with anything. Google answers invalid_client when the secret does not
            // belong to the client.
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(r.Param("client_secret")))
                return oauthError(401, "invalid_client", "The OAuth client was not found.");
            var state = r.StandIn.State<GoogleState>();
            TokenGrant grant;
            if (grantType == "authorization_code")
            {
                AuthCode code = r.StandIn.SignIn.Redeem(Service, r.Param("code"), clientId, r.Param("redirect_uri"), r.Param("code_verifier"));
                if (code == null)
                    return oauthError(400, "invalid_grant", "Malformed auth code.");
                grant = r.StandIn.Tokens.Issue(Service, clientId, code.Subject, code.Scope, state.TokenLifetimeSeconds);
                lock (state.Sync)
                    state.RefreshTokens[grant.RefreshToken] = grant.RefreshToken;
                return Response.Json(200, new JObject
                {
                    ["access_token"] = grant.AccessToken,
                    ["expires_in"] = grant.ExpiresIn,
                    ["refresh_token"] = grant.RefreshToken,
                    ["scope"] = grant.Scope ?? "",
                    ["token_type"] = "Bearer",
                });
            }
            if (grantType != "refresh_token")
                return oauthError(400, "unsupported_grant_type", "Invalid grant_type: " + grantType);

            // A refresh gives a new access token; the refresh token stays the one the client holds.
            string refreshToken = r.Param("refresh_token") ?? "";
            lock (state.Sync)
            {
                string current;
                grant = r.StandIn.Tokens.Refresh(Service, state.RefreshTokens.TryGetValue(refreshToken, out current) ? current : refreshToken, clientId, state.TokenLifetimeSeconds);
                if (grant == null)
                    return oauthError(400, "invalid_grant", "Token has been expired or revoked.");
                state.RefreshTokens[refreshToken] = grant.RefreshToken;
            }
            return Response.Json(200, new JObject
            {
                ["access_token"] = grant.AccessToken,
                ["expires_in"] = grant.ExpiresIn,
                ["scope"] = grant.Scope ?? "",
                ["token_type"] = "Bearer",
            });
        }

        private static Response Revoke(Request r)
        {
            string token = r.Param("token");
            if (string.IsNullOrEmpty(token))
                return oauthError(400, "invalid_request", "Bad Request");
            var state = r.StandIn.State<GoogleState>();
            string current;
            lock (state.Sync)
                if (state.RefreshTokens.TryGetValue(token, out current))
                    token = current;
            return r.StandIn.Tokens.Revoke(Service, token) ? Response.Empty(200) : oauthError(400, "invalid_token", "Token expired or revoked");
        }

        private static Response UserInfo(Request r)
        {
            GoogleAccount account;
            Response denied = authorize(r, out account);
            if (denied != null)
                return denied;
            return Response.Json(200, new JObject
            {
                ["id"] = account.Subject,
                ["email"] = account.Email,
                ["verified_email"] = true,
                ["name"] = account.Name,
                ["given_name"] = account.GivenName,
                ["family_name"] = account.FamilyName,
                ["picture"] = "https://lh3.googleusercontent.example/a/" + account.Subject,
                ["locale"] = "en",
            });
        }

        #endregion

        #region Channels, categories, playlist items

        private static Response Channels(Request r)
        {
            GoogleAccount account;
            Response denied = authorize(r, out account);
            if (denied != null)
                return denied;
            var state = r.StandIn.State<GoogleState>();
            string[] ids = idsOf(r);
            IEnumerable<GoogleAccount> owners = ids != null
                ? state.Accounts.Where(a => ids.Contains(a.ChannelId))
                : r.Param("mine") == "true" ? new[] { account } : null;
            if (owners == null)
                return apiError(400, "missingRequiredParameter", "No filter selected. Expected one of: id, mine", "youtube.parameter");
            var items = owners.Select(a => view(new JObject
            {
                ["kind"] = "youtube#channel",
                ["id"] = a.ChannelId,
                ["snippet"] = new JObject
                {
                    ["title"] = a.Name,
                    ["description"] = "",
                    ["customUrl"] = "@" + a.GivenName.ToLowerInvariant().Replace("-", ""),
                    ["thumbnails"] = thumbnails("https://yt3.ggpht.example/" + a.ChannelId),
                },
                ["contentDetails"] = new JObject { ["relatedPlaylists"] = new JObject { ["likes"] = "", ["uploads"] = uploadsPlaylist(a) } },
                ["status"] = new JObject { ["privacyStatus"] = "public", ["isLinked"] = true, ["longUploadsStatus"] = "allowed" },
            }, r.Param("part")));
            return page(r, "youtube#channelListResponse", items.ToList());
        }

        private static Response VideoCategories(Request r)
        {
            if (string.IsNullOrEmpty(r.BearerToken) && string.IsNullOrEmpty(r.Param("key")))
                return apiError(403, "forbidden", "The request is missing a valid API key.", "global");
            var state = r.StandIn.State<GoogleState>();
            string[] ids = idsOf(r);
            // regionCode is not read, so every region gets this same list. The real API requires
            // regionCode or id and answers per region.
            var items = state.Categories.Where(c => ids == null || ids.Contains(c.Item1)).Select(c => view(new JObject
            {
                ["kind"] = "youtube#videoCategory",
                ["id"] = c.Item1,
                ["snippet"] = new JObject { ["title"] = c.Item2, ["assignable"] = c.Item3, ["channelId"] = "UCBR8-60-B28hp2BmDPdntcQ" },
            }, r.Param("part"))).ToList();
            return Response.Json(200, new JObject { ["kind"] = "youtube#videoCategoryListResponse", ["etag"] = etag(), ["items"] = new JArray(items) });
        }

        private static Response PlaylistItems(Request r)
        {
            GoogleAccount account;
            Response denied = authorize(r, out account);
            if (denied != null)
                return denied;
            var state = r.StandIn.State<GoogleState>();
            lock (state.Sync)
            {
                string playlistId = r.Param("playlistId");
                GoogleAccount owner = state.Accounts.FirstOrDefault(a => uploadsPlaylist(a) == playlistId);
                if (owner == null)
                    return apiError(404, "playlistNotFound", "The playlist identified with the request's playlistId parameter cannot be found.", "youtube.playlistItem");
                var items = state.Videos.Where(v => (string)v["_owner"] == owner.Subject).Select((v, i) => view(new JObject
                {
                    ["kind"] = "youtube#playlistItem",
                    ["id"] = playlistId + "." + (string)v["id"],
                    ["snippet"] = new JObject
                    {
                        ["playlistId"] = playlistId,
                        ["title"] = v["snippet"]?["title"],
                        ["position"] = i,
                        ["resourceId"] = new JObject { ["kind"] = "youtube#video", ["videoId"] = v["id"] },
                    },
                    ["contentDetails"] = new JObject { ["videoId"] = v["id"] },
                    ["status"] = new JObject { ["privacyStatus"] = v["status"]?["privacyStatus"] },
                }, r.Param("part"))).ToList();
                return page(r, "youtube#playlistItemListResponse", items);
            }
        }

        #endregion

        #region Lists, deletes

        /// <summary>
        /// A list by id (comma separated) or of the account's own (mine, or a broadcastStatus filter);
        /// paged by maxResults (default 5, at most 50) and pageToken.
        /// </summary>
        private static Response List(Request r, Func<GoogleState, List<JObject>> collection, string kind, Func<JObject, string, bool> statusFilter)
        {
            GoogleAccount account;
            Response denied = authorize(r, out account);
            if (denied != null)
                return denied;
            var state = r.StandIn.State<GoogleState>();
            lock (state.Sync)
            {
                IEnumerable<JObject> found = collection(state);
                string[] ids = idsOf(r);
                string broadcastStatus = statusFilter == null ? null : r.Param("broadcastStatus");
                if (ids != null)
                    found = found.Where(x => ids.Contains((string)x["id"]));
                else if (r.Param("mine") == "true" || !string.IsNullOrEmpty(broadcastStatus))
                    found = found.Where(x => (string)x["_owner"] == account.Subject);
                else if (statusFilter != null && r.Param("default") == "true")
                    found = found.Where(x => (string)x["_owner"] == account.Subject && (bool?)x["snippet"]?["isDefaultBroadcast"] == true);
                else
                    return apiError(400, "incompatibleParameters", "No filter selected. Expected one of: id, mine", "youtube.parameter");
                if (!string.IsNullOrEmpty(broadcastStatus))
                    found = found.Where(x => statusFilter(x, broadcastStatus));
                return page(r, kind, found.Select(x => view(withLiveDetails(state, x), r.Param("part"))).ToList());
            }
        }

        private static bool BroadcastStatusFilter(JObject broadcast, string broadcastStatus)
        {
            string status = (string)broadcast["status"]["lifeCycleStatus"];
            switch (broadcastStatus)
            {
                case "active": return status == "live" || status == "liveStarting";
                case "upcoming": return status == "created" || status == "ready" || status == "testStarting" || status == "testing";
                case "completed": return status == "complete" || status == "revoked";
                default: return true;
            }
        }

        private static Response Delete(Request r, Func<GoogleState, List<JObject>> collection, string notFound)
        {
            GoogleAccount account;
            Response denied = authorize(r, out account);
            if (denied != null)
                return denied;
            var state = r.StandIn.State<GoogleState>();
            lock (state.Sync)
            {
                JObject found = collection(state).FirstOrDefault(x => (string)x["id"] == r.Param("id") && (string)x["_owner"] == account.Subject);
                if (found == null)
                    return apiError(404, notFound, "The resource identified by the request's id parameter cannot be found.", "youtube.api");
                collection(state).Remove(found);
                if (collection(state) == state.Broadcasts)
                    state.Videos.RemoveAll(v => (string)v["id"] == (string)found["id"]);
                return Response.Empty(204);
            }
        }

        #endregion

        #region Videos

        private static Response UpdateVideo(Request r)
        {
            GoogleAccount account;
            Response denied = authorize(r, out account);
            if (denied != null)
                return denied;
            var body = json(r) as JObject;
            var state = r.StandIn.State<GoogleState>();
            lock (state.Sync)
            {
                JObject video = body == null ? null : state.Video((string)body["id"]);
                if (video == null || (string)video["_owner"] != account.Subject)
                    return apiError(404, "videoNotFound", "The video that you are trying to update cannot be found.", "youtube.video");
                var parts = partsOf(r);
                if (parts.Contains("snippet"))
                {
                    var snippet = body["snippet"] as JObject;
                    if (snippet == null || string.IsNullOrEmpty((string)snippet["title"]))
                        return apiError(400, "invalidTitle", "The request metadata specifies an invalid or empty video title.", "youtube.video");
                    if (!state.Categories.Any(c => c.Item1 == (string)snippet["categoryId"] && c.Item3))
                        return apiError(400, "invalidCategoryId", "The snippet.categoryId property specifies an invalid category ID.", "youtube.video");
                    foreach (var name in new[] { "title", "description", "tags", "categoryId", "defaultLanguage", "defaultAudioLanguage" })
                        video["snippet"][name] = snippet[name];
                    JObject broadcast = state.Broadcast((string)video["id"]);
                    if (broadcast != null)
                    {
                        broadcast["snippet"]["title"] = snippet["title"];
                        broadcast["snippet"]["description"] = snippet["description"];
                    }
                }
                if (parts.Contains("status") && body["status"] is JObject status)
                    foreach (var p in status.Properties().Where(p => p.Name != "uploadStatus"))
                        video["status"][p.Name] = p.Value;
                if (parts.Contains("recordingDetails") && body["recordingDetails"] is JObject details)
                    video["recordingDetails"] = details;
                return Response.Json(200, view(video, r.Param("part")));
            }
        }

        private static JObject newVideo(GoogleAccount owner, string id, JObject snippet, string privacy)
        {
            return new JObject
            {
                ["kind"] = "youtube#video",
                ["id"] = id,
                ["_owner"] = owner.Subject,
                ["snippet"] = new JObject
                {
                    ["publishedAt"] = now(),
                    ["channelId"] = owner.ChannelId,
                    ["title"] = snippet?["title"] ?? "",
                    ["description"] = snippet?["description"] ?? "",
                    ["thumbnails"] = thumbnails("https://i.ytimg.example/vi/" + id),
                    ["tags"] = snippet?["tags"] ?? new JArray(),
                    ["categoryId"] = snippet?["categoryId"] ?? "20",
                    ["liveBroadcastContent"] = "none",
                },
                ["status"] = new JObject
                {
                    ["uploadStatus"] = "uploaded",
                    ["privacyStatus"] = privacy ?? "public",
                    ["license"] = "youtube",
                    ["embeddable"] = true,
                    ["publicStatsViewable"] = true,
                },
            };
        }

        /// <summary>A broadcast's video with its live details (viewers while live) from the broadcast.</summary>
        private static JObject withLiveDetails(GoogleState state, JObject resource)
        {
            if ((string)resource["kind"] != "youtube#video")
                return resource;
            JObject broadcast = state.Broadcast((string)resource["id"]);
            if (broadcast == null)
                return resource;
            string status = (string)broadcast["status"]["lifeCycleStatus"];
            var details = new JObject
            {
                ["scheduledStartTime"] = broadcast["snippet"]["scheduledStartTime"],
                ["activeLiveChatId"] = broadcast["snippet"]["liveChatId"],
            };
            if (broadcast["snippet"]["actualStartTime"] != null)
                details["actualStartTime"] = broadcast["snippet"]["actualStartTime"];
            if (broadcast["snippet"]["actualEndTime"] != null)
                details["actualEndTime"] = broadcast["snippet"]["actualEndTime"];
            if (status == "live")
                details["concurrentViewers"] = ((int?)state.Stream((string)broadcast["contentDetails"]["boundStreamId"])?["_viewers"] ?? 0).ToString(CultureInfo.InvariantCulture);
            var result = (JObject)resource.DeepClone();
            result["liveStreamingDetails"] = details;
            result["snippet"]["liveBroadcastContent"] = status == "live" ? "live" : status == "complete" ? "none" : "upcoming";
            return result;
        }

        #endregion

        #region Live broadcasts

        private static readonly JObject BroadcastContentDefaults = new JObject
        {
            ["monitorStream"] = new JObject { ["enableMonitorStream"] = true, ["broadcastStreamDelayMs"] = 0 },
            ["enableEmbed"] = true,
            ["enableDvr"] = true,
            ["enableContentEncryption"] = false,
            ["startWithSlate"] = false,
            ["recordFromStart"] = true,
            ["enableClosedCaptions"] = false,
            ["enableLowLatency"] = false,
            ["latencyPreference"] = "normal",
            ["projection"] = "rectangular",
            ["enableAutoStart"] = false,
            ["enableAutoStop"] = false,
        };

        private static Response InsertBroadcast(Request r)
        {
            GoogleAccount account;
            Response denied = authorize(r, out account);
            if (denied != null)
                return denied;
            if (!account.LiveStreamingEnabled)
                return apiError(403, "liveStreamingNotEnabled", "The user is not enabled for live streaming.", "youtube.liveBroadcast");
            var body = json(r) as JObject;
            var snippet = body?["snippet"] as JObject;
            if (snippet == null || string.IsNullOrEmpty((string)snippet["title"]))
                return apiError(400, "titleRequired", "The live broadcast's title must be specified.", "youtube.liveBroadcast");
            if (snippet["scheduledStartTime"] == null)
                return apiError(400, "scheduledStartTimeRequired", "The scheduled start time is required.", "youtube.liveBroadcast");
            string privacy = (string)body["status"]?["privacyStatus"];
            if (privacy != "public" && privacy != "unlisted" && privacy != "private")
                return apiError(400, "invalidPrivacyStatus", "The privacy status is missing or invalid.", "youtube.liveBroadcast");

            var state = r.StandIn.State<GoogleState>();
            lock (state.Sync)
            {
                string id = newId(11);
                var content = (JObject)BroadcastContentDefaults.DeepClone();
                if (body["contentDetails"] is JObject given)
                    content.Merge(given, new JsonMergeSettings { MergeNullValueHandling = MergeNullValueHandling.Ignore });
                var broadcast = new JObject
                {
                    ["kind"] = "youtube#liveBroadcast",
                    ["id"] = id,
                    ["_owner"] = account.Subject,
                    ["snippet"] = new JObject
                    {
                        ["publishedAt"] = now(),
                        ["channelId"] = account.ChannelId,
                        ["title"] = snippet["title"],
                        ["description"] = snippet["description"] ?? "",
                        ["thumbnails"] = thumbnails("https://i.ytimg.example/vi/" + id),
                        ["scheduledStartTime"] = snippet["scheduledStartTime"],
                        ["isDefaultBroadcast"] = false,
                        ["liveChatId"] = "Cg0KC" + id,
                    },
                    ["status"] = new JObject
                    {
                        ["lifeCycleStatus"] = "created",
                        ["privacyStatus"] = privacy,
                        ["recordingStatus"] = "notRecording",
                        ["selfDeclaredMadeForKids"] = false,
                    },
                    ["contentDetails"] = content,
                    ["statistics"] = new JObject { ["totalChatCount"] = 0 },
                };
                if (snippet["scheduledEndTime"] != null)
                    broadcast["snippet"]["scheduledEndTime"] = snippet["scheduledEndTime"];
                state.Broadcasts.Add(broadcast);
                state.Videos.Add(newVideo(account, id, snippet, privacy));
                return Response.Json(200, view(broadcast, r.Param("part")));
            }
        }

        private static Response UpdateBroadcast(Request r)
        {
            GoogleAccount account;
            Response denied = authorize(r, out account);
            if (denied != null)
                return denied;
            var body = json(r) as JObject;
            var state = r.StandIn.State<GoogleState>();
            lock (state.Sync)
            {
                JObject broadcast = body == null ? null : state.Broadcast((string)body["id"]);
                if (broadcast == null || (string)broadcast["_owner"] != account.Subject)
                    return apiError(404, "liveBroadcastNotFound", "Broadcast not found", "youtube.liveBroadcast");
                var parts = partsOf(r);
                var merge = new JsonMergeSettings { MergeNullValueHandling = MergeNullValueHandling.Ignore };
                if (parts.Contains("snippet") && body["snippet"] is JObject snippet)
                {
                    if (string.IsNullOrEmpty((string)snippet["title"]))
                        return apiError(400, "titleRequired", "The live broadcast's title must be specified.", "youtube.liveBroadcast");
                    foreach (var name in new[] { "title", "description", "scheduledStartTime", "scheduledEndTime" })
                        if (snippet[name] != null)
                            broadcast["snippet"][name] = snippet[name];
                    JObject video = state.Video((string)broadcast["id"]);
                    if (video != null)
                    {
                        video["snippet"]["title"] = broadcast["snippet"]["title"];
                        video["snippet"]["description"] = broadcast["snippet"]["description"];
                    }
                }
                if (parts.Contains("status") && body["status"]?["privacyStatus"] != null)
                {
                    broadcast["status"]["privacyStatus"] = body["status"]["privacyStatus"];
                    JObject video = state.Video((string)broadcast["id"]);
                    if (video != null)
                        video["status"]["privacyStatus"] = body["status"]["privacyStatus"];
                }
                if (parts.Contains("contentDetails") && body["contentDetails"] is JObject content)
                {
                    content.Remove("boundStreamId");
                    ((JObject)broadcast["contentDetails"]).Merge(content, merge);
                }
                return Response.Json(200, view(broadcast, r.Param("part")));
            }
        }

        /// <summary>Binds the broadcast to streamId (created becomes ready), or without one unbinds it.</summary>
        private static Response Bind(Request r)
        {
            GoogleAccount account;
            Response denied = authorize(r, out account);
            if (denied != null)
                return denied;
            var state = r.StandIn.State<GoogleState>();
            lock (state.Sync)
            {
                JObject broadcast = state.Broadcast(r.Param("id"));
                if (broadcast == null || (string)broadcast["_owner"] != account.Subject)
                    return apiError(404, "liveBroadcastNotFound", "Broadcast not found", "youtube.liveBroadcast");
                string status = (string)broadcast["status"]["lifeCycleStatus"];
                if (status == "complete" || status == "live" || status == "revoked")
                    return apiError(403, "invalidTransition", "The broadcast's binding can't be changed in its current state: " + status, "youtube.liveBroadcast");
                string streamId = r.Param("streamId");
                var content = (JObject)broadcast["contentDetails"];
                if (string.IsNullOrEmpty(streamId))
                {
                    content.Remove("boundStreamId");
                    content.Remove("boundStreamLastUpdateTimeMs");
                    broadcast["status"]["lifeCycleStatus"] = "created";
                }
                else
                {
                    JObject stream = state.Stream(streamId);
                    if (stream == null || (string)stream["_owner"] != account.Subject)
                        return apiError(404, "liveStreamNotFound", "Stream not found", "youtube.liveBroadcast");
                    content["boundStreamId"] = streamId;
                    content["boundStreamLastUpdateTimeMs"] = now();
                    if (status == "created")
                        broadcast["status"]["lifeCycleStatus"] = "ready";
                }
                return Response.Json(200, view(broadcast, r.Param("part")));
            }
        }

        /// <summary>
        /// ready -> testing (with the monitor stream), ready or testing -> live, testing or live -> complete;
        /// testing and live need the bound stream to be active.
        /// </summary>
        private static Response Transition(Request r)
        {
            GoogleAccount account;
            Response denied = authorize(r, out account);
            if (denied != null)
                return denied;
            var state = r.StandIn.State<GoogleState>();
            lock (state.Sync)
            {
                JObject broadcast = state.Broadcast(r.Param("id"));
                if (broadcast == null || (string)broadcast["_owner"] != account.Subject)
                    return apiError(404, "liveBroadcastNotFound", "Broadcast not found", "youtube.liveBroadcast");
                string target = r.Param("broadcastStatus");
                string status = (string)broadcast["status"]["lifeCycleStatus"];
                if (target != "testing" && target != "live" && target != "complete")
                    return apiError(400, "invalidValue", "Invalid value for broadcastStatus: " + target, "youtube.parameter");
                if (target == status)
                    return apiError(403, "redundantTransition", "The broadcast is already in the requested status.", "youtube.liveBroadcast");
                bool allowed = target == "testing" ? status == "ready"
                    : target == "live" ? status == "ready" || status == "testing"
                    : status == "testing" || status == "live";
                if (!allowed)
                    return apiError(403, "invalidTransition", "Invalid transition from " + status + " to " + target, "youtube.liveBroadcast");
                if (target == "testing" && (bool?)broadcast["contentDetails"]["monitorStream"]?["enableMonitorStream"] != true)
                    return apiError(403, "invalidTransition", "The monitor stream is off, so the broadcast can't be tested.", "youtube.liveBroadcast");
                if (target != "complete")
                {
                    JObject stream = state.Stream((string)broadcast["contentDetails"]["boundStreamId"]);
                    if (stream == null || (string)stream["status"]["streamStatus"] != "active")
                        return apiError(403, "errorStreamInactive", "Stream is inactive", "youtube.liveBroadcast");
                }
                // The target status is set at once here. The real API first passes through
                // testStarting or liveStarting, so a client waiting for testing or live sees it
                // earlier here than it would there.
                broadcast["status"]["lifeCycleStatus"] = target;
                if (target == "live")
                    broadcast["snippet"]["actualStartTime"] = now();
                if (target == "complete")
                    broadcast["snippet"]["actualEndTime"] = now();
                return Response.Json(200, view(broadcast, r.Param("part")));
            }
        }

        #endregion

        #region Live streams

        private static Response InsertStream(Request r)
        {
            GoogleAccount account;
            Response denied = authorize(r, out account);
            if (denied != null)
                return denied;
            if (!account.LiveStreamingEnabled)
                return apiError(403, "liveStreamingNotEnabled", "The user is not enabled for live streaming.", "youtube.liveStream");
            var body = json(r) as JObject;
            if (string.IsNullOrEmpty((string)body?["snippet"]?["title"]))
                return apiError(400, "titleRequired", "The stream's title must be specified.", "youtube.liveStream");
            var cdn = body["cdn"] as JObject;
            string ingestionType = (string)cdn?["ingestionType"];
            if (ingestionType != "rtmp" && ingestionType != "dash" && ingestionType != "hls" && ingestionType != "srt")
                return apiError(400, "invalidIngestionType", "The ingestion type is missing or invalid.", "youtube.liveStream");

            var state = r.StandIn.State<GoogleState>();
            lock (state.Sync)
            {
                string id = account.ChannelId.Substring(2) + newId(12);
                string key = string.Join("-", Enumerable.Range(0, 5).Select(i => newId(4).ToLowerInvariant()));
                var stream = new JObject
                {
                    ["kind"] = "youtube#liveStream",
                    ["id"] = id,
                    ["_owner"] = account.Subject,
                    ["_viewers"] = 0,
                    ["snippet"] = new JObject
                    {
                        ["publishedAt"] = now(),
                        ["channelId"] = account.ChannelId,
                        ["title"] = body["snippet"]["title"],
                        ["description"] = body["snippet"]["description"] ?? "",
                        ["isDefaultStream"] = false,
                    },
                    ["cdn"] = new JObject
                    {
                        ["ingestionType"] = ingestionType,
                        ["resolution"] = cdn["resolution"] ?? "variable",
                        ["frameRate"] = cdn["frameRate"] ?? "variable",
                        ["ingestionInfo"] = ingestionInfo(ingestionType, key),
                    },
                    ["status"] = new JObject { ["streamStatus"] = "ready", ["healthStatus"] = new JObject { ["status"] = "noData" } },
                };
                state.Streams.Add(stream);
                return Response.Json(200, view(stream, r.Param("part")));
            }
        }

        private static JObject ingestionInfo(string ingestionType, string key)
        {
            if (ingestionType == "srt")
                return new JObject
                {
                    ["streamName"] = key,
                    ["ingestionAddress"] = "srt://a.srt.youtube.example:10000",
                    ["backupIngestionAddress"] = "srt://b.srt.youtube.example:10000",
                    ["passphrase"] = newId(16),
                };
            if (ingestionType != "rtmp")
                return new JObject
                {
                    ["streamName"] = key,
                    ["ingestionAddress"] = "https://a.upload.youtube.example/http_upload_" + ingestionType + "?cid=" + key,
                    ["backupIngestionAddress"] = "https://b.upload.youtube.example/http_upload_" + ingestionType + "?cid=" + key,
                };
            return new JObject
            {
                ["streamName"] = key,
                ["ingestionAddress"] = "rtmp://a.rtmp.youtube.example/live2",
                ["backupIngestionAddress"] = "rtmp://b.rtmp.youtube.example/live2?backup=1",
                ["rtmpsIngestionAddress"] = "rtmps://a.rtmps.youtube.example/live2",
                ["rtmpsBackupIngestionAddress"] = "rtmps://b.rtmps.youtube.example/live2?backup=1",
            };
        }

        private static Response UpdateStream(Request r)
        {
            GoogleAccount account;
            Response denied = authorize(r, out account);
            if (denied != null)
                return denied;
            var body = json(r) as JObject;
            var state = r.StandIn.State<GoogleState>();
            lock (state.Sync)
            {
                JObject stream = body == null ? null : state.Stream((string)body["id"]);
                if (stream == null || (string)stream["_owner"] != account.Subject)
                    return apiError(404, "liveStreamNotFound", "Stream not found", "youtube.liveStream");
                var parts = partsOf(r);
                if (parts.Contains("snippet") && body["snippet"] is JObject snippet)
                {
                    stream["snippet"]["title"] = snippet["title"] ?? stream["snippet"]["title"];
                    stream["snippet"]["description"] = snippet["description"] ?? "";
                }
                if (parts.Contains("cdn") && body["cdn"] is JObject cdn)
                {
                    if ((string)stream["status"]["streamStatus"] == "active")
                        return apiError(403, "liveStreamModificationNotAllowed", "The stream's settings can't change while it is active.", "youtube.liveStream");
                    foreach (var name in new[] { "resolution", "frameRate" })
                        if (cdn[name] != null)
                            stream["cdn"][name] = cdn[name];
                }
                return Response.Json(200, view(stream, r.Param("part")));
            }
        }

        /// <summary>The encoder's push to the ingest: the stream with that key becomes active (or inactive).</summary>
        private static Response Ingest(Request r, bool active)
        {
            var state = r.StandIn.State<GoogleState>();
            lock (state.Sync)
            {
                JObject stream = state.Streams.FirstOrDefault(s => (string)s["cdn"]["ingestionInfo"]["streamName"] == r.Param("streamName"));
                if (stream == null)
                    return Response.Error(404, "not_found", "No stream has that stream name");
                stream["status"]["streamStatus"] = active ? "active" : "inactive";
                stream["status"]["healthStatus"]["status"] = active ? "good" : "noData";
                int viewers;
                if (int.TryParse(r.Param("viewers"), NumberStyles.Integer, CultureInfo.InvariantCulture, out viewers))
                    stream["_viewers"] = viewers;
                return Response.Json(200, new JObject { ["id"] = stream["id"], ["streamStatus"] = stream["status"]["streamStatus"], ["viewers"] = stream["_viewers"] });
            }
        }

        #endregion

        #region Live chat

        private static Response ListChatMessages(Request r)
        {
            GoogleAccount account;
            Response denied = authorize(r, out account);
            if (denied != null)
                return denied;
            var state = r.StandIn.State<GoogleState>();
            lock (state.Sync)
            {
                string chatId = r.Param("liveChatId");
                if (!state.Broadcasts.Any(b => (string)b["snippet"]["liveChatId"] == chatId))
                    return apiError(404, "liveChatNotFound", "The live chat that you are trying to retrieve cannot be found.", "youtube.liveChat");
                var items = state.ChatMessages.Where(m => (string)m["snippet"]["liveChatId"] == chatId).Select(m => view(m, r.Param("part"))).ToList();
                // Chat messages are paged like the other lists here: 5 by default, at most 50,
                // with an offset as the token. The real liveChatMessages.list defaults to 500 and
                // takes 200 to 2000, and its page token marks where the next poll picks up.
                Response answer = page(r, "youtube#liveChatMessageListResponse", items);
                var json = JObject.Parse(answer.BodyText);
                json["pollingIntervalMillis"] = 2000;
                return Response.Json(200, json);
            }
        }

        private static Response InsertChatMessage(Request r)
        {
            GoogleAccount account;
            Response denied = authorize(r, out account);
            if (denied != null)
                return denied;
            var snippet = (json(r) as JObject)?["snippet"] as JObject;
            string text = (string)snippet?["textMessageDetails"]?["messageText"];
            if (snippet == null || (string)snippet["type"] != "textMessageEvent" || string.IsNullOrEmpty(text))
                return apiError(400, "messageTextInvalid", "The message text is missing or invalid.", "youtube.liveChat");
            var state = r.StandIn.State<GoogleState>();
            lock (state.Sync)
            {
                string chatId = (string)snippet["liveChatId"];
                if (!state.Broadcasts.Any(b => (string)b["snippet"]["liveChatId"] == chatId))
                    return apiError(404, "liveChatNotFound", "The live chat that you are trying to post to cannot be found.", "youtube.liveChat");
                var message = new JObject
                {
                    ["kind"] = "youtube#liveChatMessage",
                    ["id"] = newId(24),
                    ["snippet"] = new JObject
                    {
                        ["type"] = "textMessageEvent",
                        ["liveChatId"] = chatId,
                        ["authorChannelId"] = account.ChannelId,
                        ["publishedAt"] = now(),
                        ["displayMessage"] = text,
                        ["textMessageDetails"] = new JObject { ["messageText"] = text },
                    },
                    ["authorDetails"] = new JObject { ["channelId"] = account.ChannelId, ["displayName"] = account.Name, ["profileImageUrl"] = "https://yt3.ggpht.example/" + account.ChannelId },
                };
                state.ChatMessages.Add(message);
                return Response.Json(200, view(message, r.Param("part") ?? "snippet,authorDetails"));
            }
        }

        #endregion

        #region Resumable uploads

        /// <summary>
        /// Starts a resumable upload (uploadType=resumable): the session URL is in Location; its upload_id
        /// is the id that the video will have.
        /// </summary>
        private static Response StartUpload(Request r, string kind)
        {
            GoogleAccount account;
            Response denied = authorize(r, out account);
            if (denied != null)
                return denied;
            if (r.Param("uploadType") != "resumable")
                return apiError(400, "invalidUploadType", "Only resumable uploads are taken here.", "global");
            var state = r.StandIn.State<GoogleState>();
            lock (state.Sync)
            {
                var session = new UploadSession { Kind = kind, Owner = account.Subject, Part = r.Param("part"), Metadata = json(r) as JObject };
                if (kind == "thumbnail")
                {
                    JObject video = state.Video(r.Param("videoId"));
                    if (video == null || (string)video["_owner"] != account.Subject)
                        return apiError(404, "videoNotFound", "The video that you are trying to update cannot be found.", "youtube.thumbnail");
                    session.VideoId = (string)video["id"];
                    session.Id = newId(16);
                }
                else
                {
                    if (session.Metadata?["snippet"] != null && string.IsNullOrEmpty((string)session.Metadata["snippet"]["title"]))
                        return apiError(400, "invalidTitle", "The request metadata specifies an invalid or empty video title.", "youtube.video");
                    session.Id = session.VideoId = newId(11);
                }
                long length;
                if (long.TryParse(r.Header("X-Upload-Content-Length"), NumberStyles.Integer, CultureInfo.InvariantCulture, out length))
                    session.Length = length;
                state.Uploads[session.Id] = session;
                string location = string.Format("https://{0}{1}{2}?uploadType=resumable&upload_id={3}", ApiHost, Upload, kind == "thumbnail" ? "/thumbnails/set" : "/videos", session.Id);
                return Response.Empty(200).WithHeader("Location", location).WithHeader("X-Goog-Correlation-Id", session.VideoId);
            }
        }

        /// <summary>
        /// A chunk ("Content-Range: bytes a-b/total", a being what was received so far) or a status query
        /// ("bytes */total"): 308 with the Range received while bytes are missing, else the result.
        /// </summary>
        private static Response PutUpload(Request r)
        {
            var state = r.StandIn.State<GoogleState>();
            lock (state.Sync)
            {
                UploadSession session;
                if (!state.Uploads.TryGetValue(r.Param("upload_id") ?? "", out session))
                    return apiError(404, "notFound", "The upload session was not found.", "global");
                if (session.Result != null)
                    return Response.Json(200, session.Result);
                string range = r.Header("Content-Range") ?? "";
                long total;
                string totalText = range.Substring(range.LastIndexOf('/') + 1);
                if (long.TryParse(totalText, NumberStyles.Integer, CultureInfo.InvariantCulture, out total))
                    session.Length = total;
                if (range.StartsWith("bytes ", StringComparison.Ordinal) && !range.StartsWith("bytes */", StringComparison.Ordinal))
                {
                    long first;
                    string from = range.Substring(6, range.IndexOf('-') - 6);
                    if (long.TryParse(from, NumberStyles.Integer, CultureInfo.InvariantCulture, out first) && first == session.Received.Length)
                        session.Received.Write(r.Body, 0, r.Body.Length);
                }
                if (session.Length.HasValue && session.Received.Length >= session.Length.Value)
                    return Response.Json(200, session.Result = finishUpload(state, session));
                var incomplete = Response.Empty(308);
                if (session.Received.Length > 0)
                    incomplete.WithHeader("Range", "bytes=0-" + (session.Received.Length - 1).ToString(CultureInfo.InvariantCulture));
                return incomplete;
            }
        }

        private static JObject finishUpload(GoogleState state, UploadSession session)
        {
            GoogleAccount owner = state.Account(session.Owner);
            if (session.Kind == "thumbnail")
            {
                JObject video = state.Video(session.VideoId);
                var set = thumbnails("https://i.ytimg.example/vi/" + session.VideoId + "/custom" + session.Id);
                if (video != null)
                    video["snippet"]["thumbnails"] = set;
                return new JObject { ["kind"] = "youtube#thumbnailSetResponse", ["etag"] = etag(), ["items"] = new JArray(set) };
            }
            var meta = session.Metadata ?? new JObject();
            JObject newOne = newVideo(owner, session.VideoId, meta["snippet"] as JObject, (string)meta["status"]?["privacyStatus"] ?? "private");
            if (meta["status"] is JObject status)
                foreach (var p in status.Properties().Where(p => p.Name != "uploadStatus"))
                    newOne["status"][p.Name] = p.Value;
            if (meta["recordingDetails"] is JObject details)
                newOne["recordingDetails"] = details;
            // Here the video counts as processed as soon as its last byte arrives. With the real
            // API, an insert answers with uploadStatus "uploaded", and processing finishes later.
            newOne["status"]["uploadStatus"] = "processed";
            newOne["_size"] = session.Received.Length;
            state.Videos.Add(newOne);
            return view(newOne, session.Part ?? "snippet,status");
        }

        #endregion

        #region Helpers

        /// <summary>The account of the request's bearer token, else the API's 401.</summary>
        private static Response authorize(Request r, out GoogleAccount account)
        {
            account = null;
            TokenGrant grant = r.StandIn.Tokens.Find(Service, r.BearerToken);
            if (grant != null)
                account = r.StandIn.State<GoogleState>().Account(grant.Subject);
            if (account == null)
                return apiError(401, "authError", "Request had invalid authentication credentials. Expected OAuth 2 access token, login cookie or other valid authentication credential.", "global");
            return null;
        }

        private static Response apiError(int status, string reason, string message, string domain)
        {
            return Response.Json(status, new JObject
            {
                ["error"] = new JObject
                {
                    ["code"] = status,
                    ["message"] = message,
                    ["errors"] = new JArray(new JObject { ["message"] = message, ["domain"] = domain, ["reason"] = reason }),
                },
            });
        }

        private static Response oauthError(int status, string error, string description)
        {
            return Response.Json(status, new JObject { ["error"] = error, ["error_description"] = description });
        }

        /// <summary>The JSON body (the client library sends it gzip-compressed), or null.</summary>
        private static JToken json(Request r)
        {
            if (!string.Equals(r.Header("Content-Encoding"), "gzip", StringComparison.OrdinalIgnoreCase))
                return r.Json();
            try
            {
                using (var zip = new System.IO.Compression.GZipStream(new MemoryStream(r.Body), System.IO.Compression.CompressionMode.Decompress))
                using (var reader = new StreamReader(zip, System.Text.Encoding.UTF8))
                    return JToken.Parse(reader.ReadToEnd());
            }
            catch (Exception ex) when (ex is InvalidDataException || ex is Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }

        private static HashSet<string> partsOf(Request r)
        {
            return new HashSet<string>((r.Param("part") ?? "").Split(',').Select(p => p.Trim()).Where(p => p.Length > 0));
        }

        /// <summary>The resource with id, kind, etag and the parts named (never the "_" fields of the stand-in).</summary>
        private static JObject view(JObject resource, string part)
        {
            var result = new JObject { ["kind"] = resource["kind"], ["etag"] = etag(), ["id"] = resource["id"] };
            foreach (string p in (part ?? "").Split(',').Select(p => p.Trim()))
                if (p.Length > 0 && p != "id" && !p.StartsWith("_", StringComparison.Ordinal) && resource[p] != null)
                    result[p] = resource[p].DeepClone();
            return result;
        }

        private static Response page(Request r, string kind, List<JObject> items)
        {
            int max, offset;
            if (!int.TryParse(r.Param("maxResults"), NumberStyles.Integer, CultureInfo.InvariantCulture, out max))
                max = 5;
            if (max < 0 || max > 50)
                return apiError(400, "invalidValue", "Invalid value for maxResults", "youtube.parameter");
            // The page token here is the decimal offset of the next item, and a token that is not
            // a number starts again at 0. The real API's page tokens are opaque strings that only
            // come back in nextPageToken, so a client must not build them itself.
            if (!int.TryParse(r.Param("pageToken"), NumberStyles.Integer, CultureInfo.InvariantCulture, out offset) || offset < 0)
                offset = 0;
            var json = new JObject
            {
                ["kind"] = kind,
                ["etag"] = etag(),
                ["pageInfo"] = new JObject { ["totalResults"] = items.Count, ["resultsPerPage"] = max },
                ["items"] = new JArray(items.Skip(offset).Take(max)),
            };
            if (offset + max < items.Count)
                json["nextPageToken"] = (offset + max).ToString(CultureInfo.InvariantCulture);
            return Response.Json(200, json);
        }

        private static string[] idsOf(Request r)
        {
            string id = r.Param("id");
            return string.IsNullOrEmpty(id) ? null : id.Split(',').Select(s => s.Trim()).ToArray();
        }

        private static string uploadsPlaylist(GoogleAccount a) => "UU" + a.ChannelId.Substring(2);

        private static JObject thumbnails(string baseUrl) => new JObject
        {
            ["default"] = new JObject { ["url"] = baseUrl + "/default.jpg", ["width"] = 120, ["height"] = 90 },
            ["medium"] = new JObject { ["url"] = baseUrl + "/mqdefault.jpg", ["width"] = 320, ["height"] = 180 },
            ["high"] = new JObject { ["url"] = baseUrl + "/hqdefault.jpg", ["width"] = 480, ["height"] = 360 },
        };

        private static string now() => DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);

        /// <summary>
        /// Every answer gets a new random etag, so two reads of an unchanged resource never match.
        /// The real API keeps a resource's etag the same for as long as the resource is unchanged.
        /// </summary>
        private static string etag() => newId(27);

        private static readonly Random random = new Random();

        private static string newId(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";
            lock (random)
                return new string(Enumerable.Range(0, length).Select(i => chars[random.Next(chars.Length)]).ToArray());
        }

        #endregion
    }
}
