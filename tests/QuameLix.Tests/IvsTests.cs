using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BroadcasterHost;
using Newtonsoft.Json.Linq;
using WebStandIn;
using Xunit;
using IvsState = WebStandIn.Services.Ivs.IvsState;

namespace QuameLix.Tests
{
    /// <summary>
    /// The IVS output's (JalroFen) jobs as the broadcaster stand-in runs them, against the web
    /// stand-in's IVS handlers (ingest list, GetClientConfiguration) reached through the proxy setting.
    /// </summary>
    public class IvsTests : IDisposable
    {
        private const string Key = "sk_us-west-2_AbCdEf123456";
        private readonly StandIn standIn = new StandIn();
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "ivs-tests-" + Guid.NewGuid().ToString("N"));
        private readonly IWebProxy oldProxy = WebRequest.DefaultWebProxy;
        private readonly StandInHost host;
        private readonly HostActions actions;
        private readonly PluginInfo plugin;
        private static readonly string binDir = Path.GetDirectoryName(typeof(IvsTests).Assembly.Location);

        public IvsTests()
        {
            standIn.Start(0);
            WebRequest.DefaultWebProxy = new WebProxy(standIn.ProxyUrl);
            // Not interactive and with output discarded, because the tests themselves drive every
            // dialog and message box.
            host = new StandInHost(dataDir) { Interactive = false, Output = TextWriter.Null };
            host.StartAnsweringMessageBoxes();
            // As the host program does: an error in a window's message (Mono painting a list) is recorded.
            Application.ThreadException += recordThreadException;
            actions = new HostActions(host, PluginCatalog.Load(binDir));
            plugin = actions.Catalog.Find("JalroFen");
            // A missing plugin fails here, with the catalog's load problems as the message,
            // instead of later as a null.
            Assert.True(plugin != null, string.Join("; ", actions.Catalog.Problems));
        }

        public void Dispose()
        {
            // The handler and the proxy are process-wide, so they are undone here or they would
            // leak into other test classes.
            Application.ThreadException -= recordThreadException;
            WebRequest.DefaultWebProxy = oldProxy;
            standIn.Dispose();
            // A leftover temp directory does not fail the test.
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }

