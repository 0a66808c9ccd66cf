// Part of the broadcaster core's stand-in (see Program.cs): the user's part in the dialogs that a
// plug-in opens on its own (a setup wizard before its settings dialog, a dialog that a button of the
// settings opens) for scripted runs. Each step names the dialog by its class and what to do there:
// "Form:control" clicks the control (a button, or any control's click, e.g. a label used as a link),
// "Form:control=value" sets it (as --set does; a list box selects the items whose text holds the
// value, "*" all of them, "" none), "Form:close" closes the dialog. The steps run in order on the UI thread (modal loops
// included), each once its dialog is up, the dialog's step before it is done and its control is visible
// and enabled; the returned timer
// stops once all of them are done.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BroadcasterHost
{
    public static class DialogScript
    {
        private static readonly MethodInfo OnClick = typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);
        // The steps of the scripts still playing.
        private static readonly List<Queue<string>> Playing = new List<Queue<string>>();

        /// <summary>
        /// Whether a script's next step is a click in this dialog (e.g. a message box's Yes): the
        /// host leaves such a message box to it rather than answering it with its default button.
        /// </summary>
        public static bool Awaits(Form form)
        {
            foreach (var pending in Playing)
            {
                string step = pending.Count > 0 ? pending.Peek() : "";
                if (step.StartsWith(form.GetType().Name + ":", StringComparison.Ordinal) && form.Controls.Find(step.Substring(step.IndexOf(':') + 1).Split('=')[0], true).Length > 0)
                    return true;
            }
            return false;
        }

        public static Timer Play(StandInHost host, IEnumerable<string> steps)
        {
            var pending = new Queue<string>(steps);
            Playing.Add(pending);
            // The dialogs whose step is still running (a click that opened a modal dialog returns when
            // it closes): their next step waits for it, a step in the dialog it opened doesn't.
            var running = new List<Form>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                if (pending.Count == 0)
                {
                    if (running.Count > 0)
                        return;
                    timer.Stop();
                    timer.Dispose();
                    Playing.Remove(pending);
                    return;
                }
                string step = pending.Peek();
                int colon = step.IndexOf(':');
                string formName = colon < 0 ? step : step.Substring(0, colon);
                string action = colon < 0 ? "" : step.Substring(colon + 1);
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.GetType().Name == formName);
                if (form == null || running.Contains(form))
                    return;
                if (action == "close")
                {
                    pending.Dequeue();
                    host.Record("dialog", step);
                    form.Close();
                    return;
                }
                int eq = action.IndexOf('=');
                string name = eq < 0 ? action : action.Substring(0, eq);
                var control = form.Controls.Find(name, true).FirstOrDefault();
                if (control == null || !control.Visible || !control.Enabled)
                    return;
                // Taken off first, and done from the message loop rather than inside this tick: a
                // click may open a modal dialog whose steps follow.
                pending.Dequeue();
                host.Record("dialog", step);
                running.Add(form);
                control.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (eq >= 0)
                            set(form, control, action.Substring(eq + 1));
                        else if (control is IButtonControl)
                            ((IButtonControl)control).PerformClick();
                        else
                            OnClick.Invoke(control, new object[] { EventArgs.Empty });
                    }
                    finally
                    {
                        running.Remove(form);
                    }
                }));
            };
            timer.Start();
            return timer;
        }

        private static void set(Form form, Control control, string value)
        {
            var list = control as ListBox;
            if (list == null)
            {
                HostActions.Fill(form, new[] { new KeyValuePair<string, string>(control.Name, value) });
                return;
            }
            list.ClearSelected();
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (value == "*" || (value.Length > 0 && list.GetItemText(list.Items[i]).IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0))
                    list.SetSelected(i, true);
            }
        }
    }
}
