using Xunit;

namespace Backend.Tests
{
    /// <summary>The OData cache's connection string is static: its test classes run one at a time, after the parallel ones.</summary>
    [CollectionDefinition("OData cache", DisableParallelization = true)]
    public class ODataCacheCollection
    {
    }
}
