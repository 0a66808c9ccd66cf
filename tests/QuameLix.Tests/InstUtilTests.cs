using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using Xunit;

namespace QuameLix.Tests
{
    /// <summary>
    /// Runs bin/InstUtil.exe as its own process (as the broadcaster starts it) with the user's data folder
    /// (XDG_DATA_HOME) in a temporary folder. The shared repository sits under Mono's common data folder
    /// (/usr/share/QuameLix/Broadcaster); each test uses its own plug-in name and removes what it left there.
    /// </summary>
    public class InstUtilTests : IDisposable
    {
        private const string Email = "tester@example.com";
        private readonly string bin = Path.GetDirectoryName(typeof(InstUtilTests).Assembly.Location);
        private readonly string home = Path.Combine(Path.GetTempPath(), "instutil-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The repository under the common folder is shared by all tests and runs, so each test's
        /// plug-in name is unique.
        /// </summary>
        private readonly string name = "InstTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string common = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "QuameLix", "Broadcaster");

        public InstUtilTests()
        {
            // The broadcaster makes the user's plug-in folder before it runs InstUtil.
            Directory.CreateDirectory(Path.Combine(UserBase, "BroadcastPlugins"));
        }

        public void Dispose()
        {
            // Removes this test's plug-in from the shared repository folders; those under home go
            // with home.
            foreach (var dir in new[] { "repos", "PlgPlugins", "Extensions" })
            {
                var path = Path.Combine(common, dir, name);
                if (Directory.Exists(path)) Directory.Delete(path, true);
            }
            // home always exists here, since the constructor created the plug-in folder below it.
            Directory.Delete(home, true);
            File.Delete(Path.Combine(Path.GetTempPath(), name + ".zip"));
        }

        private string UserBase => Path.Combine(home, "QuameLix", "Broadcaster", Email);
        private string PluginDir => Path.Combine(UserBase, "BroadcastPlugins", name);

        private int Run(params string[] args)
        {
            string output;
            return Run(out output, args);
        }

        private int Run(out string output, params string[] args)
        {
            var info = new ProcessStartInfo("mono", "InstUtil.exe " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = bin,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Mono's user data folder follows XDG_DATA_HOME, so the user's files land under
            // home/QuameLix/Broadcaster/<email>.
            info.EnvironmentVariables["XDG_DATA_HOME"] = home;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                // Stderr is read asynchronously alongside stdout and appended after it, so a full
                // pipe can't block InstUtil.
                output = process.StandardOutput.ReadToEnd() + error.Result;
                Assert.True(process.WaitForExit(60000), "InstUtil did not end");
                return process.ExitCode;
            }
        }

        /// <summary>A plug-in zip holding name.dll (a copy of an assembly of the build) and a data file.</summary>
        private string MakeZip(string assembly, out string hash)
        {
            // A fresh folder for every zip, so two builds in one test don't collide. The zip is
            // written beside "content", never into it.
            var dir = Path.Combine(home, "zip-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "content"));
            var dll = Path.Combine(dir, "content", name + ".dll");
            File.Copy(Path.Combine(bin, assembly), dll);
            // The text file holds the source assembly's name, so each build's data file differs as
            // well.
            File.WriteAllText(Path.Combine(dir, "content", name + ".txt"), assembly);
            // install is given the MD5 of the dll inside the zip; installswf is given the zip's
            // own MD5.
            hash = Md5(dll);
            var zip = Path.Combine(dir, name + ".zip");
            ZipFile.CreateFromDirectory(Path.Combine(dir, "content"), zip);
            return zip;
        }

        private static string Md5(string file)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(file))
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
        }

        [Fact]
        public void InstallFromLocalZipPlacesFilesAndReinstallRenamesOldOnes()
        {
            string hashA, hashB;
            var zipA = MakeZip("ConfigStorage.dll", out hashA);
            Assert.Equal(0, Run("install", name, zipA, hashA, "-email:" + Email));
            Assert.Equal(hashA, Md5(Path.Combine(PluginDir, name + ".dll")));
            Assert.True(File.Exists(Path.Combine(common, "repos", name, name + ".dll")), "repository copy");

            // Another build of the plug-in: the old files are kept renamed and exit code 2 tells of the update.
            var zipB = MakeZip("QuameLix.Localization.dll", out hashB);
            Assert.Equal(2, Run("install", name, zipB, hashB, "-email:" + Email));
            Assert.Equal(hashB, Md5(Path.Combine(PluginDir, name + ".dll")));
            // Each earlier file is kept exactly once, with ".uninstalled-" and a suffix added to
            // its name.
            Assert.Single(Directory.GetFiles(PluginDir, name + ".dll.uninstalled-*"));
            Assert.Single(Directory.GetFiles(PluginDir, name + ".txt.uninstalled-*"));
        }

        [Fact]
        public void InstallRefusesAZipWhoseHashDiffers()
        {
            string hash;
            var zip = MakeZip("ConfigStorage.dll", out hash);
            // A well-formed hash that doesn't match gives exit code 5, with no plug-in folder and
            // no extraction folder left behind.
            Assert.Equal(5, Run("install", name, zip, "0123456789abcdef0123456789abcdef", "-email:" + Email));
            Assert.False(Directory.Exists(PluginDir));
            Assert.False(Directory.Exists(Path.Combine(Path.GetDirectoryName(zip), name)), "extraction folder removed");
        }

