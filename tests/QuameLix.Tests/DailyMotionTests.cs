using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BroadcasterHost;
using WebStandIn;
using Xunit;
using DmState = WebStandIn.Services.DailyMotion.DailyMotionState;
using DmVideo = WebStandIn.Services.DailyMotion.DmVideo;

namespace QuameLix.Tests
{
    /// <summary>
    /// Dailymotion's jobs as the broadcaster stand-in runs them, against the web stand-in (its
    /// Dailymotion handlers and the product's service API proxy) reached through the proxy setting;
    /// the system browser is the web stand-in's xdg-open.
    /// </summary>
    public class DailyMotionTests : PluginHostTestBase
    {
        /// <summary>Add output: the wizard skipped, Authorize in the settings (sign-in in the browser).</summary>
        private static readonly string[] signIn = { "AutoSetup:btnSkipWizard", "frmDailyMotion:lblAuthorize" };

        public DailyMotionTests() : base("DailyMotion", "dm-tests-")
        {
        }

        private DmState Dm => standIn.State<DmState>();

        private string records => string.Join(Environment.NewLine, host.Records);

        /// <summary>
        /// Add output with the dialog steps (then OK, unless the steps end the dialog); onSettings
        /// runs in the settings dialog once the steps are done.
        /// </summary>
        private Channel addOutput(IEnumerable<string> steps, Action<Form> onSettings = null, bool ok = true)
        {
            System.Windows.Forms.Timer script = DialogScript.Play(host, steps);
            Channel channel = actions.AddOutput(plugin, null, form =>
            {
                // The steps in this dialog are done once the timer has stopped.
                var wait = new System.Windows.Forms.Timer { Interval = 100 };
                wait.Tick += (s, e) =>
                {
                    if (script.Enabled)
                        return;
                    wait.Dispose();
                    try
                    {
                        onSettings?.Invoke(form);
                        if (ok)
                            HostActions.Accept(form);
                    }
                    catch (Exception ex)
                    {
                        host.Record("test error", ex.ToString());
                    }
                    HostActions.Cancel(form);
                };
                wait.Start();
            });
            return channel;
        }

        private Channel addSignedInOutput()
        {
            Channel channel = addOutput(signIn);
            Assert.True(channel != null, records);
            return channel;
        }

        private string storedToken(Channel channel, string name)
        {
            using (var props = actions.CreateSettings(plugin, channel, false))
                return props.GetProfileData<string>(props.ServiceId.ToString() + channel.Username, name);
        }

        private DmVideo addLiveVideo(string title)
        {
            lock (Dm.Sync)
            {
                DmVideo video = Dm.AddVideo(Dm.SignedInUserId);
                video.Title = title;
                video.Mode = "live";
                video.Channel = "videogames";
                video.Published = true;
                return video;
            }
        }

        [Fact]
        public void SignInStoresTheTokenOfTheAccount()
        {
            Channel channel = addSignedInOutput();

            Assert.Equal("standin_streamer", channel.Username);
            TokenGrant grant = standIn.Tokens.Find("dailymotion", storedToken(channel, "access_token"));
            Assert.NotNull(grant);
            Assert.Equal(Dm.SignedInUserId, grant.Subject);
            Assert.Equal(Dm.SignedInUserId, storedToken(channel, "uid"));
        }

        [Fact]
        public void SavingCreatesTheLiveVideoAndGoLiveReturnsItsRtmpAddressAndStreamName()
        {
            Channel channel = addSignedInOutput();

            DmVideo video = Dm.Videos.Single();
            Assert.Equal("live", video.Mode);
            Assert.Equal("standin_streamer Live", video.Title);
            Assert.Equal("videogames", video.Channel);
            Assert.Equal(video.Id, channel.GetRtmpConfig("videoId"));

            GoLiveResult result = actions.GoLive(channel);
            Assert.True(result.Success, records);
            Assert.Equal("rtmp://127.0.0.1:" + standIn.Port + "/publish-dm", result.RtmpUrl);
            Assert.Equal(video.Id + "?auth=" + video.StreamKey, result.StreamName);
        }

        [Fact]
        public void AnExpiredTokenIsRefreshedAndStored()
        {
            Dm.TokenLifetimeSeconds = 4;
            Channel channel = addSignedInOutput();
            string first = storedToken(channel, "access_token");
            Dm.TokenLifetimeSeconds = 3600;
            Thread.Sleep(TimeSpan.FromSeconds(4.5));
            Assert.Null(standIn.Tokens.Find("dailymotion", first));

            GoLiveResult result = actions.GoLive(channel);

            Assert.True(result.Success, records);
            string refreshed = storedToken(channel, "access_token");
            Assert.NotEqual(first, refreshed);
            Assert.NotNull(standIn.Tokens.Find("dailymotion", refreshed));
        }

