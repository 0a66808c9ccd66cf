// Part of the web stand-in (stubs/WebStandIn): the per-host TLS certificates, signed by the local test
// CA that make-ca.sh makes (openssl) and makes trusted for Mono (cert-sync).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace WebStandIn
{
    public sealed class Certificates
    {
        private readonly Dictionary<string, X509Certificate2> byHost = new Dictionary<string, X509Certificate2>();
        private readonly object sync = new object();
        private bool caReady;

        /// <summary>make-ca.sh: $WEBSTANDIN_MAKE_CA, else stubs/WebStandIn/make-ca.sh above the exe's folder.</summary>
        public static string FindScript()
        {
            string fromEnv = Environment.GetEnvironmentVariable("WEBSTANDIN_MAKE_CA");
            if (!string.IsNullOrEmpty(fromEnv))
                return fromEnv;
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(Certificates).Assembly.Location));
            for (; dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "stubs", "WebStandIn", "make-ca.sh");
                if (File.Exists(candidate))
                    return candidate;
            }
            throw new FileNotFoundException("make-ca.sh not found; set WEBSTANDIN_MAKE_CA");
        }

        /// <summary>Makes the test CA and its trust when they are missing.</summary>
        public void EnsureCa()
        {
            lock (sync)
            {
                if (!caReady)
                {
                    run(null);
                    caReady = true;
                }
            }
        }

        /// <summary>The certificate (with its key) for host, made on first use.</summary>
        public X509Certificate2 For(string host)
        {
            lock (sync)
            {
                X509Certificate2 cert;
                if (!byHost.TryGetValue(host, out cert))
                {
                    string pfx = run(host).Trim();
                    cert = new X509Certificate2(pfx, "", X509KeyStorageFlags.Exportable);
                    byHost[host] = cert;
                    caReady = true;
                }
                return cert;
            }
        }

        private static string run(string host)
        {
            var psi = new ProcessStartInfo("sh")
            {
                Arguments = "\"" + FindScript() + "\"" + (host == null ? "" : " " + host),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new InvalidOperationException("make-ca.sh " + host + " failed: " + error);
                return output;
            }
        }
    }
}
