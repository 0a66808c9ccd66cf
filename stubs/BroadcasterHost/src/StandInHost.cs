// Part of the broadcaster core's stand-in (see Program.cs): IAddinHost as the plug-ins see it, done
// plainly. Per-service data and the host's local data are kept in files of the data folder, messages
// are message boxes (printed when run from the command line), the properties and functions that the
// plug-ins ask for are answered from the settings file, the licence questions answer no, and the
// broadcast and bandwidth-test calls are recorded (there is no encoder here).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;

namespace BroadcasterHost
{
    public class StandInHost : IAddinHost
    {
        private readonly Dictionary<string, DateTime> _live = new Dictionary<string, DateTime>();
        private readonly HashSet<string> _paused = new HashSet<string>();
        private ResolutionList _selectedResolutions;

        public StandInHost(string dataDir)
        {
            DataDir = dataDir;
            Directory.CreateDirectory(dataDir);
            Settings = new HostSettings(Path.Combine(dataDir, "host.settings"));
            LocalData = new HostSettings(Path.Combine(dataDir, "localdata.settings"));
            Channels = new ChannelList();
            Records = new List<string>();
            Interactive = true;
            AutoSelectNIC = true;
            // The signed-in user's email, which the channels' per-user files are kept under.
            ChannelList.UserMail = UserEmail;
            // The user signed in to the core, whom the framework keeps per-user data under (AppDomain data "UserName").
            AppDomain.CurrentDomain.SetData("UserName", Settings.Get("username"));
            LoadChannels();
            LoadLive();
            // The framework's own texts come from the host's language file too.
            QuameLix.Localization.Localize.Localizer.LocalizationPath = LocalizationPath;
            // Without a licence the core holds scene presets to the free limit.
            int max;
            StaticClass.MaxPresetCount = !HasLicense() && int.TryParse(Settings.Get("maxpresetcount"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out max) ? max : 0;
        }

        public string DataDir { get; private set; }
        public HostSettings Settings { get; private set; }
        public HostSettings LocalData { get; private set; }
        public ChannelList Channels { get; private set; }

        /// <summary>
        /// What the host was told and asked (messages, prompts, broadcasts, tests), in order.
        /// </summary>
        public List<string> Records { get; private set; }

        /// <summary>
        /// True: messages are message boxes. False (command line, scripted runs): messages are
        /// printed to Output and answered with the message's default button.
        /// </summary>
        public bool Interactive { get; set; }

        public TextWriter Output { get; set; }

        public Form MainForm { get; set; }

        /// <summary>
        /// The host's "don't show the pre-stream dialog" choice.
        /// </summary>
        public bool SuppressPrestreamDialog { get; set; }

        /// <summary>
        /// The last broadcast started, with what the plug-in handed over.
        /// </summary>
        public StartStreamArgs LastBroadcast { get; private set; }

        #region Records, channels and live state kept in the data folder

        public void Record(string kind, string text)
        {
            var line = kind + ": " + text;
            lock (Records)
                Records.Add(line);
            try
            {
                File.AppendAllText(Path.Combine(DataDir, "host.log"), DateTime.Now.ToString("s", CultureInfo.InvariantCulture) + " " + line + "\n");
            }
            catch (IOException) { }
            if (!Interactive && Output != null)
                Output.WriteLine(line);
        }

        private string ChannelsFile { get { return Path.Combine(DataDir, "channels.xml"); } }

        public void LoadChannels()
        {
            Channels.Clear();
            if (File.Exists(ChannelsFile))
                Channels.FromXml(File.ReadAllText(ChannelsFile), false, true);
        }

        public void SaveChannels()
        {
            File.WriteAllText(ChannelsFile, Channels.ToXml2());
        }

        private string LiveFile { get { return Path.Combine(DataDir, "live.txt"); } }

        private void LoadLive()
        {
            if (!File.Exists(LiveFile))
                return;
            foreach (var line in File.ReadAllLines(LiveFile))
            {
                var parts = line.Split('\t');
                long ticks;
                if (parts.Length == 2 && long.TryParse(parts[1], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out ticks))
                    _live[parts[0]] = new DateTime(ticks, DateTimeKind.Utc);
            }
        }

        private void SaveLive()
        {
            File.WriteAllLines(LiveFile, _live.Select(kv => kv.Key + "\t" + kv.Value.Ticks.ToString(CultureInfo.InvariantCulture)).ToArray());
        }

        private string ServiceDataFile(string serviceID)
        {
            var name = new string(serviceID.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
            return Path.Combine(Path.Combine(DataDir, "servicedata"), name + ".dat");
        }

        #endregion

        #region IAddinHost

        public int Id { get { return 1; } }

        public string Hash { get { return ""; } }

        public ShareItem ShareItem { get; set; }

        public byte[] LoadShareServiceData(Guid serviceID)
        {
            return LoadShareServiceData(serviceID.ToString());
        }

        public byte[] LoadShareServiceData(string serviceID)
        {
            var file = ServiceDataFile(serviceID ?? "");
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        public string LoadPresets(string serviceName)
        {
            var file = Path.Combine(Path.Combine(DataDir, "presets"), serviceName + ".xml");
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        public void StoreShareServiceData(Guid serviceID, byte[] data)
        {
            StoreShareServiceData(serviceID.ToString(), data);
        }

        public void StoreShareServiceData(string serviceID, byte[] data)
        {
            var file = ServiceDataFile(serviceID ?? "");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (data == null)
                File.Delete(file);
            else
                File.WriteAllBytes(file, data);
        }

        public void ShowDialog(string msg)
        {
            ShowDialog(msg, "", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public DialogResult ShowDialog(string message, string caption)
        {
            return ShowDialog(message, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public DialogResult ShowDialog(string message, string caption, MessageBoxButtons buttons)
        {
            return ShowDialog(message, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public DialogResult ShowDialog(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return ShowDialog(message, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public DialogResult ShowDialog(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButtons)
        {
            Record("message", string.IsNullOrEmpty(caption) ? message : caption + ": " + message);
            if (Interactive)
                return MessageBox.Show(MainForm, message, caption, buttons, icon, defaultButtons);
            return DefaultAnswer(buttons, defaultButtons);
        }

        /// <summary>
        /// The answer of a message box whose default button is pressed.
        /// </summary>
        public static DialogResult DefaultAnswer(MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            DialogResult[] answers;
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: answers = new[] { DialogResult.OK, DialogResult.Cancel }; break;
                case MessageBoxButtons.AbortRetryIgnore: answers = new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
                case MessageBoxButtons.YesNoCancel: answers = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
                case MessageBoxButtons.YesNo: answers = new[] { DialogResult.Yes, DialogResult.No }; break;
                case MessageBoxButtons.RetryCancel: answers = new[] { DialogResult.Retry, DialogResult.Cancel }; break;
                default: answers = new[] { DialogResult.OK }; break;
            }
            int index = defaultButton == MessageBoxDefaultButton.Button3 ? 2 : defaultButton == MessageBoxDefaultButton.Button2 ? 1 : 0;
            return answers[Math.Min(index, answers.Length - 1)];
        }

        public void ShowProgress(Guid guid, int percentage, string filename)
        {
            Record("progress", string.Format(CultureInfo.InvariantCulture, "{0} {1}% {2}", guid, percentage, filename));
        }

        public void HideProgress()
        {
            Record("progress", "hidden");
        }

        public void SaveToClipboard(string msg)
        {
            Record("clipboard", msg);
            try
            {
                Clipboard.SetText(msg ?? "");
            }
            catch (Exception) { }
        }

        public string UserEmail { get { return Settings.Get("useremail"); } }

        /// <summary>
        /// The language files (the culture's .resources) ship beside the host.
        /// </summary>
        public string LocalizationPath { get { return Settings.Get("localizationpath") ?? Path.GetDirectoryName(typeof(StandInHost).Assembly.Location); } }

        /// <summary>
        /// The stage's resolutions: the "current stage resolution" entry, then the settings' list.
        /// </summary>
        public ResolutionList SelectedResolutions
        {
            get
            {
                if (_selectedResolutions == null)
                {
                    _selectedResolutions = new ResolutionList();
                    _selectedResolutions.Add(new Resolution { LongDesc = "Current Stage Resolution" });
                    foreach (var r in (Settings.Get("resolutions") ?? "").Split(','))
                    {
                        var wh = r.Split('x');
                        int w, h;
                        if (wh.Length == 2 && int.TryParse(wh[0], out w) && int.TryParse(wh[1], out h))
                            _selectedResolutions.Add(new Resolution { Width = w, Height = h, Available = true });
                    }
                }
                return _selectedResolutions;
            }
            set { _selectedResolutions = value; }
        }

        public ResolutionList AllResolutions { get; set; }

        public void TestBandwidth(Channel channel, Action<TestBandwidthEventArgs> testBwSuccess, Action<TestBandwidthEventArgs> testBwFailure)
        {
            Record("bandwidth test", ChannelText(channel) + " (no encoder: not run)");
        }

        public DialogResult TestBandwidth2(Channel channel, Action<TestBandwidthEventArgs> testBwSuccess, Action<TestBandwidthEventArgs> testBwFailure)
        {
            return TestBandwidth2(channel, testBwSuccess, testBwFailure, null);
        }

        public DialogResult TestBandwidth2(Channel channel, Action<TestBandwidthEventArgs> testBwSuccess, Action<TestBandwidthEventArgs> testBwFailure, Form parentForm)
        {
            Record("bandwidth test", ChannelText(channel) + " (no encoder: not run)");
            return DialogResult.Cancel;
        }

        public DialogResult TestBandwidth3(Channel channel, Action<TestBandwidthEventArgs> onTestBandwidthSuccess, Action<TestBandwidthEventArgs> onTestBandwidthFailure, Action<TestBandwidthProgressEventArgs> onTestBandwidthProgressChanged)
        {
            return TestBandwidth3(channel, onTestBandwidthSuccess, onTestBandwidthFailure, onTestBandwidthProgressChanged, null);
        }

        public DialogResult TestBandwidth3(Channel channel, Action<TestBandwidthEventArgs> onTestBandwidthSuccess, Action<TestBandwidthEventArgs> onTestBandwidthFailure, Action<TestBandwidthProgressEventArgs> onTestBandwidthProgressChanged, TestBandwidthDialogOptions testBandwidthDialogOptions)
        {
            Record("bandwidth test", ChannelText(channel) + " (no encoder: not run)");
            return DialogResult.Cancel;
        }

        public bool IsStreaming(string channelName)
        {
            return channelName != null && _live.ContainsKey(channelName);
        }

        /// <summary>
        /// The core's offer dialogs (licence offers and the like) are not rebuilt: the prompt is
        /// recorded and declined.
        /// </summary>
        public DialogResult ShowPrompt(string titleText, string dialogName)
        {
            Record("prompt", dialogName + (string.IsNullOrEmpty(titleText) ? "" : " (" + titleText + ")"));
            return DialogResult.Cancel;
        }

        /// <summary>
        /// Pixels per frame that a data rate (kbps) carries at the stage's frame rate, taking
        /// 1920x1080 at 30 fps for 6000 kbps; GetMaxDataRateByPixels is the inverse.
        /// </summary>
        public long GetMaxPixelsByDataRate(int dataRate)
        {
            return (long)(dataRate * (1920L * 1080 * 30 / 6000.0) / (double)StageFps);
        }

        public int GetMaxDataRateByPixels(int totalPixels)
        {
            return (int)Math.Ceiling(totalPixels * (double)StageFps / (1920L * 1080 * 30 / 6000.0));
        }

        private decimal StageFps
        {
            get
            {
                decimal fps;
                return decimal.TryParse(Settings.Get("framerate"), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out fps) && fps > 0 ? fps : 30;
            }
        }

        public void ShowGrowlNotification(string message, string title, string icon)
        {
            Record("notification", (string.IsNullOrEmpty(title) ? "" : title + ": ") + message);
        }

        public T GetMetaInfo<T>(string propKey, bool optionalProperty)
        {
            var value = Settings.Get(propKey);
            if (value == null)
                return default(T);
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public void SetMaxFileSize(double bytes)
        {
            LocalData.Set("maxfilesize", ((ulong)bytes).ToString(CultureInfo.InvariantCulture));
        }

        public double GetMaxFileSize()
        {
            double bytes;
            return double.TryParse(LocalData.Get("maxfilesize"), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out bytes) ? bytes : 0;
        }

        public bool EnableVBRforHW { get { return false; } }

        /// <summary>
        /// No hardware encoder here.
        /// </summary>
        public bool IsHwEncoderAvailable(string deviceName)
        {
            return false;
        }

        public bool IsHwEncoderAvailable(string deviceName, out string[] encoderNames)
        {
            encoderNames = new string[0];
            return false;
        }

        public bool IsQS2ExtEncoderLowPowerSupported { get { return false; } }

        public bool IsAV1EncoderLowPowerSupported { get { return false; } }

        public Action<string, string, string> TestBwOnBandwidthUsage { get; set; }
        public Action<string, string, string> TestBwOnRtmpCmdRecv { get; set; }
        public Action<string, string, string> TestBwOnEvent { get; set; }

        /// <summary>
        /// There is no licence here: licence checks stay in force.
        /// </summary>
        public bool HasPremiumLicense()
        {
            return false;
        }

        public bool HasLicense()
        {
            return false;
        }

        [Obsolete("Use CallFunction2")]
        public bool CallFunction(string functionName, params object[] parameters)
        {
            var ret = CallFunction2(functionName, parameters);
            return ret is bool ? (bool)ret : ret != null;
        }

        public object CallFunction2(string functionName, params object[] parameters)
        {
            return HostFunctions.Call(this, functionName, parameters ?? new object[0]);
        }

        public WinSPR GetWeiScore()
        {
            float score;
            if (!float.TryParse(Settings.Get("cpuscore"), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out score))
                score = 0;
            return new WinSPR { CPUScore = score, D3DScore = score, DiskScore = score, GraphicsScore = score, MemoryScore = score, WinSPRLevel = score };
        }

        public string GetProperty(string propName)
        {
            if (propName == null)
                return null;
            if (propName.Equals("isstreaming", StringComparison.OrdinalIgnoreCase))
                return (_live.Count > 0).ToString();
            if (propName.StartsWith("broadcaster:streamtime:", StringComparison.OrdinalIgnoreCase))
            {
                DateTime start;
                return _live.TryGetValue(propName.Substring("broadcaster:streamtime:".Length), out start)
                    ? ((long)(DateTime.UtcNow - start).TotalMilliseconds).ToString(CultureInfo.InvariantCulture) : "0";
            }
            return Settings.Get(propName) ?? "";
        }

        public void StartBroadcast(StartStreamArgs args, Action<string, string, string> onBandwidthUsage, Action<string, string, string> onRtmpCmdRecv, Action<string, string, string> onEvent)
        {
            StartBroadcast(args);
        }

        /// <summary>
        /// No encoder: the broadcast is recorded with what the plug-in handed over, and the
        /// channel counts as live until it is stopped.
        /// </summary>
        public void StartBroadcast(StartStreamArgs args)
        {
            LastBroadcast = args;
            var channel = args.Channel;
            Record("broadcast started", string.Format("{0} url={1} stream={2}", ChannelText(channel), args.RtmpUrl, args.StreamName));
            if (channel != null && channel.Name != null)
            {
                _live[channel.Name] = DateTime.UtcNow;
                SaveLive();
            }
            if (args.xsplitbwtest)
                AnswerBandwidthTest(args);
        }

        /// <summary>
        /// A bandwidth test's broadcast, answered to the tester as the chosen server's address
        /// answers: a server on this machine that takes a TCP connection at its host and port accepts it and the
        /// publishing starts, else the connection failed. No encoder sends anything, so no data
        /// rate is reported (the tester measures 0 kbps).
        /// </summary>
        private void AnswerBandwidthTest(StartStreamArgs args)
        {
            var onRtmpCmdRecv = TestBwOnRtmpCmdRecv;
            if (onRtmpCmdRecv == null)
                return;
            string name = args.Channel == null ? null : args.Channel.Name;
            // The server that the test chose (e.g. the automatic one) is the channel's preferred URL.
            string target = args.Channel != null && !string.IsNullOrEmpty(args.Channel.PreferredRtmpUrl) ? args.Channel.PreferredRtmpUrl : args.RtmpUrl;
            bool reached = false;
            Uri url;
            // Only servers on this machine are tried: the stand-in reaches no other address.
            if (Uri.TryCreate(target, UriKind.Absolute, out url) && url.IsLoopback)
            {
                try
                {
                    using (var client = new TcpClient())
                        reached = client.ConnectAsync(url.Host, url.Port > 0 ? url.Port : 1935).Wait(2000) && client.Connected;
                }
                catch (Exception) { }
            }
            Record("bandwidth test connection", target + (reached ? ": accepted" : ": failed"));
            if (reached)
            {
                onRtmpCmdRecv(name, name, "NetConnection.Connect.Success");
                onRtmpCmdRecv(name, name, "NetStream.Publish.Start");
            }
            else
                onRtmpCmdRecv(name, name, "NetConnection.Connect.Failed");
        }

        public void GetStreamDropInfo(string name, out int dropped, out int notdropped)
        {
            dropped = notdropped = 0;
        }

        public void StopBroadcast(string name)
        {
            Record("broadcast stopped", name);
            if (name != null && _live.Remove(name))
                SaveLive();
        }

        public void StartBWTest(StartStreamArgs ssa, Action<string> onRtmpCmdRecvEventHandler)
        {
            Record("bandwidth test started", string.Format("{0} url={1} stream={2} (no encoder: no status)", ChannelText(ssa == null ? null : ssa.Channel), ssa == null ? null : ssa.RtmpUrl, ssa == null ? null : ssa.StreamName));
        }

        public BWTestResult StartBWTest(Channel channel, int connPollMs, int connTimeoutMs, int testPollMs, int testDurationMs, BWTConnectionHandler onConnection = null, BWTestingHandler onTesting = null)
        {
            Record("bandwidth test started", ChannelText(channel) + " (no encoder: no connection)");
            return new BWTestResult { Readings = new List<long>() };
        }

        public void StopBWTest()
        {
            Record("bandwidth test stopped", "");
        }

        public void GetBWStats(out long LastRecvBandwidth, out long LastSendBandwidth, out long AvgRecvBandwidth, out long AvgSendBandwidth)
        {
            LastRecvBandwidth = LastSendBandwidth = AvgRecvBandwidth = AvgSendBandwidth = 0;
        }

        public bool UseNewBWTest()
        {
            return false;
        }

        public bool AllowCustomNIC { get; set; }

        public bool AutoSelectNIC { get; set; }

        public bool DeleteChannel(Channel channel, bool deleteOnlyOne = true)
        {
            if (channel == null)
                return false;
            return DeleteChannel(channel.Name, channel.ServiceName, deleteOnlyOne);
        }

        public bool DeleteChannel(string channelName, string serviceName, bool deleteOnlyOne = true)
        {
            var matches = Channels.Where(c => c.Name == channelName && c.ServiceName == serviceName).ToList();
            if (deleteOnlyOne)
                matches = matches.Take(1).ToList();
            foreach (var c in matches)
                Channels.Remove(c);
            if (matches.Count > 0)
            {
                SaveChannels();
                Record("output deleted", channelName);
            }
            return matches.Count > 0;
        }

        public ChannelList GetCurrentChannelList(Channel channel)
        {
            return channel == null ? new ChannelList() : GetCurrentChannelList(channel.Name, channel.ServiceName);
        }

        /// <summary>
        /// The saved outputs of the service (all of them when the name is empty, else the one of that
        /// name).
        /// </summary>
        public ChannelList GetCurrentChannelList(string channelName, string serviceName)
        {
            var list = new ChannelList();
            list.AddRange(Channels.Where(c => c.ServiceName == serviceName && (string.IsNullOrEmpty(channelName) || c.Name == channelName)));
            return list;
        }

        public CpuTestResult DoCpuTest(int totalTestSamples, CpuTestHandler onTesting = null)
        {
            Record("cpu test", "no encoder: not run");
            return new CpuTestResult();
        }

        public int? GetCodecCapValue(string codecName, int index, string capName)
        {
            return null;
        }

        #endregion

        private Timer _answerTimer;

        /// <summary>The host that answers the message boxes: the last one that started to (one process may make several).</summary>
        private static StandInHost _answering;

        /// <summary>
        /// For scripted runs: the message boxes that the plug-ins open themselves are printed and
        /// answered with their default button, as the host's own messages are (a box that a --dialog
        /// step clicks, e.g. frmMessageBox:Yes, is left to it: see DialogScript). Runs on the calling
        /// (UI) thread's message loop, modal loops included.
        /// </summary>
        public void StartAnsweringMessageBoxes()
        {
            _answering = this;
            if (_answerTimer != null)
                return;
            _answerTimer = new Timer { Interval = 100 };
            _answerTimer.Tick += (s, e) =>
            {
                if (_answering != this)
                    return;
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                {
                    var typeName = form.GetType().Name;
                    if (!form.Visible || !form.Modal || (typeName != "frmMessageBox" && typeName != "MessageBoxForm") || DialogScript.Awaits(form))
                        continue;
                    var texts = new List<string>();
                    CollectTexts(form, texts);
                    Record("message", (string.IsNullOrEmpty(form.Text) ? "" : form.Text + ": ") + string.Join(" ", texts.ToArray()));
                    if (form.AcceptButton != null)
                        form.AcceptButton.PerformClick();
                    else
                        form.Close();
                }
            };
            _answerTimer.Start();
        }

        /// <summary>
        /// Stops answering message boxes for this host (a test's host, so that later runs answer
        /// their own).
        /// </summary>
        public void StopAnsweringMessageBoxes()
        {
            if (_answering == this)
                _answering = null;
        }

        private static void CollectTexts(Control control, List<string> texts)
        {
            foreach (Control c in control.Controls)
            {
                if (c is Label && !string.IsNullOrEmpty(c.Text))
                    texts.Add(c.Text);
                CollectTexts(c, texts);
            }
        }

        public bool TogglePause(string channelName)
        {
            bool paused = !_paused.Remove(channelName ?? "");
            if (paused)
                _paused.Add(channelName ?? "");
            Record(paused ? "stream paused" : "stream resumed", channelName);
            return paused;
        }

        internal static string ChannelText(Channel channel)
        {
            return channel == null ? "(no channel)" : string.Format("{0} [{1}]", channel.Name, channel.ServiceName);
        }
    }
}
