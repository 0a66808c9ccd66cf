using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace FacebookLive.ApiBase
{
	/// <summary>
	/// Static helpers of the Facebook API layer: query strings, Unix time stamps, reading a
	/// response stream, running on a control's thread and debug output.
	/// </summary>
	public static class Utility
	{
		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private static readonly char[] Rfc3986ReservedChars = { '!', '*', '\'', '(', ')' };

		/// <summary>
		/// Escapes a value for a URI per RFC 3986, which also escapes the characters that
		/// Uri.EscapeDataString leaves alone under RFC 2396.
		/// </summary>
		public static string EscapeUriDataStringRfc3986(this string value)
		{
			if (value == null) return null;
			var escaped = new StringBuilder(Uri.EscapeDataString(value));
			foreach (var c in Rfc3986ReservedChars)
				escaped.Replace(c.ToString(), Uri.HexEscape(c));
			return escaped.ToString();
		}

		public static NameValueCollection ToNameValueCollection(this IDictionary<string, string> dictionary)
		{
			var collection = new NameValueCollection();
			if (dictionary != null)
				foreach (var pair in dictionary)
					collection.Add(pair.Key, pair.Value);
			return collection;
		}

		public static string ToQueryString(this IDictionary<string, string> dictionary)
		{
			if (dictionary == null) return string.Empty;
			return string.Join("&", dictionary.Select(pair => pair.Key.EscapeUriDataStringRfc3986() + "=" + (pair.Value ?? string.Empty).EscapeUriDataStringRfc3986()));
		}

		/// <summary>
		/// Values are written with their invariant text; a null value gives an empty one.
		/// </summary>
		public static string ToQueryString(this IDictionary<string, object> dictionary)
		{
			if (dictionary == null) return string.Empty;
			return string.Join("&", dictionary.Select(pair => pair.Key.EscapeUriDataStringRfc3986() + "=" + (Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty).EscapeUriDataStringRfc3986()));
		}

		/// <summary>
		/// Whole seconds since 1970-01-01 UTC.
		/// </summary>
		public static long DateTimeToUnixTimeStamp(DateTime dateTime)
		{
			return (long)Math.Floor((dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds);
		}

		/// <summary>
		/// Reads the whole stream as UTF-8 text; null when there is no stream.
		/// </summary>
		public static string GenerateStringFromStream(Stream stream)
		{
			if (stream == null) return null;
			using (var reader = new StreamReader(stream, Encoding.UTF8))
				return reader.ReadToEnd();
		}

		/// <summary>
		/// Adds (or replaces) each entry of items in target.
		/// </summary>
		public static void AddRange<TKey, TValue>(IDictionary<TKey, TValue> target, IDictionary<TKey, TValue> items)
		{
			foreach (var pair in items)
				target[pair.Key] = pair.Value;
		}

		/// <summary>
		/// Runs action on the control's thread and waits for it; at once when already there or when
		/// the control has no handle yet.
		/// </summary>
		public static void InvokeIfRequired(Control control, Action action)
		{
			if (control != null && control.InvokeRequired)
				control.Invoke(action);
			else
				action();
		}

		/// <summary>
		/// Posts action to the control's thread without waiting; at once when already there or when
		/// the control has no handle yet.
		/// </summary>
		public static void BeginInvokeIfRequired(Control control, Action action)
		{
			if (control != null && control.InvokeRequired)
				control.BeginInvoke(action);
			else
				action();
		}

		public static void WriteToDebugView(string message, string label = null)
		{
			BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(message, label);
		}

		public static void WriteException(Exception e)
		{
			WriteToDebugView(e.ToString());
		}
	}
}
