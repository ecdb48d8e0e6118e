/*
 * Wraps two kinds of protection. The first is Windows DPAPI through ProtectedData; its string
 * forms carry UTF-8 text as the dash-separated hex of BitConverter.ToString. The second is
 * symmetric encryption with any SymmetricAlgorithm, using a CryptoStream over a MemoryStream.
 * Overloads without entropy use the class's default entropy field, and overloads without a scope
 * use CurrentUser. On the symmetric path, string keys and IVs become byte arrays sized from the
 * algorithm's KeySize and BlockSize, and text is encoded as UTF-16 before encrypting and decoded
 * the same way after decrypting. Data protected with DPAPI comes back only with the same scope and
 * entropy.
 */
using System;
using System.IO;
using System.Runtime.InteropServices; // Marshal struct
using System.Security.Cryptography;
using System.Text;

namespace ZalviRo.dordelix.Cryptography
{
    public static class Helper
    {
        /// <summary>
        /// Protect bytes using the user-protected storage.
        /// </summary>
        /// <param name="data">Bytes for protection</param>
        /// <param name="scope">One of the System.Security.Cryptography.DataProtectionScope values.</param>
        /// <param name="additionalEntropy">Other random bytes</param>
        /// <returns>The protected data</returns>

        public static byte[] Protect(byte[] data, DataProtectionScope scope, byte[] additionalEntropy)
        {
            return ProtectedData.Protect(data, additionalEntropy, scope);
        }
        public static byte[] Protect(byte[] data, DataProtectionScope scope)
        {
            return Protect(data, scope, s_defaultAditionalEntropy);
        }
        public static byte[] Protect(byte[] data)
        {
            return ProtectedData.Protect(data, s_defaultAditionalEntropy, DataProtectionScope.CurrentUser);
        }

        public static byte[] Unprotect(byte[] data, DataProtectionScope scope, byte[] additionalEntropy)
        {
            return ProtectedData.Unprotect(data, additionalEntropy, scope);
        }
        public static byte[] Unprotect(byte[] data, DataProtectionScope scope)
        {
            return Unprotect(data, scope, s_defaultAditionalEntropy);
        }
        public static byte[] Unprotect(byte[] data)
        {
            return ProtectedData.Unprotect(data, s_defaultAditionalEntropy, DataProtectionScope.CurrentUser);
        }

        public static string Protect(string s, DataProtectionScope scope, byte[] additionalEntropy)
        {
            // The protected bytes become text such as "0A-1B-FF", which BitConverter_ToByteArray
            // turns back into bytes in the string Unprotect.
            return BitConverter.ToString(Protect(UTF8Encoding.UTF8.GetBytes(s), scope, additionalEntropy));
        }
        public static string Protect(string s, DataProtectionScope scope)
        {
            return Protect(s, scope, s_defaultAditionalEntropy);
        }
        public static string Protect(string s)
        {
            return Protect(s, DataProtectionScope.CurrentUser);
        }

        public static byte[] BitConverter_ToByteArray(string HexString)
        {
            // Each byte takes two hex digits plus a dash, except the last, so n bytes give 3n-1
            // characters; adding 1 and dividing by 3 recovers n. For example "0A-1B-FF" has 8
            // characters and gives 3 bytes. The characters at positions 2, 5, ... are skipped, not
            // checked, and an empty string gives a zero-length array.
            int NumberOfBytes = (HexString.Length + 1) / 3;
            byte[] ByteArray = new byte[NumberOfBytes];
            for (int i = 0; i < NumberOfBytes; i++)
            {
                ByteArray[i] = Convert.ToByte(HexString.Substring(i * 3, 2), 16);
            }
            return ByteArray;
        }

        public static string Unprotect(string s, DataProtectionScope scope, byte[] additionalEntropy)
        {
            byte[] protectedBytes = BitConverter_ToByteArray(s);
            return UTF8Encoding.UTF8.GetString(Unprotect(protectedBytes, scope, additionalEntropy));
        }
        public static string Unprotect(string s, DataProtectionScope scope)
        {
            return Unprotect(s, scope, s_defaultAditionalEntropy);
        }
        public static string Unprotect(string s)
        {
            return Unprotect(s, DataProtectionScope.CurrentUser, s_defaultAditionalEntropy);
        }

        public static byte[] GetIV(SymmetricAlgorithm sa, string randomString)
        {
            // IV - Initialization Vector
            int ivLen = sa.BlockSize / 8;
            // The IV length in bytes is BlockSize / 8, for example 16 for a 128-bit block.
            byte[] IV = new byte[ivLen];
            if (randomString.Length < 1)
                return IV;
            // Each character is copied as one byte. A shorter string leaves the rest of the array
            // as allocated, a longer one is cut at ivLen, and a character above 255 makes
            // Convert.ToByte throw OverflowException.
            int copyLen = randomString.Length;
            if (copyLen > ivLen)
                copyLen = ivLen;
            for (int i = 0; i < copyLen; i++)
            {
                IV[i] = Convert.ToByte(randomString[i]);
            }
            return IV;
        }

