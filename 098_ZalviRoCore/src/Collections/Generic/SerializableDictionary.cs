using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ZalviRo.Core.Collections.Generic {

    /// <summary>
    /// A dictionary that XmlSerializer can write and read: one item element per entry, holding a key
    /// and a value element, each written by the serializer of its type.
    /// </summary>
    [XmlRoot( "dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable {

        public XmlSchema GetSchema() {
            return null;
        }

        public void ReadXml( XmlReader reader) {
            XmlSerializer keySerializer = new XmlSerializer( typeof( TKey));
            XmlSerializer valueSerializer = new XmlSerializer( typeof( TValue));

            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();
            if( wasEmpty)
                return;

            while( reader.MoveToContent() == XmlNodeType.Element) {
                reader.ReadStartElement( "item");
                reader.ReadStartElement( "key");
                TKey key = (TKey)keySerializer.Deserialize( reader);
                reader.ReadEndElement();
                reader.ReadStartElement( "value");
                TValue value = (TValue)valueSerializer.Deserialize( reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                this[key] = value;
            }
            reader.ReadEndElement();
        }

        public void WriteXml( XmlWriter writer) {
            XmlSerializer keySerializer = new XmlSerializer( typeof( TKey));
            XmlSerializer valueSerializer = new XmlSerializer( typeof( TValue));

            foreach( KeyValuePair<TKey, TValue> pair in this) {
                writer.WriteStartElement( "item");
                writer.WriteStartElement( "key");
                keySerializer.Serialize( writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement( "value");
                valueSerializer.Serialize( writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
