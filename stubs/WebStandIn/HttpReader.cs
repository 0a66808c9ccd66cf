// Part of the web stand-in (stubs/WebStandIn): reads HTTP/1.x request heads and bodies from a stream.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Text;

namespace WebStandIn
{
    public sealed class HttpHead
    {
        public string Method;
        public string Target;
        public string Version;
        public NameValueCollection Headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
    }

    public sealed class HttpReader
    {
        private const int MaxBody = 64 * 1024 * 1024;
        private readonly Stream stream;
        private readonly byte[] buffer = new byte[16384];
        private int start, end;

        public HttpReader(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>The next request's head, or null when the connection ended before one.</summary>
        public HttpHead ReadHead()
        {
            string line;
            do
            {
                line = readLine();
                if (line == null)
                    return null;
            } while (line.Length == 0);

            string[] parts = line.Split(' ');
            if (parts.Length != 3)
                throw new InvalidDataException("Bad request line");
            var head = new HttpHead { Method = parts[0].ToUpperInvariant(), Target = parts[1], Version = parts[2] };
            while ((line = readLine()) != null && line.Length > 0)
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    head.Headers.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
            }
            if (line == null)
                throw new InvalidDataException("Connection ended in the head");
            return head;
        }

        /// <summary>The body that the head announces (Content-Length or chunked).</summary>
        public byte[] ReadBody(HttpHead head)
        {
            if (string.Equals(head.Headers["Transfer-Encoding"], "chunked", StringComparison.OrdinalIgnoreCase))
            {
                var body = new MemoryStream();
                while (true)
                {
                    string sizeLine = readLine() ?? throw new InvalidDataException("Connection ended in a chunk");
                    int semi = sizeLine.IndexOf(';');
                    int size = int.Parse(semi < 0 ? sizeLine.Trim() : sizeLine.Substring(0, semi).Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    if (size == 0)
                    {
                        while (!string.IsNullOrEmpty(readLine()))
                        {
                        }
                        return body.ToArray();
                    }
                    if (body.Length + size > MaxBody)
                        throw new InvalidDataException("Body too large");
                    byte[] chunk = readExactly(size);
                    body.Write(chunk, 0, chunk.Length);
                    readLine();
                }
            }
            long length;
            if (!long.TryParse(head.Headers["Content-Length"], NumberStyles.Integer, CultureInfo.InvariantCulture, out length) || length <= 0)
                return new byte[0];
            if (length > MaxBody)
                throw new InvalidDataException("Body too large");
            return readExactly((int)length);
        }

        private bool fill()
        {
            if (start > 0 && start == end)
                start = end = 0;
            if (end == buffer.Length)
            {
                Buffer.BlockCopy(buffer, start, buffer, 0, end - start);
                end -= start;
                start = 0;
            }
            int n = stream.Read(buffer, end, buffer.Length - end);
            if (n <= 0)
                return false;
            end += n;
            return true;
        }

        private string readLine()
        {
            var line = new StringBuilder();
            while (true)
            {
                for (; start < end; start++)
                {
                    byte b = buffer[start];
                    if (b == (byte)'\n')
                    {
                        start++;
                        if (line.Length > 0 && line[line.Length - 1] == '\r')
                            line.Length--;
                        return line.ToString();
                    }
                    line.Append((char)b);
                    if (line.Length > 65536)
                        throw new InvalidDataException("Line too long");
                }
                if (!fill())
                    return line.Length > 0 ? line.ToString() : null;
            }
        }

        private byte[] readExactly(int count)
        {
            var result = new byte[count];
            int done = 0;
            while (done < count)
            {
                if (start == end && !fill())
                    throw new InvalidDataException("Connection ended in the body");
                int n = Math.Min(count - done, end - start);
                Buffer.BlockCopy(buffer, start, result, done, n);
                start += n;
                done += n;
            }
            return result;
        }
    }
}
