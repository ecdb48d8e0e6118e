/*
 * Wraps a System.Transactions scope that joins the ambient transaction or starts a new one;
 * disposing without a prior Complete rolls the transaction back.
 */
using System.Transactions;

namespace ZalviRo.Core.Transactions
{
	public class RealTransactionScope : ITransactionScope
	{
		private TransactionScope _transactionScope;
		private bool _disposed = false;

		public RealTransactionScope()
			: this(System.Transactions.IsolationLevel.ReadCommitted)
		{
		}

		public RealTransactionScope(IsolationLevel isolationLevel)
		{
			_transactionScope = new System.Transactions.TransactionScope(
				TransactionScopeOption.Required,
				new System.Transactions.TransactionOptions()
				{
					IsolationLevel = isolationLevel
				});
		}

		public void Complete()
		{
			_transactionScope.Complete();
		}

		/// <summary>
		/// The flag turns later Dispose calls into no-ops, and nulling the field drops the wrapped
		/// scope once it is disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing && (_transactionScope != null))
				{
					_transactionScope.Dispose();
					_transactionScope = null;
				}
				_disposed = true;
			}
		}


		public void Dispose()
		{
			Dispose(true);
		}
	}
}
