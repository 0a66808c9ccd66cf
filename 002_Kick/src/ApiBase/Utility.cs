using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Kick.ApiBase
{
    /// <summary>
    /// Static helpers of the Kick API layer: query strings, Unix time stamps, the PKCE verifier and
    /// challenge, reading a response stream and debug output.
    /// </summary>
    public static class Utility
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static readonly char[] Rfc3986ReservedChars = { '!', '*', '\'', '(', ')' };

        private const string CodeVerifierChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._~";

        /// <summary>
        /// Escapes a value for a URI per RFC 3986, which also escapes the characters that
        /// Uri.EscapeDataString leaves alone under RFC 2396.
        /// </summary>
        public static string EscapeUriDataStringRfc3986(this string value)
        {
            if (value == null) return null;
            var escaped = new StringBuilder(Uri.EscapeDataString(value));
            foreach (var c in Rfc3986ReservedChars)
                escaped.Replace(c.ToString(), Uri.HexEscape(c));
            return escaped.ToString();
        }

        public static NameValueCollection ToNameValueCollection(this IDictionary<string, string> dictionary)
        {
            var collection = new NameValueCollection();
            if (dictionary != null)
                foreach (var pair in dictionary)
                    collection.Add(pair.Key, pair.Value);
            return collection;
        }

        public static string ToQueryString(this IDictionary<string, string> dictionary)
        {
            if (dictionary == null) return string.Empty;
            return string.Join("&", dictionary.Select(pair => pair.Key.EscapeUriDataStringRfc3986() + "=" + (pair.Value ?? string.Empty).EscapeUriDataStringRfc3986()));
        }

        /// <summary>
        /// Whole seconds since 1970-01-01 UTC.
        /// </summary>
        public static long DateTimeToUnixTimeStamp(DateTime dateTime)
        {
            return (long)Math.Floor((dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds);
        }

        /// <summary>
        /// Returns the UTC time of the given seconds since 1970-01-01 UTC.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(long unixTimeStamp)
        {
            return UnixEpoch.AddSeconds(unixTimeStamp);
        }

        /// <summary>
        /// A random PKCE code verifier of 64 unreserved characters (RFC 7636 allows 43 to 128).
        /// </summary>
        public static string GenerateCodeVerifier()
        {
            var bytes = new byte[64];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            var verifier = new StringBuilder(bytes.Length);
            foreach (var b in bytes)
                verifier.Append(CodeVerifierChars[b % CodeVerifierChars.Length]);
            return verifier.ToString();
        }

        /// <summary>
        /// The S256 code challenge of a verifier: BASE64URL(SHA256(ASCII(verifier))) without padding.
        /// </summary>
        public static string CreateCodeChallenge(string codeVerifier)
        {
            using (var sha256 = SHA256.Create())
            {
                var hash = sha256.ComputeHash(Encoding.ASCII.GetBytes(codeVerifier));
                return Convert.ToBase64String(hash).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        /// <summary>
        /// Reads the whole stream as UTF-8 text; null when there is no stream.
        /// </summary>
        public static string GenerateStringFromStream(Stream stream)
        {
            if (stream == null) return null;
            using (var reader = new StreamReader(stream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        public static void WriteToDebugView(string message, string label = null)
        {
            BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(message, label);
        }

        public static void WriteException(Exception e)
        {
            WriteToDebugView(e.ToString());
        }
    }
}
