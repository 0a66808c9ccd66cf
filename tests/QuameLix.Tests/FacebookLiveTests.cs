using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BroadcasterHost;
using QuameLix.CommonUtils.App;
using WebStandIn;
using Xunit;
using FacebookState = WebStandIn.Services.Facebook.FacebookState;

namespace QuameLix.Tests
{
    /// <summary>
    /// Facebook Live's jobs as the broadcaster stand-in runs them, against the web stand-in (its
    /// Graph API handlers) reached through the proxy setting; the system browser is the web
    /// stand-in's xdg-open.
    /// </summary>
    public class FacebookLiveTests : IDisposable
    {
        private readonly StandIn standIn = new StandIn();
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "facebook-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so these hold the proxy and PATH as
        /// they were before this test changed them, and Dispose puts them back.
        /// </summary>
        private readonly IWebProxy oldProxy = WebRequest.DefaultWebProxy;
        private readonly string oldPath = Environment.GetEnvironmentVariable("PATH");
        private readonly StandInHost host;
        private readonly HostActions actions;
        private readonly PluginInfo plugin;
        private static readonly string binDir = Path.GetDirectoryName(typeof(global::FacebookLive.FacebookLiveProps).Assembly.Location);

        public FacebookLiveTests()
        {
            standIn.Start(0);
            WebRequest.DefaultWebProxy = new WebProxy(standIn.ProxyUrl);
            string browser = Path.GetFullPath(Path.Combine(binDir, "..", "stubs", "WebStandIn", "browser"));
            Environment.SetEnvironmentVariable("PATH", browser + Path.PathSeparator + oldPath);
            Environment.SetEnvironmentVariable("http_proxy", standIn.ProxyUrl);
            Environment.SetEnvironmentVariable("https_proxy", standIn.ProxyUrl);
            // Groups and events are offered only when the settings say so (the plug-in reads them once).
            CustomConfig.LoadStartupDic(new Dictionary<string, string> { { "fbhidepostongroup", "0" }, { "fbhidepostonevent", "0" } });

            // No prompts and no console output. The prestream dialog stays skipped unless a test
            // turns it back on.
            host = new StandInHost(dataDir) { Interactive = false, Output = TextWriter.Null, SuppressPrestreamDialog = true };
            host.StartAnsweringMessageBoxes();
            // Exceptions on the UI thread go into host.Records, so they show up in the failure
            // messages that list the records.
            Application.ThreadException += recordThreadException;
            actions = new HostActions(host, PluginCatalog.Load(binDir));
            plugin = actions.Catalog.Find("FacebookLive");
            Assert.NotNull(plugin);
        }

