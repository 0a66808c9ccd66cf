/*
 * Abstract base for uploaders that share an item to a destination. It holds the credentials, auth
 * token, item, target and status as plain settable properties. Authorizing, uploading, updating
 * and deleting, each in a blocking and an async form, are left to subclasses. The error,
 * completion, start and progress callbacks are delegate properties, so assigning one replaces any
 * earlier one, and each is null until set.
 */
using System;

namespace BriviRa.Quamelix.AddinFramework
{
    /// <summary>
    /// Base Class For All Sharing
    /// </summary>
    public abstract class UploaderBase : IDisposable
    {
        #region Public Enum
        /// <summary>
        /// Upload Status
        /// </summary>
        public enum enuStatus
        {
            /// <summary>
            /// The members have explicit values, and 0 is NotUploaded, so a new uploader's Status
            /// starts as NotUploaded. In the same way, ActionType starts as Create and
            /// StorageDestination as the destination numbered 0.
            /// </summary>
            NotUploaded = 0,
            Uploading = 1,
            Uploaded = 2,
            Error = 3,
        }

        /// <summary>
        /// Storage Destination
        /// </summary>
        public enum enuStorageDestination
        {
            YouTube = 0,
            Flickr = 1,
            Quamelix = 2
        }
        public enum enuAction
        {
            Create = 0,
            Update = 1,
            Delete = 2
        }
        #endregion

        #region Public Properties
        #region user
        public string AuthToken { get; set; }
        #endregion user

        #region Media Information
        public UploaderBase.enuStatus Status { get; set; }

        public string ID { get; set; }

        public bool IsPrivate { get; set; }

        /// <summary>
        /// Link of Shared Item
        /// </summary>
        public string Link { get; set; }
        /// <summary>
        /// Destination ID
        /// </summary>
        public int DestinationID { get; set; }

        /// <summary>
        /// Destination Path
        /// </summary>
        public string DestinationPath { get; set; }

        #endregion

        #region Credentials
        public string UserName { get; set; }

        public string Password { get; set; }
        #endregion

        #region ShareItem
        public ShareItem ShareItem { get; set; }
        #endregion

        public UploaderBase.enuAction ActionType { get; set; }

        public UploaderBase.enuStorageDestination StorageDestination { get; set; }

        #endregion

        #region Public EventHandlers
        public ErrorEventHandler OnErrorEventHandler { get; set; }

        public UploadCompleteEventHandler OnUploadCompleteEvent { get; set; }

        public UploadStartEventHandler OnUploadStartEventHandler { get; set; }

        public ProgressChangedEventHandler OnProgressChangedEventHandler { get; set; }
        #endregion

        #region Public Abstract Functions
        public abstract bool Authorize();

        public abstract void Upload();

        public abstract void UploadAsync();

        public abstract void Update();

        public abstract void UpdateAsync();

        public abstract void Delete();

        public abstract void DeleteAsync();
        #endregion

        #region Dispose Object
        /// <summary>
        /// Dispose releases nothing itself; it only tells the garbage collector to skip
        /// finalization for this instance. It is not virtual, so subclasses cannot override it.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
