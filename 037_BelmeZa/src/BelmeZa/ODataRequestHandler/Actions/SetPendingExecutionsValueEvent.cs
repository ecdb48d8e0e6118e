/*
 * Action that signals a pending execution's finished event once in Execute and again on the first
 * Dispose, so waiters are released even if Execute never runs. A null value makes both steps do
 * nothing.
 */
using System;
using System.Web;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure.PendingExecutions;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class SetPendingExecutionsValueEvent : IAction, IDisposable
    {
        private PendingExecutionsValue _pendingExecutionsValue;

        private bool _disposed;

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

        public virtual void Dispose()
        {
            // The _disposed flag keeps the finalizer's later call from signalling again after an
            // explicit Dispose.
            if (!_disposed)
            {
                if (_pendingExecutionsValue != null)
                    _pendingExecutionsValue.FinishedEvent.Set();
                _disposed = true;
            }
        }
    }
}
