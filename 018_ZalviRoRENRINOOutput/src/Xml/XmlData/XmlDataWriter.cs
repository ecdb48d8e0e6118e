/*
 * Streams a table to an XML file laid out as data, then fields with one field element per column,
 * then rows with one row element per call to Write. BeginWrite writes the column descriptions and
 * leaves rows open, Write adds one row, and Close ends rows, flushes and closes the writer and
 * file. A null cell becomes an element with the attribute null="yes", and formatted text goes into
 * a "formated" attribute. Every public method rethrows its exceptions; when THROW_FULL_MSG is set,
 * they are wrapped in a new Exception built from ExceptionBase.GetMessage.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using ZalviRo.Core;
using DDIXLib;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Output.Xml.XmlData
{
    [ComVisible(true)]
    [GuidAttribute("CFAB3A72-91C7-4D7C-9A22-DA4CEF0C8682")]
    [ComDefaultInterface(typeof(IComXmlDataWriter))]
    public class XmlDataWriter : IComXmlDataWriter, IDisposable
    {
        /// <summary>
        /// Set to false here, so the catch blocks rethrow the original exception unchanged.
        /// </summary>
        private bool THROW_FULL_MSG = false;

        private IComXmlDataField[] _fields;
        private Encoding _encoding;
        private Stream _stream;
        private XmlWriter _writer;
        /// <summary>
        /// When true, each cell element is named after its field instead of "value".
        /// </summary>
        private bool _columnNameAsTag;

        /// <summary>
        /// The finalizer body is empty, so garbage collection does not close an open file; Close or
        /// Dispose must do it.
        /// </summary>
        ~XmlDataWriter()
        {
            
        }

        public void BeginWrite(
            string filePath, 
            IComXmlDataField[] fields, 
            string encoding = "utf-8", 
            bool indent = false,
            bool columnNameAsTag = false)
        {
            try
            {
                // Finishes and closes any file still open from an earlier BeginWrite before the
                // fields and writers are replaced.
                Close();
                _fields = fields;
                _columnNameAsTag = columnNameAsTag;
                _encoding = Encoding.GetEncoding(encoding);
                // FileMode.Create overwrites any existing file at this path.
                _stream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                XmlWriterSettings settings = new XmlWriterSettings
                {
                    Encoding = _encoding,
                    Indent = indent,
                    ConformanceLevel = ConformanceLevel.Document
                };
                _writer = XmlWriter.Create(_stream, settings);
                _writer.WriteStartElement("data");
                _writer.WriteStartElement("fields");
                foreach (var field in fields)
                {
                    _writer.WriteStartElement("field");
                    _writer.WriteStartElement("name");
                    _writer.WriteValue(field.Name);
                    _writer.WriteEndElement();
                    _writer.WriteStartElement("type");
                    _writer.WriteValue(field.Type);
                    _writer.WriteEndElement();
                    _writer.WriteStartElement("len");
                    // The COM Len property is an int, so an unset length is written as 0.
                    _writer.WriteValue(field.Len);
                    _writer.WriteEndElement();
                    // The format element is written only when Format has non-whitespace text, and
                    // attributes whose value is null are skipped.
                    if (!string.IsNullOrWhiteSpace(field.Format))
                    {
                        _writer.WriteStartElement("format");
                        if (field.FormatAttributes != null)
                        {
                            foreach (var key in field.FormatAttributes.Keys)
                            {
                                var value = field.FormatAttributes[key];
                                if (value != null) _writer.WriteAttributeString(key, value);
                            }
                        }
                        _writer.WriteValue(field.Format);
                        _writer.WriteEndElement();
                    }
                    // Only pack and numeric fields get a dec element.
                    switch (field.DdiType)
                    {
                        case DDI_DataTypes.TYP_PACK:
                        case DDI_DataTypes.TYP_NUMERIC:
                            _writer.WriteStartElement("dec");
                            _writer.WriteValue(field.Dec);
                            _writer.WriteEndElement();
                            break;
                    }
                    _writer.WriteEndElement();
                }
                _writer.WriteEndElement();
                // The rows element stays open; Close writes its end tag.
                _writer.WriteStartElement("rows");
            }
            catch (Exception ex)
            {
                if (THROW_FULL_MSG)
                { throw new Exception(ExceptionBase.GetMessage(true, ex, 5, true), ex); }
                else { throw; }
            }
        }

        public void Write(IComXmlVeltaTix[] row)
        {
            try
            {
                _writer.WriteStartElement("row");
                int i = 0;
                foreach (var value in row)
                {
                    // The field name becomes an element name, so it must be a valid XML name or
                    // XmlWriter throws.
                    if (_columnNameAsTag) _writer.WriteStartElement(_fields[i].Name);
                    else _writer.WriteStartElement("value");
                    if (value.Value == null)
                    {
                        _writer.WriteStartAttribute("null");
                        _writer.WriteValue("yes");
                        _writer.WriteEndAttribute();
                    }                    
                    else
                    {
                        if (value.Formatted != null)
                        {
                            _writer.WriteStartAttribute("formated");
                            _writer.WriteValue(value.Formatted);
                            _writer.WriteEndAttribute();
                        }
                        // Written as plain text; XmlDataReader reads a cell back as this text, and
                        // a null cell as null.
                        _writer.WriteValue(value.Value);
                    }
                    _writer.WriteEndElement();
                    i++;
                }
                _writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                if (THROW_FULL_MSG)
                { throw new Exception(ExceptionBase.GetMessage(true, ex, 5, true), ex); }
                else { throw; }
            }
        }

        public void Close()
        {
            try
            {
                if (_writer != null)
                {
                    // Ends rows; XmlWriter.Close then closes the still-open data element before
                    // closing.
                    _writer.WriteEndElement();
                    _writer.Flush();
                    _writer.Close();
                    // Nulling the writer and the stream makes a second Close do nothing.
                    _writer = null;
                }
                if (_stream != null)
                {
                    _stream.Flush();
                    _stream.Close();
                    _stream = null;
                }
            }
            catch (Exception ex)
            {
                if (THROW_FULL_MSG)
                { throw new Exception(ExceptionBase.GetMessage(true, ex, 5, true), ex); }
                else { throw; }
            }
        }

        public IComXmlDataField[] CreateFields(int count)
        {
            try
            {
                IComXmlDataField[] fields = new IComXmlDataField[count];
                for (int i = 0; i < count; i++)
                {
                    fields[i] = new XmlDataField();
                }
                return fields;
            }
            catch (Exception ex)
            {
                if (THROW_FULL_MSG)
                { throw new Exception(ExceptionBase.GetMessage(true, ex, 5, true), ex); }
                else { throw; }
            }
        }

        public IComXmlVeltaTix[] CreateRow()
        {
            try
            {
                IComXmlVeltaTix[] row = new IComXmlVeltaTix[_fields.Length];
                for (int i = 0; i < _fields.Length; i++)
                {
                    row[i] = new XmlVeltaTix();
                }
                return row;
            }
            catch (Exception ex)
            {
                if (THROW_FULL_MSG)
                { throw new Exception(ExceptionBase.GetMessage(true, ex, 5, true), ex); }
                else { throw; }
            }
        }

        private bool _disposed = false;
        /// <summary>
        /// Only the first call runs Close, and any exception from Close is swallowed.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                try { Close(); } catch (Exception) { }
            }
        }
    }
}
