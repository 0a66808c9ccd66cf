// Part of the web stand-in (stubs/WebStandIn): the product backend's social token lookups that the
// framework calls (OAuth.GetTokenDetails3/4/5 through OAuthBase, at XSBaseWebURL's default
// www.quamelix.example, and at 127.0.0.1 for a run that sets XSBASEWEBURL to the stand-in). The backend
// keeps, per product account (its app token, sent as "Authorization: token X"), the social accounts
// linked to it; a link is added as the product's web site would after a social sign-in:
// POST api/auth/social {"type","social_account_id","account_type","access_token","refresh_token",
// "expires_in","scopes","details":{"id","name","email"}}, which also opens the account of a new app token.
//   GET api/auth/social?type=T        the account's links of type T (OAuthSocial1)
//   GET api/auth/social/{id}          one link (OAuthSocial2)
//   GET api/auth/social/token?type=T[&account_type=A][&social_account_id=S][&scopes=a,b]  the link that
//                                     matches, whose scopes hold those asked for (OAuthSocial2)
// Answers carry statusCode (and errors) in the body as the framework reads them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WebStandIn.Services
{
    public sealed class ProductBackend : IService
    {
        public const string WebHost = "www.quamelix.example";
        private const string Social = "/api/auth/social";

        public sealed class SocialLink
        {
            public string Id;
            public string Type;
            public string SocialAccountId;
            public int AccountType;
            public string AccessToken;
            public string RefreshToken;
            public double ExpiresIn;
            public string Scopes;
            public string Details;
        }

        public sealed class BackendState
        {
            public readonly object Sync = new object();
            public readonly Dictionary<string, List<SocialLink>> LinksByAppToken = new Dictionary<string, List<SocialLink>>();
            public int NextId = 1;
        }

        public void Register(Router router)
        {
            foreach (string host in new[] { WebHost, "127.0.0.1" })
            {
                router.Map(host, "GET", Social + "/token", Token);
                router.Map(host, "GET", Social, Get);
                router.Map(host, "POST", Social, Link);
            }
            router.Map(WebHost, "/", r => error(404, "Not found: " + r.Path));
        }

        private static Response error(int status, string message)
        {
            return Response.Json(status, new JObject { ["statusCode"] = status, ["errors"] = new JArray(message), ["data"] = null });
        }

        private static JObject toJson(SocialLink link)
        {
            return new JObject
            {
                ["id"] = link.Id,
                ["type"] = link.Type,
                ["social_account_id"] = link.SocialAccountId,
                ["account_type"] = link.AccountType,
                ["access_token"] = link.AccessToken,
                ["refresh_token"] = link.RefreshToken,
                ["expires_in"] = link.ExpiresIn,
                ["scopes"] = link.Scopes,
                ["details"] = link.Details,
            };
        }

        private static Response ok(JToken data) => Response.Json(200, new JObject { ["statusCode"] = 200, ["errors"] = null, ["data"] = data });

        /// <summary>The links of the request's app token, or null when the token has no account.</summary>
        private static List<SocialLink> links(Request r, BackendState state)
        {
            string appToken = r.BearerToken;
            List<SocialLink> list;
            return appToken != null && state.LinksByAppToken.TryGetValue(appToken, out list) ? list : null;
        }

        private static string[] scopeList(string scopes)
        {
            return (scopes ?? "").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private Response Get(Request r)
        {
            var state = r.StandIn.State<BackendState>();
            string[] rest = r.SegmentsAfter(Social);
            lock (state.Sync)
            {
                List<SocialLink> list = links(r, state);
                if (list == null)
                    return error(401, "Invalid app token");
                if (rest.Length == 0)
                {
                    string type = r.Query["type"];
                    if (string.IsNullOrEmpty(type))
                        return error(400, "type is required");
                    return ok(new JArray(list.Where(l => l.Type == type).Select(toJson)));
                }
                if (rest.Length > 1)
                    return error(404, "Not found: " + r.Path);
                SocialLink link = list.FirstOrDefault(l => l.Id == rest[0]);
                return link == null ? error(404, "No social account " + rest[0]) : ok(toJson(link));
            }
        }

        private Response Token(Request r)
        {
            var state = r.StandIn.State<BackendState>();
            string type = r.Query["type"];
            if (string.IsNullOrEmpty(type))
                return error(400, "type is required");
            string accountType = r.Query["account_type"];
            string socialAccountId = r.Query["social_account_id"];
            string scopes = r.Query["scopes"];
            int wantedAccountType = 0;
            if (!string.IsNullOrEmpty(accountType) && !int.TryParse(accountType, NumberStyles.Integer, CultureInfo.InvariantCulture, out wantedAccountType))
                return error(400, "account_type must be a number");
            lock (state.Sync)
            {
                List<SocialLink> list = links(r, state);
                if (list == null)
                    return error(401, "Invalid app token");
                SocialLink link = list.FirstOrDefault(l => l.Type == type
                    && (string.IsNullOrEmpty(accountType) || l.AccountType == wantedAccountType)
                    && (string.IsNullOrEmpty(socialAccountId) || l.SocialAccountId == socialAccountId));
                if (link == null)
                    return error(404, "No " + type + " account is linked");
                if (scopes != null)
                {
                    string[] missing = scopeList(scopes).Except(scopeList(link.Scopes)).ToArray();
                    if (missing.Length > 0)
                        return error(403, "The token lacks the scopes " + string.Join(",", missing));
                }
                return ok(toJson(link));
            }
        }

        private Response Link(Request r)
        {
            var state = r.StandIn.State<BackendState>();
            if (r.SegmentsAfter(Social).Length > 0)
                return error(404, "Not found: " + r.Path);
            string appToken = r.BearerToken;
            if (appToken == null)
                return error(401, "An app token is required");
            var body = r.Json() as JObject;
            string type = (string)body?["type"];
            string accessToken = (string)body?["access_token"];
            if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(accessToken))
                return error(400, "type and access_token are required");
            JToken details = body["details"];
            int accountType;
            if (!int.TryParse((string)body["account_type"] ?? "0", NumberStyles.Integer, CultureInfo.InvariantCulture, out accountType))
                return error(400, "account_type must be a number");
            double expiresIn;
            double.TryParse((string)body["expires_in"] ?? "0", NumberStyles.Float, CultureInfo.InvariantCulture, out expiresIn);
            lock (state.Sync)
            {
                List<SocialLink> list;
                if (!state.LinksByAppToken.TryGetValue(appToken, out list))
                    state.LinksByAppToken[appToken] = list = new List<SocialLink>();
                var link = new SocialLink
                {
                    Id = (state.NextId++).ToString(CultureInfo.InvariantCulture),
                    Type = type,
                    SocialAccountId = (string)body["social_account_id"] ?? (string)details?["id"],
                    AccountType = accountType,
                    AccessToken = accessToken,
                    RefreshToken = (string)body["refresh_token"],
                    ExpiresIn = expiresIn,
                    Scopes = (string)body["scopes"],
                    Details = details == null ? null : details.Type == JTokenType.String ? (string)details : details.ToString(Newtonsoft.Json.Formatting.None),
                };
                // Linking the same social account again replaces its record.
                list.RemoveAll(l => l.Type == link.Type && l.SocialAccountId != null && l.SocialAccountId == link.SocialAccountId);
                list.Add(link);
                return Response.Json(201, new JObject { ["statusCode"] = 201, ["errors"] = null, ["data"] = toJson(link) });
            }
        }
    }
}
