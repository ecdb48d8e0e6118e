using ZalviRo.TabularData.Metadata;

namespace ZalviRo.TabularData.Caching.Metadata
{
    /// <summary>
    /// Marks the index control field, told apart from ordinary fields by the drivers.
    /// </summary>
    public interface IIndexFieldInfo : IFieldInfo
    {
    }
}
