using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.WCF.Authorization
{
    /// <summary />
    internal class AuthorizationCache : SynchronizedCache<string, AuthorizationCacheValue>
    {
        /// <summary />
        public AuthorizationCache():base() { }
    }
}
