// Part of the web stand-in (stubs/WebStandIn): Dailymotion's sign-in and API (api.dailymotion.com),
// worked out from the stand-in's own accounts, videos, categories and games:
//  - oauth/authorize (grants at once), oauth/token (authorization_code, refresh_token) and logout
//    (revokes the token it is called with). The stand-in holds no client secret, so a token request
//    is granted only when it comes through the product's service API proxy (ProductServiceApiProxy,
//    header X-Service-Api-Proxy: dailymotion), which adds the secret; one sent straight from the
//    application is answered with an invalid_client error in the reply's body;
//  - the API's call envelope: POST / with {"call": "METHOD /path", "args": {...}} answered
//    {"result": ...} or {"error": {"code", "message", "type"}} with the error's HTTP status as code.
//    Calls: GET user/me; GET me/videos (filters=all-live: the live videos) and POST me/videos (a new
//    video); GET, POST (update, live_launch_ad_break) and DELETE video/{id}; GET videos (public
//    videos, for their ingests); GET channels (the categories); GET games (search). Lists take
//    limit and page and answer {page, limit, total, has_more, list}; objects carry the fields asked
//    for ("fields", comma separated).
// A live video is on air once its stream is started on the stand-in (what the encoder's push to
// the ingest would do): POST http://127.0.0.1:PORT/dailymotion/live?video=ID&audience=N starts it or
// sets its audience, DELETE ends it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace WebStandIn.Services
{
    public sealed class DailyMotion : IService
    {
        private const string Service = "dailymotion";
        private const string Host = "api.dailymotion.com";
        private const int MaxLimit = 100;

        public void Register(Router router)
        {
            router.Map(Host, "GET", "/oauth/authorize", r => r.StandIn.SignIn.Authorize(r, Service, r.StandIn.State<DailyMotionState>().SignedInUserId));
            // As a web server that merges repeated slashes: the token URL that goes through the proxy is
            // built as the base address (with its '/') + "/oauth/token".
            router.Map(Host, "POST", new Regex("^/+oauth/token$"), Token);
            router.Map(Host, "GET", "/logout", Logout);
            router.Map(Host, "POST", "/", Call);
            router.Map(Host, "/", r => error(404, "not_found", "No such path: " + r.Path));

            router.Map("127.0.0.1", "POST", "/dailymotion/live", r => SetLive(r, true));
            router.Map("127.0.0.1", "DELETE", "/dailymotion/live", r => SetLive(r, false));
        }

        public sealed class DmAccount
        {
            public string Id;
            public string Username;
            public string Status = "active";
            public string Type = "ugc";
            public bool CanCreateLive = true;
            public bool Partner;
        }

        public sealed class DmVideo
        {
            public string Id;
            public string Owner;
            public string Title = "";
            public List<string> Tags = new List<string>();
            public string Channel;
            public string Mode = "vod";
            public bool Private;
            public bool Published;
            public bool AutoRecord;
            public long CreatedTime;
            public string StreamKey;
            public string Game;
            public bool OnAir;
            public int Audience;
            public int ViewsTotal;
            public long? AdBreakEnd;
            public string AccessError;
        }

        public sealed class DmGame
        {
            public string Id;
            public string Title;
        }

        /// <summary>The stand-in's Dailymotion: accounts, videos, categories and games.</summary>
        public sealed class DailyMotionState
        {
            public readonly object Sync = new object();

            /// <summary>The account that the sign-in page signs in.</summary>
            public string SignedInUserId = "x1001";

            /// <summary>How long the access tokens that it issues last.</summary>
            public int TokenLifetimeSeconds = 3600;

            /// <summary>
            /// Where a live video is published: the ingest servers by name. "{self}" stands for the
            /// stand-in's own address, the one ingest that answers a connection (nothing is streamed),
            /// so that the pings of the automatic server choice find it.
            /// </summary>
            public readonly Dictionary<string, string> Ingests = new Dictionary<string, string>
            {
                { "Paris", "rtmp://{self}/publish-dm" },
                { "New York", "rtmp://publish-us.dailymotion.example/publish-dm" },
                { "Singapore", "rtmp://publish-ap.dailymotion.example/publish-dm" },
            };

            public readonly List<DmAccount> Accounts = new List<DmAccount>
            {
                new DmAccount { Id = "x1001", Username = "standin_streamer" },
                new DmAccount { Id = "x1002", Username = "other_streamer", Partner = true },
            };

            public readonly List<DmVideo> Videos = new List<DmVideo>();

            /// <summary>The categories (Dailymotion's "channels"): id to name.</summary>
            public readonly Dictionary<string, string> Categories = new Dictionary<string, string>
            {
                { "videogames", "Gaming" },
                { "music", "Music" },
                { "news", "News" },
                { "sport", "Sports" },
                { "tech", "Tech" },
            };

            public readonly List<DmGame> Games = new List<DmGame>
            {
                new DmGame { Id = "g101", Title = "Minecraft" },
                new DmGame { Id = "g102", Title = "Minesweeper" },
                new DmGame { Id = "g103", Title = "Fortnite" },
                new DmGame { Id = "g104", Title = "Chess" },
            };

            private int nextVideo = 0x7a1000;

            public DmAccount Account(string id) => Accounts.FirstOrDefault(a => a.Id == id);

            public DmVideo Video(string id) => Videos.FirstOrDefault(v => v.Id == id);

            public DmVideo AddVideo(string owner)
            {
                var video = new DmVideo
                {
                    Id = "x" + (nextVideo++).ToString("x", CultureInfo.InvariantCulture),
                    Owner = owner,
                    CreatedTime = unixNow(),
                    StreamKey = Tokens.NewToken("sk").Replace("_", ""),
                };
                Videos.Add(video);
                return video;
            }
        }

        #region Sign-in

        private static Response Token(Request r)
        {
            string clientId = r.Param("client_id");
            if (string.IsNullOrEmpty(clientId))
                return oauthError(400, "invalid_request", "client_id is required");
            if (r.Header("X-Service-Api-Proxy") != Service)
                return Response.Json(200, new JObject { ["error"] = "invalid_client", ["error_description"] = "The client secret is only accepted from the application's server" });

            var state = r.StandIn.State<DailyMotionState>();
            TokenGrant grant;
            string grantType = r.Param("grant_type");
            if (grantType == "authorization_code")
            {
                AuthCode code = r.StandIn.SignIn.Redeem(Service, r.Param("code"), clientId, r.Param("redirect_uri"), null);
                if (code == null)
                    return oauthError(400, "invalid_grant", "The authorization code is invalid or expired");
                grant = r.StandIn.Tokens.Issue(Service, clientId, code.Subject, code.Scope ?? r.Param("scope"), state.TokenLifetimeSeconds);
            }
            else if (grantType == "refresh_token")
            {
                grant = r.StandIn.Tokens.Refresh(Service, r.Param("refresh_token"), clientId, state.TokenLifetimeSeconds);
                if (grant == null)
                    return oauthError(400, "invalid_grant", "The refresh token is invalid or revoked");
            }
            else
                return oauthError(400, "unsupported_grant_type", "grant_type must be authorization_code or refresh_token");

            return Response.Json(200, new JObject
            {
                ["access_token"] = grant.AccessToken,
                ["expires_in"] = grant.ExpiresIn,
                ["refresh_token"] = grant.RefreshToken,
                ["scope"] = grant.Scope ?? "",
                ["uid"] = grant.Subject,
            });
        }

        private static Response Logout(Request r)
        {
            if (!r.StandIn.Tokens.Revoke(Service, r.BearerToken))
                return error(401, "invalid_token", "The access token is invalid or has expired");
            return Response.Json(200, new JObject());
        }

        #endregion

        #region The call envelope

        private sealed class CallContext
        {
            public Request Request;
            public DailyMotionState State;
            public TokenGrant Grant;
            public JObject Args;

            public string Arg(string name)
            {
                JToken value = Args[name];
                return value == null || value.Type == JTokenType.Null ? null : value.Type == JTokenType.Boolean ? ((bool)value ? "1" : "0") : value.ToString();
            }
        }

        private static Response Call(Request r)
        {
            if (r.Path != "/")
                return error(404, "not_found", "No such path: " + r.Path);
            var body = r.Json() as JObject;
            string call = body == null ? null : (string)body["call"];
            string[] parts = call == null ? new string[0] : call.Split(new[] { ' ' }, 2);
            if (parts.Length != 2 || !parts[1].StartsWith("/", StringComparison.Ordinal))
                return error(400, "invalid_parameter", "The request must be {\"call\": \"METHOD /path\", \"args\": {...}}");
            JToken args = body["args"];
            if (args != null && args.Type != JTokenType.Null && args.Type != JTokenType.Object)
                return error(400, "invalid_parameter", "args must be an object");

            var c = new CallContext
            {
                Request = r,
                State = r.StandIn.State<DailyMotionState>(),
                Args = args as JObject ?? new JObject(),
            };
            if (r.BearerToken != null)
            {
                c.Grant = r.StandIn.Tokens.Find(Service, r.BearerToken);
                if (c.Grant == null)
                    return error(401, "invalid_token", "The access token is invalid or has expired");
            }

            string method = parts[0].ToUpperInvariant();
            string[] path = parts[1].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            lock (c.State.Sync)
            {
                if (path.Length == 2 && path[0] == "user" && path[1] == "me" && method == "GET")
                    return Me(c);
                if (path.Length == 2 && path[0] == "me" && path[1] == "videos")
                    return method == "GET" ? MyVideos(c) : method == "POST" ? CreateVideo(c) : notAllowed(call);
                if (path.Length == 2 && path[0] == "video")
                {
                    if (method == "GET")
                        return ReadVideo(c, path[1]);
                    if (method == "POST")
                        return UpdateVideo(c, path[1]);
                    if (method == "DELETE")
                        return DeleteVideo(c, path[1]);
                    return notAllowed(call);
                }
                if (path.Length == 1 && path[0] == "videos" && method == "GET")
                    return PublicVideos(c);
                if (path.Length == 1 && path[0] == "channels" && method == "GET")
                    return Categories(c);
                if (path.Length == 1 && path[0] == "games" && method == "GET")
                    return Games(c);
            }
            return error(405, "method_not_allowed", "The method " + call + " does not exist");
        }

        private static Response Me(CallContext c)
        {
            Response denied = signedIn(c, "userinfo");
            if (denied != null)
                return denied;
            DmAccount a = c.State.Account(c.Grant.Subject);
            var user = new JObject
            {
                ["can_create_live"] = a.CanCreateLive,
                ["id"] = a.Id,
                ["limits"] = new JObject(),
                ["screenname"] = a.Username,
                ["status"] = a.Status,
                ["type"] = a.Type,
                ["username"] = a.Username,
                ["partner"] = a.Partner,
            };
            return fields(c, user, "id,screenname,username");
        }

        private static Response MyVideos(CallContext c)
        {
            Response denied = signedIn(c, null);
            if (denied != null)
                return denied;
            IEnumerable<DmVideo> videos = c.State.Videos.Where(v => v.Owner == c.Grant.Subject);
            string filters = c.Arg("filters") ?? "";
            foreach (string filter in filters.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (filter == "all-live" || filter == "live")
                    videos = videos.Where(v => v.Mode == "live");
                else if (filter == "live-on")
                    videos = videos.Where(v => v.Mode == "live" && v.OnAir);
                else
                    return error(400, "invalid_parameter", "filters: unknown filter " + filter);
            }
            return list(c, videos.OrderByDescending(v => v.CreatedTime).Select(v => videoJson(c, v)));
        }

        private static Response CreateVideo(CallContext c)
        {
            Response denied = signedIn(c, "manage_videos");
            if (denied != null)
                return denied;
            DmAccount owner = c.State.Account(c.Grant.Subject);
            if (c.Arg("mode") == "live" && !owner.CanCreateLive)
                return error(403, "access_forbidden", "mode: this account may not create live videos");
            var video = new DmVideo { Owner = owner.Id };
            Response invalid = apply(c, video, true);
            if (invalid != null)
                return invalid;
            DmVideo added = c.State.AddVideo(owner.Id);
            apply(c, added, true);
            return fields(c, videoJson(c, added), "id,title,channel,owner");
        }

        private static Response ReadVideo(CallContext c, string id)
        {
            DmVideo video = c.State.Video(id);
            bool own = video != null && c.Grant != null && video.Owner == c.Grant.Subject;
            if (video == null || (video.Private && !own))
                return error(404, "not_found", "Can not find the object " + id);
            return fields(c, videoJson(c, video), "id,title,channel,owner");
        }

        private static Response UpdateVideo(CallContext c, string id)
        {
            Response denied = signedIn(c, "manage_videos");
            if (denied != null)
                return denied;
            DmVideo video = c.State.Video(id);
            if (video == null)
                return error(404, "not_found", "Can not find the object " + id);
            if (video.Owner != c.Grant.Subject)
                return error(403, "access_forbidden", "You are not the owner of the video " + id);

            var check = new DmVideo { Owner = video.Owner, Title = video.Title, Mode = video.Mode };
            Response invalid = apply(c, check, false);
            if (invalid != null)
                return invalid;
            apply(c, video, false);

            // The game: the id of one of the games.
            string game = c.Arg("id");
            if (game != null && game != video.Id)
            {
                if (!c.State.Games.Any(g => g.Id == game))
                    return error(400, "invalid_parameter", "id: no game " + game);
                video.Game = game;
            }

            string adBreak = c.Arg("live_launch_ad_break");
            if (adBreak != null)
            {
                int count;
                if (!int.TryParse(adBreak, NumberStyles.Integer, CultureInfo.InvariantCulture, out count) || count < 1 || count > 10)
                    return error(400, "invalid_parameter", "live_launch_ad_break: a count from 1 to 10");
                DmAccount owner = c.State.Account(video.Owner);
                video.AccessError = null;
                if (!owner.Partner)
                    video.AccessError = "Ad breaks are for partners only";
                else if (video.Mode != "live" || !video.OnAir)
                    video.AccessError = "The video is not on air";
                else if (video.AdBreakEnd.HasValue && video.AdBreakEnd.Value > unixNow())
                    video.AccessError = "An ad break is running";
                else
                    video.AdBreakEnd = unixNow() + 30 * count;
                if (video.AccessError != null)
                    video.AdBreakEnd = null;
            }
            return fields(c, videoJson(c, video), "id,title,channel,owner");
        }

        private static Response DeleteVideo(CallContext c, string id)
        {
            Response denied = signedIn(c, "manage_videos");
            if (denied != null)
                return denied;
            DmVideo video = c.State.Video(id);
            if (video == null)
                return error(404, "not_found", "Can not find the object " + id);
            if (video.Owner != c.Grant.Subject)
                return error(403, "access_forbidden", "You are not the owner of the video " + id);
            c.State.Videos.Remove(video);
            return result(new JObject { ["id"] = id });
        }

        /// <summary>The public videos (and, with a token, the caller's own private ones).</summary>
        private static Response PublicVideos(CallContext c)
        {
            IEnumerable<DmVideo> videos = c.State.Videos.Where(v => (!v.Private && v.Published) || (c.Grant != null && v.Owner == c.Grant.Subject));
            return list(c, videos.OrderByDescending(v => v.CreatedTime).Select(v => videoJson(c, v)), "id,title,channel,owner");
        }

        private static Response Categories(CallContext c)
        {
            return list(c, c.State.Categories.Select(kv => (JObject)new JObject { ["id"] = kv.Key, ["name"] = kv.Value, ["description"] = kv.Value }), null);
        }

        private static Response Games(CallContext c)
        {
            string search = c.Arg("search");
            IEnumerable<DmGame> games = c.State.Games;
            if (!string.IsNullOrWhiteSpace(search))
                games = games.Where(g => g.Title.IndexOf(search.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
            return list(c, games.Select(g => new JObject
            {
                ["id"] = g.Id,
                ["title"] = g.Title,
                ["audience"] = c.State.Videos.Where(v => v.Game == g.Id && v.OnAir).Sum(v => v.Audience),
            }), "id,title");
        }

        #endregion

        #region Videos

        /// <summary>
        /// Sets the writable fields given in the call's args on video (null values are left out);
        /// an error answer when one is invalid.
        /// </summary>
        private static Response apply(CallContext c, DmVideo video, bool creating)
        {
            string title = c.Arg("title");
            if (title != null || creating)
            {
                if (string.IsNullOrWhiteSpace(title))
                    return error(400, "invalid_parameter", "title: the title can not be empty");
                video.Title = title;
            }
            JToken tags = c.Args["tags"];
            if (tags != null && tags.Type == JTokenType.Array)
                video.Tags = tags.Select(t => t.ToString()).ToList();
            else if (tags != null && tags.Type != JTokenType.Null)
                video.Tags = tags.ToString().Split(',').Select(t => t.Trim()).Where(t => t.Length > 0).ToList();
            string channel = c.Arg("channel");
            if (channel != null)
            {
                if (!c.State.Categories.ContainsKey(channel))
                    return error(400, "invalid_parameter", "channel: no such channel " + channel);
                video.Channel = channel;
            }
            else if (creating)
                video.Channel = "videogames";
            string mode = c.Arg("mode");
            if (mode != null)
            {
                if (mode != "live" && mode != "vod")
                    return error(400, "invalid_parameter", "mode: live or vod");
                if (video.Mode == "live" && mode != "live" && !creating)
                    return error(400, "invalid_parameter", "mode: a live video stays live");
                video.Mode = mode;
            }
            bool flag;
            if (boolArg(c, "private", out flag))
                video.Private = flag;
            if (boolArg(c, "published", out flag))
                video.Published = flag;
            if (boolArg(c, "auto_record", out flag))
                video.AutoRecord = flag;
            return null;
        }

        private static bool boolArg(CallContext c, string name, out bool value)
        {
            string text = c.Arg(name);
            value = text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
            return text != null;
        }

        /// <summary>All of a video's fields; the owner alone sees how to publish to it.</summary>
        private static JObject videoJson(CallContext c, DmVideo v)
        {
            bool own = c.Grant != null && c.Grant.Subject == v.Owner;
            bool live = v.Mode == "live";
            string self = "127.0.0.1:" + c.Request.StandIn.Port.ToString(CultureInfo.InvariantCulture);
            string publish = own && live ? c.State.Ingests.Values.First().Replace("{self}", self) + "/" + v.Id + "?auth=" + v.StreamKey : null;
            JObject ingests = null;
            if (live)
            {
                ingests = new JObject();
                foreach (var kv in c.State.Ingests)
                    ingests[kv.Key] = kv.Value.Replace("{self}", self);
            }
            DmAccount owner = c.State.Account(v.Owner);
            return new JObject
            {
                ["access_error"] = v.AccessError == null ? null : new JObject { ["code"] = "403", ["message"] = v.AccessError },
                ["audience"] = v.OnAir ? v.Audience : 0,
                ["channel"] = v.Channel,
                ["created_time"] = v.CreatedTime,
                ["game"] = v.Game,
                ["id"] = v.Id,
                ["live_ad_break_end_time"] = v.AdBreakEnd,
                ["live_auto_record"] = v.AutoRecord,
                ["live_ingests"] = ingests,
                ["live_publish_url"] = publish,
                ["mode"] = v.Mode,
                ["onair"] = v.OnAir,
                ["owner"] = v.Owner,
                ["partner"] = owner != null && owner.Partner,
                ["private"] = v.Private,
                ["published"] = v.Published,
                ["status"] = v.Published ? "published" : "ready",
                ["tags"] = new JArray(v.Tags),
                ["title"] = v.Title,
                ["url"] = "https://www.dailymotion.com/video/" + v.Id,
                ["views_total"] = v.ViewsTotal,
            };
        }

        #endregion

        /// <summary>Starts (or, with live false, ends) a live video's stream; audience sets its viewers.</summary>
        private static Response SetLive(Request r, bool live)
        {
            var state = r.StandIn.State<DailyMotionState>();
            int audience = 0;
            if (r.Param("audience") != null && (!int.TryParse(r.Param("audience"), NumberStyles.Integer, CultureInfo.InvariantCulture, out audience) || audience < 0))
                return Response.Error(400, "invalid_request", "audience must be a count");
            lock (state.Sync)
            {
                DmVideo video = state.Video(r.Param("video") ?? "");
                if (video == null || video.Mode != "live")
                    return Response.Error(404, "not_found", "No live video " + r.Param("video"));
                if (live && !video.OnAir)
                    video.ViewsTotal += audience;
                video.OnAir = live;
                video.Audience = live ? audience : 0;
                return Response.Json(200, new JObject { ["video"] = video.Id, ["onair"] = live, ["audience"] = video.Audience });
            }
        }

        #region Answers

        private static Response signedIn(CallContext c, string scope)
        {
            if (c.Grant == null)
                return error(401, "invalid_token", "This call needs an access token");
            if (c.State.Account(c.Grant.Subject) == null)
                return error(404, "not_found", "Can not find the user " + c.Grant.Subject);
            if (scope != null && !(c.Grant.Scope ?? "").Split(new[] { ' ', '+', ',' }, StringSplitOptions.RemoveEmptyEntries).Contains(scope))
                return error(403, "access_forbidden", "Your token lacks the scope " + scope);
            return null;
        }

        /// <summary>The fields asked for (all known ones by name; else the defaults).</summary>
        private static Response fields(CallContext c, JObject full, string defaults)
        {
            JObject picked;
            Response invalid = pick(c, full, defaults, out picked);
            return invalid ?? result(picked);
        }

        private static Response pick(CallContext c, JObject full, string defaults, out JObject picked)
        {
            picked = full;
            string asked = c.Arg("fields") ?? defaults;
            if (asked == null)
                return null;
            picked = new JObject();
            foreach (string name in asked.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Trim()))
            {
                JToken value;
                if (!full.TryGetValue(name, out value))
                    return error(400, "invalid_parameter", "fields: unknown field " + name);
                picked[name] = value;
            }
            return null;
        }

        private static Response list(CallContext c, IEnumerable<JObject> items, string defaults = "id,title,channel,owner")
        {
            int limit = 10, page = 1;
            string l = c.Arg("limit"), p = c.Arg("page");
            if (l != null && (!int.TryParse(l, NumberStyles.Integer, CultureInfo.InvariantCulture, out limit) || limit < 1 || limit > MaxLimit))
                return error(400, "invalid_parameter", "limit: a number from 1 to " + MaxLimit);
            if (p != null && (!int.TryParse(p, NumberStyles.Integer, CultureInfo.InvariantCulture, out page) || page < 1))
                return error(400, "invalid_parameter", "page: a number from 1");
            List<JObject> all = items.ToList();
            var list = new JArray();
            foreach (JObject item in all.Skip((page - 1) * limit).Take(limit))
            {
                JObject picked;
                Response invalid = pick(c, item, defaults, out picked);
                if (invalid != null)
                    return invalid;
                list.Add(picked);
            }
            return result(new JObject
            {
                ["page"] = page,
                ["limit"] = limit,
                ["total"] = all.Count,
                ["has_more"] = page * limit < all.Count,
                ["list"] = list,
            });
        }

        private static Response notAllowed(string call) => error(405, "method_not_allowed", "The method " + call + " does not exist");

        private static Response result(JToken value) => Response.Json(200, new JObject { ["result"] = value });

        /// <summary>The API's error shape; its code is the HTTP status.</summary>
        private static Response error(int status, string type, string message) =>
            Response.Json(status, new JObject { ["error"] = new JObject { ["code"] = status, ["message"] = message, ["type"] = type } });

        private static Response oauthError(int status, string error, string description) =>
            Response.Json(status, new JObject { ["error"] = error, ["error_description"] = description });

        private static long unixNow() => (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

        #endregion
    }
}
