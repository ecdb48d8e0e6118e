/*
 * Converts a password between an AES form, marked by an "ENC2 " prefix, and the form produced by
 * ZalviRoCrypt. GetSecurePassword goes toward ZalviRoCrypt with mode EN0, and GetENCPassword goes
 * back toward AES with mode DE1.
 */
using ZalviRo.Security.Cryptography;

namespace ZalviRo.Driver.WCF
{
    public class PwdMgr
    {
        static string st_key1 = "<AES_KEY>";
        static string st_key2 = "<CRYPT_KEY>";

        public static string GetSecurePassword(string password)
        {
            string p = password;
            // Text without the prefix, or exactly "ENC2 ", skips AES and is encrypted as given; a
            // null password throws on Length.
            if (password.Length > "ENC2 ".Length && password.Substring(0, "ENC2 ".Length) == "ENC2 ")
            {
                AESProvider aesProvider = new AESProvider();
                aesProvider.Initialize(st_key1, "<SALT>");

                p = aesProvider.Decrypt(password);
            }

            ZalviRoCrypt pDC = new ZalviRoCrypt();
            pDC.SetKey(st_key2, EncryptMode.EN0);

            return pDC.EncryptString(p);
        }

        public static string GetENCPassword(string secPassword)
        {
            ZalviRoCrypt pDC = new ZalviRoCrypt();
            pDC.SetKey(st_key2, EncryptMode.DE1);

            string password = pDC.DecryptString(secPassword);

            AESProvider aesProvider = new AESProvider();
            aesProvider.Initialize(st_key1, "<SALT>");

            return aesProvider.Encrypt(password);
        }
    }
}
