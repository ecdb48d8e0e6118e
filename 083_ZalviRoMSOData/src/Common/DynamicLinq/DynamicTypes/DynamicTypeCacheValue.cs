/*
 * Wraps a generated type's information as a cache entry whose HasExpired always returns false, so
 * the entry never reports itself as stale.
 */
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Linq.Dynamic;

namespace ZalviRo.MS.OData.Common.DynamicLinq.DynamicTypes
{
    public class DynamicTypeCacheValue : ICacheExpiration
    {
        public ITypeInformation TypeInformation { get; private set; }

        public DynamicTypeCacheValue(ITypeInformation typeInformation)
        {
            this.TypeInformation = typeInformation;
        }

        public bool HasExpired()
        {
            return false;
        }
    }
}
