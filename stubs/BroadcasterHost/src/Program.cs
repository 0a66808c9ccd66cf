// Stand-in for the broadcaster core: the native host program that loads the output plug-ins and
// implements IAddinHost is not part of this project, so this small WinForms program does the host's
// part and no more. It loads the built plug-in assemblies of a folder (default: beside it), lists
// each plug-in by its settings class, and runs the host's three jobs on them, from its window or
// from the command line:
//
//   BroadcasterHost.exe                                   the window
//   BroadcasterHost.exe list                              plug-ins found and saved outputs
//   BroadcasterHost.exe <service> add-output [--set <control>=<value>]... [--click <button>]... [--page <method>[?<params>]]... [--ok]
//   BroadcasterHost.exe <service> go-live [--channel <name>] [--no-prestream-dialog] [--page <method>[?<params>]]... [--ads <seconds>]... [--viewers] [--stop]
//            --ads: a press of the ad break (the core's hotkey: the plug-in's ShowAds) on the live output, then a wait
//            --viewers: the live output's viewer count from its stream monitor (up to 60 s)
//   BroadcasterHost.exe <service> stop [--channel <name>]
//   BroadcasterHost.exe <service> settings [--channel <name>] [--set ...]... [--click ...]... [--page ...]... [--ok]   a saved output's settings
//   BroadcasterHost.exe <service> viewers [--channel <name>]   the live output's viewer count (its stream monitor)
//   BroadcasterHost.exe <service> ads [--channel <name>]   an ad break of 30 s on the live output (the plug-in's ShowAds)
//   --dialog <form>:<control>[=<value>] | <form>:close   steps in the dialogs the plug-in opens itself
//            (its setup wizard, a dialog that a button opens), in order (see DialogScript)
//   options: --plugins <folder>  --data <folder> (default: BroadcasterHost.data beside it, or
//            $BROADCASTERHOST_DATA)
//
// From the command line, messages (the host's and the plug-ins' message boxes) are printed and
// answered with their default button, and the results are printed. Nothing is encoded or sent:
// broadcasts and bandwidth tests are recorded (data folder, host.log).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BroadcasterHost
{
    internal static class Program
    {
        private const string Usage =
            "usage: BroadcasterHost.exe [list | <service> add-output|settings|go-live|stop|viewers|ads] [--set <control>=<value>]... [--click <button>]... [--ok]\n" +
            "       [--channel <name>] [--no-prestream-dialog] [--page <method>[?<params>]]... [--ads <seconds>]... [--viewers] [--stop] [--plugins <folder>] [--data <folder>]\n" +
            "       [--dialog <form>:<control>[=<value>]|<form>:close]...";

        [STAThread]
        private static int Main(string[] args)
        {
            string pluginDir = AppDomain.CurrentDomain.BaseDirectory;
            string dataDir = Environment.GetEnvironmentVariable("BROADCASTERHOST_DATA");
            string channelName = null;
            bool accept = false, suppressPrestream = false;
            // go-live --stop: stops the output again in the same run (a plug-in keeps its live session in memory).
            bool stopAfter = false;
            // go-live --viewers: the live output's viewer count from its monitor, in the same run.
            bool viewersAfter = false;
            // go-live --ads <seconds>: presses of the ad break in the same run, each followed by a wait.
            var adPresses = new List<int>();
            var sets = new List<KeyValuePair<string, string>>();
            // --click: buttons (or <label>:<link> links) of the settings dialog, pressed in order among the --set steps;
            // --page: the calls of a plug-in's web dialog's page (see WebDialogPage).
            var pages = new List<string>();
            // --dialog: steps in the dialogs that the plug-in opens itself (see DialogScript).
            var dialogs = new List<string>();
            var startSettings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var positional = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                string next = i + 1 < args.Length ? args[i + 1] : null;
                switch (a)
                {
                    case "--plugins": pluginDir = next; i++; break;
                    case "--data": dataDir = next; i++; break;
                    case "--channel": channelName = next; i++; break;
                    case "--ok": accept = true; break;
                    case "--no-prestream-dialog": suppressPrestream = true; break;
                    case "--stop": stopAfter = true; break;
                    case "--viewers": viewersAfter = true; break;
                    case "--ads":
                        int wait;
                        if (!int.TryParse(next, out wait))
                            return Fail(Usage, 2);
                        adPresses.Add(wait);
                        i++;
                        break;
                    // A click is kept among the --set steps (with no control value), so that both run in
                    // the order given (e.g. sign in first, then choose what the sign-in loaded).
                    case "--click": sets.Add(new KeyValuePair<string, string>(null, next)); i++; break;
                    // A page call is kept among the --set steps too (add-output and settings play it in order).
                    case "--page": pages.Add(next); sets.Add(new KeyValuePair<string, string>(WebDialogPage.Step, next)); i++; break;
                    case "--dialog": dialogs.Add(next); i++; break;
                    case "--set":
                        int eq = next == null ? -1 : next.IndexOf('=');
                        if (eq <= 0)
                            return Fail(Usage, 2);
                        sets.Add(new KeyValuePair<string, string>(next.Substring(0, eq), next.Substring(eq + 1)));
                        i++;
                        break;
                    default:
                        if (a.StartsWith("--"))
                            return Fail(Usage, 2);
                        // key:value: a start setting, as the core is started with (the framework's and the
                        // plug-ins' CheckConfig and command-line checks read it, e.g. showdeletevideosbuttonfordm:1).
                        if (a.Contains(":"))
                        {
                            int colon = a.IndexOf(':');
                            startSettings[a.Substring(0, colon)] = a.Substring(colon + 1);
                            break;
                        }
                        positional.Add(a);
                        break;
                }
            }
            if (pluginDir == null)
                return Fail(Usage, 2);
            if (string.IsNullOrEmpty(dataDir))
                dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BroadcasterHost.data");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The broadcaster's custom settings (XmlSettings2.xml beside it, its "broadcaster" section
            // first), which the framework and the plug-ins read through CustomConfig.
            QuameLix.CommonUtils.App.CustomConfig.ClientName = "broadcaster";
            QuameLix.CommonUtils.App.CustomConfig.LoadCustomSettings(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XmlSettings2.xml"));
            QuameLix.CommonUtils.App.CustomConfig.LoadStartupDic(startSettings);
            var host = new StandInHost(dataDir) { SuppressPrestreamDialog = suppressPrestream };
            WebDialogPage.RecordCallbacks(host);
            // An error inside a window's message (painting and the like) is recorded (and printed
            // from the command line) rather than shown in the runtime's error dialog; the run goes on.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (s, e) => host.Record("error", e.Exception.GetType().Name + ": " + e.Exception.Message);
            var catalog = PluginCatalog.Load(pluginDir);
            var actions = new HostActions(host, catalog);

            if (positional.Count == 0)
            {
                Application.Run(new MainForm(actions));
                return 0;
            }

            host.Interactive = false;
            host.Output = Console.Out;
            foreach (var problem in catalog.Problems)
                Console.Error.WriteLine("not loaded: " + problem);

            if (positional.Count == 1 && positional[0] == "list")
            {
                Console.WriteLine("plug-ins in " + Path.GetFullPath(pluginDir) + ":");
                foreach (var p in catalog.Plugins)
                    Console.WriteLine("  {0}\t{1}\t{2}", p.ServiceName, p.MenuName, Path.GetFileName(p.Assembly.Location));
                Console.WriteLine("outputs:");
                foreach (var c in host.Channels)
                    Console.WriteLine("  {0}\t{1}{2}", c.Name, c.ServiceName, host.IsStreaming(c.Name) ? "\tlive" : "");
                return 0;
            }
            if (positional.Count != 2)
                return Fail(Usage, 2);

            var plugin = catalog.Find(positional[0]);
            if (plugin == null)
                return Fail("no plug-in for the service " + positional[0] + " (see: BroadcasterHost.exe list)", 1);
            host.StartAnsweringMessageBoxes();
            if (dialogs.Count > 0)
                DialogScript.Play(host, dialogs);

            switch (positional[1])
            {
                case "add-output":
                    return AddOutput(actions, plugin, sets, accept);
                case "go-live":
                case "stop":
                case "viewers":
                case "ads":
                case "settings":
                    var channel = actions.FindChannel(plugin, channelName);
                    if (channel == null)
                        return Fail("no saved output of " + plugin.ServiceName + (channelName == null ? "" : " named " + channelName) + " (add one with add-output)", 1);
                    if (positional[1] == "viewers")
                    {
                        int? viewers = ViewerCount.Read(actions, channel, TimeSpan.FromSeconds(60));
                        Console.WriteLine("viewers: " + (viewers.HasValue ? viewers.Value.ToString() : "not counted"));
                        return 0;
                    }
                    if (positional[1] == "ads")
                    {
                        ushort length = 30;
                        Console.WriteLine(actions.ShowAds(channel, ref length) ? "ad break: " + length + " s" : "ad break: refused");
                        return 0;
                    }
                    if (positional[1] == "settings")
                        return Settings(actions, plugin, channel, sets, accept);
                    if (positional[1] == "stop")
                    {
                        actions.Stop(channel);
                        Console.WriteLine("stopped: " + channel.Name);
                        return 0;
                    }
                    if (pages.Count > 0)
                        WebDialogPage.Play(host, pages);
                    var result = actions.GoLive(channel);
                    if (!result.Success)
                        return Fail("go-live failed: " + (result.Exception != null ? result.Exception.Message : "the plug-in gave no RTMP URL"), 1);
                    Console.WriteLine("live: " + channel.Name);
                    Console.WriteLine("rtmp url: " + result.RtmpUrl);
                    Console.WriteLine("stream name: " + result.StreamName);
                    foreach (int wait in adPresses)
                    {
                        ushort length = 30;
                        Console.WriteLine(actions.ShowAds(channel, ref length) ? "ad break: " + length + " s" : "ad break: refused");
                        for (var until = DateTime.UtcNow.AddSeconds(wait); DateTime.UtcNow < until; System.Threading.Thread.Sleep(50))
                            Application.DoEvents();
                    }
                    if (viewersAfter)
                    {
                        int? viewers = ViewerCount.Wait(host, channel, result.Monitor, TimeSpan.FromSeconds(60));
                        Console.WriteLine("viewers: " + (viewers.HasValue ? viewers.Value.ToString() : "not counted"));
                    }
                    if (stopAfter)
                    {
                        actions.Stop(channel);
                        Console.WriteLine("stopped: " + channel.Name);
                    }
                    return 0;
                default:
                    return Fail(Usage, 2);
            }
        }

        private static int AddOutput(HostActions actions, PluginInfo plugin, List<KeyValuePair<string, string>> sets, bool accept)
        {
            string error = null;
            var channel = actions.AddOutput(plugin, null, form =>
            {
                try
                {
                    WebDialogPage.RunSteps(actions.Host, sets, step => HostActions.RunStep(form, step));
                    if (accept)
                        HostActions.Accept(form);
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                // An OK that the dialog refused (or a value that couldn't be set) leaves it open:
                // a scripted run closes it.
                if (accept || error != null)
                    HostActions.Cancel(form);
            });
            if (channel == null)
                return Fail("add-output: no output added" + (error == null ? "" : ": " + error), 1);
            Console.WriteLine("added: " + channel.Name);
            Console.WriteLine(channel.ToXml());
            return 0;
        }

        /// <summary>
        /// The settings dialog of a saved output, scripted as add-output's.
        /// </summary>
        private static int Settings(HostActions actions, PluginInfo plugin, BriviRa.Quamelix.AddinFramework.Channel channel, List<KeyValuePair<string, string>> sets, bool accept)
        {
            string error = null;
            bool saved = actions.EditOutput(plugin, channel, null, form =>
            {
                try
                {
                    // --set, --click and --page steps in the order given (a click has no control value).
                    WebDialogPage.RunSteps(actions.Host, sets, step => HostActions.RunStep(form, step));
                    // Without --ok the dialog is shown as it opened, then closed.
                    if (accept)
                        HostActions.Accept(form);
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                HostActions.Cancel(form);
            });
            if (!saved)
                return Fail("settings: not saved" + (error == null ? "" : ": " + error), accept || error != null ? 1 : 0);
            Console.WriteLine("saved: " + channel.Name);
            Console.WriteLine(channel.ToXml());
            return 0;
        }

        private static int Fail(string message, int code)
        {
            Console.Error.WriteLine(message);
            return code;
        }
    }
}
