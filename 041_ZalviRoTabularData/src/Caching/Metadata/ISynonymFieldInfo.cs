using ZalviRo.TabularData.Metadata;

namespace ZalviRo.TabularData.Caching.Metadata
{
    /// <summary>
    /// Marks the synonym control field, told apart from ordinary fields by the drivers.
    /// </summary>
    public interface ISynonymFieldInfo : IFieldInfo
    {
    }
}
