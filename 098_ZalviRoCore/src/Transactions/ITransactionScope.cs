/*
 * Transaction scope contract: Complete marks success, and Dispose ends the scope.
 */
using System;
using System.Transactions;


namespace ZalviRo.Core.Transactions
{
	public interface ITransactionScope : IDisposable
	{
		void Complete();
	}
}