        [Fact]
        public void TheAudienceOfTheLiveVideoIsTheViewerCount()
        {
            Channel channel = addSignedInOutput();
            DmVideo video = Dm.Videos.Single();
            lock (Dm.Sync)
            {
                video.OnAir = true;
                video.Audience = 42;
            }

            using (var props = actions.CreateSettings(plugin, channel, false))
            {
                IStreamStat stat = props.CreateStreamMonitor(channel.StreamChannel);
                Assert.True(stat.SupportViewerCount);
                stat.Start();
                try
                {
                    var until = DateTime.UtcNow.AddSeconds(30);
                    while (stat.Viewers == 0 && DateTime.UtcNow < until)
                        Thread.Sleep(100);
                    Assert.Equal(42, stat.Viewers);
                }
                finally
                {
                    stat.Stop();
                }
            }
        }

        [Fact]
        public void DeleteVideosRemovesTheChosenVideos()
        {
            DmVideo first = addLiveVideo("First");
            DmVideo second = addLiveVideo("Second");
            DmVideo kept = addLiveVideo("Kept");

            // The delete button that the start argument showdeletevideosbuttonfordm shows, pressed;
            // in its dialog two videos are chosen and deleted, then it is closed.
            string[] steps = signIn.Concat(new[]
            {
                "frmDailyMotion:btnDeleteVideos",
                "DeleteVideos:videos=" + first.Id + " - First",
                "DeleteVideos:btnDeleteSelected",
                "DeleteVideos:videos=",
                "DeleteVideos:close",
            }).ToArray();
            var show = new System.Windows.Forms.Timer { Interval = 50 };
            show.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<global::DailyMotion.frmDailyMotion>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                show.Dispose();
                form.Controls.Find("btnDeleteVideos", true).Single().Visible = true;
            };
            show.Start();
            addOutput(steps, ok: false);

            Assert.Null(Dm.Video(first.Id));
            Assert.NotNull(Dm.Video(second.Id));
            Assert.NotNull(Dm.Video(kept.Id));
        }

        [Fact]
        public void TheWizardTestsTheBandwidthThroughTheHostAndAppliesTheResolutionAndFrameRate()
        {
            host.Settings.Set("framerate", "60");
            // Finish once the bandwidth test is done (Next is enabled again on the test's page); the
            // wizard is closed if that doesn't come.
            var until = DateTime.UtcNow.AddSeconds(120);
            var finish = new System.Windows.Forms.Timer { Interval = 200 };
            finish.Tick += (s, e) =>
            {
                var wizard = Application.OpenForms.OfType<global::DailyMotion.AutoSetup>().FirstOrDefault(f => f.Visible);
                var next = wizard == null ? null : (Button)wizard.Controls.Find("btnNext", true).Single();
                if (next != null && DateTime.UtcNow > until)
                    wizard.Close();
                else if (next != null && next.Enabled && next.Text == "Finish")
                {
                    finish.Dispose();
                    next.PerformClick();
                }
            };
            finish.Start();
            Channel channel = addOutput(new[] { "AutoSetup:btnAuthorize" });
            finish.Dispose();

            // The test streamed to the private test video at the automatic server, which took the
            // connection; nothing was measured (no encoder), so the smallest resolution is applied.
            Assert.True(channel != null, records);
            Assert.Contains("broadcast started: DailyMotion - QuameLix Bandwidth Test", records);
            Assert.Contains("bandwidth test connection: rtmp://127.0.0.1:" + standIn.Port + "/publish-dm: accepted", records);
            Assert.Equal("640,360", host.Settings.Get("resolution"));
            Assert.Equal("30", host.Settings.Get("framerate"));
            Assert.Equal("700k", channel.MaxBitrate);
        }

        [Fact]
        public void AnAdBreakIsRefusedWithoutALicence()
        {
            // A partner's live video on air: only the licence, which the host hasn't, is missing.
            Channel channel = addSignedInOutput();
            DmVideo video = Dm.Videos.Single();
            lock (Dm.Sync)
            {
                Dm.Account(Dm.SignedInUserId).Partner = true;
                video.OnAir = true;
            }
            Assert.True(actions.GoLive(channel).Success, records);

            ushort length = 30;
            Assert.False(actions.ShowAds(channel, ref length));

            // Refused before the number of ads is asked for and before the service is called.
            Assert.Contains(host.Records, r => r.Contains("ad break") && r.Contains("refused"));
            Assert.DoesNotContain(host.Records, r => r.StartsWith("input"));
            Assert.Null(video.AdBreakEnd);
        }

        [Fact]
        public void AnInvalidSaveShowsTheServicesErrorMessage()
        {
            // The category chosen in the dialog is no longer one of the service's.
            Channel channel = addOutput(signIn, form =>
            {
                lock (Dm.Sync)
                    Dm.Categories.Remove("videogames");
            });

            Assert.Null(channel);
            Assert.Contains("The Dailymotion server returned an error: channel: no such channel videogames", records);
            Assert.Empty(Dm.Videos);
        }
    }
}
