/*
 * Holds named parameter values for an entity and derives a byte identifier from them. ToString
 * renders each entry as key=value on its own line. Each element of an enumerable non-string value
 * is written followed by a comma, null is written as "<null>", and IValue entries are refused.
 * GetUniqueIdentifier hashes that text with SHA-1 over its UTF-16 bytes, so identical text always
 * gives the same 20-byte result. Clone copies the entries into a new dictionary, with the values
 * shared by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Security.Cryptography;
using Params = ZalviRo.D7Sql.Arguments;

namespace ZalviRo.TabularData.Data
{
    public class ParametersEntityValues : IParametersEntityValues
    {
        public ParametersEntityValues(IDictionary<string, object> values = null)
        {
            // A null argument becomes an empty dictionary, so Values is not null right after
            // construction.
            if (values == null)
                values = new Dictionary<string, object>();
            this.Values = values;
        }
        public IDictionary<string, object> Values { get; set; }

        /// <summary>
        /// Take A HASH of the ToString() of this class's object.
        /// </summary>
        /// <returns></returns>
        public byte[] GetUniqueIdentifier()
        {
            // The text follows the dictionary's enumeration order, so the same entries enumerated
            // in a different order can give a different hash.
            string str = ToString();
            return SHA1(str);
        }

        public override string ToString()
        {
            StringBuilder strBuilder = new StringBuilder();
            foreach (KeyValuePair<string, object> kvp in Values)
            {
                strBuilder.Append(kvp.Key);
                strBuilder.Append("=");
                if (kvp.Value is Params.Values.IValue)
                    throw new NotSupportedException("ZalviRo.D7Sql.Arguments.Values.IValue are not currently supported.");
                // Strings are checked first because a string is IEnumerable and would otherwise be
                // written character by character with commas.
                if (!(kvp.Value is string))
                {
                    if (kvp.Value is IEnumerable)
                    {
                        IEnumerable iEnumerable = kvp.Value as IEnumerable;
                        foreach (object item in iEnumerable)
                        {
                            // For example, a list holding 1 and null is written as "1,<null>,".
                            strBuilder.Append((item ?? "<null>").ToString() + ",");
                        }
                    }
                    else
                        strBuilder.Append((kvp.Value ?? "<null>").ToString());
                }
                else
                    strBuilder.Append((kvp.Value ?? "<null>").ToString());
                strBuilder.Append(Environment.NewLine);
            }
            return strBuilder.ToString();
        }

        private static byte[] SHA1(String s)
        { //create a SHA1 for the given string. 
            using (SHA1Managed sha1 = new SHA1Managed())
            {
                // UnicodeEncoding encodes as little-endian UTF-16, and GetBytes adds no byte-order
                // mark.
                UnicodeEncoding Ue = new UnicodeEncoding();
                Byte[] DataToHash = Ue.GetBytes(s);
                Byte[] ResultToHash = sha1.ComputeHash(DataToHash);
                return ResultToHash;
            }
        }



        public object Clone()
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            foreach (var kvp in this.Values)
                d[kvp.Key] = kvp.Value;

            return new ParametersEntityValues(d);
        }
    }
}
