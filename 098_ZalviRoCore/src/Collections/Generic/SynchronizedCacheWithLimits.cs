using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Core.Collections.Generic
{
    /// <summary>
    /// SynchronizedCache that, once LimitsExceeded says so, expires the entries closest to expiry
    /// (Count minus GetNumberOfElementsToKeep, at least one) before each sweep, as CacheWithLimits
    /// does for the plain cache.
    /// </summary>
    public abstract class SynchronizedCacheWithLimits<TKey, TValue> : SynchronizedCache<TKey, TValue>, IDisposable where TValue : ICacheExpiration, ICacheExpiration2, IComparable
    {
        protected SynchronizedCacheWithLimits()
            : base(null)
        {
        }

        protected SynchronizedCacheWithLimits(IEqualityComparer<TKey> equalityComparer)
            : base(equalityComparer)
        {
        }

        protected abstract bool LimitsExceeded();
        protected abstract int GetNumberOfElementsToKeep();

        protected override bool NeedsSweep()
        {
            return LimitsExceeded();
        }

        protected override void RemoveOld()
        {
            if (LimitsExceeded())
            {
                var elementsToRemove = base.Count - GetNumberOfElementsToKeep();
                if (elementsToRemove <= 0)
                {
                    elementsToRemove = 1;
                }

                foreach (var value in base.ToList().OrderBy(data => data.Value).Select(data => data.Value).Take(elementsToRemove))
                {
                    value.ExpireNow();
                }
            }

            base.RemoveOld();
        }
    }
}
