/*
 * Keyed cache that builds a metric value when a key is missing and otherwise returns the stored
 * value. GetOrUpdate locks the cache instance, so callers check and fill a key one at a time.
 */
using System;

using ZalviRo.Core.Collections.Generic;

namespace DVWEB.Metrics.Caching
{
    /// <summary>
    /// Summary description for MetricsCache
    /// </summary>
    public class MetricsCache<T> : SynchronizedCache<string, MetricsCacheValue<T>>
    {
        internal T GetOrUpdate(string key, Func<T> updateFunc, int ttlInSeconds=3)
        {
            lock (this)
            {
                var o = this.Lookup(key);

                if (null == o)
                {
                    o = new MetricsCacheValue<T>(ttlInSeconds);

                    o.Data = updateFunc();

                    this[key] = o;
                }

                return o.Data;
            }
        }
    }
}
