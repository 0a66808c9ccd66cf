namespace QuameLix.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using QuameLix.CommonUtils;
    using QuameLix.CommonUtils.App;
    using QuameLix.CommonUtils.Exception;
    using Xunit;
    using Process = System.Diagnostics.Process;

    /// <summary>
    /// The game-source helper (QuameLix.exe) and its crash handler.
    /// </summary>
    public class QuameLixHelperTests
    {
        private static readonly string BinDir = Path.GetDirectoryName(typeof(Form1).Assembly.Location);

        /// <summary>
        /// Runs Main on a thread of its own: a thread that ends gives up the single-instance mutex.
        /// </summary>
        private static void RunMain(params string[] args)
        {
            // Main is private, so it is reached by reflection.
            MethodInfo main = typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            Exception error = null;
            // Mono's WinForms posts (WindowsFormsSynchronizationContext) all go to the thread that made its first
            // control: made here, that is the test thread, which the other tests pump, not Main's that ends.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(WindowsFormsSynchronizationContext).TypeHandle);
            var thread = new Thread(() =>
            {
                try { main.Invoke(null, new object[] { args }); }
                catch (Exception ex) { error = ex; }
            });
            // STA, as a WinForms UI thread needs.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            Assert.Null(error);
        }

        private static Process StartHelper(string args)
        {
            // A separate process under mono, so the helper sees the test as a real parent; run
            // from BinDir so relative files resolve.
            var psi = new ProcessStartInfo("mono", "QuameLix.exe " + args)
            {
                WorkingDirectory = BinDir,
                UseShellExecute = false,
            };
            // Lets Mono match Windows-style paths regardless of case and backslashes.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(psi);
        }

        [Fact]
        public void Arguments_ReachSettingsAndForm1()
        {
            // Main writes these statics, so they are saved and restored for the other tests.
            string clientName = CustomConfig.ClientName;
            string debugLevel = ControlLibrary.CefControl.DebugLevel;
            try
            {
                // This process is never its own parent, so Main parses everything and then stops.
                RunMain("PID:" + Process.GetCurrentProcess().Id, "GUID:0f1e", "MCV:4.5.1", "FDR:GameSource", "GSN:gs.dll",
                    @"GSR:C:\cfg\games", "gsinjectsleeptime:1500", "writetodebugview:exception|startstream");

                Assert.Equal("GameSource", Form1.GSBaseFolderName);
                Assert.Equal("gs.dll", Form1.GSDllName);
                Assert.Equal(@"C:\cfg\games", Form1.GSRootFolder);
                Assert.Equal("4.5.1", VersionUtil.ClientVersion);
                Assert.Equal(1500, StaticClass.GsInjectSleepTime);
                Assert.Equal("exception|startstream", ControlLibrary.CefControl.DebugLevel);
            }
            finally
            {
                // null clears the startup arguments.
                CustomConfig.LoadStartupDic(null);
                CustomConfig.ClientName = clientName;
                ControlLibrary.CefControl.DebugLevel = debugLevel;
            }
        }

        [Fact]
        public void Settings_FileWinsOverArgumentsAndBadValuesGiveTheDefault()
        {
            string file = Path.GetTempFileName();
            string clientName = CustomConfig.ClientName;
            try
            {
                // A top-level value plus a section named after the client; the section is meant to
                // win.
                File.WriteAllText(file, "<settings><GSINJECTSLEEPTIME>250</GSINJECTSLEEPTIME><APPSTOREPATH>shared</APPSTOREPATH>"
                    + "<broadcaster><APPSTOREPATH>client</APPSTOREPATH></broadcaster></settings>");
                CustomConfig.ClientName = "broadcaster";
                CustomConfig.LoadCustomSettings(file);
                CustomConfig.LoadStartupDic(new Dictionary<string, string>
                {
                    { "gsinjectsleeptime", "999" }, { "APPSTOREAUTOINJECTMAXTRYCOUNT", "many" }, { "pvdebug", "" }, { "dx12", "no" },
                });

                // The file's 250 beats the argument's 999.
                Assert.Equal(250, StaticClass.CheckConfig("GSINJECTSLEEPTIME", "gsinjectsleeptime", 3000));
                // The "broadcaster" section beats the top-level value.
                Assert.Equal("client", StaticClass.CheckConfig("APPSTOREPATH", "appstorepath", "x"));
                // "many" does not parse as unsigned, so the result is 7, the last argument.
                Assert.Equal(7U, StaticClass.CheckConfig("", "appstoreautoinjectmaxtrycount", 0U, 7U));
                Assert.Equal(5, StaticClass.CheckConfig("MISSING", "missing", 5));
                // An empty value reads as true.
                Assert.True(StaticClass.CheckConfig("", "pvdebug", false));
                // The name matches "dx12" regardless of case, and "no" reads as false.
                Assert.False(StaticClass.CheckConfig("", "DX12", true));
            }
            finally
            {
                CustomConfig.LoadCustomSettings(null);
                CustomConfig.LoadStartupDic(null);
                CustomConfig.ClientName = clientName;
                File.Delete(file);
            }
        }

        [Fact]
        public void SecondInstance_ExitsAtOnce()
        {
            string before = Form1.GSDllName;
            // Created owned, as a running first instance would hold it.
            var firstInstance = new Mutex(true, "E3DD902B-9081-46d6-8F59-22BB54D5AC2B");
            try
            {
                Stopwatch watch = Stopwatch.StartNew();
                RunMain("PID:" + Process.GetCurrentProcess().Id, "GSN:second.dll");

                // Main returned before parsing, so GSDllName is unchanged.
                Assert.Equal(before, Form1.GSDllName);
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(2));
            }
            finally
            {
                // Released on this thread, which owns the mutex.
                firstInstance.ReleaseMutex();
                firstInstance.Dispose();
            }
        }

        [Fact]
        public void WrongParent_IsRefusedAndTheRealParentRunsIt()
        {
            int self = Process.GetCurrentProcess().Id;
            // PID 1 names a process other than the test, so the helper must refuse it.
            using (Process wrong = StartHelper("PID:1 GUID:wrong"))
            {
                Assert.True(wrong.WaitForExit(20000), "a helper started with another parent's PID kept running");
                // The refusal is a normal exit with code 0.
                Assert.Equal(0, wrong.ExitCode);
            }

            using (Process real = StartHelper("PID:" + self + " GUID:real"))
            {
                try
                {
                    // Still running after 4 s counts as accepted; it is then killed.
                    Assert.False(real.WaitForExit(4000), "a helper started by the parent it names exited");
                }
                finally
                {
                    if (!real.HasExited)
                        real.Kill();
                    real.WaitForExit(5000);
                }
            }
        }

        [Fact]
        public void CrashHandler_WritesTheUnhandledExceptionToItsLogFile()
        {
            // A domain of its own gives the handler a log file in bin/ and takes its handlers away after.
            AppDomain domain = AppDomain.CreateDomain("CrashHandlerTest", null, new AppDomainSetup { ApplicationBase = BinDir + Path.DirectorySeparatorChar });
            string logFile = null;
            try
            {
                // Created inside the domain and used through a proxy, since it is a
                // MarshalByRefObject.
                var runner = (CrashRunner)domain.CreateInstanceAndUnwrap(typeof(CrashRunner).Assembly.FullName, typeof(CrashRunner).FullName);
                logFile = runner.Crash("crash handler test");

                Assert.Equal(Path.Combine(BinDir, "CrashHandlerTest.UnhandledExceptionLog.txt"), logFile);
                string log = File.ReadAllText(logFile);
                Assert.Contains("Exception Type:        System.InvalidOperationException", log);
                Assert.Contains("Exception Message:     crash handler test", log);
            }
            finally
            {
                AppDomain.Unload(domain);
                if (logFile != null)
                    File.Delete(logFile);
            }
        }

        public class CrashRunner : MarshalByRefObject
        {
            /// <summary>
            /// Registers the crash handler, lets a UI-thread exception reach it, closes the dialog it
            /// shows and returns its log file.
            /// </summary>
            public string Crash(string message)
            {
                UnhandledException handler = UnhandledException.Instance;
                // Removes an older log, so the read sees only this crash.
                File.Delete(handler.LogFileName);
                handler.AppName = "QuameLix Broadcaster";
                handler.AddHandler();

                // Each tick closes the exception dialog, so OnThreadException returns without a
                // person.
                using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
                {
                    timer.Tick += (s, e) =>
                    {
                        // Copied first, because closing a form changes OpenForms.
                        foreach (Form dialog in Application.OpenForms.OfType<ExceptionDialog>().ToList())
                            dialog.Close();
                    };
                    timer.Start();
                    Application.OnThreadException(new InvalidOperationException(message));
                }
                return handler.LogFileName;
            }
        }
    }
}
