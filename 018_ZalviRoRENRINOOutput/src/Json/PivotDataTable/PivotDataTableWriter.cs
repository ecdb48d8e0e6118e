/*
 * Streams a table into a JSON file shaped as {"cols":[{label,type}...],"data":[[names...],[row
 * values...]...]}. BeginWrite opens the file, picks a value converter per column from its DdiType,
 * writes the column list and header row, and leaves the data array open. Write then appends one
 * converted row per call, and Close or Dispose writes the closing brackets and closes the file.
 * CreateFields and CreateRow build empty field and cell objects for COM callers. CreateRow and
 * Write both size their loops from the fields passed to BeginWrite, so they rely on BeginWrite
 * having run first.
 */
using System;
using System.Text;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ZalviRo.RENRINO.Output.Xml.XmlData;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Output.Json.PivotDataTable
{
    [ComVisible(true)]
    [GuidAttribute("0B65FE6A-09B8-4C63-872E-28C1D97A2750")]
    [ComDefaultInterface(typeof(IComPivotDataTableWriter))]
    public class PivotDataTableWriter : IComPivotDataTableWriter, IDisposable
    {
        /// <summary>
        /// Columns from BeginWrite; their count sets how many cells Write reads and how many
        /// CreateRow makes.
        /// </summary>
        private IComXmlDataField[] _fields;
        private Encoding _encoding;
        private TextWriter _textWriter;
        private JsonWriter _writer;
        /// <summary>
        /// One converter per column, at the same index as its field in _fields.
        /// </summary>
        private Func<string, object>[] _conversionFuncs;
        /// <summary>
        /// The true argument makes this encoding write a UTF-8 byte order mark at the start of the
        /// file.
        /// </summary>
        private static readonly Encoding _utf8WithBOM = new UTF8Encoding(true);

        /// <summary>
        /// When false, a cell whose text fails to convert is written as JSON null instead of
        /// stopping the write.
        /// </summary>
        public bool ThrowOnConversionError { get; set; } = false;

        public void BeginWrite(
            string filePath,
            IComXmlDataField[] fields,
            string encoding = "utf-8",
            bool indent = false)
        {
            // Finishes and closes any file still open from an earlier BeginWrite before this one
            // replaces the fields and writers.
            Close();

            _fields = fields;
            _encoding = Encoding.GetEncoding(encoding);
            // When the lookup yields the shared Encoding.UTF8 instance, it is swapped for the
            // static encoding built to emit a byte order mark.
            if (_encoding == Encoding.UTF8) _encoding = _utf8WithBOM;
            // Must run after _fields is set, because it sizes and fills the converter array from
            // those fields.
            InitializeConversionFuncs();

            // The false argument overwrites any existing file instead of appending to it.
            _textWriter = new StreamWriter(filePath, false, _encoding);
            _writer = new JsonTextWriter(_textWriter);
            if (indent)
            {
                _writer.Formatting = Formatting.Indented;
            }
            _writer.WriteStartObject();
            WriteCols();
            _writer.WritePropertyName("data");
            // The data array stays open here; Close writes its closing bracket together with the
            // root object's.
            _writer.WriteStartArray();

            // The first entry of data is a header row holding the field names in column order.
            _writer.WriteStartArray();
            for (int i = 0; i < fields.Length; i++)
            {
                _writer.WriteValue(fields[i].Name);
            }
            _writer.WriteEndArray();
        }

        /// <summary>
        /// Reads the first _fields.Length cells of the row, converts each with its column's
        /// converter and writes them as one JSON array.
        /// </summary>
        public void Write(IComXmlVeltaTix[] row)
        {
            _writer.WriteStartArray();
            for (int i = 0; i < _fields.Length; i++)
            {
                IComXmlVeltaTix value = row[i];
                object resultValue;
                try
                {
                    // A null cell text passes through every converter as null. For example, "12.5"
                    // in a number column becomes the double 12.5, while "abc" throws and is
                    // handled below.
                    resultValue = _conversionFuncs[i].Invoke(value.Value);
                }
                catch (Exception)
                {
                    // A bare throw rethrows the original exception with its stack trace.
                    if (ThrowOnConversionError) throw;
                    resultValue = null;
                }
                _writer.WriteValue(resultValue);
            }
            _writer.WriteEndArray();
        }

        /// <summary>
        /// Closes the data array and the root object that BeginWrite left open, then closes both
        /// writers. Nulling the fields makes a second call do nothing.
        /// </summary>
        public void Close()
        {
            if (_writer != null)
            {
                _writer.WriteEndArray();
                _writer.WriteEndObject();
                _writer.Flush();
                _writer.Close();
                _writer = null;
            }
            if (_textWriter != null)
            {
                _textWriter.Close();
                _textWriter = null;
            }
        }

        public IComXmlDataField[] CreateFields(int count)
        {
            IComXmlDataField[] fields = new IComXmlDataField[count];
            for (int i = 0; i < count; i++)
            {
                fields[i] = new XmlDataField();
            }
            return fields;
        }

        public IComXmlVeltaTix[] CreateRow()
        {
            IComXmlVeltaTix[] row = new IComXmlVeltaTix[_fields.Length];
            for (int i = 0; i < _fields.Length; i++)
            {
                row[i] = new XmlVeltaTix();
            }
            return row;
        }

        private bool _disposed = false;
        /// <summary>
        /// Only the first call runs Close, and any exception from Close is swallowed so disposal
        /// never throws.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                try { Close(); } catch (Exception) { }
            }
        }

        /// <summary>
        /// The type names here must follow the same grouping of DdiType values as
        /// InitializeConversionFuncs, so each declared column type matches the kind of value
        /// written for it.
        /// </summary>
        private void WriteCols()
        {
            _writer.WritePropertyName("cols");
            _writer.WriteStartArray();
            for (int i = 0; i < _fields.Length; i++)
            {
                IComXmlDataField field = _fields[i];
                _writer.WriteStartObject();
                _writer.WritePropertyName("label");
                _writer.WriteValue(field.Name);
                _writer.WritePropertyName("type");
                switch (field.DdiType)
                {
                    case DDIXLib.DDI_DataTypes.TYP_SMALLINT:
                    case DDIXLib.DDI_DataTypes.TYP_INTEGER:
                    case DDIXLib.DDI_DataTypes.TYP_FLOAT:
                    case DDIXLib.DDI_DataTypes.TYP_PACK:
                    case DDIXLib.DDI_DataTypes.TYP_NUMERIC:
                        _writer.WriteValue("number");
                        break;
                    case DDIXLib.DDI_DataTypes.TYP_TIMESTAMP:
                        _writer.WriteValue("datetime");
                        break;
                    case DDIXLib.DDI_DataTypes.TYP_DATE:
                        _writer.WriteValue("date");
                        break;
                    case DDIXLib.DDI_DataTypes.TYP_TIME:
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

        private void InitializeConversionFuncs()
        {
            _conversionFuncs = new Func<string, object>[_fields.Length];
            for (int i = 0; i < _fields.Length; i++)
            {
                switch (_fields[i].DdiType)
                {
                    case DDIXLib.DDI_DataTypes.TYP_SMALLINT:
                    case DDIXLib.DDI_DataTypes.TYP_INTEGER:
                    case DDIXLib.DDI_DataTypes.TYP_FLOAT:
                    case DDIXLib.DDI_DataTypes.TYP_PACK:
                    case DDIXLib.DDI_DataTypes.TYP_NUMERIC:
                        _conversionFuncs[i] = ToDouble;
                        break;
                    case DDIXLib.DDI_DataTypes.TYP_TIMESTAMP:
                        _conversionFuncs[i] = ToDateTime;
                        break;
                    case DDIXLib.DDI_DataTypes.TYP_DATE:
                        _conversionFuncs[i] = ToDate;
                        break;
                    case DDIXLib.DDI_DataTypes.TYP_TIME:
                        _conversionFuncs[i] = ToTime;
                        break;
                    default:
                        _conversionFuncs[i] = ToSame;
                        break;
                }
            }
        }

        private object ToDouble(string s)
        {
            // The invariant culture means "1.5" parses with a dot whatever the machine's locale.
            // Text that is not a number throws, which Write turns into null unless
            // ThrowOnConversionError is set.
            return s == null ? (double?)null : double.Parse(s, CultureInfo.InvariantCulture);
        }

        private object ToDateTime(string s)
        {
            // The result is a DateTime that JsonTextWriter writes in its own date format.
            return s == null ? (DateTime?)null : Common.Ddi.DdiStandardFormatToDateTime(s);
        }

        private object ToDate(string s)
        {
            if (s == null) return null;
            var result = Common.Ddi.DdiStandardFormatToDateTime(s);
            // Keeps only the date part as text in year-month-day order, with any time of day
            // dropped.
            return result.ToString("yyyy-MM-dd");
        }

        private object ToTime(string s)
        {
            if (s == null) return null;
            var result = Common.Ddi.DdiStandardFormatToDateTime(s);
            // Keeps only the time of day as 24-hour text, so an afternoon value comes out with
            // hours 12 to 23.
            return result.ToString("HH:mm:ss");
        }

        private object ToSame(string s)
        {
            // Passes the text through unchanged, null included, for every type without its own
            // converter.
            return s;
        }
    }
}
