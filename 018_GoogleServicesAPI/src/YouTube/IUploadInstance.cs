/*
 * Exposes one upload's progress and outcome: BytesSent against ContentLength, the library upload
 * status, any exception, and cancellation and disposal flags.
 */
namespace GoogleServicesAPI.YouTube
{
    using System;

    public interface IUploadInstance : IDisposable
    {
        string FilePath { get; }

        long BytesSent { get; }

        long ContentLength { get; }

        Google.Apis.Upload.UploadStatus UploadStatus { get; }

        Exception Exception { get; }

        string CancelUpload();

        bool IsCancelUploadCalled { get; }

        bool Disposed { get; }
    }
}
