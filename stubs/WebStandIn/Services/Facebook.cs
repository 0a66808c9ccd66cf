// Part of the web stand-in (stubs/WebStandIn): Facebook's sign-in dialog (www.facebook.com
// /vX.Y/dialog/oauth) and the Graph API (graph.facebook.com/vX.Y) that Facebook Live calls: the code
// for token exchange, reads of "me" and of any object by id with the nested fields syntax
// (fields=id,name,accounts{id,name,access_token,events{id,name}},permissions), the edges accounts,
// groups, events, permissions, friends and live_videos (paged: data with paging.next), live videos
// created, updated (also ended and their ad breaks), read and deleted, and search (adgeolocation,
// adinterest, place, game). Answers come from the stand-in's own users, pages, groups, events and
// live videos; the dialog grants the scopes asked for, which the user's permissions keep. A live
// video's viewers are what the encoder's audience would make them: POST
// http://127.0.0.1:PORT/facebook/live?id=N&viewers=M sets them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json.Linq;

namespace WebStandIn.Services
{
    public sealed class Facebook : IService
    {
        private const string Service = "facebook";
        private const string Graph = "graph.facebook.com";

        public void Register(Router router)
        {
            router.Map("www.facebook.com", "GET", new Regex("^/v[0-9.]+/dialog/oauth$"),
                r => r.StandIn.SignIn.Authorize(r, Service, r.StandIn.State<FacebookState>().SignedInUserId));
            router.Map(Graph, "GET", new Regex("^/v[0-9.]+/oauth/access_token$"), AccessToken);
            router.Map(Graph, "GET", new Regex("^/v[0-9.]+/search$"), Search);
            router.Map(Graph, null, new Regex("^/v[0-9.]+/[^/]+(/[^/]+)?$"), Node);
            router.Map(Graph, "/", r => graphError(400, "OAuthException", 2500, "Unknown path components: " + r.Path));
            router.Map("127.0.0.1", "POST", "/facebook/live", SetViewers);
        }

        #region state

        public sealed class FbObject
        {
            public string Id;
            public string Name;
            /// <summary>user, page, group, event, place, interest or game.</summary>
            public string Kind;
        }

        public sealed class FbUser
        {
            public string Id;
            public string Name;
            public decimal Timezone;
            public readonly HashSet<string> Permissions = new HashSet<string> { "public_profile" };
            public readonly List<string> PageIds = new List<string>();
            public readonly List<string> GroupIds = new List<string>();
            public readonly List<string> EventIds = new List<string>();
            public int FriendCount;
        }

        public sealed class FbEvent
        {
            public string Id;
            public string Name;
            /// <summary>The page that holds it, else null (a user's or a group's event).</summary>
            public string PageId;
            public string GroupId;
        }

        public sealed class FbLiveVideo
        {
            public string Id;
            /// <summary>Where it is posted: a user's timeline, a page, a group or an event.</summary>
            public string TargetId;
            public string Title = "";
            public string Description = "";
            public string Status;
            public string StreamKey;
            public DateTime CreatedAt;
            public DateTime? PlannedStart;
            public bool IsManualMode;
            public int LiveViews;
            public string Privacy;
            public List<string> ContentTags = new List<string>();
            public string PlaceId;
            public bool AdBreakIntent;
            public DateTime? LastAdBreak;
            public readonly List<string> AdBreakOffsets = new List<string>();
        }

        /// <summary>A page's ad break settings (the page's onboarding and its limits).</summary>
        public sealed class FbAdBreakConfig
        {
            public bool IsEligibleToOnboard = true;
            public bool IsEnabled = true;
            public int ViewerCountThreshold = 0;
            public int FirstBreakEligibleSecs = 0;
            public int TimeBetweenAdBreaksSecs = 300;
            public int PreparingDurationMs = 4000;
            public int DefaultAdBreakDurationMs = 15000;
            public int FailureReasonPollingIntervalMs = 5000;
        }

        /// <summary>The stand-in's Facebook: its users with their pages, groups and events, and live videos.</summary>
        public sealed class FacebookState
        {
            public readonly object Sync = new object();

            /// <summary>The user that the sign-in dialog signs in.</summary>
            public string SignedInUserId = "10001";

            public int TokenLifetimeSeconds = 5184000;

            /// <summary>The page size of the edges (small, so that their paging shows).</summary>
            public int EdgeLimit = 2;

            /// <summary>How long a live video may run, in seconds.</summary>
            public int LiveVideoTimeLimitSeconds = 8 * 3600;

