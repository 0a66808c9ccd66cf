namespace BriviRa.Quamelix.AddinFramework
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Reflection;
	using System.Security.Cryptography;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml;
	using BriviRa.Quamelix.AddinFramework.Classes;
	using Microsoft.Win32;
	using Newtonsoft.Json;

	/// <summary>
	/// The framework's helpers that the framework and every plug-in call: JSON, XML values,
	/// debug-view logging, exception logging and showing, web requests, hashes, encoder parameter
	/// strings, assembly versions and escaping.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// used for exception handler, to inform the user
		/// </summary>
		private const string hA = "Some feature may not work well because of this problem.";
		/// <summary>
		/// used for exception handler
		/// </summary>
		private const string wC = "Please help us know and resolve this issue by sending this info to us.";

		/// <summary>
		/// Largest piece that Uri.EscapeDataString takes at once.
		/// </summary>
		private const int EscapeChunkSize = 32766;

		#region JSON
		public static string ToJson(this object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		/// <summary>
		/// obj as JSON, named by its type T.
		/// </summary>
		public static string ToJson<T>(T obj)
		{
			return JsonConvert.SerializeObject(obj, typeof(T), null);
		}

		public static T FromJson<T>(this string json)
		{
			if (string.IsNullOrEmpty(json)) return default(T);
			return JsonConvert.DeserializeObject<T>(json);
		}

		public static string EncodeJsString(string s)
		{
			return QuameLix.CommonUtils.Utils.EncodeJsString(s);
		}

		/// <summary>
		/// Splits "a=1&amp;b=2" into its pairs; a later repeat of a key wins, a part without the value
		/// separator gets an empty value.
		/// </summary>
		public static Dictionary<string, string> ToDictionary(string s, char pairSeparator, char valueSeparator)
		{
			var dict = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(s)) return dict;
			foreach (var pair in s.Split(new[] { pairSeparator }, StringSplitOptions.RemoveEmptyEntries))
			{
				var kv = pair.Split(new[] { valueSeparator }, 2);
				dict[kv[0]] = kv.Length > 1 ? kv[1] : "";
			}
			return dict;
		}
		#endregion

		#region XML
		public static string GetXmlValueDef(XmlNode node, string attr, string def)
		{
			return Xml.GetXmlValueDef(node, attr, def);
		}

		public static void SetAttribute(XmlDocument doc, XmlNode node, string attr, string val)
		{
			Xml.SetAttribute(doc, node, attr, val);
		}

		public static XmlNode SetAttribute(XmlDocument doc, string nodePath, string attr, string val)
		{
			return Xml.SetAttribute(doc, nodePath, attr, val);
		}

		public static void SetAttribute(XmlNode node, string attr, string val)
		{
			Xml.SetAttribute(node, attr, val);
		}

		public static string XmlEncode(string input)
		{
			return Xml.XmlEncode(input);
		}
		#endregion

		#region Debug view and exceptions
		public static void WriteToDebugView(string message)
		{
			WriteToDebugView(message, null);
		}

		public static void WriteToDebugView(string message, string category)
		{
			QuameLix.ControlLibrary.Utils.WriteToDebugView(message, category);
		}

		/// <summary>
		/// Writes the four parts of an exception report to the debug view. Blank texts get the
		/// standard ones; errors while reporting are swallowed, so logging never raises from inside
		/// a caller's catch block.
		/// </summary>
		public static void LogException(Exception ex, string whatHappened = "", string howUserIsAffected = "", string whatUserCanDo = "")
		{
			if (string.IsNullOrEmpty(howUserIsAffected) || howUserIsAffected.Trim() == "")
				howUserIsAffected = hA;
			if (string.IsNullOrEmpty(whatUserCanDo) || whatUserCanDo.Trim() == "")
				whatUserCanDo = wC;
			try
			{
				WriteToDebugView(FormatException(ex, whatHappened, howUserIsAffected, whatUserCanDo), "exception");
			}
			catch
			{
			}
		}

		/// <summary>
		/// LogException that, when showErrorMsgBox is set, also shows the report (as ShowException).
		/// </summary>
		public static void LogException(Exception ex, string whatHappened, string howUserIsAffected, string whatUserCanDo, bool showErrorMsgBox)
		{
			ShowException(ex, whatHappened, howUserIsAffected, whatUserCanDo, showErrorMsgBox);
		}

		/// <summary>
		/// Logs the exception like LogException and, when showErrorMsgBox is set, shows the report in
		/// a message box. Returns false if either step throws.
		/// </summary>
		public static bool ShowException(Exception ex, string whatHappened = "", string howUserIsAffected = "", string whatUserCanDo = "", bool showErrorMsgBox = false)
		{
			if (howUserIsAffected == null || howUserIsAffected.Trim() == string.Empty)
				howUserIsAffected = hA;
			if (whatUserCanDo == null || whatUserCanDo.Trim() == string.Empty)
				whatUserCanDo = wC;
			try
			{
				LogException(ex, whatHappened, howUserIsAffected, whatUserCanDo);
				if (showErrorMsgBox)
				{
					QuameLix.ControlLibrary.frmMessageBox.Show(string.Format("{0}{1}{1}{2}{1}{3}", whatHappened, Environment.NewLine, howUserIsAffected, whatUserCanDo),
						CoreAssemblyTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		private static string FormatException(Exception ex, string whatHappened, string howUserIsAffected, string whatUserCanDo)
		{
			var sb = new StringBuilder();
			if (!string.IsNullOrEmpty(whatHappened)) sb.AppendLine(whatHappened);
			sb.AppendLine(howUserIsAffected);
			sb.AppendLine(whatUserCanDo);
			if (ex != null) sb.Append(ex.ToString());
			return sb.ToString();
		}

		/// <summary>
		/// The help page for a failure: network and certificate problems get the connection page,
		/// anything else the general one. The page names the exception's type.
		/// </summary>
		public static string GetBlogUrlForException(Exception ex)
		{
			string baseUrl = StaticClass.CheckConfig<string>("HELPBLOGURL", "helpblogurl", "https://help.example/");
			string page = ex is WebException ? "connection-problems" : "troubleshooting";
			string error = ex == null ? "" : SafeEscapeDataString(ex.GetType().Name);
			return string.Format("{0}{1}?error={2}", baseUrl, page, error);
		}
		#endregion

		#region Web
		/// <summary>
		/// Request timeout in milliseconds for the framework's web requests.
		/// </summary>
		public static int RequestTimeout
		{
			get { return StaticClass.CheckConfig<int>("REQUESTTIMEOUT", "requesttimeout", 30000); }
		}

		public static string GenerateHttpWebRequestResponse(string url, string data, string method, string userAgent, string contentType, Dictionary<string, string> headers)
		{
			Exception ex = null;
			return GenerateHttpWebRequestResponse(url, data, method, userAgent, contentType, null, headers, ref ex);
		}

		public static string GenerateHttpWebRequestResponse(string url, string data, string method, ref Exception ex)
		{
			return GenerateHttpWebRequestResponse(url, data, method, null, null, null, null, ref ex);
		}

		public static string GenerateHttpWebRequestResponse(string url, string data, string method, string userAgent, string contentType, Dictionary<string, string> headers, out Exception ex, bool useIPv4Only)
		{
			ex = null;
			WebHeaderCollection responseHeaders = null;
			WebResponse response = null;
			return GenerateHttpWebRequestResponse(url, data, method, userAgent, contentType, null, headers, ref responseHeaders, ref response, ref ex, useIPv4Only);
		}

		public static string GenerateHttpWebRequestResponse(string url, string data, string method, string userAgent, string contentType, string accept, ref Exception ex, bool useIPv4Only)
		{
			WebHeaderCollection responseHeaders = null;
			WebResponse response = null;
			return GenerateHttpWebRequestResponse(url, data, method, userAgent, contentType, accept, null, ref responseHeaders, ref response, ref ex, useIPv4Only);
		}

		public static string GenerateHttpWebRequestResponse(string url, string data, string method, string userAgent, string contentType, string accept, Dictionary<string, string> headers, ref Exception ex)
		{
			WebHeaderCollection responseHeaders = null;
			WebResponse response = null;
			return GenerateHttpWebRequestResponse(url, data, method, userAgent, contentType, accept, headers, ref responseHeaders, ref response, ref ex, false);
		}

		public static string GenerateHttpWebRequestResponse(string url, string data, string method, string userAgent, string contentType, string accept, Dictionary<string, string> headers,
			ref WebHeaderCollection responseHeaders, ref WebResponse response, ref Exception ex)
		{
			return GenerateHttpWebRequestResponse(url, data, method, userAgent, contentType, accept, headers, ref responseHeaders, ref response, ref ex, false);
		}

		/// <summary>
		/// Sends one request and returns the response body. With GET or DELETE the data goes in the
		/// query string, otherwise in the body; without a content type, JSON data is sent as
		/// application/json and anything else as a form. A failure is returned in ex and the body of
		/// an error response, if any, is still returned. A certificate failure is offered to the
		/// OAuthBase handlers.
		/// </summary>
		public static string GenerateHttpWebRequestResponse(string url, string data, string method, string userAgent, string contentType, string accept, Dictionary<string, string> headers,
			ref WebHeaderCollection responseHeaders, ref WebResponse response, ref Exception ex, bool useIPv4Only)
		{
			ex = null;
			if (string.IsNullOrEmpty(method)) method = "GET";
			bool bodyless = method.Equals("GET", StringComparison.OrdinalIgnoreCase) || method.Equals("DELETE", StringComparison.OrdinalIgnoreCase);
			if (bodyless && !string.IsNullOrEmpty(data))
				url = string.Format("{0}{1}{2}", url, url.Contains("?") ? "&" : "?", data);

			HttpWebRequest request = null;
			try
			{
				request = (HttpWebRequest)System.Net.WebRequest.Create(url);
				request.Method = method.ToUpperInvariant();
				request.Timeout = RequestTimeout;
				if (!string.IsNullOrEmpty(userAgent)) request.UserAgent = userAgent;
				if (!string.IsNullOrEmpty(accept)) request.Accept = accept;
				if (useIPv4Only)
				{
					// a remote address that is not IPv4 is refused here, so the connection skips it
					request.ServicePoint.BindIPEndPointDelegate = (sp, remote, retry) =>
					{
						if (remote.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
							throw new NotSupportedException("IPv4 only");
						return new IPEndPoint(IPAddress.Any, 0);
					};
				}
				if (headers != null)
				{
					foreach (var header in headers)
					{
						if (header.Value == null) continue;
						if (string.Equals(header.Key, "Accept", StringComparison.OrdinalIgnoreCase)) request.Accept = header.Value;
						else if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = header.Value;
						else if (string.Equals(header.Key, "User-Agent", StringComparison.OrdinalIgnoreCase)) request.UserAgent = header.Value;
						else request.Headers[header.Key] = header.Value;
					}
				}
				if (!bodyless)
				{
					byte[] body = Encoding.UTF8.GetBytes(data ?? "");
					request.ContentType = contentType ?? ((data ?? "").Trim().Length > 0 && data.IsJson() ? "application/json" : "application/x-www-form-urlencoded");
					request.ContentLength = body.Length;
					using (var stream = request.GetRequestStream())
						stream.Write(body, 0, body.Length);
				}

				response = request.GetResponse();
				responseHeaders = response.Headers;
				return ReadResponse(response);
			}
			catch (WebException wex)
			{
				ex = wex;
				if (wex.Status == WebExceptionStatus.TrustFailure || wex.Status == WebExceptionStatus.SecureChannelFailure)
					OAuthBase.OnCertError(url, request, wex);
				if (wex.Response != null)
				{
					response = wex.Response;
					responseHeaders = wex.Response.Headers;
					try { return ReadResponse(wex.Response); } catch { }
				}
				WriteToDebugView(string.Format("{0} {1} failed: {2}", method, url, wex.Message));
				return null;
			}
			catch (Exception e)
			{
				ex = e;
				WriteToDebugView(string.Format("{0} {1} failed: {2}", method, url, e.Message));
				return null;
			}
		}

		private static string ReadResponse(WebResponse response)
		{
			using (var stream = response.GetResponseStream())
			using (var reader = new StreamReader(stream, Encoding.UTF8))
				return reader.ReadToEnd();
		}

		/// <summary>
		/// Uri.EscapeDataString over any length: the text is escaped in pieces that the runtime
		/// takes, so a long value does not throw. Null gives null.
		/// </summary>
		public static string SafeEscapeDataString(string s)
		{
			if (s == null) return null;
			if (s.Length <= EscapeChunkSize) return Uri.EscapeDataString(s);
			var sb = new StringBuilder();
			int i = 0;
			while (i < s.Length)
			{
				int len = Math.Min(EscapeChunkSize, s.Length - i);
				// a surrogate pair is not split between two pieces
				if (i + len < s.Length && char.IsHighSurrogate(s[i + len - 1])) len--;
				sb.Append(Uri.EscapeDataString(s.Substring(i, len)));
				i += len;
			}
			return sb.ToString();
		}

		public static string SafeUnescapeDataString(string s)
		{
			if (s == null) return null;
			try
			{
				return Uri.UnescapeDataString(s);
			}
			catch (Exception)
			{
				return s;
			}
		}

		public static void OpenLinkInBrowser(string url)
		{
			// Mono 6 no longer hands a URL to the desktop's opener itself, so off
			// Windows xdg-open is started with it.
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				Process.Start(new ProcessStartInfo("xdg-open", "\"" + url + "\"") { UseShellExecute = false });
			else
				Process.Start(url);
		}
		#endregion

		#region Files, processes and registry
		/// <summary>
		/// MD5 of the file's content as lowercase hex; null if the file does not exist.
		/// </summary>
		public static string GetFileHash(string filePath)
		{
			if (!File.Exists(filePath)) return null;
			using (var md5 = MD5.Create())
			using (var fs = File.OpenRead(filePath))
			{
				return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "").ToLowerInvariant();
			}
		}

		/// <summary>
		/// Whether the current user may read and write the file; false only when access is denied.
		/// </summary>
		public static bool GetHasEnoughRights(FileInfo file)
		{
			try
			{
				using (file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite)) { }
				return true;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
			catch (IOException)
			{
				return true;
			}
		}

		/// <summary>
		/// Characters that a file name may not hold, escaped to sit inside a regular expression's
		/// character class.
		/// </summary>
		public static string InvalidFilenameChars
		{
			get
			{
				var sb = new StringBuilder();
				foreach (char c in Path.GetInvalidFileNameChars())
				{
					if ("\\]^-[".IndexOf(c) >= 0) sb.Append('\\');
					sb.Append(c);
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Runs a program from the application folder (or the PATH) and returns what it wrote to
		/// standard output; null if it could not be started.
		/// </summary>
		public static string RunCmd(string fileName, string arguments, bool noWindow)
		{
			string path = Path.Combine(Application.StartupPath, fileName);
			try
			{
				var psi = new ProcessStartInfo(File.Exists(path) ? path : fileName, arguments)
				{
					UseShellExecute = false,
					RedirectStandardOutput = true,
					CreateNoWindow = noWindow,
				};
				using (var p = Process.Start(psi))
				{
					string output = p.StandardOutput.ReadToEnd();
					p.WaitForExit();
					return output;
				}
			}
			catch (Exception ex)
			{
				WriteToDebugView(string.Format("RunCmd {0} {1} failed: {2}", fileName, arguments, ex.Message));
				return null;
			}
		}

		/// <summary>
		/// Reads one registry value; defaultValue when the key or value is absent or of another type.
		/// </summary>
		public static T ReadRegistry<T>(RegistryKey root, string subKey, string valueName, T defaultValue = default(T))
		{
			try
			{
				using (var key = root.OpenSubKey(subKey))
				{
					object v = key == null ? null : key.GetValue(valueName);
					if (v == null) return defaultValue;
					if (v is T) return (T)v;
					return (T)Convert.ChangeType(v, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}

		public static T GetClone<T>(T item) where T : class, new()
		{
			return BinarySerializer<T>.Clone(item);
		}
		#endregion

		#region Encoder parameters
		/// <summary>
		/// Splits a codec string such as "libx264ext&amp;ex:preset:veryfast&amp;b:3000" into the encoder
		/// name and its parameters. A parameter's key runs to its last ':' ("ex:preset"), its value
		/// follows it; a parameter without ':' has an empty value. The filter, given the encoder name
		/// and a key, keeps only the parameters it accepts.
		/// </summary>
		public static Dictionary<string, string> ParseEncoderParams(string codec, out string encoderName, Func<string, string, bool> filter = null)
		{
			var parameters = new Dictionary<string, string>();
			encoderName = null;
			if (string.IsNullOrEmpty(codec)) return parameters;

			string[] parts = codec.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return parameters;
			encoderName = parts[0];
			for (int i = 1; i < parts.Length; i++)
			{
				string part = parts[i];
				int sep = part.LastIndexOf(':');
				string key = sep < 0 ? part : part.Substring(0, sep);
				string value = sep < 0 ? "" : part.Substring(sep + 1);
				if (filter != null && !filter(encoderName, key)) continue;
				parameters[key] = value;
			}
			return parameters;
		}
		#endregion

		#region Application
		/// <summary>
		/// The broadcaster's (the entry program's) title.
		/// </summary>
		public static string CoreAssemblyTitle
		{
			get
			{
				Assembly core = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
				var title = core.GetCustomAttributes(typeof(AssemblyTitleAttribute), false).OfType<AssemblyTitleAttribute>().FirstOrDefault();
				return title != null && !string.IsNullOrEmpty(title.Title) ? title.Title : core.GetName().Name;
			}
		}

		/// <summary>
		/// The broadcaster's (the entry program's) file version.
		/// </summary>
		public static string CoreAssemblyFileVersion
		{
			get { return GetFileVersion(Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()); }
		}

		/// <summary>
		/// This framework's file version.
		/// </summary>
		public static string AssemblyFileVersion
		{
			get { return GetFileVersion(Assembly.GetExecutingAssembly()); }
		}

		private static string GetFileVersion(Assembly assembly)
		{
			var attr = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false).OfType<AssemblyFileVersionAttribute>().FirstOrDefault();
			if (attr != null && !string.IsNullOrEmpty(attr.Version)) return attr.Version;
			return assembly.GetName().Version.ToString();
		}

		/// <summary>
		/// Whether the encoder settings take a keyframe interval (GOP, in seconds).
		/// </summary>
		public static bool IsGopSupported
		{
			get { return StaticClass.CheckConfig<bool>("ISGOPSUPPORTED", "isgopsupported", true); }
		}

		/// <summary>
		/// Set by the "noskin" option: dialogs keep the plain system look.
		/// </summary>
		public static bool NoSkin
		{
			get { return StaticClass.CheckConfig<bool>("NOSKIN", "noskin", false); }
		}

		public static float DpiScaleX
		{
			get { return QuameLix.ControlLibrary.Utils.DpiScaleX; }
		}

		public static float DpiScaleY
		{
			get { return QuameLix.ControlLibrary.Utils.DpiScaleY; }
		}
		#endregion
	}
}
