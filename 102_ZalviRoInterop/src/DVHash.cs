using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace ZalviRo.Interop
{
    /// <summary>
    /// This class wraps the necessary bits and pieces for the pipeline MD5 hashing that
    /// was done traditionally through MSXML2 in the XMLSupport.dll.
    /// </summary>
    [ComVisible(true)]
    [Guid("B85F8068-9992-4393-990C-21309ECF36A8")]
    public class DVHash : IDVHash
    {
        /// <summary>
        /// This method takes a string and returns the MD5 hash code.
        /// </summary>
        /// <param name="input">The string to hash.</param>
        /// <returns>The hash as a lowercase hexadecimal string.</returns>
        [ComVisible(true)]
        public String GetMD5Hash(String input)
        {
            //create a new instance of the MD5CryptoServiceProvider object.
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();

            //convert the input string to a byte array and compute the hash.
            byte[] data = Encoding.UTF8.GetBytes(input);
            // The input is encoded as UTF-8, so non-ASCII text hashes by its UTF-8 bytes. A null
            // input throws here in GetBytes.
            data = md5Hasher.ComputeHash(data);

            //create a new Stringbuilder to collect the bytes and create a string.
            StringBuilder sBuilder = new StringBuilder();

            //loop through each byte of the hashed data and format each one as a hexadecimal string.
            foreach (Byte b in data)
            {
                // "x2" writes two lowercase hex digits per byte, so the 16-byte hash always
                // becomes 32 characters. For example, byte 0x0A becomes "0a".
                sBuilder.Append(b.ToString("x2"));
            }
            //return the hexadecimal string.
            return sBuilder.ToString();
        }
    }
}
