using System;
using System.Data;
using System.Data.Common;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
    /// <summary>
    /// Placeholder transaction: Commit and Rollback do nothing and the isolation level is fixed.
    /// </summary>
    public class DdiTransaction : DbTransaction
    {
        public DdiTransaction() : base() { }

        public override IsolationLevel IsolationLevel
        {
            get
            {
                return IsolationLevel.ReadCommitted;
            }
        }

        public override void Commit()
        {
            // no error, not supported anymore
        }

        public override void Rollback()
        {
            // no error, not supported anymore
        }

        protected override DbConnection DbConnection
        {
            // Connection is the base property, which reads DbConnection; this placeholder
            // transaction is bound to no connection.
            get { return null; }
        }

        public new void Dispose()
        {
            Dispose(true);
            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Rollback does nothing, so disposing never undoes any work.
            if ((disposing) && (Connection != null))
                this.Rollback();
        }
    }
}
