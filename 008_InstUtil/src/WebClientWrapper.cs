using System;
using System.ComponentModel;
using System.Net;

namespace InstUtil
{
    /// <summary>
    /// Downloads one file at a time to a given path. Download returns when the file is written; it then raises
    /// DownloadCompleted, or DownloadError when the download failed, with the caller's item as UserState.
    /// </summary>
    internal sealed class WebClientWrapper : IDisposable
    {
        private readonly WebClient _client = new WebClient();

        public event AsyncCompletedEventHandler DownloadCompleted;
        public event AsyncCompletedEventHandler DownloadError;

        /// <summary>
        /// Path of the file of the latest download.
        /// </summary>
        public string FilePath { get; private set; }

        public void Download(string url, string filePath, object userState)
        {
            FilePath = filePath;
            try
            {
                _client.DownloadFile(url, filePath);
            }
            catch (Exception ex)
            {
                DownloadError?.Invoke(this, new AsyncCompletedEventArgs(ex, false, userState));
                return;
            }
            DownloadCompleted?.Invoke(this, new AsyncCompletedEventArgs(null, false, userState));
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