        public void Dispose()
        {
            // Undoes the constructor's changes so the next test starts from the same process
            // state. A data folder that can't be deleted is left behind.
            Application.ThreadException -= recordThreadException;
            host.StopAnsweringMessageBoxes();
            // Clears the startup settings the constructor and some tests loaded.
            CustomConfig.LoadStartupDic(null);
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

        private FacebookState Facebook => standIn.State<FacebookState>();

        /// <summary>
        /// Add output: the settings dialog, sign-in (its link), where to post (the list's item whose
        /// text starts so) and the destination, OK.
        /// </summary>
        private Channel addOutput(string postOn, string destination, Action<Form> more = null)
        {
            Exception error = null;
            // The callback runs while the dialog is shown. An assertion failing in there is kept
            // and rethrown after AddOutput returns, so it doesn't surface inside the dialog.
            Channel channel = actions.AddOutput(plugin, null, form =>
            {
                try
                {
                    HostActions.ClickLink(form, "lnkUsername", "authorize");
                    select(form, "cboLiveVideoPostOn", postOn);
                    select(form, "cboStreamChannel", destination);
                    more?.Invoke(form);
                    HostActions.Accept(form);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                // Runs even when a step failed, so the dialog always closes and AddOutput returns.
                HostActions.Cancel(form);
            });
            Assert.Null(error);
            // A null channel means the dialog saved nothing; the host's records (thread exceptions
            // included) explain why.
            Assert.True(channel != null, string.Join(Environment.NewLine, host.Records));
            return channel;
        }

        private static ComboBox combo(Form form, string name) => (ComboBox)form.Controls.Find(name, true).Single();

        private static List<string> items(Form form, string name)
        {
            var cbo = combo(form, name);
            return cbo.Items.Cast<object>().Select(cbo.GetItemText).ToList();
        }

        private static void select(Form form, string name, string textStart)
        {
            var all = items(form, name);
            int index = all.FindIndex(t => t.StartsWith(textStart, StringComparison.Ordinal));
            Assert.True(index >= 0, name + " has no " + textStart + " among: " + string.Join(" | ", all));
            combo(form, name).SelectedIndex = index;
        }

        private Channel addGroupOutput()
        {
            // Groups need a permission that the first sign-in didn't ask for: choosing them asks for it.
            return addOutput("FACEBOOK GROUP", "Stand-in Streamer - group: Chess Club");
        }

        [Fact]
        public void SignInStoresTheTokenAndTheUser()
        {
            Channel channel = addOutput("FACEBOOK PAGE", "Stand-in Gaming Page");

            Assert.Equal("Stand-in Streamer", channel.Username);
            Assert.Equal("10001", channel.GetRtmpConfig("fb-uid"));
            // post_as holds two ids and the PostOnEnum value, separated by '|': "2001|2001|"
            // followed by (int)PAGE_WALL.
            Assert.Equal("2001|2001|" + (int)global::FacebookLive.PostOnEnum.PAGE_WALL, channel.GetRtmpConfig("live_video_post_as"));
            using (var props = actions.CreateSettings(plugin, channel, false))
            {
                // The profile key is the service id followed by the user id ("10001").
                string token = props.GetProfileData<string>(props.ServiceId + "10001", "access_token");
                TokenGrant grant = standIn.Tokens.Find("facebook", token);
                Assert.NotNull(grant);
                Assert.Equal("10001", grant.Subject);
            }
        }

        [Fact]
        public void GoLivePostsTheLiveVideoToThePageAndStopEndsIt()
        {
            Channel channel = addOutput("FACEBOOK PAGE", "Stand-in Music Page");

            GoLiveResult result = actions.GoLive(channel);

            Assert.True(result.Success, result.Exception?.ToString());
            var video = Facebook.LiveVideos.Values.Single();
            Assert.Equal("2002", video.TargetId);
            Assert.Equal("LIVE", video.Status);
            Assert.Equal("rtmp://live-api-s.facebook.com:80/rtmp/", result.RtmpUrl);
            Assert.Equal(video.StreamKey, result.StreamName);

            actions.Stop(channel);
            // Stop changes the same live video from LIVE to VOD; it neither deletes it nor posts a
            // new one.
            Assert.Equal("VOD", video.Status);
        }

        [Fact]
        public void GoLiveToAGroupAsksForTheGroupPermissionThenPostsThere()
        {
            Channel channel = addGroupOutput();
            // The permission was granted while the output was added, before going live.
            Assert.Contains("publish_to_groups", Facebook.Users["10001"].Permissions);

            GoLiveResult result = actions.GoLive(channel);

            Assert.True(result.Success, result.Exception?.ToString());
            var video = Facebook.LiveVideos.Values.Single();
            Assert.Equal("3002", video.TargetId);
            Assert.Equal(video.StreamKey, result.StreamName);
        }

        [Fact]
        public void AGraphErrorsMessageReachesTheUser()
        {
            Channel channel = addGroupOutput();
            // The user left the group since.
            lock (Facebook.Sync)
                Facebook.Users["10001"].GroupIds.Remove("3002");

            GoLiveResult result = actions.GoLive(channel);

            Assert.False(result.Success);
            // The Graph API error text reaches the user unchanged, and nothing is posted.
            Assert.Equal("(#200) The user is not a member of the group.", result.Exception.Message);
            Assert.Empty(Facebook.LiveVideos);
        }

        [Fact]
        public void LoadMoreFetchesTheNextPagesAndGroups()
        {
            List<string> pages = null, groups = null;
            // Choosing "Load more pages" fetches the next page of pages. The group chosen last is
            // on the groups' second page only, so OK succeeds only when "Load more groups" worked.
            addOutput("FACEBOOK PAGE", "Load more pages", form =>
            {
                pages = items(form, "cboStreamChannel");
                select(form, "cboLiveVideoPostOn", "FACEBOOK GROUP");
                select(form, "cboStreamChannel", "Load more groups");
                groups = items(form, "cboStreamChannel");
                select(form, "cboStreamChannel", "Stand-in Streamer - group: Retro Games");
            });

            Assert.Equal(new[] { "Stand-in Gaming Page", "Stand-in Music Page", "Stand-in News Page" }, pages);
            Assert.Equal(new[] { "Speedrunners", "Chess Club", "Retro Games" }, groups.Select(g => g.Substring(g.IndexOf(": ") + 2)));
        }

        private static int handedCount(List<string> handed)
        {
            // PageCallback adds from other threads, so reads take the same lock.
            lock (handed)
                return handed.Count;
        }

        [Fact]
        public void GoLiveWithThePrestreamDialogPostsTheLiveVideoWithItsTitleDescriptionAndPrivacy()
        {
            Channel channel = addOutput("FACEBOOK PAGE", "Stand-in Music Page");
            // This test answers the prestream dialog itself.
            host.SuppressPrestreamDialog = false;
            GoLiveResult result;
            // The page's answer is URL-encoded: "Evening%20show" arrives as "Evening show".
            using (PluginHostTestBase.PlayPageWhenShown("FacebookLive.StreamPopup", "start-broadcast", "title=Evening%20show&description=Chess%20live&privacy=SELF"))
                result = actions.GoLive(channel);

            Assert.True(result.Success, result.Exception?.ToString());
            var video = Facebook.LiveVideos.Values.Single();
            Assert.Equal("2002", video.TargetId);
            Assert.Equal("Evening show", video.Title);
            Assert.Equal("Chess live", video.Description);
            Assert.Equal("SELF", video.Privacy);
            Assert.Contains("6014257998345", video.ContentTags); // the broadcaster's own content tag
            Assert.Equal("rtmp://live-api-s.facebook.com:80/rtmp/", result.RtmpUrl);
            Assert.Equal(video.StreamKey, result.StreamName);
            actions.Stop(channel);
        }

        [Fact]
        public void ANewOutputsWizardSignsInTestsAppliesTheRecommendedBitrateAndLeadsToTheSettings()
        {
            var requests = new StringWriter();
            standIn.Log = TextWriter.Synchronized(requests);
            // The user granted posting to its timeline before (the wizard's test posts there first).
            lock (Facebook.Sync)
                Facebook.Users["10001"].Permissions.Add("publish_video");
            // What the plug-in hands to the wizard's page.
            var handed = new List<string>();
            // The callback is static and can run on thread-pool threads, hence the lock. It is
            // reset after the dialog so other tests don't record into this list.
            QuameLix.ControlLibrary.CefControl.PageCallback = (page, callback, data) => { lock (handed) handed.Add(callback + " " + data); };
            Exception error = null;
            decimal? bitrate = null, recommended = null;
            Channel channel = actions.AddOutput(plugin, null, form =>
            {
                try
                {
                    var wizard = form.Controls.Find("cefWizard", true).Single();
                    Assert.True(wizard.Visible);
                    // The wizard's start, once its page is loaded: its size, then the sign-in state.
                    lock (handed)
                    {
                        // The size must be the very first thing handed to the page.
                        Assert.StartsWith("set-dialog-size ", handed.First());
                        Assert.Contains(handed, h => h.StartsWith("set-config {\"state\":\"login\"", StringComparison.Ordinal));
                    }
                    WebDialogPage.Call(wizard, "login-button-clicked", "");
                    // The test's progress updates rewrite the wizard's config from the thread pool (each ends in a
                    // set-config): the next click waits until they are done (no callback for 1 s), as a user's would.
                    for (int seen = -1; seen != handedCount(handed); )
                    {
                        seen = handedCount(handed);
                        // DoEvents keeps the dialog's messages running while waiting, so updates
                        // marshalled to the UI thread can complete.
                        for (var until = DateTime.UtcNow.AddSeconds(1); DateTime.UtcNow < until; Thread.Sleep(20))
                            Application.DoEvents();
                    }
                    var props = (ChannelProps)form;
                    var testResult = new System.Web.Script.Serialization.JavaScriptSerializer()
                        .Deserialize<Dictionary<string, object>>(props.GetProfileData<string>(props.ServiceId.ToString(), "lastTestResult"));
                    var numMaxBitrate = form.Controls.Find("numMaxBitrate", true).OfType<QuameLix.ControlLibrary.NumericUpDownEx2>().Single();
                    // The expected value is the test's recommendation, but never below the
                    // control's Minimum.
                    recommended = Math.Max(numMaxBitrate.Minimum, Convert.ToDecimal(testResult["recommended_bitrate"]));
                    // Read before "advanced-settings-clicked", whose bitrate=3000 later becomes
                    // MaxBitrate "3000k".
                    bitrate = numMaxBitrate.Value;
                    WebDialogPage.Call(wizard, "advanced-settings-clicked", "post_to=page&post_as=2001&format=720x30&encoder=libx264ext&bitrate=3000&save_video=0");
                    // Advanced settings hide the wizard and show the ordinary settings.
                    Assert.False(wizard.Visible);
                    HostActions.Accept(form);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                HostActions.Cancel(form);
            });
            QuameLix.ControlLibrary.CefControl.PageCallback = null;

            Assert.Null(error);
            // The wizard's test: a temporary live video on the timeline for the bandwidth test, deleted after it.
            string log = requests.ToString();
            Assert.Contains("POST https://graph.facebook.com/v3.3/10001/live_videos", log);
            // The temporary live video the wizard posted is deleted again, so no live video
            // remains.
            Assert.Contains("DELETE https://graph.facebook.com/v3.3/9", log);
            Assert.Empty(Facebook.LiveVideos);
            Assert.Contains(host.Records, r => r.StartsWith("bandwidth test started", StringComparison.Ordinal));
            Assert.Equal(recommended, bitrate);
            Assert.True(channel != null, string.Join(Environment.NewLine, host.Records));
            Assert.Equal("2001|2001|" + (int)global::FacebookLive.PostOnEnum.PAGE_WALL, channel.GetRtmpConfig("live_video_post_as"));
            Assert.Equal("3000k", channel.MaxBitrate);
        }

        [Fact]
        public void TheMonitorReadsTheViewersAndWarnsBeforeTheTimeLimit()
        {
            Channel channel = addOutput("FACEBOOK PAGE", "Stand-in Gaming Page");
            // A 540 s limit is short enough that the time-limit warning is recorded while the
            // monitor runs.
            Facebook.LiveVideoTimeLimitSeconds = 9 * 60;
            GoLiveResult result = actions.GoLive(channel);
            Assert.True(result.Success, result.Exception?.ToString());
            lock (Facebook.Sync)
                Facebook.LiveVideos.Values.Single().LiveViews = 42;

            // The plug-in's settings form stays open for the live session, and the monitor is made
            // from it.
            var props = (ChannelProps)result.Args.formToBeDisposed;
            var monitor = (BriviRa.StreamingSdk.StreamMonitor)props.CreateStreamMonitor(channel.StreamChannel);
            // Polls every 100 ms, so the viewers show up well inside the 10 s wait (100 × 100 ms).
            monitor.Interval = 100;
            monitor.Start();
            try
            {
                for (int i = 0; i < 100 && monitor.Viewers == 0; i++)
                    Thread.Sleep(100);
                Assert.Equal(42, monitor.Viewers);
            }
            finally
            {
                // Stopped in finally so a failed assertion doesn't leave the monitor polling.
                monitor.Stop();
            }
            Assert.Contains(host.Records, r => r.Contains("ends in 10 minute(s)"));
            actions.Stop(channel);
        }

        [Fact]
        public void AnAdBreakOnAPageWhereAdBreaksAreEnabledReachesTheLiveVideo()
        {
            Channel channel = addOutput("FACEBOOK PAGE", "Stand-in Gaming Page");
            // Ad-break countdown and pausing the stream are off ("0"), with the constructor's
            // group and event settings repeated.
            CustomConfig.LoadStartupDic(new Dictionary<string, string> { { "fbhidepostongroup", "0" }, { "fbhidepostonevent", "0" }, { "fbliveadbreakcountdown", "0" }, { "fbliveadbreakpausestream", "0" } });
            var config = Facebook.AdBreakConfig("2001");
            config.IsEnabled = false;
            // 1 s phases keep each of the waits below, at most 50 × 100 ms = 5 s, short.
            config.PreparingDurationMs = 1000;
            config.DefaultAdBreakDurationMs = 1000;
            GoLiveResult result = actions.GoLive(channel);
            Assert.True(result.Success, result.Exception?.ToString());
            var video = Facebook.LiveVideos.Values.Single();
            var props = (ChannelProps)result.Args.formToBeDisposed;
            var monitor = (BriviRa.StreamingSdk.StreamMonitor)props.CreateStreamMonitor(channel.StreamChannel);
            // Passed by ref, so the plug-in may change it.
            ushort length = 30;

            // Not enabled for the page: refused with the onboarding notice, nothing is posted.
            actions.ShowAds(channel, ref length);
            Assert.Contains(host.Records, r => r.Contains("notification") && r.Contains("creatorstudio/monetization"));
            Assert.False(video.AdBreakIntent);

            // Enabled: the first press prepares (the intent), the second starts the break after the countdown.
            config.IsEnabled = true;
            actions.ShowAds(channel, ref length);
            Assert.True(video.AdBreakIntent);
            string prepared = props.GetLocalizedText("msgAdBreakPreparedNoHotkey");
            // The second press only starts the break once the monitor shows the prepared status.
            for (int i = 0; i < 50 && monitor.GetProperty<string>("PropAdsStatus") != prepared; i++)
                Thread.Sleep(100);
            actions.ShowAds(channel, ref length);
            for (int i = 0; i < 50 && video.AdBreakOffsets.Count == 0; i++)
                Thread.Sleep(100);
            Assert.Single(video.AdBreakOffsets);
            Assert.False(video.AdBreakIntent);
            // The break's own timer ends it (its status cleared) before the output stops.
            for (int i = 0; i < 50 && monitor.GetProperty<string>("PropAdsStatus") != string.Empty; i++)
                Thread.Sleep(100);
            Assert.Equal(string.Empty, monitor.GetProperty<string>("PropAdsStatus"));
            actions.Stop(channel);
        }
    }
}
