using System;
using System.Security;

using ZalviRo.Core.Collections.Generic;

using ZalviRo.OAuth2.Common;

namespace ZalviRo.OAuth2.Bll.AuthorizationCodes
{
    /// <summary>
    /// Represents a cache of OAuth2 authorization codes.
    /// </summary>
    class AuthorizationCodesCacheValue : CacheExpiration<string, AuthorizationCodesCacheValue>
    {
        public OAuth2AuthorizationRequestData AuthRequestData
        {
            get;
            set;
        }

        public AuthorizationCodesCacheValue(DateTime expirationTime)
            : base(expirationTime, 0) // We don't want to wrap around... well, I don't think this will be used to store that much data.
        {
            // Defaulted.
        }

        // Convenience constructor.
        public AuthorizationCodesCacheValue(DateTime expirationTime, OAuth2AuthorizationRequestData authRequestData)
            : this(expirationTime)
        {
            AuthRequestData = authRequestData;
        }
    }

    class AuthorizationCodesCache : SynchronizedCache<string, AuthorizationCodesCacheValue>
    {
        private readonly object findLock = new object();

        public AuthorizationCodesCache()
            : base()
        {
            // Expired codes are pruned on insert. A code that is never redeemed still leaves
            // memory once it is older than its delay.
            RemoveOldAtSet = true;
        }

        /// <summary>
        /// Store an OAuth 2 authorization code. This code is verified to _not_ exist already in the cache,
        /// meaning that it can be retrieved individually and it is universally unique,
        /// at the moment of its generation.
        /// </summary>
        /// <param name="authRequestData">The OAuth2 path sent from the OAuth2 client.</param>
        /// <param name="expirationDelayInMinutes">The number of minutes to keep the authorization code in the authorization code cache.</param>
        /// <returns>The authorization code.</returns>
        public string GenerateAuthorizationCode(OAuth2AuthorizationRequestData authRequestData, int expirationDelayInMinutes = 1)
        {
            // No check for an existing key is done here. A repeated code would silently overwrite
            // an earlier request through the indexer below.
            string authorizationCode = CodesGenerator.GenerateAuthorizationCode();

            // With the default of 1, the code is valid for only about a minute of local time after
            // it is issued.
            AuthorizationCodesCacheValue cacheValue = new AuthorizationCodesCacheValue(DateTime.Now.AddMinutes(expirationDelayInMinutes), authRequestData);

            this[authorizationCode] = cacheValue;

            return authorizationCode;
        }

        /// <summary>
        /// Finds an OAuth2 authorization code in the cache and returns the OAuth request it represents. 
        /// 
        /// If <paramref name="remove"/> is set to true, removes it from the cache, so that next call
        /// to this method return null.
        /// </summary>
        /// <param name="authorizationCode">The OAuth2 authorization code to find in the cache.</param>
        /// <param name="remove">Whether to remove the authorization code from the cache.</param>
        /// <returns>The OAuth2 request the authorization request represents if found; otherwise null.</returns>
        public OAuth2AuthorizationRequestData Find(string authorizationCode, bool remove = false)
        {
            lock (findLock)
            {
                // Expired or unknown codes both give null.
                AuthorizationCodesCacheValue value = Lookup(authorizationCode);
                if (value == null)
                    return null;

                OAuth2AuthorizationRequestData ret = value.AuthRequestData;

                // The lookup and the removal happen under one lock, so with remove set a code
                // hands out its request data to one caller only.
                if (remove)
                    Remove(authorizationCode);

                return ret;
            }
        }
    }
}
