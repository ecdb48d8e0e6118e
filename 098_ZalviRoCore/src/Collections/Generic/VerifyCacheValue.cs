/*
 * Judges a cached entry against one fixed value: HasExpired ignores the key and reports expired
 * whenever the stored comparer finds the entry's value different from that value.
 */
using System.Collections.Generic;

namespace ZalviRo.Core.Collections.Generic
{
    public class VerifyCacheValue<TKey, TValue> : IVerifyCacheValue<TKey, TValue>
    {
        private IEqualityComparer<TValue> comparer;
        private TValue valueToCompare;
                
        public VerifyCacheValue(TValue valueToCompare, IEqualityComparer<TValue> comparer)
        {
            this.comparer = comparer;
            this.valueToCompare = valueToCompare;
        }

        #region IVerifyCacheReferenceValue<TKey,TValue> Members

        public bool HasExpired(TKey key, TValue val)
        {
            return !comparer.Equals(valueToCompare, val);            
        }

        #endregion
    }
}
