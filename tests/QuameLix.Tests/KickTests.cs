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
using WebStandIn;
using Xunit;
using KickState = WebStandIn.Services.Kick.KickState;

namespace QuameLix.Tests
{
    /// <summary>
    /// Kick's jobs as the broadcaster stand-in runs them, against the web stand-in (its Kick handlers)
    /// reached through the proxy setting; the system browser is the web stand-in's xdg-open.
    /// </summary>
    public class KickTests : PluginHostTestBase
    {
        public KickTests() : base("Kick", "kick-tests-")
        {
        }

        private KickState Kick => standIn.State<KickState>();

        private WebStandIn.Services.Kick.KickAccount Account => Kick.Account(Kick.SignedInUserId);

        /// <summary>Add output: the settings dialog, Authorize (sign-in in the browser), OK.</summary>
        private Channel addSignedInOutput()
        {
            Exception error = null;
            Channel channel = actions.AddOutput(plugin, null, form =>
            {
                try
                {
                    click(form, "btnAuthorize");
                    HostActions.Accept(form);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                HostActions.Cancel(form);
            });
            Assert.Null(error);
            // On refusal, the host's records show why.
            Assert.True(channel != null, string.Join(Environment.NewLine, host.Records));
            return channel;
        }

        private static void click(Form form, string name)
        {
            var button = (Button)form.Controls.Find(name, true).Single();
            button.PerformClick();
        }

        private string storedToken(Channel channel, string name)
        {
            // A fresh settings object per read, so the value is what the profile stored.
            using (var props = actions.CreateSettings(plugin, channel, false))
                return props.GetProfileData<string>(props.ProfileId2, name);
        }

        [Fact]
        public void SignInStoresTheTokenAndTheUserAndLoadsTheChannel()
        {
            Channel channel = addSignedInOutput();

            Assert.Equal(Account.Name, channel.Username);
            Assert.Equal(Account.IngestUrl, channel.RtmpUrl);
            Assert.Equal(Account.StreamKey, channel.StreamName);
            // The AAC stereo format with the default bitrate of the provider's list.
            Assert.Equal("17", channel.AudioFormat);
            Assert.Equal("128000", channel.ABitRate);
            TokenGrant grant = standIn.Tokens.Find("kick", storedToken(channel, "access_token"));
            Assert.NotNull(grant);
            Assert.Equal(Kick.SignedInUserId.ToString(), grant.Subject);
        }

        [Fact]
        public void GoLiveWithThePrestreamDialogSetsTitleAndCategoryAndReturnsIngestAndKey()
        {
            Channel channel = addSignedInOutput();

            // When the prestream popup shows, its page is submitted as start-broadcast with this
            // form; %20 decodes to a space.
            using (PlayPageWhenShown("Kick.StreamPopup", "start-broadcast", "title=Endgame%20study&categoryId=45"))
            {
                GoLiveResult result = actions.GoLive(channel);
                Assert.True(result.Success, result.Exception?.ToString());
                Assert.Equal(Account.IngestUrl, result.RtmpUrl);
                Assert.Equal(Account.StreamKey, result.StreamName);
            }
            Assert.Equal("Endgame study", Account.StreamTitle);
            Assert.Equal(45, Account.CategoryId);
        }

        [Fact]
        public void AnExpiredTokenIsRefreshedBeforeTheCall()
        {
            // Two seconds so the token expires during the 3-second sleep; it is set back to 3600
            // before going live so the refreshed token stays valid.
            Kick.TokenLifetimeSeconds = 2;
            Channel channel = addSignedInOutput();
            string expired = storedToken(channel, "access_token");
            Thread.Sleep(3000);
            Assert.Null(standIn.Tokens.Find("kick", expired));
            Kick.TokenLifetimeSeconds = 3600;

            // Without the prestream dialog, go-live itself makes the call.
            host.SuppressPrestreamDialog = true;
            GoLiveResult result = actions.GoLive(channel);

            Assert.True(result.Success, result.Exception?.ToString());
            Assert.Equal(Account.StreamKey, result.StreamName);
            string refreshed = storedToken(channel, "access_token");
            Assert.NotEqual(expired, refreshed);
            Assert.NotNull(standIn.Tokens.Find("kick", refreshed));
        }

        [Fact]
        public void TheStreamMonitorPollsTheViewerCountOfTheLiveStream()
        {
            Channel channel = addSignedInOutput();
            lock (Kick.Sync)
            {
                foreach (var account in Kick.Accounts)
                {
                    account.IsLive = true;
                    account.StartedAt = DateTime.UtcNow;
                    // Other accounts get 500, so 37 shows the monitor asked about the signed-in
                    // user's stream.
                    account.ViewerCount = account.UserId == Kick.SignedInUserId ? 37 : 500;
                }
            }

            using (var props = actions.CreateSettings(plugin, channel, false))
            {
                var monitor = (BriviRa.StreamingSdk.StreamMonitor)props.CreateStreamMonitor(channel.StreamChannel);
                Assert.NotNull(monitor);
                // Polls every 100 ms; the loop below waits up to 100 × 100 ms = 10 s for a nonzero
                // count.
                monitor.Interval = 100;
                monitor.Start();
                try
                {
                    for (int i = 0; i < 100 && monitor.Viewers == 0; i++)
                        Thread.Sleep(100);
                    Assert.Equal(37, monitor.Viewers);
                }
                finally
                {
                    // In finally so polling never outlives the test.
                    monitor.Stop();
                }
            }
        }

        [Fact]
        public void CategoriesAreLookedUpByIdAndByName()
        {
            Channel channel = addSignedInOutput();
            using (var props = actions.CreateSettings(plugin, channel, false))
            {
                object auth = HostActions.GetAuth(props);
                MethodInfo byId = auth.GetType().GetMethod("GetCategory", BindingFlags.Instance | BindingFlags.NonPublic);
                MethodInfo byName = auth.GetType().GetMethod("GetCategories", BindingFlags.Instance | BindingFlags.NonPublic);
                // Loads the token before the lookups; the bool overload is picked by its
                // signature.
                auth.GetType().GetMethod("LoadTokenInfoAsNeeded", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(bool) }, null)
                    .Invoke(auth, new object[] { false });

                Assert.Equal("Chess", byId.Invoke(auth, new object[] { "45" }));
                // An unknown id is the API's error, which the lookup turns into no name.
                Assert.Null(byId.Invoke(auth, new object[] { "999" }));
                var found = ((System.Collections.IEnumerable)byName.Invoke(auth, new object[] { "chess", null })).Cast<object>()
                    .Select(c => (int)c.GetType().GetField("id").GetValue(c)).ToList();
                // Searching "chess" gives ids 45 then 46, in that order.
                Assert.Equal(new List<int> { 45, 46 }, found);
            }
        }

        [Fact]
        public void DeauthorizeRevokesTheTokenAndClearsTheStoredAccount()
        {
            Channel channel = addSignedInOutput();
            string token = storedToken(channel, "access_token");
            Assert.NotNull(standIn.Tokens.Find("kick", token));

            using (var props = actions.CreateSettings(plugin, channel, false))
            {
                // Shown so the click acts as on an open dialog; with an account stored, Authorize
                // signs out.
                props.Show();
                click(props, "btnAuthorize");
                props.Close();
            }

            Assert.Null(standIn.Tokens.Find("kick", token));
            Assert.True(string.IsNullOrEmpty(storedToken(channel, "access_token")));
            Assert.True(string.IsNullOrEmpty(storedToken(channel, "refresh_token")));
        }
    }
}
