/*
 * Action that sets the FinishedEvent of a PendingExecutionsValue when executed and again when
 * disposed or finalized, so the event ends up set even if Execute never runs; a null value makes
 * every call a no-op.
 */
using System;
using System.Web;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure.PendingExecutions;

namespace BelmeZa.ODataRequestHandler.Actions
{
    //
    // Synchronization based in PendingExecutions
    //
    public class SetPendingExecutionsValueEvent : IAction, IDisposable
    {
        private PendingExecutionsValue _pendingExecutionsValue;
        
        public SetPendingExecutionsValueEvent(PendingExecutionsValue pendingExecutionsValue)
        {
            _pendingExecutionsValue = pendingExecutionsValue;
        }
        ~SetPendingExecutionsValueEvent()
        {
            Dispose();
        }

        public void Execute(HttpContext context)
        {
            if (_pendingExecutionsValue != null)
                _pendingExecutionsValue.FinishedEvent.Set();
        }

        private bool _disposed;
        /// <summary>
        /// _disposed limits the Dispose path, which the finalizer also reaches, to one signal;
        /// Execute does not check it, so after Execute the event can be set a second time here.
        /// </summary>
        public virtual void Dispose()
        {
            if (!_disposed)
            {
                if (_pendingExecutionsValue != null)
                    _pendingExecutionsValue.FinishedEvent.Set();

                _disposed = true;
            }
        }
    }
}
