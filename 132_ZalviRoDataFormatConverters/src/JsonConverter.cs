/*
 * Produces JSON text from JSON, typed XML or ResX input. JSON passes through unchanged. XML is
 * loaded into an XDocument and its root is walked recursively by ToJToken, which depends on each
 * element carrying a type attribute, the shape XmlConverter emits. ResX entries become a flat
 * object of string values. Each public entry point checks CanConvertFrom before branching, then
 * returns compact JSON or writes it to the stream, while JsonXmlUtils supplies the array item name
 * and name escaping shared with XmlConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Resources;
using System.Xml.Linq;
using Newtonsoft.Json.Converters;
using System.Collections;
using System.Text.RegularExpressions;

namespace ZalviRo.DataFormat.Converters
{
    public class JsonConverter : IDataFormatConverter
    {
        /// <summary>
        /// All three enum values are accepted, so only an integer cast to DataFormatType outside
        /// them returns false and makes the public methods throw NotSupportedException.
        /// </summary>
        public bool CanConvertFrom(DataFormatType type)
        {
            switch (type)
            {
                case DataFormatType.Json:
                case DataFormatType.Xml:
                case DataFormatType.Resx:
                    return true;
            }
            return false;
        }

        public string Convert(string data, DataFormatType type)
        {
            if (!CanConvertFrom(type))
                throw NotSupported(type);

            switch (type)
            {
                case DataFormatType.Json:
                    // JSON input is returned exactly as given, with no parsing or validation.
                    return data;
                case DataFormatType.Xml:
                    return Convert(XDocument.Parse(data));
                case DataFormatType.Resx:
                    // The StringReader feeds the ResX reader, and both are disposed only after the
                    // private Convert has enumerated every entry.
                    using (var stringReader = new StringReader(data))
                    using (var rsxr = new ResXResourceReader(stringReader))
                        return Convert(rsxr);
                default:
                    throw NotSupported(type);
            }
        }

        public string Convert(TextReader textReader, DataFormatType type)
        {
            if (!CanConvertFrom(type))
                throw NotSupported(type);

            switch (type)
            {
                case DataFormatType.Json:
                    // Consumes the caller's reader to its end.
                    return textReader.ReadToEnd();
                case DataFormatType.Xml:
                    return Convert(XDocument.Load(textReader));
                case DataFormatType.Resx:
                    using (var rsxr = new ResXResourceReader(textReader))
                        return Convert(rsxr);
                default:
                    throw NotSupported(type);
            }
        }

        /// <summary>
        /// Every branch disposes a StreamWriter or XmlWriter chain built on output; disposing the
        /// StreamWriter closes output too, so the stream can't be written to after this call.
        /// </summary>
        public void WriteTo(Stream output, string data, DataFormatType type)
        {
            if (!CanConvertFrom(type))
                throw NotSupported(type);

            switch (type)
            {
                case DataFormatType.Json:
                    using (var stringWriter = new StreamWriter(output))
                        stringWriter.Write(data);
                    return;
                case DataFormatType.Xml:
                    WriteTo(output, XDocument.Parse(data));
                    return;
                case DataFormatType.Resx:
                    using (var stringReader = new StringReader(data))
                    using (var rsxr = new System.Resources.ResXResourceReader(stringReader))
                        WriteTo(output, rsxr);
                    return;
                default:
                    throw NotSupported(type);
            }
        }

        public void WriteTo(Stream output, TextReader textReader, DataFormatType type)
        {
            if (!CanConvertFrom(type))
                throw NotSupported(type);

            switch (type)
            {
                case DataFormatType.Json:
                    using (var stringWriter = new StreamWriter(output))
                        stringWriter.Write(textReader.ReadToEnd());
                    return;
                case DataFormatType.Xml:
                    WriteTo(output, XDocument.Load(textReader));
                    return;
                case DataFormatType.Resx:
                    using (var rsxr = new System.Resources.ResXResourceReader(textReader))
                        WriteTo(output, rsxr);
                    return;
                default:
                    throw NotSupported(type);
            }
        }

        private string Convert(XDocument xDoc)
        {
            // The root must have type Object: a root typed Array or Integer yields a JArray or
            // JValue, and the cast throws InvalidCastException.
            return ((JObject)ToJToken(xDoc.Root)).ToString(Formatting.None);
        }

        private string Convert(ResXResourceReader rsxr)
        {
            return ((JObject)ToJToken(rsxr)).ToString(Formatting.None);
        }

        /// <summary>
        /// Same mapping as the string Convert, but streamed through a JsonTextWriter, whose default
        /// formatting is also unindented.
        /// </summary>
        private void WriteTo(Stream output, XDocument xDoc)
        {
            var jObj = (JObject)ToJToken(xDoc.Root);
            using (var stringWriter = new StreamWriter(output))
            using (JsonWriter jsonWriter = new JsonTextWriter(stringWriter))
                jObj.WriteTo(jsonWriter);
        }

        private void WriteTo(Stream output, ResXResourceReader rsxr)
        {
            var jObj = (JObject)ToJToken(rsxr);
            using (var stringWriter = new StreamWriter(output))
            using (JsonWriter jsonWriter = new JsonTextWriter(stringWriter))
                jObj.WriteTo(jsonWriter);
        }

        /// <summary>
        /// Rebuilds one JSON token from an element whose type attribute names a JTokenType,
        /// recursing into children for arrays, objects and constructors.
        /// </summary>
        private JToken ToJToken(XElement xElt)
        {
            var typeAttr = xElt.Attribute("type");
            if (typeAttr != null)
            {
                // Parsing ignores case, so "Object" and "object" both match; a name that isn't a
                // JTokenType member makes Enum.Parse throw ArgumentException.
                var elmType = (JTokenType)Enum.Parse(typeof(JTokenType), typeAttr.Value, true);
                switch (elmType)
                {
                    case JTokenType.Integer:
                    case JTokenType.Float:
                    case JTokenType.Boolean:
                        // The element text is parsed as a JSON literal, e.g. "42" becomes Integer
                        // 42, "3.5" Float 3.5 and "true" Boolean true; these are the forms
                        // XmlConverter writes.
                        return JToken.Parse(xElt.Value);
                    case JTokenType.Date:
                        // Wrapping the text in quotes makes it a JSON string literal that the
                        // parser can read back as a date token.
                        return JToken.Parse("\"" + xElt.Value + "\"");
                    case JTokenType.String:
                        return new JValue(xElt.Value);
                    case JTokenType.Undefined:
                        return JsonXmlUtils.Undefined;
                    case JTokenType.Null:
                        return new JValue((object)null);
                    case JTokenType.Array:
                        var jArr = new JArray();
                        // Only children named item become array members; children with any other
                        // name are skipped.
                        foreach (var xElt_ in xElt.Elements(JsonXmlUtils.ArrayElementName))
                            jArr.Add(ToJToken(xElt_));
                        return jArr;
                    case JTokenType.Object:
                        var jObj = new JObject();
                        // Every child becomes a property, its name unescaped, e.g. element _1a
                        // gives key "1a"; two children that unescape to the same key make
                        // JObject.Add throw.
                        foreach (var xElt_ in xElt.Elements())
                            jObj.Add(JsonXmlUtils.Unescape(xElt_.Name.ToString()), ToJToken(xElt_));
                        return jObj;
                    case JTokenType.Constructor:
                        // A constructor element must carry a name attribute, otherwise Value is
                        // read on null; its children become arguments whatever they are named.
                        var jCtor = new JConstructor(xElt.Attribute("name").Value);
                        foreach (var xElt_ in xElt.Elements())
                            jCtor.Add(ToJToken(xElt_));
                        return jCtor;
                    case JTokenType.None:
                    case JTokenType.Property:
                    case JTokenType.Comment:
                    case JTokenType.Raw:
                    case JTokenType.Bytes:
                    case JTokenType.Guid:
                    case JTokenType.Uri:
                    case JTokenType.TimeSpan:
                        // These token kinds have no XML form here and are rejected.
                        throw UnsupportedDataType(elmType);
                }
            }
            // Reached when the element has no type attribute, or when the parsed value matches no
            // case above.
            throw new Exception("XML Deserialiazation Error: Can't find type");
        }

        private JToken ToJToken(ResXResourceReader rsxr)
        {
            var jObj = new JObject();
            foreach (DictionaryEntry entry in rsxr)
                jObj.Add(entry.Key.ToString(), new JValue(entry.Value.ToString()));
            return jObj;
        }

        private Exception NotSupported(DataFormatType type)
        {
            return new NotSupportedException(string.Format("Data Format Json to {0} convertion not supported.", type));
        }

        private Exception UnsupportedDataType(JTokenType type)
        {
            return new Exception(string.Format("Data Format Json to Xml convertion unsupported data type {0}.", type));
        }
    }

    /// <summary>
    /// Naming rules both converters share, so XML written by XmlConverter reads back through
    /// JsonConverter with the same keys and arrays.
    /// </summary>
    internal class JsonXmlUtils
    {
        /// <summary>
        /// Parsed once; Json.NET accepts the bare undefined literal, giving a token of type
        /// Undefined that the Undefined property hands out.
        /// </summary>
        static JObject _values = JObject.Parse("{\"undef\":undefined}");
        /// <summary>
        /// Matches names whose first character is a digit or an underscore.
        /// </summary>
        static Regex _startWithNumber = new Regex(@"^[\d_]");

        public static string ArrayElementName
        {
            // XmlConverter names every array member item, and JsonConverter reads back only
            // children with this name inside arrays.
            get { return "item"; }
        }

        public static JToken Undefined
        {
            get { return _values["undef"]; }
        }

        public static string Escape(string name)
        {
            // A leading digit is not allowed in an XML name, so "1a" becomes "_1a"; names already
            // starting with an underscore get another, "_id" becoming "__id", so that Unescape can
            // restore them.
            if (_startWithNumber.IsMatch(name))
                return "_" + name;
            return name;
        }

        public static string Unescape(string name)
        {
            // Strips exactly one leading underscore: "__id" gives "_id" and "_1a" gives "1a".
            if (name.StartsWith("_"))
                return name.Substring(1);
            return name;
        }
    }
}
