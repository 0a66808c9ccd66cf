using System;
using System.IO.Compression;

namespace InstUtil
{
    /// <summary>
    /// Unpacks a plug-in zip with the framework's System.IO.Compression. The first argument names the folder of the
    /// script libraries the unpacker may use; this one needs none.
    /// </summary>
    internal sealed class XjsExZip : IDisposable
    {
        private readonly string _zipFilePath;

        public XjsExZip(string scriptDllsPath, string zipFilePath)
        {
            _zipFilePath = zipFilePath;
        }

        /// <summary>
        /// Extracts every entry under targetPath, which must not exist yet or be empty.
        /// </summary>
        public void Unzip(string targetPath)
        {
            ZipFile.ExtractToDirectory(_zipFilePath, targetPath);
        }

        public void Dispose()
        {
        }
    }
}