            public readonly Dictionary<string, FbObject> Objects = new Dictionary<string, FbObject>();
            public readonly Dictionary<string, FbUser> Users = new Dictionary<string, FbUser>();
            public readonly Dictionary<string, FbEvent> Events = new Dictionary<string, FbEvent>();
            public readonly Dictionary<string, List<string>> PageEvents = new Dictionary<string, List<string>>();
            public readonly Dictionary<string, FbLiveVideo> LiveVideos = new Dictionary<string, FbLiveVideo>();
            public readonly Dictionary<string, FbAdBreakConfig> AdBreakConfigs = new Dictionary<string, FbAdBreakConfig>();
            /// <summary>Page tokens handed out, by page id.</summary>
            public readonly Dictionary<string, string> PageTokens = new Dictionary<string, string>();
            /// <summary>Country code and name, for the adgeolocation search.</summary>
            public readonly List<KeyValuePair<string, string>> Countries = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("DE", "Germany"),
                new KeyValuePair<string, string>("FR", "France"),
                new KeyValuePair<string, string>("GB", "United Kingdom"),
                new KeyValuePair<string, string>("JP", "Japan"),
                new KeyValuePair<string, string>("PH", "Philippines"),
                new KeyValuePair<string, string>("US", "United States"),
            };
            private long nextId = 900000000;

            public FacebookState()
            {
                var user = AddUser("10001", "Stand-in Streamer", 1);
                user.FriendCount = 120;
                foreach (var p in new[] { "2001|Stand-in Gaming Page", "2002|Stand-in Music Page", "2003|Stand-in News Page" })
                {
                    var page = Add(p.Split('|')[0], p.Split('|')[1], "page");
                    user.PageIds.Add(page.Id);
                    PageEvents[page.Id] = new List<string>();
                }
                foreach (var g in new[] { "3001|Speedrunners", "3002|Chess Club", "3003|Retro Games" })
                    user.GroupIds.Add(Add(g.Split('|')[0], g.Split('|')[1], "group").Id);
                AddEvent("4001", "Saturday Stream Night", null, null, user);
                AddEvent("4002", "Chess Club Tournament", null, "3002", user);
                AddEvent("4003", "Retro Marathon", null, null, user);
                AddEvent("4101", "Gaming Page Launch", "2001", null, null);
                AddEvent("4102", "Gaming Page Q&A", "2001", null, null);
                AddEvent("4103", "Gaming Page Finals", "2001", null, null);
                AddUser("10002", "Other Streamer", -5);

                foreach (var p in new[] { "5001|Central Park", "5002|Stand-in Cafe", "5003|Central Station" })
                    Add(p.Split('|')[0], p.Split('|')[1], "place");
                foreach (var i in new[] { "6003940339466|Video games", "6014257998345|Live streaming", "6003107902433|Music", "6003020834693|Chess" })
                    Add(i.Split('|')[0], i.Split('|')[1], "interest");
                foreach (var g in new[] { "7001|Chess", "7002|Minecraft", "7003|Fortnite", "7004|Chess Variants" })
                    Add(g.Split('|')[0], g.Split('|')[1], "game");
            }

            public FbObject Add(string id, string name, string kind)
            {
                var o = new FbObject { Id = id, Name = name, Kind = kind };
                Objects[id] = o;
                return o;
            }

            public FbUser AddUser(string id, string name, decimal timezone)
            {
                Add(id, name, "user");
                return Users[id] = new FbUser { Id = id, Name = name, Timezone = timezone };
            }

            public FbEvent AddEvent(string id, string name, string pageId, string groupId, FbUser user)
            {
                Add(id, name, "event");
                var e = Events[id] = new FbEvent { Id = id, Name = name, PageId = pageId, GroupId = groupId };
                if (pageId != null)
                    PageEvents[pageId].Add(id);
                if (user != null)
                    user.EventIds.Add(id);
                return e;
            }

            public FbObject Find(string id)
            {
                FbObject o;
                return id != null && Objects.TryGetValue(id, out o) ? o : null;
            }

            public string NewId() => (++nextId).ToString(CultureInfo.InvariantCulture);

            public FbAdBreakConfig AdBreakConfig(string pageId)
            {
                FbAdBreakConfig c;
                if (!AdBreakConfigs.TryGetValue(pageId, out c))
                    AdBreakConfigs[pageId] = c = new FbAdBreakConfig();
                return c;
            }

            /// <summary>The user who may post to the target (its own timeline, a page it runs, a group of its, an event).</summary>
            public FbUser OwnerOf(string targetId) => Users.Values.FirstOrDefault(u => u.Id == targetId || u.PageIds.Contains(targetId) || u.GroupIds.Contains(targetId) || u.EventIds.Contains(targetId));
        }

