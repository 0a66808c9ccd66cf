using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace QuameLix.CommonUtils
{
    public static class Utils
    {
        /// <summary>
        /// Runs the action with the main window of the process whose id is given (as a string) as owner.
        /// When waitForWindow is set, waits until that process shows a main window or ends. The action is
        /// not called when the id is not a running process or it has no window.
        /// </summary>
        public static void DoActionWithNativeWindowFromProcessId(string processId, bool waitForWindow, Action<IWin32Window> action)
        {
            int id;
            if (action == null || !int.TryParse(processId, out id))
            {
                return;
            }
            System.Diagnostics.Process process;
            try
            {
                process = System.Diagnostics.Process.GetProcessById(id);
            }
            catch (ArgumentException)
            {
                return;
            }
            using (process)
            {
                IntPtr handle = process.MainWindowHandle;
                while (handle == IntPtr.Zero && waitForWindow && !process.HasExited)
                {
                    Thread.Sleep(100);
                    process.Refresh();
                    handle = process.MainWindowHandle;
                }
                if (handle == IntPtr.Zero)
                {
                    return;
                }
                NativeWindow window = new NativeWindow();
                window.AssignHandle(handle);
                try
                {
                    action(window);
                }
                finally
                {
                    window.ReleaseHandle();
                }
            }
        }
        /// <summary>
        /// Adds "name=value" query strings to url. With escapeValues each value is URI-escaped; with
        /// replaceExisting a name that the query already holds is replaced, else it is added again.
        /// Returns the URL in its escaped, well-formed form.
        /// </summary>
        public static string AddQueryStrings(string url, bool escapeValues, bool replaceExisting, params string[] queryStrings)
        {
            var builder = new UriBuilder(url);
            var pairs = new System.Collections.Generic.List<string>(builder.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries));
            foreach (string queryString in queryStrings)
            {
                string[] nameValue = queryString.Split(new[] { '=' }, 2);
                string name = nameValue[0];
                string value = nameValue.Length > 1 ? nameValue[1] : string.Empty;
                if (escapeValues)
                    value = Uri.EscapeDataString(value);
                if (replaceExisting)
                    pairs.RemoveAll(pair => pair.Split('=')[0] == name);
                pairs.Add(name + "=" + value);
            }
            builder.Query = string.Join("&", pairs);
            return builder.Uri.AbsoluteUri;
        }

        /// <summary>
        /// The object serialized as JSON (Json.NET, default settings).
        /// </summary>
        public static string ToJson(object obj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// The text as a quoted JavaScript/JSON string literal: quotes, backslashes and control
        /// characters escaped, characters outside ASCII as \uXXXX; null gives "".
        /// </summary>
        public static string EncodeJsString(string s)
        {
            var sb = new System.Text.StringBuilder("\"");
            foreach (char c in s ?? string.Empty)
            {
                switch (c)
                {
                    case '\"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ' || c > '~')
                            sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "\\u{0:x4}", (int)c);
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }

        /// <summary>
        /// The name with every character that a file name or path may not hold replaced by replacement.
        /// </summary>
        public static string ReplaceInvalidPathFileCharacters(string name, string replacement)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            var invalid = new System.Collections.Generic.HashSet<char>(System.IO.Path.GetInvalidFileNameChars());
            invalid.UnionWith(System.IO.Path.GetInvalidPathChars());
            // Also the characters Windows refuses, whatever the platform this runs on.
            invalid.UnionWith("<>:\"/\\|?*");
            var sb = new System.Text.StringBuilder(name.Length);
            foreach (char c in name)
            {
                if (invalid.Contains(c) || c < ' ')
                    sb.Append(replacement);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Splits start arguments into a dictionary. An argument starting with one of the three prefixes
        /// ("p:name=value") goes into that prefix's dictionary as name → value and into the result as
        /// "p:name" → value; any other splits at its first "=" or ":" ("PID:12" gives PID → 12). Prefixes
        /// match ignoring case, a null prefix or dictionary is skipped, and the first of two equal keys wins.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> SplitStartArgs(string[] args,
            string prefix1, System.Collections.Generic.Dictionary<string, string> dict1,
            string prefix2, System.Collections.Generic.Dictionary<string, string> dict2,
            string prefix3, System.Collections.Generic.Dictionary<string, string> dict3)
        {
            var result = new System.Collections.Generic.Dictionary<string, string>();
            if (args == null)
                return result;
            var groups = new[]
            {
                new System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.Dictionary<string, string>>(prefix1, dict1),
                new System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.Dictionary<string, string>>(prefix2, dict2),
                new System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.Dictionary<string, string>>(prefix3, dict3)
            };
            foreach (string arg in args)
            {
                if (string.IsNullOrEmpty(arg))
                    continue;
                string prefix = null;
                System.Collections.Generic.Dictionary<string, string> dict = null;
                foreach (var g in groups)
                {
                    if (!string.IsNullOrEmpty(g.Key) && arg.StartsWith(g.Key, StringComparison.InvariantCultureIgnoreCase)
                        && (prefix == null || g.Key.Length > prefix.Length))
                    {
                        prefix = g.Key;
                        dict = g.Value;
                    }
                }
                if (prefix != null)
                {
                    var rest = arg.Substring(prefix.Length);
                    int eq = rest.IndexOf('=');
                    var name = eq < 0 ? rest : rest.Substring(0, eq);
                    var value = eq < 0 ? "" : rest.Substring(eq + 1);
                    if (string.IsNullOrEmpty(name))
                        continue;
                    if (dict != null && !dict.ContainsKey(name))
                        dict.Add(name, value);
                    var key = prefix + name;
                    if (!result.ContainsKey(key))
                        result.Add(key, value);
                }
                else
                {
                    var parts = arg.Split(new[] { "=", ":" }, 2, StringSplitOptions.None);
                    if (!string.IsNullOrEmpty(parts[0]) && !result.ContainsKey(parts[0]))
                        result.Add(parts[0], parts.Length > 1 ? parts[1] : "");
                }
            }
            return result;
        }
    }
}
