// Part of the web stand-in (stubs/WebStandIn): the IVS ingest service that the JalroFen output calls
// (ingest.contribute.live-video.net). The ingest list (GET /api/v2/ingests) is built from the
// stand-in's ingest locations. GetClientConfiguration (POST /api/v3/GetClientConfiguration) works out
// the answer from what the client sends: an encoder ladder from its canvas, frame rate, track limit and
// bandwidth cap, its audio tracks, and the ingest endpoints of the default location carrying the stream
// key sent; each configuration that it issues is kept (IvsState.Issued) under its config_id. A request
// without a stream key, or without a codec that the ladder uses (h264), is answered with an error status.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WebStandIn.Services
{
    public sealed class Ivs : IService
    {
        private const string Host = "ingest.contribute.live-video.net";
        private const int DefaultMaxVideoTracks = 3;
        private const int MinTrackKbps = 300;
        private const int MaxTrackKbps = 8000;
        private static readonly int[] LadderHeights = { 1080, 720, 480, 360, 160 };

        public void Register(Router router)
        {
            router.Map(Host, "GET", "/api/v2/ingests", Ingests);
            router.Map(Host, "POST", "/api/v3/GetClientConfiguration", GetClientConfiguration);
            router.Map(Host, "/", r => Response.Error(404, "not_found", "No such API"));
        }

        public sealed class IvsIngest
        {
            public string Id;
            public string Name;
            public string HostName;
            public int Priority;
            public bool Default;

            public string UrlTemplate => "rtmp://" + HostName + "/app/{stream_key}";
            public string UrlTemplateSecure => "rtmps://" + HostName + ":443/app/{stream_key}";
        }

        /// <summary>A configuration issued by GetClientConfiguration.</summary>
        public sealed class IssuedConfiguration
        {
            public Guid ConfigId;
            public string Authentication;
            public JObject Request;
            public JObject Answer;
        }

        /// <summary>The stand-in's IVS: its ingest locations and the configurations it issued.</summary>
        public sealed class IvsState
        {
            public readonly object Sync = new object();

            public readonly List<IvsIngest> IngestList = new List<IvsIngest>
            {
                new IvsIngest { Id = "1", Name = "US West: San Francisco, CA", HostName = "sfo.contribute.live-video.net", Priority = 1, Default = true },
                new IvsIngest { Id = "2", Name = "US East: Ashburn, VA", HostName = "iad.contribute.live-video.net", Priority = 2 },
                new IvsIngest { Id = "3", Name = "Europe: Frankfurt, DE", HostName = "fra.contribute.live-video.net", Priority = 3 },
            };

            public readonly List<IssuedConfiguration> Issued = new List<IssuedConfiguration>();

            public IssuedConfiguration Find(Guid configId) => Issued.FirstOrDefault(c => c.ConfigId == configId);
        }

        private static Response Ingests(Request r)
        {
            IvsState state = r.StandIn.State<IvsState>();
            var list = new JArray();
            lock (state.Sync)
            {
                foreach (IvsIngest i in state.IngestList.OrderBy(i => i.Priority))
                {
                    list.Add(new JObject
                    {
                        ["_id"] = i.Id,
                        ["availability"] = 1.0,
                        ["default"] = i.Default,
                        ["name"] = i.Name,
                        ["priority"] = i.Priority,
                        ["url_template"] = i.UrlTemplate,
                        ["url_template_secure"] = i.UrlTemplateSecure,
                    });
                }
            }
            return Response.Json(200, new JObject { ["ingests"] = list });
        }

        private static Response GetClientConfiguration(Request r)
        {
            var body = r.Json() as JObject;
            if (body == null)
                return status(400, "error", "The request body is not a JSON object.");

            string key = (string)body["authentication"];
            if (string.IsNullOrEmpty(key))
                return status(200, "error", "The stream key is missing.");
            var codecs = body.SelectToken("client.supported_codecs") as JArray;
            if (codecs != null && !codecs.Any(c => string.Equals((string)c, "h264", StringComparison.OrdinalIgnoreCase)))
                return status(200, "error", "None of the client's codecs can be used (h264 is needed).");

            JToken prefs = body["preferences"] ?? new JObject();
            int width = (int?)prefs["width"] ?? 0, height = (int?)prefs["height"] ?? 0;
            int num = (int?)prefs.SelectToken("framerate.numerator") ?? 0, den = (int?)prefs.SelectToken("framerate.denominator") ?? 1;
            if (width <= 0 || height <= 0 || num <= 0 || den <= 0)
                return status(200, "error", "The output resolution and frame rate are needed.");
            int maxTracks = (int?)prefs["maximum_video_tracks"] ?? DefaultMaxVideoTracks;
            int? maxKbps = (int?)prefs["maximum_streaming_bandwidth"];
            if (maxKbps.HasValue && maxKbps.Value < MinTrackKbps)
                return status(200, "error", string.Format(CultureInfo.InvariantCulture, "The maximum streaming bandwidth ({0} kbps) is below the lowest track's {1} kbps.", maxKbps.Value, MinTrackKbps));

            List<int[]> tracks = ladder(width, height, (double)num / den, Math.Max(1, maxTracks), maxKbps);
            var encoders = new JArray();
            foreach (int[] t in tracks)
            {
                encoders.Add(new JObject
                {
                    ["type"] = "h264_nvenc",
                    ["width"] = t[0],
                    ["height"] = t[1],
                    ["framerate"] = new JObject { ["numerator"] = num, ["denominator"] = den },
                    ["gpu_scale_type"] = "GPU_SCALE_TYPE_BICUBIC",
                    ["settings"] = new JObject
                    {
                        ["bitrate"] = t[2],
                        ["keyint_sec"] = 2,
                        ["rate_control"] = "CBR",
                        ["profile"] = "high",
                        ["preset2"] = "p5",
                        ["tune"] = "hq",
                        ["psycho_aq"] = true,
                        ["lookahead"] = false,
                        ["bf"] = 2,
                    },
                });
            }

            var live = new JArray { audioTrack(1, 160) };
            var audio = new JObject { ["live"] = live };
            if ((bool?)prefs["vod_track_audio"] == true)
                audio["vod"] = new JArray { audioTrack(2, 160) };

            IvsState state = r.StandIn.State<IvsState>();
            var issued = new IssuedConfiguration { ConfigId = Guid.NewGuid(), Authentication = key, Request = body };
            JArray endpoints;
            lock (state.Sync)
            {
                IvsIngest ingest = state.IngestList.FirstOrDefault(i => i.Default) ?? state.IngestList.OrderBy(i => i.Priority).First();
                endpoints = new JArray
                {
                    new JObject { ["protocol"] = "RTMP", ["url_template"] = ingest.UrlTemplate, ["authentication"] = key },
                    new JObject { ["protocol"] = "RTMPS", ["url_template"] = ingest.UrlTemplateSecure, ["authentication"] = key },
                };
            }

            var answer = new JObject
            {
                ["meta"] = new JObject
                {
                    ["service"] = (string)body["service"] ?? "IVS",
                    ["schema_version"] = (string)body["schema_version"] ?? "",
                    ["config_id"] = issued.ConfigId.ToString("D"),
                },
                ["encoder_configurations"] = encoders,
                ["audio_configurations"] = audio,
                ["ingest_endpoints"] = endpoints,
            };
            issued.Answer = answer;
            lock (state.Sync)
                state.Issued.Add(issued);
            return Response.Json(200, answer);
        }

        /// <summary>
        /// The tracks, highest first, as {width, height, kbps}: the requested size, then the ladder's
        /// lower heights at the same aspect ratio, at most maxTracks of them. The bitrate follows the
        /// pixel rate (0.05 bit a pixel, in steps of 100 kbps, 300 to 8000 kbps). Under a bandwidth cap
        /// the highest tracks are dropped until the rest fit, and a single track is held to the cap.
        /// </summary>
        private static List<int[]> ladder(int width, int height, double fps, int maxTracks, int? maxKbps)
        {
            var tracks = new List<int[]> { new[] { width, height, kbps(width, height, fps) } };
            foreach (int h in LadderHeights.Where(h => h < height))
            {
                if (tracks.Count >= maxTracks)
                    break;
                int w = (int)Math.Round((double)width * h / height / 2) * 2;
                tracks.Add(new[] { w, h, kbps(w, h, fps) });
            }
            if (maxKbps.HasValue)
            {
                while (tracks.Count > 1 && tracks.Sum(t => t[2]) > maxKbps.Value)
                    tracks.RemoveAt(0);
                if (tracks[0][2] > maxKbps.Value)
                    tracks[0][2] = maxKbps.Value;
            }
            return tracks;
        }

        private static int kbps(int width, int height, double fps)
        {
            int k = (int)Math.Round(width * (double)height * fps * 0.05 / 1000 / 100) * 100;
            return Math.Min(MaxTrackKbps, Math.Max(MinTrackKbps, k));
        }

        private static JObject audioTrack(int trackId, int kbps) => new JObject
        {
            ["codec"] = "aac",
            ["track_id"] = trackId,
            ["channels"] = 2,
            ["settings"] = new JObject { ["bitrate"] = kbps },
        };

        private static Response status(int code, string result, string message)
        {
            return Response.Json(code, new JObject { ["status"] = new JObject { ["result"] = result, ["html_en_us"] = message } });
        }
    }
}
