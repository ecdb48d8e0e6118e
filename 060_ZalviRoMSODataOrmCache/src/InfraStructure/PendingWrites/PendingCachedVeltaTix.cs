/*
 * Cache entry whose expiry is tied to a manual-reset event: it counts as expired once
 * FinishedEvent is set.
 */
using System.Threading;
using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache.InfraStructure.PendingWrites
{
    internal class PendingCachedVeltaTix : ICacheExpiration
    {
        public ManualResetEvent FinishedEvent { get; set; }

        public PendingCachedVeltaTix() { FinishedEvent = new ManualResetEvent(false); }

        public bool HasExpired()
        {
            // A zero timeout only polls the event state, without blocking.
            return FinishedEvent.WaitOne(0);
        }
    }
}
