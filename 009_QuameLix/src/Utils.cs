using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Management;
using QuameLix.CommonUtils.Base;
using QuameLix.CommonUtils;
using QuameLix.CommonUtils.Exception;
using ProcessCommonUtils = QuameLix.CommonUtils.Process;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.Classes;
using System.Diagnostics.CodeAnalysis;

namespace QuameLix
{
    /// <summary>
    /// Utilities functions that were included in each GAME SOURCES to make them usable stand-alone
    /// Those needed to reference the System.Windows.Form
    /// </summary>
    public static class Utils
    {
        #region QuameLix.Core.Utils funcitons
        /// <summary>
        /// used for exception handler, to inform the user
        /// </summary>
        private const string DefaultHowUserIsAffected = "Some feature may not work well because of this problem.";
        /// <summary>
        /// used for exception handler
        /// </summary>
        private const string DefaultWhatUserCanDo =
            "Please help us know and resolve this issue by sending this info to us.";

        /// <summary>
        /// logs the exception, describing what happened, how the user is affected and what the user can do
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="whatHappened"></param>
        /// <param name="howUserIsAffected"></param>
        /// <param name="whatUserCanDo"></param>
        public static void LogException(Exception ex, string whatHappened, string howUserIsAffected, string whatUserCanDo)
        {
            LogException(ex, whatHappened, howUserIsAffected, whatUserCanDo, false);
        }

        public static void LogException(Exception ex, string whatHappened, string howUserIsAffected, string whatUserCanDo, bool emailError)
        {
            LogException(ex, whatHappened, howUserIsAffected, whatUserCanDo, emailError, false);
        }

        /// <summary>
        /// standardize 4 key elements of any exception, to be used with 
        /// the UnhandledException.Instance handler
        /// </summary>
        /// <param name="ex">The Exception passed to us in a catch</param>
        /// <param name="whatHappened">THIS IS A FAIRLY LONG TEXT that spells out what program was doing when the exception was occurring</param>
        /// <param name="howUserIsAffected">THIS IS A FAIRLY LONG TEXT that spells out how the user might be affected</param>
        /// <param name="whatUserCanDo">THIS IS A FAIRLY LONG TEXT that spells out what the user should do in this error</param>
        /// <param name="emailError">also invoke the unhandled exception callback</param>
        public static void LogException(Exception ex, string whatHappened, string howUserIsAffected, string whatUserCanDo, bool emailError, bool getRunningApps)
        {
            // Blank or whitespace-only text is replaced with the standard messages so the report
            // always has all its fields.
            if ((string.IsNullOrEmpty(howUserIsAffected)) || (howUserIsAffected.Trim() == ""))
                howUserIsAffected = DefaultHowUserIsAffected;
            if ((string.IsNullOrEmpty(whatUserCanDo)) || (whatUserCanDo.Trim() == ""))
                whatUserCanDo = DefaultWhatUserCanDo;
            // All errors during reporting are swallowed, so logging can never raise from inside a
            // caller's catch block.
            try
            {
                if (emailError && UnhandledException.Instance.OnUnhandledExceptionCB2 != null)
                {
                    UnhandledException.Instance.OnUnhandledExceptionCB2(ex, UnhandledException.Instance.ExceptionToString(ex));
                }
                UnhandledException.Instance.LogException(whatHappened, howUserIsAffected, whatUserCanDo, ex, false);
            }
            catch
            {
                //sth else is wrong, and can't proceed with error handling. simply eat it, and swallow it.
            }
        }

        /// <summary>
        /// standardize 4 key elements of any exception, to be used with 
        /// the UnhandledException.Instance handler
        /// </summary>
        /// <param name="ex">The Exception passed to us in a catch</param>
        public static void LogException(Exception ex)
        {
            LogException(ex, "", "", "");
        }

        public static bool ShowException(Exception ex)
        {
            return ShowException(ex, "", "", "");
        }

