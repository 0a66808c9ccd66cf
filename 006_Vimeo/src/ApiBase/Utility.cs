using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Vimeo.ApiBase
{
    /// <summary>
    /// Static helpers of the Vimeo API layer and its forms: query strings, reading a response
    /// stream, exception messages, running on a control's thread and debug output.
    /// </summary>
    public static class Utility
    {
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
        /// Reads the whole stream as UTF-8 text; null when there is no stream.
        /// </summary>
        public static string GenerateStringFromStream(Stream stream)
        {
            if (stream == null) return null;
            using (var reader = new StreamReader(stream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// The message of the exception and of each exception inside it, one a line, indented by
        /// its depth (level is the depth of the outermost one); a message that repeats the one
        /// before it is left out.
        /// </summary>
        public static string GetExceptionMessages(Exception e, int level = 0)
        {
            var lines = new List<string>();
            string last = null;
            for (; e != null; e = e.InnerException, level++)
            {
                if (string.IsNullOrEmpty(e.Message) || e.Message == last)
                    continue;
                lines.Add(new string(' ', level * 2) + e.Message);
                last = e.Message;
            }
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Runs the action on the control's thread, waiting for it.
        /// </summary>
        public static void InvokeIfRequired(Control control, Action action)
        {
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }

        /// <summary>
        /// Runs the action on the control's thread; from another thread it is queued without
        /// waiting.
        /// </summary>
        public static void BeginInvokeIfRequired(this Control control, Action action)
        {
            if (control.InvokeRequired)
                control.BeginInvoke(action);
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
