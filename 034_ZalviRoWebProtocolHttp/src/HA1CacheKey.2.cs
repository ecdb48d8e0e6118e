/*
 * Identifies a cached HA1 by username, realm, charset and the string form of the context's digest
 * request bytes property. The nested comparer uses these four values for both equality and
 * hashing, so keys built in separate calls match when all four agree.
 */
namespace ZalviRo.Web.Protocol.Http
{
    using System.Collections.Generic;

    public class HA1CacheKey
    {
        private string username;
        private string realm;
        private string charset;
        // for the bogus MD5 implementation we need, we need this
        private IContextProps iContextProps;

        public HA1CacheKey(string username, string realm, string charset, IContextProps iContextProps)
        {
            this.username = username;
            this.realm = realm;
            this.charset = charset;
            // Keeps the copy returned by CreateIndependantCopy, not the caller's instance.
            this.iContextProps = CustomContextProps.CreateIndependantCopy(iContextProps);
        }

        public class EqualityComparer : IEqualityComparer<HA1CacheKey>
        {
            public bool Equals(HA1CacheKey x, HA1CacheKey y)
            {
                if (x == y)
                {
                    return true;
                }

                if (x == null || y == null)
                {
                    return false;
                }

                if (x.username != y.username || x.realm != y.realm ||
                    x.charset != y.charset ||
                    x.iContextProps.GetProp((int)E_DigestProps.IContextProps_DigestRequestBytes).ToString() != y.iContextProps.GetProp((int)E_DigestProps.IContextProps_DigestRequestBytes).ToString())
                {
                    return false;
                }

                return true;
            }

            public int GetHashCode(HA1CacheKey obj)
            {
                // All four parts must be non-null, because calling GetHashCode or ToString on null
                // throws NullReferenceException. XOR over the same fields that Equals compares
                // keeps equal keys on equal hashes.
                return obj.username.GetHashCode() ^ obj.realm.GetHashCode() ^
                       obj.charset.GetHashCode() ^ obj.iContextProps.GetProp((int)E_DigestProps.IContextProps_DigestRequestBytes).ToString().GetHashCode();
            }
        }
    }
}
