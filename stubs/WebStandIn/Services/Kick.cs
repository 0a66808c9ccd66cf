// Part of the web stand-in (stubs/WebStandIn): Kick's sign-in (id.kick.com: authorize, token with the
// PKCE verifier or a refresh token, revoke) and its public API (api.kick.com/public/v1: token
// introspection, users, channels read and patched, categories by id and by query, livestreams), worked
// out from the stand-in's own accounts, channels and category list. A channel is live once its
// stream is started on the stand-in (what the encoder's push to the ingest would do): POST
// http://127.0.0.1:PORT/kick/live?broadcaster_user_id=N&viewers=M starts it or sets its viewers, DELETE
// ends it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WebStandIn.Services
{
    public sealed class Kick : IService
    {
        private const string Service = "kick";
        private const string Api = "/public/v1";
        private const int CategoriesPerPage = 25;

        public void Register(Router router)
        {
            router.Map("id.kick.com", "GET", "/oauth/authorize", r => r.StandIn.SignIn.Authorize(r, Service, r.StandIn.State<KickState>().SignedInUserId.ToString(CultureInfo.InvariantCulture)));
            router.Map("id.kick.com", "POST", "/oauth/token", Token);
            router.Map("id.kick.com", "POST", "/oauth/revoke", Revoke);
            router.Map("id.kick.com", "/", r => oauthError(404, "not_found", "No such page"));

            router.Map("api.kick.com", "POST", Api + "/token/introspect", Introspect);
            router.Map("api.kick.com", "GET", Api + "/users", Users);
            router.Map("api.kick.com", "GET", Api + "/channels", Channels);
            router.Map("api.kick.com", "PATCH", Api + "/channels", PatchChannel);
            router.Map("api.kick.com", "GET", Api + "/categories", Categories);
            router.Map("api.kick.com", "GET", Api + "/livestreams", Livestreams);
            router.Map("api.kick.com", "/", r => apiError(404, "Not Found"));

            router.Map("127.0.0.1", "POST", "/kick/live", r => SetLive(r, true));
            router.Map("127.0.0.1", "DELETE", "/kick/live", r => SetLive(r, false));
        }

        public sealed class KickCategory
        {
            public int Id;
            public string Name;
        }

        public sealed class KickAccount
        {
            public int UserId;
            public string Name;
            public string Email;
            public string StreamTitle = "";
            public int? CategoryId;
            public string StreamKey;
            public string IngestUrl;
            public bool IsLive;
            public int ViewerCount;
            public DateTime? StartedAt;
        }

        /// <summary>The stand-in's Kick: its accounts with their channels, and the category list.</summary>
        public sealed class KickState
        {
            public readonly object Sync = new object();

            /// <summary>The account that the sign-in page signs in.</summary>
            public int SignedInUserId = 1001;

            /// <summary>How long the access tokens that it issues last.</summary>
            public int TokenLifetimeSeconds = 3600;

            public readonly List<KickAccount> Accounts = new List<KickAccount>
            {
                newAccount(1001, "standin_streamer"),
                newAccount(1002, "other_streamer"),
            };

            public readonly List<KickCategory> CategoryList = new List<KickCategory>
            {
                new KickCategory { Id = 15, Name = "Just Chatting" },
                new KickCategory { Id = 20, Name = "Music" },
                new KickCategory { Id = 28, Name = "Art" },
                new KickCategory { Id = 41, Name = "Counter-Strike 2" },
                new KickCategory { Id = 42, Name = "Minecraft" },
                new KickCategory { Id = 43, Name = "Grand Theft Auto V" },
                new KickCategory { Id = 44, Name = "Fortnite" },
                new KickCategory { Id = 45, Name = "Chess" },
                new KickCategory { Id = 46, Name = "Chess Variants" },
            };

            public KickAccount Account(int userId) => Accounts.FirstOrDefault(a => a.UserId == userId);

            public KickCategory Category(int id) => CategoryList.FirstOrDefault(c => c.Id == id);

            private static KickAccount newAccount(int userId, string name) => new KickAccount
            {
                UserId = userId,
                Name = name,
                Email = name + "@users.kick.example",
                StreamKey = "sk_" + Tokens.NewToken(userId.ToString(CultureInfo.InvariantCulture)),
                IngestUrl = "rtmps://ingest.kick.example:443/app/",
            };
        }

        private static Response Token(Request r)
        {
            string grantType = r.Param("grant_type");
            string clientId = r.Param("client_id");
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(r.Param("client_secret")))
                return oauthError(401, "invalid_client", "client_id and client_secret are required");

            TokenGrant grant;
            if (grantType == "authorization_code")
            {
                AuthCode code = r.StandIn.SignIn.Redeem(Service, r.Param("code"), clientId, r.Param("redirect_uri"), r.Param("code_verifier"));
                if (code == null)
                    return oauthError(400, "invalid_grant", "The authorization code is invalid, expired, or does not match the code verifier");
                grant = r.StandIn.Tokens.Issue(Service, clientId, code.Subject, code.Scope, r.StandIn.State<KickState>().TokenLifetimeSeconds);
            }
            else if (grantType == "refresh_token")
            {
                grant = r.StandIn.Tokens.Refresh(Service, r.Param("refresh_token"), clientId, r.StandIn.State<KickState>().TokenLifetimeSeconds);
                if (grant == null)
                    return oauthError(400, "invalid_grant", "The refresh token is invalid or revoked");
            }
            else
                return oauthError(400, "unsupported_grant_type", "grant_type must be authorization_code or refresh_token");

            return Response.Json(200, new JObject
            {
                ["access_token"] = grant.AccessToken,
                ["token_type"] = "Bearer",
                ["refresh_token"] = grant.RefreshToken,
                ["expires_in"] = grant.ExpiresIn,
                ["scope"] = grant.Scope ?? "",
            });
        }

        private static Response Revoke(Request r)
        {
            string token = r.Param("token");
            if (string.IsNullOrEmpty(token))
                return oauthError(400, "invalid_request", "token is required");
            // As OAuth's revocation: an unknown token is no error.
            r.StandIn.Tokens.Revoke(Service, token);
            return Response.Empty(200);
        }

        /// <summary>An inactive token answers 401 with its data marked inactive.</summary>
        private static Response Introspect(Request r)
        {
            TokenGrant grant = r.StandIn.Tokens.Find(Service, r.BearerToken);
            if (grant == null)
                return Response.Json(401, new JObject { ["data"] = new JObject { ["active"] = false }, ["message"] = "Unauthorized" });
            return ok(new JObject
            {
                ["active"] = true,
                ["client_id"] = grant.ClientId,
                ["exp"] = (long)(grant.Expires - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds,
                ["scope"] = grant.Scope ?? "",
                ["token_type"] = "user",
            });
        }

        /// <summary>The users named by id (repeatable), else the token's own user.</summary>
        private static Response Users(Request r)
        {
            TokenGrant grant;
            Response denied = authorize(r, null, out grant);
            if (denied != null)
                return denied;
            var state = r.StandIn.State<KickState>();
            lock (state.Sync)
            {
                string[] ids = r.Query.GetValues("id") ?? new[] { grant.Subject };
                var users = new JArray();
                foreach (string id in ids)
                {
                    int userId;
                    if (!int.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out userId))
                        return apiError(400, "Invalid id");
                    KickAccount account = state.Account(userId);
                    // profile_picture is always empty in this stub. Kick gives the user's picture
                    // here.
                    if (account != null)
                        users.Add(new JObject
                        {
                            ["email"] = userId.ToString(CultureInfo.InvariantCulture) == grant.Subject ? account.Email : "",
                            ["name"] = account.Name,
                            ["profile_picture"] = "",
                            ["user_id"] = account.UserId,
                        });
                }
                return ok(users);
            }
        }

        /// <summary>The channels named by broadcaster_user_id or slug, else the token's own channel.</summary>
        private static Response Channels(Request r)
        {
            TokenGrant grant;
            Response denied = authorize(r, "channel:read", out grant);
            if (denied != null)
                return denied;
            var state = r.StandIn.State<KickState>();
            lock (state.Sync)
            {
                IEnumerable<KickAccount> accounts;
                string[] ids = r.Query.GetValues("broadcaster_user_id");
                string[] slugs = r.Query.GetValues("slug");
                if (ids != null)
                    accounts = state.Accounts.Where(a => ids.Contains(a.UserId.ToString(CultureInfo.InvariantCulture)));
                else if (slugs != null)
                    accounts = state.Accounts.Where(a => slugs.Contains(a.Name));
                else
                    accounts = state.Accounts.Where(a => a.UserId.ToString(CultureInfo.InvariantCulture) == grant.Subject);

                // The stream key is shown only to its owner, with the streamkey:read scope.
                bool keyAllowed = hasScope(grant, "streamkey:read");
                var channels = new JArray();
                foreach (KickAccount a in accounts)
                {
                    bool own = a.UserId.ToString(CultureInfo.InvariantCulture) == grant.Subject;
                    // In this stub, banner_picture, channel_description and thumbnail are always
                    // empty, is_mature is always false and language is always en. On Kick these
                    // come from the channel's own settings.
                    channels.Add(new JObject
                    {
                        ["banner_picture"] = "",
                        ["broadcaster_user_id"] = a.UserId,
                        ["category"] = categoryJson(state, a.CategoryId),
                        ["channel_description"] = "",
                        ["slug"] = a.Name,
                        ["stream"] = new JObject
                        {
                            ["is_live"] = a.IsLive,
                            ["is_mature"] = false,
                            ["key"] = own && keyAllowed ? a.StreamKey : "",
                            ["language"] = "en",
                            ["start_time"] = a.StartedAt.HasValue ? a.StartedAt.Value.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) : "0001-01-01T00:00:00Z",
                            ["thumbnail"] = "",
                            ["url"] = own ? a.IngestUrl : "",
                            ["viewer_count"] = a.IsLive ? a.ViewerCount : 0,
                        },
                        ["stream_title"] = a.StreamTitle,
                    });
                }
                return ok(channels);
            }
        }

        /// <summary>Sets the token's own channel's stream_title and category_id (JSON body); 204.</summary>
        private static Response PatchChannel(Request r)
        {
            TokenGrant grant;
            Response denied = authorize(r, "channel:write", out grant);
            if (denied != null)
                return denied;
            var body = r.Json() as JObject;
            if (body == null)
                return apiError(400, "The request body must be a JSON object");
            var state = r.StandIn.State<KickState>();
            lock (state.Sync)
            {
                KickAccount account = state.Account(int.Parse(grant.Subject, CultureInfo.InvariantCulture));
                if (account == null)
                    return apiError(404, "Channel not found");

                int? categoryId = null;
                JToken category = body["category_id"];
                if (category != null && category.Type != JTokenType.Null)
                {
                    if (category.Type != JTokenType.Integer || state.Category(category.Value<int>()) == null)
                        return apiError(400, "Invalid category_id");
                    categoryId = category.Value<int>();
                }
                JToken title = body["stream_title"];
                if (title != null && title.Type != JTokenType.Null && title.Type != JTokenType.String)
                    return apiError(400, "Invalid stream_title");

                if (title != null && title.Type == JTokenType.String)
                    account.StreamTitle = title.Value<string>();
                if (categoryId.HasValue)
                    account.CategoryId = categoryId;
            }
            return Response.Empty(204);
        }

        /// <summary>/categories?q=NAME[&amp;page=N]: names containing q, a page at a time; /categories/ID: one.</summary>
        private static Response Categories(Request r)
        {
            TokenGrant grant;
            Response denied = authorize(r, null, out grant);
            if (denied != null)
                return denied;
            var state = r.StandIn.State<KickState>();
            string[] segments = r.SegmentsAfter(Api + "/categories");
            lock (state.Sync)
            {
                if (segments.Length == 1)
                {
                    int id;
                    KickCategory found = int.TryParse(segments[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out id) ? state.Category(id) : null;
                    return found == null ? apiError(404, "Category not found") : ok(categoryJson(state, found.Id));
                }
                if (segments.Length > 1)
                    return apiError(404, "Not Found");

                string q = r.Query["q"];
                if (string.IsNullOrWhiteSpace(q))
                    return apiError(400, "q is required");
                int page = 1;
                if (r.Query["page"] != null && (!int.TryParse(r.Query["page"], NumberStyles.Integer, CultureInfo.InvariantCulture, out page) || page < 1))
                    return apiError(400, "Invalid page");

                var list = new JArray();
                foreach (KickCategory c in state.CategoryList
                    .Where(c => c.Name.IndexOf(q.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                    .Skip((page - 1) * CategoriesPerPage).Take(CategoriesPerPage))
                    list.Add(categoryJson(state, c.Id));
                return ok(list);
            }
        }

        /// <summary>The live channels, filtered by broadcaster_user_id, category_id and language.</summary>
        private static Response Livestreams(Request r)
        {
            TokenGrant grant;
            Response denied = authorize(r, null, out grant);
            if (denied != null)
                return denied;
            var state = r.StandIn.State<KickState>();
            int limit = 25;
            if (r.Query["limit"] != null && (!int.TryParse(r.Query["limit"], NumberStyles.Integer, CultureInfo.InvariantCulture, out limit) || limit < 1 || limit > 100))
                return apiError(400, "Invalid limit");
            string language = r.Query["language"];
            // Every stub channel reports language en, so filtering on any other language gives an
            // empty list. On Kick, each stream carries its own language.
            if (language != null && language != "en")
                return ok(new JArray());
            lock (state.Sync)
            {
                IEnumerable<KickAccount> live = state.Accounts.Where(a => a.IsLive);
                string[] ids = r.Query.GetValues("broadcaster_user_id");
                if (ids != null)
                    live = live.Where(a => ids.Contains(a.UserId.ToString(CultureInfo.InvariantCulture)));
                string categoryId = r.Query["category_id"];
                if (categoryId != null)
                    live = live.Where(a => a.CategoryId.HasValue && a.CategoryId.Value.ToString(CultureInfo.InvariantCulture) == categoryId);
                if (r.Query["sort"] == "viewer_count")
                    live = live.OrderByDescending(a => a.ViewerCount);
                else if (r.Query["sort"] == "started_at")
                    live = live.OrderByDescending(a => a.StartedAt);

                var streams = new JArray();
                foreach (KickAccount a in live.Take(limit))
                    streams.Add(new JObject
                    {
                        ["broadcaster_user_id"] = a.UserId,
                        ["category"] = categoryJson(state, a.CategoryId),
                        ["channel_id"] = a.UserId,
                        ["has_mature_content"] = false,
                        ["language"] = "en",
                        ["slug"] = a.Name,
                        ["started_at"] = a.StartedAt.Value.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                        ["stream_title"] = a.StreamTitle,
                        ["thumbnail"] = "",
                        ["viewer_count"] = a.ViewerCount,
                    });
                return ok(streams);
            }
        }

        /// <summary>Starts (or, with live false, ends) a channel's stream; viewers sets its viewer count.</summary>
        private static Response SetLive(Request r, bool live)
        {
            var state = r.StandIn.State<KickState>();
            int userId, viewers = 0;
            if (!int.TryParse(r.Param("broadcaster_user_id"), NumberStyles.Integer, CultureInfo.InvariantCulture, out userId))
                return Response.Error(400, "invalid_request", "broadcaster_user_id is required");
            if (r.Param("viewers") != null && (!int.TryParse(r.Param("viewers"), NumberStyles.Integer, CultureInfo.InvariantCulture, out viewers) || viewers < 0))
                return Response.Error(400, "invalid_request", "viewers must be a count");
            lock (state.Sync)
            {
                KickAccount account = state.Account(userId);
                if (account == null)
                    return Response.Error(404, "not_found", "No Kick channel of user " + userId.ToString(CultureInfo.InvariantCulture));
                if (live && !account.IsLive)
                    account.StartedAt = DateTime.UtcNow;
                account.IsLive = live;
                account.ViewerCount = live ? viewers : 0;
                return Response.Json(200, new JObject { ["broadcaster_user_id"] = userId, ["is_live"] = live, ["viewer_count"] = account.ViewerCount });
            }
        }

        private static Response authorize(Request r, string scope, out TokenGrant grant)
        {
            grant = r.StandIn.Tokens.Find(Service, r.BearerToken);
            if (grant == null)
                return apiError(401, "Unauthorized");
            if (scope != null && !hasScope(grant, scope))
                return apiError(403, "Forbidden");
            return null;
        }

        private static bool hasScope(TokenGrant grant, string scope)
        {
            return (grant.Scope ?? "").Split(new[] { ' ', '+' }, StringSplitOptions.RemoveEmptyEntries).Contains(scope);
        }

        private static JToken categoryJson(KickState state, int? id)
        {
            KickCategory c = id.HasValue ? state.Category(id.Value) : null;
            if (c == null)
                return JValue.CreateNull();
            return new JObject { ["id"] = c.Id, ["name"] = c.Name, ["thumbnail"] = "" };
        }

        private static Response ok(JToken data) => Response.Json(200, new JObject { ["data"] = data, ["message"] = "OK" });

        /// <summary>The API's error shape: no data and the reason as message.</summary>
        private static Response apiError(int status, string message) => Response.Json(status, new JObject { ["data"] = null, ["message"] = message });

        private static Response oauthError(int status, string error, string description) =>
            Response.Json(status, new JObject { ["error"] = error, ["error_description"] = description });
    }
}
