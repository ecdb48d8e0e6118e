/*
 * Builds the JSON error body by serializing this object graph with Newtonsoft.Json. Property names
 * are lower case, so they appear in the JSON as error, code, message, lang and value exactly as
 * written.
 */
using Newtonsoft.Json;

namespace ZalviRo.MS.OData.Data.Serialization
{
    public class ErrorResponse
    {
        public Error error { get; set; }

        /// <summary>
        /// Output is indented by default; the overload lets callers choose compact formatting
        /// instead.
        /// </summary>
        public string ToJson()
        {
            string json = global::Newtonsoft.Json.JsonConvert.SerializeObject(this, global::Newtonsoft.Json.Formatting.Indented);
            return json;
        }
        public string ToJson(global::Newtonsoft.Json.Formatting formatting)
        {
            string json = global::Newtonsoft.Json.JsonConvert.SerializeObject(this, formatting);
            return json;
        }

        public class Error
        {
            private string _code;
            /// <summary>
            /// Reading code turns a null into an empty string and stores it, so the serialized code
            /// is never null.
            /// </summary>
            public string code
            {
                get
                {
                    if (_code == null)
                    {
                        _code = string.Empty;
                    }
                    return _code;
                }
                set
                {
                    _code = value;
                }
            }
            public Message message { get; set; }

            public class Message
            {
                private string _lang;
                /// <summary>
                /// A null, empty or whitespace lang reads as en-US, but the stored value is left as
                /// it was.
                /// </summary>
                public string lang
                {
                    get
                    {
                        if (string.IsNullOrWhiteSpace(_lang))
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
        }
    }
}
