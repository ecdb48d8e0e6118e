/*
 * Exports every reader of a DataReaderSet into SQL tables, using one exporter per reader built by
 * createSqlExporter with the current MaxExportedRows. The exporter in use is kept in
 * currentExporter under a lock on this instance, so a Cancel set from another thread reaches it.
 * Each new exporter also starts with the stored cancel flag. Table names are quoted and, when a
 * prefix is given, placed under it.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace ZalviRo.Data.Reader.Reusable
{
    public class ExportIDataReaderSetToSql 
        : IExportIDataReaderSetToSql
    {
        private IExportToSql currentExporter;
        private bool cancel;
        protected IDbConnection cnx;


        public bool Cancel
        {
            get { return this.cancel; }
            set { 
                this.cancel = value;
                lock (this)
                {
                    if (this.currentExporter != null)
                    {
                        this.currentExporter.Cancel = this.cancel;
                    }
                }
            }
        }

        public ExportIDataReaderSetToSql(IDbConnection cnx)
        {
            this.cnx = cnx;
        }

        public void Export(DataReaderSet ds, bool willReuseReaders, string prefix, Enum options_enum)
        {
            // The loose Enum parameter is unboxed to the template's Options type before it is
            // handed to each exporter.
            var options = (ExportToSqlTemplateBase<System.Data.IDbConnection, System.Data.IDbCommand>.Options)options_enum;

            foreach (var iDataReader in ds.Readers)
            {
                var exporter = this.createSqlExporter();
                
                // The loop never checks cancel itself; a set flag is only passed on to each
                // remaining exporter.
                exporter.Cancel = this.cancel;
                lock (this)
                {
                    currentExporter = exporter;
                }
                try
                {
                    var tableName = Helper.QuoteSqlServerIdentifier(iDataReader.TableName);
                    if (prefix != null && "" != prefix)
                    {
                        tableName = Helper.BuildPath(prefix, tableName, '.', true);
                    }



                    var helper = new IExportToSqlHelperImpl(iDataReader, willReuseReaders);
                    
                    exporter.Export(helper, tableName, options);
                }
                finally
                {
                    // This is cleared even when the export throws, so a later Cancel does not
                    // reach a finished exporter.
                    lock (this)
                    {
                        this.currentExporter = null;
                    }
                }
            }
        }


        public int MaxExportedRows
        {
            get;
            set;
        }

        protected virtual IExportToSql createSqlExporter()
        {
            var ret = new ExportToSql(this.cnx);
            ret.MaxExportedRows = this.MaxExportedRows;
            return ret;
        }
    }

    public class ExportIDataReaderSetToSqlServer : ExportIDataReaderSetToSql
    {
        public ExportIDataReaderSetToSqlServer(System.Data.IDbConnection cnx)
            : base(cnx)
        {
        }

        protected override IExportToSql createSqlExporter()
        {
            // Throws InvalidCastException unless the connection given to the constructor is a
            // SqlConnection.
            var ret = new ExportToSqlServer((System.Data.SqlClient.SqlConnection)this.cnx);
            ((IExportToSql)ret).MaxExportedRows = this.MaxExportedRows;
            return ret;
        }
    }
}