        private void recordThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            host.Record("error", e.Exception.GetType().Name + ": " + e.Exception.Message);
        }

        private IvsState Ivs => standIn.State<IvsState>();

        /// <summary>
        /// Single throws when the name is missing or found twice, so a renamed control fails
        /// loudly.
        /// </summary>
        private static T find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary>Add output: the settings dialog, filled by fill, then OK (the channel, or null when refused).</summary>
        private Channel addOutput(Action<Form> fill)
        {
            Exception error = null;
            Channel channel = actions.AddOutput(plugin, null, form =>
            {
                try
                {
                    fill(form);
                    HostActions.Accept(form);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                // Runs even when fill or Accept threw, so the dialog always closes and AddOutput
                // returns.
                HostActions.Cancel(form);
            });
            // The exception is only asserted here, outside the dialog callback.
            Assert.Null(error);
            return channel;
        }

        private static void setKey(Form form, bool multitrack)
        {
            find<Control>(form, "txtStreamName").Text = Key;
            find<CheckBox>(form, "chkMultitrackVideo").Checked = multitrack;
        }

        [Fact]
        public void TheIngestListFillsTheDropDownAndTheChosenServerIsStreamedTo()
        {
            Dictionary<string, string> listed = null;
            Channel channel = addOutput(form =>
            {
                var combo = find<ComboBox>(form, "cboIngestServer");
                // Read before anything is selected. Items are display name to URL pairs.
                listed = combo.Items.Cast<KeyValuePair<string, string>>().ToDictionary(kv => kv.Key, kv => kv.Value);
                // Must equal one listed URL exactly, trailing slash included.
                combo.SelectedValue = "rtmps://iad.contribute.live-video.net:443/app/";
                setKey(form, false);
            });

            // The two auto entries lead, ahead of the per-server entries.
            Assert.Equal(new[] { "auto-rtmps", "auto-rtmp" }, listed.Values.Take(2));
            foreach (var ingest in Ivs.IngestList)
            {
                // Each ingest is listed twice, as RTMPS and as RTMP, with {stream_key} removed
                // from the template; the key travels separately as StreamName.
                Assert.Equal(ingest.UrlTemplateSecure.Replace("{stream_key}", ""), listed[ingest.Name + " (RTMPS)"]);
                Assert.Equal(ingest.UrlTemplate.Replace("{stream_key}", ""), listed[ingest.Name + " (RTMP)"]);
            }
            Assert.NotNull(channel);
            Assert.Equal(Key, channel.StreamName);

            GoLiveResult result = actions.GoLive(channel);
            Assert.True(result.Success, result.Exception?.ToString());
            Assert.Equal("rtmps://iad.contribute.live-video.net:443/app/", result.RtmpUrl);
            Assert.Equal(Key, result.StreamName);
        }

        [Fact]
        public void GoLiveWithMultitrackStreamsToTheConfiguredEndpointWithKeyAndConfigurationId()
        {
            Channel channel = addOutput(form => setKey(form, true));
            Assert.NotNull(channel);

            GoLiveResult result = actions.GoLive(channel);

            Assert.True(result.Success, result.Exception?.ToString());
            // Each go-live makes a new configuration request, and the newest one is this call's.
            var issued = Ivs.Issued.Last();
            Assert.Equal(Key, issued.Authentication);
            // The endpoint comes from the issued configuration, not from the ingest list (no
            // trailing slash).
            Assert.Equal("rtmps://sfo.contribute.live-video.net:443/app", result.RtmpUrl);
            // "D" is the hyphenated GUID form appended after the key.
            Assert.Equal(Key + "?clientConfigId=" + issued.ConfigId.ToString("D"), result.StreamName);

            // Going live again on the same output sends the plain key again: the output kept it.
            actions.Stop(channel);
            result = actions.GoLive(channel);
            Assert.True(result.Success, result.Exception?.ToString());
            issued = Ivs.Issued.Last();
            Assert.Equal(Key, issued.Authentication);
            Assert.Equal(Key + "?clientConfigId=" + issued.ConfigId.ToString("D"), result.StreamName);
            // The query is only in the go-live result; the stored stream name stays the plain key.
            Assert.Equal(Key, channel.StreamName);
        }

        [Fact]
        public void GoLiveOverSrtStreamsToTheServerUrlThatHoldsTheKey()
        {
            const string srtUrl = "srt://sfo.contribute.live-video.net:4443?streamid=" + Key;
            Channel channel = addOutput(form =>
            {
                find<Control>(form, "txtRtmpUrl").Text = srtUrl;
                // Checking SRT takes the key out of the server URL.
                find<RadioButton>(form, "rbSrt").Checked = true;
            });
            Assert.NotNull(channel);
            Assert.Equal("srt", channel.ServiceType);
            Assert.Equal(Key, channel.StreamName);

            GoLiveResult result = actions.GoLive(channel);

            Assert.True(result.Success, result.Exception?.ToString());
            Assert.Equal(srtUrl, result.RtmpUrl);
            // SRT carries the key in the URL's streamid, so no separate stream name is sent.
            Assert.Null(result.StreamName);
        }

        [Fact]
        public void TheBandwidthTestAppliesTheClientConfigurationToTheChannelsEncoderSettings()
        {
            Channel tested = null;
            actions.AddOutput(plugin, null, form =>
            {
                setKey(form, true);
                find<Button>(form, "btnTestBW").PerformClick();
                // Cloned before Cancel, which leaves no output added.
                tested = ((ChannelProps)form).Channel.Clone();
                HostActions.Cancel(form);
            });

            Assert.Contains(host.Records, r => r.StartsWith("bandwidth test:"));
            // Exactly one configuration request, from the bandwidth test.
            var issued = Ivs.Issued.Single();
            Assert.Equal(1920, (int)issued.Request.SelectToken("preferences.width"));
            var tracks = (JArray)issued.Answer["encoder_configurations"];
            Assert.True(tracks.Count > 1);
            // The first track sets the channel's own bitrate, e.g. 6000 gives "6000k"; the later
            // tracks become Videos in the same order.
            Assert.Equal((int)tracks[0].SelectToken("settings.bitrate") + "k", tested.MaxBitrate);
            Assert.Equal("2", tested.KeyInt);
            Assert.Equal("2", tested.CBR);
            Assert.Equal(tracks.Skip(1).Select(t => (int)t["width"] + "x" + (int)t["height"] + "@" + (int)t.SelectToken("settings.bitrate") + "k"),
                tested.Videos.Select(v => v.VideoWidth + "x" + v.VideoHeight + "@" + v.MaxBitrate));
            // The auto server took the configuration's RTMPS endpoint.
            Assert.Equal("rtmps://sfo.contribute.live-video.net:443/app", tested.RtmpUrl);
        }

        [Fact]
        public void AConfigurationErrorStopsTheMultitrackStartAndKeepsTheAccount()
        {
            Channel channel = addOutput(form =>
            {
                setKey(form, true);
                find<CheckBox>(form, "chkMaximumBitrateAuto").Checked = false;
                // The manual 200 kbps maximum is refused before any configuration request, so
                // Issued stays empty.
                find<NumericUpDown>(form, "numMaximumBitrate").Value = 200;
            });
            Assert.NotNull(channel);

            GoLiveResult result = actions.GoLive(channel);

            Assert.False(result.Success);
            var chex = Assert.IsAssignableFrom<ChannelException>(result.Exception);
            Assert.Contains("200 kbps", chex.Message);
            // A settings error keeps the stored account.
            Assert.False(chex.Deauthorize);
            Assert.Empty(Ivs.Issued);
        }

        [Fact]
        public void AnEmptyStreamKeyIsRefused()
        {
            bool stayedOpen = false;
            Channel channel = actions.AddOutput(plugin, null, form =>
            {
                // Accepted with no key, so the key check's message box appears and is answered by
                // the host.
                HostActions.Accept(form);
                // The key check's message box was answered; the dialog is still up.
                stayedOpen = form.Visible && form.DialogResult == DialogResult.None;
                HostActions.Cancel(form);
            });

            Assert.True(stayedOpen);
            Assert.Null(channel);
            // The refused dialog added nothing to the host.
            Assert.Empty(host.Channels);
        }
    }
}
