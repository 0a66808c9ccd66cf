using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BriviRa.Quamelix.AddinFramework;
using Xunit;

namespace QuameLix.Tests
{
    /// <summary>
    /// The custom RTMP (015) and local recording (016) outputs, scripted through the broadcaster
    /// stand-in's command line as a run of the program: add-output fills and accepts the plug-in's
    /// settings dialog, go-live asks the plug-in's IAuth for the RTMP URL and stream name.
    /// </summary>
    public class HostAndCustomOutputsTests : IDisposable
    {
        private static readonly string binDir = Path.GetDirectoryName(typeof(HostAndCustomOutputsTests).Assembly.Location);
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "host-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }

        private string Run(int expectedExit, params string[] args)
        {
            // Each argument is quoted, so "Scene 2" reaches the program as one argument.
            var psi = new ProcessStartInfo("mono", "BroadcasterHost.exe " + string.Join(" ", args.Select(a => "\"" + a + "\"").ToArray()) + " --data \"" + dataDir + "\"")
            {
                WorkingDirectory = binDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Mono maps file paths case-insensitively, whatever their case in the program.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                // Stderr is read asynchronously while stdout is read to its end, so neither pipe
                // can fill up and block the child.
                var stderr = p.StandardError.ReadToEndAsync();
                string stdout = p.StandardOutput.ReadToEnd();
                // A run taking over 120 s is killed and fails the test.
                if (!p.WaitForExit(120000))
                {
                    p.Kill();
                    throw new TimeoutException("BroadcasterHost " + string.Join(" ", args));
                }
                Assert.True(expectedExit == p.ExitCode, "exit " + p.ExitCode + "\n" + stdout + stderr.Result);
                return stdout;
            }
        }

        private static string Line(string output, string prefix)
        {
            // Returns the last matching line with the prefix removed, or null when no line
            // matches. The '\r' of CRLF output is removed.
            return output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length)).LastOrDefault();
        }

        private Channel SavedChannel(string serviceName)
        {
            var list = new ChannelList();
            list.FromXml(File.ReadAllText(Path.Combine(dataDir, "channels.xml")), false, true);
            // Exactly one saved channel of that service must exist.
            return list.Single(c => c.ServiceName == serviceName);
        }

        private string LocalData(string key)
        {
            return Line(File.ReadAllText(Path.Combine(dataDir, "localdata.settings")), key + "=");
        }

        [Theory]
        [InlineData("rtmp://live.example.test/app", "key-123", "rtmp")]
        [InlineData("srt://ingest.example.test:9000?mode=caller", "srt-456", "srt")]
        public void CustomOutputGoesLiveWithTheUrlAndKeyEntered(string url, string key, string serviceType)
        {
            Run(0, "CustomRTMP", "add-output", "--set", "txtServerUrl=" + url, "--set", "txtStreamKey=" + key, "--ok");
            Assert.Equal(serviceType, SavedChannel("CustomRTMP").ServiceType);

            string output = Run(0, "CustomRTMP", "go-live");
            Assert.Equal(url, Line(output, "rtmp url: "));
            Assert.Equal(key, Line(output, "stream name: "));
            Assert.Contains("Custom RTMP\tCustomRTMP\tlive", Run(0, "list"));
        }

        [Fact]
        public void CustomOutputDialogRefusesAMalformedServerUrl()
        {
            // A URL without a scheme is refused: exit 1, and channels.xml is never written.
            string output = Run(1, "CustomRTMP", "add-output", "--set", "txtServerUrl=live.example.test/app", "--set", "txtStreamKey=k", "--ok");
            Assert.Contains("The server URL is not valid", output);
            Assert.False(File.Exists(Path.Combine(dataDir, "channels.xml")));
        }

        /// <summary>
        /// The segment value is in ms for time and in bytes for size: 30 minutes = 30 × 60000 =
        /// 1800000, and 2048 MB = 2048 × 1024 × 1024 = 2147483648.
        /// </summary>
        [Theory]
        [InlineData("flv", "Minutes", "30", "1", "1800000", "ex:preset:veryfast&ex:crf:20")]
        [InlineData("mp4", "MB", "2048", "0", "2147483648", "ex:preset:ultrafast&ex:crf:20")]
        public void LocalRecordingWritesItsChoicesIntoTheChannel(string fileType, string unit, string split, string segmentType, string segmentValue, string commands)
        {
            Run(0, "LocalRecording", "add-output", "--set", "cboFileType=" + fileType, "--set", "cboSplitFilesAtUnit=" + unit,
                "--set", "numSplitFilesAtValue=" + split, "--set", "cboQuality1=High", "--ok");

            var channel = SavedChannel("LocalRecording");
            Assert.Equal(fileType, channel.RecordingFileType);
            Assert.Equal("1", channel.GetRtmpConfig("quality"));
            Assert.Equal(commands, channel.CodecCommands);
            Assert.Equal(segmentType, LocalData("FileSegmentType"));
            Assert.Equal(segmentValue, LocalData("FileSegmentValue"));
            // maxfilesize is only expected for size segments (type "0").
            if (segmentType == "0")
                Assert.Equal(segmentValue, LocalData("maxfilesize"));
        }

        [Fact]
        public void LocalRecordingRefusesAPresetPastTheFreeLimitWithoutALicence()
        {
            Directory.CreateDirectory(dataDir);
            // Two scenes are set up; choosing the second without a licence is refused, and the
            // channel keeps the first ("s1").
            File.WriteAllText(Path.Combine(dataDir, "host.settings"),
                "presetconfig=<configuration><placement id=\"s1\" name=\"Scene 1\"/><placement id=\"s2\" name=\"Scene 2\"/></configuration>\n");

            string output = Run(0, "LocalRecording", "add-output", "--set", "cboRecordTarget=Scene 2", "--ok");

            Assert.Contains("prompt: MaxPreset", output);
            Assert.Equal("s1", SavedChannel("LocalRecording").GetRtmpConfig("TargetSceneId"));
        }
    }
}