        [Fact]
        public void UninstallRenamesThePluginFiles()
        {
            string hash;
            Assert.Equal(0, Run("install", name, MakeZip("ConfigStorage.dll", out hash), hash, "-email:" + Email));
            Assert.Equal(0, Run("uninstall", name, "-email:" + Email));
            var files = Directory.GetFiles(PluginDir);
            // Both files of the zip, the dll and the txt, are renamed, and nothing else remains.
            Assert.Equal(2, files.Length);
            Assert.All(files, f => Assert.Contains(".uninstalled-", f));
        }

        [Fact]
        public void InstallSwfPutsThePlgWhereItsPluginTypeGoesAndUninstallSwfRemovesIt()
        {
            var dir = Path.Combine(home, "swf");
            Directory.CreateDirectory(Path.Combine(dir, "content"));
            File.WriteAllText(Path.Combine(dir, "content", name + ".plg"), "<plg/>");
            var zip = Path.Combine(dir, name + ".zip");
            ZipFile.CreateFromDirectory(Path.Combine(dir, "content"), zip);

            // -plugintype:Extension puts the plg under Extensions, not PlgPlugins, both for the
            // user and in the repository.
            Assert.Equal(0, Run("installswf", name, zip, Md5(zip), "-plugintype:Extension", "-email:" + Email));
            Assert.True(File.Exists(Path.Combine(UserBase, "Extensions", name, name + ".plg")));
            Assert.False(Directory.Exists(Path.Combine(UserBase, "PlgPlugins", name)));
            Assert.True(File.Exists(Path.Combine(common, "Extensions", name, name + ".plg")), "repository copy");

            Assert.Equal(0, Run("uninstallswf", name, "-plugintype:Extension", "-email:" + Email));
            Assert.False(Directory.Exists(Path.Combine(UserBase, "Extensions", name)));
        }

        [Fact]
        public void GetFileHashPrintsTheMd5()
        {
            var file = Path.Combine(home, "data.bin");
            File.WriteAllText(file, "hash me");
            string output;
            Assert.Equal(0, Run(out output, "getfilehash", file));
            Assert.Contains("Hash value for " + file + ": " + Md5(file), output);
        }

        [Fact]
        public void ImportBringsPluginsFromTheOldLocationAndAsksForTheMissingOnes()
        {
            // The user's plug-in folder exists but is empty; the old location (under the company folder, which
            // the assembly names by its namespace) holds the plug-in.
            var oldDir = Path.Combine(home, "InstUtil", "QuameLix", Email, "BroadcastPlugins", name);
            Directory.CreateDirectory(oldDir);
            File.Copy(Path.Combine(bin, "ConfigStorage.dll"), Path.Combine(oldDir, name + ".dll"));
            var channels = Path.Combine(home, "channels.xml");
            File.WriteAllText(channels, "<channels><channel serviceName=\"" + name + "\" /><channel serviceName=\"Missing\" /></channels>");

            // Exit code 8: a channel's plug-in ("Missing") wasn't found anywhere. The plug-in that
            // was found is still copied.
            Assert.Equal(8, Run("import", channels, "-email:" + Email));
            Assert.True(File.Exists(Path.Combine(PluginDir, name + ".dll")));
            Assert.False(File.Exists(channels), "the channel list is consumed");
        }

        [Fact]
        public void InstallFromUrlDownloadsTheZipFromTheServer()
        {
            string hash;
            var zip = File.ReadAllBytes(MakeZip("ConfigStorage.dll", out hash));
            // Binding port 0 picks a free port; the listener is stopped so HttpListener can take
            // that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var http = new HttpListener())
            {
                http.Prefixes.Add("http://127.0.0.1:" + port + "/");
                http.Start();
                string path = null;
                // Serves one request only and records its path.
                var server = new Thread(() =>
                {
                    var context = http.GetContext();
                    path = context.Request.Url.AbsolutePath;
                    context.Response.ContentType = "application/zip";
                    context.Response.OutputStream.Write(zip, 0, zip.Length);
                    context.Response.Close();
                }) { IsBackground = true };
                server.Start();

                Assert.Equal(0, Run("install", "-url:http://127.0.0.1:" + port + "/plugins/" + name + ".zip", "-name:" + name, "-md5:" + hash, "-email:" + Email));
                Assert.Equal("/plugins/" + name + ".zip", path);
            }
            Assert.Equal(hash, Md5(Path.Combine(PluginDir, name + ".dll")));
        }

        [Fact]
        public void InstallFromAUrlWithoutItsPrefixReportsAFailedDownload()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // A URL given without "-url:" is reported as a failed download (exit code 6), and
            // nothing is installed.
            Assert.Equal(6, Run("install", "http://127.0.0.1:" + port + "/plugins/" + name + ".zip", "-name:" + name, "-md5:0", "-email:" + Email));
            Assert.False(File.Exists(Path.Combine(PluginDir, name + ".dll")));
        }

        [Fact]
        public void ExitCodesTellABadArgumentCountAndAMissingFile()
        {
            // 3 for too few arguments; 4 for a file that doesn't exist.
            Assert.Equal(3, Run("install"));
            Assert.Equal(3, Run("install", name, "-email:" + Email));
            Assert.Equal(4, Run("install", name, Path.Combine(home, "none.zip"), "0", "-email:" + Email));
            Assert.Equal(4, Run("getfilehash", Path.Combine(home, "none.bin")));
        }
    }
}