        #endregion

        #region sign-in

        private static Response AccessToken(Request r)
        {
            string clientId = r.Param("client_id");
            // Any non-empty client_secret passes here, since it is never compared with anything,
            // whereas Graph rejects a code exchange whose client_secret does not match the app's
            // secret.
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(r.Param("client_secret")))
                return graphError(400, "OAuthException", 101, "Error validating application. Missing client_id or client_secret.");
            AuthCode code = r.StandIn.SignIn.Redeem(Service, r.Param("code"), clientId, r.Param("redirect_uri"), null);
            if (code == null)
                return graphError(400, "OAuthException", 100, "Invalid verification code format.");
            var state = r.StandIn.State<FacebookState>();
            lock (state.Sync)
            {
                // The dialog granted what it was asked: the user's permissions keep it.
                FbUser user;
                if (state.Users.TryGetValue(code.Subject, out user))
                    foreach (var scope in (code.Scope ?? "").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                        user.Permissions.Add(scope);
            }
            TokenGrant grant = r.StandIn.Tokens.Issue(Service, clientId, code.Subject, code.Scope, state.TokenLifetimeSeconds);
            return Response.Json(200, new JObject
            {
                ["access_token"] = grant.AccessToken,
                ["token_type"] = "bearer",
                ["expires_in"] = grant.ExpiresIn,
            });
        }

        /// <summary>The grant of the request's access_token, else the Graph's error answer.</summary>
        private static Response authorize(Request r, out TokenGrant grant)
        {
            grant = r.StandIn.Tokens.Find(Service, r.Param("access_token") ?? r.BearerToken);
            if (grant == null)
                return graphError(400, "OAuthException", 190, string.IsNullOrEmpty(r.Param("access_token"))
                    ? "An active access token must be used to query information about the current user."
                    : "Error validating access token: The session is invalid or has expired.");
            return null;
        }

        private static string pageToken(Request r, FacebookState state, TokenGrant userGrant, string pageId)
        {
            string token;
            if (!state.PageTokens.TryGetValue(pageId, out token) || r.StandIn.Tokens.Find(Service, token) == null)
                state.PageTokens[pageId] = token = r.StandIn.Tokens.Issue(Service, userGrant.ClientId, pageId, userGrant.Scope, state.TokenLifetimeSeconds).AccessToken;
            return token;
        }

        #endregion

        #region nodes and edges

        private static Response Node(Request r)
        {
            string[] segments = r.SegmentsAfter("/");
            string version = segments[0];
            string id = segments[1];
            string edge = segments.Length > 2 ? segments[2] : null;

            TokenGrant grant;
            Response denied = authorize(r, out grant);
            if (denied != null)
                return denied;
            var state = r.StandIn.State<FacebookState>();
            lock (state.Sync)
            {
                if (id == "me")
                    id = grant.Subject;
                if (edge == "live_videos" && r.Method == "POST")
                    return CreateLiveVideo(r, state, grant, id, version);
                if (edge == "permissions" && r.Method == "DELETE")
                {
                    if (id != grant.Subject)
                        return graphError(403, "OAuthException", 200, "(#200) You can only revoke your own permissions.");
                    FbUser who;
                    if (state.Users.TryGetValue(id, out who))
                        who.Permissions.RemoveWhere(p => p != "public_profile");
                    r.StandIn.Tokens.Revoke(Service, grant.AccessToken);
                    return Response.Json(200, new JObject { ["success"] = true });
                }
                if (edge == null && r.Method == "POST")
                    return UpdateObject(r, state, grant, id);
                if (edge == null && r.Method == "DELETE")
                    return DeleteObject(state, grant, id);
                if (r.Method != "GET")
                    return graphError(400, "GraphMethodException", 100, "Unsupported " + r.Method.ToLowerInvariant() + " request.");

                var ctx = new RenderContext { Request = r, State = state, Grant = grant, Version = version };
                if (edge != null)
                {
                    JObject page = ctx.Edge(id, edge, ParseFields(r.Param("fields")), r);
                    return page == null ? unsupported(id) : Response.Json(200, page);
                }
                JObject node = ctx.Node(id, ParseFields(r.Param("fields")));
                return node == null ? unsupported(id) : Response.Json(200, node);
            }
        }

        private static Response unsupported(string id)
        {
            return graphError(400, "GraphMethodException", 100, string.Format(CultureInfo.InvariantCulture,
                "Unsupported get request. Object with ID '{0}' does not exist, cannot be loaded due to missing permissions, or does not support this operation.", id));
        }

