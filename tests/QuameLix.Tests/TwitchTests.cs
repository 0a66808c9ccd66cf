using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BroadcasterHost;
using Newtonsoft.Json.Linq;
using QuameLix.Tests.Twitch;
using WebStandIn;
using Xunit;
using TwitchAccount = WebStandIn.Services.Twitch.TwitchAccount;
using TwitchState = WebStandIn.Services.Twitch.TwitchState;

namespace QuameLix.Tests
{
    /// <summary>
    /// Twitch's jobs as the broadcaster stand-in runs them, against the web stand-in (its Twitch
    /// handlers) reached through the proxy setting; the system browser is the web stand-in's xdg-open.
    /// </summary>
    public class TwitchTests : IDisposable
    {
        private const string Frankfurt = "Europe: Frankfurt, DE";
        private readonly StandIn standIn = new StandIn();
        /// <summary>
        /// Each instance gets its own profile folder, so tests never share stored tokens or
        /// settings; Dispose deletes it.
        /// </summary>
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "twitch-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The default proxy and PATH are process-wide, so they are captured here for Dispose to
        /// put back.
        /// </summary>
        private readonly IWebProxy oldProxy = WebRequest.DefaultWebProxy;
        private readonly string oldPath = Environment.GetEnvironmentVariable("PATH");
        private readonly StandInHost host;
        private readonly HostActions actions;
        private readonly PluginInfo plugin;
        // The outputs' folder (the runner's own may be the current domain's base).
        private static readonly string binDir = Path.GetDirectoryName(typeof(TwitchTests).Assembly.Location);

        private readonly StringWriter log = new StringWriter();

        public TwitchTests()
        {
            // Wrapped so that writes coming from more than one thread do not interleave in the log
            // that failure messages print.
            standIn.Log = TextWriter.Synchronized(log);
            standIn.Start(0);
            WebRequest.DefaultWebProxy = new WebProxy(standIn.ProxyUrl);
            string browser = Path.GetFullPath(Path.Combine(binDir, "..", "stubs", "WebStandIn", "browser"));
            // Putting the stub browser's folder first makes it the one found when the plug-in
            // opens the system browser.
            Environment.SetEnvironmentVariable("PATH", browser + Path.PathSeparator + oldPath);
            Environment.SetEnvironmentVariable("http_proxy", standIn.ProxyUrl);
            Environment.SetEnvironmentVariable("https_proxy", standIn.ProxyUrl);

            host = new StandInHost(dataDir) { Interactive = false, Output = TextWriter.Null };
            // The locale test depends on this: its box is answered by the host, and the answer
            // appears in host.Records.
            host.StartAnsweringMessageBoxes();
            // As the host program does: an error in a window's message (e.g. Mono painting a list) is recorded.
            Application.ThreadException += recordThreadException;
            actions = new HostActions(host, PluginCatalog.Load(binDir));
            plugin = actions.Catalog.Find("Twitch");
            // On failure, the catalog's load problems are reported instead of a bare null.
            Assert.True(plugin != null, string.Join("; ", actions.Catalog.Problems));
        }

        public void Dispose()
        {
            Application.ThreadException -= recordThreadException;
            // The host's timer that answers message boxes would outlive this test otherwise.
            var answerTimer = typeof(StandInHost).GetField("_answerTimer", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(host) as System.Windows.Forms.Timer;
            answerTimer?.Dispose();
            WebRequest.DefaultWebProxy = oldProxy;
            Environment.SetEnvironmentVariable("PATH", oldPath);
            Environment.SetEnvironmentVariable("http_proxy", null);
            Environment.SetEnvironmentVariable("https_proxy", null);
            standIn.Dispose();
            // A file still held open leaves the folder behind rather than failing the test.
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }

        private void recordThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            host.Record("error", e.Exception.GetType().Name + ": " + e.Exception.Message);
        }

        private TwitchState Twitch => standIn.State<TwitchState>();

        /// <summary>
        /// This only makes sense after sign-in, when SignedInUserId is set.
        /// </summary>
        private TwitchAccount Account => Twitch.Account(Twitch.SignedInUserId);

        /// <summary>Add output: the settings dialog, Authorize (sign-in in the browser), the ingest, OK.</summary>
        private Channel addSignedInOutput(string ingest = null)
        {
            Channel channel = actions.AddOutput(plugin, null, form =>
            {
                ((Button)form.Controls.Find("btnAuthorize", true).Single()).PerformClick();
                if (ingest != null)
                    ((ComboBox)form.Controls.Find("cboIngest", true).Single()).Text = ingest;
                // Cancel follows Accept so that a dialog left open by a refused save still closes.
                // AddOutput then returns null, and the assert below reports why.
                HostActions.Accept(form);
                HostActions.Cancel(form);
            });
            Assert.True(channel != null, string.Join(Environment.NewLine, host.Records) + Environment.NewLine + log);
            return channel;
        }

