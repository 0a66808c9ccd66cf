using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BroadcasterHost;
using QuameLix.ControlLibrary;
using WebStandIn;
using Xunit;
using VimeoState = WebStandIn.Services.Vimeo.VimeoState;
using VimeoLiveEvent = WebStandIn.Services.Vimeo.VimeoLiveEvent;

namespace QuameLix.Tests
{
    /// <summary>
    /// Vimeo's jobs as the broadcaster stand-in runs them, against the web stand-in (its Vimeo handlers)
    /// reached through the proxy setting; the system browser is the web stand-in's xdg-open.
    /// </summary>
    public class VimeoTests : IDisposable
    {
        private const string OwnTeam = "1001", ClubWithoutLive = "3003";
        private readonly StandIn standIn = new StandIn();
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "vimeo-tests-" + Guid.NewGuid().ToString("N"));
        private readonly IWebProxy oldProxy = WebRequest.DefaultWebProxy;
        private readonly string oldPath = Environment.GetEnvironmentVariable("PATH");
        private readonly StandInHost host;
        private readonly HostActions actions;
        private readonly PluginInfo plugin;
        /// <summary>
        /// This is a WinForms timer, so it ticks only while a message loop runs on this thread,
        /// which happens during the plug-in's modal dialogs.
        /// </summary>
        private readonly System.Windows.Forms.Timer messageBoxes;
        private readonly List<string> messages = new List<string>();
        // The answer to a question (Yes/No) box; others take their default button.
        private DialogResult answer = DialogResult.Yes;
        private static readonly string binDir = Path.GetDirectoryName(typeof(global::Vimeo.Props).Assembly.Location);

        public VimeoTests()
        {
            standIn.Start(0);
            WebRequest.DefaultWebProxy = new WebProxy(standIn.ProxyUrl);
            string browser = Path.GetFullPath(Path.Combine(binDir, "..", "stubs", "WebStandIn", "browser"));
            Environment.SetEnvironmentVariable("PATH", browser + Path.PathSeparator + oldPath);
            Environment.SetEnvironmentVariable("http_proxy", standIn.ProxyUrl);
            Environment.SetEnvironmentVariable("https_proxy", standIn.ProxyUrl);

            host = new StandInHost(dataDir) { Interactive = false, Output = TextWriter.Null };
            // The plug-in's message boxes are answered here, a question with `answer`: no host answers them.
            host.StartAnsweringMessageBoxes();
            host.StopAnsweringMessageBoxes();
            messageBoxes = new System.Windows.Forms.Timer { Interval = 100 };
            messageBoxes.Tick += (s, e) =>
            {
                // ToList is used because clicking a button closes the box and changes
                // Application.OpenForms, which would break a live enumeration.
                foreach (var box in Application.OpenForms.OfType<frmMessageBox>().Where(f => f.Visible && f.Modal).ToList())
                {
                    // The label text is kept so tests can check what each box said.
                    messages.Add(string.Join(" ", allControls(box).OfType<Label>().Select(l => l.Text)));
                    // `answer` is read at each tick, so a test can change it between steps.
                    var button = allControls(box).OfType<Button>().FirstOrDefault(b => b.DialogResult == answer) ?? (Button)box.AcceptButton;
                    button.PerformClick();
                }
            };
            messageBoxes.Start();
            // As the host program does: an error in a window's message (e.g. Mono painting a list) is recorded.
            Application.ThreadException += recordThreadException;
            actions = new HostActions(host, PluginCatalog.Load(binDir));
            plugin = actions.Catalog.Find("Vimeo");
            Assert.NotNull(plugin);
        }

        public void Dispose()
        {
            Application.ThreadException -= recordThreadException;
            messageBoxes.Dispose();
            WebRequest.DefaultWebProxy = oldProxy;
            Environment.SetEnvironmentVariable("PATH", oldPath);
            Environment.SetEnvironmentVariable("http_proxy", null);
            Environment.SetEnvironmentVariable("https_proxy", null);
            standIn.Dispose();
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }

