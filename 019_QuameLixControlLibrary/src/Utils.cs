using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace QuameLix.ControlLibrary
{
    public static class Utils
    {
        private static readonly object debugViewFileLock = new object();

        /// <summary>
        /// Writes the message to the debug output (DebugView) when its label (null meaning "default") is
        /// among those that CefControl.DebugLevel lets through, and also appends it to
        /// StaticClass.LogFileFullPath when StaticClass.WriteToDebugViewFile is set.
        /// </summary>
        public static void WriteToDebugView(string message, string label = null)
        {
            if (string.IsNullOrEmpty(label))
                label = "default";
            if (!IsDebugLabelOn(label))
                return;

            string line = string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", label, message);
            Trace.WriteLine(line);

            string logFile = Classes.StaticClass.LogFileFullPath;
            if (Classes.StaticClass.WriteToDebugViewFile && !string.IsNullOrEmpty(logFile))
            {
                try
                {
                    lock (debugViewFileLock)
                    {
                        File.AppendAllText(logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ", CultureInfo.InvariantCulture) + line + Environment.NewLine);
                    }
                }
                catch (Exception)
                {
                    // the debug log is best effort
                }
            }
        }

        /// <summary>
        /// Processes the waiting window messages once. Returns true when the message pump can no
        /// longer run (the caller's wait loop should stop), else false.
        /// </summary>
        public static bool DoEvents()
        {
            try
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(1);
                return false;
            }
            catch (ObjectDisposedException)
            {
                return true;
            }
        }

        /// <summary>
        /// The name=value pairs of a query string (a leading '?' is skipped), unescaped; a later
        /// repeat of a name wins.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> SplitQueryString(string query)
        {
            var result = new System.Collections.Generic.Dictionary<string, string>();
            var pairs = System.Web.HttpUtility.ParseQueryString(query ?? "");
            foreach (string name in pairs.AllKeys)
            {
                if (name != null)
                    result[name] = pairs[name];
            }
            return result;
        }

        /// <summary>
        /// The name=value pairs of a query string; unescaped as SplitQueryString(string) does when
        /// unescape is set, else with the names and values as they stand.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> SplitQueryString(this string query, bool unescape)
        {
            if (unescape)
                return SplitQueryString(query);
            var result = new System.Collections.Generic.Dictionary<string, string>();
            foreach (var pair in (query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                result[eq < 0 ? pair : pair.Substring(0, eq)] = eq < 0 ? "" : pair.Substring(eq + 1);
            }
            return result;
        }

        /// <summary>
        /// Uri.UnescapeDataString that gives the text back as it is when it can't be unescaped.
        /// Null gives null.
        /// </summary>
        public static string SafeUnescapeDataString(this string s)
        {
            if (s == null) return null;
            try
            {
                return Uri.UnescapeDataString(s);
            }
            catch (Exception)
            {
                return s;
            }
        }

        /// <summary>
        /// Opens the address in the user's browser (off Windows through xdg-open, which Mono no
        /// longer calls by itself).
        /// </summary>
        public static void OpenLinkInBrowser(string url)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + url + "\"") { UseShellExecute = false });
            else
                Process.Start(url);
        }

        /// <summary>
        /// Writes an exception with what happened to the debug view ("exception"); never throws.
        /// </summary>
        public static void LogException(Exception ex, string whatHappened = "")
        {
            try
            {
                WriteToDebugView(string.Format("{0}{1}{2}", whatHappened, Environment.NewLine, ex), "exception");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Logs the exception as LogException does and, with showErrorMsgBox, also shows what
        /// happened and the error in a message box. False when that fails.
        /// </summary>
        public static bool ShowException(Exception ex, string whatHappened = "", bool showErrorMsgBox = false)
        {
            LogException(ex, whatHappened);
            try
            {
                if (showErrorMsgBox)
                    frmMessageBox.Show(string.Format("{0}{1}{1}{2}", whatHappened, Environment.NewLine, ex == null ? "" : ex.Message), "",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Puts image on the button, when one is given (null keeps the button as it is).
        /// </summary>
        public static void PatchButton(System.Windows.Forms.Button button, System.Drawing.Image image)
        {
            if (button != null && image != null)
                button.Image = image;
        }

        /// <summary>
        /// The address of a page to load in a CefControl. The embedded browser's remote debugger
        /// (which would take the page from a debugging server instead) is not here, so the address
        /// is given back as it is.
        /// </summary>
        public static string HandleRemoteDebugQuameLix(string url)
        {
            return url;
        }

        /// <summary>
        /// Packs two 16-bit words into a 32-bit value, low word first.
        /// </summary>
        public static int MakeDWord(int lowWord, int highWord)
        {
            return (lowWord & 0xFFFF) | (highWord << 16);
        }

        /// <summary>
        /// Uri.EscapeDataString over any length: the text is escaped in pieces that the runtime
        /// takes (a surrogate pair is kept in one piece), so a long value does not throw. Null gives null.
        /// </summary>
        public static string SafeEscapeDataString(this string s)
        {
            const int chunkSize = 32766;
            if (s == null) return null;
            if (s.Length <= chunkSize) return Uri.EscapeDataString(s);
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length;)
            {
                int len = Math.Min(chunkSize, s.Length - i);
                if (i + len < s.Length && char.IsHighSurrogate(s[i + len - 1])) len--;
                sb.Append(Uri.EscapeDataString(s.Substring(i, len)));
                i += len;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Centers the form over its owner, or over the owner's screen when it has none (on the
        /// form's thread).
        /// </summary>
        public static void CenterToOwner(System.Windows.Forms.Form owner, System.Windows.Forms.Form form)
        {
            if (form.InvokeRequired)
            {
                form.BeginInvoke(new Action(() => CenterToOwner(owner, form)));
                return;
            }
            var area = owner != null && owner.WindowState != System.Windows.Forms.FormWindowState.Minimized
                ? owner.Bounds
                : System.Windows.Forms.Screen.FromControl(form).WorkingArea;
            form.Location = new System.Drawing.Point(area.Left + (area.Width - form.Width) / 2, area.Top + (area.Height - form.Height) / 2);
        }

        /// <summary>
        /// The text escaped for XML content: "a&lt;b" gives "a&amp;lt;b".
        /// </summary>
        public static string XmlEscape(string unescaped)
        {
            var doc = new System.Xml.XmlDocument();
            var node = doc.CreateElement("root");
            node.InnerText = unescaped;
            return node.InnerXml;
        }

        /// <summary>
        /// Reverses XmlEscape; throws XmlException when the text isn't a well-formed XML fragment.
        /// </summary>
        public static string XmlUnescape(string escaped)
        {
            var doc = new System.Xml.XmlDocument();
            var node = doc.CreateElement("root");
            node.InnerXml = escaped;
            return node.InnerText;
        }

        private static float? dpiScaleX;
        private static float? dpiScaleY;

        /// <summary>
        /// Horizontal scale of the screen against 96 dpi (1.5 at 144 dpi); 1 when it can't be read.
        /// </summary>
        public static float DpiScaleX
        {
            get
            {
                if (dpiScaleX == null) ReadDpiScale();
                return dpiScaleX.Value;
            }
        }

        /// <summary>
        /// Vertical scale of the screen against 96 dpi; 1 when it can't be read.
        /// </summary>
        public static float DpiScaleY
        {
            get
            {
                if (dpiScaleY == null) ReadDpiScale();
                return dpiScaleY.Value;
            }
        }

        private static void ReadDpiScale()
        {
            float x = 1f, y = 1f;
            try
            {
                using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    if (g.DpiX > 0) x = g.DpiX / 96f;
                    if (g.DpiY > 0) y = g.DpiY / 96f;
                }
            }
            catch (Exception)
            {
                // no screen to ask: unscaled
            }
            dpiScaleX = x;
            dpiScaleY = y;
        }

        /// <summary>
        /// Stand-in for the decoding of the product's encoded UI resource files: such files are not
        /// decoded in this build, so reading one fails with NotSupportedException (the callers log it
        /// and go on without the file). Plain files never reach it.
        /// </summary>
        public static string DecryptUIResource(string fileName, string content)
        {
            throw new NotSupportedException("Encoded UI resource files are not read by this build: " + fileName);
        }

        /// <summary>
        /// Turns the control library's developer debugging (CefControl.DevDebug) on or off.
        /// </summary>
        public static void SetDevDebug(bool devDebug)
        {
            CefControl.DevDebug = devDebug;
        }

        private static bool IsDebugLabelOn(string label)
        {
            string level = CefControl.DebugLevel;
            if (string.IsNullOrEmpty(level) || level == "1")
                return true;
            if (level == "0")
                return false;
            foreach (string on in level.Split('|'))
            {
                if (on.Trim().Equals(label, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
