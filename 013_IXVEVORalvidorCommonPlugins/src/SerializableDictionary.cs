using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Common.Plugins
{
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SerializableDictionary{TKey,TValue}"/> class.
        /// Public parameterless constructor is required for xml serializable classes.
        /// </summary>
        public SerializableDictionary()
        {
        }

        /// <summary>
        /// Dictionary implements ISerializable, so binary deserialization of this [Serializable]
        /// type calls this constructor. Without it that path fails.
        /// </summary>
        protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// This method is reserved and should not be used. When implementing the
        /// IXmlSerializable interface, you should return null (Nothing in Visual Basic) 
        /// from this method, and instead, if specifying a custom schema is required, apply the 
        /// <see cref="XmlSchemaProviderAttribute"/> to the class.
        /// </summary>
        /// <returns>An <see cref="XmlSchema"/> that describes the XML representation 
        /// of the object that is produced by the <see cref="IXmlSerializable.WriteXml"/> 
        /// method and consumed by the <see cref="IXmlSerializable.ReadXml"/> method.
        /// </returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Generates an object from its XML representation.
        /// </summary>
        /// <param name="reader">The <see cref="XmlReader"/> stream from which the object is deserialized.</param>
        public void ReadXml(XmlReader reader)
        {
            Guard.ArgumentNotNull(reader, nameof(reader));

            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // IsEmptyElement must be read before Read() moves past the start tag. A self-closing
            // wrapper has no end tag, so returning here skips the final ReadEndElement.
            bool isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (isEmpty)
                return;

            // Each entry is expected as <item><key>…</key><value>…</value></item>, and the loop
            // stops at the wrapper's end tag.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey) keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue) valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Dictionary.Add throws on a repeated key. The entries read before it stay in the
                // dictionary.
                Add(key, value);

                reader.ReadEndElement();

                // This skips whitespace and comments, so the NodeType check sees either the next
                // item or the wrapper's end tag.
                reader.MoveToContent();
            }

            // This consumes the wrapper's end tag so the reader is left just past this element.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> stream to which the object is serialized. </param>
        public void WriteXml(XmlWriter writer)
        {
            Guard.ArgumentNotNull(writer, nameof(writer));

            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // No wrapper element is written here; the caller writes it, and ReadXml consumes that
            // same wrapper.
            foreach (TKey key in Keys)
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
    }
}