        private static object call(object target, string method, params object[] args)
        {
            // The overload is chosen by the runtime types of the arguments, so every argument must
            // be non-null. A boxed bool matches a bool parameter.
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args.Select(a => a.GetType()).ToArray(), null)
                .Invoke(target, args);
        }

        [Fact]
        public void SignInStoresTheTokenUnderTheAccount()
        {
            Channel channel = addSignedInOutput();

            Assert.Equal("standin_streamer", channel.Username);
            Assert.Equal(Account.StreamKey, channel.StreamName);
            using (var props = actions.CreateSettings(plugin, channel, false))
            {
                // The token is stored under the service id followed by the user name, and its
                // value is JSON.
                var stored = props.GetProfileData<string>(props.ServiceId + channel.Username, "token");
                Assert.False(string.IsNullOrEmpty(stored), "no token stored for " + channel.Username);
                TokenGrant grant = standIn.Tokens.Find("twitch", (string)JObject.Parse(stored)["access_token"]);
                Assert.NotNull(grant);
                Assert.Equal(Twitch.SignedInUserId, grant.Subject);
            }
        }

        [Fact]
        public void GoLiveUsesTheChosenIngestAndKeyAndSetsTheChannelFromThePrestreamDialog()
        {
            Channel channel = addSignedInOutput(Frankfurt);

            // The query imitates the page's start-broadcast message. %20 decodes to a space, and
            // the ccls values become the account's labels.
            using (PluginHostTestBase.PlayPageWhenShown("Twitch.StreamPopup", "start-broadcast", "title=Endgame%20study&categoryId=743&category=Chess&tags=chess,endgames&language=de&ccls=Gambling&brandedContent=1"))
            {
                GoLiveResult result = actions.GoLive(channel);
                Assert.True(result.Success, result.Exception?.ToString());
                Assert.Equal(Account.StreamKey, result.StreamName);
            }
            // The Frankfurt ingest chosen in the dialog decides the preferred RTMP URL.
            Assert.Equal("rtmp://fra.contribute.live-video.net/app/", channel.PreferredRtmpUrl);
            Assert.Equal("Endgame study", Account.Title);
            Assert.Equal("743", Account.GameId);
            Assert.Equal("de", Account.Language);
            Assert.Equal(new[] { "chess", "endgames" }, Account.Tags);
            Assert.Equal(new[] { "Gambling" }, Account.Labels);
            Assert.True(Account.BrandedContent);
        }

        [Fact]
        public void GoLiveKeepsTheLabelsThatStayChosenInThePrestreamDialog()
        {
            Channel channel = addSignedInOutput(Frankfurt);
            // The account already carries this label before going live. The page keeps it chosen
            // and adds a second.
            Account.Labels.Add("Gambling");

            using (PluginHostTestBase.PlayPageWhenShown("Twitch.StreamPopup", "start-broadcast", "title=Endgame%20study&categoryId=743&category=Chess&language=de&ccls=Gambling,ProfanityVulgarity"))
                Assert.True(actions.GoLive(channel).Success);
            // The labels are sorted so the check does not depend on the order the plug-in sends
            // them in.
            Assert.Equal(new[] { "Gambling", "ProfanityVulgarity" }, Account.Labels.OrderBy(l => l));
        }

        [Fact]
        public void AnInvalidLocaleInThePatchIsReportedAndEnglishIsUsedOnYes()
        {
            Channel channel = addSignedInOutput();

            using (PluginHostTestBase.PlayPageWhenShown("Twitch.StreamPopup", "start-broadcast", "title=Late%20show&categoryId=26936&category=Music&language=zz"))
                Assert.True(actions.GoLive(channel).Success);

            // The box as this test's host answered it (the constructor made it the one that answers).
            Assert.True(host.Records.Any(r => r.StartsWith("message: ") && r.Contains("The specified locale is invalid")), string.Join(Environment.NewLine, host.Records) + Environment.NewLine + log);
            Assert.Equal("en", Account.Language);
            Assert.Equal("Late show", Account.Title);
            Assert.Equal("26936", Account.GameId);
        }

