/*
 * Converts rows from a row provider into a DataTable, an OData JSON payload or an Atom feed, using
 * the field list given at construction to name and place each value by index. The JSON and Atom
 * writers walk the rows once. When KeyFieldInfo.FakeKeyEnabled is set, they first write a
 * generated key numbered from the row position plus KeyOffset. They flush every 10000 rows. Date
 * cells for the DataTable are parsed from a brace-wrapped ts, d or t literal by one of two cached
 * regexes, one strict and one permissive. The IRowsProvider overloads wrap the provider in
 * RowsProvider2WithIRowsProvider and reuse the IRowsProvider2 code paths.
 */
using System;
using System.Data;
using Microsoft.Data.Edm;
using Microsoft.Data.Edm.Library;
using Microsoft.Data.OData;
using Microsoft.Data.OData.Atom;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using ZalviRo.MS.OData.Metadata;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace ZalviRo.MS.OData.Data.Serialization
{
    public class RowsProviderConverter
    {

        /// <summary>
        /// Accepts the forms {ts 'yyyy-MM-dd HH:mm:ss.fraction'}, {d 'yyyy-MM-dd'} and {t
        /// 'HH:mm:ss'}. The ts branch holds groups 1 to 8 (tag, six parts, optional fraction), the
        /// d branch groups 9 to 12 and the t branch groups 13 to 16. The parser reads each part by
        /// its offset from the tag group.
        /// </summary>
        const string strictDdiStandardDateTimePattern = @"^[{](?:([t][s])[ ][']([\d]{4})[-]([\d]{2})[-]([\d]{2})[ ]([\d]{2})[:]([\d]{2})[:]([\d]{2})[\.]?(.+)?['])|(?:([d])[ ][']([\d]{4})[-]([\d]{2})[-]([\d]{2})['])|(?:([t])[ ][']([\d]{2})[:]([\d]{2})[:]([\d]{2})['])[}]";
        /// <summary>
        /// Uses the same group layout as the strict pattern, but allows any text between the tag
        /// and the quote, any non-digit separators, and one- or two-digit parts, so a d literal
        /// written as 'yyyy/M/d' also matches.
        /// </summary>
        const string permissiveDdiStandardDateTimePattern = @"^[{](?:([t][s])[ ][^']*[']([\d]{1,4})[^\d]*([\d]{1,2})[^\d]*([\d]{1,2})[^\d]*([\d]{1,2})[^\d]*([\d]{1,2})[^\d]*([\d]{2})[^\d]*?.?(.+)?['])|(?:([d])[ ][^']*[']([\d]{1,4})[^\d]*([\d]{1,2})[^\d]*([\d]{1,2})['])|(?:([t])[ ][^']*[']([\d]{1,2})[^\d]*([\d]{1,2})[^\d]*([\d]{1,2})['])[}]";

        /// <summary>
        /// Written as the odata.metadata value after passing through DotWFVSlash1ToDotSvc; it is
        /// null when the fields-only constructor was used.
        /// </summary>
        private string _metaDataUrl;
        /// <summary>
        /// Values are read from each row array by position, so this order must match the column
        /// order of the rows supplied by the provider.
        /// </summary>
        private IFieldInfo[] _fields;

        /// <summary>
        /// Added to the 1-based row position to form the generated key, so with KeyOffset 100 the
        /// third row gets key 103.
        /// </summary>
        public int KeyOffset { get; set; }
        
        public RowsProviderConverter(string metaData, IList<IFieldInfo> fields)
        {
            _metaDataUrl = metaData;
            _fields = fields.ToArray();
        }

        public RowsProviderConverter(IList<IFieldInfo> fields)
        {
            _metaDataUrl = null;
            _fields = fields.ToArray();
        }

        /// <summary>
        /// Uses the strict pattern, so any text that does not match raises ArgumentException.
        /// </summary>
        private object ToDateTime(string s)
        {
            return DdiStandardFormatToDateTime(s);
        }

        private object ToSame(string s)
        {
            return s;
        }

        /// <summary>
        /// Builds a table with one typed column per field; date cells are parsed from the DDI format,
        /// other cells get the raw string or DBNull, and converting a string into a double, int or
        /// short column is left to the DataTable.
        /// </summary>
        public DataTable ToDataTable(IRowsProvider rowsProvider)
        {
            DataTable dt = new DataTable();
            foreach (var field in _fields)
            {
                Type type = typeof(string);
                switch (field.DdiType)
                {
                    case DDIXLib.DDI_DataTypes.TYP_DATE:
                        {
                            type = typeof(DateTime);
                            break;
                        }

                    case DDIXLib.DDI_DataTypes.TYP_FLOAT:
                    case DDIXLib.DDI_DataTypes.TYP_PACK:
                    case DDIXLib.DDI_DataTypes.TYP_NUMERIC:
                        {
                            type = typeof(double);
                            break;
                        }

                    case DDIXLib.DDI_DataTypes.TYP_INTEGER:
                        {
                            type = typeof(int);
                            break;
                        }

                    case DDIXLib.DDI_DataTypes.TYP_SMALLINT:
                        {
                            type = typeof(short);
                            break;
                        }

                    case DDIXLib.DDI_DataTypes.TYP_TIMESTAMP:
                        {
                            type = typeof(DateTime);
                            break;
                        }

                    // Time-only fields keep the string type, so ToDataTable never runs them
                    // through the date parser.
                    case DDIXLib.DDI_DataTypes.TYP_TIME:
                        {
                            break;
                        }
                    default:
                        {
                            type = typeof(string);
                            break;
                        }                        
                }
                // Columns are added in field order, so column i pairs with rowValues[i] below; a
                // repeated field name makes Add throw.
                dt.Columns.Add(field.Name, type);
            }

            // Each row array needs at least one entry per field; any extra entries are ignored.
            foreach (string[] rowValues in rowsProvider.AsEnumerable())
            {
                DataRow dr = dt.NewRow();                
                for (int i = 0; i < _fields.Length; i++)
                {                    
                    var currentValueAsString = rowValues[i];
                    // DBNull lets typed columns such as int or double hold a missing value.
                    if (currentValueAsString == null)
                        dr[i] = DBNull.Value;
                    else
                    {
                        // TYP_DATE and TYP_TIMESTAMP columns go through the strict parser, so a
                        // cell like "{d 'yyyy-MM-dd'}" becomes a DateTime, and any other text
                        // fails the whole call with ArgumentException.
                        dr[i] = dt.Columns[i].DataType == typeof(DateTime) ? ToDateTime(currentValueAsString) : currentValueAsString;
                    }
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// Writes one object holding odata.metadata. It then adds either a value array of row
        /// objects or, when singleValue is set, the first row's properties inline in that same
        /// object; a second row then throws SerializationException.
        /// </summary>
        private void SerializeAsJson(IRowsProvider2 rowsProvider2, JsonWriter writer, bool singleValue = false)
        {
            try
            {
                bool indentJson = true;
                
                if (indentJson)
                {
                    writer.Formatting = Formatting.Indented;
                }
                
                writer.WriteStartObject();
                writer.WritePropertyName("odata.metadata");
                writer.WriteValue(Metadata.Model.DotWFVSlash1ToDotSvc(_metaDataUrl));
                if (!singleValue)
                {
                    writer.WritePropertyName("value");
                    writer.WriteStartArray();
                }

                // Counts rows started so far, so it is already 1 when the first row's key is
                // written.
                int rowIndex = 0;
                var enumerable = rowsProvider2.AsEnumerable();
                foreach (object[] rowValues in enumerable)
                {
                    if (rowIndex > 0)
                    {
                        if (singleValue)
                        {
                            throw new SerializationException(SerializationExceptionEnum.SingleValueExpected);
                        }
                    }
                    rowIndex++;
                    if (!singleValue)
                    {
                        writer.WriteStartObject();
                    }

                    // The generated key comes before the field properties and uses the same
                    // numbering as the Atom output.
                    if (KeyFieldInfo.FakeKeyEnabled)
                    {
                        writer.WritePropertyName(KeyFieldInfo.FakeKey.Name);
                        writer.WriteValue(rowIndex + KeyOffset);
                    }
                    for (int i = 0; i < _fields.Length; i++)
                    {
                        var obj = rowValues[i];                        
                        var fi = _fields[i];
                        // Properties are named by EncodedName, not Name.
                        writer.WritePropertyName(fi.EncodedName);                        
                        if (obj != null)
                        {
                            // Decimals are written as invariant-culture strings, so 1.5m comes out
                            // as the JSON string "1.5" instead of a number.
                            if (obj is decimal)
                                writer.WriteValue(((decimal)obj).ToString(CultureInfo.InvariantCulture));
                            else
                            writer.WriteValue(obj);                            
                        }
                        else
                            writer.WriteNull();
                    }
                    if (!singleValue)
                    {
                        writer.WriteEndObject();
                    }
                    // Periodic flushing pushes output to the underlying writer during long results
                    // instead of only at the end.
                    if (rowIndex % 10000 == 0)
                        writer.Flush();
                }
                if (!singleValue)
                {
                    writer.WriteEndArray();
                }

                writer.WriteEndObject();
            }
            finally
            {
                // Disposing closes the output too, because Json.NET closes its output by default.
                // That includes the StreamWriter or StringWriter underneath and, for the stream
                // overloads, the caller's stream, even when writing failed.
                writer.Flush();
                ((IDisposable)writer).Dispose();
            }
        }

        /// <summary>
        /// Adapts string rows to the object-row interface; this path always writes a value array.
        /// </summary>
        private void SerializeAsJson(IRowsProvider rowsProvider, JsonWriter writer)
        {
            IRowsProvider2 rows2 = new RowsProvider2WithIRowsProvider(rowsProvider);
            SerializeAsJson(rows2, writer);
        }

        /// <summary>
        /// StreamWriter is created with its default UTF-8 encoding.
        /// </summary>
        public void SerializeAsJson(IRowsProvider rowsProvider, System.IO.Stream stream)
        {
            using (var streamWriter = new StreamWriter(stream))
            using (JsonWriter writer = new JsonTextWriter(streamWriter))
                SerializeAsJson(rowsProvider, writer);
        }

        /// <summary>
        /// Only this overload exposes singleValue to callers.
        /// </summary>
        public void SerializeAsJson(IRowsProvider2 rowsProvider2, System.IO.Stream stream,
            bool singleValue = false)
        {
            using (var streamWriter = new StreamWriter(stream))
            using (JsonWriter writer = new JsonTextWriter(streamWriter))
                SerializeAsJson(rowsProvider2, writer, singleValue);
        }

        /// <summary>
        /// The JSON is appended after whatever sb already holds.
        /// </summary>
        public void SerializeAsJson(IRowsProvider rowsProvider, System.Text.StringBuilder sb)
        {
            StringWriter sw = new StringWriter(sb);
            using (JsonWriter writer = new JsonTextWriter(sw))
                SerializeAsJson(rowsProvider, writer);
        }

        public void SerializeAsJson(IRowsProvider rowsProvider, StreamWriter sw)
        {
            using (JsonWriter writer = new JsonTextWriter(sw))
                SerializeAsJson(rowsProvider, writer);
        }

        /// <summary>
        /// The text is read from the StringBuilder after the writer and its StringWriter are
        /// disposed, which leaves the builder readable.
        /// </summary>
        public string ToJsonString(IRowsProvider rowsProvider)
        {
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            using (JsonWriter writer = new JsonTextWriter(sw))
                SerializeAsJson(rowsProvider, writer);
            return sb.ToString();
        }

        private object ToDoubleFunc(IFieldInfo fi, object obj)
        {
            try
            {
                if (obj == null)
                    return null;
                return Convert.ToDouble(obj);
            }
            catch (Exception e)
            {
                string msg = "Error while formatting field ["+fi.Name+"], " +
                    "value ["+(obj==null ? "<null>":obj.ToString())+"], " +
                    "type [" + fi.DdiType.ToString() + "(" + fi.Length.ToString() + ","+fi.Scale.ToString()+")].";
                throw new Exception(msg, e);
            }
        }

        private object ToSameFunc(IFieldInfo fi, object obj)
        {
            return obj;
        }
        
        /// <summary>
        /// Writes an Atom feed for the first entity set found in the model, one entry per row. Each
        /// cell value first passes through a converter chosen from the entity type's declared
        /// properties.
        /// </summary>
        public void SerializeAsAtom(IRowsProvider2 rowsProvider2, string serviceRootUri,
            EdmModel edmModel, EdmEntityType edmEntityType, System.IO.Stream stream)
        {

            var properties = edmEntityType.DeclaredProperties.ToArray();

            // Converters are packed from index 0 by d, one per primitive structural property;
            // slots at d and beyond stay null.
            var func = new Func<IFieldInfo, object, object>[properties.Length];
            int d = 0;
            for (int i = 0; i < properties.Length; i++)
            {
                var property = properties[i];
                if (property is IEdmStructuralProperty)
                {
                    // The type is taken from the property at index i, while the converter is
                    // stored at index d, counting only primitive properties.
                    var propertyType = properties[i].Type;
                    var propertyPromitiveType = propertyType as IEdmPrimitiveTypeReference;
                    if (propertyPromitiveType != null)
                    {
                        if (propertyPromitiveType.IsDouble())
                        {
                            func[d] = ToDoubleFunc;
                        }
                        else
                        {
                            func[d] = ToSameFunc;
                        }
                        d++;
                    }
                }
            }

            var responseMessage = new ODataResponseMessage(stream);

            var writerSettings = new ODataMessageWriterSettings();
            // With DisableMessageStreamDisposal set, disposing the message writer leaves the
            // caller's stream open. serviceRootUri must be absolute, or the Uri constructor
            // throws.
            writerSettings.EnableWcfDataServicesServerBehavior(true);
            writerSettings.Version = ODataVersion.V1;
            writerSettings.DisableMessageStreamDisposal = true;
            writerSettings.BaseUri = new Uri(serviceRootUri);

            // Gathers entity sets from every entity container in the model; First throws
            // InvalidOperationException when there are none.
            var sets = edmModel.SchemaElements
                .Where(x => x.SchemaElementKind == EdmSchemaElementKind.EntityContainer).
                SelectMany(x => (x as IEdmEntityContainer).EntitySets()).ToList();
            var entitySet = sets.First();


            using (var messageWriter = new ODataMessageWriter(responseMessage, writerSettings, edmModel))
            {
                var writer = messageWriter.CreateODataFeedWriter(entitySet, edmEntityType);

                // The feed id is serviceRootUri + "/" + type name, and its Atom title is the type
                // name.
                var feed = new ODataFeed
                {
                    Id = serviceRootUri + "/" + edmEntityType.Name
                };
                feed.SetAnnotation(new AtomFeedMetadata() { Title = edmEntityType.Name });
                writer.WriteStart(feed);
                int rowIndex = 0;
                foreach (object[] rowValues in rowsProvider2.AsEnumerable())
                {
                    var property = new List<ODataProperty>();
                    
                    rowIndex++;
                    if (KeyFieldInfo.FakeKeyEnabled)
                    {
                        property.Add(new ODataProperty()
                        {
                            Name = KeyFieldInfo.FakeKey.Name,
                            Value = rowIndex + KeyOffset
                        });
                    }
                    for (int i = 0; i < _fields.Length; i++)
                    {
                        var fi = _fields[i];
                        
                        var obj = rowValues[i];
                        // The converter is looked up by field position, so a null slot at i throws
                        // NullReferenceException.
                        obj = func[i](fi, obj);


                        property.Add(new ODataProperty() {Name = fi.EncodedName, Value = obj});
                    }
                    // The type name joins the entity type's namespace and its name passed through
                    // EntityTypeInfo.EncodeName.
                    var entry = new ODataEntry()
                    {
                        Properties = property,
                        TypeName = edmEntityType.Namespace + "." + EntityTypeInfo.EncodeName(edmEntityType.Name)
                    };
                    // Calling WriteStart and then WriteEnd writes a complete entry with no nested
                    // links.
                    writer.WriteStart(entry);
                    writer.WriteEnd();
                    if (rowIndex % 10000 == 0)
                        writer.Flush();
                }                

                // Closes the feed and flushes it before the using block disposes the message
                // writer.
                writer.WriteEnd();
                writer.Flush();

            }
        }

        public void SerializeAsAtom(IRowsProvider rowsProvider, string serviceRootUri,
            EdmModel edmModel, EdmEntityType edmEntityType, System.IO.Stream stream)
        {
            IRowsProvider2 rows2 = new RowsProvider2WithIRowsProvider(rowsProvider);
            SerializeAsAtom(rows2, serviceRootUri, edmModel, edmEntityType, stream);            
        }

        internal static DateTime DdiStandardFormatToDateTime(string s)
        {
            return DdiStandardFormatToDateTime(s, true);
        }

        /// <summary>
        /// Built once and shared across all calls; RegexOptions.Compiled trades a slower start for
        /// faster matching.
        /// </summary>
        static Regex strictDdiStandardDateTimeRegEx = new Regex(strictDdiStandardDateTimePattern,
            RegexOptions.Compiled);

        static Regex permissiveDdiStandardDateTimeRegEx = new Regex(permissiveDdiStandardDateTimePattern,
            RegexOptions.Compiled);

        internal static Regex GetRegExForDdiStandardDateTimeToDateTime(bool strict = true)
        {
            if (strict)
                return strictDdiStandardDateTimeRegEx;
            else
                return permissiveDdiStandardDateTimeRegEx;
        }

        internal static DateTime DdiStandardFormatToDateTime(string s, bool strict)
        {
            Regex r = GetRegExForDdiStandardDateTimeToDateTime(strict);
            return DdiStandardFormatToDateTime(s, r);
        }

        /// <summary>
        /// Takes the first group with a capture. That is the tag group of whichever branch matched,
        /// because each branch begins with its tag. The tag picks the layout, and the parts follow
        /// at i+1, i+2 and so on. A failed match captures nothing and falls through to the
        /// ArgumentException. Parts out of range, such as month 13, make the DateTime constructor
        /// throw.
        /// </summary>
        internal static DateTime DdiStandardFormatToDateTime(string s, Regex regex)
        {
            Match m = regex.Match(s);
            for (int i = 1; i < m.Groups.Count; i++)
            {
                var g = m.Groups[i];
                if (g.Captures.Count < 1)
                    continue;

                string bestFoundsearchKey = g.Captures[0].Value;
                switch (bestFoundsearchKey)
                {
                    case "ts":
                        {
                            int milis = 0;
                            // Reads the fraction group seven places after the tag, but only if the
                            // regex has that many groups.
                            if (m.Groups.Count - 1 >= i + 7)
                            {
                                var milisGps = m.Groups[i + 7];
                                if (milisGps.Captures.Count > 0)
                                {
                                    string milisStr = milisGps.Captures[0].Value;
                                    // Keeps only the first three digits, as milliseconds, so
                                    // ".1234567" gives 123; a shorter ".5" is padded to 500 ms.
                                    if (milisStr.Length > 3)
                                        milisStr = milisStr.Substring(0, 3);
                                    milisStr = milisStr.PadRight(3, '0');
                                    milis = int.Parse(milisStr);
                                }
                            }
                            return new DateTime(
                                int.Parse(m.Groups[i + 1].Captures[0].Value),  //Year
                                int.Parse(m.Groups[i + 2].Captures[0].Value),  //Month
                                int.Parse(m.Groups[i + 3].Captures[0].Value),  //Day
                                int.Parse(m.Groups[i + 4].Captures[0].Value),  //Hour
                                int.Parse(m.Groups[i + 5].Captures[0].Value),  //Minute
                                int.Parse(m.Groups[i + 6].Captures[0].Value),  //second
                                milis
                                );
                        }
                    case "d":
                        {
                            return new DateTime(
                                int.Parse(m.Groups[i + 1].Captures[0].Value),  //Year
                                int.Parse(m.Groups[i + 2].Captures[0].Value),  //Month
                                int.Parse(m.Groups[i + 3].Captures[0].Value)   //Day
                                );
                        }
                    // A t literal gives a value on DateTime.MinValue's date with only the hour,
                    // minute and second set.
                    case "t":
                        {
                            return new DateTime(1, 1, 1,
                            int.Parse(m.Groups[i + 1].Captures[0].Value),  //Hour
                            int.Parse(m.Groups[i + 2].Captures[0].Value),  //Minute
                            int.Parse(m.Groups[i + 3].Captures[0].Value)   //Second
                            );
                        }
                }
            }
            throw new ArgumentException("Date/Time not recognized [" + s + "]");
        }
    }
}
