using System.Security.Cryptography;
using System.Text;

namespace ZalviRo.Security.Cryptography.Strings
{
    /// <summary>
    /// Hashes of strings, used for short fixed-length keys (e.g. the token stores' mutex names).
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// SHA-1 of the UTF-8 bytes, as 40 lower-case hex digits.
        /// </summary>
        public static string ToSHA1String(this string s)
        {
            {
                var hash = s.ToSHA1Bytes();
                var sb = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// SHA-1 of the UTF-8 bytes (20 bytes).
        /// </summary>
        public static byte[] ToSHA1Bytes(this string s)
        {
            using (var sha1 = SHA1.Create())
                return sha1.ComputeHash(Encoding.UTF8.GetBytes(s));
        }
    }
}