        /// <summary>A field of the fields parameter, with its sub-fields (name{a,b}).</summary>
        public sealed class Field
        {
            public string Name;
            public List<Field> Children;
        }

        /// <summary>Parses "a,b{c,d{e}},f" into fields; null for an empty parameter.</summary>
        public static List<Field> ParseFields(string fields)
        {
            if (string.IsNullOrEmpty(fields))
                return null;
            int i = 0;
            return parseFields(fields, ref i);
        }

        private static List<Field> parseFields(string s, ref int i)
        {
            var list = new List<Field>();
            var name = new StringBuilder();
            Field current = null;
            for (; i < s.Length; i++)
            {
                char c = s[i];
                if (c == ',' || c == '}')
                {
                    if (name.Length > 0)
                        list.Add(new Field { Name = name.ToString().Trim() });
                    name.Clear();
                    current = null;
                    if (c == '}')
                        return list;
                }
                else if (c == '{')
                {
                    current = new Field { Name = name.ToString().Trim() };
                    name.Clear();
                    i++;
                    current.Children = parseFields(s, ref i);
                    list.Add(current);
                }
                else
                    name.Append(c);
            }
            if (name.Length > 0)
                list.Add(new Field { Name = name.ToString().Trim() });
            return list;
        }

        private sealed class RenderContext
        {
            public Request Request;
            public FacebookState State;
            public TokenGrant Grant;
            public string Version;

            private static readonly List<Field> IdAndName = ParseFields("id,name");

            /// <summary>The object with the fields asked for (id and name by default); null when unknown.</summary>
            public JObject Node(string id, List<Field> fields)
            {
                FbLiveVideo video;
                if (State.LiveVideos.TryGetValue(id, out video))
                    return LiveVideo(video, fields ?? ParseFields("id,status"));
                FbObject o = State.Find(id);
                if (o == null)
                    return null;
                var json = new JObject();
                foreach (Field f in fields ?? IdAndName)
                {
                    switch (f.Name)
                    {
                        case "id": json["id"] = o.Id; break;
                        case "name": json["name"] = o.Name; break;
                        case "timezone":
                            FbUser u;
                            if (State.Users.TryGetValue(o.Id, out u)) json["timezone"] = u.Timezone;
                            break;
                        case "access_token":
                            if (o.Kind == "page" && State.OwnerOf(o.Id)?.Id == Grant.Subject)
                                json["access_token"] = pageToken(Request, State, Grant, o.Id);
                            break;
                        case "is_page_owned":
                        case "parent_group":
                            FbEvent e;
                            if (State.Events.TryGetValue(o.Id, out e))
                            {
                                if (f.Name == "is_page_owned") json["is_page_owned"] = e.PageId != null;
                                else if (e.GroupId != null) json["parent_group"] = Node(e.GroupId, IdAndName);
                            }
                            break;
                        case "page":
                            if (o.Kind == "place") json["page"] = Node(o.Id, IdAndName);
                            break;
                        default:
                            JObject edge = Edge(o.Id, f.Name, f.Children, null);
                            if (edge != null)
                                json[f.Name] = edge;
                            break;
                    }
                }
                return json;
            }

            private List<string> edgeItems(string id, string edge)
            {
                FbUser user;
                State.Users.TryGetValue(id, out user);
                // Only the signed-in user reads its own edges.
                bool self = user != null && id == Grant.Subject;
                switch (edge)
                {
                    case "accounts": return self ? user.PageIds : null;
                    case "groups": return self ? user.GroupIds : null;
                    case "events":
                        if (self) return user.EventIds;
                        List<string> pageEvents;
                        return State.PageEvents.TryGetValue(id, out pageEvents) ? pageEvents : null;
                    case "live_videos":
                        return State.LiveVideos.Values.Where(v => v.TargetId == id && broadcastStatusMatches(v, Request.Param("broadcast_status")))
                            .OrderBy(v => v.CreatedAt).Select(v => v.Id).ToList();
                    default: return null;
                }
            }

            private static bool broadcastStatusMatches(FbLiveVideo v, string filter)
            {
                if (string.IsNullOrEmpty(filter))
                    return true;
                var wanted = filter.Trim('[', ']').Split(',').Select(s => s.Trim().Trim('\'', '"'));
                return wanted.Contains(v.Status);
            }

