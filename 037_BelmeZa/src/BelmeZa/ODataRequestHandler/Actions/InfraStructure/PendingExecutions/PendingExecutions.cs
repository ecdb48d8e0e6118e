/*
 * Tracks executions in a synchronized cache keyed by user, namespace, entity and parameters, so
 * callers with equal keys get the same value. GetOrCreatePendingExecutionsValue looks up or
 * creates a value under a lock. Each value holds a ManualResetEvent and an exception slot.
 * Disposing a value sets the event, and HasExpired returns true once the event is set.
 */
using ZalviRo.Core.Collections.Generic;
using ZalviRo.MS.OData.Data.Caching;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure.PendingExecutions
{
    class PendingExecutions : SynchronizedCache<PendingExecutionsKey, PendingExecutionsValue>
    {
        public PendingExecutions() : base(PendingExecutionsKey.EqualityComparer) { }

        public PendingExecutionsValue GetOrCreatePendingExecutionsValue(PendingExecutionsKey key)
        {
            // The lock makes lookup and insert one step, so two callers with the same key cannot
            // both create a value. It locks on the instance itself.
            lock (this)
            {
                var value = Lookup(key);

                if (value == null)
                {
                    value = new PendingExecutionsValue();

                    Set(key, value);
                }

                return value;
            }
        }
    }
    class PendingExecutionsKey
    {
        private static PendingExecutionsKeyEqualityComparer _equalityComparer =
            new PendingExecutionsKeyEqualityComparer();

        private class PendingExecutionsKeyEqualityComparer : IEqualityComparer<PendingExecutionsKey>
        {
            public bool Equals(PendingExecutionsKey x, PendingExecutionsKey y)
            {
                // Uses ordinal string equality on all four fields. The hash below treats null as
                // empty, which keeps equal keys hashing alike.
                return x.User == y.User && x.NameSpace == y.NameSpace && x.Entity == y.Entity && x.Parameters == y.Parameters;
            }

            public int GetHashCode(PendingExecutionsKey obj)
            {
                // XOR of the four string hashes. Keys with the same texts in swapped fields hash
                // alike but still compare unequal.
                return (obj.User ?? string.Empty).GetHashCode() ^ (obj.NameSpace ?? string.Empty).GetHashCode() ^ (obj.Entity ?? string.Empty).GetHashCode() ^ (obj.Parameters ?? string.Empty).GetHashCode();
            }
        }

        public static IEqualityComparer<PendingExecutionsKey> EqualityComparer
        {
            get
            {
                return _equalityComparer;
            }
        }

        public string User { get; set; }

        public string NameSpace { get; set; }

        public string Entity { get; set; }

        public string Parameters { get; set; }

        public PendingExecutionsKey(string user, string nameSpace, string entity, string parameters)
        {
            User = user;
            NameSpace = nameSpace;
            Entity = entity;
            Parameters = parameters;
        }

        /// <summary>
        /// Parameters are keyed by the ToString text of the values, so two sets that print the same
        /// share a key.
        /// </summary>
        public PendingExecutionsKey(string user, string nameSpace, string entity, IEntityParametersValues entityParametersValues) : this(user, nameSpace, entity, entityParametersValues.ToString()) { }
    }

    public class PendingExecutionsValue : ICacheExpiration
    {
        public System.Threading.ManualResetEvent FinishedEvent
        {
            get;
            set;
        }

        public System.Exception Ex
        {
            get;
            set;
        }

        private bool _disposed;

        public PendingExecutionsValue()
        {
            FinishedEvent = new System.Threading.ManualResetEvent(false);
        }
        ~PendingExecutionsValue()
        {
            Dispose();
        }

        public bool HasExpired()
        {
            // A zero-timeout wait checks whether the event is set without blocking.
            return FinishedEvent.WaitOne(0);
        }

        virtual public void Dispose()
        {
            if (!_disposed)
            {
                // Setting the event on dispose releases any thread waiting on FinishedEvent.
                FinishedEvent.Set();
                _disposed = true;
            }
        }
    }
}
