using ZalviRo.TabularData.Metadata;

namespace ZalviRo.TabularData.Caching.Metadata
{
    /// <summary>
    /// Marks the caching control field, told apart from ordinary fields by the drivers.
    /// </summary>
    public interface ICachingFieldInfo : IFieldInfo
    {
    }
}
