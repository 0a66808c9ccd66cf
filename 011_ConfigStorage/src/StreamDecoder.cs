using System;
using System.IO;

namespace ConfigStorage
{
    /// <summary>
    /// Stand-in for the decoder of the hidden string pool that CompressedStringPool reads. The decoder and
    /// the embedded pool resource are not part of this build, and none is written: any use says so.
    /// </summary>
    internal static class StreamDecoder
    {
        internal static byte[] Decode(int key, Stream stream)
        {
            throw new NotSupportedException("The string pool decoder is not part of this build; the migration steps can't run.");
        }
    }
}
