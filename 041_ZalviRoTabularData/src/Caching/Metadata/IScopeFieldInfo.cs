using ZalviRo.TabularData.Metadata;

namespace ZalviRo.TabularData.Caching.Metadata
{
    /// <summary>
    /// Marks the scope control field, told apart from ordinary fields by the drivers.
    /// </summary>
    public interface IScopeFieldInfo : IFieldInfo
    {
    }
}
