using System.Threading;
using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache.InfraStructure.PendingWrites
{
    /// <summary>
    /// Implements a poor man's cache buster
    /// </summary>
    internal class PendingCachedVeltaTix : ICacheExpiration
    {
        public PendingCachedVeltaTix()
        {
            FinishedEvent = new ManualResetEvent(false);
        }


        public ManualResetEvent FinishedEvent { get; set; }


        public bool HasExpired()
        {
            // has expired if we are finished with the re-write
            return FinishedEvent.WaitOne(0);
        }
    }
}
