/*
 * Marker field-info type for the special index-definition parameter field.
 */
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.TabularData.Caching.Metadata
{
    class IndexFieldInfo : ZalviRo.TabularData.Metadata.FieldInfo, IIndexFieldInfo
    {
        public IndexFieldInfo() { }
    }
}
