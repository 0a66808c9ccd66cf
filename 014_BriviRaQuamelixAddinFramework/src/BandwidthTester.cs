/*
 * Runs a timed upload-bandwidth test for one streaming channel and turns the measured data rate
 * into a green, yellow or red result plus a suggested bitrate. Start resolves the channel's RTMP
 * target: CustomRTMP services use it directly, others go through the auth object's async lookup
 * and, when asked, a best-location search. BeginTest then starts either the host's dedicated
 * bandwidth test or a plain broadcast. A one-second connect timer drives the rest: a build-up
 * phase that waits for connection and auth replies, then a sampling phase that takes a reading
 * every two seconds until the run length is reached. Host callbacks and async results are
 * marshalled onto the form's UI thread and share the progress object, the stage field and the
 * sample lists, which one lock guards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework.Classes;
using QuameLix.Localization.Localize;

namespace BriviRa.Quamelix.AddinFramework
{
    /// <summary>
    /// After Stop, the result and progress callbacks are cleared and _isClosing stays true, so a
    /// further Start on the same instance would report nothing.
    /// </summary>
    public class BandwidthTester
    {


        /// <summary>
        /// Stages kept in _testStage and reported through the progress Stage; the first fifteen
        /// members are distinct values with Idle as 0. Declaration order is not run order: a run
        /// goes BeginGetRtmp, GetRtmp, EndGetRtmp, BeginGetBestLocation, GetBestLocation,
        /// EndGetBestLocation, BeginStreaming, Streaming, BeginSampling, Sampling, EndSampling,
        /// EndStreaming, Stopped.
        /// </summary>
        public enum TestStage
        {
            Idle, BeginGetRtmp, EndGetRtmp,
            BeginStreaming, EndStreaming, Aborting,
            BeginGetBestLocation, EndGetBestLocation,
            BeginSampling,
            GetRtmp, Sampling, GetBestLocation,
            Streaming, EndSampling,
            Stopped,
            // The names that the setup wizards give the same stages
            SEARCHING = BeginGetRtmp, INITIALIZING = BeginGetBestLocation,
            SNIFFIN_DAT_PACKETZ_WHILE_YUH_STILL_CAN = GetBestLocation,
            SNIFFIN_DAT_PACKETZ_SUCCESS = EndGetBestLocation, SNIFFIN_DAT_PACKETZ_FAILED = BeginStreaming,
            TESTING_BANDWITDH = Streaming, TESTING_BANDWITDH_SUCCESS = BeginSampling,
            TESTING_BANDWITDH_RECEIVING = Sampling, TESTING_BANDWITDH_SENDING = EndSampling,
            /// <summary>
            /// A second alias set maps onto the same values; because aliases share numbers,
            /// comparing a stage with an alias is the same as comparing with its primary member,
            /// e.g. SpeedTestProgress equals Sampling.
            /// </summary>
            Initializing = BeginGetRtmp, TargetServerInfo = BeginGetBestLocation,
            PacketLossProgress = GetBestLocation, IngestInfo = EndGetBestLocation,
            BestLocationFound = BeginStreaming, PacketLossTestProgress = Streaming,
            SpeedTestStart = BeginSampling, SpeedTestProgress = Sampling, TestStart = EndSampling
        };

        /// <summary>
        /// Created lazily by the DialogOptions getter; the rest of the class goes through the
        /// property.
        /// </summary>
        private TestBandwidthDialogOptions _dialogOptions;
        private Channel _channel;

        // Callbacks and variables to support the callbacks
        //
        private readonly List<Int32> _kbpsList = new List<Int32>();
        /// <summary>
        /// Target kbps the test tries to reach; it is the base for the green and yellow thresholds,
        /// the gauge maximum and the suggested bitrate.
        /// </summary>
        private int _targetDataRate;
        /// <summary>
        /// Outcome callbacks, invoked on the UI thread by FireOnBwSuccess and FireOnBwFailure and
        /// set to null by Dispose.
        /// </summary>
        private System.Action<BandwidthTester, TestBandwidthEventArgs> _testBwSuccess;
        private System.Action<BandwidthTester, TestBandwidthEventArgs> _testBwFailure;
        /// <summary>
        /// Sticky flag set when a connect reply matches the rejected or failed pattern; BeginTest
        /// resets it.
        /// </summary>
        private bool _connectionRejected;
        /// <summary>
        /// Records which outcome callback fired last.
        /// </summary>
        private bool _bwTestSuccess;

        // Connection
        //
        private Timer _connectTimer;
        /// <summary>
        /// Counts every connect-timer tick; reset by BeginTest.
        /// </summary>
        private int _connectTimerCounter;
        /// <summary>
        /// Build-up length in one-second ticks before sampling starts; the constructor replaces
        /// this value, and BeginTest or ExtractKBPS2 can raise it.
        /// </summary>
        private int _buildUpTime = 15;

        /// <summary>
        /// Set by Stop; async callbacks that arrive afterwards check it and cancel or return
        /// instead of continuing the test.
        /// </summary>
        private bool _isClosing;
        private string _ingestServerName;
        private string _ingestServerUrl;
        /// <summary>
        /// True when the auth object asked for automatic server selection; the chosen server line
        /// is then prefixed to the progress text.
        /// </summary>
        private bool _isAutoIngest;
        /// <summary>
        /// Tick count of the lookup animation; drives the number of dots.
        /// </summary>
        private int _asyncTimerCount;
        private Timer _getRtmpAsyncTimer;
        private ChannelProps _form;
        private IAddinHost _host;
        private IAuth _oauth;
        /// <summary>
        /// Opened lazily by WriteLogLine and closed and nulled by Dispose, after which the next log
        /// line opens it again.
        /// </summary>
        private StreamWriter logwriter;
        /// <summary>
        /// Single progress object created by Start and changed in place before each
        /// FireOnBwProgressChanged; methods that touch it assume Start has run.
        /// </summary>
        private TestBandwidthProgressEventArgs _progress;
        /// <summary>
        /// Static, so the path is shared by every instance; InitTest sets it from
        /// DialogOptions.LogFile before the first log write.
        /// </summary>
        private static string _bwTestLogFile;
        private string _className;
        /// <summary>
        /// Channel uses custom RTMP auth; this forces the legacy broadcast path and routes RTMP
        /// replies to the auth object.
        /// </summary>
        private bool isCustomAuth;
        /// <summary>
        /// Only assigned here, so the dropped-frame line is logged at the end of every run that
        /// completes.
        /// </summary>
        private bool _showDropInfo = true;

        /// <summary>
        /// Only caches the type name used as a prefix in debug-view lines.
        /// </summary>
        public BandwidthTester()
        {
            _className = GetType().Name;
        }

        /// <summary>
        /// Stores the cloned channel and callbacks, computes the dip thresholds and picks the
        /// build-up length. DialogOptions here is the default object created on first access, so
        /// minGreen and minYellow come from its percentages and are not recomputed if DialogOptions
        /// is assigned later. Example: target 3000 kbps with a MinGreenPct of 0.9 gives minGreen
        /// 2700.
        /// </summary>
        public BandwidthTester(ChannelProps form, Channel clone, int targetDataRate
            , System.Action<BandwidthTester, TestBandwidthEventArgs> testBwSuccess
            , System.Action<BandwidthTester, TestBandwidthEventArgs> testBwFailure
            , System.Action<BandwidthTester, TestBandwidthProgressEventArgs> testBwProgressChanged
        ) : this()
        {
            _channel = clone;
            _targetDataRate = targetDataRate;
            _testBwSuccess = testBwSuccess;
            _testBwFailure = testBwFailure;

            _testBwProgressChanged = testBwProgressChanged;

            minGreen = (int)Math.Round(_targetDataRate * DialogOptions.MinGreenPct);
            minYellow = (int)Math.Round(_targetDataRate * DialogOptions.MinYellowPct);

            _form = form;
            _host = form.Host;
            _oauth = form.OAuth;
           
            // new bw test
            isCustomAuth = String.Equals(_channel.GetRtmpConfig("rtmp_auth"), "custom", StringComparison.OrdinalIgnoreCase);

            var It = this;
            // Build-up is NewBwTestBuildupSec for the host's dedicated test and 15 seconds
            // otherwise; on the legacy path BeginTest may raise it to the plugin's response time.
            It._buildUpTime = (useNewBWTest && !isCustomAuth
                ? StaticClass.NewBwTestBuildupSec
                : 15); 
        }

        /// <summary>
        /// Encoder bitrates in use before the test; CheckResult scales their sum to suggest a new
        /// video bitrate, so they must be set before the run ends.
        /// </summary>
        internal Int32 OriginalVideoBitrate { get; set; }
        internal Int32 OriginalAudioBitrate { get; set; }

        /// <summary>
        /// Getter supplies defaults on first read; the setter replaces the options and copies
        /// AutoClose, so the value assigned must not be null.
        /// </summary>
        public TestBandwidthDialogOptions DialogOptions
        {
            get
            {
                // Defaults: AutoClose false, HideLine1 true, logs link shown.
                if (_dialogOptions == null)
                {
                    _dialogOptions = new TestBandwidthDialogOptions
                    {
                        AutoClose = AutoClose = false,
                        HideLine1 = true,
                        HideLogsLink = false
                    };
                }
                return _dialogOptions;
            }
            set
            {
                _dialogOptions = value;
                AutoClose = value.AutoClose;
            }
        }

        // Main entry points
        //
        private void InitTest()
        {
            // Blocks a second start while the stage is still BeginGetRtmp; the first animation
            // tick moves the stage to GetRtmp, after which this check no longer applies.
            if (_testStage == TestStage.BeginGetRtmp) return;

            _bwTestLogFile = DialogOptions.LogFile;
            // These args travel through the RTMP lookup and the best-location search into
            // BeginTest; they carry the user agent and both debug switches.
            var args = new StartStreamArgs(_channel, false) { FlashUserAgent = _form.FlashUserAgent, xsplitbwtest = true, pvDebug = DialogOptions.pvDebug, devDebug = DialogOptions.devDebug };
            // A null message writes an empty line, which separates runs in the shared log.
            WriteLogLine(null);
            WriteLogLine(string.Format("Bandwidth Test - {0}", _channel.DisplayName));

            if (_form.Use64bitHwCodecs)
            {
                // Inserts 64 after the matching codec stem and keeps any non-digit suffix:
                // libh264ext becomes libh264ext64 and libfaacextfoo becomes libfaacext64foo.
                _channel.VCodec = Regex.Replace(_channel.VCodec, @"(lib[h]264(qs)?ext)([^\d]*)", "${1}64${3}", RegexOptions.IgnoreCase);
                _channel.ACodec = Regex.Replace(_channel.ACodec, @"(lib(faac|speex)ext)([^\d]*)", "${1}64${3}", RegexOptions.IgnoreCase);
            }
            else if (_form.Use64bitHwCodecs && _channel.VCodec == "libx264ext")
            {
                _channel.VCodec = _channel.VCodec + "64";
            }

            // CustomRTMP services already hold their RTMP URL, so the lookup is skipped and
            // streaming starts at once.
            if (Regex.IsMatch(_channel.ServiceName, "CustomRTMP", RegexOptions.IgnoreCase))
            {
                _testStage = TestStage.EndGetRtmp;
                this.BeginTest(args);
            }
            else
            {
                // The lookup runs asynchronously and returns through GetRtmpAsyncCallback; the 500
                // ms timer animates the status meanwhile.
                _form.OAuth.GetRtmpAsync(new AsyncCallback(GetRtmpAsyncCallback), args);
                _progress.Status = Localizer.GetLocalizedText("BwTester_Init1");
                _progress.Stage = _testStage = TestStage.BeginGetRtmp;
                FireOnBwProgressChanged(_progress);
                StartGetRtmpAsyncTimer();
            }
        }

        /// <summary>
        /// Creates the animation timer on first use; StopGetRtmpAsyncTimer disposes it and sets it
        /// to null, so a later start builds a new one.
        /// </summary>
        private void StartGetRtmpAsyncTimer()
        {
            if (_getRtmpAsyncTimer == null)
            {
                _getRtmpAsyncTimer = new Timer();
                _getRtmpAsyncTimer.Tick += _getRtmpAsyncTimer_Elapsed;
                _getRtmpAsyncTimer.Interval = 500;
            }
            _getRtmpAsyncTimer.Start();
            // StackFrame(1) names the calling method in the debug view.
            if (DialogOptions.devDebug) Utils.WriteToDebugView(string.Format("{1}.StartGetRtmpAsyncTimer: called from {0}", new StackFrame(1).GetMethod().Name, _className), "devdebug");
        }

        /// <summary>
        /// One-second WinForms timer whose Tick runs _connectTimer_Elapsed; each tick counts as one
        /// second of build-up or sampling.
        /// </summary>
        private void StartConnectTimer()
        {
            if (_connectTimer == null)
            {
                _connectTimer = new Timer();
                _connectTimer.Tick += _connectTimer_Elapsed;
                _connectTimer.Interval = 1000;
            }
            _connectTimer.Start();
            if (DialogOptions.devDebug) Utils.WriteToDebugView(string.Format("{1}.StartConnectTimer: called from {0}", new StackFrame(1).GetMethod().Name, _className), "devdebug");
        }

        // Callbacks and smaller utility functions
        //
        private void GetBestLocationAsyncCallback(StartStreamArgs args)
        {
            // Completion of the best-location search may arrive on a worker thread, so the method
            // first re-queues itself on the UI thread.
            if (_form.InvokeRequired)
            {
                _form.BeginInvoke(new Action<StartStreamArgs>(GetBestLocationAsyncCallback), args);
                return;
            }
            _progress.Stage = _testStage = TestStage.EndGetBestLocation;
            // With null args the stage stays at EndGetBestLocation and only progress is reported;
            // the test goes no further.
            if (args != null)
            {
                _ingestServerName = (args.AutoIngestName);
                args.Channel.PreferredRtmpUrl = _ingestServerUrl = (args.AutoIngestUrl);
                if (!String.IsNullOrEmpty(_ingestServerName)) {
                    Utils.WriteToDebugView(string.Format("Auto-selected {0} for {1}.", _ingestServerName, _channel.Name));
                    _progress.StageText = string.Format(Localizer.GetLocalizedText("BwTester_Autosel1"), _ingestServerName);
                }
                else
                {
                    // When the search returned no name, the result held by PingThread is used and
                    // written back into args so BeginTest streams to the same server that is
                    // shown.
                    args.AutoIngestName = (_ingestServerName = PingThread.BestLocationName);
                    args.Channel.PreferredRtmpUrl = _ingestServerUrl = args.AutoIngestUrl = PingThread.BestLocationUrl;
                    Utils.WriteToDebugView(string.Format("?Auto-selected {0} for {1}.", _ingestServerName, _channel.Name));
                    _progress.StageText = string.Format(Localizer.GetLocalizedText("BwTester_Autosel1"), _ingestServerName);
                }
                // The ping results are written to the log before streaming starts.
                LogAutoIngestResult(args.PingTable, args.PingData);
                _progress.BestLocationName = _ingestServerName;
                _progress.BestLocationUrl = _ingestServerUrl;
                FireOnBwProgressChanged(_progress);
                UpdateMessage(_progress.StageText);
                BeforeBeginTest(args);
            }
            else
            {
                FireOnBwProgressChanged(_progress);
            }
        }

        private void LogAutoIngestResult(string[][] pingTable, QuameLix.ControlLibrary.DisplayStore pingData)
        {
            // Returns without logging when there is nothing to write. Each row's first cell is the
            // server label and pingData supplies the results by the same row index, so both must
            // keep the same row order.
            if (pingTable == null || pingTable.Length == 0 || pingData == null) return;
            for (var i = 0; i < pingTable.Length; i++)
            {
                WriteLogLine(string.Format("{0}\t{1}", pingTable[i][0], pingData.ResultsToLogString(i)));
            }
        }

        /// <summary>
        /// Adds a debug trace and passes straight on to BeginTest.
        /// </summary>
        private void BeforeBeginTest(StartStreamArgs args)
        {
            if (DialogOptions.devDebug) Utils.WriteToDebugView(string.Format("{1}.BeforeBeginTest: called from {0}", new StackFrame(1).GetMethod().Name, _className), "devdebug");
            this.BeginTest(args);
        }

        /// <summary>
        /// Runs every 500 ms while the lookup is pending: it appends 0 to 9 dots (tick 13 gives 3)
        /// and moves the stage to GetRtmp.
        /// </summary>
        private void _getRtmpAsyncTimer_Elapsed(object state, EventArgs eventArgs)
        {
            if (_form.InvokeRequired)
            {
                _form.BeginInvoke(new Action<object, EventArgs>(_getRtmpAsyncTimer_Elapsed), state, eventArgs);
                return;
            }
            _asyncTimerCount++;
            var message = Localizer.GetLocalizedText("BwTester_Init1", "Initializing connection to server")
                + new String('.', (_asyncTimerCount % 10));
            _progress.Stage = _testStage = TestStage.GetRtmp;
            _progress.ElapseCount = _asyncTimerCount;
            UpdateMessage(_progress.Status = message);
            FireOnBwProgressChanged(_progress);
        }

        /// <summary>
        /// Dialog messages end up only in the log file here; the method marshals first so every
        /// write happens on the UI thread.
        /// </summary>
        private void UpdateMessage(string message)
        {
            if (_form.InvokeRequired)
            {
                _form.BeginInvoke(new Action<string>(UpdateMessage), message);
                return;
            }
            WriteLogLine(message);
        }

        private void WriteLogLine(String message)
        {
            if (_form.InvokeRequired)
            {
                // Off the UI thread the write is queued with BeginInvoke and not waited for, so it
                // lands after whatever the UI thread is already doing.
                var iar = _form.BeginInvoke(new Action<String>(WriteLogLine), message);
            }
            else
            {
                // Opens the log on first use or after Dispose closed it; if opening fails the
                // writer stays null and each later call tries again.
                if (logwriter == null)
                {
                    logwriter = GetLogWriter();
                }
                
                if (logwriter != null) {
                    try
                    {
                        // Write errors are swallowed so logging cannot interrupt the test.
                        if (String.IsNullOrEmpty(message)) logwriter.WriteLine();
                        else logwriter.WriteLine("[{0}] {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), message);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Opens the file for appending with ReadWrite sharing, so another reader can follow it
        /// during the test, and AutoFlush puts each line on disk at once. Any failure, a null path
        /// included, returns null.
        /// </summary>
        private static StreamWriter GetLogWriter()
        {
            StreamWriter logwriter = null;
            try
            {
                var logFile = new FileInfo(_bwTestLogFile);
                var logStream = logFile.Open(FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                logwriter = new StreamWriter(logStream);
                logwriter.AutoFlush = true;
            }
            catch
            {
            }
            return logwriter;
        }

        /// <summary>
        /// Clears the success flag and calls the failure callback on the UI thread; after Dispose
        /// the callback is null and nothing is reported.
        /// </summary>
        private void FireOnBwFailure(TestBandwidthEventArgs e)
        {
            if (_form.InvokeRequired)
            {
                var iar = _form.BeginInvoke(new Action<TestBandwidthEventArgs>(FireOnBwFailure), e);
            }
            else
            {
                if (DialogOptions.devDebug) Utils.WriteToDebugView(string.Format("{1}.FireOnBwFailure: {0}", e, _className), "devdebug");
                _bwTestSuccess = false;
                if (_testBwFailure != null) _testBwFailure(this, e);
            }
        }

        /// <summary>
        /// Copied from DialogOptions by its setter.
        /// </summary>
        protected bool AutoClose { get; set; }
        
        /// <summary>
        /// Sets the success flag and hands the result to the success callback on the UI thread;
        /// after Dispose nothing is reported.
        /// </summary>
        private void FireOnBwSuccess(TestBandwidthEventArgs e)
        {
            if (_form.InvokeRequired)
            {
                var iar = _form.BeginInvoke(new Action<TestBandwidthEventArgs>(FireOnBwSuccess), e);
            }
            else
            {
                if (DialogOptions.devDebug) Utils.WriteToDebugView(string.Format("{1}.FireOnBwSuccess: {0}", e, _className), "devdebug");
                _bwTestSuccess = true;
                if (_testBwSuccess != null)
                {
                    _testBwSuccess(this, e);
                }
            }
        }


        /// <summary>
        /// Lookup completion: it marshals to the UI thread, stops the animation and reads the args
        /// back from the async state. Then it either starts the best-location search, goes straight
        /// to BeginTest, or aborts with a failure callback.
        /// </summary>
        private void GetRtmpAsyncCallback(IAsyncResult ar)
        {
            if (_form.InvokeRequired)
            {
                var iar = _form.BeginInvoke(
                    new Action<IAsyncResult>(GetRtmpAsyncCallback), ar);
                return;
            }
            // A lookup that finishes after Stop is dropped.
            if (_isClosing) return;
            StopGetRtmpAsyncTimer();
            _progress.Stage = _testStage = TestStage.EndGetRtmp;
            _progress.Status = "";
            FireOnBwProgressChanged(_progress);
            // The args given to GetRtmpAsync come back as the async state.
            var result = ar.AsyncState as StartStreamArgs;
            ar.AsyncWaitHandle.Close();

            if (result != null)
            {
                Utils.WriteToDebugView("GetRtmpAsync for " + result.Channel.DisplayName + "... Done.");
                if (result.Exception != null)
                {
                    _host.CallFunction2("HandleRtmpException", result.Exception, result.Channel.DisplayName);
                }
                else if (String.IsNullOrEmpty(result.RtmpUrl) || String.IsNullOrEmpty(result.StreamName))
                {
                    // A result with no URL or stream name becomes a credentials error, so it goes
                    // through the same host handler as a thrown exception.
                    result.Exception = new ShowMessageException(_form.GetLocalizedText("InvalidChannelCredentials"));
                    _host.CallFunction2("HandleRtmpException", result.Exception, result.Channel.DisplayName);
                }
                var terminate = false;
                if (result.Exception == null)
                {
                    // The auth object decides whether the service wants automatic server
                    // selection.
                    _isAutoIngest = _oauth.IsAutoSelectLocation(result);
                    if (_isAutoIngest)
                    {
                        Utils.WriteToDebugView("Auto-selecting ingest for " + _channel.Name + "...");
                        _progress.StageText = Localizer.GetLocalizedText("BwTester_Autosel");
                        _progress.Stage = _testStage = TestStage.BeginGetBestLocation;
                        _progress.ElapseCount = 0;
                        // AutoIngestTime is in milliseconds; 8000 gives an 8-second progress
                        // maximum.
                        _progress.ElapseMax = result.AutoIngestTime / 1000;
                        FireOnBwProgressChanged(_progress);
                        UpdateMessage(_progress.StageText);
                        try
                        {
                            // Completion goes to GetBestLocationAsyncCallback and periodic
                            // elapsed-time updates go to OnGetBestLocationElapsed.
                            _oauth.GetBestLocationAsync(
                                new Action<StartStreamArgs>(GetBestLocationAsyncCallback)
                                , result
                                , new Action<StartStreamArgs>(OnGetBestLocationElapsed)
                            );
                            _progress.Stage = _testStage = TestStage.GetBestLocation;
                        }
                        catch (Exception ex)
                        {
                            _host.CallFunction2("HandleRtmpException", result.Exception = ex, result.Channel.DisplayName);
                            _progress.Stage = _testStage = TestStage.EndGetBestLocation;
                            terminate = true;
                        }
                    }
                    else
                    {
                        // Without auto selection, the server named in the lookup result is shown
                        // and streaming starts at once.
                        _ingestServerName = _progress.BestLocationName = result.AutoIngestName;
                        _ingestServerUrl = _progress.BestLocationUrl = result.AutoIngestUrl;
                        if (!String.IsNullOrEmpty(_ingestServerName))
                        {
                            Utils.WriteToDebugView(string.Format("Auto-selected {0} for {1}.", _ingestServerName, _channel.Name));
                            _progress.StageText = string.Format(Localizer.GetLocalizedText("BwTester_Autosel1"), _ingestServerName);
                        }
                        BeforeBeginTest(result);
                    }
                }
                else terminate = true;
                // Every error path ends here with an Aborted log line and a failure callback.
                if (terminate)
                {
                    Utils.WriteToDebugView("can't test bandwidth");
                    var status = Localizer.GetLocalizedText("BwTester_Aborted", "Aborted.");
                    UpdateMessage(status);
                    FireOnBwFailure(new TestBandwidthEventArgs { Status = status });
                }
            }
        }

        private void StopGetRtmpAsyncTimer()
        {
            // Does nothing when no timer exists, so both Stop and Dispose can call it.
            if (_getRtmpAsyncTimer == null) return;
            _getRtmpAsyncTimer.Stop();
            _getRtmpAsyncTimer.Tick -= _getRtmpAsyncTimer_Elapsed;
            _getRtmpAsyncTimer.Dispose();
            _getRtmpAsyncTimer = null;
            if (DialogOptions.devDebug) Utils.WriteToDebugView(string.Format("{1}.StopGetRtmpAsyncTimerTimer: called from {0}", new StackFrame(1).GetMethod().Name, _className), "devdebug");
        }

        private void StopConnectTimer()
        {
            // Same pattern as the animation timer: it unhooks, disposes and nulls the timer, so
            // StartConnectTimer builds a new one.
            if (_connectTimer == null) return;
            _connectTimer.Stop();
            _connectTimer.Tick -= _connectTimer_Elapsed;
            _connectTimer.Dispose();
            _connectTimer = null;
            if (DialogOptions.devDebug) Utils.WriteToDebugView(string.Format("{1}.StopConnectTimer: called from {0}", new StackFrame(1).GetMethod().Name, _className), "devdebug");
        }

        /// <summary>
        /// Rounds elapsed milliseconds to whole seconds with decimal.Round, which rounds half to
        /// even by default: 2500 gives 2 and 3500 gives 4. Progress only moves forward, so earlier
        /// or equal values are ignored. After Stop it flags the args as cancelled instead.
        /// </summary>
        private void OnGetBestLocationElapsed(StartStreamArgs args)
        {
            if (DialogOptions.devDebug) Utils.WriteToDebugView(string.Format("{1}.OnGetBestLocationElapsed: called from {0}", new StackFrame(1).GetMethod().Name, _className), "devdebug");
            if (_isClosing) {
                args.Cancel = true;
                return;
            }
            var elapsedTime = (int)decimal.Round(args.AutoIngestElapsedTime / 1000M, 0);
            if (_progress.ElapseCount >= elapsedTime) return;
            _progress.ElapseCount = elapsedTime;
            FireOnBwProgressChanged(_progress);
        }

        /// <summary>
        /// Starts streaming on the UI thread. It builds the FTL URL when needed, resets all
        /// connection flags and sample lists, hooks the host callbacks, starts the dedicated test
        /// or a broadcast, then starts the connect timer.
        /// </summary>
        private void BeginTest(StartStreamArgs args)
        {
            if (_form.InvokeRequired)
            {
                _form.BeginInvoke(new Action<StartStreamArgs>(BeginTest), args);
                return;
            }
            if (DialogOptions.devDebug) Utils.WriteToDebugView(string.Format("{1}.BeginTest: called from {0}", new StackFrame(1).GetMethod().Name, _className), "devdebug");
            if (_isClosing)
            {
                args.Cancel = true;
                return;
            }
            var channel = args.Channel;
            var isftl = (channel.RecordingFileType == "ftl");
            var sbRtmpUrl = new System.Text.StringBuilder();
            string status;
            if (isftl)
            {
                var rtmpUri = new Uri(channel.PreferredRtmpUrl);
                sbRtmpUrl.AppendFormat("ftl://{0}", rtmpUri.Host);
                _ingestServerUrl = _progress.BestLocationUrl = sbRtmpUrl.ToString();
            }
            // Logs "name: url", or only the URL when no server name is known.
            UpdateMessage((String.IsNullOrEmpty(_ingestServerName) ? "" : _ingestServerName + ": ") + _ingestServerUrl);
            status = String.Format(
                    Localizer.GetLocalizedText("BwTester_Init0", "Trying to stream maximum data rate of {0} kbps...")
                    , _targetDataRate);
            UpdateMessage(status);
            UpdateMessage(_progress.Status
                = status = Localizer.GetLocalizedText("BwTester_Init2", "Initializing transmission to server..."));
            
            _progress.Stage = _testStage = TestStage.BeginStreaming;
            
            // Every flag and sample list is reset so a run starts clean; the RTMP reply handlers
            // set the flags again from server replies.
            _connectionRejected = false;
            
            _connectSuccess = false;
            _connectAuthSuccess = false;
            _connectAuthRejected = false;

            _progress.ElapseCount = _initCount = 0;
            _progress.ElapseMax = _buildUpTime;
            FireOnBwProgressChanged(_progress);
            _startMeasuring = false;
            _elapsedSec = 0;
            _bps.Clear();
            _bpsTime.Clear();
            _readings.Clear();
            _connectTimerCounter = 0;

            // Host events are routed to this instance until Stop sets them back to null.
            _host.TestBwOnBandwidthUsage = OnBandwidthUsage;
            _host.TestBwOnRtmpCmdRecv = OnRtmpCmdRecv;
            _host.TestBwOnEvent = OnEvent;

            if (isftl)
            {
                sbRtmpUrl.AppendFormat("|{0}", channel.StreamName);
                sbRtmpUrl.AppendFormat("|QuameLix Broadcaster|{0}", Utils.AssemblyFileVersion);

                var bv = channel.GetRtmpConfig("bv");
                if (!String.IsNullOrEmpty(bv)) sbRtmpUrl.AppendFormat("|bv:{0}", bv);

                var dropMs = channel.GetRtmpConfig("drop_ms");
                if (!String.IsNullOrEmpty(dropMs)) sbRtmpUrl.AppendFormat("|drop_ms:{0}", dropMs);

                channel.PreferredRtmpUrl = sbRtmpUrl.ToString();

                // When FTL connection checking is off, both connect flags are preset, so the
                // build-up checks and ExtractKBPS2 treat the connection as already up.
                if (!StaticClass.CheckBwtFtlConn){
                    _connectSuccess = _connectAuthSuccess = true;
                 }

            }

            // Evaluated again here because the path choice below and in every later tick depends
            // on it.
            isCustomAuth = String.Equals(args.Channel.GetRtmpConfig("rtmp_auth"), "custom", StringComparison.OrdinalIgnoreCase);
            if (useNewBWTest && !isCustomAuth)
            {
                // If the dedicated test fails to start, failure is reported and the test stopped
                // unless Stop already ran; the ArgumentException path inside StartBWTest has
                // already stopped, so it sends no failure callback.
                bool start = StartBWTest(args);
                if (!start)
                {
                    if (!_isClosing)
                    {
                        FireOnBwFailure(new TestBandwidthEventArgs());
                        Stop();
                    }
                    return;
                }
            }
            else
                _host.StartBroadcast(args);

            _progress.Stage = _testStage = TestStage.Streaming;

            // if plugin has a timeout (max rtmp response time) greater than the test timeout, 
            // then adapt to the plugin timeout
            if (!useNewBWTest || isCustomAuth)
            {
                // Example: with build-up 15 and a response time of 20, the sampling length grows
                // by 5 and build-up becomes 20.
                if (_buildUpTime < args.MaxRtmpResponseTime)
                {
                    _endSec += args.MaxRtmpResponseTime - _buildUpTime;
                    _buildUpTime = args.MaxRtmpResponseTime;
                }
            }
            
            // From here on the connect timer drives the rest of the run.
            StartConnectTimer();
        }

        /// <summary>
        /// Legacy reply handler. Each flag is sticky: once a matching reply is seen it stays true
        /// until BeginTest resets it. The patterns are matched anywhere in the reply text, ignoring
        /// case.
        /// </summary>
        private void OnRtmpCmdRecv(string id, string channel, string cmd)
        {
            Utils.WriteToDebugView(string.Format("[BwTester]OnRtmpCmdRecv {0} - {2}: {1}", id, cmd, channel), "devdebug");
            _connectionRejected = (_connectionRejected || (Regex.IsMatch(cmd, BroadcastConnectFailedPattern, RegexOptions.IgnoreCase)));
            _connectSuccess = this._connectSuccess 
                || (Regex.IsMatch(cmd, NetConnectionConnectSuccess, RegexOptions.IgnoreCase));
            _connectAuthSuccess = (this._connectAuthSuccess || (Regex.IsMatch(cmd, NetStreamPublishStart, RegexOptions.IgnoreCase)));
            _connectAuthRejected = (this._connectAuthRejected || (Regex.IsMatch(cmd, NetStreamPublishRejectedPattern, RegexOptions.IgnoreCase)));
            Channel tempChannel = _channel;
            // With custom auth every reply is also passed to the auth object together with the
            // channel.
            if (isCustomAuth)
            {
                _oauth.CustomAuth(cmd, id, tempChannel);
            }
        }

        /// <summary>
        /// Only the two unsupported-codec events are handled and any other id is ignored. Failure
        /// is reported and the test stopped before the message is logged; because Stop's Dispose
        /// closes the log, the message goes through a newly opened writer.
        /// </summary>
        private void OnEvent(string eventId, string channelName, string none)
        {
            if (eventId == "streaming:unsupported_video_codec")
            {
                var channel = _channel;
                // A video codec matching libh264aver gets the message that names the capture
                // encoder.
                var useLogiD = channel != null && Regex.IsMatch(channel.VCodec, @"libh264aver", RegexOptions.IgnoreCase);
                FireOnBwFailure(new TestBandwidthEventArgs());
                Stop();
                if (useLogiD)
                {
                    UpdateMessage(string.Format(Localizer.GetLocalizedText("msgStreamingUnsupportedVideoCodec1", "Your {0} stream was terminated. Ensure that the {1} is available and/or the capture filter is not added in any of your scenes.")
                        , channelName
                        , "AVerMedia H.264 Encoder"
                    ));
                }
                else
                {
                    UpdateMessage(string.Format(Localizer.GetLocalizedText("msgStreamingUnsupportedVideoCodec", "Your {0} stream was terminated due to unsupported video codec")
                        , channelName
                    ));
                }
            }
            else if (eventId == "streaming:unsupported_audio_codec")
            {
                FireOnBwFailure(new TestBandwidthEventArgs());
                Stop();
                UpdateMessage(string.Format(Localizer.GetLocalizedText("msgStreamingUnsupportedAudioCodec", "Your {0} stream was terminated due to unsupported audio codec")
                    , channelName
                ));
            }
        }

        private void OnBandwidthUsage(string id, string channel, string usage)
        {
            Utils.WriteToDebugView(string.Format("[BwTester]OnBandwidthUsage {0} - {2}: {1}", id, usage, channel));
            // The sample is timestamped on arrival, before any marshalling, so its time reflects
            // when the host reported it.
            ExtractKBPS(id, usage, DateTime.Now.TimeOfDay);
        }

        /// <summary>
        /// Legacy sampler. Nothing is stored until build-up ends and sets _startMeasuring. The
        /// first sample after that is discarded but its time is kept, so it opens the first timing
        /// window. The rate is the second space-separated token of the second comma-separated
        /// field: "a, b 2048" yields 2048. A failed parse adds 0; a shorter string throws and is
        /// skipped, but its time is still recorded.
        /// </summary>
        private void ExtractKBPS(string id, string usage, TimeSpan sendTime)
        {
            if (_form.InvokeRequired)
            {
                _form.BeginInvoke(new Action<string, string, TimeSpan>(ExtractKBPS), id, usage, sendTime);
                return;
            }
            if (!_startMeasuring) return;
            // Shared with the sampling tick, which reads and clears the running lists.
            lock (_computeKbpsLock)
            {
                if (ignoreFirstBytes)
                {
                    ignoreFirstBytes = false;
                }
                else
                {
                    try
                    {
                        Int32 value;
                        var success = Int32.TryParse(
                            usage.Split(new[] { ',' })[1]
                            .Trim()
                            .Split(new[] { ' ' })[1]
                            , out value);
                        _bps.Add(value);
                        _bpsRunning.Add(value);
                    }
                    catch
                    {
                    }
                }
                _bpsTime.Add(sendTime);
                _bpsTimeRunning.Add(sendTime);
            }
        }

        /// <summary>
        /// Each tick first samples host stats on the dedicated path. The tick counts build-up until
        /// _buildUpTime is passed, checking connection and auth at the end of build-up, and after
        /// that takes a reading every two seconds until _endSec, when it computes the final average
        /// and reports the result.
        /// </summary>
        private void _connectTimer_Elapsed(object sender, EventArgs eventArgs)
        {
            if (_form.InvokeRequired)
            {
                _form.BeginInvoke(new Action<object, EventArgs>(_connectTimer_Elapsed), sender, eventArgs);
                return;
            }
            if (useNewBWTest && !isCustomAuth) ExtractKBPS2(DateTime.Now.TimeOfDay);
            _connectTimerCounter++;
            if (_initCount <= _buildUpTime || _connectionRejected || _connectAuthRejected)
            {
                _initCount++;
                _progress.ElapseCount = _initCount;
                // Example: tick 3 of 15 shows 20%; the value is capped at 100 while build-up runs
                // past its planned length.
                var pct = (int)Math.Min((_initCount * 1M / _buildUpTime * 100), 100);

                var status = Localizer.GetLocalizedText("BwTester_Init2", "Initializing transmission to server...")
                    + string.Format(" ({0:0}%)", pct);

                UpdateMessage(_progress.Status = status);

                _progress.StageText = (_isAutoIngest ? string.Format(Localizer.GetLocalizedText("BwTester_Autosel1"), _ingestServerName) + Environment.NewLine : "")
                    + Localizer.GetLocalizedText("BwTester_Autosel2");
                FireOnBwProgressChanged(_progress);
                // Entered when build-up ends or a rejection arrives. With _buildUpTime 15 and no
                // rejection, this branch runs on the ticks that bring _initCount to 15 and 16,
                // resetting the sampling state both times, and sampling begins on the following
                // tick unless _buildUpTime grows meanwhile.
                if (_initCount >= _buildUpTime || _connectionRejected || _connectAuthRejected)
                {
                    // Only the legacy path checks RTMP replies here; the dedicated path stops
                    // itself on rejection in OnRtmpCmdRecv2.
                    if (!useNewBWTest || isCustomAuth)
                    {
                        if (!_connectSuccess)
                        {
                            UpdateMessage(_progress.Status = status = _connectionRejected 
                                ? Localizer.GetLocalizedText("BwTester_InitFailed3", "Connection rejected by server.")
                                : Localizer.GetLocalizedText("BwTester_InitFailed1", "Unable to connect to server.")
                            );
                            FireOnBwFailure(new TestBandwidthEventArgs());
                            Stop();
                            return;
                        }

                        // Connected but without a publish start, or with a publish rejection,
                        // counts as an auth failure.
                        if (!_connectAuthSuccess || _connectAuthRejected)
                        {
                            UpdateMessage(Localizer.GetLocalizedText("BwTester_InitFailed2", "Server authentication failed."));
                            FireOnBwFailure(new TestBandwidthEventArgs());
                            Stop();
                            return;
                        }
                    }

                    // Sampling starts from empty running lists and zeroed dip counters; lowestBps
                    // starts at int.MaxValue so the first reading replaces it.
                    lock (_computeKbpsLock)
                    {
                        _elapsedSec = 0;
                        _kbpsList.Clear();
                        _bpsRunning.Clear();
                        _bpsTimeRunning.Clear();
                        dipCount = 0;
                        yellowDip = 0;
                        redDip = 0;
                        lowestBps = int.MaxValue;
                        // for new test, start after first bw stat received
                        if (!useNewBWTest || isCustomAuth) _startMeasuring = true;
                    }
                    // Drop counters start at 0; GetStreamDropsDelta later subtracts these values
                    // from the host's counts.
                    _notdropped = _dropped = 0;
                    Utils.WriteToDebugView("start bwtest measure...");

                    _progress.ElapseCount = _elapsedSec;
                    _progress.ElapseMax = _endSec;
                    _progress.Stage = _testStage = TestStage.BeginSampling;
                    _progress.Status = "";

                    _progress.Speed = 0;
                    // The gauge maximum is 10% over target, rounded up: 3000 gives 3300.
                    _progress.MaxSpeed = (int)Math.Ceiling(_targetDataRate * 1.1M);

                    if (useNewBWTest && !isCustomAuth) ExtractKBPS2(DateTime.Now.TimeOfDay);
                }
            }
            else
            {
                // ElapseCount gets the value from before the increment. Readings are taken only on
                // even seconds and on the final second: with _endSec 10 they fall at 2, 4, 6, 8
                // and 10, and with 11 the last one is at 11.
                _progress.Stage = _testStage = TestStage.Sampling;
                _progress.ElapseCount = _elapsedSec++;
                if (_elapsedSec < _endSec && _elapsedSec % 2 != 0)
                {
                    return;
                }
                Int32 avg = 0;
                // The log line shows 2000 ms when no timing window can be measured.
                double diff = 2000;
                lock (_computeKbpsLock)
                {
                    // Dedicated path: the host already averages, so the reading is the last stored
                    // bytes-per-second value converted to kbps, 375000 B/s giving 3000; with no
                    // sample LastOrDefault gives 0.
                    if (useNewBWTest && !isCustomAuth)
                    {
                        diff = Math.Round(GetTimeDiff(_bpsTimeRunning)*1000, 0);
                        var bpsLast = _bpsRunning.LastOrDefault();
                        var bpsCount = _bpsRunning.Count;
                        avg = (int)Math.Round(bpsLast / 1000F * 8);
                        Utils.WriteToDebugView(String.Format("bpsLast: {0}, timeDiff: {1}, timeCount: {2}",bpsLast, diff, _bpsTimeRunning.Count));
                        _bpsRunning.Clear();
                        // keep latest timespan
                        var lastTimeSpan = _bpsTimeRunning.LastOrDefault();
                        _bpsTimeRunning.Clear();
                        _bpsTimeRunning.Add(lastTimeSpan);
                        
                    }
                    else
                    {
                        // Legacy path: the window's byte rates are summed, turned into kbits and
                        // divided by the sample count with integer division, so 250000 and 260000
                        // give 4080 / 2 = 2040 kbps. An empty window gives 0 kbps and its times
                        // are dropped.
                        var bpsSum = _bpsRunning.Sum();
                        var bpsCount = _bpsRunning.Count;
                        _bpsRunning.Clear();
                        if (bpsCount > 0)
                        {
                            diff = Math.Round(GetTimeDiff(_bpsTimeRunning) * 1000, 0);
                            Utils.WriteToDebugView(string.Format("bpsSum: {0}, bpsCount: {1}, timeDiff: {2}, timeCount: {3}", bpsSum, bpsCount, diff, _bpsTimeRunning.Count));
                            // keep latest timespan
                            var lastTimeSpan = _bpsTimeRunning.LastOrDefault();
                            _bpsTimeRunning.Clear();
                            _bpsTimeRunning.Add(lastTimeSpan);

                            avg = (int)Math.Round(bpsSum / 1000F * 8) / bpsCount;
                        }
                        else {
                            _bpsTimeRunning.Clear();
                        }
                    }
                }
                // Tracks the lowest reading and counts dips: below minGreen is a yellow dip, below
                // minYellow is also a red dip, and dipCount and yellowDip always rise together.
                if (lowestBps > avg) lowestBps = avg;
                if (avg < minGreen)
                {
                    yellowDip++;
                    if (avg < minYellow) redDip++;
                    dipCount++;
                }
                _kbpsList.Add(avg);

                _progress.StageText = (_isAutoIngest ? string.Format(Localizer.GetLocalizedText("BwTester_Autosel1"), _ingestServerName) + Environment.NewLine : "") 
                    + string.Format("{0} {1} kbps", Localizer.GetLocalizedText("BwTester_Autosel2"), avg);
                _progress.Speed = avg;
                _progress.Dropped = _dropped;
                _progress.NotDropped = _notdropped;
                _progress.BestLocationName = _ingestServerName;
                _progress.BestLocationUrl = _ingestServerUrl;
                _progress.Status = string.Format("{0} kbps ({1}/{2})", avg, _elapsedSec, _endSec);

                // The dedicated path logs a different message for the first reading; later ones
                // also show the window length in seconds.
                if (useNewBWTest && !isCustomAuth)
                {
                    var count = _readings.Count;
                    if (count == 0) UpdateMessage(string.Format(Localizer.GetLocalizedText("BwTester_Sending2"), avg));
                    else UpdateMessage(string.Format(Localizer.GetLocalizedText("BwTester_Sending3"), avg, diff / 1000));
                }
                else
                {
                    UpdateMessage(string.Format(Localizer.GetLocalizedText("BwTester_Sending", "Average data rate during {1:0} ms: {0} kbps...")
                        , avg, diff));
                }
                // Every reading is kept and returned as Readings in the result.
                _readings.Add(avg);

                // The final second stops the timer, fetches drop counts, computes the overall
                // average and judges it.
                if (_elapsedSec >= _endSec)
                {
                    StopConnectTimer();
                    _progress.Stage = _testStage = TestStage.EndSampling;
                    FireOnBwProgressChanged(_progress);
                    GetStreamDropsDelta();
                    _progress.StageText = Localizer.GetLocalizedText("BwTester_Done", "Done.");
                    UpdateMessage(_progress.StageText);
                    // The dedicated path reports its last reading; the legacy path reports the
                    // rounded mean of all readings, so 2000, 2100 and 2300 give 2133. The list
                    // holds at least the reading just added.
                    if (useNewBWTest && !isCustomAuth)
                    {
                        avg = _kbpsList.LastOrDefault();
                    }
                    else
                    {
                        var sumKbps = _kbpsList.Sum();
                        var total = _kbpsList.Count;
                        avg = (int)Math.Round(sumKbps * 1F / total);
                    }
                    UpdateMessage(string.Format(Localizer.GetLocalizedText("BwTester_AvgBitrate"), avg));
                    if (_showDropInfo) ShowStreamDropsDelta();
                    CheckResult(avg);
                    // Stop runs after CheckResult, so the success callback fires synchronously
                    // while the stage is still EndSampling and before the host stream is stopped.
                    Stop();
                }
                else
                {
                    FireOnBwProgressChanged(_progress);
                }
            }

        }

        private void FireOnBwProgressChanged(TestBandwidthProgressEventArgs e)
        {
            // Unlike the outcome callbacks this does not marshal; the same progress object is
            // passed every time and keeps changing after the call.
            if (DialogOptions.devDebug) Utils.WriteToDebugView(string.Format("{1}.FireOnBwProgressChanged: {0}", e, _className), "devdebug");
            if (_testBwProgressChanged != null) _testBwProgressChanged(this, e);
        }

        /// <summary>
        /// Subtracts the counts stored when sampling began from the host's current drop totals.
        /// With both counters zeroed at sampling start, host totals of 12 dropped and 900 not
        /// dropped give 12 and 900.
        /// </summary>
        private void GetStreamDropsDelta()
        {
            if (_form.InvokeRequired)
            {
                _form.BeginInvoke(new MethodInvoker(GetStreamDropsDelta));
                return;
            }
            Int32 drop;
            Int32 notdrop;
            _host.GetStreamDropInfo(_channel.Name, out drop, out notdrop);
            _dropped = drop - _dropped;
            _notdropped = notdrop - _notdropped;
        }

        /// <summary>
        /// Logs the dropped-frame count from GetStreamDropsDelta.
        /// </summary>
        private void ShowStreamDropsDelta()
        {
            UpdateMessage(
                        string.Format(Localizer.GetLocalizedText("BwTester_DroppedFramesStat", "Dropped frames: {0}"), _dropped)
                    );
        }

        /// <summary>
        /// Seconds between the first and last time in the list, or 0 with fewer than two entries.
        /// The tick keeps the previous window's last time, so each window is measured from that
        /// time to its own last sample.
        /// </summary>
        private static double GetTimeDiff(ICollection<TimeSpan> timeSpans)
        {
            double diff = 0;
            if (timeSpans.Count > 1)
            {
                var last = timeSpans.Last();
                var first = timeSpans.First();
                diff = (last - first).TotalSeconds;
            }
            return diff;
        }

        /// <summary>
        /// Set from RTMP replies or preset for FTL, reset by BeginTest; the legacy build-up check
        /// and ExtractKBPS2 read them.
        /// </summary>
        private bool _connectSuccess;
        private bool _connectAuthSuccess;
        private bool _connectAuthRejected;

        /// <summary>
        /// Matched case-insensitively against reply text in both RTMP reply handlers.
        /// </summary>
        internal const string BroadcastConnectFailedPattern = @"NetConnection.Connect.(Rejected|Failed)";
        internal const string NetConnectionConnectSuccess = @"NetConnection.Connect.Success";
        internal const string NetStreamPublishStart = @"NetStream.Publish.Start";
        internal const string NetStreamPublishRejectedPattern = @"NetStream.Publish.(Rejected|Denied|BadName)";


        private int _elapsedSec;
        private int _initCount;
        /// <summary>
        /// _bps and _bpsTime keep every sample of the run, while the running lists hold only the
        /// current reading window and are cleared at each reading.
        /// </summary>
        private List<Int32> _bps = new List<Int32>();
        private List<TimeSpan> _bpsTime = new List<TimeSpan>();
        private List<Int32> _bpsRunning = new List<Int32>();
        private List<TimeSpan> _bpsTimeRunning = new List<TimeSpan>();
        /// <summary>
        /// Starts true once per instance; BeginTest does not reset it.
        /// </summary>
        private Boolean ignoreFirstBytes = true;
        private Boolean _startMeasuring;
        private int _dropped;
        private int _notdropped;
        /// <summary>
        /// Per-reading kbps values reported to the caller; cleared by BeginTest.
        /// </summary>
        private List<Int32> _readings = new List<Int32>();
        /// <summary>
        /// Sampling length in seconds from StaticClass.BwTestRunSecs; BeginTest can extend it on
        /// the legacy path.
        /// </summary>
        private int _endSec = StaticClass.BwTestRunSecs;
        private TestStage _testStage = TestStage.Idle;

        private System.Action<BandwidthTester, TestBandwidthProgressEventArgs> _testBwProgressChanged;

        private readonly Object _computeKbpsLock = new Object();

        /// <summary>
        /// Dip counters for the judgement: dipCount and yellowDip count readings under minGreen,
        /// redDip those under minYellow.
        /// </summary>
        private Int32 dipCount;
        private int yellowDip;
        private int redDip;
        /// <summary>
        /// Lowest reading of the run, starting at int.MaxValue.
        /// </summary>
        private int lowestBps;
        private int minGreen;
        private int minYellow;
        private bool isDetailsShown;
        private Size defaultSize;

        /// <summary>
        /// Turns dip counts into a light. No dips gives green; dips with fewer than two red ones
        /// give yellow; two or more red dips without dropped frames also give yellow; anything else
        /// gives red.
        /// </summary>
        private void CheckResult(int avgKbps)
        {
            if (redDip < 2 && yellowDip > 0) dipCount = 1;
            else if (dipCount > 1 && _dropped == 0) dipCount = 1;
            // Scales the original total bitrate by achieved/target, floors it to a multiple of 50
            // with a minimum of 50, then removes the audio part. Example: avg 2400, target 3000,
            // video 2500 and audio 128 give 0.8 × 2628 = 2102.4, floored to 2100, minus 128 =
            // 1972.
            var suggestedBitrate = (Int32)Math.Max(Math.Floor((float)avgKbps / (float)_targetDataRate * (OriginalVideoBitrate + OriginalAudioBitrate) / 50F) * 50, 50) - OriginalAudioBitrate;
            Light light;
            switch (dipCount)
            {
                case 0:
                    light = Light.Green;
                    UpdateMessage(Localizer.GetLocalizedText("BwTester_Green"));
                    break;
                case 1:
                    light = Light.Yellow;
                    UpdateMessage(Localizer.GetLocalizedText("BwTester_Yellow"));
                    break;
                default:
                    light = Light.Red;
                    UpdateMessage(Localizer.GetLocalizedText("BwTester_Red"));
                    break;
            }
            UpdateMessage(Localizer.GetLocalizedText("BwTester_ResultLegend"));
            // The readings list is handed over as is, and BeginTest clears the same list when a
            // new run starts.
            var e = new TestBandwidthEventArgs
            {
                AverageDataRate = avgKbps,
                SuggestedMaxRate = suggestedBitrate,
                Dropped = _dropped,
                NotDropped = _notdropped,
                DipCount = dipCount,
                Readings = _readings,
                Light = light,
                BestLocationName = _ingestServerName,
                BestLocationUrl = _ingestServerUrl,
                LogFile = _bwTestLogFile
            };
            FireOnBwSuccess(e);
        }

        // Public methods
        //
        public void Start()
        {
            _progress = new TestBandwidthProgressEventArgs();
            _host.CallFunction2("HideStage");
            InitTest();
        }

        /// <summary>
        /// Can be called from any thread and waits for the UI thread through Invoke. A call made
        /// while a stop is in progress returns at once. It stops both timers, detaches host
        /// callbacks, ends the dedicated test or the broadcast, logs Aborted if sampling did not
        /// reach _endSec, disposes and asks the host to show its stage again.
        /// </summary>
        public void Stop()
        {
            if (_form.InvokeRequired)
            {
                _form.Invoke(new System.Action(Stop));
                return;
            }
            if (_testStage == TestStage.EndStreaming) return;
            _isClosing = true;

            _progress.Stage = _testStage = TestStage.EndStreaming;
            StopGetRtmpAsyncTimer();
            StopConnectTimer();
            _host.TestBwOnBandwidthUsage = null;
            _host.TestBwOnRtmpCmdRecv = null;
            _host.TestBwOnEvent = null;
            if (useNewBWTest && !isCustomAuth) _host.StopBWTest();
            else _host.StopBroadcast(_channel.Name);
            // A completed run leaves _elapsedSec at _endSec, so only cut-short runs log Aborted.
            if (_elapsedSec < _endSec)
            {
                var status = Localizer.GetLocalizedText("BwTester_Aborted", "Aborted.");
                UpdateMessage(_progress.Status = status);
            }
            _testStage = TestStage.Stopped;
            Dispose();
            _host.CallFunction2("ShowStage");
        }

        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        public static float GetBufSizeMultiplier(float defaultMultiplier)
        {
            return defaultMultiplier;
        }

        /// <summary>
        /// Cleanup called by Stop: timers stopped, callbacks dropped so no result reaches the
        /// dialog afterwards, and the log flushed and closed. The host callbacks are detached by
        /// Stop itself.
        /// </summary>
        private void Dispose()
        {
            StopGetRtmpAsyncTimer();
            StopConnectTimer();
            _testBwSuccess = null;
            _testBwFailure = null;
            _testBwProgressChanged = null;
            if (logwriter != null)
            {
                logwriter.Flush();
                logwriter.Close();
                logwriter = null;
            }
        }



        /// <summary>
        /// Asked of the host on every read rather than cached; together with isCustomAuth it
        /// selects the dedicated test or the legacy broadcast path.
        /// </summary>
        bool useNewBWTest
        {
            get { return _host.UseNewBWTest(); }
        }

        /// <summary>
        /// Starts the host's dedicated test with OnRtmpCmdRecv2 as the reply handler. An
        /// ArgumentException stops the test and logs a termination message, and any other exception
        /// only returns false.
        /// </summary>
        private bool StartBWTest(StartStreamArgs ssa)
        {
            try
            {
                _host.StartBWTest(ssa, OnRtmpCmdRecv2);
            }
            catch (ArgumentException)
            {
                Stop();
                UpdateMessage(string.Format(Localizer.GetLocalizedText("msgBwtestTerminated"), ssa.Channel.DisplayName));

                return false;
            }
            catch (Exception ex)
            {
                // Only this exact message gets an error dialog.
                if (!String.IsNullOrEmpty(ex.Message) && ex.Message.Equals("RtmpUrl is empty"))
                    Utils.ShowException(ex,
                        "RtmpUrl is empty.",
                        "You can't stream to this channel",
                        "Try again or contact the plugin developer.",
                        true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Dedicated-path sampler, run on every connect tick. Until both connect flags are set it
        /// only extends build-up. After that it reads the host's stats and stores the average send
        /// rate with the tick time.
        /// </summary>
        private void ExtractKBPS2(TimeSpan sendTime)
        {
            if (!_connectAuthSuccess || !_connectSuccess)
            {
                // rtmp auth fail penalty isn't for a fixed interval,
                // so keep extending the build-up time up to the maximum
                if (_buildUpTime < StaticClass.NewBwTestBuildupSecMax) _buildUpTime++;
            }
            else
            {
                long lastSendBps = 0;
                long lastRecvBps=0;
                long avgSendBps = 0;
                long avgRecvBps=0;
                
                try
                {
                    // A COM failure leaves all four values at 0, which then count as a zero
                    // sample.
                    _host.GetBWStats(out lastRecvBps, out lastSendBps, out avgRecvBps, out avgSendBps);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
                
                Utils.WriteToDebugView(string.Format("[BwTester2]GetStats LastSendBytesPerSec={0} :: AvgSendBytesPerSec={1}", lastSendBps, avgSendBps));
                lock (_computeKbpsLock)
                {
                    // Average send bytes per second, cast to int.
                    var bps = (int)avgSendBps;
                    // While stats read 0, build-up grows by a second each tick up to
                    // NewBwTestBuildupSecMax. The first nonzero value, or any value once the
                    // maximum is reached, only clears the flag and is not stored.
                    if (ignoreFirstBytes)
                    {
                        if (bps == 0 && _buildUpTime < StaticClass.NewBwTestBuildupSecMax) _buildUpTime++;
                        else ignoreFirstBytes = false;
                    }
                    else
                    {
                        try
                        {
                            this._bps.Add(bps);
                            this._bpsRunning.Add(bps);
                        }
                        catch
                        {
                        }
                    }
                    _bpsTime.Add(sendTime);
                    _bpsTimeRunning.Add(sendTime);
                }
            }
        }

        /// <summary>
        /// Reply handler for the dedicated path; it takes only the reply text.
        /// </summary>
        private void OnRtmpCmdRecv2(string cmd)
        {
            Utils.WriteToDebugView(string.Format("[BwTester2]OnRtmpCmdRecv {0} ", cmd), "devdebug");
            _connectionRejected = (_connectionRejected || (Regex.IsMatch(cmd, BroadcastConnectFailedPattern, RegexOptions.IgnoreCase)));
            _connectSuccess = this._connectSuccess
                || (Regex.IsMatch(cmd, NetConnectionConnectSuccess, RegexOptions.IgnoreCase));
            // On this path auth success is taken to be the same as connect success.
            _connectAuthSuccess = _connectSuccess;
            // A rejection stops the test at once, and Stop marshals to the UI thread with Invoke.
            if (_connectionRejected)
            {
                Stop();
            }
        }

    }
}
