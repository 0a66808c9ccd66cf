// Part of the web stand-in (stubs/WebStandIn): Vimeo's sign-in and API (api.vimeo.com): the OAuth
// authorize page, the token endpoint (code exchange, client id and secret as basic authentication)
// and token verification; /me, users/{id}, users/{id}/teams and users/{id}/live_events (list,
// create, read, update, end, delete), worked out from the stand-in's own accounts, team memberships
// and live events. The "fields" query keeps only the fields it names, as the API does. Each account
// with a team owns it (role Owner); a team member's role decides whether they may manage the team
// owner's live events; creating one needs the owner's live subscription.
// GET http://127.0.0.1:PORT/vimeo/live_events lists the stand-in's live events (id, owner, titles, key,
// how often each was ended).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace WebStandIn.Services
{
    public sealed class Vimeo : IService
    {
        private const string Service = "vimeo";
        private const string Host = "api.vimeo.com";
        private static readonly string[] ManagingRoles = { "Owner", "Admin", "Contributor Plus" };

        public void Register(Router router)
        {
            router.Map(Host, "GET", "/oauth/authorize", r => r.StandIn.SignIn.Authorize(r, Service, r.StandIn.State<VimeoState>().SignedInUserId.ToString(CultureInfo.InvariantCulture)));
            router.Map(Host, "POST", "/oauth/access_token", Token);
            router.Map(Host, "GET", "/oauth/verify", Verify);
            router.Map(Host, "GET", "/me", r => authorized(r, (state, grant) => User(r, state, long.Parse(grant.Subject, CultureInfo.InvariantCulture))));
            router.Map(Host, "/users", Users);
            router.Map(Host, "/", r => error(404, "The requested page couldn't be found.", 5000));

            router.Map("127.0.0.1", "GET", "/vimeo/live_events", Inspect);
        }

        public sealed class VimeoUser
        {
            public long Id;
            public string Name;
            /// <summary>The plan: basic, plus, pro, premium, enterprise …</summary>
            public string Account;
            public bool HasLiveSubscription;
        }

        /// <summary>A user's place in a team (the team of its owner's account).</summary>
        public sealed class VimeoMembership
        {
            public long TeamId;
            public long OwnerId;
            public long UserId;
            /// <summary>Owner, Admin, Contributor Plus, Contributor, Viewer.</summary>
            public string Role;
        }

        public sealed class VimeoLiveEvent
        {
            public long Id;
            public long OwnerId;
            public string Title;
            public string StreamTitle;
            public bool AutomaticallyTitleStream;
            public bool StreamingAutoStop;
            public string PrivacyView = "anybody";
            public bool SrtEncryptionEnabled;
            public string SrtPassphrase;
            public string StreamKey;
            /// <summary>The video that the current (next) stream goes to.</summary>
            public long ClipVideoId;
            public DateTime Created;
            /// <summary>How often the event's stream was ended.</summary>
            public int EndedCount;
        }

        /// <summary>The stand-in's Vimeo: its accounts, team memberships and live events.</summary>
        public sealed class VimeoState
        {
            public readonly object Sync = new object();

            /// <summary>The account that the sign-in page signs in.</summary>
            public long SignedInUserId = 1001;

            public int TokenLifetimeSeconds = 3600;

            public readonly List<VimeoUser> Accounts = new List<VimeoUser>
            {
                new VimeoUser { Id = 1001, Name = "Stand-in Streamer", Account = "premium", HasLiveSubscription = true },
                new VimeoUser { Id = 2002, Name = "Stand-in Studio", Account = "enterprise", HasLiveSubscription = true },
                new VimeoUser { Id = 3003, Name = "Stand-in Club", Account = "plus", HasLiveSubscription = false },
            };

            public readonly List<VimeoMembership> Memberships = new List<VimeoMembership>
            {
                new VimeoMembership { TeamId = 501, OwnerId = 1001, UserId = 1001, Role = "Owner" },
                new VimeoMembership { TeamId = 502, OwnerId = 2002, UserId = 2002, Role = "Owner" },
                new VimeoMembership { TeamId = 502, OwnerId = 2002, UserId = 1001, Role = "Admin" },
                new VimeoMembership { TeamId = 503, OwnerId = 3003, UserId = 3003, Role = "Owner" },
                new VimeoMembership { TeamId = 503, OwnerId = 3003, UserId = 1001, Role = "Contributor" },
            };

            public readonly List<VimeoLiveEvent> Events = new List<VimeoLiveEvent>();

            private long nextId = 700000;

            public long NewId() => ++nextId;

            public VimeoUser Account(long id) => Accounts.FirstOrDefault(a => a.Id == id);

            public VimeoLiveEvent Event(long ownerId, long id) => Events.FirstOrDefault(e => e.OwnerId == ownerId && e.Id == id);

            /// <summary>The role of user in owner's team (Owner for the owner itself), else null.</summary>
            public string Role(long userId, long ownerId)
            {
                VimeoMembership m = Memberships.FirstOrDefault(x => x.UserId == userId && x.OwnerId == ownerId);
                return m != null ? m.Role : userId == ownerId ? "Owner" : null;
            }
        }

        /// <summary>The stand-in's live events with their ids and how often each was ended (for a run to look at).</summary>
        private static Response Inspect(Request r)
        {
            var state = r.StandIn.State<VimeoState>();
            lock (state.Sync)
                return Response.Json(200, new JArray(state.Events.Select(e => new JObject
                {
                    ["id"] = e.Id,
                    ["owner_id"] = e.OwnerId,
                    ["title"] = e.Title,
                    ["stream_title"] = e.StreamTitle,
                    ["stream_key"] = e.StreamKey,
                    ["ended"] = e.EndedCount,
                })));
        }

        /// <summary>The code exchange; the client authenticates with basic authentication (or client_id and client_secret).</summary>
        private static Response Token(Request r)
        {
            string clientId = r.Param("client_id"), clientSecret = r.Param("client_secret");
            string auth = r.Header("Authorization");
            if (auth != null && auth.StartsWith("basic ", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    string[] pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6).Trim())).Split(new[] { ':' }, 2);
                    clientId = pair[0];
                    clientSecret = pair.Length > 1 ? pair[1] : null;
                }
                catch (FormatException)
                {
                }
            }
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(clientSecret))
                return error(401, "You must provide a valid client id and secret.", 8003);
            if (r.Param("grant_type") != "authorization_code")
                return error(400, "grant_type must be authorization_code", 2204);

            AuthCode code = r.StandIn.SignIn.Redeem(Service, r.Param("code"), clientId, r.Param("redirect_uri"), null);
            if (code == null)
                return error(400, "Invalid authorization code", 2204);
            var state = r.StandIn.State<VimeoState>();
            TokenGrant grant = r.StandIn.Tokens.Issue(Service, clientId, code.Subject, code.Scope, state.TokenLifetimeSeconds);
            lock (state.Sync)
                return Response.Json(200, new JObject
                {
                    ["access_token"] = grant.AccessToken,
                    ["token_type"] = "bearer",
                    ["scope"] = grant.Scope ?? "",
                    ["user"] = userJson(state, state.Account(long.Parse(grant.Subject, CultureInfo.InvariantCulture))),
                });
        }

        private static Response Verify(Request r)
        {
            return authorized(r, (state, grant) => Response.Json(200, new JObject
            {
                ["access_token"] = grant.AccessToken,
                ["token_type"] = "bearer",
                ["scope"] = grant.Scope ?? "",
                ["user"] = userJson(state, state.Account(long.Parse(grant.Subject, CultureInfo.InvariantCulture))),
                ["app"] = new JObject { ["name"] = grant.ClientId, ["uri"] = "/apps/" + grant.ClientId },
            }));
        }

        /// <summary>/users/{id}, /users/{id}/teams, /users/{id}/live_events[/{event}[/end]].</summary>
        private static Response Users(Request r)
        {
            string[] s = r.SegmentsAfter("/users");
            long ownerId, eventId = 0;
            if (s.Length == 0 || !long.TryParse(s[0], NumberStyles.None, CultureInfo.InvariantCulture, out ownerId))
                return error(404, "The requested user couldn't be found.", 5000);
            if (s.Length > 2 && !long.TryParse(s[2], NumberStyles.None, CultureInfo.InvariantCulture, out eventId))
                return error(404, "The requested live event couldn't be found.", 5000);

            return authorized(r, (state, grant) =>
            {
                long subject = long.Parse(grant.Subject, CultureInfo.InvariantCulture);
                if (s.Length == 1 && r.Method == "GET")
                    return User(r, state, ownerId);
                if (s.Length == 2 && s[1] == "teams" && r.Method == "GET")
                    return subject != ownerId ? error(403, "You can only read your own team memberships.", 3200) : Teams(r, state, ownerId);
                if (s.Length < 2 || s[1] != "live_events")
                    return error(404, "The requested page couldn't be found.", 5000);

                if (state.Account(ownerId) == null)
                    return error(404, "The requested user couldn't be found.", 5000);
                string role = state.Role(subject, ownerId);
                if (role == null)
                    return error(403, "You don't have access to this account's live events.", 3200);
                bool reading = r.Method == "GET";
                if (!reading && !ManagingRoles.Contains(role))
                    return error(403, "Your role on this team can't manage live events.", 3200);

                if (s.Length == 2)
                {
                    if (reading)
                        return page(r, state.Events.Where(e => e.OwnerId == ownerId).OrderByDescending(e => e.Created).Select(e => eventJson(e)));
                    if (r.Method == "POST")
                        return Create(r, state, ownerId);
                    return error(405, "Method not allowed", 5000);
                }
                VimeoLiveEvent ev = state.Event(ownerId, eventId);
                if (ev == null)
                    return error(404, "The requested live event couldn't be found.", 5000);
                if (s.Length == 4 && s[3] == "end" && r.Method == "POST")
                {
                    var video = new JObject
                    {
                        ["uri"] = "/videos/" + ev.ClipVideoId.ToString(CultureInfo.InvariantCulture),
                        ["name"] = ev.StreamTitle,
                        ["link"] = "https://vimeo.com/" + ev.ClipVideoId.ToString(CultureInfo.InvariantCulture),
                    };
                    ev.EndedCount++;
                    // The next stream of the event goes to a new video.
                    ev.ClipVideoId = state.NewId();
                    return Response.Json(200, video);
                }
                if (s.Length != 3)
                    return error(404, "The requested page couldn't be found.", 5000);
                switch (r.Method)
                {
                    case "GET":
                        return Response.Json(200, pick(eventJson(ev), r.Query["fields"]));
                    case "PATCH":
                        var body = r.Json() as JObject;
                        if (body == null)
                            return error(400, "The request body must be a JSON object.", 2204);
                        Response invalid = apply(ev, body);
                        return invalid ?? Response.Json(200, pick(eventJson(ev), r.Query["fields"]));
                    case "DELETE":
                        state.Events.Remove(ev);
                        return Response.Empty(204);
                    default:
                        return error(405, "Method not allowed", 5000);
                }
            });
        }

        private static Response User(Request r, VimeoState state, long id)
        {
            VimeoUser user = state.Account(id);
            return user == null ? error(404, "The requested user couldn't be found.", 5000) : Response.Json(200, pick(userJson(state, user), r.Query["fields"]));
        }

        private static Response Teams(Request r, VimeoState state, long userId)
        {
            // The user's own team first.
            return page(r, state.Memberships.Where(m => m.UserId == userId).OrderBy(m => m.OwnerId == userId ? 0 : 1).ThenBy(m => m.TeamId)
                .Select(m => new JObject
                {
                    ["team_data"] = new JObject { ["id"] = m.TeamId, ["owner_id"] = m.OwnerId },
                    ["owner"] = userJson(state, state.Account(m.OwnerId)),
                    ["user_role"] = m.Role,
                    ["untranslated_user_role"] = m.Role,
                }));
        }

        private static Response Create(Request r, VimeoState state, long ownerId)
        {
            var body = r.Json() as JObject;
            if (body == null)
                return error(400, "The request body must be a JSON object.", 2204);
            if (!state.Account(ownerId).HasLiveSubscription)
                return error(403, "This account's plan doesn't include live events.", 3422);
            if (string.IsNullOrWhiteSpace((string)body["title"]))
                return error(400, "The parameters passed to this API endpoint didn't pass Vimeo's validation checks.", 2204, "title");
            var ev = new VimeoLiveEvent
            {
                Id = state.NewId(),
                OwnerId = ownerId,
                Created = DateTime.UtcNow,
                ClipVideoId = state.NewId(),
                StreamKey = Guid.NewGuid().ToString(),
                AutomaticallyTitleStream = true,
            };
            Response invalid = apply(ev, body);
            if (invalid != null)
                return invalid;
            state.Events.Add(ev);
            return Response.Json(201, pick(eventJson(ev), r.Query["fields"]));
        }

        /// <summary>Sets the event's fields from a create or update body.</summary>
        private static Response apply(VimeoLiveEvent ev, JObject body)
        {
            JToken title = body["title"], streamTitle = body["stream_title"], auto = body["automatically_title_stream"],
                autoStop = body["streaming_auto_stop"], srt = body["srt_encryption_enabled"], view = body.SelectToken("stream_privacy.view");
            if (title != null && (title.Type != JTokenType.String || string.IsNullOrWhiteSpace((string)title)))
                return error(400, "The parameters passed to this API endpoint didn't pass Vimeo's validation checks.", 2204, "title");
            if (view != null && !new[] { "anybody", "unlisted", "password", "nobody", "embed_only" }.Contains((string)view))
                return error(400, "The parameters passed to this API endpoint didn't pass Vimeo's validation checks.", 2204, "stream_privacy.view");
            if (title != null)
                ev.Title = (string)title;
            if (auto != null)
                ev.AutomaticallyTitleStream = (bool)auto;
            if (streamTitle != null)
                ev.StreamTitle = (string)streamTitle;
            if (ev.AutomaticallyTitleStream)
                ev.StreamTitle = ev.Title + " " + ev.Created.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (autoStop != null)
                ev.StreamingAutoStop = (bool)autoStop;
            if (view != null)
                ev.PrivacyView = (string)view;
            if (srt != null)
            {
                ev.SrtEncryptionEnabled = (bool)srt;
                ev.SrtPassphrase = ev.SrtEncryptionEnabled ? ev.SrtPassphrase ?? Tokens.NewToken("srt").Substring(4, 16) : null;
            }
            return null;
        }

        private static JObject eventJson(VimeoLiveEvent e)
        {
            string id = e.Id.ToString(CultureInfo.InvariantCulture), clip = e.ClipVideoId.ToString(CultureInfo.InvariantCulture);
            return new JObject
            {
                ["uri"] = "/users/" + e.OwnerId.ToString(CultureInfo.InvariantCulture) + "/live_events/" + id,
                ["link"] = "https://vimeo.com/event/" + id,
                ["title"] = e.Title,
                ["stream_title"] = e.StreamTitle,
                ["automatically_title_stream"] = e.AutomaticallyTitleStream,
                ["streaming_auto_stop"] = e.StreamingAutoStop,
                ["created_time"] = e.Created.ToString("yyyy-MM-ddTHH:mm:ss+00:00", CultureInfo.InvariantCulture),
                ["parent_folder"] = null,
                ["stream_privacy"] = new JObject { ["view"] = e.PrivacyView },
                ["rtmp_link"] = "rtmp://rtmp.cloud.vimeo.example/live",
                ["rtmps_link"] = "rtmps://rtmp-global.cloud.vimeo.example:443/live",
                ["srt_link"] = "srt://srt.cloud.vimeo.example:9999",
                ["srt_encryption_enabled"] = e.SrtEncryptionEnabled,
                ["srt_passphrase"] = e.SrtPassphrase,
                ["stream_key"] = e.StreamKey,
                ["streamable_clip"] = new JObject { ["uri"] = "/videos/" + clip, ["link"] = "https://vimeo.com/" + clip },
            };
        }

        private static JObject userJson(VimeoState state, VimeoUser u)
        {
            if (u == null)
                return null;
            string id = u.Id.ToString(CultureInfo.InvariantCulture);
            return new JObject
            {
                ["uri"] = "/users/" + id,
                ["name"] = u.Name,
                ["link"] = "https://vimeo.com/user" + id,
                ["account"] = u.Account,
                ["capabilities"] = new JObject { ["hasLiveSubscription"] = u.HasLiveSubscription },
                ["live_quota"] = new JObject
                {
                    ["status"] = u.HasLiveSubscription ? "available" : "no_plan",
                    ["studio_seats"] = 0,
                    ["streams"] = new JObject { ["remaining"] = u.HasLiveSubscription ? 10 : 0, ["maximum"] = u.HasLiveSubscription ? 10 : 0 },
                    ["time"] = new JObject { ["monthly_remaining"] = 0, ["monthly_maximum"] = 0, ["event_maximum"] = 0 },
                },
            };
        }

        /// <summary>A list as the API pages it (one page holds all here), each item cut to the fields asked for.</summary>
        private static Response page(Request r, IEnumerable<JObject> items)
        {
            // All items are returned on page 1 and any page or per_page in the query is ignored.
            // The real API splits lists into pages and honours those parameters.
            var data = new JArray(items.Select(i => pick(i, r.Query["fields"])));
            return Response.Json(200, new JObject
            {
                ["total"] = data.Count,
                ["page"] = 1,
                ["per_page"] = Math.Max(25, data.Count),
                ["paging"] = new JObject { ["next"] = null, ["previous"] = null, ["first"] = r.Path + "?page=1", ["last"] = r.Path + "?page=1" },
                ["data"] = data,
            });
        }

        /// <summary>Only the fields named ("a,b.c"); all of them when none are.</summary>
        private static JObject pick(JObject full, string fields)
        {
            if (string.IsNullOrWhiteSpace(fields))
                return full;
            var result = new JObject();
            foreach (string field in fields.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] path = field.Trim().Split('.');
                JToken source = full;
                JObject target = result;
                for (int i = 0; i < path.Length; i++)
                {
                    JToken next = (source as JObject)?[path[i]];
                    if (next == null)
                        break;
                    if (i == path.Length - 1 || next.Type != JTokenType.Object)
                    {
                        target[path[i]] = next.DeepClone();
                        break;
                    }
                    target = (JObject)(target[path[i]] ?? (target[path[i]] = new JObject()));
                    source = next;
                }
            }
            return result;
        }

        private static Response authorized(Request r, Func<VimeoState, TokenGrant, Response> handler)
        {
            TokenGrant grant = r.StandIn.Tokens.Find(Service, r.BearerToken);
            if (grant == null)
                return error(401, "You must provide a valid authenticated access token.", 8000);
            var state = r.StandIn.State<VimeoState>();
            lock (state.Sync)
                return handler(state, grant);
        }

        /// <summary>The API's error shape.</summary>
        private static Response error(int status, string message, int code, string invalidField = null)
        {
            var body = new JObject
            {
                ["error"] = message,
                ["link"] = null,
                ["developer_message"] = message,
                ["error_code"] = code,
            };
            if (invalidField != null)
                body["invalid_parameters"] = new JArray(new JObject { ["field"] = invalidField, ["error_code"] = code, ["error"] = "Invalid value", ["developer_message"] = "Invalid value" });
            return Response.Json(status, body);
        }
    }
}
