/*
 * Marker field-info type for the special caching-mode parameter field.
 */
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.TabularData.Caching.Metadata
{
    class CachingFieldInfo : ZalviRo.TabularData.Metadata.FieldInfo, ICachingFieldInfo
    {
        public CachingFieldInfo() { }
    }
}
