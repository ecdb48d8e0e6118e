using System;
using System.Security.Cryptography;
using System.Text;

namespace ZalviRo.Security.Cryptography
{
    /// <summary>
    /// AES (Rijndael, 128-bit block, CBC, PKCS7) of strings and bytes to Base64 text. The key and
    /// IV are given as bytes, or derived from a password and a salt: the first 32 derived bytes
    /// are the key, the next 16 the IV. Strings are UTF-8.
    /// Encrypt2/Decrypt2 derive the key from a password with the fixed Salt and mark the text
    /// with the "ENC2 " prefix.
    /// </summary>
    public class AESProvider
    {
        public const string Salt = "un peu de sel";
        public const string ENC2Prefix = "ENC2 ";

        private byte[] _key;
        private byte[] _iv;

        public void Initialize(string password, string salt)
        {
            PasswordDeriveBytes p = new PasswordDeriveBytes(password, Encoding.Default.GetBytes(salt));
            _key = p.GetBytes(32);
            _iv = p.GetBytes(16);
        }

        public void Initialize(byte[] key, byte[] iv)
        {
            _key = key;
            _iv = iv;
        }

        public string Encrypt(string text)
        {
            return EncryptBytes(Encoding.UTF8.GetBytes(text));
        }

        public string Decrypt(string text)
        {
            return Encoding.UTF8.GetString(DecryptBytes(text));
        }

        public string EncryptBytes(byte[] data)
        {
            using (var rd = new RijndaelManaged())
            using (ICryptoTransform encryptor = rd.CreateEncryptor(_key, _iv))
            {
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public byte[] DecryptBytes(string base64)
        {
            byte[] encrypted = Convert.FromBase64String(base64);
            using (var rd = new RijndaelManaged())
            using (ICryptoTransform decryptor = rd.CreateDecryptor(_key, _iv))
            {
                return decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
            }
        }

        /// <summary>
        /// The key is derived from password on every call and stays set afterwards.
        /// </summary>
        public string Encrypt2(string text, string password)
        {
            Initialize(password, Salt);
            return ENC2Prefix + Encrypt(text);
        }

        /// <summary>
        /// Text without the "ENC2 " prefix was not encrypted by Encrypt2: null is returned, so the
        /// caller can try its other keys.
        /// </summary>
        public string Decrypt2(string text, string password)
        {
            if (text == null || !text.StartsWith(ENC2Prefix))
                return null;
            Initialize(password, Salt);
            return Decrypt(text.Substring(ENC2Prefix.Length));
        }
    }
}
