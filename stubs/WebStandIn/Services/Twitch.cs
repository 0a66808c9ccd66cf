// Part of the web stand-in (stubs/WebStandIn): Twitch's sign-in (id.twitch.tv: authorize, token by
// code or refresh token, validate), its Helix API (api.twitch.tv/helix: users, channels read and
// patched, streams/key, streams, search/categories, games, channels/commercial, content
// classification labels) and the enhanced broadcasting configuration
// (ingest.twitch.tv/api/v3/GetClientConfiguration, worked out from the hardware and canvases it is
// sent). Twitch's ingest list is the IVS ingest service's (Ivs.cs, ingest.contribute.live-video.net),
// whose default location the configuration's endpoints name. All answers come from the stand-in's own accounts,
// channels, categories and labels. A channel is live once its stream is started on the stand-in
// (what the encoder's push would do): POST http://127.0.0.1:PORT/twitch/live?user_id=N&viewers=M
// starts it or sets its viewers, DELETE ends it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WebStandIn.Services
{
    public sealed class Twitch : IService
    {
        private const string Service = "twitch";
        private const string Helix = "/helix";

        public void Register(Router router)
        {
            router.Map("id.twitch.tv", "GET", "/oauth2/authorize", r => r.StandIn.SignIn.Authorize(r, Service, r.StandIn.State<TwitchState>().SignedInUserId));
            router.Map("id.twitch.tv", "POST", "/oauth2/token", Token);
            router.Map("id.twitch.tv", "GET", "/oauth2/validate", Validate);
            router.Map("id.twitch.tv", "/", r => error(404, "Not Found", "No such page"));

            router.Map("api.twitch.tv", "GET", Helix + "/users", Users);
            router.Map("api.twitch.tv", "GET", Helix + "/channels", Channels);
            router.Map("api.twitch.tv", "PATCH", Helix + "/channels", PatchChannel);
            router.Map("api.twitch.tv", "POST", Helix + "/channels/commercial", Commercial);
            router.Map("api.twitch.tv", "GET", Helix + "/streams/key", StreamKey);
            router.Map("api.twitch.tv", "GET", Helix + "/streams", Streams);
            router.Map("api.twitch.tv", "GET", Helix + "/search/categories", SearchCategories);
            router.Map("api.twitch.tv", "GET", Helix + "/games", Games);
            router.Map("api.twitch.tv", "GET", Helix + "/content_classification_labels", Labels);
            router.Map("api.twitch.tv", "/", r => error(404, "Not Found", "No such endpoint"));

            router.Map("ingest.twitch.tv", "POST", "/api/v3/GetClientConfiguration", GetClientConfiguration);

            router.Map("127.0.0.1", "POST", "/twitch/live", r => SetLive(r, true));
            router.Map("127.0.0.1", "DELETE", "/twitch/live", r => SetLive(r, false));
        }

        public sealed class TwitchAccount
        {
            public string Id;
            public string Login;
            public string BroadcasterType = "";
            public string Title = "";
            public string GameId = "";
            public string Language = "en";
            public List<string> Tags = new List<string>();
            public List<string> Labels = new List<string>();
            public bool BrandedContent;
            public string StreamKey;
            public bool IsLive;
            public int ViewerCount;
            public DateTime? StartedAt;
            public DateTime? LastCommercial;
        }

        public sealed class TwitchLabel
        {
            public string Id;
            public string Name;
            public string Description;
            /// <summary>Set by the service itself from the category, not by the broadcaster.</summary>
            public bool Editable = true;
        }

        /// <summary>The stand-in's Twitch: accounts with their channels, categories and labels.</summary>
        public sealed class TwitchState
        {
            public readonly object Sync = new object();

            /// <summary>The account that the sign-in page signs in.</summary>
            public string SignedInUserId = "141981764";

            public readonly List<TwitchAccount> Accounts = new List<TwitchAccount>
            {
                newAccount("141981764", "standin_streamer", "partner"),
                newAccount("141981765", "other_streamer", "affiliate"),
            };

            /// <summary>Category id and name.</summary>
            public readonly List<KeyValuePair<string, string>> Categories = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("509658", "Just Chatting"),
                new KeyValuePair<string, string>("26936", "Music"),
                new KeyValuePair<string, string>("509660", "Art"),
                new KeyValuePair<string, string>("27471", "Minecraft"),
                new KeyValuePair<string, string>("32982", "Grand Theft Auto V"),
                new KeyValuePair<string, string>("33214", "Fortnite"),
                new KeyValuePair<string, string>("743", "Chess"),
                new KeyValuePair<string, string>("32399", "Counter-Strike"),
            };

            public readonly List<TwitchLabel> Labels = new List<TwitchLabel>
            {
                new TwitchLabel { Id = "DebatedSocialIssuesAndPolitics", Name = "Politics and Sensitive Social Issues", Description = "Discussions or debates about politics or sensitive social issues" },
                new TwitchLabel { Id = "DrugsIntoxication", Name = "Drugs, Intoxication, or Excessive Tobacco Use", Description = "Excessive tobacco glorification or promotion, any marijuana consumption/use, legal drug and alcohol induced intoxication" },
                new TwitchLabel { Id = "Gambling", Name = "Gambling", Description = "Participating in online or in-person gambling" },
                new TwitchLabel { Id = "ProfanityVulgarity", Name = "Significant Profanity or Vulgarity", Description = "Prolonged, and repeated use of obscenities, profanities, and vulgarities" },
                new TwitchLabel { Id = "SexualThemes", Name = "Sexual Themes", Description = "Content that focuses on sexualized physical attributes and activities" },
                new TwitchLabel { Id = "ViolentGraphic", Name = "Violent and Graphic Depictions", Description = "Simulations and/or depictions of realistic violence, gore, extreme injury, or death" },
                new TwitchLabel { Id = "MatureGame", Name = "Mature-rated game", Description = "Games that are rated Mature or less suitable for a younger audience", Editable = false },
            };

            public TwitchAccount Account(string id) => Accounts.FirstOrDefault(a => a.Id == id);

            public string CategoryName(string id) => Categories.FirstOrDefault(c => c.Key == id).Value;

            private static TwitchAccount newAccount(string id, string login, string broadcasterType) => new TwitchAccount
            {
                Id = id,
                Login = login,
                BroadcasterType = broadcasterType,
                StreamKey = "live_" + id + "_" + Tokens.NewToken("sk"),
            };
        }

        #region Sign-in

        private static Response Token(Request r)
        {
            string clientId = r.Param("client_id");
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(r.Param("client_secret")))
                return error(400, "Bad Request", "missing client secret");

            TokenGrant grant;
            string grantType = r.Param("grant_type");
            if (grantType == "authorization_code")
            {
                AuthCode code = r.StandIn.SignIn.Redeem(Service, r.Param("code"), clientId, r.Param("redirect_uri"), null);
                if (code == null)
                    return error(400, "Bad Request", "Invalid authorization code");
                grant = r.StandIn.Tokens.Issue(Service, clientId, code.Subject, code.Scope, 14400);
            }
            else if (grantType == "refresh_token")
            {
                grant = r.StandIn.Tokens.Refresh(Service, r.Param("refresh_token"), clientId, 14400);
                if (grant == null)
                    return error(400, "Bad Request", "Invalid refresh token");
            }
            else
                return error(400, "Bad Request", "Invalid grant type");

            return Response.Json(200, new JObject
            {
                ["access_token"] = grant.AccessToken,
                ["expires_in"] = grant.ExpiresIn,
                ["refresh_token"] = grant.RefreshToken,
                ["scope"] = new JArray(scopes(grant).Cast<object>().ToArray()),
                ["token_type"] = "bearer",
            });
        }

        private static Response Validate(Request r)
        {
            TokenGrant grant = r.StandIn.Tokens.Find(Service, r.BearerToken);
            if (grant == null)
                return error(401, null, "invalid access token");
            var state = r.StandIn.State<TwitchState>();
            TwitchAccount account;
            lock (state.Sync)
                account = state.Account(grant.Subject);
            return Response.Json(200, new JObject
            {
                ["client_id"] = grant.ClientId,
                ["login"] = account == null ? "" : account.Login,
                ["scopes"] = new JArray(scopes(grant).Cast<object>().ToArray()),
                ["user_id"] = grant.Subject,
                ["expires_in"] = grant.ExpiresIn,
            });
        }

        #endregion

        #region Helix

        private static Response Users(Request r)
        {
            TokenGrant grant;
            Response denied = authorize(r, null, out grant);
            if (denied != null)
                return denied;
            var state = r.StandIn.State<TwitchState>();
            lock (state.Sync)
            {
                string[] logins = r.Query.GetValues("login");
                string[] ids = r.Query.GetValues("id");
                IEnumerable<TwitchAccount> found = logins == null && ids == null
                    ? state.Accounts.Where(a => a.Id == grant.Subject)
                    : state.Accounts.Where(a => (logins != null && logins.Any(l => string.Equals(l, a.Login, StringComparison.OrdinalIgnoreCase))) || (ids != null && ids.Contains(a.Id)));
                var data = new JArray();
                // Every user here gets an empty description and image URLs, zero views and the
                // same fixed creation time. Twitch gives each account its own.
                foreach (var a in found)
                    data.Add(new JObject
                    {
                        ["id"] = a.Id,
                        ["login"] = a.Login,
                        ["display_name"] = a.Login,
                        ["type"] = "",
                        ["broadcaster_type"] = a.BroadcasterType,
                        ["description"] = "",
                        ["profile_image_url"] = "",
                        ["offline_image_url"] = "",
                        ["view_count"] = 0,
                        ["email"] = a.Id == grant.Subject && hasScope(grant, "user:read:email") ? a.Login + "@users.twitch.example" : null,
                        ["created_at"] = "2020-01-01T00:00:00Z",
                    });
                return data.Count == 0 && logins == null && ids == null ? error(404, "Not Found", "user not found") : Response.Json(200, new JObject { ["data"] = data });
            }
        }

        private static Response Channels(Request r)
        {
            TokenGrant grant;
            Response denied = authorize(r, null, out grant);
            if (denied != null)
                return denied;
            string[] ids = r.Query.GetValues("broadcaster_id");
            if (ids == null || ids.Length == 0 || ids.Any(string.IsNullOrEmpty))
                return error(400, "Bad Request", "Missing required parameter \"broadcaster_id\"");
            var state = r.StandIn.State<TwitchState>();
            lock (state.Sync)
            {
                var data = new JArray();
                foreach (var a in state.Accounts.Where(a => ids.Contains(a.Id)))
                    data.Add(channelJson(state, a));
                return Response.Json(200, new JObject { ["data"] = data });
            }
        }

        /// <summary>
        /// Updates the token's own channel (broadcaster_id must be its user): title, game_id, tags,
        /// broadcaster_language, is_branded_content and content_classification_labels; 204.
        /// </summary>
        private static Response PatchChannel(Request r)
        {
            TokenGrant grant;
            Response denied = authorize(r, "channel:manage:broadcast", out grant);
            if (denied != null)
                return denied;
            string id = r.Param("broadcaster_id");
            if (string.IsNullOrEmpty(id))
                return error(400, "Bad Request", "Missing required parameter \"broadcaster_id\"");
            if (id != grant.Subject)
                return error(401, "Unauthorized", "The ID in broadcaster_id must match the user ID found in the request's OAuth token.");
            var body = r.Json() as JObject;
            if (body == null)
                return error(400, "Bad Request", "The request body is not a JSON object");

            var state = r.StandIn.State<TwitchState>();
            lock (state.Sync)
            {
                var account = state.Account(id);
                if (account == null)
                    return error(404, "Not Found", "channel not found");

                // Everything is checked first, so a refused patch changes nothing.
                string title = str(body["title"]);
                string gameId = str(body["game_id"]);
                string language = str(body["broadcaster_language"]);
                if (title != null && title.Length > 140)
                    return error(400, "Bad Request", "The title is too long");
                if (!string.IsNullOrEmpty(gameId) && gameId != "0" && state.CategoryName(gameId) == null)
                    return error(400, "Bad Request", "The specified game_id is invalid");
                if (!string.IsNullOrEmpty(language) && language != "other" && !isLanguageCode(language))
                    return error(400, "Bad Request", "The specified locale is invalid");

                List<string> tags = null;
                JToken tagsToken = body["tags"];
                if (tagsToken != null && tagsToken.Type == JTokenType.Array)
                {
                    tags = tagsToken.Select(t => (string)t).Where(t => t != null).ToList();
                    if (tags.Count > 10 || tags.Any(t => t.Length == 0 || t.Length > 25 || !t.All(char.IsLetterOrDigit)))
                        return error(400, "Bad Request", "The tags are invalid");
                }

                var labels = new List<KeyValuePair<string, bool>>();
                JToken labelsToken = body["content_classification_labels"];
                if (labelsToken != null && labelsToken.Type == JTokenType.Array)
                {
                    foreach (JToken l in labelsToken)
                    {
                        string labelId = str(l["id"]);
                        var label = state.Labels.FirstOrDefault(x => x.Id == labelId);
                        if (label == null)
                            return error(400, "Bad Request", "ContentClassificationLabels label provided is invalid");
                        if (!label.Editable)
                            return error(400, "Bad Request", "ContentClassificationLabels label provided is not editable by the caller");
                        labels.Add(new KeyValuePair<string, bool>(labelId, l["is_enabled"] != null && (bool)l["is_enabled"]));
                    }
                }

                // A delay in the body is ignored here. Twitch applies it for partners.
                if (title != null)
                    account.Title = title;
                if (gameId != null)
                    account.GameId = gameId == "0" ? "" : gameId;
                if (!string.IsNullOrEmpty(language))
                    account.Language = language;
                if (tags != null)
                    account.Tags = tags;
                if (body["is_branded_content"] != null && body["is_branded_content"].Type == JTokenType.Boolean)
                    account.BrandedContent = (bool)body["is_branded_content"];
                foreach (var l in labels)
                {
                    account.Labels.Remove(l.Key);
                    if (l.Value)
                        account.Labels.Add(l.Key);
                }
            }
            return Response.Empty(204);
        }

        /// <summary>
        /// Starts an ad on the token's own live channel: partners and affiliates only, at most one
        /// every 8 minutes, 30 to 180 seconds.
        /// </summary>
        private static Response Commercial(Request r)
        {
            TokenGrant grant;
            Response denied = authorize(r, "channel:edit:commercial", out grant);
            if (denied != null)
                return denied;
            var json = r.Json() as JObject;
            string id = json != null ? str(json["broadcaster_id"]) : r.Param("broadcaster_id");
            string lengthText = json != null ? str(json["length"]) : r.Param("length");
            int length;
            if (string.IsNullOrEmpty(id) || !int.TryParse(lengthText, NumberStyles.Integer, CultureInfo.InvariantCulture, out length))
                return error(400, "Bad Request", "Missing required parameter \"broadcaster_id\" or \"length\"");
            if (id != grant.Subject)
                return error(401, "Unauthorized", "The ID in broadcaster_id must match the user ID found in the request's OAuth token.");
            var state = r.StandIn.State<TwitchState>();
            lock (state.Sync)
            {
                var account = state.Account(id);
                if (account == null || (account.BroadcasterType != "partner" && account.BroadcasterType != "affiliate"))
                    return error(400, "Bad Request", "The broadcaster is not a partner or affiliate");
                if (!account.IsLive)
                    return error(400, "Bad Request", "The broadcaster is not streaming live");
                const int interval = 480;
                if (account.LastCommercial.HasValue)
                {
                    int wait = interval - (int)(DateTime.UtcNow - account.LastCommercial.Value).TotalSeconds;
                    if (wait > 0)
                        return error(429, "Too Many Requests", string.Format(CultureInfo.InvariantCulture, "Commercial cannot be run for another {0} seconds", wait));
                }
                length = Math.Max(30, Math.Min(180, length));
                // Twitch returns these fields inside a data array with one entry. Here they sit at
                // the top level of the answer.
                account.LastCommercial = DateTime.UtcNow;
                // The client reads the ad's fields at the top level of the answer.
                return Response.Json(200, new JObject
                {
                    ["length"] = length,
                    ["message"] = string.Format(CultureInfo.InvariantCulture, "Ad started: {0} seconds", length),
                    ["retry_after"] = interval,
                });
            }
        }

        private static Response StreamKey(Request r)
        {
            TokenGrant grant;
            Response denied = authorize(r, "channel:read:stream_key", out grant);
            if (denied != null)
                return denied;
            string id = r.Param("broadcaster_id");
            if (id != grant.Subject)
                return error(403, "Forbidden", "The ID in broadcaster_id must match the user ID found in the request's OAuth token.");
            var state = r.StandIn.State<TwitchState>();
            lock (state.Sync)
            {
                var account = state.Account(id);
                if (account == null)
                    return error(404, "Not Found", "channel not found");
                return Response.Json(200, new JObject { ["data"] = new JArray(new JObject { ["stream_key"] = account.StreamKey }) });
            }
        }

        private static Response Streams(Request r)
        {
            TokenGrant grant;
            Response denied = authorize(r, null, out grant);
            if (denied != null)
                return denied;
            // With no user_id, Twitch lists live streams from across the site. Here the answer is
            // then an empty list.
            string[] ids = r.Query.GetValues("user_id") ?? new string[0];
            var state = r.StandIn.State<TwitchState>();
            lock (state.Sync)
            {
                var data = new JArray();
                // is_mature is always false here and the thumbnail is always empty, whatever the
                // channel. Twitch fills both per stream.
                foreach (var a in state.Accounts.Where(a => a.IsLive && ids.Contains(a.Id)))
                    data.Add(new JObject
                    {
                        ["id"] = "4" + a.Id,
                        ["user_id"] = a.Id,
                        ["user_login"] = a.Login,
                        ["user_name"] = a.Login,
                        ["game_id"] = a.GameId,
                        ["game_name"] = state.CategoryName(a.GameId) ?? "",
                        ["type"] = "live",
                        ["title"] = a.Title,
                        ["viewer_count"] = a.ViewerCount,
                        ["started_at"] = a.StartedAt.Value.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                        ["language"] = a.Language,
                        ["thumbnail_url"] = "",
                        ["tag_ids"] = new JArray(),
                        ["tags"] = new JArray(a.Tags.Cast<object>().ToArray()),
                        ["is_mature"] = false,
                    });
                return Response.Json(200, new JObject { ["data"] = data, ["pagination"] = new JObject() });
            }
        }

        /// <summary>Categories whose name contains the query, case-insensitive.</summary>
        private static Response SearchCategories(Request r)
        {
            TokenGrant grant;
            Response denied = authorize(r, null, out grant);
            if (denied != null)
                return denied;
            string query = r.Param("query");
            if (string.IsNullOrWhiteSpace(query))
                return error(400, "Bad Request", "Missing required parameter \"query\"");
            query = query.Trim();
            var state = r.StandIn.State<TwitchState>();
            lock (state.Sync)
                return categoriesJson(state.Categories.Where(c => c.Value.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        private static Response Games(Request r)
        {
            TokenGrant grant;
            Response denied = authorize(r, null, out grant);
            if (denied != null)
                return denied;
            string[] ids = r.Query.GetValues("id");
            string[] names = r.Query.GetValues("name");
            // Twitch also accepts igdb_id. Here a request that gives only igdb_id is refused as
            // missing parameters.
            if (ids == null && names == null)
                return error(400, "Bad Request", "Missing required parameter \"id\" or \"name\"");
            var state = r.StandIn.State<TwitchState>();
            lock (state.Sync)
                return categoriesJson(state.Categories.Where(c => (ids != null && ids.Contains(c.Key)) || (names != null && names.Contains(c.Value))));
        }

        /// <summary>
        /// The locale parameter is ignored, so the labels always come in English. Twitch translates
        /// them by locale.
        /// </summary>
        private static Response Labels(Request r)
        {
            TokenGrant grant;
            Response denied = authorize(r, null, out grant);
            if (denied != null)
                return denied;
            var state = r.StandIn.State<TwitchState>();
            var data = new JArray();
            lock (state.Sync)
                foreach (var l in state.Labels)
                    data.Add(new JObject { ["id"] = l.Id, ["description"] = l.Description, ["name"] = l.Name });
            return Response.Json(200, new JObject { ["data"] = data });
        }

        #endregion

        #region Enhanced broadcasting

        /// <summary>
        /// The encoder setup for a multi-track stream, from what the client sends: the stream key
        /// (authentication) must be an account's; the encoders run on the composition GPU (NVIDIA:
        /// NVENC, AMD: AMF; another vendor or no GPU is refused); each canvas gets its own size as
        /// the top track and lower rungs of 1080, 720, 480, 360 and 160 lines under it, all at the
        /// canvas frame rate, up to maximum_video_tracks in all, with bitrates by pixel rate that
        /// fit maximum_aggregate_bitrate when it is given.
        /// </summary>
        private static Response GetClientConfiguration(Request r)
        {
            var body = r.Json() as JObject;
            if (body == null)
                return error(400, "Bad Request", "The request body is not a JSON object");
            var state = r.StandIn.State<TwitchState>();
            string key = str(body["authentication"]);
            TwitchAccount account;
            lock (state.Sync)
                account = string.IsNullOrEmpty(key) ? null : state.Accounts.FirstOrDefault(a => a.StreamKey == key);
            if (account == null)
                return configStatus(body, "error", "<p>The stream key is not valid. Sign in again to get your current stream key.</p>");

            var prefs = body["preferences"] as JObject ?? new JObject();
            var canvases = (prefs["canvases"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            if (canvases.Count == 0)
                return configStatus(body, "error", "<p>No canvas was described.</p>");

            var gpus = ((body["capabilities"] as JObject)?["gpu"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            int gpuIndex = prefs["composition_gpu_index"] != null && prefs["composition_gpu_index"].Type == JTokenType.Integer ? (int)prefs["composition_gpu_index"] : 0;
            JObject gpu = gpuIndex >= 0 && gpuIndex < gpus.Count ? gpus[gpuIndex] : null;
            int vendor = gpu != null && gpu["vendor_id"] != null ? (int)gpu["vendor_id"] : 0;
            string encoderType, preset, tune;
            if (vendor == 0x10DE)
            {
                encoderType = "jim_nvenc";
                preset = "p5";
                tune = "hq";
            }
            else if (vendor == 0x1002)
            {
                encoderType = "h264_texture_amf";
                preset = "quality";
                tune = null;
            }
            else
                return configStatus(body, "error", "<p>Enhanced broadcasting needs an NVIDIA or AMD graphics card for its encoders; none was found.</p>");

            int? maxTracks = intOrNull(prefs["maximum_video_tracks"]);
            int? maxBitrate = intOrNull(prefs["maximum_aggregate_bitrate"]);

            var tracks = new List<JObject>();
            for (int ci = 0; ci < canvases.Count; ci++)
            {
                var canvas = canvases[ci];
                int width = (int)canvas["width"], height = (int)canvas["height"];
                var fps = canvas["framerate"] as JObject;
                int num = fps != null ? (int)fps["numerator"] : 30, den = fps != null ? (int)fps["denominator"] : 1;
                if (width <= 0 || height <= 0 || num <= 0 || den <= 0)
                    return configStatus(body, "error", "<p>A canvas has no size or frame rate.</p>");
                double rate = (double)num / den;
                bool portrait = height > width;
                int lines = portrait ? width : height;
                var rungs = new List<int> { lines };
                rungs.AddRange(new[] { 1080, 720, 480, 360, 160 }.Where(l => l < lines));
                foreach (int rung in rungs)
                {
                    int w = even(portrait ? rung : (int)Math.Round((double)width * rung / height));
                    int h = even(portrait ? (int)Math.Round((double)height * rung / width) : rung);
                    tracks.Add(new JObject
                    {
                        ["type"] = encoderType,
                        ["width"] = w,
                        ["height"] = h,
                        ["framerate"] = new JObject { ["numerator"] = num, ["denominator"] = den },
                        ["canvas_index"] = ci,
                        ["source"] = rung == lines,
                        ["bitrate"] = bitrateFor(w, h, rate),
                    });
                }
            }

            // The top track of each canvas is kept first; lower rungs go while there are too many
            // tracks or the bitrates add up to more than allowed.
            var order = tracks.OrderBy(t => (bool)t["source"] ? 0 : 1).ThenByDescending(t => (int)t["bitrate"]).ToList();
            while (order.Count > canvases.Count && ((maxTracks.HasValue && maxTracks.Value > 0 && order.Count > maxTracks.Value) || (maxBitrate.HasValue && order.Sum(t => (int)t["bitrate"]) > maxBitrate.Value)))
                order.RemoveAt(order.Count - 1);
            if (maxBitrate.HasValue && order.Sum(t => (int)t["bitrate"]) > maxBitrate.Value)
                return configStatus(body, "error", "<p>The maximum bitrate is too low for the canvases.</p>");

            var encoders = new JArray();
            int trackId = 0;
            foreach (var t in tracks.Where(order.Contains))
            {
                encoders.Add(new JObject
                {
                    ["type"] = t["type"],
                    ["width"] = t["width"],
                    ["height"] = t["height"],
                    ["framerate"] = t["framerate"],
                    ["track_id"] = trackId++,
                    ["canvas_index"] = t["canvas_index"],
                    ["source"] = t["source"],
                    ["settings"] = new JObject
                    {
                        ["bf"] = 2,
                        ["bitrate"] = t["bitrate"],
                        ["keyint_sec"] = 2,
                        ["rate_control"] = "CBR",
                        ["multipass"] = "qres",
                        ["preset"] = preset,
                        ["profile"] = "high",
                        ["tune"] = tune,
                        ["lookahead"] = false,
                        ["adaptive_quantization"] = false,
                    },
                });
            }

            var live = new JArray(new JObject { ["codec"] = "aac", ["track_id"] = trackId, ["channels"] = 2, ["settings"] = new JObject { ["bitrate"] = 160 } });
            var audio = new JObject { ["live"] = live };
            if (prefs["vod_track_audio"] != null && (bool)prefs["vod_track_audio"])
                audio["vod"] = new JArray(new JObject { ["codec"] = "aac", ["track_id"] = trackId + 1, ["channels"] = 2, ["settings"] = new JObject { ["bitrate"] = 128 } });

            var ivs = r.StandIn.State<Ivs.IvsState>();
            string host;
            lock (ivs.Sync)
                host = ivs.IngestList.OrderByDescending(i => i.Default).ThenBy(i => i.Priority).First().HostName;
            return Response.Json(200, new JObject
            {
                ["meta"] = meta(body),
                ["encoder_configurations"] = encoders,
                ["audio_configurations"] = audio,
                ["ingest_endpoints"] = new JArray(
                    new JObject { ["protocol"] = "RTMP", ["url_template"] = "rtmp://" + host + "/app/{stream_key}", ["authentication"] = key },
                    new JObject { ["protocol"] = "RTMPS", ["url_template"] = "rtmps://" + host + ":443/app/{stream_key}", ["authentication"] = key }),
                ["status"] = null,
            });
        }

        /// <summary>Kbps for a track: about 0.05 bits per pixel, 300 to 8000.</summary>
        private static int bitrateFor(int width, int height, double fps)
        {
            double kbps = width * (double)height * fps * 0.05 / 1000;
            return (int)Math.Max(300, Math.Min(8000, Math.Round(kbps / 50) * 50));
        }

        private static int even(int v) => v - (v % 2);

        private static Response configStatus(JObject request, string result, string html)
        {
            return Response.Json(200, new JObject
            {
                ["meta"] = meta(request),
                ["encoder_configurations"] = new JArray(),
                ["ingest_endpoints"] = new JArray(),
                ["status"] = new JObject { ["result"] = result, ["html_en_us"] = html },
            });
        }

        private static JObject meta(JObject request) => new JObject
        {
            ["config_id"] = Guid.NewGuid().ToString("D"),
            ["schema_version"] = str(request["schema_version"]) ?? "2025-01-25",
            ["service"] = str(request["service"]) ?? "IVS",
        };

        #endregion

        private static Response SetLive(Request r, bool live)
        {
            var state = r.StandIn.State<TwitchState>();
            lock (state.Sync)
            {
                var account = state.Account(r.Param("user_id") ?? state.SignedInUserId);
                if (account == null)
                    return error(404, "Not Found", "user not found");
                if (live)
                {
                    if (!account.IsLive)
                        account.StartedAt = DateTime.UtcNow;
                    account.IsLive = true;
                    int viewers;
                    if (int.TryParse(r.Param("viewers"), NumberStyles.Integer, CultureInfo.InvariantCulture, out viewers))
                        account.ViewerCount = viewers;
                }
                else
                {
                    account.IsLive = false;
                    account.ViewerCount = 0;
                    account.StartedAt = null;
                }
                return Response.Json(200, new JObject { ["user_id"] = account.Id, ["is_live"] = account.IsLive, ["viewer_count"] = account.ViewerCount });
            }
        }

        #region Helpers

        /// <summary>Helix needs the Client-ID header and a valid bearer token (with scope when given).</summary>
        private static Response authorize(Request r, string scope, out TokenGrant grant)
        {
            grant = null;
            if (string.IsNullOrEmpty(r.Header("Client-ID")))
                return error(401, "Unauthorized", "Client ID is missing");
            grant = r.StandIn.Tokens.Find(Service, r.BearerToken);
            if (grant == null)
                return error(401, "Unauthorized", "Invalid OAuth token");
            if (grant.ClientId != r.Header("Client-ID"))
                return error(401, "Unauthorized", "Client ID and OAuth token do not match");
            if (scope != null && !hasScope(grant, scope))
                return error(401, "Unauthorized", "Missing scope: " + scope);
            return null;
        }

        private static IEnumerable<string> scopes(TokenGrant grant) =>
            (grant.Scope ?? "").Split(new[] { ' ', '+', ',' }, StringSplitOptions.RemoveEmptyEntries);

        private static bool hasScope(TokenGrant grant, string scope) => scopes(grant).Contains(scope);

        private static bool isLanguageCode(string code) =>
            code.Length == 2 && CultureInfo.GetCultures(CultureTypes.NeutralCultures).Any(c => c.TwoLetterISOLanguageName == code);

        private static JObject channelJson(TwitchState state, TwitchAccount a) => new JObject
        {
            ["broadcaster_id"] = a.Id,
            ["broadcaster_login"] = a.Login,
            ["broadcaster_name"] = a.Login,
            ["broadcaster_language"] = a.Language,
            ["game_id"] = a.GameId,
            ["game_name"] = state.CategoryName(a.GameId) ?? "",
            ["title"] = a.Title,
            ["delay"] = 0,
            ["tags"] = new JArray(a.Tags.Cast<object>().ToArray()),
            ["content_classification_labels"] = new JArray(a.Labels.Cast<object>().ToArray()),
            ["is_branded_content"] = a.BrandedContent,
        };

        private static Response categoriesJson(IEnumerable<KeyValuePair<string, string>> categories)
        {
            var data = new JArray();
            foreach (var c in categories)
                data.Add(new JObject { ["id"] = c.Key, ["name"] = c.Value, ["box_art_url"] = "" });
            return Response.Json(200, new JObject { ["data"] = data, ["pagination"] = new JObject() });
        }

        private static string str(JToken t) => t == null || t.Type == JTokenType.Null ? null : (string)t;

        private static int? intOrNull(JToken t) => t == null || t.Type != JTokenType.Integer ? (int?)null : (int)t;

        /// <summary>Helix's error shape: error, status, message.</summary>
        private static Response error(int status, string error, string message)
        {
            var body = new JObject();
            if (error != null)
                body["error"] = error;
            body["status"] = status;
            body["message"] = message;
            return Response.Json(status, body);
        }

        #endregion
    }
}
