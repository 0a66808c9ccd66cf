using System;
using System.Linq;
using System.Timers;

using BriviRa.Quamelix.AddinFramework;

namespace BriviRa.StreamingSdk
{
	public abstract class StreamMonitor : IStreamStat
	{
		public StreamMonitor() { }

		public StreamMonitor(int interval)
		{
			Interval = interval;
			this.timer = new Timer() { Interval = interval };
			this.timer.Elapsed += timer_Elapsed;
		}

		#region Standard Properties

		public decimal MinutesWatched
		{
			get
			{
				// Example: 150 watched seconds gives 2.5 minutes; decimal division keeps the
				// fraction.
				return (decimal)this.secondsWatched / 60;
			}
		}

		public int Interval
		{
			get
			{
				if (this.timer != null)
				{
					return (int)this.timer.Interval;
				}

				return 0;
			}

			set
			{
				// Creating the timer lazily lets the parameterless constructor set Interval later;
				// the handler is attached exactly once on creation.
				if (this.timer == null)
				{
					this.timer = new Timer();
					this.timer.Elapsed += timer_Elapsed;
				}

				this.timer.Interval = (double)value;
			}
		}

		private void timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (this.fetchChannelMetricsHandler != null)
			{
				this.fetchChannelMetricsHandler();
			}

			// Adds viewers times elapsed seconds each tick, e.g. 30 viewers over a 2000 ms
			// interval add 60 seconds; fractions are truncated by the ulong cast.
			this.secondsWatched += (ulong)(this._viewers * (this.timer.Interval / 1000d));
		}

		private Timer timer;
		protected int _maxViewers;
		protected int _totalViewers;
		#endregion

		#region Methods, Properties & Handlers

		private CustomProperties<string> _properties;
		private ulong secondsWatched = 0;
		private FetchChannelMetricsDelegate fetchChannelMetricsHandler;
		private RtmpCmdRecvDelegate rtmpCmdRecvHandler;
		protected int _viewers;

		public delegate void FetchChannelMetricsDelegate();
		public delegate void RtmpCmdRecvDelegate(string cmd);

		public void SetFetchChannelMetricsHandler(FetchChannelMetricsDelegate handler)
		{
			this.fetchChannelMetricsHandler = handler;

			if (this.timer == null)
			{
				this.timer = new Timer();
				// Interval reads 0 here because the timer is still null.
				this.timer.Interval = Interval;
				this.timer.Elapsed += timer_Elapsed;
			}
		}

		public void SetRtmpCmdRecvHandler(RtmpCmdRecvDelegate handler)
		{
		    this.rtmpCmdRecvHandler = handler;
		}

		public void OnRtmpCmdRecv(string cmd)
		{
			if (this.rtmpCmdRecvHandler != null)
			{
				this.rtmpCmdRecvHandler(cmd);
			}
		}

		~StreamMonitor()
		{
			if (this.fetchChannelMetricsHandler != null)
			{
				this.fetchChannelMetricsHandler = null;
			}

			if (this.rtmpCmdRecvHandler != null)
			{
				this.rtmpCmdRecvHandler = null;
			}
		}

		public virtual bool SupportViewerCount
		{
			get { return true; }
		}

