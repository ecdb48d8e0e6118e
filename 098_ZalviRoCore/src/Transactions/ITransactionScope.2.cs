/*
 * Declares a disposable transaction scope that is committed by calling Complete.
 */
using System;

namespace ZalviRo.Core.Transactions
{
    public interface ITransactionScope : IDisposable
    {
        void Complete();
    }
}
