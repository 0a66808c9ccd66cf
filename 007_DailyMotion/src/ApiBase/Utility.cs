using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace DailyMotion.ApiBase
{
    /// <summary>
    /// Static helpers of the Dailymotion API layer: query strings and form values, URL encoding,
    /// JSON, Unix time stamps, reading a response stream, the UI thread and debug output.
    /// </summary>
    public static class Utility
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static readonly char[] Rfc3986ReservedChars = { '!', '*', '\'', '(', ')' };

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

        /// <summary>
        /// Escapes one path segment or value (e.g. a video id in "video/{id}").
        /// </summary>
        public static string UrlEncode(string value)
        {
            return EscapeUriDataStringRfc3986(value ?? string.Empty);
        }

        public static NameValueCollection ToNameValueCollection(this IDictionary<string, string> dictionary)
        {
            var collection = new NameValueCollection();
            if (dictionary != null)
                foreach (var pair in dictionary)
                    collection.Add(pair.Key, pair.Value);
            return collection;
        }

        /// <summary>
        /// The names and values of a collection (e.g. a WebClient's headers); a repeated name keeps
        /// its values joined by commas, as NameValueCollection gives them.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(this NameValueCollection collection)
        {
            var dictionary = new Dictionary<string, string>();
            if (collection != null)
                foreach (string key in collection.AllKeys.Where(k => k != null))
                    dictionary[key] = collection[key];
            return dictionary;
        }

        public static string ToQueryString(this IDictionary<string, string> dictionary)
        {
            if (dictionary == null) return string.Empty;
            return string.Join("&", dictionary.Select(pair => pair.Key.EscapeUriDataStringRfc3986() + "=" + (pair.Value ?? string.Empty).EscapeUriDataStringRfc3986()));
        }

        public static string SerializeToJson(object obj)
        {
            return BriviRa.Quamelix.AddinFramework.Utils.ToJson(obj);
        }

        /// <summary>
        /// The local time of the given seconds since 1970-01-01 UTC (compared with DateTime.Now by
        /// the callers).
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(this long unixTimeStamp)
        {
            return UnixEpoch.AddSeconds(unixTimeStamp).ToLocalTime();
        }

        public static bool NotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// True for an absolute rtmp:// or rtmps:// URL with a host.
        /// </summary>
        public static bool IsValidRtmpUrl(this string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == "rtmp" || uri.Scheme == "rtmps")
                && !string.IsNullOrEmpty(uri.Host);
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

        /// <summary>
        /// Runs the action on the control's UI thread, waiting for it.
        /// </summary>
        public static void InvokeIfRequired(Control control, Action action)
        {
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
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