            /// <summary>One page of an edge (data, paging with next when more follow); null when the object has no such edge.</summary>
            public JObject Edge(string id, string edge, List<Field> fields, Request r)
            {
                if (edge == "permissions")
                {
                    FbUser u;
                    if (!State.Users.TryGetValue(id, out u) || id != Grant.Subject)
                        return null;
                    return new JObject { ["data"] = new JArray(u.Permissions.OrderBy(p => p).Select(p => new JObject { ["permission"] = p, ["status"] = "granted" })) };
                }
                if (edge == "friends")
                {
                    FbUser u;
                    if (!State.Users.TryGetValue(id, out u))
                        return null;
                    return new JObject { ["data"] = new JArray(), ["summary"] = new JObject { ["total_count"] = u.FriendCount } };
                }
                List<string> items = edgeItems(id, edge);
                if (items == null)
                    return null;
                int limit, offset = 0;
                if (r == null || !int.TryParse(r.Param("limit"), NumberStyles.Integer, CultureInfo.InvariantCulture, out limit) || limit <= 0)
                    limit = State.EdgeLimit;
                string after = r == null ? null : r.Param("after");
                if (!string.IsNullOrEmpty(after))
                    int.TryParse(Encoding.UTF8.GetString(Convert.FromBase64String(after)), NumberStyles.Integer, CultureInfo.InvariantCulture, out offset);
                var data = new JArray();
                foreach (string itemId in items.Skip(offset).Take(limit))
                    data.Add(Node(itemId, fields));
                var paging = new JObject
                {
                    ["cursors"] = new JObject
                    {
                        ["before"] = cursor(offset),
                        ["after"] = cursor(offset + Math.Max(0, data.Count - 1) + 1),
                    },
                };
                if (offset + limit < items.Count)
                {
                    var next = new StringBuilder();
                    next.AppendFormat(CultureInfo.InvariantCulture, "https://{0}/{1}/{2}/{3}?access_token={4}&limit={5}&after={6}",
                        Graph, Version, id, edge, Uri.EscapeDataString(Grant.AccessToken), limit, Uri.EscapeDataString(cursor(offset + limit)));
                    if (fields != null)
                        next.Append("&fields=").Append(Uri.EscapeDataString(string.Join(",", fields.Select(fieldText))));
                    paging["next"] = next.ToString();
                }
                return new JObject { ["data"] = data, ["paging"] = paging };
            }

            private static string cursor(int offset) => Convert.ToBase64String(Encoding.UTF8.GetBytes(offset.ToString(CultureInfo.InvariantCulture)));

            private static string fieldText(Field f) => f.Children == null ? f.Name : f.Name + "{" + string.Join(",", f.Children.Select(fieldText)) + "}";

            public JObject LiveVideo(FbLiveVideo v, List<Field> fields)
            {
                var json = new JObject();
                foreach (Field f in fields)
                {
                    switch (f.Name)
                    {
                        case "id": json["id"] = v.Id; break;
                        case "title": json["title"] = v.Title; break;
                        case "description": json["description"] = v.Description; break;
                        case "status": json["status"] = v.Status; break;
                        case "live_views": json["live_views"] = v.LiveViews; break;
                        case "is_manual_mode": json["is_manual_mode"] = v.IsManualMode; break;
                        case "seconds_left":
                            json["seconds_left"] = v.Status == "LIVE"
                                ? Math.Max(0, State.LiveVideoTimeLimitSeconds - (int)(DateTime.UtcNow - v.CreatedAt).TotalSeconds)
                                : State.LiveVideoTimeLimitSeconds;
                            break;
                        case "permalink_url": json["permalink_url"] = string.Format(CultureInfo.InvariantCulture, "/{0}/videos/{1}/", v.TargetId, v.Id); break;
                        case "stream_url": json["stream_url"] = streamUrl(v, false); break;
                        case "secure_stream_url": json["secure_stream_url"] = streamUrl(v, true); break;
                        case "creation_time": json["creation_time"] = graphTime(v.CreatedAt); break;
                        case "planned_start_time":
                            if (v.PlannedStart.HasValue) json["planned_start_time"] = graphTime(v.PlannedStart.Value);
                            break;
                        case "video":
                            var video = new JObject { ["id"] = v.Id };
                            if (v.PlaceId != null && State.Find(v.PlaceId) != null)
                                video["place"] = Node(v.PlaceId, IdAndName);
                            video["privacy"] = new JObject { ["value"] = v.Privacy ?? "EVERYONE" };
                            video["content_tags"] = new JArray(v.ContentTags);
                            json["video"] = video;
                            break;
                        case "ad_break_config":
                        case "ad_break_failure_reason":
                            var owner = State.Find(v.TargetId);
                            // Ad breaks are a page's: elsewhere (a timeline, a group, an event) they aren't enabled.
                            var c = owner != null && owner.Kind == "page" ? State.AdBreakConfig(v.TargetId) : new FbAdBreakConfig { IsEnabled = false };
                            if (f.Name == "ad_break_config")
                                json["ad_break_config"] = new JObject
                                {
                                    ["is_enabled"] = c.IsEnabled,
                                    ["is_eligible_to_onboard"] = c.IsEligibleToOnboard,
                                    ["onboarding_url"] = "https://www.facebook.com/creatorstudio/monetization",
                                    ["guide_url"] = "https://www.facebook.com/business/help/ad-breaks",
                                    ["viewer_count_threshold"] = c.ViewerCountThreshold,
                                    ["first_break_eligible_secs"] = c.FirstBreakEligibleSecs,
                                    ["time_between_ad_breaks_secs"] = c.TimeBetweenAdBreaksSecs,
                                    ["preparing_duration"] = c.PreparingDurationMs,
                                    ["default_ad_break_duration"] = c.DefaultAdBreakDurationMs,
                                    ["failure_reason_polling_interval"] = c.FailureReasonPollingIntervalMs,
                                };
                            else
                                json["ad_break_failure_reason"] = adBreakFailure(v, c);
                            break;
                    }
                }
                return json;
            }

