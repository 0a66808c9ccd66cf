/*
 * A serializable string-keyed property set for one service. Its static Deserialize and its
 * instance Serialize and Clone hide the base members, so each round trip through BinarySerializer
 * is typed as ServiceProperties rather than as the base class.
 */
using System.IO;

namespace BriviRa.Quamelix.AddinFramework
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly")]
    [System.Serializable()]
    public class ServiceProperties : CustomProperties<string>
    {
        public ServiceProperties()
        {
        }

        public static new ServiceProperties Deserialize(byte[] data)
        {
            return BinarySerializer<ServiceProperties>.Deserialize(data);
        }

        public static new ServiceProperties Deserialize(Stream data)
        {
            return BinarySerializer<ServiceProperties>.Deserialize(data);
        }

        /// <summary>
        /// These members are declared new rather than override, so a call made through a
        /// CustomProperties&lt;string&gt; reference still reaches the base versions, not these.
        /// </summary>
        public new ServiceProperties Clone()
        {
            return BinarySerializer<ServiceProperties>.Clone(this);
        }

        /// <returns>byte array of serialized object</returns>
        /// <exception cref="System.Runtime.Serialization.SerializationException">if any error occurs</exception>
        public new byte[] Serialize()
        {
            return BinarySerializer<ServiceProperties>.Serialize(this);
        }

        /// <exception cref="System.Runtime.Serialization.SerializationException">if any error occurs</exception>
        public new void Serialize(Stream stream)
        {
            BinarySerializer<ServiceProperties>.Serialize(stream, this);
        }
    }
}
