using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache.InfraStructure.PendingWrites
{
    /// <summary>
    /// Implements an in-process memory cache that holds a reference to all the
    /// data currently being written to the persistent cache (database or disk),
    /// so that concurrent readers can wait until the write has finished.
    /// </summary>
    internal class PendingCachedData : SynchronizedCache<long, PendingCachedVeltaTix>
    {
        /// <summary>
        /// Tracks entries being rewritten, keyed by the EntitiesParametersValue ID.
        /// </summary>
        public PendingCachedData() : base(null) { }

        public PendingCachedVeltaTix GetOrCreatePendingCachedVeltaTix(long entitiesParametersValues_ID)
        {
            PendingCachedVeltaTix result;
            // The lookup and the insert are done under one lock, so concurrent writers for the
            // same ID share a single pending value instead of replacing each other's.
            lock (this)
            {
                result = Lookup(entitiesParametersValues_ID);
                if (result == null)
                {
                    result = new PendingCachedVeltaTix();
                    Set(entitiesParametersValues_ID, result);
                }
            }
            return result;
        }
    }
}
