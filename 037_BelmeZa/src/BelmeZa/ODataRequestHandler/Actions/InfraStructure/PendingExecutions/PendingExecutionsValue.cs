/*
 * Tracks one running execution: an event that is set when the execution ends, and the exception it
 * raised, if any. Once the event is set, HasExpired reports true.
 */
using System.Threading;
using System;
using ZalviRo.Core.Collections.Generic;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure.PendingExecutions
{
    public class PendingExecutionsValue : ICacheExpiration, IDisposable
    {
        public ManualResetEvent FinishedEvent { get; set; }
        public Exception Ex { get; set; }

        public PendingExecutionsValue()
        {
            this.FinishedEvent = new ManualResetEvent(false);
        }

        ~PendingExecutionsValue()
        {
            Dispose();
        }

        public bool HasExpired()
        {
            // Polls without waiting: a zero timeout returns the event's current state at once.
            return this.FinishedEvent.WaitOne(0);
        }

        private bool _disposed = false;
        public virtual void Dispose()
        {
            if (!_disposed)
            {
                FinishedEvent.Set();
                _disposed = true;
            }
        }
    }
}
