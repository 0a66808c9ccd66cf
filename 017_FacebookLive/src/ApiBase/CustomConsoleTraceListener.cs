/*
 * Frames each message passed to WriteLine(string) between two separator lines of equals signs, so
 * traced text stands out in console output.
 */
using System.Diagnostics;

namespace FacebookLive.ApiBase
{
    /// <summary>
    /// Based on https://msdn.microsoft.com/en-US/library/ms227236.aspx and 
    /// http://social.msdn.microsoft.com/Forums/securitydevelopment/en-US/2e514863-cfc7-47e9-9e33-d5fe6c7f944c/federationmetadatagetfederationmetadata-get-404-not-found?forum=WindowsAzureAD
    /// </summary>
    public class CustomConsoleTraceListener : ConsoleTraceListener
    {
        public override void WriteLine(string message)
        {
            base.WriteLine(FormatMessage(message));
        }

        /// <summary>
        /// Builds separator, newline, message, newline, separator; for "abc" the console shows
        /// three lines with "abc" in the middle.
        /// </summary>
        private static string FormatMessage(string message)
        {
            return string.Format("{0}{1}{2}{1}{0}", "======================", System.Environment.NewLine, message);
        }
    }
}
