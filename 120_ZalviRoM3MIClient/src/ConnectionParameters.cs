/*
 * Holds the settings for opening an MI connection and lets two sets of settings be compared
 * without comparing passwords as plain text. Each time Password is assigned, a SHA-1 digest of its
 * content is computed and cached. The nested comparer reuses that cache for ConnectionParameters
 * instances and hashes on the fly for any other IReadOnlyConnectionParameters. Clone copies every
 * setting, including a separate copy of the SecureString, and goes through the Password setter so
 * that the copy gets its own digest.
 */
using ZalviRo.Core.Strings;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace ZalviRo.M3.MI.Client
{
    public class ConnectionParameters : IConnectionParameters
    {
        /// <summary>
        /// Returns one shared comparer instance, created once in the static field below.
        /// </summary>
        public static IEqualityComparer<IReadOnlyConnectionParameters> EqualityComparer
        {
            get
            {
                return _equalityComparer;
            }
        }

        public class ConnectionParametersEqualityComparer : IEqualityComparer<IReadOnlyConnectionParameters>
        {
            public bool Equals(IReadOnlyConnectionParameters x, IReadOnlyConnectionParameters y)
            {
                // For a ConnectionParameters, the digest cached by the Password setter is reused;
                // any other implementation has its password hashed on every call.
                byte[] xSha1;
                if (x is ConnectionParameters)
                {
                    xSha1 = ((ConnectionParameters)x)._passwordSha1;
                }
                else
                {
                    xSha1 = Sha1(x.Password);
                }

                byte[] ySha1;
                if (y is ConnectionParameters)
                {
                    ySha1 = ((ConnectionParameters)y)._passwordSha1;
                }
                else
                {
                    ySha1 = Sha1(y.Password);
                }

                // Host, Key, User and Mi compare as strings by value, Port as an int, and the
                // digests element by element. Two null passwords both map to the same shared array
                // and so count as equal.
                return x.Host == y.Host
                    && x.Port == y.Port
                    && x.Key == y.Key
                    && x.User == y.User
                    && x.Mi == y.Mi
                    && StructuralComparisons.StructuralEqualityComparer.Equals(xSha1, ySha1);
            }

            /// <summary>
            /// Only Host, User and Mi feed the hash. Equals requires those three to match, so equal
            /// values still get equal hashes, while settings that differ only in port, key or
            /// password land in the same bucket.
            /// </summary>
            public int GetHashCode(IReadOnlyConnectionParameters obj)
            {
                return GetHashCode(obj.Host) ^ GetHashCode(obj.User) ^ GetHashCode(obj.Mi);
            }

            private int GetHashCode(string s)
            {
                // A null setting hashes to 0 instead of throwing.
                if (s == null)
                {
                    return 0;
                }

                return s.GetHashCode();
            }
        }

        private static IEqualityComparer<IReadOnlyConnectionParameters> _equalityComparer = new ConnectionParametersEqualityComparer();
        #region IConnectionParameters declaration
        public string Host
        {
            get;
            set;
        }
        public int Port
        {
            get;
            set;
        }
        public string User
        {
            get;
            set;
        }

        private SecureString _password;

        /// <summary>
        /// Shared digest returned for a null password, sized at 20 bytes like a SHA-1 digest and
        /// never written by this class.
        /// </summary>
        private static byte[] nullSHA1 = new byte[20];

        private byte[] _passwordSha1;

        public SecureString Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                // The digest reflects the content at assignment time, so a later change to the
                // same SecureString is not seen by Equals until Password is set again.
                _passwordSha1 = Sha1(_password);
            }
        }

        private static Encoding enc = Encoding.UTF8;

        private static byte[] Sha1(SecureString ss)
        {
            if (ss == null)
            {
                return nullSHA1;
            }

            string s = null;

            // Wipe is called on the plain copy in finally, so it runs even when hashing throws.
            try
            {
                s = ss.ToNonSecureString();
                return Sha1(s);
            }
            finally
            {
                if (s != null)
                {
                    s.Wipe();
                }
            }
        }

        private static byte[] Sha1(string s)
        {
            if (s == null)
            {
                return nullSHA1;
            }

            // The UTF-8 bytes are hashed; for example, a one-character ASCII password gives one
            // input byte and a 20-byte digest.
            var bytes = enc.GetBytes(s);
            using (var sha1 = new SHA1CryptoServiceProvider())
            {
                return sha1.ComputeHash(bytes);
            }
        }

        public string Mi
        {
            get;
            set;
        }
        public string Key
        {
            get;
            set;
        }

        #endregion

        public override string ToString()
        {
            return User + "@" + Host + ":" + Port + "/" + Mi + "(" + Key;
        }

        public object Clone()
        {
            return new ConnectionParameters
            {
                Host = this.Host,
                Port = this.Port,
                User = this.User,
                Password = this.Password==null?null:this.Password.Clone(),
                Mi = this.Mi,
                Key = this.Key
            };
        }
    }
}
