/*
 * Carries the key and value passed to the cache's added, removed and used events.
 */
namespace ZalviRo.Core.Collections.Generic
{
    public class CacheEventArgs<TKey, TValue> : ICacheEventArgs<TKey, TValue> where TValue : ICacheExpiration
    {
        #region ICacheEventArgs

        public TKey Key { get; set; }

        public TValue Value { get; set; }

        #endregion ICacheEventArgs
    }
}
