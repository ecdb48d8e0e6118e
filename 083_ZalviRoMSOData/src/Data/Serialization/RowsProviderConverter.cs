/*
 * Turns the rows of a rows provider into a DataTable, OData JSON or an OData Atom feed, using one
 * field list fixed at construction as the column order. Every output reads cell i of a row as
 * _fields[i]. When KeyFieldInfo.FakeKeyEnabled is set, the JSON and Atom paths add a generated key
 * property, numbered from 1 plus KeyOffset. IRowsProvider inputs are wrapped in
 * RowsProvider2WithIRowsProvider, so the row loops for JSON and Atom work on IRowsProvider2 rows.
 * The static DdiStandardFormatToDateTime methods parse the {ts '...'}, {d '...'} and {t '...'}
 * text forms with a strict or a permissive regex, and ToDataTable uses them for its DateTime
 * columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Microsoft.Data.OData;
using Microsoft.Data.OData.Atom;
using System.IO;
using DDIXLib;
using Microsoft.Data.Edm.Library;
using System.Diagnostics;
using Microsoft.Data.Edm;
using Microsoft.Data.Edm.Csdl;
using System.Xml;
using ZalviRo.MS.OData.Metadata;
using System.Xml.Serialization;
using System.Globalization;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using Enum = System.Enum;

namespace ZalviRo.MS.OData.Data.Serialization
{
    public class RowsProviderConverter
    {
        /// <summary>
        /// Source for the odata.metadata value written at the top of the JSON output; null when the
        /// fields-only constructor is used.
        /// </summary>
        private string _metaDataUrl;
        /// <summary>
        /// Column order for every output: cell i of each row is read as _fields[i], so each row
        /// must have at least this many cells.
        /// </summary>
        private IFieldInfo[] _fields;

        /// <summary>
        /// If 2 records are requested from providers, 
        /// this offset will be applied to fake keys.
        /// So that keys returned for the 2 requests do not conficlt
        /// </summary>
        public int KeyOffset { get; set; }

        public RowsProviderConverter(string metaData, IList<IFieldInfo> fields)
        {
            _metaDataUrl = metaData;
            // ToArray copies the list, so later changes to the caller's list do not reach this
            // converter.
            _fields = fields.ToArray();
        }

        /// <summary>
        /// Constructor without metadata url (create a RowsProvider from another one for example, when downloading the file to serialize)
        /// </summary>
        /// <param name="fields"></param>
        public RowsProviderConverter(IList<IFieldInfo> fields)
        {
            _metaDataUrl = null;
            _fields = fields.ToArray();
        }

        /// <summary>
        /// Boxes the result of a strict-regex parse; throws when the text matches none of the ts, d
        /// or t forms.
        /// </summary>
        object ToDateTime(string s)
        {
            return DdiStandardFormatToDateTime(s);
        }

        object ToSame(string s)
        {
            return s;
        }

        /// <summary>
        /// This methods creat a .NET DataTable to manipulate the data.
        /// For large number of rows, it may be inefficient.
        /// </summary>
        /// <param name="rowsProvider">The data source</param>
        /// <returns>A DataTable</returns>
        public DataTable ToDataTable(IRowsProvider rowsProvider)
        {
            DataTable dt = new DataTable();

            foreach (var fi in _fields)
            {
                var isNullable = fi.Type.IsNullable;
                
                // Every DDI type not listed below, TYP_TIME included, keeps a string column.
                Type type = typeof(String);

                switch (fi.DdiType)
                {
                    case DDI_DataTypes.TYP_DATE:
                        type = typeof(DateTime);
                        break;

                    case DDI_DataTypes.TYP_FLOAT:
                    case DDI_DataTypes.TYP_PACK:
                    case DDI_DataTypes.TYP_NUMERIC:
                        type = typeof(double);
                        break;

                    case DDI_DataTypes.TYP_INTEGER:
                        type = typeof(int);
                        break;

                    case DDI_DataTypes.TYP_SMALLINT:
                        type = typeof(short);
                        break;

                    case DDI_DataTypes.TYP_TIMESTAMP:
                        type = typeof(DateTime);
                        break;

                    case DDI_DataTypes.TYP_TIME:
                        // could be seen as TimeSpan but it's not contemplated by OData
                        // not parsed as a date (invalid date), will be directly provided from string;
                        break;
                }

                // Columns are added in field order, so column i lines up with _fields[i]; a
                // repeated field name makes the column collection throw DuplicateNameException.
                dt.Columns.Add(fi.Name, type);
            }

            // Each row needs at least _fields.Length cells; extra cells are ignored. Date columns are
            // parsed from the DDI format; the DataTable itself converts other strings to their
            // column type and throws when it cannot.
            foreach (string[] row in rowsProvider.AsEnumerable())
            {
                DataRow dtRow = dt.NewRow();

                for (int i = 0; i < _fields.Length; i++)
                {
                    var s = row[i];
                    
                    // A null cell becomes DBNull; columns are created with the default
                    // AllowDBNull, so this is accepted for every column type.
                    if (s == null)
                        dtRow[i] = DBNull.Value;
                    else
                    {
                        // Only DateTime columns go through the DDI parser, so a {d '...'} or {ts
                        // '...'} cell becomes a DateTime here, while a TYP_TIME cell stays as raw
                        // text in its string column.
                        dtRow[i] = dt.Columns[i].DataType == typeof(DateTime) ? ToDateTime(s) : s;
                    }
                }

                dt.Rows.Add(dtRow);
            }
            
            return dt;
        }

        /// <summary>
        /// Writes an object holding odata.metadata followed by a value array with one object per
        /// row. With singleValue, the array and the per-row object are left out, so the single
        /// row's properties sit beside odata.metadata in the outer object. With zero rows in that
        /// mode, the result holds only the metadata property.
        /// </summary>
        void SerializeAsJson(IRowsProvider2 rowsProvider2, JsonWriter writer, bool singleValue = false)
        {
            try
            {
                writer.Formatting = global::Newtonsoft.Json.Formatting.Indented;

                writer.WriteStartObject();

                writer.WritePropertyName("odata.metadata");
                writer.WriteValue(Model.DotWFVSlash1ToDotSvc(_metaDataUrl));

                if (!singleValue)
                {
                    writer.WritePropertyName("value");
                    writer.WriteStartArray();
                }

                int counter = 0;
                foreach (var row in rowsProvider2.AsEnumerable())
                {
                    // The check runs before the second row is written, so the first row's
                    // properties are already in the output when SingleValueExpected is thrown; the
                    // finally block still flushes and disposes the writer.
                    if (counter > 0 && singleValue)
                    {
                        throw new SerializationException(SerializationExceptionEnum.SingleValueExpected);
                    }

                    counter++;

                    if (!singleValue)
                    {
                        writer.WriteStartObject();
                    }

                    // Generated keys start at 1 + KeyOffset: with KeyOffset 100, rows get 101, 102
                    // and so on, so two requests with different offsets do not reuse keys.
                    if (KeyFieldInfo.FakeKeyEnabled)
                    {
                        writer.WritePropertyName(KeyFieldInfo.FakeKey.Name);
                        writer.WriteValue(counter + KeyOffset);
                    }

                    for (int i = 0; i < _fields.Length; i++)
                    {
                        var v = row[i];
                        
                        var fi = _fields[i];

                        // Property names come from EncodedName, while ToDataTable names its
                        // columns with Name.
                        writer.WritePropertyName(fi.EncodedName);

                        if (v != null)
                        {
                            // Decimals are written as JSON strings in invariant culture, e.g.
                            // 12.50m becomes the string 12.50 with a dot in any culture; other
                            // non-null values go to WriteValue as they are.
                            if (v is decimal)
                            {
                                writer.WriteValue(((decimal)v).ToString(CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                writer.WriteValue(v);
                            }
                        }
                        else
                        {
                            writer.WriteNull();
                        }
                    }

                    if (!singleValue)
                    {
                        writer.WriteEndObject();
                    }

                    // Flushing every 10000 rows pushes the written JSON to the underlying writer
                    // periodically instead of only at the end.
                    if (counter % 10000 == 0)
                    {
                        writer.Flush();
                    }
                }

                if (!singleValue)
                {
                    writer.WriteEndArray();
                }

                writer.WriteEndObject();

            }
            finally
            {
                // Runs on success and on any exception. Disposing the JsonTextWriter also closes
                // the TextWriter it wraps, so the caller's writer and stream are closed when this
                // returns.
                writer.Flush();
                ((IDisposable)writer).Dispose();
            }
        }

        void SerializeAsJson(IRowsProvider rowsProvider, JsonWriter writer)
        {
            // Wraps the provider so the row loop works on IRowsProvider2 rows; this path always
            // writes the array form.
            IRowsProvider2 rowsProvider2 = new RowsProvider2WithIRowsProvider(rowsProvider);
            SerializeAsJson(rowsProvider2, writer, false);
        }

        /// <summary>
        /// The StreamWriter is disposed at the end, which closes the passed stream, so it cannot be
        /// written to afterwards.
        /// </summary>
        public void SerializeAsJson(IRowsProvider rowsProvider, Stream stream)
        {
            using (var sw = new StreamWriter(stream))
            using (var writer = new JsonTextWriter(sw))
            {
                SerializeAsJson(rowsProvider, writer);
            }
        }

        public void SerializeAsJson(IRowsProvider2 rowsProvider2, Stream stream, bool singleValue = false)
        {
            using (var sw = new StreamWriter(stream))
            using (var writer = new JsonTextWriter(sw))
            {
                SerializeAsJson(rowsProvider2, writer, singleValue);
            }
        }

        /// <summary>
        /// Appends to the given StringBuilder through a StringWriter; any existing content stays in
        /// front.
        /// </summary>
        public void SerializeAsJson(IRowsProvider rowsProvider, StringBuilder sb)
        {
            using (var writer = new JsonTextWriter(new StringWriter(sb)))
                SerializeAsJson(rowsProvider, writer);
        }

        /// <summary>
        /// Takes over the given StreamWriter: the JSON writer closes it when done.
        /// </summary>
        public void SerializeAsJson(IRowsProvider rowsProvider, StreamWriter sw)
        {
            using (var writer = new JsonTextWriter(sw))
                SerializeAsJson(rowsProvider, writer);
        }

        public string ToJsonString(IRowsProvider rowsProvider)
        {
            StringBuilder sb = new StringBuilder();

            using (var writer = new JsonTextWriter(new StringWriter(sb)))
            {
                SerializeAsJson(rowsProvider, writer);
            }

            // Disposing the StringWriter leaves the StringBuilder readable, so its text can be
            // returned after the using block.
            return sb.ToString();
        }

        object ToDoubleFunc(IFieldInfo fi, object obj)
        {
            try
            {
                if (obj == null) return null;

                return Convert.ToDouble(obj);

            }
            catch (Exception error)
            {
                throw new Exception("Error while formatting field [" + fi.Name + "], value [" + (obj == null ? "<null>" : obj.ToString()) + "], type [" + fi.DdiType.ToString() + "(" + fi.Length + "," + fi.Scale + ")].", error);
            }
        }

        /// <summary>
        /// Converter for every non-double primitive property: the value is passed on unchanged.
        /// </summary>
        object ToSameFunc(IFieldInfo fi, object obj)
        {
            return obj;
        }

        /// <summary>
        /// Writes an Atom feed with one entry per row into stream; the stream stays open afterwards
        /// because message stream disposal is disabled.
        /// </summary>
        public void SerializeAsAtom(IRowsProvider2 rowsProvider2, string serviceRootUri, EdmModel edmModel, EdmEntityType edmEntityType, Stream stream)
        {
            // Map data types
            var properties = edmEntityType.DeclaredProperties.ToArray();
            // One converter slot per declared property, filled only for structural primitive
            // properties and packed by pos in declaration order; the row loop reads slot i for
            // field i.
            var propertyConverter = new Func<IFieldInfo, object, object>[properties.Length];

            int pos = 0;

            for (int i = 0; i < properties.Length; i++)
            {
                // Navigation properties are skipped here, and non-primitive structural properties
                // are skipped below, so neither takes a slot.
                if (!(properties[i] is IEdmStructuralProperty))
                {
                    continue;
                }

                var propertyType = properties[i].Type as IEdmPrimitiveTypeReference;

                if (propertyType == null)
                {
                    continue;
                }

                if (propertyType.IsDouble())
                {
                    propertyConverter[pos] = ToDoubleFunc;
                }
                else
                {
                    propertyConverter[pos] = ToSameFunc;
                }

                pos++;
            }

            var settings = new ODataMessageWriterSettings();
            // Uses OData V1 with server-side behaviour, and takes the base URI from
            // serviceRootUri; new Uri throws UriFormatException if serviceRootUri is not an
            // absolute URI.
            settings.EnableWcfDataServicesServerBehavior(true);
            settings.Version = ODataVersion.V1;
            settings.DisableMessageStreamDisposal = true;// To keep the StreamWriter open etc.
            settings.BaseUri = new Uri(serviceRootUri);
            // This message reports Content-Type application/atom+xml from GetHeader whatever
            // headers are set, and writes into the caller's stream.
            var message = new ODataResponseMessage(stream);

            // Takes the first entity set across the model's entity containers; First throws
            // InvalidOperationException when the model has none.
            var edmEntitySet = edmModel
                .SchemaElements.Where(x => x.SchemaElementKind == EdmSchemaElementKind.EntityContainer)
                .SelectMany(x => (x as IEdmEntityContainer).EntitySets()).ToList()
                .First();

            using (var messageWriter = new ODataMessageWriter(message, settings, edmModel))
            {
                var feedWriter = messageWriter.CreateODataFeedWriter(edmEntitySet, edmEntityType);
                var feed = new ODataFeed();
                // For an entity type named Orders, the feed id is serviceRootUri followed by
                // /Orders, and the Atom title is the bare type name.
                feed.Id = serviceRootUri + "/" + edmEntityType.Name;
                feed.SetAnnotation(new AtomFeedMetadata() { Title = edmEntityType.Name });
                feedWriter.WriteStart(feed);

                int index = 0;
                foreach (var row in rowsProvider2.AsEnumerable())
                {
                    var propList = new List<ODataProperty>();

                    index++;
                    if (KeyFieldInfo.FakeKeyEnabled)
                    {
                        // Keys count from 1 + KeyOffset, as in the JSON output.
                        propList.Add(new ODataProperty { Name = KeyFieldInfo.FakeKey.Name, Value = index + KeyOffset });
                    }

                    for (int i = 0; i < _fields.Length; i++)
                    {
                        var iFieldInfo = _fields[i];
                        var v = row[i];

                        // The property value is the converter's output, so a double property's
                        // string or number value is turned into a double here.
                        v = propertyConverter[i].Invoke(iFieldInfo, v);

                        propList.Add(
                            new ODataProperty
                            {
                                Name = iFieldInfo.EncodedName,
                                Value = v
                            }
                        );
                    }

                    var entry = new ODataEntry
                    {
                        Properties = propList,
                        TypeName = edmEntityType.Namespace + "." + EntityTypeInfo.EncodeName(edmEntityType.Name),
                    };

                    // A start and an end with nothing between them write a complete entry that
                    // holds only the properties.
                    feedWriter.WriteStart(entry);
                    feedWriter.WriteEnd();

                    // Flushes the feed writer every 10000 entries, as the JSON path does.
                    if ((index % 10000) == 0)
                    {
                        feedWriter.Flush();
                    }
                }
                // Closes the feed element and flushes before the message writer is disposed.
                feedWriter.WriteEnd();
                feedWriter.Flush();
            }
        }

        /// <summary>
        /// Adapts the provider to the IRowsProvider2 overload above.
        /// </summary>
        public void SerializeAsAtom(IRowsProvider rowsProvider, string serviceRootUri, EdmModel edmModel, EdmEntityType edmEntityType, Stream stream)
        {
            IRowsProvider2 rowsProvider2 = new RowsProvider2WithIRowsProvider(rowsProvider);
            SerializeAsAtom(rowsProvider2, serviceRootUri, edmModel, edmEntityType, stream);
        }

        /// <summary>
        /// Writes the same JSON layout as the private SerializeAsJson, with the same single-value
        /// check, key numbering, decimal handling, flushing and writer disposal.
        /// </summary>
        void SerializeAsCsv(IRowsProvider2 rowsProvider2, JsonWriter writer, bool singleValue = false)
        {
            try
            {
                writer.Formatting = global::Newtonsoft.Json.Formatting.Indented;

                writer.WriteStartObject();

                writer.WritePropertyName("odata.metadata");
                writer.WriteValue(Model.DotWFVSlash1ToDotSvc(_metaDataUrl));

                if (!singleValue)
                {
                    writer.WritePropertyName("value");
                    writer.WriteStartArray();
                }

                int counter = 0;
                foreach (var row in rowsProvider2.AsEnumerable())
                {
                    if (counter > 0 && singleValue)
                    {
                        throw new SerializationException(SerializationExceptionEnum.SingleValueExpected);
                    }

                    counter++;

                    if (!singleValue)
                    {
                        writer.WriteStartObject();
                    }

                    if (KeyFieldInfo.FakeKeyEnabled)
                    {
                        writer.WritePropertyName(KeyFieldInfo.FakeKey.Name);
                        writer.WriteValue(counter + KeyOffset);
                    }

                    for (int i = 0; i < _fields.Length; i++)
                    {
                        var v = row[i];

                        var fi = _fields[i];

                        writer.WritePropertyName(fi.EncodedName);

                        if (v != null)
                        {
                            if (v is decimal)
                            {
                                writer.WriteValue(((decimal)v).ToString(CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                writer.WriteValue(v);
                            }
                        }
                        else
                        {
                            writer.WriteNull();
                        }
                    }

                    if (!singleValue)
                    {
                        writer.WriteEndObject();
                    }

                    if (counter % 10000 == 0)
                    {
                        writer.Flush();
                    }
                }

                if (!singleValue)
                {
                    writer.WriteEndArray();
                }

                writer.WriteEndObject();

            }
            finally
            {
                writer.Flush();
                ((IDisposable)writer).Dispose();
            }
        }

        /// <summary>
        /// Calls the private SerializeAsJson with singleValue false, so the stream receives the
        /// odata.metadata and value-array JSON layout; the stream is closed afterwards.
        /// </summary>
        public void SerializeAsCsv(IRowsProvider2 rowsProvider2, Stream stream)
        {
            using (var sw = new StreamWriter(stream))
            using (var writer = new JsonTextWriter(sw))
            {
                SerializeAsJson(rowsProvider2, writer, singleValue: false);
            }
        }

        /// <summary>
        /// Strict form: {ts 'yyyy-MM-dd HH:mm:ss[.fraction]'}, {d 'yyyy-MM-dd'} or {t 'HH:mm:ss'},
        /// with exact digit counts. Groups 1 to 8 belong to ts (letter, six parts, fraction), 9 to
        /// 12 to d, and 13 to 16 to t; the parser relies on this numbering.
        /// </summary>
        static Regex strictDdiStandardDateTimeRegEx = new Regex("^[{](?:([t][s])[ ][']([\\d]{4})[-]([\\d]{2})[-]([\\d]{2})[ ]([\\d]{2})[:]([\\d]{2})[:]([\\d]{2})[\\.]?(.+)?['])|(?:([d])[ ][']([\\d]{4})[-]([\\d]{2})[-]([\\d]{2})['])|(?:([t])[ ][']([\\d]{2})[:]([\\d]{2})[:]([\\d]{2})['])[}]", RegexOptions.Compiled);
        /// <summary>
        /// The strict pattern as text, identical to the one compiled above.
        /// </summary>
        const string strictDdiStandardDateTimePattern = "^[{](?:([t][s])[ ][']([\\d]{4})[-]([\\d]{2})[-]([\\d]{2})[ ]([\\d]{2})[:]([\\d]{2})[:]([\\d]{2})[\\.]?(.+)?['])|(?:([d])[ ][']([\\d]{4})[-]([\\d]{2})[-]([\\d]{2})['])|(?:([t])[ ][']([\\d]{2})[:]([\\d]{2})[:]([\\d]{2})['])[}]";

        /// <summary>
        /// Permissive form: any text between the letter and the quote, 1 to 4 digit years, 1 or 2
        /// digit parts and any non-digit separators. It keeps the same group numbering as the
        /// strict regex, so one parser serves both.
        /// </summary>
        static Regex permissiveDdiStandardDateTimeRegEx = new Regex("^[{](?:([t][s])[ ][^']*[']([\\d]{1,4})[^\\d]*([\\d]{1,2})[^\\d]*([\\d]{1,2})[^\\d]*([\\d]{1,2})[^\\d]*([\\d]{1,2})[^\\d]*([\\d]{2})[^\\d]*?.?(.+)?['])|(?:([d])[ ][^']*[']([\\d]{1,4})[^\\d]*([\\d]{1,2})[^\\d]*([\\d]{1,2})['])|(?:([t])[ ][^']*[']([\\d]{1,2})[^\\d]*([\\d]{1,2})[^\\d]*([\\d]{1,2})['])[}]", RegexOptions.Compiled);
        const string permissiveDdiStandardDateTimePattern = "^[{](?:([t][s])[ ][^']*[']([\\d]{1,4})[^\\d]*([\\d]{1,2})[^\\d]*([\\d]{1,2})[^\\d]*([\\d]{1,2})[^\\d]*([\\d]{1,2})[^\\d]*([\\d]{2})[^\\d]*?.?(.+)?['])|(?:([d])[ ][^']*[']([\\d]{1,4})[^\\d]*([\\d]{1,2})[^\\d]*([\\d]{1,2})['])|(?:([t])[ ][^']*[']([\\d]{1,2})[^\\d]*([\\d]{1,2})[^\\d]*([\\d]{1,2})['])[}]";

        /// <summary>
        /// Converts a string in ddi-standard format ({ts '...'}, {d '...'} or {t '...'}) to a DateTime,
        /// using the strict regex.
        /// </summary>
        /// <param name="s">string in ddi-standard format to be converted to DateTime</param>
        /// <returns>DateTime of <paramref name="s"/></returns>
        internal static DateTime DdiStandardFormatToDateTime(string s)
        {
            return DdiStandardFormatToDateTime(s, true); // by default use the strict regex
        }


        /// <summary>
        /// Returns the chosen Regex to convert valid Ddi-Standard-DateTime to .net DateTime.
        /// </summary>
        /// <param name="strict">Strict = validate the range in the Ddi-Standard-Datetime</param>
        /// <returns></returns>
        internal static Regex GetRegExForDdiStandardDateTimeToDateTime(bool strict= true)
        {
            if (strict)
                return strictDdiStandardDateTimeRegEx;
            else
                return permissiveDdiStandardDateTimeRegEx;
        }

        internal static DateTime DdiStandardFormatToDateTime(string s, bool strict)
        {
            Regex regex = GetRegExForDdiStandardDateTimeToDateTime(strict);
            return DdiStandardFormatToDateTime(s, regex);
        }


        /// <summary>
        /// Finds the first group that captured something, reads its letter, and builds the DateTime
        /// from the groups right after it. When there is no match, nothing is captured and
        /// ArgumentException is thrown. Neither pattern checks ranges: a month of 13 passes the
        /// regex, and the DateTime constructor then throws ArgumentOutOfRangeException.
        /// </summary>
        internal static DateTime DdiStandardFormatToDateTime(string s,  Regex regex)
        {
            var match = regex.Match(s);
            var groupsCount = match.Groups.Count;

            for (int i = 1; i < match.Groups.Count; i++)
            {
                var group = match.Groups[i];

                if (group.Captures.Count > 0)
                {
                    Debug.Assert(group.Captures.Count == 1);
                    var c0 = group.Captures[0];
                    var v = c0.Value;

                    // Group values other than ts, d or t are numbers, so the loop moves on until
                    // it reaches a letter group.
                    switch (v)
                    {
                        case "ts": // timestamp

                            int microsec = 0;

                            // The optional fraction is group i+7, and only its first three
                            // characters are used: "123456" becomes 123 ms, and "5" is padded to
                            // 500 ms. Non-digit text there makes int.Parse throw FormatException.
                            if (match.Groups.Count - 1 >= i + 7 && match.Groups[i + 7].Captures.Count > 0)
                            {
                                var c = match.Groups[i + 7].Captures;

                                if (c.Count > 0)
                                {
                                    var mStr = c[0].Value;
                                    if (mStr.Length > 3)
                                        mStr = mStr.Substring(0, 3);
                                    mStr = mStr.PadRight(3, '0');

                                    microsec = int.Parse(mStr);
                                }
                            }

                            // For a ts match i is 1, so groups 2 to 7 hold year through seconds,
                            // and the last argument is milliseconds.
                            return new DateTime(
                                int.Parse(match.Groups[i + 1].Captures[0].Value), // y
                                int.Parse(match.Groups[i + 2].Captures[0].Value), // m
                                int.Parse(match.Groups[i + 3].Captures[0].Value), // d
                                int.Parse(match.Groups[i + 4].Captures[0].Value), // hour
                                int.Parse(match.Groups[i + 5].Captures[0].Value), // minute
                                int.Parse(match.Groups[i + 6].Captures[0].Value), // sec
                                microsec);                                        // millisec
                               
                        case "d": // date
                            // For a d match i is 9; groups 10 to 12 give year, month and day, with
                            // the time at midnight.
                            return new DateTime(
                                int.Parse(match.Groups[i + 1].Captures[0].Value), // y
                                int.Parse(match.Groups[i + 2].Captures[0].Value), // m
                                int.Parse(match.Groups[i + 3].Captures[0].Value));// d

                        case "t": // time
                            // For a t match i is 13; {t '10:20:30'} becomes 10:20:30 on 1 January
                            // of year 1.
                            return new DateTime(1, 1, 1,                          // 1st jan 1
                                int.Parse(match.Groups[i + 1].Captures[0].Value), //h
                                int.Parse(match.Groups[i + 2].Captures[0].Value), //m
                                int.Parse(match.Groups[i + 3].Captures[0].Value));//s
                    }
                }
            }


            // Reached when the regex did not match; the input text is included in the message.
            throw new ArgumentException("Date/Time not recognized [" + s + "]");
        }
    }
}
