/*
 * Hash helpers that turn entity parameter values into a 20-byte SHA-1 key and its hex text, which
 * name storage folders; also declares an empty marker class.
 */
using System;
using System.Text;

namespace ZalviRo.MS.OData.Data.Storage
{
    public class EmptyStorageMarker
    {
    }

    public class PublicHelpers
    {
        public static byte[] SHA1(string s)
        {
            System.Security.Cryptography.SHA1Managed hasher = new System.Security.Cryptography.SHA1Managed();
            // UnicodeEncoding is UTF-16 little-endian, so each char adds two bytes to the hashed
            // input.
            System.Text.UnicodeEncoding encoding = new System.Text.UnicodeEncoding();
            byte[] bytes = encoding.GetBytes(s);            
            return hasher.ComputeHash(bytes);
        }

        public static string HexToString(byte[] data)
        {
            // BitConverter yields dash-separated pairs like "0A-FF"; removing the dashes leaves
            // uppercase hex, 40 chars for a SHA-1.
            return BitConverter.ToString(data).Replace("-", String.Empty);
        }

        public static byte[] GetParametersValuesSHA1(Caching.IEntityParametersValues entityParametersValues)
        {
            // Null parameters hash the same as an empty string, so both map to one folder.
            string s = entityParametersValues == null ? string.Empty : entityParametersValues.ToString();
            return SHA1(s);
        }

    }
}
