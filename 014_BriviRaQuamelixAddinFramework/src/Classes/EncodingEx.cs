/*
 * Detects UTF-16 little-endian files by their byte order mark, and rewrites a text file in place
 * from one encoding to another.
 */
namespace BriviRa.Quamelix.AddinFramework.Classes {
	using System.IO;
	using System.Text;

	public class EncodingEx {

		public EncodingEx() { }

		internal static bool IsUnicode(string filename) { return IsUnicode(new FileInfo(filename)); }

		internal static bool IsUnicode(FileInfo fi) {
			var preamble = Encoding.Unicode.GetPreamble();
			var buffer = new byte[preamble.Length];
			using (var fs = fi.OpenRead()) {
				fs.Read(buffer, 0, buffer.Length);
			}
			// Compares only the two bytes of the FF FE mark; a shorter file leaves zeros in the
			// buffer and so reads as not Unicode.
			bool unicode = (buffer.Length == preamble.Length) && (buffer[0] == preamble[0]) && (buffer[1] == preamble[1]);
			return unicode;
		}

		internal static void ReEncode(string filename, Encoding fromEncoding, Encoding toEncoding) {
			var s = File.ReadAllLines(filename, fromEncoding);
			if (s.Length == 0) s = new string[] { "" };
			using (var d = new StreamWriter(filename, false, toEncoding)) {
				for (int i = 0; i < s.Length; i++) {
					d.WriteLine(s[i]);
				}
			}
		}
	}
}
