/*
 * Optional video upload settings. Each field is nullable, so an unset field differs from false or
 * zero.
 */
namespace GoogleServicesAPI.YouTube
{
    public struct UploadVideoOptions
    {
        public bool? AutoLevels;

        public bool? NotifySubscribers;

        public bool? Stabilize;

        public int? MaxChunkSize;

        public int? MinChunkCount;
    }
}
