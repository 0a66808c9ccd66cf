using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using BroadcasterHost;
using WebStandIn;
using Xunit;

namespace QuameLix.Tests
{
    /// <summary>
    /// A plug-in's jobs as the broadcaster stand-in runs them, against the web stand-in reached through the
    /// proxy setting; the system browser is the web stand-in's xdg-open.
    /// </summary>
    public abstract class PluginHostTestBase : IDisposable
    {
        protected readonly StandIn standIn = new StandIn();
        protected readonly string dataDir;
        private readonly IWebProxy oldProxy = WebRequest.DefaultWebProxy;
        private readonly string oldPath = Environment.GetEnvironmentVariable("PATH");
        protected readonly StandInHost host;
        protected readonly HostActions actions;
        protected readonly PluginInfo plugin;
        protected static readonly string binDir = Path.GetDirectoryName(typeof(PluginHostTestBase).Assembly.Location);

        protected PluginHostTestBase(string serviceName, string dataDirPrefix)
        {
            dataDir = Path.Combine(Path.GetTempPath(), dataDirPrefix + Guid.NewGuid().ToString("N"));
            standIn.Start(0);
            WebRequest.DefaultWebProxy = new WebProxy(standIn.ProxyUrl);
            // The system browser that the sign-in opens: the stand-in's xdg-open, through the proxy.
            string browser = Path.GetFullPath(Path.Combine(binDir, "..", "stubs", "WebStandIn", "browser"));
            Environment.SetEnvironmentVariable("PATH", browser + Path.PathSeparator + oldPath);
            Environment.SetEnvironmentVariable("http_proxy", standIn.ProxyUrl);
            Environment.SetEnvironmentVariable("https_proxy", standIn.ProxyUrl);

            host = new StandInHost(dataDir) { Interactive = false, Output = TextWriter.Null };
            host.StartAnsweringMessageBoxes();
            // As the host program does: an error in a window's message (e.g. Mono painting a list) is recorded.
            Application.ThreadException += recordThreadException;
            actions = new HostActions(host, PluginCatalog.Load(binDir));
            plugin = actions.Catalog.Find(serviceName);
            Assert.NotNull(plugin);
        }

        public void Dispose()
        {
            Application.ThreadException -= recordThreadException;
            WebRequest.DefaultWebProxy = oldProxy;
            Environment.SetEnvironmentVariable("PATH", oldPath);
            Environment.SetEnvironmentVariable("http_proxy", null);
            Environment.SetEnvironmentVariable("https_proxy", null);
            standIn.Dispose();
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }

        private void recordThreadException(object sender, ThreadExceptionEventArgs e)
        {
            host.Record("error", e.Exception.GetType().Name + ": " + e.Exception.Message);
        }

        /// <summary>
        /// Makes the page's call (the stand-in renderer runs no page) once a visible form of the named class (a
        /// pre-stream popup) is up.
        /// </summary>
        internal static System.Windows.Forms.Timer PlayPageWhenShown(string formClass, string method, string param)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var popup = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().FullName == formClass && f.Visible);
                if (popup == null)
                    return;
                timer.Stop();
                WebDialogPage.Call(popup, method, param);
            };
            timer.Start();
            return timer;
        }
    }
}
