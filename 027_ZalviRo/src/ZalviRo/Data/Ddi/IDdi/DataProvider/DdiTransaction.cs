using System;
using System.Data;
using System.Data.Common;


namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
	/// <summary>
	/// Represents a transaction on a DDI connection.
	/// </summary>
	/// <remarks>Transactions are not supported, so <see cref="Commit"/> and
	/// <see cref="Rollback"/> do nothing.</remarks>
    public class DdiTransaction : DbTransaction, IDbTransaction , IDisposable
    {
        #region Properties

        /// <summary>
        /// Specifies the <see cref="IsolationLevel"/> for this transaction.
        /// </summary>
        /// <value>The <see cref="IsolationLevel"/> for this transaction.</value>
        public override IsolationLevel IsolationLevel { get { return IsolationLevel.ReadCommitted; } }

        #endregion

        #region DdiTransaction Methods

        /// <summary>
        /// Commits the database transaction.
        /// </summary>
        public override void Commit()
        {
            // Does nothing - as there is no transaction supported
        }

        /// <summary>
        /// Rolls back a transaction from a pending state.
        /// </summary>
        public override void Rollback()
        {
            // Does nothing - as there is no transaction supported
        }

        /// <summary>
        /// Always null, so Connection is null as well, and Dispose never reaches Rollback.
        /// </summary>
        protected override DbConnection DbConnection { get { return null; } }

        /// <summary>
        /// Rollback does nothing, so disposing has no effect either way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // rollback if Dispose is called, and the transaction has not been committed.
            // this allows the 'using' syntax, to work in C#
            if (disposing && Connection != null)
                Rollback();
        }
        #endregion
    }
}
