/*
 * Keys the login cache by username plus a SHA-256 hash of the password, so a changed password
 * gives a different key. The nested comparer matches keys on the username and the hash bytes.
 */
namespace ZalviRo.Web.Protocol.Http
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    public class LoginCacheKey
    {
        private string username;
        /// <summary>
        /// Only the hash of the password is kept in the key.
        /// </summary>
        private byte[] passwordHash;

        public LoginCacheKey(string username, string password)
        {
            this.username = username;
            this.passwordHash = Hash(password);
        }

        public static byte[] Hash(string s)
        {
            // The UTF-16 bytes of the password are hashed, giving a 32-byte result; a null
            // password throws from GetBytes.
            var bytes = Encoding.Unicode.GetBytes(s);
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] hash = sha256.ComputeHash(bytes);
                return hash;
            }
        }

        public class EqualityComparer : IEqualityComparer<LoginCacheKey>
        {
            public bool Equals(LoginCacheKey x, LoginCacheKey y)
            {
                if (x == y)
                {
                    return true;
                }

                if (x == null || y == null)
                {
                    return false;
                }

                // the password is part of the key because it can change
                // for a single user
                if (x.username != y.username ||
                    !x.passwordHash.SequenceEqual(y.passwordHash))
                {
                    return false;
                }

                return true;
            }

            public int GetHashCode(LoginCacheKey obj)
            {
                // Reads the first four of the 32 hash bytes as an int; a null username throws
                // here.
                int num = BitConverter.ToInt32(obj.passwordHash, 0);
                // the password is part of the key because it can change
                // for a single user
                return obj.username.GetHashCode() ^ num;
            }
        }
    }

}
