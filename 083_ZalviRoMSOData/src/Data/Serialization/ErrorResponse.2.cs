/*
 * Models an OData error body and writes it as JSON through Json.NET. Json.NET's default naming
 * keeps the lowercase property names, producing
 * {"error":{"code":...,"message":{"lang":...,"value":...}}}.
 */
using ZalviRo.MS.OData.Metadata.Serialization;
using System;
using System.Diagnostics.Contracts;
using System.Xml;
using System.Xml.Serialization;

using xmlJson = Newtonsoft.Json;

namespace ZalviRo.MS.OData.Data.Serialization
{
    public class ErrorResponse
    {
        public class Error
        {
            public class Message
            {
                string _lang;
                public string lang
                {
                    get
                    {
                        // Null, empty or whitespace-only languages are reported as "en-US", so the
                        // serialized lang is never blank.
                        if (String.IsNullOrWhiteSpace(_lang))
                        {
                            return "en-US";
                        }
                        else
                        {
                            return _lang;
                        }
                    }
                    set
                    {
                        _lang = value;
                    }
                }
                public string value { get; set; }
            }

            string _code;
            public string code
            {
                get
                {
                    // A null code reads back as an empty string, so the JSON shows "" rather than
                    // null.
                    return (_code ?? string.Empty);
                }
                set
                {
                    _code = value;
                }
            }

            public Message message { get; set; }

        }
        public Error error { get; set; }

        public string ToJson()
        {
            // Output is indented by default; the overload below lets callers choose compact
            // formatting instead.
            return xmlJson.JsonConvert.SerializeObject(this, xmlJson.Formatting.Indented);
        }

        public string ToJson(xmlJson.Formatting formatting)
        {
            return xmlJson.JsonConvert.SerializeObject(this, formatting);
        }
    }
}
