/*
 * Describes one shared media file as a serializable record. Item ID, file name, path, title,
 * description and keywords are stored as named entries in a separate property bag created on first
 * use, while the media type is a plain field. FileSize and IsInLocalStore are computed from
 * FilePath each time they are read. Deserialize, Serialize and Clone hide the base members, so
 * round trips through BinarySerializer are typed as ShareItem.
 */
using System;
using System.IO;

namespace BriviRa.Quamelix.AddinFramework
{
    [Serializable()]
    public class ShareItem : CustomProperties<string>
    {
        public const string ItemIDPropName = "_itemid";
        public const string FileNamePropName = "_filename";
        public const string TitlePropName = "_title";
        public const string DescriptionPropName = "_description";
        public const string KeyWordsPropName = "_keywords";
        public const string FilePathPropName = "_filepath";
        /// <summary>
        /// Backs every typed property below; those properties read and write only this instance,
        /// not the property set this class itself inherits.
        /// </summary>
        private CustomProperties<string> m_Custom;

        public MediaTypes MediaType;

        /// <summary>
        /// Even the parameterless form stores an item ID entry, Guid.Empty, because it chains to
        /// the Guid constructor.
        /// </summary>
        public ShareItem() : this(Guid.Empty) { }

        public ShareItem(Guid itemID)
        {
            ItemID = itemID;
        }

        /// <summary>
        /// Calls the Guid constructor first so the ID entry exists before the string entries; a
        /// null string argument is stored as given.
        /// </summary>
        public ShareItem(Guid itemID, string fileName, string title, string description, string keyWords,
                         string filePath, MediaTypes mediaType)
            : this(itemID)
        {
            FileName = fileName;
            FilePath = filePath;
            Title = title;
            Description = description;
            KeyWords = keyWords;
            MediaType = mediaType;
        }

        public static new ShareItem Deserialize(byte[] data)
        {
            return BinarySerializer<ShareItem>.Deserialize(data);
        }

        public static new ShareItem Deserialize(Stream data)
        {
            return BinarySerializer<ShareItem>.Deserialize(data);
        }

        public new ShareItem Clone()
        {
            return BinarySerializer<ShareItem>.Clone(this);
        }

        /// <returns>byte array of serialized object</returns>
        /// <exception cref="System.Runtime.Serialization.SerializationException">if any error occurs</exception>
        public new byte[] Serialize()
        {
            return BinarySerializer<ShareItem>.Serialize(this);
        }

        /// <exception cref="System.Runtime.Serialization.SerializationException">if any error occurs</exception>
        public new void Serialize(Stream stream)
        {
            BinarySerializer<ShareItem>.Serialize(stream, this);
        }

        public ICustomProperties<string> Custom
        {
            // Created on first access with an invariant-culture, case-insensitive comparer, so the
            // property bag exists before any getter or setter below uses it.
            get { return (m_Custom ?? (m_Custom = new CustomProperties<string>(StringComparer.InvariantCultureIgnoreCase))); }
        }

        public Guid ItemID
        {
            get { return Custom.GetGuidProperty(ItemIDPropName); }
            set { Custom.GuidProperties[ItemIDPropName] = value; }
        }

        public string FileName
        {
            get { return Custom.GetStringProperty(FileNamePropName); }
            set { Custom.StringProperties[FileNamePropName] = value; }
        }

        /// <summary>
        /// Local path for the file, or the local path where the file will be downloaded to.
        /// </summary>
        public string FilePath
        {
            get { return Custom.GetStringProperty(FilePathPropName); }
            set { Custom.StringProperties[FilePathPropName] = value; }
        }

        public long FileSize
        {
            get 
            {
                // Reads the length from disk on every call rather than storing it; FileInfo.Length
                // throws FileNotFoundException when no file exists at FilePath.
                FileInfo fi = new FileInfo(FilePath);
                return fi.Length;
            }
        }

        public string Title
        {
            get { return Custom.GetStringProperty(TitlePropName); }
            set { Custom.StringProperties[TitlePropName] = value; }
        }

        public string Description
        {
            get { return Custom.GetStringProperty(DescriptionPropName); }
            set { Custom.StringProperties[DescriptionPropName] = value; }
        }

        public string KeyWords
        {
            get { return Custom.GetStringProperty(KeyWordsPropName); }
            set { Custom.StringProperties[KeyWordsPropName] = value; }
        }

        /// <summary>
        /// Returns true if FilePath contains 'LocalStore' sub-folder.
        /// </summary>
        public bool IsInLocalStore
        {
            get
            {
                // Plain case-sensitive substring test that only recognizes backslash separators:
                // C:\Data\LocalStore\clip.mp4 gives true, while C:/Data/LocalStore/clip.mp4 or
                // C:\Data\localstore\clip.mp4 give false.
                return FilePath.Contains(@"\LocalStore\");
            }
        }
    }
}
