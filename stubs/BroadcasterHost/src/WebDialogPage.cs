// Part of the broadcaster core's stand-in (see Program.cs): the user's part in a plug-in's web dialog
// (a pre-stream dialog and the like) for scripted runs. The embedded browser's stand-in
// (ControlLibrary's CefForm) renders no page, so once such a dialog is up, the calls that its page
// would make through the browser's bound object ("js_to_c": method, callback, parameters) are handed
// to it, in order, as a user's clicks on the page would make them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QuameLix.ControlLibrary;

namespace BroadcasterHost
{
    internal static class WebDialogPage
    {
        private static readonly MethodInfo ExecuteExternal = typeof(CefForm).GetMethod("OnExecuteExternal2", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Waits (on the UI thread) for a web dialog to be shown and sends it the calls, each
        /// "method" or "method?parameters" (parameters as the page sends them, e.g.
        /// "title=My%20stream&amp;categoryId=15").
        /// </summary>
        public static void Play(StandInHost host, IList<string> calls)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<CefForm>().FirstOrDefault(f => f.Visible);
                if (dialog == null)
                    return;
                timer.Stop();
                timer.Dispose();
                foreach (var call in calls)
                {
                    int q = call.IndexOf('?');
                    string method = q < 0 ? call : call.Substring(0, q);
                    string param = q < 0 ? "" : call.Substring(q + 1);
                    host.Record("page call", dialog.GetType().Name + ": " + call);
                    ExecuteExternal.Invoke(dialog, new object[] { "js_to_c", new object[] { method, "", param } });
                }
            };
            timer.Start();
        }
    }
}
