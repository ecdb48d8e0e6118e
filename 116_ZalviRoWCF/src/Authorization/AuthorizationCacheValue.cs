/*
 * Holds one cached access decision and reports whether it has expired, measured against local
 * DateTime.Now.
 */
using ZalviRo.Core.Collections.Generic;
using System;
namespace ZalviRo.WCF.Authorization
{
    /// <summary />
    internal class AuthorizationCacheValue : ICacheExpiration
    {
        /// <summary />
        public bool AccessAllowed { get; private set; }

        private DateTime expirationDate;


        /// <summary />
        public AuthorizationCacheValue(bool accessAllowed, int expirationDelayInSeconds=0)
        {
            AccessAllowed = accessAllowed;

            // A delay of 0 leaves expirationDate at DateTime.MinValue, which HasExpired treats as
            // never expiring; a delay of 600 gives an entry that expires ten minutes after it is
            // created.
            if (expirationDelayInSeconds != 0)
            {
                expirationDate = DateTime.Now.AddSeconds(expirationDelayInSeconds);
            }
        }

        /// <summary />
        public bool HasExpired()
        {
            if (expirationDate == DateTime.MinValue)
            {
                return false;            
            }

            return DateTime.Now > expirationDate;
        }
    }
}
