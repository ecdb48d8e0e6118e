/*
 * A disposable transaction scope with a Complete call.
 */
using System;
using System.Transactions;

using IsolationLevel = System.Transactions.IsolationLevel;

namespace ZalviRo.Core.Transactions
{
    public interface ITransactionScope : IDisposable
    {
        void Complete();
    }
}