        /// <summary>
        /// Unlike LogException, this always invokes the callback and shows a dialog; it returns
        /// false if either step throws.
        /// </summary>
        public static bool ShowException(Exception ex, string wHappened, string hAffect, string wCando)
        {
            if ((hAffect == null) || (hAffect.Trim() == string.Empty))
                hAffect = DefaultHowUserIsAffected;
            if ((wCando == null) || (wCando.Trim() == string.Empty))
                wCando = DefaultWhatUserCanDo;
            try
            {
                if (UnhandledException.Instance.OnUnhandledExceptionCB2 != null)
                    UnhandledException.Instance.OnUnhandledExceptionCB2(ex,
                                                                        UnhandledException.Instance.ExceptionToString(ex));
                UnhandledException.Instance.ShowDialog(wHappened, hAffect, wCando, ex, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, default(ExceptionDialog.UserErrorDefaultButton), null);

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        internal static Dictionary<string, string> SplitStartArgs(String[] args, Dictionary<string, string> dict1)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (string arg in args)
            {
                bool isParam = arg.StartsWith("p:", StringComparison.InvariantCultureIgnoreCase);
                int count = isParam ? 3 : 2;
                // A normal argument splits at its first "=" or ":", so "PID:12" gives the key
                // "PID" and the value "12".
                string[] parts = arg.Split(new[] { "=", ":" }, count, StringSplitOptions.None);
                if (isParam)
                {
                    // "p:name=val" splits into "", "name" and "val", and is stored as "p:name"
                    // with the value "val".
                    parts = ("p:" + arg.Substring(2)).Split(new[] { "p:", "=" }, count, StringSplitOptions.None);
                    // The caller's dict1 receives the bare name without "p:"; existing keys are
                    // kept, and the first occurrence wins.
                    if (dict1 != null && parts.Length > 1 && !string.IsNullOrEmpty(parts[1]) && !dict1.ContainsKey(parts[1]))
                    {
                        dict1.Add(parts[1], parts.Length > 2 ? parts[2] : "");
                    }
                    if (parts.Length > 1 && string.IsNullOrEmpty(parts[0]) && !string.IsNullOrEmpty(parts[1]))
                    {
                        string key = string.Format("p:{0}", parts[1]);
                        if (!string.IsNullOrEmpty(key) && !dict.ContainsKey(key))
                        {
                            dict.Add(key, parts.Length > 2 ? parts[2] : "");
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(parts[0]) && !dict.ContainsKey(parts[0]))
                {
                    dict.Add(parts[0], parts.Length > 1 ? parts[1] : "");
                }
            }

            return dict;
        }

        /// <summary>
        /// Example flags byte int bStatusFlags = Convert.ToInt32(b50); bool flagPause = Utils.IsBitSet(b50, 1); 
        /// </summary>
        /// <param name="b"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public static bool IsBitSet(byte b, int pos)
        {
            // pos counts from 0 for the lowest bit; for example, b=0x05 gives true at pos 0 and 2.
            return ((b & (1 << pos)) != 0);
        }



        internal static void WriteToDebugView(string message)
        {
            WriteToDebugView(message, null);
        }
        internal static void WriteToDebugView(string message, string label)
        {
            ControlLibrary.Utils.WriteToDebugView(message, label);
        }

        /// <summary>
        /// this method will run this app as arguments to QuameLixUtils.exe, and return stdout
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "<Pending>")]
        internal static string RunUtil2(string param)
        {
            string utf8 = null;
            // Returns null if the exe is missing. If starting it fails, it returns whatever output
            // was collected, often empty.
            FileInfo fi = new FileInfo(Path.Combine(StaticClass.BaseAppPath, "QuameLixUtils.exe"));
            if (fi.Exists)
            {
                ProcessStartInfo psi = new ProcessStartInfo(fi.FullName, "cmd:" + param);
                psi.CreateNoWindow = true;
                psi.RedirectStandardError = true;
                psi.RedirectStandardOutput = true;
                psi.UseShellExecute = false;
                using (System.Diagnostics.Process process = new System.Diagnostics.Process())
                {
                    process.StartInfo = psi;
                    StringBuilder sbResult = new StringBuilder();
                    // The handler also runs with null Data at end of stream, which adds a trailing
                    // blank line.
                    process.OutputDataReceived += (sendingProcess, outLine) =>
                    {
                        sbResult.AppendLine(outLine.Data);
                    };
                    try
                    {
                        process.Start();
                        process.BeginOutputReadLine();
                        process.BeginErrorReadLine();
                        // Waiting after BeginOutputReadLine avoids a deadlock on a full stdout
                        // pipe. Stderr is redirected, read and discarded.
                        process.WaitForExit();
                    }
                    catch
                    { }
                    utf8 = sbResult.ToString();
                }
            }
            return utf8;
        }

        public static bool CheckIfVersionValid(string minversion, string maxversion, string currversion)
        {
            if (string.IsNullOrEmpty(currversion)) return false;
            // Throws if the string is not a valid version; a null or empty string is treated as
            // not valid.
            return CheckIfVersionValid(minversion, maxversion, new Version(currversion));
        }

        public static bool CheckIfVersionValid(string minversion, string maxversion, Version currversion)
        {
            // Empty bounds are open, and both bounds are inclusive.
            return (string.IsNullOrEmpty(minversion) || new Version(minversion) <= currversion) &&
                (string.IsNullOrEmpty(maxversion) || new Version(maxversion) >= currversion);
        }

        /// <summary>
        /// Gets the parent process from the child.  Returns 0 if id is 0 or parent process not found.  Only looks for the parent process, not the parents parent.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal static uint GetParentProcessId(uint id)
        {
            return ProcessCommonUtils.GetParentProcessId(id, true, false, true, 3000d, true);
        }

        /// <summary>
        /// onlyOne is never read; every direct child is returned.
        /// </summary>
        internal static List<int> GetProcessChildren(uint parentId, bool onlyOne)
        {
            List<int> processChildren = new List<int>();
            ManagementObjectSearcher processFinder = null;
            ManagementObjectCollection findResults = null;
            try
            {
                // parentId is a uint, so putting it into the WQL text cannot change the query's
                // shape.
                processFinder = new ManagementObjectSearcher("SELECT ProcessId FROM Win32_Process WHERE ParentProcessId=" + parentId);
                findResults = processFinder.Get();

                int iFoundProc;
                foreach (ManagementObject mo in findResults)
                {
                    iFoundProc = 0;
                    if (mo["ProcessId"] != null && int.TryParse(mo["ProcessId"].ToString(), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out iFoundProc))
                    {
                        processChildren.Add(iFoundProc);
                    }
                }
            }
            catch (Exception ex)
            {
                // On a WMI failure the error is logged, and any children found before the failure
                // are still returned.
                LogException(ex);
            }
            finally
            {
                if (processFinder != null)
                {
                    processFinder.Dispose();
                }
                if (findResults != null)
                {
                    findResults.Dispose();
                }
            }
            return processChildren;
        }

        /// <summary>
        /// Gets the executable path of the process with the given id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>null if not found</returns>
        internal static string GetProcessExePath(uint id)
        {
            return ProcessCommonUtils.GetProcessExePath(id, false, true, 3000d, true);
        }
    }
}
