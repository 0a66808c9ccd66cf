using System;
using System.Net;
using System.Threading;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// The connect callback of the ingest pings: a TcpClient.BeginConnect is given ConnectCallback
    /// and a ConnectionCallbackInfo, and the callback signals mre once the connection attempt has
    /// completed, which ends the pinger's timed wait.
    /// </summary>
    public static class PingThread
    {
        public class ConnectionCallbackInfo
        {
            /// <summary>Host name that was resolved.</summary>
            public string addr;
            /// <summary>Display name of the ingest row.</summary>
            public string host;
            public IPAddress ip;
            public int port;
            public ManualResetEvent mre;
            public bool pvDebug;
        }

        public static void ConnectCallback(IAsyncResult ar)
        {
            var info = ar == null ? null : ar.AsyncState as ConnectionCallbackInfo;
            if (info == null)
                return;
            if (info.pvDebug)
                Utils.WriteToDebugView(string.Format("{0}: connected {1} - {2} : {3}", info.host, info.addr, info.ip, info.port), "pvdebug");
            try
            {
                if (info.mre != null)
                    info.mre.Set();
            }
            catch (ObjectDisposedException)
            {
                // The pinger gave up and closed the event before this late completion.
            }
        }
    }
}
