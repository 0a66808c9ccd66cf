using System;
using System.ComponentModel;
using System.Net;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;

namespace DailyMotion.ApiBase
{
    [DesignerCategory("Code")]
    public class TimedWebClient : WebClient
    {
        // Timeout in milliseconds
        public int Timeout { get; set; }

        public TimedWebClient(int timeoutMillis)
        {
            this.Timeout = timeoutMillis;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var result = base.GetWebRequest(address);
            if (result != null)
            {
                // Zero or negative leaves the framework default timeout in place.
                if (Timeout > 0)
                {
                    result.Timeout = Timeout;
                }
                var httpWebRequest = result as HttpWebRequest;
                if (httpWebRequest != null)
                {
                    // Keep-alive is off so every request opens a new connection and passes through
                    // the bind delegate again.
                    httpWebRequest.KeepAlive = false;

                    // The delegate is set on the ServicePoint, which is shared by all requests to
                    // the same host, so the current UseIpV4Only value applies to all of them.
                    httpWebRequest.ServicePoint.BindIPEndPointDelegate = new BindIPEndPoint(
                    delegate (ServicePoint servicePoint, IPEndPoint remoteEndPoint, int retryCount)
                    {
                        return BindIPEndPointHandler(servicePoint, remoteEndPoint, retryCount, StaticClass.UseIpV4Only);
                    }
                                                                                            );
                }
            }
            return result;
        }

        /// <summary>
        /// Returning null lets the system choose the local endpoint. Throwing for an IPv6 remote
        /// makes this connection attempt fail, so with useIPv4Only set, IPv6 addresses are never
        /// used.
        /// </summary>
        static IPEndPoint BindIPEndPointHandler(ServicePoint servicePoint, IPEndPoint remoteEndPoint, int retryCount, bool useIPv4Only = false)
        {
            var url = servicePoint.Address.AbsoluteUri;
            var ip = remoteEndPoint.ToString();
            Utils.WriteToDebugView($"URL : {url} :: IP : {ip} ", "devdebug");
            if (useIPv4Only)
            {
                if (System.Net.Sockets.AddressFamily.InterNetworkV6 == remoteEndPoint.AddressFamily)
                {
                    throw new InvalidOperationException("don't use ipv6");
                }
            }

            return null;
        }
    }
}
