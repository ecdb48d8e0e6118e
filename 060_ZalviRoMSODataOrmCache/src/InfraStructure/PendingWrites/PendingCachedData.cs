using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache.InfraStructure.PendingWrites
{
    /// <summary>
    /// Caches pending 
    /// </summary>
    internal class PendingCachedData : SynchronizedCache<long, PendingCachedVeltaTix>
    {
        /// <summary>
        /// Returns the one pending entry for a key, creating it if absent. The lock makes lookup
        /// and insert a single step, so threads with the same ID share one entry and one
        /// FinishedEvent.
        /// </summary>
        public PendingCachedVeltaTix GetOrCreatePendingCachedVeltaTix(long entitiesParametersValues_ID)
        {
            // NOTE -SHOULD LOCK - Lock used to avoid multiple thread to add simultaneously
            lock (this)
            {
                var pendingCachedVeltaTix = Lookup(entitiesParametersValues_ID);
                if (pendingCachedVeltaTix == null)
                {
                    pendingCachedVeltaTix = new PendingCachedVeltaTix();
                    // Don't need to set expiration date as the data when reading back from database
                    // will automaticaly teset if data is to be expired. If not accessed again, this will 
                    // expire after at least one minute. This is to ensure cleanup in the intance the caller
                    // never resume.
                    Set(entitiesParametersValues_ID, pendingCachedVeltaTix);
                }
                return pendingCachedVeltaTix;
            }
        }
    }
}
