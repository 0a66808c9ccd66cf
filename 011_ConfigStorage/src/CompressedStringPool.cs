/*
 * Loads a byte pool once from an embedded assembly resource and returns length-prefixed UTF-16
 * strings from it by byte offset. The static constructor fills StringData before any ReadString
 * call, and ReadString interns each string it returns.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Reflection;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

#pragma warning disable 1591
#pragma warning disable 1573
#pragma warning disable 0105
#pragma warning disable 1607

namespace ConfigStorage
{
    internal class CompressedStringPool
    {
        internal static readonly byte[] StringData;

        static CompressedStringPool()
        {

            if (StringData == null)
            {
                // The Base64 literal is turned into UTF-8 text that names the manifest resource to
                // read.
                string key = "WFNwbGl0VXRpbHMk";
                byte[] bytes = Convert.FromBase64String(key);
                key = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(key);
                StringData = StreamDecoder.Decode(97, manifestResourceStream);
            }
        }
        
                                                                          
        internal static string ReadString(int offset)
        {
            int length;

            // Extract the string 'length':
            length = 0;
            // A clear top bit means a one-byte length of 0 to 127; bits 10 mean two bytes giving
            // 14 bits; bits 11 mean four bytes giving 30 bits.
            if ((StringData[offset] & 0x80) == 0)
            {
                // Length is b0
                length = StringData[offset];
                offset++;
            }
            else if ((StringData[offset] & 0x40) == 0)
            {
                // Length is b0b1
                length = (StringData[offset++] & ~0x80) << 8;
                // For example, the bytes 0x81 0x02 give (0x01 << 8) + 2 = 258.
                length += StringData[offset++];
            }
            else
            {
                // Length is b0b1b2b3
                length = (StringData[offset++] & ~0xC0) << 24;
                length += StringData[offset++] << 16;
                length += StringData[offset++] << 8;
                length += StringData[offset++];
            }
            if (length < 1) return string.Empty;

            // The length counts bytes, not characters, so 258 bytes decode to 129 UTF-16 code
            // units.
            string text = System.Text.Encoding.Unicode.GetString(StringData, offset, length);
            return string.Intern(text);
        }
    }
}
