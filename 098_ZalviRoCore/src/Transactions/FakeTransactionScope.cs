using System.Transactions;
namespace ZalviRo.Core.Transactions
{
	/// <summary>
	/// No-op scope for code paths that run without a transaction; Complete and Dispose do nothing.
	/// </summary>
	public class FakeTransactionScope : ITransactionScope
	{
		public FakeTransactionScope()
			: this(System.Transactions.IsolationLevel.ReadCommitted)
		{
		}

		/// <summary>
		/// The isolation level is accepted only to match the real scope's constructor and is
		/// ignored.
		/// </summary>
		public FakeTransactionScope(IsolationLevel isolationLevel)
		{
			// le levle d'isolation n'est que du dummy...
			// pour un TransactionScope Fake, le niveau d'isolation est
			// dans la plupart des cas inutile (en admettant qu'il en soit meme un...).
		}

		public void Complete()
		{
		}

		public void Dispose()
		{
		}
	}
}
