// Part of the broadcaster core's stand-in (see Program.cs): the user's part in a plug-in's web pages
// (a pre-stream dialog and the like, or the page of a settings dialog such as a setup wizard) for
// scripted runs. The embedded browser's stand-in (ControlLibrary's CefForm and CefControl) renders
// no page, so once such a page is up, the calls that it would make through the browser's bound
// object ("js_to_c": method, callback, parameters) are handed to it, in order, as a user's clicks on
// the page would make them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QuameLix.ControlLibrary;

namespace BroadcasterHost
{
    public static class WebDialogPage
    {
        /// <summary>The key of a --page step among the --set and --click steps of add-output and settings.</summary>
        public const string Step = "--page";

        private static readonly MethodInfo FormCall = typeof(CefForm).GetMethod("OnExecuteExternal2", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly MethodInfo ControlCall = typeof(CefControl).GetMethod("OnExecuteExternal2", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Records what the plug-ins hand to their web pages (callbacks and events with their data),
        /// as the pages' script would get it.
        /// </summary>
        public static void RecordCallbacks(StandInHost host)
        {
            CefControl.PageCallback = (page, callback, data) =>
                host.Record("page callback", (page as Form ?? page.FindForm())?.GetType().Name + ": " + callback + " " + data);
        }

        /// <summary>
        /// Sends the calls (on the UI thread), each "method" or "method?parameters" (parameters as
        /// the page sends them, e.g. "title=My%20stream&amp;categoryId=15"), one at a time to the
        /// page shown last: a web dialog, else the web page of a dialog. A call waits while the
        /// page's call before it is still running (a call that opens a web dialog runs until it
        /// closes: the calls in between go to that dialog). Gives up on a call that no page is
        /// shown for within 30 s. The result tells when all of them are done. A page given as
        /// skip (the one shown before a click) takes none of them: they wait for the next one.
        /// </summary>
        public static Func<bool> Play(StandInHost host, IList<string> calls, Control skip = null)
        {
            var pending = new Queue<string>(calls);
            var running = new List<Control>();
            var waitingSince = DateTime.UtcNow;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                if (pending.Count == 0)
                {
                    if (running.Count == 0)
                    {
                        timer.Stop();
                        timer.Dispose();
                    }
                    return;
                }
                var page = shownPage();
                if (page == skip)
                    page = null;
                if (page == null || running.Contains(page))
                {
                    if (page == null && DateTime.UtcNow - waitingSince > TimeSpan.FromSeconds(30))
                        host.Record("page call", "no web page shown for " + pending.Dequeue());
                    return;
                }
                string call = pending.Dequeue();
                int q = call.IndexOf('?');
                string method = q < 0 ? call : call.Substring(0, q);
                string param = q < 0 ? "" : call.Substring(q + 1);
                host.Record("page call", (page is Form ? page : page.FindForm()).GetType().Name + ": " + call);
                running.Add(page);
                // Made from the message loop rather than inside this tick, so that the timer goes on
                // ticking while the call runs (e.g. in a web dialog that it opens).
                page.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        Call(page, method, param);
                    }
                    finally
                    {
                        running.Remove(page);
                        waitingSince = DateTime.UtcNow;
                    }
                }));
            };
            timer.Start();
            return () => pending.Count == 0 && running.Count == 0;
        }

        /// <summary>
        /// A call that a web page (a web dialog, or a CefControl's page) makes through the browser's bound object.
        /// </summary>
        public static void Call(Control page, string method, string param)
        {
            (page is CefForm ? FormCall : ControlCall).Invoke(page, new object[] { "js_to_c", new object[] { method, "", param } });
        }

        /// <summary>
        /// The steps of a settings dialog's script (add-output, settings) in order: --page steps
        /// among the others. The page calls that follow a step are played from before it on (a
        /// click may open the web dialog that they are for: they wait for it), and the next step waits for them.
        /// </summary>
        public static void RunSteps(StandInHost host, IList<KeyValuePair<string, string>> steps, Action<KeyValuePair<string, string>> run)
        {
            for (int i = 0; i < steps.Count; i++)
            {
                bool isPage = steps[i].Key == Step;
                var calls = steps.Skip(isPage ? i : i + 1).TakeWhile(s => s.Key == Step).Select(s => s.Value).ToList();
                var done = calls.Count > 0 ? Play(host, calls, steps[i].Key == null ? shownPage() : null) : null;
                if (!isPage)
                    run(steps[i]);
                i += isPage ? calls.Count - 1 : calls.Count;
                while (done != null && !done())
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
            }
        }

        /// <summary>The plug-in's web dialog shown last, else the shown web page of the dialog shown last; null when none is.</summary>
        private static Control shownPage()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).Reverse())
            {
                // A plug-in's web dialog (the library's own CefForm is the sign-in wait window, which takes no calls).
                if (form is CefForm && form.GetType() != typeof(CefForm))
                    return form;
                var page = findPage(form);
                if (page != null)
                    return page;
            }
            return null;
        }

        private static Control findPage(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (!c.Visible)
                    continue;
                if (c is CefControl)
                    return c;
                var page = findPage(c);
                if (page != null)
                    return page;
            }
            return null;
        }
    }
}
