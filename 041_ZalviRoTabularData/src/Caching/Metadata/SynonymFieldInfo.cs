/*
 * Marker field-info type for the special table-synonym parameter field.
 */
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.TabularData.Caching.Metadata
{
    class SynonymFieldInfo : ZalviRo.TabularData.Metadata.FieldInfo, ISynonymFieldInfo
    {
        public SynonymFieldInfo() { }
    }
}
