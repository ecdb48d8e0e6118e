/*
 * Streams rows into a JSON file shaped as a Google Visualization DataTable:
 * {"cols":[...],"rows":[{"c":[{"v":...,"f":...}]}]}. BeginWrite stores the field schema, builds
 * one converter per field, opens the file, writes the column list and leaves the rows array open.
 * Each Write call appends one row, and Close writes the closing tokens and releases the writers.
 * Schema, converters and writers are instance state shared by these calls, so Write and CreateRow
 * need a BeginWrite first. Timestamps and dates become "Date(...)" strings with zero-based months,
 * times become [h,m,s] arrays, and numbers become decimal or double.
 */
using ZalviRo.RENRINO.Output.Common;
using ZalviRo.RENRINO.Output.Xml.XmlData;
using DDIXLib;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ZalviRo.RENRINO.Output.Json.GoogleDataTable
{
    [ComVisible(true), Guid("4CFF7375-9BC8-4C00-834C-0AC315C819EF"), ComDefaultInterface(typeof(IComGoogleDataTableWriter))]
    public class GoogleDataTableWriter : IComGoogleDataTableWriter
    {
        /// <summary>
        /// Shared by every instance; a StreamWriter built with it writes the UTF-8 byte order mark
        /// at the start of the file.
        /// </summary>
        private static Encoding _utf8WithBOM = new UTF8Encoding(encoderShouldEmitUTF8Identifier: true);

        /// <summary>
        /// The column schema; its length sets how many cells each row writes and how many slots
        /// CreateRow and the converter table get.
        /// </summary>
        private IComXmlDataField[] _fields;
        private Encoding _encoding;
        private TextWriter _textWriter;
        private JsonWriter _writer;
        /// <summary>
        /// Holds one converter per field, at the same index as _fields and as the cells of a row;
        /// it is rebuilt on each BeginWrite from the fields' DDI types.
        /// </summary>
        private Func<string, object>[] _conversionFuncs;
        private bool _disposed;

        /// <summary>
        /// When false, a cell whose conversion throws is written with a null "v" and no "f"; when
        /// true, the exception propagates out of Write.
        /// </summary>
        public bool ThrowOnConversionError { get; set; } = false;

        public void BeginWrite(string filePath, IComXmlDataField[] fields, string encoding = "utf-8", bool indent = false)
        {
            // Finishes any document a previous BeginWrite left open, so one instance can write
            // several files in turn.
            this.Close();

            this._fields = fields;
            this._encoding = Encoding.GetEncoding(encoding); // Throws if encoding name not found
            if (Object.ReferenceEquals(this._encoding, Encoding.UTF8)) this._encoding = _utf8WithBOM; // OS will not recognize file as UTF-8 unless BOM is present.

            // Create the value conversion functions for this schema
            this.InitializeConversionFuncs();

            // Create Writer
            this._textWriter = new StreamWriter(filePath, false, this._encoding);
            // Wraps the stream writer opened just above, which overwrites any existing file at
            // filePath because its append flag is false.
            this._writer = new JsonTextWriter(this._textWriter);
            if (indent) this._writer.Formatting = global::Newtonsoft.Json.Formatting.Indented;
            
            // Output the cols header
            _writer.WriteStartObject();
            this.WriteCols();
            // The root object and the rows array stay open after BeginWrite returns; only Close
            // writes their end tokens.
            _writer.WritePropertyName("rows");
            _writer.WriteStartArray();
        }

        /// <summary>
        /// The row must hold at least as many cells as there are fields; extra cells are ignored,
        /// and a shorter array throws IndexOutOfRangeException.
        /// </summary>
        public void Write(IComXmlVeltaTix[] row)
        {
            _writer.WriteStartObject();
            _writer.WritePropertyName("c");
            _writer.WriteStartArray();
            for (int i = 0; i < _fields.Length; ++i)
            {
                _writer.WriteStartObject();

                IComXmlVeltaTix value = row[i];

                _writer.WritePropertyName("v");
                object convertedValue;
                try
                {
                    convertedValue = _conversionFuncs[i](value.Value);
                }
                catch (Exception)
                {
                    if (this.ThrowOnConversionError) throw;
                    else convertedValue = null;
                }
                // Only ToTime returns an array, which is written as a nested [h,m,s]. Strings,
                // numbers and null go through WriteValue as single values, with null becoming JSON
                // null.
                if (convertedValue == null || !convertedValue.GetType().IsArray)
                {
                    _writer.WriteValue(convertedValue);
                }
                else
                {
                    Array array = convertedValue as Array;
                    _writer.WriteStartArray();
                    foreach (object item in array)
                    {
                        _writer.WriteValue(item);
                    }
                    _writer.WriteEndArray();
                }

                // A null "v", from a null input or a swallowed conversion error, never gets an
                // "f". Otherwise the caller's Formatted text takes precedence over the built-in
                // time format.
                if (convertedValue != null)
                {
                    if (!String.IsNullOrWhiteSpace(value.Formatted))
                    {
                        _writer.WritePropertyName("f");
                        _writer.WriteValue(value.Formatted);
                    }
                    else if (_fields[i].DdiType == DDI_DataTypes.TYP_TIME)
                    {
                        _writer.WritePropertyName("f");
                        // Reparses the same value that ToTime has just parsed without error; for
                        // example, {t '07:08:09'} is shown as "07:08:09".
                        DateTime dateTime = Common.Ddi.DdiStandardFormatToDateTime(value.Value);
                        _writer.WriteValue(dateTime.ToString("HH:mm:ss"));
                    }
                }

                _writer.WriteEndObject();
            }

            _writer.WriteEndArray();
            _writer.WriteEndObject();
        }

        public void Close()
        {
            // Assumes the rows array and root object opened by BeginWrite are still open, as Write
            // leaves them. A second call finds both writers null and does nothing.
            if (this._writer != null)
            {
                // Close the rows array.
                this._writer.WriteEndArray();
                this._writer.WriteEndObject();

                // Close the document.
                this._writer.Flush();
                this._writer.Close();
                this._writer = null;
            }

            if (_textWriter != null)
            {
                _textWriter.Close();
                _textWriter = null;
            }
        }

        /// <summary>
        /// Lets COM clients obtain XmlDataField instances to fill in before BeginWrite; it does not
        /// touch writer state.
        /// </summary>
        public IComXmlDataField[] CreateFields(int count)
        {
            IComXmlDataField[] fields = new IComXmlDataField[count];
            for (int i = 0; i < count; ++i) fields[i] = new XmlDataField();
            return fields;
        }

        public IComXmlVeltaTix[] CreateRow()
        {
            // Sized from the schema, so BeginWrite must come first; before that, _fields is null
            // and this throws NullReferenceException.
            IComXmlVeltaTix[] values = new IComXmlVeltaTix[_fields.Length];
            for (int i = 0; i < _fields.Length; ++i) values[i] = new XmlVeltaTix();
            return values;
        }

        public void Dispose()
        {
            // Runs Close at most once and discards any exception from it, so a caller that must
            // know whether the file was finished should call Close directly.
            if (!_disposed)
            {
                _disposed = true;

                try
                {
                    Close();
                }
                catch (Exception)
                { }
            }
        }

        private void WriteCols()
        {
            _writer.WritePropertyName("cols");
            _writer.WriteStartArray();
            for (int i = 0; i < _fields.Length; ++i)
            {
                IComXmlDataField field = _fields[i];
                _writer.WriteStartObject();

                _writer.WritePropertyName("id");
                // Column ids are spreadsheet-style letters, so the first column is "A" and the
                // 27th is "AA".
                _writer.WriteValue(GetId(i + 1)); // 1-based index

                _writer.WritePropertyName("label");
                _writer.WriteValue(field.Name);

                _writer.WritePropertyName("type");
                // Must group the DDI types the same way as InitializeConversionFuncs, so that each
                // declared column type matches the shape its converter produces. TYP_LONG,
                // TYP_BLOB, the character types and TYP_UNKNOWN all fall to "string".
                switch (field.DdiType)
                {
                    case DDI_DataTypes.TYP_SMALLINT:
                    case DDI_DataTypes.TYP_INTEGER:
                    case DDI_DataTypes.TYP_FLOAT:
                    case DDI_DataTypes.TYP_PACK:
                    case DDI_DataTypes.TYP_NUMERIC:
                        _writer.WriteValue("number");
                        break;
                    case DDI_DataTypes.TYP_TIMESTAMP:
                        _writer.WriteValue("datetime");
                        break;
                    case DDI_DataTypes.TYP_DATE:
                        _writer.WriteValue("date");
                        break;
                    case DDI_DataTypes.TYP_TIME:
                        _writer.WriteValue("timeofday");
                        break;
                    default:
                        _writer.WriteValue("string");
                        break;
                }

                _writer.WriteEndObject();
            }
            _writer.WriteEndArray();
        }

        public static string GetId(int index)
        {
            // Works as base 26 with digits 1-26 and no zero. For 28, z=1 gives "B" and n becomes
            // 1; then z=0 gives "A" and n becomes 0, so the result is "AB". For 26, z=25 gives "Z"
            // and n becomes 0. An index of zero or less returns an empty string.
            int n = index;
            string s = string.Empty;
            while (n > 0)
            {
                int z = (n - 1) % 26;
                s = Convert.ToChar(65 + z) + s;
                n = (n - z) / 26;
            }
            return s;
        }

        private void InitializeConversionFuncs()
        {
            _conversionFuncs = new Func<string, object>[_fields.Length];
            for (int i = 0; i < _fields.Length; ++i)
            {
                switch (_fields[i].DdiType)
                {
                    case DDI_DataTypes.TYP_SMALLINT:
                    case DDI_DataTypes.TYP_INTEGER:
                    case DDI_DataTypes.TYP_FLOAT:
                    case DDI_DataTypes.TYP_PACK:
                    case DDI_DataTypes.TYP_NUMERIC:
                        _conversionFuncs[i] = ToDecimalOrDouble;
                        break;
                    case DDI_DataTypes.TYP_TIMESTAMP:
                        _conversionFuncs[i] = ToDateTime;
                        break;
                    case DDI_DataTypes.TYP_DATE:
                        _conversionFuncs[i] = ToDate;
                        break;
                    case DDI_DataTypes.TYP_TIME:
                        _conversionFuncs[i] = ToTime;
                        break;
                    default:
                        _conversionFuncs[i] = ToSame;
                        break;
                }
            }
        }

        /// <summary>
        /// Decimal is tried first with NumberStyles.Any; double.Parse covers what decimal cannot
        /// hold. For example, "1E+30" exceeds decimal's range and comes back as a double. An empty
        /// string fails both, and the FormatException is handled by Write.
        /// </summary>
        private object ToDecimalOrDouble(string s) => s == null ? null : (decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal dec)) ? (object)dec : (object)double.Parse(s, CultureInfo.InvariantCulture);

        private object ToDecimal(string s) => s == null ? null : (object)(decimal?)decimal.Parse(s, CultureInfo.InvariantCulture);

        private object ToInteger(string s) => s == null ? null : (object)(int?)int.Parse(s, CultureInfo.InvariantCulture);

        private object ToShort(string s) => s == null ? null : (object)(short?)short.Parse(s, CultureInfo.InvariantCulture);

        private object ToDateTime(string s)
        {
            if (s == null) return null;
            var d = Common.Ddi.DdiStandardFormatToDateTime(s);
            // Subtracts one from the month because Date(...) in this format counts months from
            // zero, so month 12 is written as 11.
            return $"Date({d.Year},{d.Month - 1},{d.Day},{d.Hour},{d.Minute},{d.Second})";
        }

        private object ToDate(string s)
        {
            if (s == null) return null;
            var d = Common.Ddi.DdiStandardFormatToDateTime(s);
            return $"Date({d.Year},{d.Month - 1},{d.Day})";
        }

        private object ToTime(string s)
        {
            if (s == null) return null;
            var d = Common.Ddi.DdiStandardFormatToDateTime(s);
            // Hours, minutes and seconds as an int array, which Write emits as a JSON array for a
            // timeofday column.
            return new int[] { d.Hour, d.Minute, d.Second };
        }

        /// <summary>
        /// Passes text through unchanged, including null.
        /// </summary>
        private object ToSame(string s) => s;
    }
}
