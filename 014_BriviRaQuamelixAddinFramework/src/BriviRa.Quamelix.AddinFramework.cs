namespace BriviRa.Quamelix.AddinFramework
{
	using Newtonsoft.Json;
	using BriviRa.Quamelix.AddinFramework.Classes;
	using System;
	using System.Collections.Generic;
	using System.Configuration;
	using System.Diagnostics;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Reflection;
	using System.Runtime.Serialization.Json;
	using System.Threading;
	using System.Text.RegularExpressions;
	using System.Web;
	using System.Windows.Forms;
	using System.Xml;
	using Path = System.IO.Path;
	using QuameLix.CommonUtils;
	using QuameLix.ControlLibrary;
	using QuameLix.Localization;

	/// <summary>
	/// Provide OAuth properties and methods
	/// </summary>
	/// <remarks>
	/// For internal use!!
	/// </remarks>
	public class OAuth:OAuthBase, IAuth
	{
		#region variables

		/// <summary>
		/// Username
		/// </summary>
		protected string username = null;

		/// <summary>
		/// Password
		/// </summary>
		protected string password = null;

		private string _configFile = null;

		private FileInfo _configFileInfo = null;

		private XmlDocument _xmlConfig = null;

		private XmlDocument _xmlConfigDefault = null;

		private CheckRtmpHandler _checkRtmpHandler = null;

		private string _assemblyLocation;
		private string _assemblyName;
		private string _assemblyVersion;

		internal OAuth()
		{
			Context = SynchronizationContext.Current;
		}

		/// <summary>
		/// Username
		/// </summary>
		public string Username
		{
			get
			{
				return this.username;
			}
			set
			{
				this.username = value==null?default(string):value.Trim();
			}
		}

		/// <summary>
		/// Password
		/// </summary>
		public string Password
		{
			get
			{
				return this.password;
			}
			set
			{
				this.password = value == null ? default(string) : value.Trim();
			}
		}

		/// <summary>
		/// Stream Channel
		/// </summary>
		public string StreamChannel { get; set; }

		private string _rtmp2ChDef = null;

		private GetRtmpHandler _getRtmpHandler = null;

		private PingThread.GetBestLocationArgs gbla;

		/// <summary>
		/// Gets/sets the share link to be passed to <see cref="Channel"/>
		/// </summary>
		public virtual string ShareLink { get; set; }

		/// <summary>
		/// Gets/sets the configuration file name.<br />
		/// Can be null.
		/// </summary>
		/// <remarks>
		/// Populate this with provider specific entries.<br />
		/// The configuration file must be in a writeable location if the platform
		/// needs to refresh the parameters and needs writing to the file.
		/// </remarks>
		/// <value>Configuration file</value>
		public string ConfigFile
		{
			get
			{
				// When no file was set, the default name is the plugin assembly path with its
				// extension replaced, e.g. "Plugin.dll" becomes "Plugin.config.xml".
				if (string.IsNullOrEmpty(this._configFile))
				{
					Assembly ass = Assembly.GetAssembly(this.GetType());
					this._configFile = Path.ChangeExtension(ass.Location, ".config.xml");
				}
				// Returns null when the file does not exist, so callers must check for null even
				// after setting the property.
				return File.Exists(this._configFile) ? this._configFile : null;
			}
			set
			{
				this._configFile = value;
			}
		}

		/// <summary>
		/// Gets the latest Configuration file information in read-only context.<br />
		/// If the Configuration file has not been set be Plugin or in Plugin constructor, this will return a random filename.
		/// </summary>
		/// <value>Configuration file information</value>
		public FileInfo ConfigFileInfo
		{
			get
			{
				// Uses the stored name even if the file does not exist, so the FileInfo can point
				// to a file that is not there yet.
				string configFile = this._configFile?? this.ConfigFile;
				if (!string.IsNullOrEmpty(configFile))
				{
					this._configFileInfo = new FileInfo(configFile);
				}
				// Falls back to a random relative file name, never null, so callers must not treat
				// the result as a real config file.
				return this._configFileInfo??new FileInfo(Path.GetRandomFileName());
			}
		}

		/// <summary>
		/// Gets Default configuration file.
		/// </summary>
		/// <value>Configuration file</value>
		public string DefaultConfigFile
		{
			get
			{
				// Based on the entry assembly, i.e. the host executable, not the plugin;
				// GetEntryAssembly can return null when there is no managed entry point.
				Assembly ass = Assembly.GetEntryAssembly();
				string configFile = Path.ChangeExtension(ass.Location, ".config.xml");
				return File.Exists(configFile) ? configFile : null;
			}
		}

		/// <summary>
		/// Gets/sets the Synchronization context of a UI thread
		/// </summary>
		public SynchronizationContext Context { get; set; }

		/// <summary>
		/// Gets the Configuration file in <see cref="XmlDocument"/> format.<br />
		/// Can return NULL if file does not exist.
		/// </summary>
		/// <returns>The Provider config file or an empty document.</returns>
		public XmlDocument GetXmlConfig()
		{
			// The first document loaded is cached for the life of the instance; later changes to
			// the file on disk are not read again.
			if (this._xmlConfig != null)
			{
				return this._xmlConfig;
			}

			string _configFile;

			// The plugin's own file is used first, then the host's default file; if neither exists
			// a new empty document is returned and is not cached, so the next call checks again.
			if (this.ConfigFile != null && File.Exists(this.ConfigFile))
			{
				_configFile = this.ConfigFile;
			}
			else if (this.DefaultConfigFile != null && File.Exists(this.DefaultConfigFile))
			{
				// Read the default config file instead
				_configFile = this.DefaultConfigFile;
			}
			else
			{
				// Return an empty doc
				return new XmlDocument();
			}
			this._xmlConfig = new XmlDocument();
			try
			{
				this._xmlConfig.Load(_configFile);
			}
			catch (Exception ex)
			{
				Utils.WriteToDebugView(string.Format("Failed reading {0} config file: {1}", this.ConfigFile, ex));
				// A file that fails to load is replaced with an empty <config/> root, so XPath
				// lookups on it find nothing instead of throwing.
				this._xmlConfig.LoadXml("<config/>");
			}
			return this._xmlConfig;
		}

		/// <summary>
		/// Gets the Configuration file in <see cref="XmlDocument"/> format at the selected node path.
		/// </summary>
		/// <param name="nodePath">XML node path (eg. '/config')</param>
		/// <returns>Null if config file does not exist or node path was not found, otherwise an XML Document with the selected node as the root.</returns>
		public XmlDocument GetXmlConfig(string nodePath)
		{
			XmlDocument xmlConfig = this.GetXmlConfig();
			if (string.IsNullOrEmpty(nodePath))
			{
				return xmlConfig;
			}
			if (null == xmlConfig)
			{
				return xmlConfig;
			}
			var xmlConfigSection = new XmlDocument();
			try
			{
				XmlNode xmlNode = xmlConfig.SelectSingleNode(nodePath);
				// A path with no match in the plugin config falls back below to the same path in
				// the host default config.
				if (null == xmlNode) xmlConfigSection = null;
				else xmlConfigSection.LoadXml(xmlNode.OuterXml);
			}
			catch (Exception ex)
			{
				Utils.WriteToDebugView(string.Format("Failed reading {1} config file: {0}", ex, this.ConfigFile));
				xmlConfigSection = null;
			}
			if (null == xmlConfigSection)
			{
				// Read default
				xmlConfigSection = this.GetXmlConfigDefault(nodePath);
			}
			return xmlConfigSection;
		}

		/// <summary>
		/// Similar to <see cref="GetXmlConfig(string)"/> but reads the added provider plugin config file only.
		/// </summary>
		/// <param name="nodePath">XML node path (eg. '/config')</param>
		/// <returns>Null if config file does not exist or node path was not found, otherwise an XML Document with the selected node as the root.</returns>
		public XmlDocument GetXmlConfigDefault(string nodePath)
		{
			XmlDocument xmlConfig = this.GetXmlConfigDefault();
			if (string.IsNullOrEmpty(nodePath))
			{
				return xmlConfig;
			}
			if (null == xmlConfig)
			{
				return xmlConfig;
			}
			var xmlConfigSection = new XmlDocument();
			try
			{
				XmlNode xmlNode = xmlConfig.SelectSingleNode(nodePath);
				if (null == xmlNode) xmlConfigSection = null;
				else xmlConfigSection.LoadXml(xmlNode.OuterXml);
			}
			catch (Exception ex)
			{
				Utils.WriteToDebugView(string.Format("Failed reading {1} config file: {0}", ex, this.DefaultConfigFile));
				xmlConfigSection = null;
			}
			return xmlConfigSection;
		}

		/// <summary>
		/// Gets the provider plugins config file in <see cref="XmlDocument"/> format.<br />
		/// Can return NULL if file does not exist.
		/// </summary>
		/// <returns>The Provider config file or an empty document.</returns>
		public XmlDocument GetXmlConfigDefault()
		{
			if (this._xmlConfigDefault != null)
			{
				return this._xmlConfigDefault;
			}

			string _configFile;

			// Reads only the host's default config; cached the same way as GetXmlConfig.
			if (this.DefaultConfigFile != null && File.Exists(this.DefaultConfigFile))
			{
				_configFile = this.DefaultConfigFile;
			}
			else
			{
				// Return an empty doc
				return new XmlDocument();
			}
			this._xmlConfigDefault = new XmlDocument();
			try
			{
				this._xmlConfigDefault.Load(_configFile);
			}
			catch (Exception ex)
			{
				Utils.WriteToDebugView(string.Format("Failed reading {0} config file: {1}", this.DefaultConfigFile, ex));
				this._xmlConfigDefault.LoadXml("<config/>");
			}
			return this._xmlConfigDefault;
		}

		/// <summary>
		/// Gets an XML configuration value.
		/// </summary>
		/// <param name="nodePath">XML node path (eg. '/config')</param>
		/// <param name="attributeName">Attribute name</param>
		/// <param name="defaultValue">Value to use as default</param>
		/// <returns>The XML attribute value or <param name="defaultValue"></param> if not found</returns>
		public string GetConfig(string nodePath, string attributeName, string defaultValue)
		{
			// Without the plugin's own config file the default is returned even when the host
			// config has the node, unlike GetConfig(nodePath).
			if (string.IsNullOrEmpty(this.ConfigFile) || !File.Exists(this.ConfigFile))
			{
				return defaultValue;
			}
			XmlDocument xmlConfig = this.GetXmlConfig();
			string ret = null;

			try
			{
				ret = Utils.GetXmlValueDef(xmlConfig.SelectSingleNode(nodePath), attributeName, defaultValue);
			}
			catch (Exception ex)
			{
				Utils.WriteToDebugView(string.Format("Failed reading {0} config file: {1}", this.ConfigFile, ex));
				// A parse or XPath error returns null, not defaultValue.
				ret = null;
			}
			return ret;
		}

		/// <summary>
		/// Similar to <see cref="GetConfig(string, string, string)"/> but returns an inner/outer text and with no default value.
		/// </summary>
		/// <param name="nodePath">XML node path (eg. '/config')</param>
		/// <param name="getInnerText">Option to return the inner text instead of the outer text. Outer text is the default.</param>
		/// <returns>The XML outer or inner text</returns>
		public string GetConfig(string nodePath, bool getInnerText = false)
		{
			if ((string.IsNullOrEmpty(this.ConfigFile) || !File.Exists(this.ConfigFile)) && (string.IsNullOrEmpty(this.DefaultConfigFile) || !File.Exists(this.DefaultConfigFile)))
			{
				return null;
			}
			XmlDocument xmlConfig = this.GetXmlConfig(nodePath);
			if (null == xmlConfig) return null;
			return getInnerText?xmlConfig.InnerText:xmlConfig.OuterXml;
		}

		/// <summary>
		/// Sets an XML configuration value.
		/// </summary>
		/// <param name="nodePath">XML node path (eg. '/config')</param>
		/// <param name="attributeName">Attribute name</param>
		/// <param name="value"></param>
		public void SetConfig(string nodePath, string attributeName, string value)
		{
			// Changes are only written to the plugin's own existing file and are never created in
			// the host default config.
			if (string.IsNullOrEmpty(this.ConfigFile) || !File.Exists(this.ConfigFile))
			{
				return;
			}
			XmlDocument xmlConfig = this.GetXmlConfig();
			try
			{
				Utils.SetAttribute(xmlConfig, xmlConfig.SelectSingleNode(nodePath), attributeName, value);
				// Saves the cached document, so any edits made earlier to that document are
				// written to disk as well.
				xmlConfig.Save(this.ConfigFile);
			}
			catch (Exception ex)
			{
				Utils.WriteToDebugView(string.Format("Failed writing {0} config file: {1}", this.ConfigFile, ex));
			}
		}

		/// <summary>
		/// Verify the username and password
		/// </summary>
		/// <returns>true = All's well</returns>
		public virtual bool CheckRtmp()
		{
			return false;
		}

		/// <summary>
		/// Verify the username and password with stream arguments
		/// </summary>
		/// <param name="streamArgs">Stream arguments</param>
		/// <returns>true = All's well</returns>
		public virtual bool CheckRtmp(StartStreamArgs streamArgs)
		{
			if (null == streamArgs)
				return this.CheckRtmp();
			Channel channel = streamArgs.Channel;
			channel.FlashUserAgent = streamArgs.FlashUserAgent;
			// Livestream services keep an empty user agent; the others get
			// "ProductName/major.minor" built from the core file version.
			if (string.IsNullOrEmpty(channel.FlashUserAgent) && !Regex.IsMatch(channel.ServiceName, "Livestream", RegexOptions.IgnoreCase))
			{
				string[] ver = Utils.CoreAssemblyFileVersion.Split('.');
				channel.FlashUserAgent = Application.ProductName + '/' + ver[0] + '.' + ver[1];
			}
			return this.CheckRtmp();
		}

		/// <summary>
		/// Same as <see cref="CheckRtmpAsync(AsyncCallback, StartStreamArgs, int)"/> without a timeout
		/// </summary>
		public IAsyncResult CheckRtmpAsync(AsyncCallback callback, StartStreamArgs streamArgs)
		{
			return this.CheckRtmpAsync(callback, streamArgs, -1);
		}

		/// <summary>
		/// Asynchronously verifies the username and password with a timeout setting of <param name="timeoutMs"></param>
		/// </summary>
		public IAsyncResult CheckRtmpAsync(AsyncCallback callback, StartStreamArgs streamArgs, int timeoutMs)
		{
			// No return handler and no timeout, just make a call back and not expecting back
			if (timeoutMs <= -1 && null == callback)
			{
				// Lets assume calling this without a callBack and a ping timeout, lets not rely on the provider itself
				callback = new AsyncCallback(this.EnsureEndCheckRtmp);
			}
			IAsyncResult ar = this.BeginCheckRtmp(callback, streamArgs);
			if (timeoutMs > -1)
			{
				// Blocks the calling thread up to timeoutMs; on success the result is collected
				// here, so a callback passed with a timeout must not call EndCheckRtmp again.
				if (ar.AsyncWaitHandle.WaitOne(timeoutMs, true))
				{
					bool result = this.EndCheckRtmp(ar);
				}
				else
				{
					// On timeout the exception is stored on streamArgs before it is thrown, so
					// code holding only streamArgs can still see why the call failed; the
					// background call keeps running.
					var timeoutExcep = new TimeoutException(string.Format("Async call to '{0}' timed out.", this._checkRtmpHandler.Method));
					streamArgs.Exception = timeoutExcep;
					throw timeoutExcep;
				}
			}
			return ar;
		}

		/// <summary>
		/// Fallback callback used when CheckRtmpAsync is given neither a callback nor a timeout, so
		/// EndInvoke is still called and the wait handle is closed.
		/// </summary>
		private void EnsureEndCheckRtmp(IAsyncResult ar)
		{
			this.EndCheckRtmp(ar);
		}

		/// <summary>
		/// Asynchronously verify the username and password<br />
		/// It is recommended that all Provider plugins to use this method so that any other external calls 
		/// to these objects will not interfere</summary>
		/// <returns>Returns the handler used in <see cref="EndCheckRtmp"/></returns>
		/// <seealso cref="BeginCheckRtmp(AsyncCallback, StartStreamArgs)"/>
		/// <seealso cref="OnAfterStreamStop"/>
		public IAsyncResult BeginCheckRtmp()
		{
			return this.BeginCheckRtmp(null, null);
		}

		/// <summary>
		/// Asynchronously verify the username and password<br />
		/// It is recommended that all Provider plugins to use this method so that any other external calls 
		/// to these objects will not interfere.
		/// </summary>
        /// <param name="callback">The method to be called when the asynchronous call is complete</param>
        /// <param name="streamArgs">Stream arguments</param>
		/// <returns>Returns the handler used in <see cref="EndCheckRtmp(IAsyncResult)"/></returns>
		/// <seealso cref="OnAfterStreamStop(StartStreamArgs)"/>
		public IAsyncResult BeginCheckRtmp(AsyncCallback callback, StartStreamArgs streamArgs)
		{
			// The handler is stored on the instance, so EndCheckRtmp pairs with the most recent
			// BeginCheckRtmp; overlapping calls on one instance replace it before the earlier call
			// ends.
			this._checkRtmpHandler = new CheckRtmpHandler(this.CheckRtmp);
			// streamArgs goes both to CheckRtmp and in as the async state, so callbacks can read
			// it back from IAsyncResult.AsyncState.
			return this._checkRtmpHandler.BeginInvoke(streamArgs, callback, streamArgs);
		}

		/// <summary>
		/// Processes the asynchronous verification of the username and password
		/// invoked by <see cref="BeginCheckRtmp"/>
		/// </summary>
		/// <param name="ar">Delegate object returned from BeginCheckRtmp(...)</param>
		/// <returns>true = All's okay, false = Something's wrong</returns>
		public bool EndCheckRtmp(IAsyncResult ar)
		{
			// Returns false without calling EndInvoke when no Begin call has set the handler yet.
			bool ret = this._checkRtmpHandler==null?false:this._checkRtmpHandler.EndInvoke(ar);
			// The wait handle is closed here, so the IAsyncResult's AsyncWaitHandle must not be
			// waited on after this call.
			ar.AsyncWaitHandle.Close();
			return ret;
		}

		/// <summary>
		/// Get the RTMP url and stream name.
		/// Leave this alone it it doesn't apply to current provider.
		/// </summary>
		/// <param name="rtmpUrl">RTMP url</param>
		/// <param name="streamName">Stream name required</param>
		/// <returns>true = Parameters were generated correctly</returns>
		public virtual bool GetRtmp(out string rtmpUrl, out string streamName)
		{
			rtmpUrl = streamName = null;
			return false;
		}

		/// <summary>
		/// Get the RTMP url and stream name with Stream arguments
		/// Leave this alone it it doesn't apply to current provider.
		/// </summary>
		/// <param name="streamArgs">Stream arguments</param>
		/// <returns>true = Parameters were generated correctly</returns>
		public virtual bool GetRtmp(StartStreamArgs streamArgs)
		{
			// Runs on a thread-pool thread through BeginGetRtmp, so the thread culture is set here
			// before any culture-sensitive work.
			QuameLix.Localization.Localize.Localizer.SetCurrentThreadCulture(null);
			string rtmpUrl;
			string streamName;
			rtmpUrl=null;
			streamName=null;
			Channel channel = streamArgs.Channel;
			bool isRtmp = true;
			if (null != channel)
			{
				// An empty ServiceType counts as RTMP; only RTMP channels get rtmp_2ch and the
				// FlashUserAgent default.
				isRtmp = string.IsNullOrEmpty(channel.ServiceType) || "rtmp".Equals(channel.ServiceType);
				if (isRtmp)
					this.SetRtmp2ChFromConfigFile(channel);
			}
			bool ret = false;
			try
			{
				// An exception from the provider's GetRtmp is stored on streamArgs instead of
				// being thrown, and ret stays false; the null url and stream name are still copied
				// out below.
				ret = this.GetRtmp(out rtmpUrl, out streamName);
			}
			catch (Exception exception)
			{
				streamArgs.Exception = exception;
			}
			streamArgs.RtmpUrl = rtmpUrl;
			streamArgs.StreamName = streamName;
			streamArgs.ShareLink = this.ShareLink;
			int maxRtmpResponseTime;
			// maxRtmpResponseTime comes from the config attribute and is parsed with the invariant
			// culture; a missing config file or a value that will not parse gives 15.
			streamArgs.MaxRtmpResponseTime = int.TryParse(this.GetConfig("config", "maxRtmpResponseTime", "15"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out maxRtmpResponseTime) ? maxRtmpResponseTime : 15;
			if (null != channel)
			{
				channel.RtmpUrl = rtmpUrl;
				channel.StreamName = streamName;
				if (!string.IsNullOrEmpty(this.ShareLink))
					channel.Link = this.ShareLink;
				if (isRtmp)
				{
					channel.FlashUserAgent = streamArgs.FlashUserAgent;
					if (string.IsNullOrEmpty(channel.FlashUserAgent) && !Regex.IsMatch(channel.ServiceName, "Livestream", RegexOptions.IgnoreCase))
					{
						// The default user agent is the product name plus the first two parts of
						// the core file version, e.g. version "2.9.1234.5" gives
						// "ProductName/2.9"; it needs at least two dot-separated parts.
						var ver = Utils.CoreAssemblyFileVersion.Split('.');
						channel.FlashUserAgent = Application.ProductName + '/' + ver[0] + '.' + ver[1];
					}
				}
			}
			// The assembly path, name and file version are read once per instance and then cached;
			// if reading the version fails it stays null.
			if (null == this._assemblyLocation)
			{
				this._assemblyLocation = this.GetType().Assembly.Location;
				this._assemblyName = Path.GetFileNameWithoutExtension(this._assemblyLocation);
				try
				{
					FileVersionInfo fvi = null == this._assemblyLocation ? null : FileVersionInfo.GetVersionInfo(this._assemblyLocation);
					this._assemblyVersion = null == fvi ? null : fvi.FileVersion;
				}
				catch { }
			}
			// Dictionary.Add throws on a duplicate key, so running GetRtmp twice with the same
			// streamArgs throws here.
			streamArgs.ExtraMeta.Add("pluginName", this._assemblyName);
			streamArgs.ExtraMeta.Add("pluginVersion", this._assemblyVersion);
			return ret;
		}

		/// <summary>
		/// Sets rtmp_2ch value in the Channel via Configuration file
		/// </summary>
		/// <param name="channel">Channel</param>
		public void SetRtmp2ChFromConfigFile(Channel channel)
		{
			if (null == channel)
			{
				return;
			}
			int ch;
			try
			{
				// Lookup order: the extraConfig entry first, then the rtmpParams attribute, then
				// _rtmp2ChDef; any value that will not parse becomes -1.
				string _ch = this.GetExtraConfig("rtmp_2ch", null);
				if (string.IsNullOrEmpty(_ch))
					_ch = this.GetConfig("config/rtmpParams", "rtmp_2ch", this._rtmp2ChDef);
				ch = int.Parse(_ch);
			}
			catch
			{
				ch = -1;
			}
			int chc;
			try
			{
				// A value already on the channel wins over the config value; if the channel has
				// none or it will not parse, the config value is used.
				chc = int.Parse(channel.GetRtmpConfig("rtmp_2ch"));
			}
			catch
			{
				chc = ch;
			}
			int rtmp_2ch = ch!=chc?chc:ch;
				// A negative result clears the setting by writing an empty string and does not
				// store "-1".
				channel.SetRtmpConfig("rtmp_2ch", rtmp_2ch>=0?rtmp_2ch.ToString():"");
		}

		/// <summary>
		/// Get extra configurations (eg. extraconfig="rtmp_2ch=-1|ivs=1")
		/// </summary>
		/// <param name="key">Config key</param>
		/// <param name="defaultValue">Value if is empty or not found</param>
		/// <returns>Config value</returns>
		public string GetExtraConfig(string key, string defaultValue)
		{
			string ret = null;
			string extraconfig = this.GetConfig("config/channel", "extraConfig", "");
			if (string.IsNullOrEmpty(extraconfig)) return defaultValue;
			// Entries are split on backslash and each one into key and value on ':', e.g.
			// "rtmp_2ch:1\ivs:0" gives rtmp_2ch = "1"; keys are matched without regard to case.
			string[] extraconfig2 = extraconfig.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
			if (extraconfig2.Length == 0) return defaultValue;
			foreach (string s in extraconfig2)
			{
				string[] kvp = s.Split(new char[] { ':' });
				if (!kvp[0].Equals(key, StringComparison.OrdinalIgnoreCase))
					continue;
				// Only the first matching key counts; a key with no value or an empty value gives
				// defaultValue.
				if (kvp.Length < 2)
					ret = defaultValue;
				else
					ret = string.IsNullOrEmpty(kvp[1]) ? defaultValue : kvp[1];
				break;
			}
			return ret ?? defaultValue;
		}

		/// <summary>
		/// Same as <see cref="GetRtmpAsync(AsyncCallback, StartStreamArgs, int)"/> without a timeout
		/// </summary>
		public IAsyncResult GetRtmpAsync(AsyncCallback callback, StartStreamArgs streamArgs)
		{
			return this.GetRtmpAsync(callback, streamArgs, -1);
		}

		/// <summary>
		/// Same as <see cref="GetRtmpAsync(AsyncCallback, StartStreamArgs)"/> but with a timeout setting of <param name="timeoutMs"></param>
		/// </summary>
		public IAsyncResult GetRtmpAsync(AsyncCallback callback, StartStreamArgs streamArgs, int timeoutMs)
		{
			// No return handler and no timeout, just make a call back and not expecting back
			if (timeoutMs <= -1 && null == callback)
			{
                // Lets assume calling this without a callBack and a ping timeout, lets not rely on the provider itself
				callback = new AsyncCallback(this.EnsureEndGetRtmp);
			}
			IAsyncResult ar = this.BeginGetRtmp(callback, streamArgs);
			if (timeoutMs > -1)
			{
				// Blocks up to timeoutMs; on success EndGetRtmp runs here, which closes the wait
				// handle, so a callback given along with a timeout must not end the call a second
				// time.
				if (ar.AsyncWaitHandle.WaitOne(timeoutMs, true))
				{
					bool result = this.EndGetRtmp(ar);
				}
				else
				{
					// On timeout the exception is recorded on streamArgs and then thrown; the
					// background GetRtmp is not stopped.
					var timeoutExcep = new TimeoutException(string.Format("Async call to '{0}' timed out.", this._getRtmpHandler.Method));
					streamArgs.Exception = timeoutExcep;
					throw timeoutExcep;
				}
			}
			return ar;
		}

		/// <summary>
		/// Fallback callback for GetRtmpAsync with no callback and no timeout, so EndInvoke always
		/// runs and the wait handle is closed.
		/// </summary>
		private void EnsureEndGetRtmp(IAsyncResult ar)
		{
			this.EndGetRtmp(ar);
		}

		/// <summary>
		/// Asynchronously get the Rtmp address and stream key.<br />
		/// It is recommended that all Provider plugins to use this method so that any other external calls 
		/// to these objects will not interfere.
		/// </summary>
        /// <param name="callback">The method to be called when the asynchronous call is complete</param>
        /// <param name="streamArgs">Stream arguments</param>
		/// <returns>Returns the handler used in <see cref="EndGetRtmp(IAsyncResult)"/></returns>
		/// <seealso cref="OnAfterStreamStop(StartStreamArgs)"/>
		public IAsyncResult BeginGetRtmp(AsyncCallback callback, StartStreamArgs streamArgs)
		{
			// One handler per instance: a new BeginGetRtmp replaces the handler that EndGetRtmp
			// will use.
			this._getRtmpHandler = new GetRtmpHandler(this.GetRtmp);
			return this._getRtmpHandler.BeginInvoke(streamArgs, callback, streamArgs);
		}

		/// <summary>
		/// Processes the asynchronous get of the Rtmp address and stream key
		/// </summary>
		/// <param name="ar">Delegate object returned from <see cref="BeginGetRtmp"/></param>
		/// <returns>true = All's okay, false = Something's wrong</returns>
		public bool EndGetRtmp(IAsyncResult ar)
		{
			// Without a prior BeginGetRtmp this returns false and never calls EndInvoke.
			bool ret = this._getRtmpHandler==null?false:this._getRtmpHandler.EndInvoke(ar);
			ar.AsyncWaitHandle.Close();
			return ret;
		}
		#region Extra

		/// <summary>
		/// Returns a list of channels
		/// </summary>
		/// <returns>List of channels</returns>
		public virtual Dictionary<string, string> GetChannels()
		{
			return new Dictionary<string, string>();
		}

		/// <summary>
		/// Returns a list of possible Rtmp target addressess<br />
		/// Mostly used for Providers with mult-regional auto select ingest settings.<br />
		/// <see cref="OnGetBestLocation"/> shows the method that sets a continuous generator incrementing
		/// at n-second intervals calling this method to process available targets and in collaboration with rtmp analytics,
		/// sorts out the recommended ingest target for the 
		/// </summary>
		/// <returns>List of Rtmp urls</returns>
		public virtual Dictionary<string, string> GetRtmpTargets()
		{
			// "Default" with an empty url is always the first entry; a second location with the
			// same name makes Add throw, and the catch then drops that location and all after it.
			Dictionary<string, string> ret = new Dictionary<string, string>
                {
                    { "Default", ""}
                };
			XmlDocument xmlLos = this.GetXmlConfig("config/locations");
			if (xmlLos != null)
			{
				try
				{
					XmlNodeList rtmpLocations =
						xmlLos.SelectNodes("locations/location");
					if (rtmpLocations != null)
						foreach (XmlNode rtmpLocation in rtmpLocations)
						{
							ret.Add(Utils.GetXmlValueDef(rtmpLocation, "name", ""),
								Utils.GetXmlValueDef(rtmpLocation, "url", ""));
						}
				}
				catch { }
			}
			return ret;
		}


		/// <summary>
		/// Returns a list of possible resolutions for a video codec
		/// </summary>
		/// <param name="codec"></param>
		/// <returns></returns>
		public ResolutionList GetSupportedResolutions(string codec)
		{
			XmlDocument xmlVideoCodecExt = GetXmlConfig("config/videoCodecs");
			bool lookupDefault = false;
			ResolutionList ret = null;
			do
			{
				if (xmlVideoCodecExt != null)
				{
					XmlNodeList xmlVideoCodecs = xmlVideoCodecExt.SelectNodes("videoCodecs/videoCodec");
					foreach (XmlNode xmlVideoCodec in xmlVideoCodecs)
					{
						// A videoCodec element that lacks a "name" or "key" attribute throws
						// NullReferenceException here, because neither method catches it.
						if (!(xmlVideoCodec.Attributes["name"].Value.Equals(codec) || xmlVideoCodec.Attributes["key"].Value.Equals(codec)))
							continue;
						var xmlResolutions = xmlVideoCodec.SelectSingleNode("resolutions");
						if (xmlResolutions != null && !string.IsNullOrEmpty(xmlResolutions.InnerXml))
						{
							ret = new ResolutionList();
							ret.FromXml(string.Format("<Resolutions>{0}</Resolutions>", xmlResolutions.InnerXml));
							// An empty resolution list counts as not found, so the default config
							// is tried next.
							if (ret.Count == 0)
								ret = null;
						}
						break;
					}
				}
				// Each lookup tries the plugin config first, then the host default config once;
				// lookupDefault stops the loop after that second pass.
				if (ret == null)
				{
					if (lookupDefault) break;
					xmlVideoCodecExt = GetXmlConfigDefault("config/videoCodecs");
					lookupDefault = true;
				}
			} while (ret == null);
			return ret;
		}

		/// <summary>
		/// Returns a list of frame rates
		/// </summary>
		/// <param name="codecKey">Codec</param>
		/// <returns>Array of frame rates</returns>
		/// <seealso cref="GetSupportedFramerates2(string)"/>
		public List<decimal> GetSupportedFramerates(string codecKey)
		{
			Dictionary<string, decimal> ret = this.GetSupportedFramerates2(codecKey);
			return ret == null ? null : ret.Values.ToList();
		}

		/// <summary>
		/// Returns a list of frame rates
		/// </summary>
		/// <param name="codecKey">Codec</param>
		/// <returns>Array of frame rates (String)</returns>
		/// <seealso cref="GetSupportedFramerates3(string, out bool)"/>
		public string GetSupportedFrameratesDesc(string codecKey)
		{
			Dictionary<string, decimal> _ret = GetSupportedFramerates2(codecKey);
			return _ret == null ? null : string.Join(", ", _ret.Keys.ToArray());
		}

		/// <summary>
		/// Returns a list of frame rates
		/// </summary>
		/// <param name="codecKey">Codec</param>
		/// <returns>FPS lists</returns>
		/// <seealso cref="GetSupportedFramerates3(string, out bool)"/>
		public Dictionary<string, decimal> GetSupportedFramerates2(string codecKey)
		{
			bool warnOnly;
			return this.GetSupportedFramerates3(codecKey, out warnOnly);
		}

		/// <summary>
		/// Returns a list of frame rates and if it is warn only
		/// </summary>
		/// <param name="codecKey">Codec</param>
		/// <param name="warnOnly">Whether the streaming provider has selected frame rates, no matter what FPS you enter it will only show a warning in the stats, this is particularly referred to Ustream but not limited to</param>
		/// <returns>FPS lists</returns>
		public Dictionary<string, decimal> GetSupportedFramerates3(string codecKey, out bool warnOnly)
		{
			Dictionary<string, decimal> ret = null;
			warnOnly = false;
			XmlDocument xmlVideoCodecExt = this.GetXmlConfig("config/videoCodecs");
			bool lookupDefault = false;
			do
			{
				if (xmlVideoCodecExt != null)
				{
					XmlNodeList xmlVideoCodecs = xmlVideoCodecExt.SelectNodes("videoCodecs/videoCodec");
					foreach (XmlNode xmlVideoCodec in xmlVideoCodecs)
					{
						if (!(xmlVideoCodec.Attributes["name"].Value.Equals(codecKey) || xmlVideoCodec.Attributes["key"].Value.Equals(codecKey)))
							continue;
						string tmp;
						tmp=Xml.GetXmlValueDef(xmlVideoCodec, "framerates", "");
						// fpsWarnOnly is read for every matching codec, even when it has no
						// frame-rate list.
						warnOnly = StaticClass.PositiveValues.Contains(Xml.GetXmlValueDef(xmlVideoCodec, "fpsWarnOnly", ""));
						if (!string.IsNullOrEmpty(tmp))
						{
							string[] fps = tmp.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
							if (fps.Length == 0)
								break;
							ret = new Dictionary<string, decimal>();
							foreach (string fp in fps)
							{
								// Each item is "value" or "value|label", e.g. "29.97|NTSC,30"
								// gives {"NTSC":29.97, "30":30}; items that will not parse are
								// skipped.
								string[] _fp = fp.Split('|');
								decimal fpsValue;
								if (
									decimal.TryParse(_fp[0].Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo,
										out fpsValue))
								{
									// Duplicate values are skipped; if two different values share
									// a label, Add throws.
									if (!ret.ContainsValue(fpsValue))
									{
										ret.Add(_fp.Length == 1 || string.IsNullOrEmpty(_fp[1]) ? fpsValue.ToString() : _fp[1], fpsValue);
									}
								}
							}
							if (ret.Count == 0) ret = null;
						}
						break;
					}
				}
				if (ret == null)
				{
					if (lookupDefault) break;
					xmlVideoCodecExt = this.GetXmlConfigDefault("config/videoCodecs");
					lookupDefault = true;
				}
			} while (ret == null);
			return ret;
		}

		/// <summary>
		/// Returns the maximum encode bitrate for a codec
		/// </summary>
		/// <param name="codecKey">Codec key</param>
		/// <returns></returns>
		public int GetMaxEncode(string codecKey)
		{
			int? ret = null;
			XmlDocument xmlVideoCodecExt = GetXmlConfig("config/videoCodecs");
			bool lookupDefault = false;
			do
			{
				if (xmlVideoCodecExt != null)
				{
					XmlNodeList xmlVideoCodecs = xmlVideoCodecExt.SelectNodes("videoCodecs/videoCodec");
					foreach (XmlNode xmlVideoCodec in xmlVideoCodecs)
					{
						if (!(xmlVideoCodec.Attributes["name"].Value.Equals(codecKey) || xmlVideoCodec.Attributes["key"].Value.Equals(codecKey)))
							continue;
						string maxEncode = Xml.GetXmlValueDef(xmlVideoCodec, "maxEncode", "");
						if (!string.IsNullOrEmpty(maxEncode))
						{
							int tmpRet;
							// A maxEncode value that will not parse still sets 0 and stops the
							// default lookup; a missing codec or attribute also gives 0.
							int.TryParse(maxEncode, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out tmpRet);
							ret = tmpRet;
						}
						break;
					}
				}
				if (ret == null)
				{
					if (lookupDefault) break;
					xmlVideoCodecExt = GetXmlConfigDefault("config/videoCodecs");
					lookupDefault = true;
				}
			} while (ret == null);
			return ret.GetValueOrDefault(0);
		}

		/// <summary>
		/// Returns if the Channel will send the Rtmp auto selecta ingest setting.<br />
		/// Called from <see cref="GetBestLocationAsync(Action{StartStreamArgs}, StartStreamArgs)"/> and <see cref="OnGetBestLocation"/>.
		/// </summary>
		/// <returns></returns>
		public virtual bool IsAutoSelectLocation(StartStreamArgs streamArgs)
		{
			return false;
		}

		/// <summary>
		/// Called to populate the Rtmp Addresses
		/// </summary>
		/// <param name="asyncCallback"></param>
		/// <param name="args"></param>
		public virtual void GetBestLocationAsync(Action<StartStreamArgs> asyncCallback, StartStreamArgs args)
		{
			this.GetBestLocationAsync(asyncCallback, args, null);
		}

		/// <summary>
		/// Called to populate the Rtmp Addresses
		/// </summary>
		/// <param name="asyncCallback">Callback to be made upon completion</param>
		/// <param name="args">Stream arguments</param>
		/// <param name="elapseCallback">Called upon auto-ingest preparation complete</param>
		public void GetBestLocationAsync(Action<StartStreamArgs> asyncCallback, StartStreamArgs args, Action<StartStreamArgs> elapseCallback)
		{
			if (args.devDebug)
				Utils.WriteToDebugView(
					string.Format("GetBestLocationAsync: {0}{1}", Thread.CurrentThread.ManagedThreadId,
						Thread.CurrentThread.IsBackground ? ":bg" : ""));
			// The "getting best server" status is not shown during a bandwidth test.
			if (!args.xsplitbwtest)
			{
				var chProps = args.GetParentProps();
				if (chProps != null)
				{
					chProps.SetBroadcastStatusCode("BroadcastStatus_GettingBestServer");
				}
			}
			var getRtmpTargetsDel = new Func<Dictionary<string, string>>(GetRtmpTargets);
			IAsyncResult getRtmpTargetsRes = getRtmpTargetsDel.BeginInvoke(null, null);
			try
			{
				// GetRtmpTargets runs on a pool thread, but this call waits for it to finish, so
				// the caller is blocked just as with a direct call.
				getRtmpTargetsRes.AsyncWaitHandle.WaitOne();
				Dictionary<string, string> rtmpTargets = getRtmpTargetsDel.EndInvoke(getRtmpTargetsRes);
				args.Ingests = rtmpTargets;
				// Zero or negative ping settings are replaced with the PingThread defaults; the
				// sample limit defaults to 300.
				if (!(args.AutoIngestTime > 0))
					args.AutoIngestTime = PingThread.AutoIngestWaitTime;
				if (!(args.PingTimeout > 0))
					args.PingTimeout = PingThread.PingTimeoutDef;
				if (!(args.PingInterval > 0))
					args.PingInterval = PingThread.PingIntervalDef;
				if (!(args.PingMaxSamples > 0))
					args.PingMaxSamples = 300;
				args.Callback = asyncCallback;
				args.AutoIngestElapsedCallback = elapseCallback;
				// Stored on the instance so OnBeforeStreamStop can end an unfinished ping test
				// early.
				gbla = new PingThread.GetBestLocationArgs
				{
					Callback = this.OnAfterGetBestLocation,
					StreamArgs = args,
					ElapsedCallback = this.GetBestLocationElapsed,
					IsPingTesting = true
				};
				this.OnBeforeGetBestLocationAsync(args);
				OnGetBestLocation(gbla);
			}
			catch
			{
				args.Cancel = true;
				if (null != asyncCallback)
					asyncCallback(args);
				// The caller's callback runs with Cancel set before the exception is thrown again,
				// so a failure here still reports back.
				throw;
			}
		}

		private void GetBestLocationElapsed(PingThread.GetBestLocationArgs gbla)
		{
			StartStreamArgs args = gbla.StreamArgs;
			if (null != args.AutoIngestElapsedCallback)
				args.AutoIngestElapsedCallback(args);
			this.OnGetBestLocationElapsed(args);
			// Once the handler sets Cancel, the ping stopwatch stops.
			if (args.Cancel)
				gbla.Stopwatch.Stop();
		}

		// Gets called upon ping thread completion
		private void OnAfterGetBestLocation(PingThread.GetBestLocationArgs gbla)
		{
			// Can be reached both when the pings finish and from OnBeforeStreamStop; this flag
			// makes sure only the first call does any work.
			if (!gbla.IsPingTesting)
			// We've executed this once
			{
				return;
			}
			gbla.IsPingTesting = false;

			StartStreamArgs args = gbla.StreamArgs;

			for (int i = 0; i < gbla.PingThreadList.Count; i++)
			{
				PingThread pw = gbla.PingThreadList[i];
				// Every pass assigns the same shared static store, so the loop only has an effect
				// when the list is not empty.
				args.PingData = PingThread.DisplayStore;
			}

			this.OnAfterGetBestLocationAsync(ref args);
			// An override may set args to null to abort; the channel props are then disposed, and
			// the callback gets null.
			if (args == null)
			{
				ChannelProps chProps = gbla.StreamArgs.GetParentProps();
				if (chProps != null)
					chProps.Dispose();
			}
			if (null != gbla.StreamArgs.Callback) gbla.StreamArgs.Callback(args);
			// gbla is disposed here, but the instance field still refers to it; IsPingTesting is
			// already false, so OnBeforeStreamStop will not use it again.
			gbla.Dispose();
		}

		/// <summary>
		/// Called when channel has Ingest/RTMP settings below 0.<br />
		/// For the lazy, calls this method - <see cref="PingThread.GetBestLocation"/>.<br />
		/// <seealso cref="PingThread.GetBestLocation"/>
		/// </summary>
		/// <param name="gbla"></param>
		public virtual void OnGetBestLocation(PingThread.GetBestLocationArgs gbla)
		{
			PingThread.GetBestLocation(gbla);
		}

		/// <summary>
		/// Called when the ping thread has elapsed and still waiting for at least 1.
		/// </summary>
		/// <param name="streamArgs">Stream arguments</param>
		public virtual void OnGetBestLocationElapsed(StartStreamArgs streamArgs)
		{
		}
		/// <summary>
		/// Called upon ping test completion
		/// </summary>
		/// <param name="streamArgs">Stream arguments</param>
		public virtual void OnAfterGetBestLocationAsync(ref StartStreamArgs streamArgs)
		{
		}

		/// <summary>
		/// Custom authentication
		/// </summary>
		/// <param name="rtmpCmd"></param>
		public void CustomAuth(string rtmpCmd, string channelId, Channel channel)
		{
		}
		/// <summary>
		/// Processes <see cref="ShowAds(Channel, ushort)"/>
		/// </summary>
		/// <param name="channel"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public virtual bool ShowAds(Channel channel, ushort length)
		{
			return true;
		}
		/// <summary>
		/// Processes <see cref="ShowAds(Channel, ushort)"/> with stream stats
		/// </summary>
		/// <param name="channel"></param>
		/// <param name="length"></param>
		/// <param name="streamStat"></param>
		/// <returns></returns>
		public virtual bool ShowAds(Channel channel, ushort length, IStreamStat streamStat)
		{
			return true;
		}
		/// <summary>
		/// Processes <see cref="ShowAds(Channel, ushort)"/> with stream stats
		/// </summary>
		/// <param name="channel"></param>
		/// <param name="length"></param>
		/// <param name="streamStat"></param>
		/// <returns></returns>
		public virtual bool ShowAds(Channel channel, ref ushort length, IStreamStat streamStat)
		{
			return this.ShowAds(channel, length, streamStat);
		}
		/// <summary>
		/// Processes <see cref="ShowAds(Channel, string, out ushort)"/>
		/// </summary>
		/// <param name="channel"></param>
		/// <param name="triggerName"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public virtual bool ShowAds(Channel channel, string triggerName, out ushort length)
		{
			length = 0;
			return true;
		}
		/// <summary>
		/// Processes <see cref="ShowAds(Channel, string, out ushort, IStreamStat)"/>
		/// </summary>
		/// <param name="channel"></param>
		/// <param name="triggerName"></param>
		/// <param name="length"></param>
		/// <param name="streamStat"></param>
		/// <returns></returns>
		public virtual bool ShowAds(Channel channel, string triggerName, out ushort length, IStreamStat streamStat)
		{
			length = 0;
			return true;
		}

		/// <summary>
		/// Called before the stream stop operation is initiated
		/// </summary>
		public virtual void OnBeforeStreamStop(StartStreamArgs streamArgs)
		{
			// Stopping the stream while a ping test is running finishes that test now through the
			// normal completion path.
			if (this.gbla != null && this.gbla.IsPingTesting && gbla.Callback != null)
				gbla.Callback(gbla);
		}

        /// <summary>
        /// Called after the platform stop attempt
        /// </summary>
		public virtual void OnAfterStreamStop(StartStreamArgs streamArgs)
		{
			// Please override!!
		}

		/// <summary>
		/// Called before get best location async in order to perform calls that gets the neutral ingests
		/// </summary>
		public virtual void OnBeforeGetBestLocationAsync(StartStreamArgs streamArgs)
		{
			// Please override!!
		}

		/// <summary>
		/// API Domain
		/// </summary>
		public virtual string ApiDomain
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Home Domain
		/// </summary>
		public virtual string HomeDomain
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Get Social Info
		/// </summary>
		/// <returns></returns>
		public virtual SocialInfo GetTokenDetails()
		{
			return null;
		}

		/// <summary>
		/// Get Social Info
		/// </summary>
		/// <returns></returns>
		public virtual string GetTokenDetails2()
		{
			SocialInfo result = GetTokenDetails();
			return result == null ? default(string) : QuameLix.CommonUtils.Utils.ToJson(result);
		}

		/// <summary>
		/// Get Social Info with a smaller payload
		/// </summary>
		/// <returns></returns>
		public virtual string GetTokenDetails3(string id)
		{
			return null;
		}

		/// <summary>
		/// Converts an OAuth code to access token
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		public virtual string ExchangeOAuthCodeToToken(string code)
		{
			return null;
		}

		/// <summary>
		/// Retrieves app token with multiple tokens
		/// </summary>
		/// <param name="appTokens"></param>
		/// <returns></returns>
		public virtual string GetAppToken(string appTokens)
		{
			string appToken = null;
			if (!string.IsNullOrEmpty(appTokens))
			{
				// Only the first non-empty comma-separated token is used, e.g. ",abc,def" gives
				// "abc"; null or empty input gives null.
				string[] appTokens2 = appTokens.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
				if (appTokens2 != null && appTokens2.Length > 0)
					appToken = appTokens2[0];
			}
			return appToken;
		}

		/// <summary>
		/// Retrieves app token header with multiple tokens
		/// </summary>
		/// <param name="appTokens"></param>
		/// <returns></returns>
		public virtual string GetAppTokenHeader(string appTokens)
		{
			string ret=null;
			string appToken = GetAppToken(appTokens);
			if (!string.IsNullOrEmpty(appToken))
				ret=string.Format("Authorization:token {0}", appToken);
			return ret;
		}

		/// <summary>
		/// Get Social Info with multi token support
		/// </summary>
		/// <returns></returns>
		public virtual OAuthSocial2 GetTokenDetails3(string appTokens, string type)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			// The header is still sent when no token is found, and then reads "token " with
			// nothing after it.
			headers.Add("Authorization", string.Format("token {0}", GetAppToken(appTokens)));
			string response = Utils.GenerateHttpWebRequestResponse(string.Format("{0}api/auth/social?type={1}", XSBaseWebURL, HttpUtility.UrlEncode(type)), "", "GET", null, null, headers);
			if (!string.IsNullOrEmpty(response))
			{
				#region Get Social ID
				OAuthSocial1 response1;
				response1 = Utils.FromJson<OAuthSocial1>(response);
				// Both requests must report statusCode 200; only the first social record is
				// checked, and its id is used for the details request.
				if (response1 != null && response1.statusCode == 200 && response1.data != null && response1.data.Count > 0 && !string.IsNullOrEmpty(response1.data[0].social_account_id))
				{ 
					#region Get Social Details
					response = Utils.GenerateHttpWebRequestResponse(string.Format("{0}api/auth/social/{1}", XSBaseWebURL, response1.data[0].id), "", "GET", null, null, headers);
					if (!string.IsNullOrEmpty(response))
					{
						OAuthSocial2 response2;
						response2 = Utils.FromJson<OAuthSocial2>(response);
						// Only account_type 0 with an access token and a non-empty display name is
						// accepted; anything else gives null.
						if (response2 != null && response2.statusCode == 200 && response2.data != null && !string.IsNullOrEmpty(response2.data.access_token) && response2.data.account_type == 0)
						{
							response2.data.GenerateDetailsObj();
							if (response2.data.detailsObj != null && !string.IsNullOrEmpty(response2.data.detailsObj.name))
							{
								return response2;
							}
						}
					}
					#endregion
				}
				#endregion
			}
			return null;
		}

		/// <summary>
		/// Get Social Details
		/// </summary>
		/// <param name="appTokens"></param>
		/// <param name="type"></param>
		/// <param name="accountType"></param>
		/// <param name="socialAccountId"></param>
		/// <param name="scopeValidation"></param>
		/// <param name="scopes"></param>
		/// <returns></returns>
		public virtual OAuthSocial2 GetTokenDetails4(string appTokens, string type, string accountType, string socialAccountId, bool scopeValidation, string scopes)
		{
			OAuthSocial2 response2 = GetTokenDetails5(appTokens, type, accountType, socialAccountId, scopeValidation, scopes);
			if (response2 != null && response2.IsValidUserObj)
			{
				return response2;
			}
			return null;
		}

		/// <summary>
		/// Get Social Details
		/// </summary>
		/// <param name="appTokens"></param>
		/// <param name="type"></param>
		/// <param name="accountType"></param>
		/// <param name="socialAccountId"></param>
		/// <param name="scopeValidation"></param>
		/// <param name="scopes"></param>
		/// <returns></returns>
		public virtual OAuthSocial2 GetTokenDetails5(string appTokens, string type, string accountType, string socialAccountId, bool scopeValidation, string scopes)
		{
			return OAuthBase.GetTokenDetails(GetAppToken(appTokens), type, accountType, socialAccountId, scopeValidation, scopes);
		}
		#endregion
		#endregion

		/// <summary>
		/// Delegate defition for authentication verification
		/// </summary>
		/// <param name="streamArgs">Stream arguments</param>
		/// <returns>true = Successful;false = Failed</returns>
		private delegate bool CheckRtmpHandler(StartStreamArgs streamArgs);

		/// <summary>
		/// Delegate definition for getting Rtmp parameters
		/// </summary>
		/// <param name="streamArgs">Stream arguments</param>
		/// <returns>true = Successful</returns>
		private delegate bool GetRtmpHandler(StartStreamArgs streamArgs);
	}

	/// <summary>
	/// OAuth Social Base
	/// </summary>
	[Serializable]
	public class OAuthSocialBase
	{
		#region Validation
		/// <summary>
		/// HTTP status code
		/// </summary>
		public int statusCode = 0;

		/// <summary>
		/// Errors
		/// </summary>
		public List<string> errors = null;
		#endregion
	}

	/// <summary>
	/// OAuth Social1 Object
	/// </summary>
	[Serializable]
	public class OAuthSocial1 : OAuthSocialBase
	{
		#region Data
		/// <summary>
		/// Data payload
		/// </summary>
		public List<OAuthSocialData> data = null;
		#endregion
	}
}