		public virtual int Viewers
		{
			get
			{
				// A derived class may declare its own private "viewers" field; the count follows
				// that value as it rises and falls.
				var viewersField = this.GetType().GetField("viewers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				if (viewersField != null)
				{
					this._viewers = (int)viewersField.GetValue(this);
				}

				return this._viewers;
			}
		}

		public int MaxViewers
		{
			get
			{
				// Looks up "_maxViewers" on the runtime type, which resolves to this base field
				// unless a subclass declares one, so the value only ever grows.
				var maxViewersField = this.GetType().GetField("_maxViewers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				if (maxViewersField != null)
				{
					var maxViewers = (int)maxViewersField.GetValue(this);
					if (maxViewers > this._maxViewers)
					{
						this._maxViewers = maxViewers;
					}
				}

				return this._maxViewers;
			}
		}

		public int TotalViewers
		{
			get
			{
				// Same rule as MaxViewers: the stored total is only raised, never lowered.
				var totalViewersField = this.GetType().GetField("_totalViewers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				if (totalViewersField != null)
				{
					var totalViewers = (int)totalViewersField.GetValue(this);
					if (totalViewers > this._totalViewers)
					{
						this._totalViewers = totalViewers;
					}
				}

				return this._totalViewers;
			}
		}

		public CustomProperties<string> Properties
		{
			get
			{
				// Created on first access, so Properties is never null.
				return _properties ?? (_properties = new CustomProperties<string>());
			}
		}

		public T GetProperty<T>(string propKey)
		{
			// Types not listed fall through and return default(T).
			Object resultObj = default(T);

			Type t = typeof(T);
			if (t == typeof(string))
			{
				resultObj = Properties.GetStringProperty(propKey);
			}
			else if (t == typeof(long))
			{
				resultObj = Properties.GetLongProperty(propKey);
			}
			else if (t == typeof(int))
			{
				resultObj = Properties.GetIntegerProperty(propKey);
			}
			else if (t == typeof(Guid))
			{
				resultObj = Properties.GetGuidProperty(propKey);
			}
			else if (t == typeof(double))
			{
				resultObj = Properties.GetDoubleProperty(propKey);
			}
			else if (t == typeof(DateTime))
			{
				resultObj = Properties.GetDateTimeProperty(propKey);
			}
			else if (t == typeof(byte[]))
			{ // Breaks type-safety
				resultObj = Properties.GetDataProperty(propKey);
			}
			else if (t == typeof(bool))
			{
				var boolByte = Properties.GetDataProperty(propKey);
				// True only when the stored data is non-empty and its first byte is 1; null or
				// empty data reads as false.
				resultObj = boolByte != null && boolByte.Length > 0 && boolByte[0] == (byte)1;
			}

			return (T)resultObj;
		}

		public void SetProperty<T>(string propKey, T propVal)
		{
			Object dataObj = propVal;

			Type t = typeof(T);
			if (t == typeof(string))
			{
				Properties.SetStringProperty(propKey, (string)dataObj);
			}
			else if (t == typeof(long))
			{
				Properties.SetLongProperty(propKey, (long)dataObj);
			}
			else if (t == typeof(int))
			{
				Properties.SetIntegerProperty(propKey, (int)dataObj);
			}
			else if (t == typeof(Guid))
			{
				Properties.SetGuidProperty(propKey, (Guid)dataObj);
			}
			else if (t == typeof(double))
			{
				Properties.SetDoubleProperty(propKey, (double)dataObj);
			}
			else if (t == typeof(DateTime)) // Do not use SetDataProperty due to massive accuracy loss.
			{
				Properties.SetDateTimeProperty(propKey, (DateTime)dataObj);
			}
			else if (t == typeof(byte[]))
			{ // Breaks type-safety
				Properties.SetDataProperty(propKey, (byte[])dataObj);
			}
			else if (t == typeof(bool))
			{
				// False is stored as an empty array so the getter reads it back as false.
				Properties.SetDataProperty(propKey, ((bool)dataObj) ? new byte[] { 0x01 } : new byte[] { });
			}
		}

		public virtual void Start()
		{
			// Start and Stop do nothing until a timer exists via the interval constructor,
			// Interval or SetFetchChannelMetricsHandler.
			if (timer != null)
			{
				timer.Start();
			}
		}

		public void Stop()
		{
			if (timer != null)
			{
				timer.Stop();
			}
		}

		public virtual void CheckStreamStatus(out bool stopStream)
		{
			stopStream = false;
		}

		#endregion

		#region Standard Props

		/// <summary>
		/// If host supports Ads-running state.
		/// </summary>
		public const string PropSupportsAds = "SupportsAds";

		/// <summary>
		/// Stores the running countdown.
		/// When used with PropAdsRunning: Decrement by one per second. 
		///  If value is reduced to zero, determine if it is done playing the Ads, then toggle Ads status to off.
		///  If host doesn't support 'PropSupportsAds', then ignore this.
		/// When used with PropAdsReadCountdownTextFromStatus: Read the number in the Status and use it as the string value.			
		/// </summary>
		public const string PropAdsStatusCountdown = "PropAdsStatusCountdown";

		/// <summary>
		/// Determines whether we should use 'PropAdsStatusCountdown' as the status message.
		/// Optional.
		/// </summary>
		public const string PropAdsReadCountdownTextFromStatus = "PropAdsReadCountdownTextFromStatus";

		/// <summary>
		/// Stores the start time, should start counting from here.
		/// </summary>
		public const string PropAdsStatusStartTime = "PropAdsStatusStartTime";

		/// <summary>
		/// Toggles whether to produce Ads or not.
		/// </summary>
		public const string PropAdsRunning = "PropAdsRunning";

		/// <summary>
		/// Property to read when there is the need to extract updates.
		/// </summary>
		public const string PropAdsStatus = "PropAdsStatus";

		/// <summary>
		/// Counts actual frames that was dropped by the GOP CUT algorithm.
		/// </summary>
		public const string PropGopFramesDropCounter = "PropGopFramesDropCounter";

		/// <summary>
		/// Counts the number of frames that was dropped between the current and previous Keyframe.
		/// </summary>
		public const string PropGopFramesDropDifference = "PropGopFramesDropDifference";

		/// <summary>
		/// Whether the viewer count should be hidden.
		/// </summary>
		public const string PropHideViewerCount = "HideViewerCount";

		#endregion

		#region Wrappers

		/// <summary>
		/// If Ads are running
		/// </summary>
		public bool IsAdsRunning
		{
			get
			{
			    return this.GetProperty<bool>(PropAdsRunning);
			}

			set
			{
				this.SetProperty<bool>(PropAdsRunning, value);
			}
		}

		/// <summary>
		/// If the viewer count is hidden
		/// </summary>
		public bool HideViewerCount
		{
			get
			{
				return this.GetProperty<bool>(PropHideViewerCount);

			}

			set
			{
				this.SetProperty<bool>(PropHideViewerCount, value);
			}
		}
		#endregion
	}
}
