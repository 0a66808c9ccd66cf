/*
 * Measures TCP connect times to each candidate ingest server and picks the quickest as the
 * automatic choice. GetBestLocation builds a placeholder table with one row per ingest (name in
 * column 0, status text in columns 1 to 3, URL in column 4), then queues three thread-pool items:
 * one starts a PingThread per row, one waits out the AutoIngestTime window and publishes the
 * winner, and one reports interim winners. Each PingThread loops on a BackgroundWorker, storing
 * samples, refreshing the table and rerunning FindBestLocation. The table and the best name and
 * URL are static, so all instances share them.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.Extensions;

#endregion

namespace BriviRa.Quamelix.AddinFramework
{
	public class PingThread
	{
		/// <summary>
		/// How long (ms) the ingests are pinged before the best one is taken.
		/// </summary>
		public const int AutoIngestWaitTime = 5000;
		/// <summary>
		/// How long (ms) one ping waits for the connection.
		/// </summary>
		public const ushort PingTimeoutDef = 1000;
		/// <summary>
		/// Time (ms) between two pings of an ingest.
		/// </summary>
		public const ushort PingIntervalDef = 500;

		/// <summary>
		/// Static store that the shorter constructor passes on; when it is null, each instance
		/// creates its own store.
		/// </summary>
		public static DisplayStore DisplayStore;
		internal DisplayStore displayStore;
		private BackgroundWorker bgwThread;
		/// <summary>
		/// Static, so every new instance replaces it with the table it was given; PingTable and the
		/// progress handler read it.
		/// </summary>
		private static string[][] dataTable;
        /// <summary>
        /// The row this instance pings: column 0 is used in debug text and column 4 as the URL.
        /// </summary>
        private string[] mdr;
		/// <summary>
		/// Written only by FindBestLocation; being static, the last run from any instance decides
		/// the value.
		/// </summary>
		private static string _bestLocationName;
		private static string _bestLocationUrl;
		private ushort _pingTimeout;
		private ushort _pingInterval;
		/// <summary>
		/// Index of the row in the store that this instance's samples go to.
		/// </summary>
		private int rowToDisplay = -1;
		private bool _devDebug;
		private bool _pvDebug;

		public PingThread()
		{
		}

		public PingThread(string[] dr, ref string[][] dTable, int rowtoDispla, ushort pingTimeout, ushort pingInterval, ushort maxSamples, bool devDebug, bool pvDebug) : this(dr, ref dTable, rowtoDispla, pingTimeout, pingInterval, maxSamples, devDebug, pvDebug, DisplayStore)
		{
		}

		/// <summary>
		/// Starting the worker is the last step, after the store and table are set, because DoWork
		/// uses both; pinging begins as soon as the object is built.
		/// </summary>
		public PingThread(string[] dr, ref string[][] dTable, int rowtoDispla, ushort pingTimeout, ushort pingInterval, ushort maxSamples, bool devDebug, bool pvDebug, DisplayStore displayStore)
		{
			_devDebug = devDebug;
			_pvDebug = pvDebug;
			if (_pvDebug) Utils.WriteToDebugView(String.Format("{2}: PingThread.ctor: {0}{1}", Thread.CurrentThread.ManagedThreadId, (Thread.CurrentThread.IsBackground ? ":bg" : ""), dr[0]), "pvdebug");
			mdr = dr;
			rowToDisplay = rowtoDispla;
			_pingTimeout = pingTimeout;
			_pingInterval = pingInterval;
			bgwThread = new BackgroundWorker();
			bgwThread.WorkerSupportsCancellation = true;
			bgwThread.DoWork += bgwThread_DoWork;
			// The new store is sized from the table length, the sample limit and the timeout.
			this.displayStore = displayStore ?? new DisplayStore(dTable.Length, maxSamples, pingTimeout);
			dataTable = dTable;
			bgwThread.RunWorkerAsync();
		}

		/// <summary>
		/// Returns an empty array when there is no store, otherwise the store's samples for that
		/// row.
		/// </summary>
		internal int[] GetPings(int row)
		{
			var result = new int[0];
			if (displayStore != null)
				result = displayStore.GetSamples(row);
			return result;
		}

		public string[][] PingTable
		{
			get { return dataTable; }
		}

		public static string BestLocationName
		{
			get { return _bestLocationName; }
		}

		public static string BestLocationUrl
		{
			get { return _bestLocationUrl; }
		}

		/// <summary>
		/// Requests cancellation and then drops the worker. The DoWork loop checks both
		/// CancellationPending and a null worker, so it leaves at its next check even after the
		/// reference is cleared. This method does not wait for the loop to end.
		/// </summary>
		public void killBGWorker()
		{
			if (bgwThread != null)
			{
				bgwThread.CancelAsync();
				bgwThread.DoWork -= bgwThread_DoWork;
				bgwThread.ProgressChanged -= bgwThread_ProgressChanged;
				bgwThread.Dispose();
				bgwThread = null;
			}
		}

		/// <summary>
		/// Called directly from DoWork with null arguments, so it runs on the worker thread: the
		/// store writes its status into the shared table, then the best location is recomputed from
		/// that table.
		/// </summary>
		private void bgwThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			displayStore.UpdateStatus(ref dataTable);
			FindBestLocation(dataTable);
		}

		/// <summary>
		/// Reads column 2 of each row as a time in ms followed by '$' and more text, and keeps the
		/// row with the smallest time. The name comes from column 0 and the URL from column 4. Rows
		/// that are empty or still show the '--' placeholder are skipped, and an error reading a
		/// column skips the row.
		/// </summary>
		public static void FindBestLocation(string[][] rows)
		{
			string bestName = null;
			// Only times below this starting value can win; the first pass also needs them under
			// 200.
			double minPingTime = 1000;
			bool found = false;
			string bestFmsUrl = null;
			foreach (var row in rows)
			{
				double ping;
				string pingstr = null;
				try
				{
					pingstr = row[2].ToString();
				}
				catch (Exception ex)
				{
					continue;
				}

				if (string.IsNullOrEmpty(pingstr) || pingstr.Contains("--"))
				{
					continue;
				}
				var data = pingstr.Split('$');
				int ping1;
				// First pass: only integer times under 200 ms count. For rows '45ms$x', '120ms$x'
				// and '350ms$x' it picks the 45 ms row and leaves the 350 ms row out.
				if (int.TryParse(data[0].Replace("ms", ""), out ping1))
				{
					if (ping1 < 200)
					{
						try
						{
							data = row[2].Split('$');
						}
						catch (Exception ex)
						{
							continue;
						}
						double.TryParse(data[0].Replace("ms", ""), out ping);
						if (minPingTime > ping)
						{
							minPingTime = ping;
							found = true;
							try
							{
								bestName = row[0];
							}
							catch
							{
								continue;
							}
							try
							{
								bestFmsUrl = row[4];
							}
							catch
							{
							}
							continue;
						}
					}
				}
			}
			// Second pass, run only when no row was under 200 ms: any parsed time under 1000
			// counts. A table holding only '350ms$x' picks that row, and times of 1000 or more are
			// never chosen.
			if (!found)
			{
				foreach (var row in rows)
				{
					double ping;
					string pingstr = null;
					try
					{
						pingstr = row[2];
					}
					catch
					{
						continue;
					}

					if (string.IsNullOrEmpty(pingstr) || pingstr.Contains("--"))
					{
						continue;
					}
					var data = pingstr.Split('$');
					double.TryParse(data[0].Replace("ms", ""), out ping);
					if (minPingTime > ping)
					{
						minPingTime = ping;
						found = true;
						try
						{
							bestName = row[0];
						}
						catch
						{
							continue;
						}
						try
						{
							bestFmsUrl = row[4];
						}
						catch
						{
						}
					}
				}
			}
			// Both are overwritten even when nothing was found, which replaces an earlier winner
			// with null.
			_bestLocationName = bestName;
			_bestLocationUrl = bestFmsUrl;
		}

		/// <summary>
		/// Pings one ingest until cancelled. It returns without sampling when the column 4 URL is
		/// not an absolute URI, has no host or fails DNS lookup; otherwise it uses the first
		/// resolved address.
		/// </summary>
		private void bgwThread_DoWork(object sender, DoWorkEventArgs e)
		{
			if (_pvDebug) Utils.WriteToDebugView(String.Format("{2}: DoWork: {0}{1}", Thread.CurrentThread.ManagedThreadId, (Thread.CurrentThread.IsBackground ? ":bg" : ""), mdr[0]), "pvdebug");
			var url = mdr[4];
			if (!Uri.IsWellFormedUriString(url, UriKind.Absolute)) return;
			UriBuilder ub = new UriBuilder(url);
			var host = ub.Host;
			if (string.IsNullOrEmpty(host))
			{
				return;
			}
			IPAddress addr;
			try
			{
				addr = Dns.GetHostAddresses(host)[0];
			}
			catch
			{
				return;
			}

			// A value of -1 means the URI gave no port, so 1935 is used; an explicit port such as
			// 1936 is kept.
			var port = (ub.Port < 0 ? 1935 : ub.Port);
			var sw = new Stopwatch();
			// One event serves every attempt and is reset before each one. It is handed to the
			// connect callback in the info object, and WaitOne returns true only if it is set
			// within the timeout.
			ManualResetEvent ev = new ManualResetEvent(false);
			while (true)
			{
				try
				{
					if ((bgwThread == null) || bgwThread.CancellationPending)
					{
						break;
					}
					// A fresh client for each attempt, closed right after the wait, so every
					// sample times a new connection.
					TcpClient tcpc = new TcpClient(addr.AddressFamily);
					if (_pvDebug) Utils.WriteToDebugView(String.Format("{3}: ping {0} - {2} : {1}", host, port, addr, mdr[0]), "pvdebug");
					sw.Reset();
					ev.Reset();
					IAsyncResult ar = tcpc.BeginConnect(addr, port, QuameLix.ControlLibrary.PingThread.ConnectCallback, new QuameLix.ControlLibrary.PingThread.ConnectionCallbackInfo { addr = host, host = mdr[0], ip = addr, mre = ev, port = port, pvDebug = _pvDebug });
					sw.Start();
					// True means the event was set before the timeout ran out; that branch records
					// the elapsed time as a sample, and false records a timeout.
					var didTimeout = ev.WaitOne((int)_pingTimeout);
					sw.Stop();
					tcpc.Close();

					// Checked again after the wait, so a cancel that arrived during it adds no
					// sample.
					if ((bgwThread == null) || bgwThread.CancellationPending)
					{
						break;
					}
					if (didTimeout)
					{
						if (_pvDebug) Utils.WriteToDebugView(String.Format("{3}: ping {0} - {2} : {1}: {4}ms", host, port, addr, mdr[0], sw.ElapsedMilliseconds), "pvdebug");
						// The elapsed time covers only the wait, so with a 1000 ms timeout a
						// recorded sample is about 1000 at most.
						displayStore.AddSample(rowToDisplay, (int)sw.ElapsedMilliseconds);
						bgwThread_ProgressChanged(null, null);
					}
					else
					{
						displayStore.AddTimeout(rowToDisplay);
						if (_pvDebug) Utils.WriteToDebugView(String.Format("{3}: ping {0} - {2} : {1}: timed out", host, port, addr, mdr[0]), "pvdebug");
					}

					if ((bgwThread == null) || bgwThread.CancellationPending)
					{
						break;
					}

				}
				catch (SocketException ex)
				{
					// A SocketException is logged like a timeout but adds no timeout sample; the
					// loop then sleeps and tries again.
					if (_pvDebug) Utils.WriteToDebugView(String.Format("{3}: ping {0} - {2} : {1}: timed out", host, port, addr, mdr[0]), "pvdebug");
				}

				// Runs after a success, a timeout or a socket error alike, so attempts start about
				// one interval plus the connect time apart.
				Thread.Sleep(_pingInterval);

			}
			// Reached only through a break after cancellation.
			ev.Close();
		}

		/// <summary>
		/// With no ingest map, the callback runs at once. With one entry, that entry is chosen
		/// directly, and with none the callback runs with no choice set. With two or more, the ping
		/// run starts on the thread pool and this method returns before any result, leaving the
		/// callback to OnGetBestLocationStop.
		/// </summary>
		public static void GetBestLocation(GetBestLocationArgs gbla)
		{
			var sa = gbla.StreamArgs;
			if (sa.devDebug) Utils.WriteToDebugView(String.Format("PingThread.GetBestLocation: {0}{1}", Thread.CurrentThread.ManagedThreadId, (Thread.CurrentThread.IsBackground ? ":bg" : "")), "devdebug");
			if (sa.Ingests == null)
			{
				if (gbla.Callback != null) gbla.Callback(gbla);
				return;
			}

			if (sa.Ingests.Count > 1)
			{
				var pingTable = new List<string[]>();
				foreach (var fms in sa.Ingests)
				{
					// Placeholder row: the name, three '--' status cells that FindBestLocation
					// skips, and the URL in column 4 that DoWork pings.
					pingTable.Add(new string[] { fms.Key, "-- -- --$gray", "-- -- --$gray", "-- -- --$gray", fms.Value });
				}
				var pingThreadList = new List<PingThread>();

				// The same array goes to both objects, so ping results written into it show in
				// StreamArgs.
				gbla.DataTable = sa.PingTable = pingTable.ToArray();
				gbla.PingThreadList = pingThreadList;

				Stopwatch sw = new Stopwatch();
				sw.Start();
				if (sa.devDebug) Utils.WriteToDebugView(String.Format("PingThread.GetBestLocation: {0}{1} watch start {2}ms", Thread.CurrentThread.ManagedThreadId, (Thread.CurrentThread.IsBackground ? ":bg" : ""), sw.ElapsedMilliseconds), "devdebug");
				gbla.Stopwatch = sw;
				// The three items run at the same time and share gbla. The stopwatch is already
				// running because the other two loop only while it runs.
				ThreadPool.QueueUserWorkItem(OnGetBestLocation, gbla);
				ThreadPool.QueueUserWorkItem(OnGetBestLocationStop, gbla);
				ThreadPool.QueueUserWorkItem(OnGetBestLocationElapsed, gbla);
				if (sa.devDebug) Utils.WriteToDebugView(String.Format("PingThread.GetBestLocation: {0}{1} waiting", Thread.CurrentThread.ManagedThreadId, (Thread.CurrentThread.IsBackground ? ":bg" : "")), "devdebug");
			}
			else
			{
				if (sa.Ingests.Count == 1)
				{
					var first = sa.Ingests.FirstOrDefault();
					sa.AutoIngestName = first.Key;
					sa.AutoIngestUrl = first.Value;
				}
				if (gbla.Callback != null) gbla.Callback(gbla);
			}
		}

		/// <summary>
		/// Starts one PingThread per row with a non-empty URL, passing the row index so its samples
		/// land in that row. Each constructor starts its worker, so pinging begins during this
		/// loop.
		/// </summary>
		private static void OnGetBestLocation(object state)
		{
			if (state == null) return;
			var gbla = state as GetBestLocationArgs;
			if (gbla == null) return;

			var sa = gbla.StreamArgs;
			if (sa.devDebug) Utils.WriteToDebugView(String.Format("PingThread.OnGetBestLocation: {0}{1}", Thread.CurrentThread.ManagedThreadId, (Thread.CurrentThread.IsBackground ? ":bg" : "")), "devdebug");
			var dt = gbla.DataTable;
			if (dt == null)
			{
                return;
			}
			var dtCopy = dt;
			var pingThreadList = gbla.PingThreadList;

			for (int i = 0; i < dtCopy.Length; i++)
			{
				var url = dtCopy[i][4];
				if (string.IsNullOrEmpty(url))
				{
					continue;
				}
				// The shared table is passed by ref; each instance also stores it as the static
				// table.
				pingThreadList.Add(new PingThread(dtCopy[i], ref gbla.DataTable, i, sa.PingTimeout, sa.PingInterval, sa.PingMaxSamples, sa.devDebug, sa.pvDebug));
			}
			if (pingThreadList.Count > 0) 
				sa.PingTable = pingThreadList[0].PingTable;
		}

		/// <summary>
		/// Waits for the auto-ingest window, then publishes the winner, stops the pings and calls
		/// Callback once for this run.
		/// </summary>
		private static void OnGetBestLocationStop(object state)
		{
			if (state == null)
			{
				return;
			}
			var gbla = state as GetBestLocationArgs;
			if (gbla == null) return;
			var sa = gbla.StreamArgs;
			var sw = gbla.Stopwatch;
			if (sa.devDebug) Utils.WriteToDebugView(String.Format("PingThread.OnGetBestLocationStop: {0}{1} watcher start {2}", Thread.CurrentThread.ManagedThreadId, (Thread.CurrentThread.IsBackground ? ":bg" : ""), sw.ElapsedMilliseconds), "devdebug");

			// Gives the ticker item a positive interval: 0 or a negative value becomes 250 ms.
			gbla.ElapseTime = gbla.ElapseTime <= 0 ? 250 : gbla.ElapseTime;
			// Spins without sleeping until AutoIngestTime ms have passed, keeping
			// AutoIngestElapsedTime current; with 5000, it ends once the stopwatch reads 5000.
			while (sw.IsRunning && sw.ElapsedMilliseconds < sa.AutoIngestTime)
			{
				sa.AutoIngestElapsedTime = sw.ElapsedMilliseconds;
			}
			if (sa.devDebug) Utils.WriteToDebugView(String.Format("PingThread.OnGetBestLocationStop: {0}{1} watcher end {2}", Thread.CurrentThread.ManagedThreadId, (Thread.CurrentThread.IsBackground ? ":bg" : ""), sw.ElapsedMilliseconds), "devdebug");

			sa.AutoIngestName = BestLocationName;
			sa.AutoIngestUrl = BestLocationUrl;
			// When no ping won, it falls back to the entry at DefaultIngestIndex in the map's
			// enumeration order. Index 0 picks the first entry, and an out-of-range index leaves
			// the choice empty.
			if (string.IsNullOrEmpty(sa.AutoIngestUrl))
			{
				if ((gbla.DefaultIngestIndex >= 0) && (gbla.DefaultIngestIndex < sa.Ingests.Count))
				{
					int count = -1;
					foreach (var de in sa.Ingests)
					{
						count++;
						if (count != gbla.DefaultIngestIndex) continue;
						sa.AutoIngestName = de.Key;
						sa.AutoIngestUrl = de.Value;
						break;
					}
				}
			}

			// Pings stop and the stopwatch halts before the callback, which also ends the ticker
			// loop; setting ElapseTime to -1 afterwards stops that loop from ticking again.
			gbla.KillPingThreads();
			sw.Stop();
			if (gbla.PingThreadList.Count > 0)
				sa.PingTable = gbla.PingThreadList[0].PingTable;
            if (gbla.Callback != null) gbla.Callback(gbla);
			gbla.ElapseTime = -1;
		}
		
		/// <summary>
		/// Every ElapseTime ms, copies the current static winner into StreamArgs. If
		/// ElapsedCallback is set, it also refreshes PingTable and the elapsed time and calls it.
		/// It ends when the stopwatch stops or ElapseTime is no longer positive.
		/// </summary>
		private static void OnGetBestLocationElapsed(object state)
		{
			if (state == null) return;
			var gbla = state as GetBestLocationArgs;
			if (gbla == null) return;

			var sa = gbla.StreamArgs;
			var sw = gbla.Stopwatch;
			while (sw.IsRunning && gbla.ElapseTime > 0)
			{
				Thread.Sleep(gbla.ElapseTime);
				sa.AutoIngestName = BestLocationName;
				sa.AutoIngestUrl = BestLocationUrl;
				if (sa.devDebug) Utils.WriteToDebugView(String.Format("PingThread.OnGetBestLocationElapsed: {0}{1} watch tick {2} {3}", Thread.CurrentThread.ManagedThreadId, (Thread.CurrentThread.IsBackground ? ":bg" : ""), sw.ElapsedMilliseconds, BestLocationName), "devdebug");
				if (gbla.ElapsedCallback != null && gbla.ElapseTime > 0)
				{
					if (gbla.PingThreadList.Count > 0)
						sa.PingTable = gbla.PingThreadList[0].PingTable;
					sa.AutoIngestElapsedTime = sw.ElapsedMilliseconds;
					gbla.ElapsedCallback(gbla);
				}
			}
			sw.Stop();
		}

		/// <summary>
		/// State shared by the three thread-pool items of one run: Callback gets the final choice
		/// and ElapsedCallback the interim ones.
		/// </summary>
		public class GetBestLocationArgs : IDisposable
		{
			public string[][] DataTable;
			public List<PingThread> PingThreadList = new List<PingThread>();
			public List<IDisposable> Disposables = new List<IDisposable>();
			public Action<GetBestLocationArgs> Callback;
			public Action<GetBestLocationArgs> ElapsedCallback;
			public StartStreamArgs StreamArgs;
			public Stopwatch Stopwatch;
			public Timer Timer;
			/// <summary>
			/// Interval in ms for interim callbacks; set to -1 when the run ends.
			/// </summary>
			public int ElapseTime = 250;
			/// <summary>
			/// Position in the ingest map used when no ping qualifies.
			/// </summary>
			public int DefaultIngestIndex = 0;

			#region Implementation of IDisposable

			/// <summary>
			/// Disposes the timer and each listed item; ping threads are stopped separately through
			/// KillPingThreads.
			/// </summary>
			public void Dispose()
			{
				if (Timer != null)
				{
					Timer.Dispose();
				}
				if (Disposables != null)
				{
					foreach (var d in Disposables)
					{
						d.Dispose();
					}
				}
			}

			#endregion

			public void KillPingThreads()
			{
				if (PingThreadList == null) return;
				for (int i = 0; i < PingThreadList.Count; i++)
				{
					PingThreadList[i].killBGWorker();
				}
			}

			public bool IsPingTesting
			{
				get;
				set;
			}
	    }
        
    }
}
