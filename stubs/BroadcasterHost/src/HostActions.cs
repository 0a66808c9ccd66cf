// Part of the broadcaster core's stand-in (see Program.cs): the host's three jobs on an output
// plug-in, shared by the window and the command line: add an output (the plug-in's settings
// dialog), go live (on a copy of the saved output: the plug-in's IAuth gives the RTMP URL and stream
// name, the output's stream monitor runs while it is live), stop (the stream-stop hooks, with the
// output as saved).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;

namespace BroadcasterHost
{
    /// <summary>
    /// What go-live got from the plug-in.
    /// </summary>
    public class GoLiveResult
    {
        /// <summary>The copy of the saved output that streams.</summary>
        public Channel Channel { get; set; }
        public bool Success { get; set; }
        public string RtmpUrl { get; set; }
        public string StreamName { get; set; }
        public Exception Exception { get; set; }
        public StartStreamArgs Args { get; set; }
        /// <summary>The output's stream monitor, started (null when the plug-in gives none).</summary>
        public IStreamStat Monitor { get; set; }
    }

    public class HostActions
    {
        private class LiveSession
        {
            public ChannelProps Props;
            public IAuth Auth;
            public IStreamStat Monitor;
        }

        private static readonly PropertyInfo OAuthProperty = typeof(ChannelProps).GetProperty("OAuth", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        private readonly Dictionary<string, LiveSession> _sessions = new Dictionary<string, LiveSession>();

        public HostActions(StandInHost host, PluginCatalog catalog)
        {
            Host = host;
            Catalog = catalog;
        }

        public StandInHost Host { get; private set; }
        public PluginCatalog Catalog { get; private set; }

        /// <summary>
        /// The plug-in's settings class, made as the core makes it: with ChannelPropsArgs when it has
        /// that constructor, else parameterless; then given the host and the channel.
        /// </summary>
        public ChannelProps CreateSettings(PluginInfo plugin, Channel channel, bool adding)
        {
            var args = new ChannelPropsArgs { AddinHost = Host, Channel = channel, ShowWizardOnLoad = adding };
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var ctor = plugin.SettingsType.GetConstructor(flags, null, new[] { typeof(ChannelPropsArgs) }, null);
            ChannelProps props;
            try
            {
                props = ctor != null
                    ? (ChannelProps)ctor.Invoke(new object[] { args })
                    : (ChannelProps)Activator.CreateInstance(plugin.SettingsType, true);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException ?? ex;
            }
            props.Host = Host;
            // A new output has none to hand over: the channel that the constructor made (e.g. by its
            // setup wizard) stays.
            if (channel != null)
                props.Channel = channel;
            return props;
        }

        /// <summary>
        /// The channel's IAuth, from its settings class (ChannelProps.OAuth).
        /// </summary>
        public static IAuth GetAuth(ChannelProps props)
        {
            try
            {
                return (IAuth)OAuthProperty.GetValue(props, null);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException ?? ex;
            }
        }

        /// <summary>
        /// Shows the plug-in's settings dialog for a new output; on OK the channel is kept (named
        /// after the plug-in's menu name when the dialog left it unnamed) and returned; null when
        /// the dialog was cancelled. onShown runs once the dialog is up (scripted runs fill and
        /// accept it there).
        /// </summary>
        public Channel AddOutput(PluginInfo plugin, IWin32Window owner, Action<Form> onShown = null)
        {
            using (var props = CreateSettings(plugin, null, true))
            {
                props.FixChannelSettings(false, true);
                WhenShown(props, onShown);
                var result = props.ShowDialog(owner);
                var channel = props.Channel;
                if (result != DialogResult.OK || channel == null)
                {
                    Host.Record("add output", plugin.ServiceName + ": cancelled");
                    return null;
                }
                if (string.IsNullOrEmpty(channel.ServiceName))
                    channel.ServiceName = plugin.ServiceName;
                var baseName = string.IsNullOrEmpty(channel.Name) ? plugin.MenuName : channel.Name;
                channel.Name = baseName;
                for (int i = 2; Host.Channels.Any(c => c.Name == channel.Name); i++)
                    channel.Name = string.Format(CultureInfo.InvariantCulture, "{0} ({1})", baseName, i);
                if (string.IsNullOrEmpty(channel.DisplayName) || channel.DisplayName == baseName)
                    channel.DisplayName = channel.Name;
                Host.Channels.Add(channel);
                Host.SaveChannels();
                Host.Record("output added", StandInHost.ChannelText(channel));
                return channel;
            }
        }

        /// <summary>
        /// Shows the plug-in's settings dialog for a saved output (as the core does when the user opens
        /// the output's settings); on OK the changed output is saved and true returned. onShown runs
        /// once the dialog is up.
        /// </summary>
        public bool EditOutput(PluginInfo plugin, Channel channel, IWin32Window owner, Action<Form> onShown = null)
        {
            using (var props = CreateSettings(plugin, channel, false))
            {
                props.FixChannelSettings(true, false);
                WhenShown(props, onShown);
                if (props.ShowDialog(owner) != DialogResult.OK)
                {
                    Host.Record("settings", StandInHost.ChannelText(channel) + ": cancelled");
                    return false;
                }
                Host.SaveChannels();
                Host.Record("output changed", StandInHost.ChannelText(props.Channel));
                return true;
            }
        }

        /// <summary>
        /// Runs onShown (when given) once the dialog is up and its loop runs.
        /// </summary>
        private static void WhenShown(Form dialog, Action<Form> onShown)
        {
            if (onShown == null)
                return;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                timer.Dispose();
                onShown(dialog);
            };
            dialog.Shown += (s, e) => timer.Start();
        }

