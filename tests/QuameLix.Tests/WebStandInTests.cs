using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using QuameLix.ControlLibrary.Classes;
using WebStandIn;
using Xunit;

namespace QuameLix.Tests
{
    public class WebStandInTests : IDisposable
    {
        // PLUGINAUTHCBURL's default, the product's sign-in callback page.
        private const string CallbackUrl = "https://shortlink.example/bc/auth";
        private readonly StandIn standIn = new StandIn();

        public WebStandInTests()
        {
            standIn.Start(0);
        }

        public void Dispose()
        {
            standIn.Dispose();
        }

        private HttpWebResponse get(string url, bool followRedirects = false)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Proxy = new WebProxy(standIn.ProxyUrl);
            request.AllowAutoRedirect = followRedirects;
            request.Timeout = 20000;
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // Error statuses arrive as a WebException. The response is returned so callers can
                // assert on its status.
                return (HttpWebResponse)ex.Response;
            }
        }

        private static string read(HttpWebResponse response)
        {
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        [Fact]
        public void HttpsRequestThroughProxyReachesItsHandlerOverTls()
        {
            standIn.Router.Map("api.standin-test.example", "GET", "/v1/echo",
                r => Response.Json(200, new JObject { ["scheme"] = r.Scheme, ["host"] = r.Host, ["q"] = r.Query["q"] }));

            var request = (HttpWebRequest)WebRequest.Create("https://api.standin-test.example/v1/echo?q=a%20b");
            request.Proxy = new WebProxy(standIn.ProxyUrl);
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                var cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(request.ServicePoint.Certificate);
                Assert.Contains("CN=api.standin-test.example", cert.Subject);
                Assert.Contains("CN=WebStandIn Test CA", cert.Issuer);
                var body = JObject.Parse(read(response));
                Assert.Equal("https", (string)body["scheme"]);
                Assert.Equal("api.standin-test.example", (string)body["host"]);
                // The %20 in the query reaches the handler decoded.
                Assert.Equal("a b", (string)body["q"]);
            }
        }

        [Fact]
        public void SignInRelayCarriesCodeToTheLocalListener()
        {
            standIn.Router.Map("id.standin-test.example", "GET", "/oauth/authorize", r => r.StandIn.SignIn.Authorize(r, "test", "42"));
            string content = null;
            var received = new ManualResetEventSlim();
            var handler = new ExternalAuthHandler();
            // The listener calls this on its own thread, so the event signals the test thread.
            handler.OnAuthPostHandler = (param, body) => { content = body; received.Set(); };
            // An empty port means the listener did not start.
            string port = handler.StartPortListener("test", null, true);
            try
            {
                Assert.False(string.IsNullOrEmpty(port));
                // As the plug-ins build it: the state is the base64 of {"cbport":port}.
                string state = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"cbport\":" + port + "}"));
                string authUrl = "https://id.standin-test.example/oauth/authorize?response_type=code&client_id=client1&redirect_uri="
                    + Uri.EscapeDataString(CallbackUrl) + "&state=" + Uri.EscapeDataString(state);

                // The browser's part: follow the redirect from the sign-in page to the callback page.
                using (var page = get(authUrl, true))
                    Assert.Equal(HttpStatusCode.OK, page.StatusCode);
                // The callback page has to post to the local listener within ten seconds.
                Assert.True(received.Wait(10000));

                var result = JObject.Parse(content);
                // The state must come back unchanged for the plug-in to accept the code.
                Assert.Equal(state, (string)result["state"]);
                // Redeeming requires the same client id and redirect URI as the authorize request.
                AuthCode code = standIn.SignIn.Redeem("test", (string)result["code"], "client1", CallbackUrl, null);
                Assert.NotNull(code);
                Assert.Equal("42", code.Subject);
                // A code is taken once.
                Assert.Null(standIn.SignIn.Redeem("test", (string)result["code"], "client1", CallbackUrl, null));
            }
            finally
            {
                handler.Close();
            }
        }

        [Fact]
        public void FrameworkSocialTokenLookupsReachTheBackendsLinkedAccounts()
        {
            // The product's web site links a social account to the app token's product account.
            var link = (HttpWebRequest)WebRequest.Create("https://www.quamelix.example/api/auth/social");
            link.Proxy = new WebProxy(standIn.ProxyUrl);
            link.Method = "POST";
            link.ContentType = "application/json";
            // The app token names the product account that the social account gets linked to.
            link.Headers["Authorization"] = "token app1";
            byte[] body = Encoding.UTF8.GetBytes("{\"type\":\"twitch\",\"social_account_id\":\"77\",\"access_token\":\"tok77\",\"scopes\":\"user:read,channel:manage\",\"details\":{\"id\":\"77\",\"name\":\"Streamer\"}}");
            using (Stream s = link.GetRequestStream())
                s.Write(body, 0, body.Length);
            link.GetResponse().Close();

            IWebProxy saved = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy(standIn.ProxyUrl);
            try
            {
                var oauth = new BriviRa.Quamelix.AddinFramework.OAuth();
                var found = oauth.GetTokenDetails3(",app1", "twitch");
                Assert.Equal("tok77", found.data.access_token);
                Assert.Equal("Streamer", found.data.detailsObj.name);
                Assert.Equal("tok77", oauth.GetTokenDetails4("app1", "twitch", "0", "77", true, "user:read").data.access_token);
                // A scope the token lacks, another app token or another service find nothing.
                Assert.Null(oauth.GetTokenDetails4("app1", "twitch", "0", "77", true, "user:read,bits:read"));
                Assert.Null(oauth.GetTokenDetails3("app2", "twitch"));
                Assert.Null(oauth.GetTokenDetails5("app1", "kick", null, null, false, null));
            }
            finally
            {
                WebRequest.DefaultWebProxy = saved;
            }
        }

        [Fact]
        public void UnknownHostOrPathOrCallbackWithoutPortAnswersAnError()
        {
            standIn.Router.Map("api.standin-test.example", "/v1/known", r => Response.Text(200, "known"));

            // A host with no handlers is answered with 502.
            using (var response = get("https://nowhere.standin-test.example/v1/known"))
                Assert.Equal(HttpStatusCode.BadGateway, response.StatusCode);
            using (var response = get("http://api.standin-test.example/v1/unknown"))
                Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            // Paths match exactly: /v1/knownother is not served by the /v1/known handler.
            using (var response = get("https://api.standin-test.example/v1/knownother"))
                Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            // A state without cbport leaves the callback no port to relay to, so the answer is
            // 400.
            using (var response = get(CallbackUrl + "?code=abc&state=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes("{}")))))
                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }
    }
}
