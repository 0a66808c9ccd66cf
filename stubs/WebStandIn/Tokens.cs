// Part of the web stand-in (stubs/WebStandIn): the access and refresh tokens that the stand-in's
// services issued, shared by all of them (each keyed by its service name).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace WebStandIn
{
    public sealed class TokenGrant
    {
        public string Service { get; internal set; }
        public string ClientId { get; internal set; }
        /// <summary>The account (user id) the token stands for.</summary>
        public string Subject { get; internal set; }
        public string Scope { get; internal set; }
        public string AccessToken { get; internal set; }
        public string RefreshToken { get; internal set; }
        public DateTime Expires { get; internal set; }
        public bool Revoked { get; internal set; }

        /// <summary>Seconds left, never below 0.</summary>
        public int ExpiresIn => Math.Max(0, (int)(Expires - DateTime.UtcNow).TotalSeconds);
    }

    public sealed class Tokens
    {
        private readonly Dictionary<string, TokenGrant> byAccess = new Dictionary<string, TokenGrant>();
        private readonly Dictionary<string, TokenGrant> byRefresh = new Dictionary<string, TokenGrant>();
        private readonly object sync = new object();

        /// <summary>A random URL-safe token, prefixed (e.g. "at", "rt", "code").</summary>
        public static string NewToken(string prefix)
        {
            var bytes = new byte[24];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return prefix + "_" + Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public TokenGrant Issue(string service, string clientId, string subject, string scope, int lifetimeSeconds = 3600)
        {
            var grant = new TokenGrant
            {
                Service = service,
                ClientId = clientId,
                Subject = subject,
                Scope = scope,
                AccessToken = NewToken("at"),
                RefreshToken = NewToken("rt"),
                Expires = DateTime.UtcNow.AddSeconds(lifetimeSeconds),
            };
            lock (sync)
            {
                byAccess[grant.AccessToken] = grant;
                byRefresh[grant.RefreshToken] = grant;
            }
            return grant;
        }

        /// <summary>The grant of a live (issued, unexpired, unrevoked) access token of service, else null.</summary>
        public TokenGrant Find(string service, string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken))
                return null;
            lock (sync)
            {
                TokenGrant grant;
                return byAccess.TryGetValue(accessToken, out grant) && grant.Service == service && !grant.Revoked && grant.Expires > DateTime.UtcNow
                    ? grant : null;
            }
        }

        /// <summary>
        /// New tokens for a refresh token of service (and of clientId, when given); the old pair stops
        /// working. Null when the refresh token is unknown or revoked.
        /// </summary>
        public TokenGrant Refresh(string service, string refreshToken, string clientId = null, int lifetimeSeconds = 3600)
        {
            if (string.IsNullOrEmpty(refreshToken))
                return null;
            TokenGrant old;
            lock (sync)
            {
                if (!byRefresh.TryGetValue(refreshToken, out old) || old.Service != service || old.Revoked
                    || (clientId != null && old.ClientId != null && clientId != old.ClientId))
                    return null;
                old.Revoked = true;
            }
            return Issue(service, old.ClientId, old.Subject, old.Scope, lifetimeSeconds);
        }

        /// <summary>Revokes the pair that token (access or refresh) belongs to; false when unknown.</summary>
        public bool Revoke(string service, string token)
        {
            if (string.IsNullOrEmpty(token))
                return false;
            lock (sync)
            {
                TokenGrant grant;
                if ((byAccess.TryGetValue(token, out grant) || byRefresh.TryGetValue(token, out grant)) && grant.Service == service && !grant.Revoked)
                {
                    grant.Revoked = true;
                    return true;
                }
                return false;
            }
        }
    }
}
