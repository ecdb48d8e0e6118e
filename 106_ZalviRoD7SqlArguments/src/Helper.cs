/*
 * Recognises and unwraps values marked with a {zalviroJson ...} text tag, and turns any object
 * into JSON text with the DataContract serializer. The marker strings and their lengths are set
 * once in the static constructor, and ManageTag uses the cached lengths to cut the markers off.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;

namespace ZalviRo.D7Sql.Arguments
{
    public static class Helper
    {

        public static readonly string JsonTagStart;
        public static readonly string JsonTagEnd;

        private static readonly int lenJsonTagStart;
        private static readonly int lenJsonTagEnd;

        static Helper()
        {
            JsonTagStart = "{zalviroJson ";
            JsonTagEnd = "}";

            lenJsonTagStart = JsonTagStart.Length;
            lenJsonTagEnd = JsonTagEnd.Length;


        }

        /// <summary>
        /// Only when s both starts with the start marker and ends with the end marker does it
        /// become the inner text and the method return true. Null or untagged input is left as it
        /// was and gives false.
        /// </summary>
        public static bool ManageTag(ref string s)
        {
            if (s == null)
                return false;
            if (s.StartsWith(JsonTagStart) && s.EndsWith(JsonTagEnd))
            {
                int len = s.Length;
                // For example "{zalviroJson abc}" keeps the characters between the 14-character
                // start marker and the 1-character end marker, giving "abc".
                s = s.Substring(lenJsonTagStart, len - lenJsonTagStart - lenJsonTagEnd);
                return true;
            }
            return false;
        }

        public static bool ManageTag(ref object obj)
        {
            if (obj == null)
                return false;
            // Only an object whose runtime type is exactly string is examined; any other object
            // returns false and obj keeps its reference.
            if (obj.GetType() == typeof(string))
            {
                string s = (string)obj;
                bool b = ManageTag(ref s);
                if (b)
                    obj = s;
                return b;
            }
            return false;
        }

        public static string GetValueAsJson(object v)
        {
            // Null gives the fixed text <null> rather than JSON; otherwise the serializer is built
            // for v's runtime type.
            if (v == null)
                return "<null>";

            MemoryStream mem = new MemoryStream();
            DataContractJsonSerializer ser = new DataContractJsonSerializer(v.GetType());
            ser.WriteObject(mem, v);
            mem.Position = 0;
            StreamReader r = new StreamReader(mem);

            return r.ReadToEnd();
        }
    }
}
