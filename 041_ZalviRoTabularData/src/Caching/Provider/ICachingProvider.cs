using ZalviRo.TabularData.Metadata;
using ZalviRo.TabularData.Provider;

namespace ZalviRo.TabularData.Caching.Provider
{
    /// <summary>
    /// Interface for a provider with an active cache. Serves as the base interface for any caching provider.
    /// </summary>
    public interface ICachingProvider : IProvider
    {
        /// <summary>
        /// Provider used under the hood.
        /// </summary>
        IProvider UnderlyingProvider { get; }

        /// <summary>
        /// Flags that decide, for example, whether the index and synonym parameters are honoured.
        /// </summary>
        CachingFeatures CachingFeatures { get; }

        /// <summary>
        /// Sets the entities provider this provider uses.
        /// </summary>
        void SetEntitiesProvider(IEntitiesProvider entitiesProvider);
    }

    /// <summary>
    /// List of caching features
    /// </summary>
    [System.Flags]
    public enum CachingFeatures
    {
        /// <summary>
        /// Composite values are OR combinations of the single bits, so test them with HasFlag.
        /// </summary>
        Zero            = 0x00,
        Entities        = 0x1,  // Caches entities
        Fields          = 0x2,  // Caches fields
        Data            = 0x4,  // Caches data

        /// <summary>
        /// The combined members below are unions of the single flags, with no meaning of their own.
        /// </summary>
        Metadata = Entities | Fields, // 0x3
        MetadataAndData = Entities | Fields | Data, // 0x7
        /// <summary>
        /// The Indexes and Synonyms bits only take effect through the ORM data cache, which drops
        /// those parameters when the bit is missing.
        /// </summary>
        EnableDatabaseStorage = 0x8,
        MetadataAndDataDB = Entities | Fields | Data | EnableDatabaseStorage, // 0xF
        Indexes = 0x10,
        MetadataAndDataDBI = Entities | Fields | Data | EnableDatabaseStorage | Indexes, // 0x1F
        Synonyms = 0x20,
        MetadataAndDataDBS = Entities | Fields | Data | EnableDatabaseStorage | Synonyms, // 0x2F
        MetadataAndDataDBIS = Entities | Fields | Data | EnableDatabaseStorage | Indexes | Synonyms, // 0x3F
    }
}