            private static string adBreakFailure(FbLiveVideo v, FbAdBreakConfig c)
            {
                if (!c.IsEnabled)
                    return "NOT_ONBOARDED";
                if (v.LiveViews < c.ViewerCountThreshold)
                    return "HAS_NOT_REACHED_MIN_VIEWERS_FOR_AD_BREAK";
                if ((DateTime.UtcNow - v.CreatedAt).TotalSeconds < c.FirstBreakEligibleSecs)
                    return "NOT_ENOUGH_TIME_PAST_SINCE_BROADCAST_START";
                if (v.LastAdBreak.HasValue && (DateTime.UtcNow - v.LastAdBreak.Value).TotalSeconds < c.TimeBetweenAdBreaksSecs)
                    return "NOT_ENOUGH_TIME_BETWEEN_LAST_AD_BREAK";
                return "NONE";
            }
        }

        private static string streamUrl(FbLiveVideo v, bool secure)
        {
            return (secure ? "rtmps://live-api-s.facebook.com:443/rtmp/" : "rtmp://live-api-s.facebook.com:80/rtmp/") + v.StreamKey;
        }

        private static string graphTime(DateTime utc) => utc.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + "+0000";

        #endregion

        #region live videos

        /// <summary>
        /// Who may post a live video to the target with this token: the user to its own timeline
        /// (publish_video), to a group of its (publish_to_groups) or to its own event (user_events); a
        /// page (with its page token) to itself or to its event. Null when allowed, else the error.
        /// </summary>
        private static Response mayPost(FacebookState state, TokenGrant grant, string targetId)
        {
            FbObject target = state.Find(targetId);
            if (target == null)
                return unsupportedPost(targetId);
            FbUser user;
            state.Users.TryGetValue(grant.Subject, out user);
            switch (target.Kind)
            {
                case "user":
                    if (targetId != grant.Subject)
                        return graphError(403, "OAuthException", 200, "(#200) Permissions error");
                    return user.Permissions.Contains("publish_video") ? null
                        : graphError(403, "OAuthException", 200, "(#200) Requires publish_video permission to post a live video to the user's timeline.");
                case "page":
                    return grant.Subject == targetId ? null
                        : graphError(403, "OAuthException", 200, "(#200) Posting a live video to a page requires a page access token.");
                case "group":
                    if (user == null || !user.GroupIds.Contains(targetId))
                        return graphError(403, "OAuthException", 200, "(#200) The user is not a member of the group.");
                    return user.Permissions.Contains("publish_to_groups") ? null
                        : graphError(403, "OAuthException", 200, "(#200) Requires publish_to_groups permission to post a live video to the group.");
                case "event":
                    FbEvent e = state.Events[targetId];
                    if (e.PageId != null)
                        return grant.Subject == e.PageId ? null
                            : graphError(403, "OAuthException", 200, "(#200) Posting a live video to a page's event requires the page's access token.");
                    if (user == null || !user.EventIds.Contains(targetId))
                        return graphError(403, "OAuthException", 200, "(#200) Permissions error");
                    return user.Permissions.Contains("user_events") ? null
                        : graphError(403, "OAuthException", 200, "(#200) Requires user_events permission to post a live video to the event.");
                default:
                    return unsupportedPost(targetId);
            }
        }

