/*
 * Produces XML from XML or JSON input, and ResX is refused by CanConvertFrom. XML passes through
 * unchanged, while JSON must have an object at its root and is turned recursively into elements
 * under a root named document. Every element gets a type attribute with its JTokenType name, array
 * members are named item and constructor arguments arg, the shape JsonConverter reads back.
 * Convert returns indented text, and WriteTo streams the same tree as UTF-8 through an XmlWriter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace ZalviRo.DataFormat.Converters {
    public class XmlConverter : IDataFormatConverter {

        public bool CanConvertFrom(DataFormatType type) {
            switch (type) {
                case DataFormatType.Xml:
                case DataFormatType.Json:
                    return true;
            }
            return false;
        }
        public string Convert(string data, DataFormatType type) {
            if (!CanConvertFrom(type))
                throw NotSupported(type);

            switch (type) {
                case DataFormatType.Xml:
                    return data;
                case DataFormatType.Json:
                    // JObject.Parse throws if the JSON root is an array or a bare value, so only
                    // objects are converted.
                    return Convert(JObject.Parse(data));
                default:
                    throw NotSupported(type);
            }
        }
        public string Convert(TextReader textReader, DataFormatType type) {
            if (!CanConvertFrom(type))
                throw NotSupported(type);

            switch (type) {
                case DataFormatType.Xml:
                    return textReader.ReadToEnd();
                case DataFormatType.Json:
                    // Disposing the JsonTextReader also closes the caller's textReader, since
                    // Json.NET's CloseInput defaults to true.
                    using (JsonReader jsonReader = new JsonTextReader(textReader))
                        return Convert(JObject.Load(jsonReader));
                default:
                    throw NotSupported(type);
            }
        }
        public void WriteTo(Stream output, string data, DataFormatType type) {
            if (!CanConvertFrom(type))
                throw NotSupported(type);

            switch (type) {
                case DataFormatType.Xml:
                    // Disposing this StreamWriter closes output, whereas the JSON branch leaves
                    // output open because XmlWriterSettings.CloseOutput defaults to false.
                    using (var stringWriter = new StreamWriter(output))
                        stringWriter.Write(data);
                    return;
                case DataFormatType.Json:
                    WriteTo(output, JObject.Parse(data));
                    return;
                default:
                    throw NotSupported(type);
            }
        }
        public void WriteTo(Stream output, TextReader textReader, DataFormatType type) {
            if (!CanConvertFrom(type))
                throw NotSupported(type);

            switch (type) {
                case DataFormatType.Xml:
                    using (var stringWriter = new StreamWriter(output))
                        stringWriter.Write(textReader.ReadToEnd());
                    return;
                case DataFormatType.Json:
                    using (JsonReader jsonReader = new JsonTextReader(textReader))
                        WriteTo(output, JObject.Load(jsonReader));
                    return;
                default:
                    throw NotSupported(type);
            }
        }

        private string Convert(JObject jObj) {
            // For {"a":[1,"x"]} this yields a document element of type Object holding a, of type
            // Array, with two item elements typed Integer and String.
            return ToXElement("document", jObj).ToString();
        }

        private void WriteTo(Stream output, JObject jObj) {
            var xDoc = ToXElement("document", jObj);
            var settings = new XmlWriterSettings();
            settings.Encoding = System.Text.Encoding.UTF8;
            settings.Indent = true;
            using (var writer = XmlWriter.Create(output, settings))
                xDoc.WriteTo(writer);
        }

        /// <summary>
        /// Properties are unpacked by the object overload, so only values, arrays, objects and
        /// constructors arrive here; any other token kind throws.
        /// </summary>
        private XElement ToXElement(string name, JToken jTok) {
            if (jTok is JValue)
                return ToXElement(name, (JValue)jTok);
            if (jTok is JArray)
                return ToXElement(name, (JArray)jTok);
            if (jTok is JObject)
                return ToXElement(name, (JObject)jTok);
            if (jTok is JConstructor)
                return ToXElement(name, (JConstructor)jTok);
            throw UnsupportedToken(jTok.GetType());
        }

        private XElement ToXElement(string name, JObject jObj) {
            var xElt = new XElement(name);
            xElt.Add(new XAttribute("type", jObj.Type));
            foreach (var property in jObj.Properties())
                xElt.Add(ToXElement(JsonXmlUtils.Escape(property.Name), jObj[property.Name]));
            return xElt;
        }

        private XElement ToXElement(string name, JArray jArr) {
            var xElt = new XElement(name);
            xElt.Add(new XAttribute("type", jArr.Type));
            foreach (var val in jArr.Children())
                xElt.Add(ToXElement(JsonXmlUtils.ArrayElementName, val));
            return xElt;
        }

        private XElement ToXElement(string name, JValue jVal) {
            // The raw value becomes element content, so Null and Undefined values give an empty
            // element and booleans are written as "true" or "false".
            var xElt = new XElement(name, jVal.Value);
            xElt.Add(new XAttribute("type", jVal.Type));
            return xElt;
        }

        private XElement ToXElement(string name, JConstructor jCtor) {
            var xElt = new XElement(name);
            xElt.Add(new XAttribute("type", jCtor.Type));
            // JsonConverter reads this attribute to name the rebuilt constructor, and takes its
            // arguments from the arg children in order.
            xElt.Add(new XAttribute("name", jCtor.Name));
            foreach (var val in jCtor.Children())
                xElt.Add(ToXElement("arg", val));
            return xElt;
        }

        private Exception NotSupported(DataFormatType type) {
            return new NotSupportedException(string.Format("Data Format Xml to {0} convertion not supported.", type));
        }

        private Exception UnsupportedToken(Type type)
        {
            return new Exception(string.Format("Data Format Xml to Json convertion unsupported token {0}", type));
        }
    }
}
