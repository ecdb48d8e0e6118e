// Stand-in for the CryptHelperX COM server (absent): Triple-DES encryption of the shared secrets the
// snap-in keeps in the registry, under a key derived from the text it is given. Text in and out is
// base64.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Interop.CryptHelperX
{
    public interface CryptHelperXO
    {
        string TripleDESEncrypt(string text, string key);
        string TripleDESDecrypt(string text, string key);
    }

    [System.Runtime.InteropServices.Guid("9B7A0197-D94C-4A35-8563-5694B99C3366")]
    public class CryptHelperXOClass : CryptHelperXO
    {
        private static TripleDES Create(string key)
        {
            TripleDES des = TripleDES.Create();
            using (MD5 md5 = MD5.Create())
            {
                des.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key ?? ""));
            }
            des.IV = new byte[8];
            return des;
        }

        public string TripleDESEncrypt(string text, string key)
        {
            using (TripleDES des = Create(key))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text ?? "");
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>Throws CryptographicException when the key is not the one the text was encrypted with.</summary>
        public string TripleDESDecrypt(string text, string key)
        {
            using (TripleDES des = Create(key))
            {
                byte[] cipher = Convert.FromBase64String(text ?? "");
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
    }
}
