using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace BriviRa.Quamelix.AddinFramework
{
    /// <summary>
    /// Thin static wrapper over XmlSerializer. Both string methods use UTF-8 for the byte step, so
    /// text from SerializeObject reads back with DeserializeObject.
    /// </summary>
    internal class Serializer
    {
        public Serializer()
        {
        }

        /// <summary>
        /// Serializes an object.
        /// </summary>
        /// <param name="obj">Any object whose type can be serialized</param>
        /// <returns>A string received from a serialized object.</returns>
        public static string SerializeObject<T>(T obj)
        {
            // XML for a null obj is also produced. The type written is T even when obj is a
            // derived instance.
            var xml = "";

            using (var ms = new MemoryStream())
            {
                // The serializer is built from the static type T, not from obj.GetType().
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(ms, obj);

                var xmlBytes = ms.ToArray();
                var encoding = new UTF8Encoding();

                xml = encoding.GetString(xmlBytes, 0, xmlBytes.Length);
            }

            return xml;
        }

        /// <summary>
        /// Deserializes the object saved in a string.
        /// </summary>
        /// <typeparam name="T">The type of the object to be deserialized.</typeparam>
        /// <param name="xml">The string which contains the serialized object.</param>
        /// <returns>The deseralized object of type T.</returns>
        public static T DeserializeObject<T>(string xml)
        {
            var encoding = new UTF8Encoding();
            T obj;

            // A null xml throws ArgumentNullException in GetBytes. Text that is not valid XML for
            // T makes XmlSerializer throw InvalidOperationException.
            using (var ms = new MemoryStream(encoding.GetBytes(xml)))
            {
                // T must be the type used in SerializeObject, because the expected root element
                // name comes from T.
                var serializer = new XmlSerializer(typeof(T));
                obj = (T)serializer.Deserialize(ms);
            }

            return obj;
        }

        /// <summary>
        /// Checks if an instance obj can be serialized.
        /// </summary>
        /// <typeparam name="T">Type of the supplied object.</typeparam>
        /// <param name="obj">The object instance.</param>
        /// <returns>True if an instance variable can be serialized; otherwise, false.</returns>
        public static bool IsSerializable<T>(T obj)
        {
            // obj must not be null: a null obj is not IXmlSerializable, so it reaches GetType
            // below, which throws.
            if (((object)obj) is IXmlSerializable)
                return true;

            // The attribute is looked up on the runtime type, so the result can differ from one
            // derived instance to another.
            return Attribute.IsDefined(obj.GetType(), typeof(SerializableAttribute));
        }
    }

    /// <summary>
    /// The root name "Dictionary" is the element that ReadXml consumes, including its empty form.
    /// </summary>
    [XmlRoot("Dictionary")]
    public class SerializableDictionary<TKey, TValue>
        : Dictionary<TKey, TValue>, IXmlSerializable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializableDictionary&lt;TKey, TValue&gt;"/> class.
        /// </summary>
        public SerializableDictionary(IEqualityComparer<TKey> comparer)
            : base(comparer)
        {
        }

        /// <summary>
        /// For string keys this makes lookups case-insensitive, so "Key" and "key" are the same
        /// entry. For any other TKey the cast yields null, and Dictionary falls back to its default
        /// comparer.
        /// </summary>
        public SerializableDictionary()
            : this(StringComparer.OrdinalIgnoreCase as IEqualityComparer<TKey>)
        {
        }
        #endregion

        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Serializers are created on every call. Each key and value sits inside its own typed
            // element, e.g. <key><string>a</string></key>.
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // An empty <Dictionary/> has no end tag. After stepping past it, the method must
            // return before the item loop and the closing ReadEndElement.
            bool wasEmpty = reader.IsEmptyElement;
            bool read = reader.Read();

            if (wasEmpty)
                return;

            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                // The names item, key and value must stay the same as the ones written in
                // WriteXml.
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Add, not the indexer: a repeated key throws ArgumentException and stops the
                // load. Under the default comparer this includes keys that differ only in case.
                this.Add(key, value);

                reader.ReadEndElement();
                // Skips whitespace between items so the loop test sees either the next item or the
                // wrapper's end tag.
                reader.MoveToContent();
            }

            // Consumes the wrapper's end tag, so the caller's reader continues after the
            // dictionary.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes only the item elements. The caller's XmlSerializer writes the enclosing element.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // Items are written in the order Keys enumerates them.
            foreach (TKey key in this.Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                TValue value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
        #endregion
    }
}
