using System;

using ZalviRo.Core.Collections.Generic;
using ZalviRo.Core.Bytes;

using ZalviRo.OAuth2.Dto;

namespace ZalviRo.OAuth2.Bll.TokensCache
{
    /// <summary>
    /// A Cache to store access tokens that will contains 500 objects by default.
    /// </summary>
    class AccessTokensCache : SynchronizedCacheWithMaxElements<byte[], AccessTokensCacheValue>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AccessTokensCache() :
            base(new BytesEqualityComparer(),
                 500)
        { }

        /// <summary>
        /// Stores an acces token hash in the cache, its cached
        /// lifetime will be equal to min(60s, accessTokenDto.ExpirationTimeUTC - DateTime.UtcNow).
        /// </summary>
        /// <param name="hash">The hash of <paramref name="accessTokenDto"/></param>
        /// <param name="accessTokenDto">The access token to store.</param>
        public AccessTokensCacheValue StoreAccessTokenHash(byte[] hash, AccessTokenDto accessTokenDto)
        {
            // The lifetime is capped at 60 seconds, so a cached token is checked against its
            // stored expiry at least once a minute. A token with 20 seconds left gets ttl 20; one
            // that has already expired gives a negative ttl.
            double ttlInSeconds = Math.Min(60,
                                         (accessTokenDto.ExpirationTimeUTC - DateTime.UtcNow).TotalSeconds);

            // The base constructor takes minutes, so ttl is divided by 60 there: 60 seconds
            // becomes 1.0 and 20 seconds becomes about 0.33.
            AccessTokensCacheValue value = new AccessTokensCacheValue(accessTokenDto, ttlInSeconds);
            // The entry is keyed by AccessToken1, not by the hash argument, and replaces any
            // existing entry with the same key.
            this[accessTokenDto.AccessToken1] = value;

            return value;
        }

    }

    /// <summary>
    /// Represents an access tokens to be used by <see cref="ZalviRo.OAuth2.Bll.TokensCache"/> class.
    /// </summary>
    class AccessTokensCacheValue : CacheExpiration<string, AccessTokensCacheValue>
    {
        /// <summary>
        /// The access token DTO.
        /// </summary>
        public AccessTokenDto AccessTokenDto
        {
            get;
            set;
        }

        /// <summary>
        /// The class constructor.
        /// </summary>
        /// <param name="accessTokenDto">The access token this class represents.</param>
        /// <param name="ttlInSeconds">The Time To Live, in seconds.</param>
        public AccessTokensCacheValue(AccessTokenDto accessTokenDto, double ttlInSeconds) :
            base(ttlInSeconds / 60,
                 0)
        {
            // HasExpired reads this DTO on every check, so it must not be null or HasExpired will
            // throw.
            AccessTokenDto = accessTokenDto;
        }

        /// <summary>
        /// Checks if this CacheExpiration object has expired.
        /// Also it has expired if the <see cref="ZalviRo.OAuth2.Dal.AccessToken.ExpirationTimeUTC"/> property
        /// of the current <see cref="AccessTokenDto"/> values is prior to the current time.
        /// </summary>
        /// <returns>True if it has expired. False if it has not expired yet.</returns>
        public override bool HasExpired()
        {
            // According to SynchronizedCache implementation, in reading-typically contexts
            // due to the cost of creating a writing thread-lock, non synchronized methods
            // will be called most of the times.
            // In the current implementation that means that the call to HasExpired 
            // will be made from most the threads that call to LookUp(), which is what
            // we want.
            // Another good thing is that the call to LookUp() will remove the is value from
            // the cache if it expires, so we could also
            // reuse our overriden HasExpired() functions to find out it the current
            // access token has expired.
            return base.HasExpired() || AccessTokenDto.ExpirationTimeUTC < DateTime.UtcNow;
        }
    }

}