        private void recordThreadException(object sender, ThreadExceptionEventArgs e)
        {
            host.Record("error", e.Exception.GetType().Name + ": " + e.Exception.Message);
        }

        /// <summary>
        /// Depth-first, with each parent yielded before its children, because Controls only holds
        /// direct children.
        /// </summary>
        private static IEnumerable<Control> allControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in allControls(c))
                    yield return child;
            }
        }

        private VimeoState Vimeo => standIn.State<VimeoState>();

        private static ComboBox teams(Form form) => (ComboBox)form.Controls.Find("cboStreamChannel", true).Single();

        /// <summary>
        /// Add output: the settings dialog, the sign-in link (the browser's sign-in), the team picked
        /// (its owner id), then onSignedIn's steps (default: OK).
        /// </summary>
        private Channel addOutput(string ownerId = OwnTeam, Action<Form> onSignedIn = null)
        {
            // An exception thrown inside the callback is held until AddOutput returns. That way
            // Cancel still closes the dialog, and the failure surfaces as the assert below.
            Exception error = null;
            Channel channel = actions.AddOutput(plugin, null, form =>
            {
                try
                {
                    HostActions.ClickLink(form, "lnkUsername", "authorize");
                    // Teams are picked by owner id, which the combo uses as its value.
                    teams(form).SelectedValue = ownerId;
                    (onSignedIn ?? HostActions.Accept)(form);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                HostActions.Cancel(form);
            });
            Assert.Null(error);
            return channel;
        }

        private string storedToken(Channel channel)
        {
            using (var props = actions.CreateSettings(plugin, channel, false))
                return props.GetProfileData<string>(props.ProfileId2, "access_token");
        }

        /// <summary>Go live with the pre-stream page's "start-broadcast" call (the stand-in renderer runs no page).</summary>
        private GoLiveResult goLive(Channel channel, string startBroadcast)
        {
            using (PluginHostTestBase.PlayPageWhenShown("Vimeo.StreamPopup", "start-broadcast", startBroadcast))
            {
                GoLiveResult result = actions.GoLive(channel);
                Assert.True(result.Success, result.Exception?.ToString() + string.Join(Environment.NewLine, host.Records));
                return result;
            }
        }

        [Fact]
        public void SignInStoresTheTokenAndTheUser()
        {
            Channel channel = addOutput();

            Assert.NotNull(channel);
            Assert.Equal("Stand-in Streamer (1001)", channel.Username);
            TokenGrant grant = standIn.Tokens.Find("vimeo", storedToken(channel));
            Assert.NotNull(grant);
            Assert.Equal("1001", grant.Subject);
        }

        [Fact]
        public void TeamsFillTheChannelListAndTheSettingsRestoreTheSavedTeam()
        {
            Channel channel = addOutput("2002");
            Assert.NotNull(channel);

            using (var props = actions.CreateSettings(plugin, channel, false))
            {
                props.Show();
                Application.DoEvents();
                var list = teams(props);
                Assert.Equal(new[] { "Stand-in Streamer (Owner)", "Stand-in Studio (Admin)", "Stand-in Club (Contributor)" },
                    list.Items.Cast<object>().Select(i => list.GetItemText(i)).ToArray());
                Assert.Equal("2002", list.SelectedValue);
                props.Close();
            }
        }

        [Fact]
        public void GoLiveCreatesTheEventAndUpdatesItOnTheNextStart()
        {
            Channel channel = addOutput();

            // id=new asks for a new event. Passing an existing id, as in the second start, updates
            // that event.
            GoLiveResult first = goLive(channel, "id=new&title=Launch%20party&streamTitle=Part%201&ingestionType=rtmps");
            VimeoLiveEvent created = Vimeo.Events.Single();
            Assert.Equal(1001, created.OwnerId);
            Assert.Equal("Launch party", created.Title);
            Assert.Equal("Part 1", created.StreamTitle);
            Assert.Equal("rtmps://rtmp-global.cloud.vimeo.example:443/live", first.RtmpUrl);
            Assert.Equal(created.StreamKey, first.StreamName);
            Assert.Equal("https://vimeo.com/" + created.ClipVideoId, first.Channel.Link);

            // The page offers the event kept from the first start; new titles update it.
            GoLiveResult second = goLive(channel, "id=" + created.Id + "&title=Launch%20party&streamTitle=Part%202&ingestionType=rtmp");
            // Same instance: the second start updated the stored event instead of creating
            // another.
            Assert.Same(created, Vimeo.Events.Single());
            Assert.Equal("Part 2", created.StreamTitle);
            Assert.Equal("rtmp://rtmp.cloud.vimeo.example/live", second.RtmpUrl);
            Assert.Equal(created.StreamKey, second.StreamName);
        }

        [Fact]
        public void TheEventIsEndedAfterStopWhenTheSettingAsksForIt()
        {
            Channel channel = addOutput();
            // CustomConfig is static, so the finally block clears it to keep the setting out of
            // other tests.
            QuameLix.CommonUtils.App.CustomConfig.LoadStartupDic(new Dictionary<string, string> { { "vimeoautoendliveeventonstop", "1" } });
            try
            {
                goLive(channel, "id=new&title=Launch%20party&streamTitle=&ingestionType=rtmps");
                VimeoLiveEvent ev = Vimeo.Events.Single();
                // Zero before Stop shows the event is ended by the stop and not at start.
                Assert.Equal(0, ev.EndedCount);

                actions.Stop(channel);

                Assert.Equal(1, ev.EndedCount);
            }
            finally
            {
                QuameLix.CommonUtils.App.CustomConfig.LoadStartupDic(null);
            }
        }

        [Fact]
        public void TheBandwidthTestsEventIsDeletedAfterTheTest()
        {
            Channel channel = addOutput();
            using (var props = actions.CreateSettings(plugin, channel, false))
            {
                // The test's ingest, as the framework's bandwidth tester asks for it.
                var args = new StartStreamArgs(channel, false) { xsplitbwtest = true };
                Assert.True(HostActions.GetAuth(props).GetRtmp(args), args.Exception?.ToString());
                VimeoLiveEvent ev = Vimeo.Events.Single();
                Assert.StartsWith("QuameLix bandwidth test - ", ev.Title);
                Assert.Equal(ev.StreamKey, args.StreamName);

                // This is the non-public hook the framework calls after a bandwidth test. It is
                // called directly here because no test actually runs.
                typeof(global::Vimeo.Props).GetMethod("OnAfterTestBandwidth3", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(props, new object[] { new TestBandwidthDialogOptions() });
                Assert.Empty(Vimeo.Events);
            }
        }

        [Fact]
        public void ATeamWithoutLiveCapabilityIsRefusedOnSaveAndBeforeTheBandwidthTest()
        {
            // Saving asks whether to save anyway: No keeps the dialog open.
            answer = DialogResult.No;
            // Answering No keeps the dialog open, so Cancel closes it unsaved and no channel is
            // returned.
            Assert.Null(addOutput(ClubWithoutLive));
            Assert.Contains(messages, m => m.Contains("no live subscription") && m.Contains("Save anyway?"));

            // The bandwidth test is refused outright, before the host runs it.
            messages.Clear();
            // The click handler is called directly: the refusal must come before the host's
            // bandwidth test starts.
            addOutput(ClubWithoutLive, form => ((ChannelPropsForm1)form).btnTestBW_Click(null, EventArgs.Empty));
            Assert.Contains(messages, m => m.Contains("no live subscription") && !m.Contains("Save anyway?"));
            Assert.DoesNotContain(host.Records, r => r.StartsWith("bandwidth test", StringComparison.Ordinal));

            // A team whose owner can go live passes both.
            answer = DialogResult.Yes;
            messages.Clear();
            addOutput("2002", form => ((ChannelPropsForm1)form).btnTestBW_Click(null, EventArgs.Empty));
            Assert.Empty(messages);
            Assert.Contains(host.Records, r => r.StartsWith("bandwidth test", StringComparison.Ordinal));
        }
    }
}
