/*
 * A serializable list of ServiceProperties profiles tagged with an Id string, with static
 * Deserialize and instance Serialize and Clone that all go through BinarySerializer typed to the
 * list. The social channel code sets Id to the service id when it loads or creates a list.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BriviRa.Quamelix.AddinFramework
{
    [Serializable()]
    public class ServicePropertiesList : List<ServiceProperties>
    {
        /// <summary>
        /// Id is a public field kept beside the items; both constructors leave it null until a
        /// caller assigns it.
        /// </summary>
        public string Id;
        public ServicePropertiesList() { }
        /// <summary>
        /// Preallocates room for capacity profiles without adding any; List&lt;T&gt; throws
        /// ArgumentOutOfRangeException for a negative capacity.
        /// </summary>
        public ServicePropertiesList(int capacity) : base(capacity) { }

        public static ServicePropertiesList Deserialize(byte[] data)
        {
            return BinarySerializer<ServicePropertiesList>.Deserialize(data);
        }

        public static ServicePropertiesList Deserialize(Stream data)
        {
            return BinarySerializer<ServicePropertiesList>.Deserialize(data);
        }

        public ServicePropertiesList Clone()
        {
            return BinarySerializer<ServicePropertiesList>.Clone(this);
        }

        /// <returns>byte array of serialized object</returns>
        /// <exception cref="System.Runtime.Serialization.SerializationException">if any error occurs</exception>
        public byte[] Serialize()
        {
            return BinarySerializer<ServicePropertiesList>.Serialize(this);
        }

        /// <exception cref="System.Runtime.Serialization.SerializationException">if any error occurs</exception>
        public void Serialize(Stream stream)
        {
            BinarySerializer<ServicePropertiesList>.Serialize(stream, this);
        }
    }
}
