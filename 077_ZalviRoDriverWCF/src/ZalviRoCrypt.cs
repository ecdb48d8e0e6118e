using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZalviRo.Driver.WCF
{
    /// <summary>
    /// Encrypts and decrypts strings with a key given as text (PwdMgr, the portal's stored Power BI logins):
    /// AES-CBC under the SHA-256 of the key, the random IV ahead of the cipher text, Base64.
    /// </summary>
    public class ZalviRoCrypt
    {
        private byte[] _key;

        public void SetKey(string key, EncryptMode mode)
        {
            using (var sha = SHA256.Create())
                _key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
        }

        public string EncryptString(string text)
        {
            using (var aes = new RijndaelManaged { Key = _key })
            {
                aes.GenerateIV();
                using (var ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(text);
                        cs.Write(bytes, 0, bytes.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public string DecryptString(string text)
        {
            byte[] data = Convert.FromBase64String(text);
            using (var aes = new RijndaelManaged { Key = _key })
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
            }
        }
    }
}
