/*
 * Reads back data files laid out as a fields element with one child per column and a rows element
 * with one child per row, the layout XmlDataWriter writes, as lazily evaluated sequences. The
 * file-path overloads open the file and an XmlReader and dispose them when enumeration ends or
 * stops. The XmlReader overloads find their section by name and walk it by element depth. Each
 * file-path call opens the file again, so the fields and the rows are read in separate passes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ZalviRo.RENRINO.Output.Xml.XmlData
{
    public class XmlDataReader
    {
        public static IEnumerable<XmlDataField> GetFields(string filePath)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    ConformanceLevel = ConformanceLevel.Document
                };
                using (var reader = XmlReader.Create(stream, settings))
                {
                    foreach (var field in GetFields(reader))
                    {
                        yield return field;
                    }
                }
            }
        }

        public static IEnumerable<string[]> GetRows(string filePath)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    ConformanceLevel = ConformanceLevel.Document
                };
                using (var reader = XmlReader.Create(stream, settings))
                {
                    foreach (var field in GetRows(reader))
                    {
                        yield return field;
                    }
                }
            }
        }

        public static IEnumerable<XmlDataField> GetFields(XmlReader reader)
        {
            // If there is no fields element, the sequence is empty.
            if (!reader.ReadToFollowing("fields")) yield break;
            reader.MoveToContent();
            // Depth of the fields element; returning to it means its end tag has been reached.
            var fieldsDepth = reader.Depth;
            while (reader.Read())
            {
                if (reader.Depth == fieldsDepth) break;
                reader.MoveToContent();
                var fieldDepth = reader.Depth;
                XmlDataField dataField = new XmlDataField();
                while (reader.Read())
                {
                    if (reader.Depth == fieldDepth) break;
                    reader.MoveToContent();
                    // ReadString takes the element's text and leaves the reader on its end tag,
                    // whose Name matches the start tag, so the switch below still sees "name",
                    // "type" and so on.
                    var content = reader.ReadString();
                    switch (reader.Name)
                    {
                        case "name": dataField.Name = content; break;
                        case "type": dataField.Type = content; break;
                        // Prefixing "0" makes empty text parse as 0, while "12" becomes "012" and
                        // parses as 12.
                        case "len": dataField.Len = int.Parse("0" + content); break;
                        case "dec": dataField.Dec = int.Parse("0" + content); break;
                        default:
                            break;
                    }
                }
                // A field missing some child elements is still yielded, with those properties left
                // at their defaults.
                yield return dataField;
            }
        }

        public static IEnumerable<string[]> GetRows(XmlReader reader)
        {
            if (!reader.ReadToFollowing("rows")) yield break;
            reader.MoveToContent();
            var rowsDepth = reader.Depth;
            while (reader.Read())
            {
                // Stops at the end of rows: either back at its depth, or on an end element after
                // whitespace is skipped.
                if (reader.Depth == rowsDepth || reader.MoveToContent() == XmlNodeType.EndElement) break;
                var values = new List<string>();
                var rowDepth = reader.Depth;
                while (reader.Read())
                {
                    if (reader.Depth == rowDepth) break;
                    reader.MoveToContent();
                    // Checked again after MoveToContent, because skipping whitespace can land on
                    // the row's end tag.
                    if (reader.Depth == rowDepth) break;
                    // Cells are taken by position, and their element names are ignored. A
                    // self-closing element, such as the null="yes" cell XmlDataWriter writes for a
                    // null, gives null.
                    values.Add(reader.IsEmptyElement ? null : reader.ReadString());
                }
                yield return values.ToArray();
            }
        }
    }
}
