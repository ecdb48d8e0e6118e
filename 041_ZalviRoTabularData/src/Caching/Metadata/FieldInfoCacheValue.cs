/*
 * Holds a cached field array together with its entity. The entry counts as expired once its TTL
 * passes or the entity reports itself dirty, whichever comes first.
 */
using ZalviRo.Core.Collections.Generic;
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.TabularData.Caching.Metadata
{
    class FieldInfoCacheValue : CacheExpiration<string, FieldInfoCacheValue>
    {
        IEntity _entity;

        public IFieldInfo[] Fields { get; set; }

        public FieldInfoCacheValue(IFieldInfo[] fields, double ttlInMinutes, IEntity entity) : base(ttlInMinutes, 0) {
            Fields = fields;
            _entity = entity;
        }

        public override bool HasExpired()
        {
            return base.HasExpired() | _entity.IsDirty();
        }
    }
}
