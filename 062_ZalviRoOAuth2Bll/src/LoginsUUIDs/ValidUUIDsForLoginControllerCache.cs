using ZalviRo.Core.Collections.Generic;
using System;

using ZalviRo.OAuth2.Common;

namespace ZalviRo.OAuth2.Bll.LoginsUUIDs
{
    /// <summary>
    /// Represents a cache of valid UUIDs for PromptUserLoginController objects by default.
    /// </summary>
    class ValidUUIDsForLoginControllerCache : SynchronizedCache<Guid, OnceValidUUIDsForLoginControllerCacheValue>
    {
        public ValidUUIDsForLoginControllerCache()
            : base()
        {
            // Expired entries are pruned on each insert, so abandoned login UUIDs do not pile up
            // in memory.
            RemoveOldAtSet = true;
        }

        /// <summary>
        /// Stores an uuid generated for (usually to be POSTed to) PromptUserLoginController of OAuth2 login server,
        /// which returns a login/password to a client application which is requesting it as part of the OAuth2 protocol.
        /// 
        /// The uuid will be removed from the cache as soon as it has been verified to be valid, or the first time it
        /// is verified after its delay expirates.
        /// </summary>
        /// <param name="expirationDelayInMinutes">The number of minutes to keep the OAuth2 request in the server cache.</param>
        /// <returns>The uuid.</returns>
        public Guid CreateNew(OAuth2AuthorizationRequestData authRequestData, int expirationDelayInMinutes = 30)
        {
            // A fresh random Guid per login makes the UUID hard to guess and, in practice, unique
            // as a key.
            Guid uuid = Guid.NewGuid();
            // Local time is used here, so the base expiry check must compare against the same
            // clock. With the default of 30, a UUID created at 10:00 expires at 10:30.
            OnceValidUUIDsForLoginControllerCacheValue cacheValue =
                new OnceValidUUIDsForLoginControllerCacheValue(DateTime.Now.AddMinutes(expirationDelayInMinutes), authRequestData);

            this[uuid] = cacheValue;

            return uuid;
        }

        /// <summary>
        /// Verifies if the UUID is valid. In that case, it returns the OAuth2 authorization request info;
        /// otherwise, it returns null.
        /// 
        /// This function also removes the associated OAuth2 authorization request from the cache.
        /// </summary>
        /// <param name="uuid">The uuid.</param>
        /// <returns>
        /// Null if it's not valid or the delay expired; otherwise, it returns the associated OAuth2 authorization
        /// request data.
        /// </returns>
        public OAuth2AuthorizationRequestData FindAndRemove(Guid uuid)
        {
            // Lookup returns null both for unknown UUIDs and for expired ones, so the caller
            // cannot tell the two cases apart.
            OnceValidUUIDsForLoginControllerCacheValue value = Lookup(uuid);
            if (value == null)
                return null;

            OAuth2AuthorizationRequestData ret = value.AuthRequestData;
            // ExpireNow makes the UUID usable once: the entry is then dropped on the next lookup
            // or prune, and a second call with the same UUID returns null.
            value.ExpireNow();

            return ret;
        }
    }

    /// <summary>
    /// The value in OnceValidUUIDsForLoginControllerCache, which holds an OAuth2 authentication request.
    /// </summary>
    class OnceValidUUIDsForLoginControllerCacheValue : CacheExpiration<Guid, OnceValidUUIDsForLoginControllerCacheValue>
    {
        public OAuth2AuthorizationRequestData AuthRequestData
        {
            get;
            set;
        }

        public OnceValidUUIDsForLoginControllerCacheValue(DateTime expirationTime)
            : base(expirationTime, 0) // We don't want to wrap around... well, I don't think this will be used to store that much data.
        {
            // Defaulted.
        }

        // Convenience constructor.
        public OnceValidUUIDsForLoginControllerCacheValue(DateTime expirationTime, OAuth2AuthorizationRequestData authRequestData)
            : this(expirationTime)
        {
            AuthRequestData = authRequestData;
        }
    }

}
