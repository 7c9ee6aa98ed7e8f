using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Belnevan.Client.Common
{
    /// <summary>
    /// A dictionary that writes itself as XML and reads itself back: one
    /// &lt;item&gt;&lt;key&gt;…&lt;/key&gt;&lt;value&gt;…&lt;/value&gt;&lt;/item&gt; element per entry, key and value each
    /// written by the XmlSerializer of its type. The caller writes and reads the element around
    /// the items, so ReadXml reads items until it meets the end of that element.
    /// </summary>
    public class XMLSerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        private const string ItemElement = "item";
        private const string KeyElement = "key";
        private const string ValueElement = "value";

        public XMLSerializableDictionary()
        {
        }

        public XMLSerializableDictionary(IEqualityComparer<TKey> comparer) : base(comparer)
        {
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            reader.MoveToContent();
            while (reader.NodeType == XmlNodeType.Element && reader.LocalName == ItemElement)
            {
                reader.ReadStartElement(ItemElement);

                reader.ReadStartElement(KeyElement);
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement(ValueElement);
                var value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadEndElement();
                this[key] = value;
                reader.MoveToContent();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            foreach (var pair in this)
            {
                writer.WriteStartElement(ItemElement);

                writer.WriteStartElement(KeyElement);
                keySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();

                writer.WriteStartElement(ValueElement);
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
    }
}