        [Fact]
        public void EnhancedBroadcastingWritesTheReturnedEncodersAndAudioIntoTheChannel()
        {
            Channel channel = addSignedInOutput();
            channel.SetRtmpConfig("enhbroadcast", "1");
            channel.SetRtmpConfig("enhbroadcast_maxbitrate", "0");

            using (var props = actions.CreateSettings(plugin, channel, false))
            {
                props.Host = HostWithGpu.Wrap(host);
                var args = new StartStreamArgs(channel, false);
                using (PluginHostTestBase.PlayPageWhenShown("Twitch.StreamPopup", "start-broadcast", "title=Multitrack&language=en"))
                    Assert.True(HostActions.GetAuth(props).GetRtmp(args), args.Exception?.ToString());

                // The stand-in's answer for the 1920x1080 canvas at 30 fps on an NVIDIA card.
                Assert.Equal(Channel.NVENCExtEncoderKey, channel.VCodec);
                Assert.Equal("3100k", channel.MaxBitrate);
                Assert.Equal("30", channel.Framerate);
                Assert.Equal("160000", channel.ABitRate);
                Assert.Equal(new[] { 720, 480, 360, 160 }, channel.Videos.Select(v => v.VideoHeight).ToArray());
                Assert.Equal("rtmp://sfo.contribute.live-video.net/app", args.RtmpUrl);
                // The config id differs on each request, so only the prefix is checked.
                Assert.StartsWith(Account.StreamKey + "?obsConfigId=", args.StreamName);
            }
        }

        [Fact]
        public void TheSetupWizardTestsTheBandwidthThroughTheHostAndSetsTheStageToTheChosenResolution()
        {
            Channel channel = addSignedInOutput();
            using (var props = actions.CreateSettings(plugin, channel, false))
            {
                // Next on each page once it is enabled: the sign-in page, then Finish after the test.
                var next = new System.Windows.Forms.Timer { Interval = 200 };
                next.Tick += (s, e) =>
                {
                    // Only a visible wizard is clicked, because a form can be in OpenForms before
                    // it is shown.
                    var wizard = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().FullName == "Twitch.AutoSetup" && f.Visible);
                    var button = wizard == null ? null : (Button)wizard.Controls.Find("btnNext", true).Single();
                    if (button != null && button.Enabled)
                        button.PerformClick();
                };
                // BeginInvoke runs this once the dialog's message loop is running. PerformClick
                // blocks while the wizard is modal, the timer keeps ticking inside the wizard's
                // loop, and Dispose and Close run only after the wizard closes.
                props.Shown += (s, e) => props.BeginInvoke(new Action(() =>
                {
                    next.Start();
                    ((Button)props.Controls.Find("btnSetupWizard", true).Single()).PerformClick();
                    next.Dispose();
                    props.Close();
                }));
                // This blocks until props.Close is called above.
                props.ShowDialog();

                // No bandwidth was measured (the host has no encoder), so the smallest resolution is
                // chosen, at the middle of its data rates.
                Assert.Contains(host.Records, r => r.Contains("bandwidthtest=true"));
                Assert.Equal("640,360", host.Settings.Get("resolution"));
                Assert.Equal("800k", props.Channel.MaxBitrate);
            }
        }

        [Fact]
        public void AdsAreRefusedWithoutALicence()
        {
            Channel channel = addSignedInOutput();
            lock (Twitch.Sync)
            {
                Account.IsLive = true;
                Account.StartedAt = DateTime.UtcNow;
            }

            using (var props = actions.CreateSettings(plugin, channel, false))
            {
                // The concrete type is needed for GetProperty.
                var monitor = (BriviRa.StreamingSdk.StreamMonitor)props.CreateStreamMonitor(channel.Username);
                Assert.False(HostActions.GetAuth(props).ShowAds(channel, 60, monitor));
                Assert.Equal("Ad failed: not a licensed user", monitor.GetProperty<string>("PropAdsStatus"));
            }
            // No commercial was recorded, which shows the refusal happened before any ad request
            // took effect.
            Assert.Null(Account.LastCommercial);
        }

        [Fact]
        public void CategorySearchReturnsTheMatchesAndLookupByIdTheirNames()
        {
            Channel channel = addSignedInOutput();
            using (var props = actions.CreateSettings(plugin, channel, false))
            {
                object auth = HostActions.GetAuth(props);
                // The API calls below need the stored token loaded first.
                call(auth, "LoadToken", false);

                var found = (IDictionary<string, string>)call(auth, "GetCategories", "chess");
                Assert.Equal(new Dictionary<string, string> { { "743", "Chess" } }, found);
                // The cast keeps the array as a single argument rather than letting it become the
                // params array.
                var named = (IDictionary<string, string>)call(auth, "GetGamesByIds", (object)new[] { "27471", "33214" });
                // The values are sorted so the check does not depend on dictionary order.
                Assert.Equal(new[] { "Minecraft", "Fortnite" }, named.Values.OrderByDescending(v => v).ToArray());
            }
        }
    }
}
