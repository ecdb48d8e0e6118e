/*
 * Cache entry that holds a metric payload and an expiration time. The seconds constructor sets the
 * expiration that many seconds after local now, so the default of 3 expires three seconds after
 * creation.
 */
using System;

using ZalviRo.Core.Collections.Generic;

namespace DVWEB.Metrics.Caching
{
    public class MetricsCacheValue<T> : CacheExpiration<string, MetricsCacheValue<T>>
    {
        public T Data { get; set; }

        public MetricsCacheValue(DateTime expirationTime, double extraTTLInMinutesWhenUsed = 0)
            : base(expirationTime, extraTTLInMinutesWhenUsed)
        {
        }

        public MetricsCacheValue(int ttlInSeconds = 3)
           : this(DateTime.Now.AddSeconds(ttlInSeconds))
        {
        }
    }
}
