/*
 * Keeps one PendingExecutionsValue per user, namespace, entity and parameter text, in a cache
 * keyed with the key type's own equality comparer.
 */
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.Core.Collections.Generic;
using System.Collections.Generic;
using System.Linq;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure.PendingExecutions
{
    class PendingExecutions : SynchronizedCache<PendingExecutionsKey, PendingExecutionsValue>
    {
        public PendingExecutions()
            : base(PendingExecutionsKey.EqualityComparer)
        {
        }

        public PendingExecutionsValue GetOrCreatePendingExecutionsValue(PendingExecutionsKey key)
        {
            // The lock makes the lookup and the insert a single step, so two callers with equal
            // keys receive the same value instead of each creating one.
            lock (this)
            {
                PendingExecutionsValue result = Lookup(key);
                if (result == null)
                {
                    result = new PendingExecutionsValue();
                    Set(key, result);
                }
                return result;
            }
        }
    }
}
