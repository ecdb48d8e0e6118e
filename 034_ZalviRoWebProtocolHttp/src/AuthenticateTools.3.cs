/*
 * Computes lowercase hexadecimal MD5 digests of formatted strings and compares passwords, taking
 * the secret from an IProvidePassword when one is given. Every PerformMD5 overload ends in the
 * six-argument string version. That version formats the input, picks a text encoding from the hash
 * flag, and passes the string to one of four private helpers that hash its bytes. The provider
 * overloads first ask the provider for the user's password and then take the same path, so the
 * digest depends on both the format string and the chosen encoding.
 */
using System.Web.Security;

namespace ZalviRo.Web.Protocol.Http
{
    public class AuthenticateTools : IAuthenticateTools
    {
        public bool CheckUserPassword(string username, string password)
        {
            return CheckUserPassword(username, password, 0, null);
        }

        public bool CheckUserPassword(string username, string password, int flags, object extra)
        {
            throw new System.NotImplementedException();
        }

        public bool CheckUserPassword(string username, string password, IProvidePassword iProvidePassword)
        {
            return CheckUserPassword(username, password, iProvidePassword, 0, null);
        }

        /// <summary>
        /// Compares the supplied password with the provider's stored one by ordinal string
        /// equality; nothing catches GetPassword, so any exception it throws for an unknown user
        /// reaches the caller.
        /// </summary>
        public bool CheckUserPassword(string username, string password, IProvidePassword iProvidePassword, int flags, object extra)
        {
            string captured_password = null;
            try
            {
                captured_password = iProvidePassword.GetPassword(username, flags, extra);

                return captured_password == password;

            }
            finally
            {
                captured_password = string.Empty;
            }
        }

        public bool CheckUserPassword(string username, string password, IProvidePassword iProvidePassword, int flags, object extra, int iProvidePasswordFlags, object iProvidePasswordExtra)
        {
            return CheckUserPassword(username, password, iProvidePassword, iProvidePasswordFlags, iProvidePasswordExtra);
        }

        public string PerformMD5(string s, AuthenticateToolsHashFlagsEnum hashFlags)
        {
            return PerformMD5(s, hashFlags, 0, null);
        }

        /// <summary>
        /// With "{0}" as the format and an empty password, string.Format returns s unchanged, so
        /// this hashes s itself.
        /// </summary>
        public string PerformMD5(string s, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra)
        {
            return PerformMD5("{0}", s, string.Empty, hashFlags, flags, extra);
        }

        public string PerformMD5(string format, string username, string password, AuthenticateToolsHashFlagsEnum hashFlags)
        {
            return PerformMD5(format, username, password, hashFlags, 0, null);
        }

        public string PerformMD5(string format, string username, string password, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra)
        {
            // The format receives the username as {0} and the password as {1}; for example
            // "{0}:r:{1}" with "u" and "p" yields "u:r:p".
            string s = string.Format(format, username, password);
            string md5 = null;
            try
            {
                // The flag only decides how characters become bytes before hashing; each of the
                // four branches returns 32 lowercase hex characters.
                switch (hashFlags)
                {
                    case AuthenticateToolsHashFlagsEnum.Default:
                        md5 = doMD5UNICODE(s);
                        break;

                    case AuthenticateToolsHashFlagsEnum.ISO_8859_1:
                        md5 = doMD5ISO8859_1(s);
                        break;

                    case AuthenticateToolsHashFlagsEnum.UTF_8:
                        md5 = doMD5(s);
                        break;

                    case AuthenticateToolsHashFlagsEnum.ASCII:
                        md5 = doMD5ASCII(s);
                        break;

                    default:
                        // Any other enum value is rejected with InvalidHashFlagForMD5 instead of
                        // silently picking an encoding.
                        throw new AuthenticateException("unsupported hashFlag [" + hashFlags + "]", AuthenticateExceptionEnum.InvalidHashFlagForMD5);
                }

                return md5;
            }
            finally
            {
                s = string.Empty;
            }
        }

        public string PerformMD5(string format, string username, IProvidePassword iProvidePassword, AuthenticateToolsHashFlagsEnum hashFlags)
        {
            return PerformMD5(format, username, iProvidePassword, hashFlags, 0, null);
        }

        public string PerformMD5(string format, string username, IProvidePassword iProvidePassword, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra)
        {
            return PerformMD5(format, username, iProvidePassword, hashFlags, flags, extra, 0, null);
        }

        public string PerformMD5(string format, string username, IProvidePassword iProvidePassword, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra, int iProvidePassordFlags, object iProvidePassordExtra)
        {


            // The password is fetched with the provider-specific flags and extra, while flags and
            // extra go on to the string overload.
            return PerformMD5(format, username, iProvidePassword.GetPassword(username, iProvidePassordFlags, iProvidePassordExtra), hashFlags, flags, extra);
        }

        private string doMD5(string p)
        {
            // HashPasswordForStoringInConfigFile hashes the UTF-8 bytes and returns uppercase hex,
            // so ToLower makes its output match the other helpers.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(p, "MD5").ToLower();
        }

        /// <summary>
        /// Writes each byte as two lowercase hex digits, e.g. 10 becomes "0a", so a 16-byte MD5
        /// hash gives 32 characters.
        /// </summary>
        private string byteToHexString(byte[] hash)
        {
            var hexString = new System.Text.StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                hexString.Append(hash[i].ToString("x2"));
            }

            return hexString.ToString();
        }

        private string doMD5ISO8859_1(string s)
        {
            // Latin-1 maps each character to one byte; characters it lacks are replaced with '?'
            // before hashing.
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("ISO-8859-1");
            byte[] bytes = enc.GetBytes(s);
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] hash = md5.ComputeHash(bytes);
            return byteToHexString(hash);
        }

        private string doMD5UNICODE(string s)
        {
            // Encoding.Unicode is little-endian UTF-16 with two bytes per character, so "a" hashes
            // the bytes 61 00.
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(s);
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] hash = md5.ComputeHash(bytes);
            return byteToHexString(hash);
        }

        private string doMD5ASCII(string s)
        {
            // ASCII encoding turns every character above 127 into '?', so different non-ASCII
            // inputs can hash alike.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(s);
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] hash = md5.ComputeHash(bytes);
            return byteToHexString(hash);
        }
    }
}
