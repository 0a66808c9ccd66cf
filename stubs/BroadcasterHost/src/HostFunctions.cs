// Part of the broadcaster core's stand-in (see Program.cs): the named functions that the plug-ins
// call through IAddinHost.CallFunction2, answered plainly (settings, local data, the main window);
// what needs the encoder or the stage is recorded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;

namespace BroadcasterHost
{
    internal static class HostFunctions
    {
        public static object Call(StandInHost host, string name, object[] args)
        {
            switch ((name ?? "").ToLowerInvariant())
            {
                case "log2":
                    host.Record("log", string.Join(" ", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)).ToArray()));
                    return true;
                case "getmainform":
                    return host.MainForm ?? (host.MainForm = new Form { Text = "Broadcaster", ShowInTaskbar = false });
                case "enable-mainmenu":
                case "disable-mainmenu":
                case "showstage":
                case "hidestage":
                    host.Record(name, "");
                    return true;
                case "getproperty":
                    return host.GetProperty(Arg(args, 0));
                case "getresolution":
                    return host.Settings.Get("resolution");
                case "getframerate":
                    return host.Settings.Get("framerate");
                case "setresolution":
                    host.Settings.Set("resolution", Arg(args, 0));
                    host.Record("stage resolution", Arg(args, 0));
                    return true;
                case "setframerate":
                    host.Settings.Set("framerate", Arg(args, 0));
                    host.Record("stage frame rate", Arg(args, 0));
                    return true;
                case "getlanguage":
                    return GetLanguage(host, Arg(args, 0), Arg(args, 1));
                case "showgrowlnotice":
                    host.ShowGrowlNotification(Arg(args, 0), Arg(args, 1), Arg(args, 2));
                    return true;
                case "getlocaldata":
                    return host.LocalData.Has(Arg(args, 0)) ? host.LocalData.Get(Arg(args, 0)) : null;
                case "setlocaldata":
                    host.LocalData.Set(Arg(args, 0), Arg(args, 1));
                    return true;
                case "getmixerrect":
                    return MixerRect(host);
                case "handlertmpexception":
                    var ex = args.Length > 0 ? args[0] as Exception : null;
                    host.ShowDialog(ex == null ? "" : ex.Message, Arg(args, 1), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return true;
                case "setbroadcaststatuscode":
                case "setbroadcaststatustext":
                    host.Record(name, string.Join(" ", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)).ToArray()));
                    return true;
                case "togglepausestream":
                    return host.TogglePause(Arg(args, 0));
                case "startbwtest":
                    // No encoder: nothing connects, so no status line reaches the handler and the
                    // test is reported as not started.
                    var ssa = args.Length > 0 ? args[0] as StartStreamArgs : null;
                    host.StartBWTest(ssa, args.Length > 1 ? args[1] as Action<string> : null);
                    return false;
                case "stopbwtest":
                    host.StopBWTest();
                    return true;
                case "checkport":
                    return CheckPort(Arg(args, 0), ArgInt(args, 1, 443), ArgInt(args, 2, 1000), ArgBool(args, 3), ArgBool(args, 4));
                case "getmemstats":
                    return MemStats();
                case "getcpuinfo":
                    return CpuInfo();
                case "getgpulist":
                    return EmptyListOf("GraphicsAdapterEnumItem");
                case "getluidfromcodec":
                    return "0";
                case "inputbox":
                    return InputBox(host, args);
                case "getfile":
                    return GetFile(host, args);
                case "getgamexml":
                case "getchannelhotkey":
                    return null;
                default:
                    host.Record("unknown function", name);
                    return null;
            }
        }

        private static string Arg(object[] args, int i)
        {
            return args.Length > i && args[i] != null ? Convert.ToString(args[i], CultureInfo.InvariantCulture) : null;
        }

        private static int ArgInt(object[] args, int i, int def)
        {
            int v;
            return int.TryParse(Arg(args, i), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out v) ? v : def;
        }

        private static bool ArgBool(object[] args, int i)
        {
            return args.Length > i && args[i] is bool && (bool)args[i];
        }

        /// <summary>
        /// A language file of a plug-in's web page: &lt;name&gt;/&lt;code&gt;.json (else .js) under the
        /// localization folder, read whole; empty when there is none.
        /// </summary>
        private static string GetLanguage(StandInHost host, string name, string code)
        {
            if (string.IsNullOrEmpty(name))
                return "";
            foreach (var ext in new[] { ".json", ".js" })
            {
                var file = Path.Combine(Path.Combine(host.LocalizationPath, name), (code ?? host.Settings.Get("language")) + ext);
                if (File.Exists(file))
                    return File.ReadAllText(file);
            }
            return "";
        }

        private static Rectangle MixerRect(StandInHost host)
        {
            var form = host.MainForm;
            if (form != null && form.Visible)
                return form.RectangleToScreen(form.ClientRectangle);
            var wh = (host.Settings.Get("resolution") ?? "").Split(',');
            int w, h;
            return wh.Length == 2 && int.TryParse(wh[0], out w) && int.TryParse(wh[1], out h)
                ? new Rectangle(0, 0, w / 2, h / 2) : Rectangle.Empty;
        }

        /// <summary>
        /// 1 when a connection to the port opens (through the https proxy when one is set), 0 when
        /// it is refused (or a timeout counts as closed), -1 when the host can't be reached.
        /// </summary>
        private static int CheckPort(string domain, int port, int timeoutMs, bool throwException, bool assumeClosedOnTimeout)
        {
            try
            {
                var proxy = Environment.GetEnvironmentVariable("https_proxy") ?? Environment.GetEnvironmentVariable("HTTPS_PROXY");
                Uri proxyUri;
                bool viaProxy = !string.IsNullOrEmpty(proxy) && Uri.TryCreate(proxy, UriKind.Absolute, out proxyUri);
                var target = viaProxy ? new Uri(proxy) : null;
                using (var client = new TcpClient())
                {
                    var ar = client.BeginConnect(viaProxy ? target.Host : domain, viaProxy ? target.Port : port, null, null);
                    if (!ar.AsyncWaitHandle.WaitOne(Math.Max(timeoutMs, 1)))
                        return assumeClosedOnTimeout ? 0 : -1;
                    client.EndConnect(ar);
                    if (!viaProxy)
                        return 1;
                    var stream = client.GetStream();
                    stream.ReadTimeout = Math.Max(timeoutMs, 1);
                    var req = Encoding.ASCII.GetBytes(string.Format(CultureInfo.InvariantCulture, "CONNECT {0}:{1} HTTP/1.1\r\nHost: {0}:{1}\r\n\r\n", domain, port));
                    stream.Write(req, 0, req.Length);
                    var buf = new byte[64];
                    int n = stream.Read(buf, 0, buf.Length);
                    var status = Encoding.ASCII.GetString(buf, 0, n);
                    return status.StartsWith("HTTP/1.1 200") || status.StartsWith("HTTP/1.0 200") ? 1 : 0;
                }
            }
            catch (SocketException ex)
            {
                if (throwException)
                    throw;
                return ex.SocketErrorCode == SocketError.ConnectionRefused ? 0 : -1;
            }
            catch (IOException)
            {
                if (throwException)
                    throw;
                return assumeClosedOnTimeout ? 0 : -1;
            }
        }

        /// <summary>
        /// "available,total" physical memory in bytes, from /proc/meminfo.
        /// </summary>
        private static string MemStats()
        {
            ulong avail = 0, total = 0;
            try
            {
                foreach (var line in File.ReadAllLines("/proc/meminfo"))
                {
                    var parts = line.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
                    ulong kb;
                    if (parts.Length < 2 || !ulong.TryParse(parts[1], out kb))
                        continue;
                    if (parts[0] == "MemTotal") total = kb * 1024;
                    else if (parts[0] == "MemAvailable") avail = kb * 1024;
                }
            }
            catch (Exception) { }
            return avail.ToString(CultureInfo.InvariantCulture) + "," + total.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// (name, physical cores, logical processors, speed in GHz), from /proc/cpuinfo.
        /// </summary>
        private static Tuple<string, int, int, decimal> CpuInfo()
        {
            string model = "";
            decimal mhz = 0;
            var cores = new HashSet<string>();
            string physical = "0";
            try
            {
                foreach (var line in File.ReadAllLines("/proc/cpuinfo"))
                {
                    int colon = line.IndexOf(':');
                    if (colon < 0) continue;
                    var key = line.Substring(0, colon).Trim();
                    var value = line.Substring(colon + 1).Trim();
                    if (key == "model name" && model.Length == 0) model = value;
                    else if (key == "cpu MHz" && mhz == 0) decimal.TryParse(value, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out mhz);
                    else if (key == "physical id") physical = value;
                    else if (key == "core id") cores.Add(physical + ":" + value);
                }
            }
            catch (Exception) { }
            int logical = Environment.ProcessorCount;
            return Tuple.Create(model, cores.Count > 0 ? cores.Count : logical, logical, Math.Round(mhz / 1000, 2));
        }

        /// <summary>
        /// An empty List of the named type (the plug-ins cast the answer to their own list type);
        /// no graphics adapter is enumerated here.
        /// </summary>
        private static object EmptyListOf(string typeName)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = null;
                try
                {
                    t = asm.GetTypes().FirstOrDefault(x => x.Name == typeName);
                }
                catch (System.Reflection.ReflectionTypeLoadException) { }
                if (t != null)
                    return Activator.CreateInstance(typeof(List<>).MakeGenericType(t));
            }
            return null;
        }

        /// <summary>
        /// A text asked of the user: the strings given are title, prompt and default text (an
        /// owner window may come first). Scripted runs take the default text.
        /// </summary>
        private static string InputBox(StandInHost host, object[] args)
        {
            var owner = args.OfType<IWin32Window>().FirstOrDefault() ?? host.MainForm;
            var texts = args.Where(a => !(a is IWin32Window)).Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)).ToArray();
            string title = texts.Length > 0 ? texts[0] : "", prompt = texts.Length > 1 ? texts[1] : "", value = texts.Length > 2 ? texts[2] : "";
            host.Record("input", title + ": " + prompt);
            if (!host.Interactive)
                return value;
            using (var form = new Form { Text = title, Width = 360, Height = 140, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                var label = new Label { Text = prompt, Left = 8, Top = 8, Width = 330 };
                var box = new TextBox { Text = value, Left = 8, Top = 30, Width = 330 };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 182, Top = 60 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 262, Top = 60 };
                form.Controls.AddRange(new Control[] { label, box, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog(owner) == DialogResult.OK ? box.Text : null;
            }
        }

        /// <summary>
        /// A file chosen by the user (filter, initial folder, title, multi-select, owner).
        /// </summary>
        private static string GetFile(StandInHost host, object[] args)
        {
            host.Record("file", Arg(args, 2));
            if (!host.Interactive)
                return null;
            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = Arg(args, 0) ?? "";
                dlg.InitialDirectory = Arg(args, 1) ?? "";
                dlg.Title = Arg(args, 2) ?? "";
                dlg.Multiselect = ArgBool(args, 3);
                var owner = args.Length > 4 ? args[4] as IWin32Window : null;
                return dlg.ShowDialog(owner ?? host.MainForm) == DialogResult.OK ? dlg.FileName : null;
            }
        }
    }
}
