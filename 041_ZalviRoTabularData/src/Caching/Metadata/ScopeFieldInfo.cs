/*
 * Marker field-info type for the special caching-scope parameter field.
 */
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.TabularData.Caching.Metadata
{
    class ScopeFieldInfo : ZalviRo.TabularData.Metadata.FieldInfo, IScopeFieldInfo
    {
        public ScopeFieldInfo() { }
    }
}
