/*
 * Extension helpers that pick the nearest decimal, read an assembly's file version, check whether
 * text is wrapped like JSON, convert strings to typed values, find an image's MIME type and
 * flatten a NameValueCollection. The GetMimeType overloads feed Base64's format detection, and
 * GetVersionFromFile supplies the version in the AddinLibrary constructor.
 */
namespace BriviRa.Quamelix.AddinFramework.Classes {
	using Newtonsoft.Json;
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Diagnostics;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Globalization;
	using System.Linq;
	using System.Reflection;
	using System.Web;

	public static class Extensions {

		public static decimal GetClosestNumber(this IEnumerable<decimal> list, decimal targetNumber) {
			// A null or empty list returns the target itself, since Aggregate without a seed
			// throws on an empty sequence.
			if (list == null || list.Count() == 0) return targetNumber;
			// Keeps whichever value is closer, and on a tie keeps the later one; for target 5 over
			// {3, 7, 6}, 3 against 7 ties and keeps 7, then 6 is closer than 7, so the result is
			// 6.
			Func<decimal, decimal, decimal> checkCloseness = new Func<decimal, decimal, decimal>((n1, n2) => {
				return Math.Abs(n1 - targetNumber) < Math.Abs(n2 - targetNumber) ? n1 : n2;
			});
			return list.Aggregate(checkCloseness);
		}

		public static string GetVersionFromFile(this Assembly assembly) { return assembly == null || assembly.Location == null ? "" : FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion.Replace(", ", "."); }

		/// <summary>
		/// Checks only the outer brackets after trimming, so "{not json}" passes; nothing is
		/// parsed, and input must be non-null.
		/// </summary>
		public static bool IsJson(this string input) {
			input = input.Trim();
			return input.StartsWith("{") && input.EndsWith("}") || //For object
				input.StartsWith("[") && input.EndsWith("]"); //For array
		}

		/// <summary>
		/// Parses with the invariant culture, so "1.5" reads as 1.5 for decimal, float and double
		/// on any locale. Unparsable or empty text gives that type's zero, and an unsupported type
		/// gives null.
		/// </summary>
		public static object GetValueAsObject(this string thisString, Type objectType) {
			object value = null;
			if (objectType == typeof(string)) value = thisString;
			else if (objectType == typeof(int)) {
				int val = 0;
				if (int.TryParse(thisString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out val)) value = val;
				else value = 0;
			}
			else if (objectType == typeof(UInt32)) {
				uint val = 0;
				if (UInt32.TryParse(thisString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out val)) value = val;
				else value = (uint)0;
			}
			else if (objectType == typeof(long)) {
				long val = 0;
				if (long.TryParse(thisString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out val)) value = val;
				else value = (long)0;
			}
			else if (objectType == typeof(UInt64)) {
				UInt64 val = 0;
				if (!String.IsNullOrEmpty(thisString) && UInt64.TryParse(thisString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out val)) value = val;
				else value = (UInt64)0;
			}
			else if (objectType == typeof(short)) {
				Int16 val = 0;
				if (!String.IsNullOrEmpty(thisString) && Int16.TryParse(thisString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out val)) value = val;
				else value = (Int16)0;
			}
			else if (objectType == typeof(UInt16)) {
				UInt16 val = 0;
				if (!String.IsNullOrEmpty(thisString) && UInt16.TryParse(thisString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out val)) value = val;
				else value = (UInt16)0;
			}
			else if (objectType == typeof(byte)) {
				byte val = 0;
				if (!String.IsNullOrEmpty(thisString) && byte.TryParse(thisString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out val)) value = val;
				else value = (byte)0;
			}
			else if (objectType == typeof(SByte)) {
				SByte val = 0;
				if (!String.IsNullOrEmpty(thisString) && SByte.TryParse(thisString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out val)) value = val;
				else value = (SByte)0;
			}
			else if (objectType == typeof(decimal)) {
				decimal val = new decimal();
				if (!String.IsNullOrEmpty(thisString) && decimal.TryParse(thisString, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out val)) value = val;
				else value = decimal.Zero;
			}
			else if (objectType == typeof(float)) {
				float val = 0;
				if (!String.IsNullOrEmpty(thisString) && float.TryParse(thisString, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out val)) value = val;
				else value = 0f;
			}
			else if (objectType == typeof(double)) {
				double val = 0;
				if (!String.IsNullOrEmpty(thisString) && double.TryParse(thisString, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out val)) value = val;
				else value = 0d;
			}
			else if (objectType == typeof(bool)) {
				// Booleans are matched in lowercase against StaticClass.NegativeValues and
				// PositiveValues; empty or unmatched text leaves the result null, not false.
				if (!String.IsNullOrEmpty(thisString)) {
					if (StaticClass.NegativeValues.Contains(thisString.ToLowerInvariant())) value = false;
					else if (StaticClass.PositiveValues.Contains(thisString.ToLowerInvariant())) value = true;
				}
			}
			return value;
		}

		/// <summary>
		/// Gets the MIME (http://en.wikipedia.org/wiki/MIME) information off the Image Instance
		/// </summary>
		/// <returns>the MIME type of the Image, or null if the image is null</returns>
		public static string GetMimeType(this Image image) { return image == null ? null : GetMimeType(image.RawFormat); }

		/// <summary>
		/// Gets the MIME (http://en.wikipedia.org/wiki/MIME) information off the ImageFormat
		/// </summary>
		/// <returns>the MIME type of the Image ImageFormat if successfull else returns "image/unknown"</returns>
		public static string GetMimeType(this ImageFormat imageFormat) {
			if (imageFormat == null) return "image/unknown";
			ImageCodecInfo[] encoders = ImageCodecInfo.GetImageDecoders();
			if (encoders.Length == 0) return "image/unknown";
			// Matches the format's GUID against installed decoders; a format with no matching
			// decoder gets image/unknown.
			var codec = encoders.FirstOrDefault(codeE => codeE.FormatID == imageFormat.Guid);
			if (codec == null) return "image/unknown";
			return codec.MimeType;
		}

		public static Dictionary<string, string> ToDictionary(this NameValueCollection collection) {
			if (collection == null) return null;
			Dictionary<string, string> dic = new Dictionary<string, string>();
			// Null keys are skipped because Dictionary rejects them. For a key holding several
			// values, the indexer returns them joined with commas, so a=1 and a=2 become "1,2".
			foreach (string k in collection.AllKeys) {
				if (k == null) continue;
				dic.Add(k, collection[k]);
			}
			return dic;
		}
	}
}