        private static Response unsupportedPost(string id)
        {
            return graphError(400, "GraphMethodException", 100, string.Format(CultureInfo.InvariantCulture,
                "Unsupported post request. Object with ID '{0}' does not exist, cannot be loaded due to missing permissions, or does not support this operation.", id));
        }

        /// <summary>The request's parameters: the query's, then a JSON or form body's.</summary>
        private static Dictionary<string, string> parameters(Request r)
        {
            var values = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (string key in r.Query.AllKeys)
                if (key != null) values[key] = r.Query[key];
            foreach (string key in r.Form.AllKeys)
                if (key != null) values[key] = r.Form[key];
            var json = r.Json() as JObject;
            if (json != null)
                foreach (var p in json.Properties())
                    values[p.Name] = p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Newtonsoft.Json.Formatting.None);
            return values;
        }

        private static Response CreateLiveVideo(Request r, FacebookState state, TokenGrant grant, string targetId, string version)
        {
            Response denied = mayPost(state, grant, targetId);
            if (denied != null)
                return denied;
            var p = parameters(r);
            var v = new FbLiveVideo
            {
                Id = state.NewId(),
                TargetId = targetId,
                CreatedAt = DateTime.UtcNow,
                Status = "LIVE",
            };
            v.StreamKey = v.Id + "?s_sw=0&s_vt=api-s&a=" + Tokens.NewToken("sk").Substring(3, 16);
            string error = apply(state, v, p, true);
            if (error != null)
                return graphError(400, "OAuthException", 100, error);
            state.LiveVideos[v.Id] = v;
            return Response.Json(200, new JObject
            {
                ["id"] = v.Id,
                ["stream_url"] = streamUrl(v, false),
                ["secure_stream_url"] = streamUrl(v, true),
            });
        }

        /// <summary>Sets a live video's fields from the parameters; the error's text when one is invalid.</summary>
        private static string apply(FacebookState state, FbLiveVideo v, Dictionary<string, string> p, bool creating)
        {
            string value;
            if (p.TryGetValue("title", out value)) v.Title = value ?? "";
            if (p.TryGetValue("description", out value)) v.Description = value ?? "";
            if (p.TryGetValue("privacy", out value) && !string.IsNullOrEmpty(value))
            {
                try
                {
                    v.Privacy = (string)JObject.Parse(value)["value"] ?? v.Privacy;
                }
                catch (Newtonsoft.Json.JsonException)
                {
                    return "(#100) Param privacy must be a JSON object with a value";
                }
            }
            if (p.TryGetValue("content_tags", out value) && value != null)
                v.ContentTags = value.Trim('[', ']').Split(',').Select(t => t.Trim().Trim('"')).Where(t => t.Length > 0).ToList();
            if (p.TryGetValue("place", out value))
                v.PlaceId = string.IsNullOrEmpty(value) ? null : value;
            if (p.TryGetValue("is_manual_mode", out value))
                v.IsManualMode = value == "true";
            if (p.TryGetValue("event_params", out value) && !string.IsNullOrEmpty(value))
            {
                JObject eventParams;
                try
                {
                    eventParams = JObject.Parse(value);
                }
                catch (Newtonsoft.Json.JsonException)
                {
                    return "(#100) Param event_params must be a JSON object";
                }
                long start;
                JToken startToken = eventParams["start_time"];
                if (startToken != null && long.TryParse(startToken.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out start))
                    v.PlannedStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(start);
            }
            if (p.TryGetValue("status", out value) && !string.IsNullOrEmpty(value))
            {
                if (value == "LIVE_NOW")
                    v.Status = "LIVE";
                else if (value == "UNPUBLISHED" || value == "SCHEDULED_UNPUBLISHED")
                    v.Status = "UNPUBLISHED";
                else
                    return "(#100) Param status must be one of {LIVE_NOW, UNPUBLISHED, SCHEDULED_UNPUBLISHED}";
            }
            if (p.TryGetValue("end_live_video", out value) && value == "true")
            {
                if (v.Status != "LIVE")
                    return "(#100) The live video is not live.";
                v.Status = "VOD";
                v.LiveViews = 0;
            }
            if (p.TryGetValue("ad_break_intent", out value))
                v.AdBreakIntent = value == "true";
            if (p.TryGetValue("ad_break_time_offset", out value) && !creating)
            {
                var owner = state.Find(v.TargetId);
                if (owner == null || owner.Kind != "page")
                    return "(#100) Ad breaks are only available for live videos on pages.";
                v.AdBreakOffsets.Add(value);
                v.LastAdBreak = DateTime.UtcNow;
                v.AdBreakIntent = false;
            }
            return null;
        }

        /// <summary>
        /// The live video if the token may change it: that of the user who posted it, or for a page's
        /// video the page's token or the token of the user who runs the page.
        /// </summary>
        private static Response mayChange(FacebookState state, TokenGrant grant, string id, out FbLiveVideo video)
        {
            if (!state.LiveVideos.TryGetValue(id, out video))
                return unsupportedPost(id);
            FbEvent e;
            string poster = state.Events.TryGetValue(video.TargetId, out e) && e.PageId != null ? e.PageId : video.TargetId;
            var kind = state.Find(poster)?.Kind;
            bool allowed = (kind == "page" && grant.Subject == poster) || state.OwnerOf(poster)?.Id == grant.Subject;
            return allowed ? null : graphError(403, "OAuthException", 200, "(#200) Permissions error");
        }

        private static Response UpdateObject(Request r, FacebookState state, TokenGrant grant, string id)
        {
            FbLiveVideo v;
            Response denied = mayChange(state, grant, id, out v);
            if (denied != null)
                return denied;
            string error = apply(state, v, parameters(r), false);
            if (error != null)
                return graphError(400, "OAuthException", 100, error);
            return Response.Json(200, new JObject { ["id"] = v.Id });
        }

        private static Response DeleteObject(FacebookState state, TokenGrant grant, string id)
        {
            FbLiveVideo v;
            Response denied = mayChange(state, grant, id, out v);
            if (denied != null)
                return denied;
            state.LiveVideos.Remove(id);
            return Response.Json(200, new JObject { ["success"] = true });
        }

        /// <summary>What the live audience makes of a live video: its viewer count.</summary>
        private static Response SetViewers(Request r)
        {
            var state = r.StandIn.State<FacebookState>();
            lock (state.Sync)
            {
                FbLiveVideo v;
                if (!state.LiveVideos.TryGetValue(r.Param("id") ?? "", out v))
                    return Response.Error(404, "not_found", "No such live video");
                int viewers;
                if (!int.TryParse(r.Param("viewers"), NumberStyles.Integer, CultureInfo.InvariantCulture, out viewers) || viewers < 0)
                    return Response.Error(400, "invalid_request", "viewers must be a count");
                v.LiveViews = viewers;
                return Response.Json(200, new JObject { ["id"] = v.Id, ["status"] = v.Status, ["live_views"] = v.LiveViews });
            }
        }

        #endregion

        #region search

        private static Response Search(Request r)
        {
            TokenGrant grant;
            Response denied = authorize(r, out grant);
            if (denied != null)
                return denied;
            var state = r.StandIn.State<FacebookState>();
            string q = r.Param("q") ?? "";
            var data = new JArray();
            lock (state.Sync)
            {
                switch (r.Param("type"))
                {
                    case "adgeolocation":
                        if (r.Param("location_types") != "country" && r.Param("location_types") != "[\"country\"]")
                            return graphError(400, "OAuthException", 100, "(#100) location_types must be country");
                        foreach (var c in state.Countries.Where(c => q.Length == 0 || c.Value.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0 || c.Key.Equals(q, StringComparison.OrdinalIgnoreCase)))
                            data.Add(new JObject { ["key"] = c.Key, ["name"] = c.Value, ["type"] = "country", ["country_code"] = c.Key, ["supports_region"] = true, ["supports_city"] = true });
                        break;
                    case "adinterest":
                    case "game":
                    case "place":
                        if (q.Length == 0)
                            return graphError(400, "OAuthException", 100, "(#100) Missing parameter q");
                        string kind = r.Param("type") == "adinterest" ? "interest" : r.Param("type");
                        foreach (var o in state.Objects.Values.Where(o => o.Kind == kind && o.Name.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0).OrderBy(o => o.Name))
                        {
                            var item = new JObject { ["id"] = o.Id, ["name"] = o.Name };
                            if (kind == "place")
                                item["page"] = new JObject { ["id"] = o.Id, ["name"] = o.Name };
                            data.Add(item);
                        }
                        break;
                    default:
                        return graphError(400, "OAuthException", 100, "(#100) Unsupported search type");
                }
            }
            return Response.Json(200, new JObject { ["data"] = data });
        }

        #endregion

        private static Response graphError(int status, string type, int code, string message)
        {
            return Response.Json(status, new JObject
            {
                ["error"] = new JObject
                {
                    ["message"] = message,
                    ["type"] = type,
                    ["code"] = code,
                    ["fbtrace_id"] = "StandIn" + code.ToString(CultureInfo.InvariantCulture),
                },
            });
        }
    }
}