        public static byte[] GetKey(SymmetricAlgorithm sa, string s)
        {
            // The key length follows the same rule from KeySize, for example 32 bytes for 256
            // bits, with the same padding, truncation and overflow behavior as GetIV.
            int keyLen = sa.KeySize / 8;
            byte[] key = new byte[keyLen];
            if (s.Length < 1)
                return key;
            int copyLen = s.Length;
            if (copyLen > keyLen)
                copyLen = keyLen;
            for (int i = 0; i < copyLen; i++)
            {
                key[i] = Convert.ToByte(s[i]);
            }
            return key;
        }

        public static byte[] EncryptString(SymmetricAlgorithm sa, byte[] bytes, byte[] secret, byte[] iv)
        {
            // encrypt the bytes
            MemoryStream encryptedStream = new MemoryStream();
            CryptoStream cryptStream = new CryptoStream(encryptedStream, sa.CreateEncryptor(secret, iv), CryptoStreamMode.Write);

            cryptStream.Write(bytes, 0, bytes.Length);
            // Closing the CryptoStream flushes the final padded block into the MemoryStream, so it
            // must come before ToArray or the last block would be missing.
            cryptStream.Close();

            byte[] encryptedTextBytes = encryptedStream.ToArray();
            encryptedStream.Close();

            return encryptedTextBytes;
        }

        public static byte[] EncryptString(SymmetricAlgorithm sa, string s, byte[] secret, byte[] iv)
        {
            // convert the data into bytes
            UnicodeEncoding byteConverter = new UnicodeEncoding();
            // UnicodeEncoding.GetBytes writes UTF-16 little-endian with no byte-order mark, so
            // "ab" becomes 4 bytes; DecryptString decodes with the same encoding.
            byte[] textBytes = byteConverter.GetBytes(s);
            return EncryptString(sa, textBytes, secret, iv);
        }
        public static byte[] EncryptString(SymmetricAlgorithm sa, byte[] bytes, string secret, string iv)
        {
            return EncryptString(sa, bytes, GetKey(sa, secret), GetIV(sa, iv));
        }

        public static byte[] EncryptString(SymmetricAlgorithm sa, string s, string secret, string iv)
        {
            return EncryptString(sa, s, GetKey(sa, secret), GetIV(sa, iv));
        }

        public static void DecryptString(SymmetricAlgorithm sa, byte[] b, byte[] secret, byte[] iv, out byte[] decryptedTextBytes)
        {
            // read the encrypted bytes into the memory stream
            MemoryStream encryptedStream = new MemoryStream(b);
            // get an encrypter/stream
            CryptoStream decryptStream = new CryptoStream(encryptedStream, sa.CreateDecryptor(secret, iv), CryptoStreamMode.Read);
            // The buffer is sized to the ciphertext length, which for padded block ciphers is at
            // least the plaintext length. Bytes past the decrypted data stay zero, and the out
            // array keeps that full length.
            decryptedTextBytes = new byte[b.Length];
            // read the decrypted data
            int total = 0;
            int read;
            // Read may return fewer bytes than asked, so the loop keeps reading at the running
            // offset until the buffer is full or Read returns 0 at the end of the data.
            while (total < b.Length && (read = decryptStream.Read(decryptedTextBytes, total, b.Length - total)) > 0)
                total += read;

            decryptStream.Close();
            encryptedStream.Close();
        }
        public static string DecryptString(SymmetricAlgorithm sa, byte[] b, byte[] secret, byte[] iv)
        {
            byte[] decryptedTextBytes;
            DecryptString(sa, b, secret, iv, out decryptedTextBytes);

            // convert back to a string
            UnicodeEncoding unicodeEncoding = new UnicodeEncoding();
            // The zero bytes left after the decrypted data decode to '\0' characters, which the
            // TrimEnd below strips.
            string s = unicodeEncoding.GetString(decryptedTextBytes);

            // remove any padding (i.e. null chars)
            s = s.TrimEnd('\0');

            return s;
        }

        public static void DecryptString(SymmetricAlgorithm sa, byte[] b, string secret, string iv, out byte[] decryptedTextBytes)
        {
            // The key and IV are derived from the strings exactly as in EncryptString, so the same
            // strings and the same algorithm sizes must be used to get the data back.
            DecryptString(sa, b, GetKey(sa, secret), GetIV(sa, iv), out decryptedTextBytes);
        }

        public static string DecryptString(SymmetricAlgorithm sa, byte[] b, string secret, string iv)
        {
            return DecryptString(sa, b, GetKey(sa, secret), GetIV(sa, iv));
        }


        /// <summary>
        /// Entropy passed to ProtectedData by every overload that takes none; data protected with
        /// it can only be unprotected with these same bytes.
        /// </summary>
        private static byte[] s_defaultAditionalEntropy = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00 }; // placeholder entropy
    }
}
