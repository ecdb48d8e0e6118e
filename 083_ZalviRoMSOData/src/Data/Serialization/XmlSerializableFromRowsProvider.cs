/*
 * Writes a row provider as XML: a doc element holding the serialized FieldInfo array, then an r
 * element with one d element per row and one v element per value. RowsProviderFromSerializedXml
 * parses this same layout. ReadXml walks the layout and advances the reader past it, deserializing
 * the fields and reading each value's text without keeping any of it.
 */
using System.Xml.Schema;
using System.Xml.Serialization;
using ZalviRo.MS.OData.Metadata;

namespace ZalviRo.MS.OData.Data.Serialization
{
    public class XmlSerializableFromRowsProvider : IXmlSerializable
    {
        IRowsProvider _rowsProvider;

        public XmlSerializableFromRowsProvider(IRowsProvider rowsProvider)
        {
            _rowsProvider = rowsProvider;
        }

        /// <summary>
        /// No schema is supplied, as IXmlSerializable permits.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            reader.MoveToContent();
            if (reader.IsEmptyElement)
                return;
            if (!reader.Read())
                return;
            reader.MoveToContent();
            if (reader.IsEmptyElement)
                return;

            XmlSerializer fieldsSerializer = new XmlSerializer(typeof(FieldInfo[]));
            FieldInfo[] fields = (FieldInfo[])fieldsSerializer.Deserialize(reader);
            reader.MoveToContent();
            if (reader.IsEmptyElement)
                return;
            //now we're positioned at the beginning of the row elements
            int nodeDepth = reader.Depth;
            while (reader.Read())
            {
                reader.MoveToContent();
                if (reader.Depth == nodeDepth)
                    break;
                // An empty row element ends reading at once.
                if (reader.IsEmptyElement)
                    return;
                int rowDepth = reader.Depth;
                while (reader.Read())
                {
                    reader.MoveToContent();
                    if (reader.Depth == rowDepth)
                        break;

                    if (reader.IsEmptyElement)
                        continue;
                    reader.ReadString();
                }
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("doc");
            
            // The field list goes through the same FieldInfo[] serializer that the reading side
            // uses.
            XmlSerializer fieldsSerializer = new XmlSerializer(typeof(FieldInfo[]));
            var fieldInfos = _rowsProvider.Fields.ToFieldsInfo();
            fieldsSerializer.Serialize(writer, fieldInfos);

            writer.WriteStartElement("r");
            foreach (string[] rowValues in _rowsProvider.AsEnumerable())
            {
                writer.WriteStartElement("d");
                foreach (var val in rowValues)
                {
                    writer.WriteStartElement("v");
                    // A null value leaves the v element without content.
                    if (val != null)
                        writer.WriteValue(val);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }

}
