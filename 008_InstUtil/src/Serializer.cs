using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

namespace InstUtil
{
    /// <summary>
    ///     XML Serializer/Deserializer class
    /// </summary>
    internal sealed class Serializer
    {
        /// <summary>
        ///     Serialize a class
        /// </summary>
        /// <param name="obj">The class to serialize. Make sure it's serliazable</param>
        /// <returns>Returns the XML string</returns>
        public static string SerializeObject<T>(T obj)
        {
            // Starts empty and is overwritten inside the block, so this is returned only when
            // Serialize completes without throwing.
            var xml = "";
            using (var memoryStream = new MemoryStream())
            {
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(memoryStream, obj);
                // ToArray copies every written byte no matter the stream's current position, so no
                // rewind is needed before reading.
                var xmlBytes = memoryStream.ToArray();
                // Decodes as UTF-8, which matches the default encoding of the serializer's output.
                // Any byte order mark at the start of the bytes is kept in the returned string.
                xml = new UTF8Encoding().GetString(xmlBytes, 0, xmlBytes.Length);
            }
            return xml;
        }

        /// <summary>
        ///     Deserialize the XML string into a class. The XML string may be created using the serialize method above
        /// </summary>
        /// <param name="xml">The XML string to deserialize</param>
        /// <returns>Returns the deserilized class</returns>
        public static T DeserializeObject<T>(string xml)
        {
            object o;
            // The text is encoded back to UTF-8, so output from SerializeObject round-trips
            // through this method.
            using (var memoryStream = new MemoryStream(new UTF8Encoding().GetBytes(xml)))
            {
                var serializer = new XmlSerializer(typeof(T));
                o = serializer.Deserialize(memoryStream);
            }
            // The cast cannot fail for a well-formed document, because the serializer was built
            // for typeof(T).
            return (T)o;
        }

        /// <summary>
        ///     Check if the class is serilaizable or not. All classes should be serializable in order to operate.
        /// </summary>
        /// <param name="obj">the class in question</param>
        /// <returns>true if serializable. False otherwise</returns>
        public static bool IsSerializable<T>(T obj)
        {
            // IXmlSerializable types count as serializable even without the [Serializable]
            // attribute.
            if (obj is IXmlSerializable)
            {
                return true;
            }
            // Uses the runtime type, not T, so a derived instance is judged by its own attributes.
            // A null obj throws here.
            return Attribute.IsDefined(obj.GetType(), typeof(SerializableAttribute));
        }
    }
}
