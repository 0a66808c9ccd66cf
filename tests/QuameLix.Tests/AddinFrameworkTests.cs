/*
 * Exercises the add-in framework's own code with xUnit facts: channel lists and their XML round
 * trip, source configs read beside a DLL or from a .plg file, a provider's codec limits from its
 * config file, the ingest choice from ping rows, and the JSON, XML, encoder-parameter and escaping
 * helpers that plug-ins call. xUnit makes a new instance for every fact, so each test gets its own
 * temp folder, made in the constructor and deleted with its contents in Dispose. The file-based
 * tests write only inside that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using BriviRa.Quamelix.AddinFramework;
using Xunit;

namespace QuameLix.Tests
{
    // inside the namespace, so it wins over the QuameLix namespace's own Utils (009)
    using Utils = BriviRa.Quamelix.AddinFramework.Utils;

    /// <summary>
    /// The add-in framework (014) through its own code: channel lists, source configs, a provider's
    /// config file, the ingest choice from pings, and the helpers that the plug-ins call.
    /// </summary>
    public class AddinFrameworkTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form (32 hex digits, no dashes) keeps folders of tests running at the
        /// same time apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "addinfw-" + Guid.NewGuid().ToString("N"));

        public AddinFrameworkTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive delete also removes files the tests wrote, such as clock.xml and
            // fresh.xml.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ChannelList_RoundTripsThroughXml()
        {
            // The query gives name=value pairs; the test expects vbitrate=3000 to become
            // MaxBitrate "3000k", host to become RtmpUrl and key to become StreamName.
            var channel = Channel.CreateFromQuery("serviceName=Custom&name=Main&host=rtmp://ingest.example/app&key=abc123&vbitrate=3000&vwidth=1280&vheight=720");
            Assert.Equal("3000k", channel.MaxBitrate);
            var list = new ChannelList { channel };

            var loaded = new ChannelList();
            // A fresh list is filled only from the ToXml2 output, so every value checked below
            // must have survived the XML.
            loaded.FromXml(list.ToXml2());

            var ch = Assert.Single(loaded);
            Assert.Equal("Main", ch.Name);
            Assert.Equal("Custom", ch.ServiceName);
            Assert.Equal("rtmp://ingest.example/app", ch.RtmpUrl);
            Assert.Equal("abc123", ch.StreamName);
            Assert.Equal("3000k", ch.MaxBitrate);
            Assert.Equal(1280, ch.VideoWidth);
            Assert.Equal(720, ch.VideoHeight);
            // The default codec ("...&ex:preset:...") reads back as it was, and a save with no change is the same.
            Assert.Equal(list.DefaultCodec, loaded.DefaultCodec);
            // A second round trip compares XML text: loading and saving an unchanged list must
            // give the same string.
            var again = new ChannelList();
            again.FromXml(loaded.ToXml2());
            Assert.Equal(loaded.ToXml2(), again.ToXml2());
        }

        [Fact]
        public void ChannelList_SkipsChannelsWithoutServiceName()
        {
            var loaded = new ChannelList();
            // The first channel has no serviceName and must be dropped; Assert.Single also fails
            // if both were kept.
            loaded.FromXml("<channels><channel name=\"NoService\"/><channel name=\"Ok\" serviceName=\"Custom\"/></channels>");
            Assert.Equal("Ok", Assert.Single(loaded).Name);
        }

        [Fact]
        public void ChannelPropsForm1_FromHostArgs_BuildsItsControls()
        {
            // The arguments are built the way the host would pass them; the form is disposed by
            // the using block after its icon and controls are checked.
            var args = new ChannelPropsArgs { ShowWizardOnLoad = true, Channel = new Channel { Name = "Main" } };
            using (var form = new ChannelPropsForm1(args))
            {
                Assert.NotNull(form.Icon);
                Assert.NotEmpty(form.Controls.Cast<System.Windows.Forms.Control>());
            }
        }

        /// <summary>
        /// Shared by the two tests that read a source config from a file.
        /// </summary>
        private const string SourceXml = "<config><ProperName>Clock Source</ProperName><Name>clock</Name><Version>2.1.0.0</Version><CanPlay>true</CanPlay></config>";

        [Fact]
        public void SourceConfig_LoadsFromXmlBesideTheDll()
        {
            // The config sits beside the DLL under the same base name with .xml; the DLL itself is
            // never created.
            File.WriteAllText(Path.Combine(dir, "clock.xml"), SourceXml);
            var config = SourceConfig.LoadConfig(Path.Combine(dir, "clock.dll"));
            Assert.Equal("Clock Source", config.ProperName);
            Assert.Equal("2.1.0.0", config.Version);
            Assert.True(config.CanPlay);
        }

        [Fact]
        public void SourceConfig_LoadsFromLegacyPlgSection()
        {
            // For a DLL named legacy.plg.dll the config is expected in legacy.plg.plg, nested
            // inside its plugin_xml element.
            File.WriteAllText(Path.Combine(dir, "legacy.plg.plg"),
                "<plugin><name>x</name></plugin><plugin_xml>" + SourceXml + "</plugin_xml><customMarkups/>");
            var config = SourceConfig.LoadConfig(Path.Combine(dir, "legacy.plg.dll"));
            Assert.NotNull(config);
            Assert.Equal("Clock Source", config.ProperName);
        }

        [Fact]
        public void SourceConfig_WithoutFile_WritesDefaults()
        {
            // No config file exists yet: the test expects Name taken from the DLL's base name and
            // a fresh.xml written, which the second LoadConfig then reads back.
            string dll = Path.Combine(dir, "fresh.dll");
            var config = SourceConfig.LoadConfig(dll);
            Assert.Equal("fresh", config.Name);
            Assert.True(File.Exists(Path.Combine(dir, "fresh.xml")));
            Assert.Equal("fresh", SourceConfig.LoadConfig(dll).ProperName);
        }

        [Fact]
        public void OAuth_ReadsProviderCodecLimitsFromConfigFile()
        {
            string file = Path.Combine(dir, "Provider.config.xml");
            // "29.97|NTSC" gives a value and a label; the list repeats 30, and the asserts expect
            // it only once. The second resolution has no maxFPS.
            File.WriteAllText(file,
                "<config><videoCodecs>" +
                "<videoCodec name=\"H.264\" key=\"x264\" framerates=\"29.97|NTSC,30,60,30\" maxEncode=\"6000\" fpsWarnOnly=\"yes\">" +
                "<resolutions><resolution width=\"1280\" height=\"720\" desc=\"720p\" maxFPS=\"29.97\"/><resolution width=\"1920\" height=\"1080\" desc=\"1080p\"/></resolutions>" +
                "</videoCodec></videoCodecs></config>");
            var auth = new OAuth { ConfigFile = file };

            var res = auth.GetSupportedResolutions("x264");
            Assert.Equal(new[] { "720p", "1080p" }, res.Select(r => r.Desc));
            Assert.Equal(1920, res[1].Width);
            Assert.Equal(29.97m, res[0].MaxFPS);
            // The same codec is found by its key "x264" and by its name "H.264".
            Assert.Equal(new[] { 29.97m, 30m, 60m }, auth.GetSupportedFramerates("H.264"));
            bool warnOnly;
            Assert.Equal(new[] { "NTSC", "30", "60" }, auth.GetSupportedFramerates3("x264", out warnOnly).Keys);
            Assert.True(warnOnly);
            Assert.Equal(6000, auth.GetMaxEncode("x264"));
            // An unknown codec gives null resolutions and a max encode of 0.
            Assert.Null(auth.GetSupportedResolutions("other"));
            Assert.Equal(0, auth.GetMaxEncode("other"));
        }

        [Fact]
        public void PingThread_ChoosesFastestIngest()
        {
            // Each row is name, ping text as "time$colour", and the URL at index 4; "-- -- --"
            // marks an ingest with no answer. Near at 120 ms is the expected choice.
            PingThread.FindBestLocation(new[]
            {
                new[] { "Far", "", "350ms$red", "", "rtmp://far.example/app" },
                new[] { "Near", "", "120ms$green", "", "rtmp://near.example/app" },
                new[] { "Unknown", "", "-- -- --$gray", "", "rtmp://unknown.example/app" },
            });
            Assert.Equal("Near", PingThread.BestLocationName);
            Assert.Equal("rtmp://near.example/app", PingThread.BestLocationUrl);

            // nothing under 200 ms: the fastest under 1000 ms still wins
            PingThread.FindBestLocation(new[]
            {
                new[] { "Far", "", "650ms$red", "", "rtmp://far.example/app" },
                new[] { "Farther", "", "900ms$red", "", "rtmp://farther.example/app" },
            });
            // Far at 650 ms wins over Farther at 900 ms.
            Assert.Equal("Far", PingThread.BestLocationName);

            // no reachable ingest clears the choice
            PingThread.FindBestLocation(new[] { new[] { "Down", "", "-- -- --$gray", "", "rtmp://down.example/app" } });
            Assert.Null(PingThread.BestLocationUrl);
        }

        [Fact]
        public void PingThread_RecordsAReachableIngestAsASample()
        {
            // Port 0 lets the system pick a free port. The operating system completes connections
            // to a started listener without AcceptTcpClient, so every ping connects.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var store = new QuameLix.ControlLibrary.DisplayStore(1, 100, 1000);
                string[][] table = { new[] { "Local", "", "-- -- --$gray", "", "rtmp://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/app" } };
                // The table is passed by ref and row 0 is the one pinged; the store collects that
                // row's samples.
                var pinger = new PingThread(table[0], ref table, 0, 1000, 1, 100, false, false, store);
                // The worker gets three seconds to run its rounds before killBGWorker stops it.
                System.Threading.Thread.Sleep(3000);
                pinger.killBGWorker();

                // every round connects at once: none may count as a timeout
                Assert.NotEmpty(store.GetSamples(0));
                Assert.Equal(0, store.GetTimeouts(0));
            }
            finally
            {
                // In finally, so the port is released even when an assertion fails.
                listener.Stop();
            }
        }

        /// <summary>
        /// Public fields named like the JSON keys, so the helpers map them directly.
        /// </summary>
        private class Token
        {
            public string access_token;
            public int expires_in;
        }

        [Fact]
        public void Utils_Json_RoundTripsPluginValues()
        {
            // The quote in the value checks that it is escaped on the way out and restored on the
            // way in.
            string json = new Token { access_token = "t\"1", expires_in = 3600 }.ToJson();
            var back = json.FromJson<Token>();
            Assert.Equal("t\"1", back.access_token);
            Assert.Equal(3600, back.expires_in);

            var result = Utils.FromJson<OAuthResultXbcBeta>("{\"code\":\"c1\",\"state\":\"s\"}");
            Assert.Equal("c1", result.code);
            Assert.Null(result.error);
            // Empty input is expected to give null rather than an object.
            Assert.Null(Utils.FromJson<Token>(""));

            // Each pair splits at its first '=' only, so "code=x=y" keeps "x=y", and "flag" with
            // no '=' gets an empty value.
            Assert.Equal(new Dictionary<string, string> { { "client_id", "a" }, { "code", "x=y" }, { "flag", "" } },
                Utils.ToDictionary("client_id=a&code=x=y&flag", '&', '='));
        }

        [Fact]
        public void Utils_Xml_GetsAndSetsAttributes()
        {
            var doc = new XmlDocument();
            // Given a path on an empty document, SetAttribute creates /config/video and returns
            // the node; the second call overwrites the attribute through that node.
            XmlNode video = Utils.SetAttribute(doc, "/config/video", "codec", "x264");
            Utils.SetAttribute(doc, video, "codec", "nvenc");
            Assert.Equal("<config><video codec=\"nvenc\" /></config>", doc.OuterXml);
            Assert.Equal("nvenc", Utils.GetXmlValueDef(doc.SelectSingleNode("config/video"), "codec", "def"));
            Assert.Equal("def", Utils.GetXmlValueDef(doc.SelectSingleNode("config/video"), "missing", "def"));
            // A null node also yields the default.
            Assert.Equal("def", Utils.GetXmlValueDef(null, "codec", "def"));
        }

        [Fact]
        public void Utils_ParseEncoderParams_SplitsEncoderAndKeys()
        {
            string encoder;
            // The first '&' part is the encoder. Each later part splits at its last ':', so
            // "ex:preset:p4" gives key "ex:preset" and "ex:HevcFillerData::1" gives a key ending
            // in ':'.
            var p = Utils.ParseEncoderParams("libh264nvext&ex:preset:p4&b:3000000&ex:HevcFillerData::1", out encoder);
            Assert.Equal("libh264nvext", encoder);
            Assert.Equal("p4", p["ex:preset"]);
            Assert.Equal("3000000", p["b"]);
            Assert.Equal("1", p["ex:HevcFillerData:"]);

            // The filter gets the codec and each key; only keys it accepts are kept.
            var filtered = Utils.ParseEncoderParams("vce&ex:ENGINE:1&ex:other:2", out encoder, (codec, key) => key == "ex:ENGINE");
            Assert.Equal(new[] { "ex:ENGINE" }, filtered.Keys);

            // A null string gives an empty dictionary and a null encoder.
            Assert.Empty(Utils.ParseEncoderParams(null, out encoder));
            Assert.Null(encoder);
        }

        [Fact]
        public void Utils_SafeEscapeDataString_HandlesLongValues()
        {
            // A long value ending in a space and '&' must end in "%20%26" when escaped and
            // unescape back to exactly the same text.
            string longText = new string('a', 40000) + " &";
            string escaped = Utils.SafeEscapeDataString(longText);
            Assert.EndsWith("%20%26", escaped);
            Assert.Equal(longText, Utils.SafeUnescapeDataString(escaped));
        }
    }
}
