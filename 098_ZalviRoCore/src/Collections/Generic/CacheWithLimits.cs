/*
 * Caches whose limit is defined by a subclass. When the limit is exceeded at purge time, the
 * entries with the earliest expirations are expired early, and the normal purge then removes them
 * and raises OnValueRemoved.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Core.Collections.Generic
{
    public abstract class CacheWithLimits<TKey, TValue> : Cache<TKey, TValue>, IDisposable where TValue : ICacheExpiration, ICacheExpiration2, IComparable
    {
        protected CacheWithLimits()
            : base(null)
        {
        }

        protected abstract bool LimitsExceeded();
        protected abstract int GetNumberOfElementsToKeep();

        protected override void RemoveOld()
        {
            if(LimitsExceeded())
            {
                IList<KeyValuePair<TKey, TValue>> mapList = ToList();

                // Count 12 with 10 to keep expires 2. If the number to keep is at least Count, one
                // entry still goes.
                var elementsToRemove = Count - GetNumberOfElementsToKeep(); // remove least useful
                if(elementsToRemove <= 0)
                {
                    elementsToRemove = 1;
                }

                // Sorts with TValue's IComparable, which for CacheExpiration values puts the
                // earliest ExpirationTime first.
                var summaryOldestFirst = mapList.OrderBy(data => data.Value).Select(data => data.Value);
                
                foreach(var value in summaryOldestFirst.Take(elementsToRemove))
                {
                    value.ExpireNow();
                }
            }

            // Removes both the entries marked above and those that expired on their own.
            base.RemoveOld();
        }
    }
}
