using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BroadcasterHost;
using GoogleServicesAPI.YouTube;
using Newtonsoft.Json.Linq;
using WebStandIn;
using Xunit;
using GoogleState = WebStandIn.Services.Google.GoogleState;

namespace QuameLix.Tests
{
    /// <summary>
    /// YouTube Live's jobs as the broadcaster stand-in runs them, and GoogleServicesAPI's upload, against
    /// the web stand-in (its Google handlers) reached through the proxy setting; the system browser is the
    /// web stand-in's xdg-open.
    /// </summary>
    public class YouTubeLiveTests : PluginHostTestBase
    {
        public YouTubeLiveTests() : base("YouTubeLive", "youtube-tests-")
        {
        }

        private GoogleState Google => standIn.State<GoogleState>();

        private string Log => string.Join(Environment.NewLine, host.Records);

        /// <summary>Add output: the settings dialog, Authorize (sign-in in the browser), OK.</summary>
        private Channel addSignedInOutput()
        {
            // An exception in the dialog callback is kept here and asserted after AddOutput
            // returns, so it fails the test instead of being lost inside the dialog.
            Exception error = null;
            Channel channel = actions.AddOutput(plugin, null, form =>
            {
                try
                {
                    ((Button)form.Controls.Find("btnAuthorize", true).Single()).PerformClick();
                    HostActions.Accept(form);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                // Cancel follows in every case, so an exception during Authorize or Accept still
                // asks the dialog to close.
                HostActions.Cancel(form);
            });
            Assert.Null(error);
            Assert.True(channel != null, Log);
            return channel;
        }

        /// <summary>
        /// The default is the query the popup page would send: title "Endgame study" (the %20 is a
        /// space), unlisted privacy and endStreamEvent=true, which
        /// GoLiveCreatesAndBindsABroadcastAndStreamAndReturnsTheIngest checks.
        /// </summary>
        private GoLiveResult goLive(Channel channel, string param = "title=Endgame%20study&privacy=unlisted&endStreamEvent=true")
        {
            // The timer is started before GoLive so it can catch the popup while GoLive runs, and
            // the using block disposes it once GoLive returns.
            using (PlayPageWhenShown("YouTubeLive.StreamPopup2", "start-broadcast", param))
                return actions.GoLive(channel);
        }

        /// <summary>What the encoder's push to the ingest does: the stream receives, with viewers watching.</summary>
        private void streamReceives(string streamName, int viewers)
        {
            lock (Google.Sync)
            {
                // The stream is matched by the stream name go-live returned; Single throws unless
                // exactly one stream has that name.
                JObject stream = Google.Streams.Single(s => (string)s["cdn"]["ingestionInfo"]["streamName"] == streamName);
                // An active stream status lets the monitor's transition to live succeed, and
                // _viewers is the count the monitor later reads.
                stream["status"]["streamStatus"] = "active";
                stream["_viewers"] = viewers;
            }
        }

        private static global::YouTubeLive.StreamMonitor monitorOf(GoLiveResult result)
        {
            // The monitor is built from the settings object that go-live left in the result; both
            // casts throw if the plug-in hands back other types.
            var props = (ChannelProps)result.Args.formToBeDisposed;
            return (global::YouTubeLive.StreamMonitor)props.CreateStreamMonitor(result.Channel.StreamChannel);
        }

        [Fact]
        public void SignInStoresTheTokensAndTheProfile()
        {
            Channel channel = addSignedInOutput();

            Assert.Equal(Google.SignedIn.Name, channel.Username);
            ServiceProperties account = storedAccount(channel);
            TokenGrant grant = standIn.Tokens.Find("google", account.GetStringProperty("access_token"));
            Assert.NotNull(grant);
            Assert.Equal(Google.SignedInSubject, grant.Subject);
            // The ?? "" keeps a missing refresh token from being passed as a null key, so the
            // assertion fails instead of throwing.
            Assert.True(Google.RefreshTokens.ContainsKey(account.GetStringProperty("refresh_token") ?? ""));
        }

        [Fact]
        public void ASignInWithANewCodeReadsTheNewAccountsProfile()
        {
            TokenGrant grant = standIn.Tokens.Issue("google", "test-client", Google.SignedInSubject, "https://www.googleapis.com/auth/youtube");
            var client = new YouTubeClient("QuameLix Tests", "test-client", "test-secret", grant.AccessToken, grant.RefreshToken,
                DateTime.UtcNow, DateTime.UtcNow.AddHours(1));
            Assert.Equal("Stand-in Streamer", client.GoogleProfile.DisplayName);
            // Switching the signed-in subject to the second account makes the authorization page
            // issue a code for that account.
            Google.SignedInSubject = Google.Accounts[1].Subject;
            var request = (HttpWebRequest)WebRequest.Create(client.GetAuthorizationUri());
            // Redirects are not followed, so the Location header carrying the code can be read
            // from the response.
            request.AllowAutoRedirect = false;
            string location;
            using (var response = request.GetResponse())
                location = response.Headers["Location"];

            // The code is taken from the redirect's query and unescaped before Authorize exchanges
            // it; the profile must then be the new account's.
            Assert.True(client.Authorize(Uri.UnescapeDataString(Regex.Match(location, "[?&]code=([^&]+)").Groups[1].Value)));
            Assert.Equal("Other Creator", client.GoogleProfile.DisplayName);
        }

        private ServiceProperties storedAccount(Channel channel)
        {
            // The account list is read from share-service data keyed by the GUID's string form
            // followed by "accounts".
            var accounts = ServicePropertiesList.Deserialize(host.LoadShareServiceData(new Guid("6CAFFE7A-3C74-4eab-960E-48E944BF5CA8").ToString() + "accounts"));
            return accounts.Single(a => a.GetStringProperty("username") == channel.Username);
        }

        [Fact]
        public void AnExpiredTokenIsRefreshedSilentlyAndStoredAgain()
        {
            // A 2-second lifetime and a 3-second sleep leave the stored token expired. The
            // lifetime is then raised so the refreshed token stays valid for the rest of the test.
            Google.TokenLifetimeSeconds = 2;
            Channel channel = addSignedInOutput();
            string expired = storedAccount(channel).GetStringProperty("access_token");
            Thread.Sleep(3000);
            Assert.Null(standIn.Tokens.Find("google", expired));
            Google.TokenLifetimeSeconds = 3600;

            GoLiveResult result = goLive(channel);

            Assert.True(result.Success, Log);
            string refreshed = storedAccount(channel).GetStringProperty("access_token");
            Assert.NotEqual(expired, refreshed);
            Assert.NotNull(standIn.Tokens.Find("google", refreshed));
        }

        [Fact]
        public void GoLiveCreatesAndBindsABroadcastAndStreamAndReturnsTheIngest()
        {
            Channel channel = addSignedInOutput();

            GoLiveResult result = goLive(channel);

            // The failure message puts any exception from go-live ahead of the host records.
            Assert.True(result.Success, (result.Exception?.ToString() ?? "") + Log);
            JObject broadcast = Google.Broadcasts.Single();
            JObject stream = Google.Streams.Single();
            Assert.Equal("Endgame study", (string)broadcast["snippet"]["title"]);
            Assert.Equal("unlisted", (string)broadcast["status"]["privacyStatus"]);
            // The broadcast must be bound to the stream that was created; its ingest address and
            // stream name are what go-live returns.
            Assert.Equal((string)stream["id"], (string)broadcast["contentDetails"]["boundStreamId"]);
            Assert.Equal("ready", (string)broadcast["status"]["lifeCycleStatus"]);
            Assert.Equal((string)stream["cdn"]["ingestionInfo"]["ingestionAddress"], result.RtmpUrl);
            Assert.Equal((string)stream["cdn"]["ingestionInfo"]["streamName"], result.StreamName);
            Assert.Equal((string)broadcast["id"], result.Channel.GetRtmpConfig("videoId"));
        }

        [Fact]
        public void TheMonitorMovesTheBoundBroadcastToLiveAndReadsItsViewers()
        {
            Channel channel = addSignedInOutput();
            GoLiveResult result = goLive(channel);
            Assert.True(result.Success, Log);
            var monitor = monitorOf(result);

            // Not receiving yet: the transition is refused and the broadcast stays ready.
            monitor.ManageStatus();
            Assert.Equal("ready", (string)Google.Broadcasts.Single()["status"]["lifeCycleStatus"]);

            // Once the stream is active with 42 viewers, the next pass may move the broadcast to
            // live.
            streamReceives(result.StreamName, 42);
            monitor.ManageStatus();
            Assert.Equal("live", (string)Google.Broadcasts.Single()["status"]["lifeCycleStatus"]);
            // The count is asserted only after two more passes, with the broadcast already live.
            monitor.ManageStatus();
            monitor.ManageStatus();
            Assert.Equal(42, monitor.Viewers);
        }

        [Fact]
        public void AfterStopTheBroadcastIsCompleteAndTheStreamGone()
        {
            Channel channel = addSignedInOutput();
            GoLiveResult result = goLive(channel);
            Assert.True(result.Success, Log);
            // The stream receives and one monitor pass runs before Stop, so Stop acts on a live
            // broadcast. Stop must complete that broadcast and delete its stream.
            streamReceives(result.StreamName, 3);
            monitorOf(result).ManageStatus();

            actions.Stop(channel);

            Assert.Equal("complete", (string)Google.Broadcasts.Single()["status"]["lifeCycleStatus"]);
            Assert.Empty(Google.Streams);
        }

        [Fact]
        public void AFailedApiCallShowsItsReason()
        {
            Channel channel = addSignedInOutput();
            Google.SignedIn.LiveStreamingEnabled = false;

            GoLiveResult result = goLive(channel);

            Assert.False(result.Success);
            Assert.True(host.Records.Any(r => r.StartsWith("message:") && r.Contains("liveStreamingNotEnabled")), Log);
            Assert.Empty(Google.Broadcasts);
        }

        [Fact]
        public void ANewEventIsCreatedWhenTheEventListFailedToLoad()
        {
            Channel channel = addSignedInOutput();
            // This route maps a 403 onto the broadcast list request. Go-live must still succeed by
            // creating a new event with the popup's title.
            standIn.Router.Map("www.googleapis.com", "GET", new Regex("^/youtube/v3/liveBroadcasts$"),
                r => Response.Error(403, "forbidden", "The event list is refused."));

            GoLiveResult result = goLive(channel);

            Assert.True(result.Success, Log);
            Assert.Equal("Endgame study", (string)Google.Broadcasts.Single()["snippet"]["title"]);
        }

        [Fact]
        public void AFileUploadsInChunksWithProgressAndLandsAsAVideo()
        {
            TokenGrant grant = standIn.Tokens.Issue("google", "test-client", Google.SignedInSubject, "https://www.googleapis.com/auth/youtube.upload");
            var client = new YouTubeClient("QuameLix Tests", "test-client", "test-secret", grant.AccessToken, grant.RefreshToken,
                DateTime.UtcNow, DateTime.UtcNow.AddHours(1));
            string file = Path.Combine(dataDir, "clip.mp4");
            Directory.CreateDirectory(dataDir);
            // 700 KiB of bytes from a fixed seed (7) give the same file on every run.
            var bytes = new byte[700 * 1024];
            new Random(7).NextBytes(bytes);
            File.WriteAllBytes(file, bytes);

            var progress = new List<long>();
            var done = new ManualResetEventSlim();
            Google.Apis.YouTube.v3.Data.Video uploaded = null;
            // The handlers lock the list because they may run on another thread than the test.
            client.OnVideoUploadProgress += u => { lock (progress) progress.Add(u.BytesSent); };
            client.OnVideoUploadCompleted += (u, video) => { uploaded = video; done.Set(); };

            IUploadInstance upload = client.BeginUploadVideo(file,
                new VideoProperties { Title = "Rook endings", CategoryId = "27", Privacy = YouTubeClient.YouTubeVideoPrivacy.Unlisted },
                new UploadVideoOptions());

            Assert.NotNull(upload);
            // The completion event is awaited for at most 60 seconds, and the client's last
            // exception is shown if it never fires.
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)), client.LastException?.ToString());
            Assert.Equal(bytes.Length, upload.ContentLength);
            // At least two progress reports strictly between 0 and 716800 bytes show the file went
            // up in more than one chunk.
            Assert.True(progress.Count(p => p > 0 && p < bytes.Length) >= 2, string.Join(",", progress));
            JObject video = Google.Video(uploaded.Id);
            Assert.Equal("Rook endings", (string)video["snippet"]["title"]);
            Assert.Equal("unlisted", (string)video["status"]["privacyStatus"]);
            Assert.Equal(bytes.Length, (long)video["_size"]);
        }
    }
}
