namespace ZalviRo.TabularData.OrmCache
{
    /// <summary>
    /// State of a cache catalog entry (CacheCatalog.State), numbered in the order the cache lists them.
    /// </summary>
    public enum CacheCatalogState
    {
        Valid = 0,
        PendingForCleanup = 1,
        PendingForDelete = 2,
        InitInProgress = 3,
        InitAborted = 4,
    }
}
