/*
 * Reads a whole cached table as a data reader. The base class creates the command on demand
 * through CreateCommand. Closing the reader releases the catalog reference held by its
 * AddRemoveReference and closes the provider's connection. The table path and the server name are
 * exposed through TablePath and DataSource.
 */
using System.Linq;
using ZalviRo.Data;
using System.Data;
using System.Data.SqlClient;
using ZalviRo.Data.Reader;
using ZalviRo.Data.Ddi.SqlServer;
using ZalviRo.D7Sql.Arguments.Execute.Export;

namespace ZalviRo.TabularData.OrmCache.Infrastructure
{
    internal class OrmCacheDbDataReader : DelayedDbDataReader, IAlreadyExportedInSqlServer, IOrmCacheDbDataReader
    {
        private IDbConnectionProvider _dbConnectionProvider;
        private AddRemoveReference _adr;

        public OrmCacheDbDataReader(IDbConnectionProvider dbConnectionProvider, string tablePath, AddRemoveReference adr) :
            base(CommandBehavior.CloseConnection)
        {
            _dbConnectionProvider = dbConnectionProvider;
            _adr = adr;

            this.SourceTable = tablePath;

            this.DataSource = dbConnectionProvider.GetSqlServerServerName();
        }

        ~OrmCacheDbDataReader()
        {
            this.Dispose(false);
        }

        protected override IDbCommand CreateCommand()
        {
            string sCmd = "select * from " + this.TablePath;
            IDbConnection cnn = _dbConnectionProvider.GetConnection(sCmd);
            IDbCommand cmd = cnn.CreateCommand();
            // A CommandTimeout of 0 puts no time limit on the select.
            cmd.CommandTimeout = 0;
            cmd.CommandText = sCmd;
            return cmd;
        }

        public string DataSource {
            get;
            private set;
        }

        public string TablePath {
            get {
                return this.SourceTable; 
            }
        }

        /// <summary>
        /// Each part is released once and then nulled, so both Close and the Dispose path can call
        /// this. The reference is released before the connection is closed.
        /// </summary>
        public override void Close()
        {
            if (_adr != null)
            {
                _adr.Dispose();
                _adr = null;
            }

            if (_dbConnectionProvider != null)
            {
                _dbConnectionProvider.CloseConnection();
                _dbConnectionProvider = null;
            }
        }

        /// <summary>
        /// The base dispose runs first, then Close releases the reference and the connection;
        /// through the finalizer, a reader that was never closed still gives up its reference this
        /// way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            this.Close();
        }
    }
}
