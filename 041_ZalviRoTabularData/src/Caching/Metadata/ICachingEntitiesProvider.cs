namespace ZalviRo.TabularData.Caching.Metadata
{
    /// <summary>
    /// Interface for a provider with an active cache for entities.
    /// </summary>
    public interface ICachingEntitiesProvider
    {
        /// <summary>
        /// Remove list of entities associated with the path from the cache.
        /// </summary>
        /// <param name="path"></param>
        void RemoveEntitiesListFromCache(string path);
    }
}