        /// <summary>
        /// Goes live on a saved output, as the core does, on a copy of it (what the plug-in writes into
        /// the channel while it goes live is that stream's, not saved): the settings class fixes the
        /// copy's settings as for a stream start, its IAuth's GetRtmp gives the RTMP URL and stream
        /// name, the broadcast is handed to the host (recorded; there is no encoder) and the output's
        /// stream monitor is started.
        /// </summary>
        public GoLiveResult GoLive(Channel channel)
        {
            var plugin = Catalog.FindFor(channel);
            if (plugin == null)
                throw new InvalidOperationException("No plug-in for the service " + channel.ServiceName);
            var live = channel.Clone();
            var props = CreateSettings(plugin, live, false);
            var result = new GoLiveResult { Channel = live };
            try
            {
                props.FixChannelSettings();
                var auth = GetAuth(props);
                // As the core does before it asks for the RTMP (PromptLogin): the output's account.
                auth.Username = live.Username;
                auth.Password = live.Password;
                auth.StreamChannel = live.StreamChannel;
                var args = new StartStreamArgs(live, false)
                {
                    SuppressPrestreamDialog = Host.SuppressPrestreamDialog,
                    formToBeDisposed = props,
                };
                result.Args = args;
                result.Success = auth.GetRtmp(args) && args.Exception == null;
                // As the core does: an output that picks its ingest itself (IsAutoSelectLocation) gets
                // it from GetBestLocationAsync, whose callback hands back the arguments to stream
                // with (none, or cancelled: the start is abandoned).
                if (result.Success && auth.IsAutoSelectLocation(args))
                {
                    StartStreamArgs best = GetBestLocation(auth, args);
                    result.Success = best != null && !best.Cancel && best.Exception == null;
                    if (best != null)
                        result.Args = args = best;
                    // The ingest that the pings chose is where the core streams to.
                    if (result.Success && !string.IsNullOrEmpty(args.AutoIngestUrl))
                        args.RtmpUrl = args.AutoIngestUrl;
                }
                result.RtmpUrl = args.RtmpUrl;
                result.StreamName = args.StreamName;
                result.Exception = args.Exception;
                if (result.Success)
                {
                    Host.StartBroadcast(args);
                    result.Monitor = StartMonitor(props, live);
                    _sessions[channel.Name] = new LiveSession { Props = props, Auth = auth, Monitor = result.Monitor };
                    props = null;
                }
                else
                {
                    Host.Record("go live failed", StandInHost.ChannelText(channel) + ": " + (args.Exception != null ? args.Exception.Message : "no RTMP URL"));
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Exception = ex;
                Host.Record("go live failed", StandInHost.ChannelText(channel) + ": " + ex.Message);
            }
            finally
            {
                if (props != null)
                    props.Dispose();
            }
            return result;
        }

        /// <summary>
        /// The arguments that the plug-in's GetBestLocationAsync hands to its callback, waited for
        /// (with the window messages running) up to a minute; null when it gave none.
        /// </summary>
        private static StartStreamArgs GetBestLocation(IAuth auth, StartStreamArgs args)
        {
            StartStreamArgs best = null;
            bool done = false;
            auth.GetBestLocationAsync(a => { best = a; done = true; }, args);
            var until = DateTime.UtcNow.AddMinutes(1);
            while (!done && DateTime.UtcNow < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return best;
        }

        /// <summary>
        /// The output's stream monitor (the settings class's, for the output's stream channel), started;
        /// null when the plug-in gives none.
        /// </summary>
        private static IStreamStat StartMonitor(ChannelProps props, Channel channel)
        {
            IStreamStat monitor = props.CreateStreamMonitor(channel.StreamChannel);
            if (monitor != null)
                monitor.Start();
            return monitor;
        }

        /// <summary>
        /// Stops a live output: its stream monitor is stopped, and the plug-in's stream-stop hooks run
        /// around the host's stop with arguments built on the output as saved. An output that went
        /// live in another run of the host gets fresh settings.
        /// </summary>
        public void Stop(Channel channel)
        {
            LiveSession session;
            if (!_sessions.TryGetValue(channel.Name, out session))
            {
                var plugin = Catalog.FindFor(channel);
                if (plugin == null)
                    throw new InvalidOperationException("No plug-in for the service " + channel.ServiceName);
                var props = CreateSettings(plugin, channel, false);
                session = new LiveSession { Props = props, Auth = GetAuth(props) };
            }
            _sessions.Remove(channel.Name);
            var args = new StartStreamArgs(channel, false) { SuppressPrestreamDialog = Host.SuppressPrestreamDialog, formToBeDisposed = session.Props };
            try
            {
                session.Auth.OnBeforeStreamStop(args);
                Host.StopBroadcast(channel.Name);
                if (session.Monitor != null)
                    session.Monitor.Stop();
                session.Auth.OnAfterStreamStop(args);
            }
            finally
            {
                session.Props.Dispose();
            }
        }

        /// <summary>
        /// An ad break on a live output, as the core asks for one: the plug-in's IAuth.ShowAds with
        /// the length (seconds) and the output's stream monitor. True when the plug-in started it
        /// (length: the break's length that it reports); the answer is recorded. An output that went
        /// live in this run is asked through the settings, auth and monitor that went live (which
        /// hold the live broadcast); others get fresh ones, their monitor running for the call.
        /// </summary>
        public bool ShowAds(Channel channel, ref ushort length)
        {
            var plugin = Catalog.FindFor(channel);
            if (plugin == null)
                throw new InvalidOperationException("No plug-in for the service " + channel.ServiceName);
            LiveSession session;
            _sessions.TryGetValue(channel.Name, out session);
            var props = session != null ? session.Props : CreateSettings(plugin, channel, false);
            IStreamStat monitor = null;
            try
            {
                monitor = session != null ? session.Monitor : StartMonitor(props, channel);
                bool started = (session != null ? session.Auth : GetAuth(props)).ShowAds(channel, ref length, monitor);
                Host.Record("ad break", StandInHost.ChannelText(channel) + (started ? ": started, " + length + " s" : ": refused"));
                return started;
            }
            finally
            {
                if (session == null)
                {
                    if (monitor != null)
                        monitor.Stop();
                    props.Dispose();
                }
            }
        }

        /// <summary>
        /// The saved output of the service: the one named, else the first.
        /// </summary>
        public Channel FindChannel(PluginInfo plugin, string name)
        {
            return Host.Channels.FirstOrDefault(c => string.Equals(c.ServiceName, plugin.ServiceName, StringComparison.OrdinalIgnoreCase)
                && (string.IsNullOrEmpty(name) || c.Name == name));
        }

        #region Scripted dialogs

        /// <summary>
        /// Sets controls of a form by name: a check box (or radio button) takes true/false, a list its item (by
        /// text), a number box its value, any other control its text.
        /// </summary>
        public static void Fill(Form form, IEnumerable<KeyValuePair<string, string>> values)
        {
            foreach (var kv in values)
            {
                var control = form.Controls.Find(kv.Key, true).FirstOrDefault();
                if (control == null)
                    throw new ArgumentException("The dialog has no control named " + kv.Key);
                var check = control as CheckBox;
                var combo = control as ComboBox;
                var number = control as NumericUpDown;
                var radio = control as RadioButton;
                if (check != null)
                    check.Checked = bool.Parse(kv.Value);
                else if (radio != null)
                    radio.Checked = bool.Parse(kv.Value);
                else if (number != null)
                    number.Value = decimal.Parse(kv.Value, NumberStyles.Number, NumberFormatInfo.InvariantInfo);
                else if (combo != null && combo.DropDownStyle == ComboBoxStyle.DropDownList)
                {
                    int index = -1;
                    for (int i = 0; i < combo.Items.Count && index < 0; i++)
                        if (string.Equals(combo.GetItemText(combo.Items[i]), kv.Value, StringComparison.OrdinalIgnoreCase))
                            index = i;
                    if (index < 0)
                        throw new ArgumentException(string.Format("{0} has no item {1}", kv.Key, kv.Value));
                    combo.SelectedIndex = index;
                }
                else
                    control.Text = kv.Value;
            }
        }

        /// <summary>
        /// One --set or --click step of a scripted dialog: a control's value (Fill), else a link of a link
        /// label ("<label>:<link>", e.g. a sign-in link), else a click (Click).
        /// </summary>
        public static void RunStep(Form form, KeyValuePair<string, string> step)
        {
            if (step.Key != null)
                Fill(form, new[] { step });
            else if (step.Value.Contains(":"))
                ClickLink(form, step.Value.Substring(0, step.Value.IndexOf(':')), step.Value.Substring(step.Value.IndexOf(':') + 1));
            else
                Click(form, step.Value);
        }

        /// <summary>
        /// Clicks a control of the dialog by name: a button is pressed, another control (e.g. a label
        /// that acts as a button) gets the user's click (its Click).
        /// </summary>
        public static void Click(Form form, string name)
        {
            var control = form.Controls.Find(name, true).FirstOrDefault();
            if (control == null)
                throw new ArgumentException("The dialog has no control named " + name);
            var button = control as IButtonControl;
            if (button != null)
                button.PerformClick();
            else
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Clicks the link of a link label named by its Name (else its LinkData), as the user's click
        /// does (the label's LinkClicked).
        /// </summary>
        public static void ClickLink(Form form, string labelName, string linkName)
        {
            var label = form.Controls.Find(labelName, true).FirstOrDefault() as LinkLabel;
            if (label == null)
                throw new ArgumentException("The dialog has no link label named " + labelName);
            var link = label.Links.Cast<LinkLabel.Link>().FirstOrDefault(l => l.Name == linkName || Convert.ToString(l.LinkData) == linkName);
            if (link == null)
                throw new ArgumentException(string.Format("{0} has no link {1}", labelName, linkName));
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(label, new object[] { new LinkLabelLinkClickedEventArgs(link) });
        }

        /// <summary>
        /// Presses the form's accept (OK) button.
        /// </summary>
        public static void Accept(Form form)
        {
            var button = form.AcceptButton ?? form.Controls.Find("btnOK", true).FirstOrDefault() as IButtonControl;
            if (button == null)
                throw new InvalidOperationException("The dialog has no OK button");
            button.PerformClick();
        }

        /// <summary>
        /// Closes a dialog that is still open (its OK was refused): its Cancel button, else closing
        /// it.
        /// </summary>
        public static void Cancel(Form form)
        {
            // A dialog that took its OK is closing already.
            if (form.IsDisposed || !form.Visible || form.DialogResult != DialogResult.None)
                return;
            if (form.CancelButton != null)
                form.CancelButton.PerformClick();
            if (!form.IsDisposed && form.Visible)
            {
                form.DialogResult = DialogResult.Cancel;
                form.Close();
            }
        }

        #endregion
    }
}
