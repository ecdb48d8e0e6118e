/*
 * Wraps the library exporter of a reader set so each export is timed and logged, and picks the
 * table writer by connection type. Export calls the base export and logs elapsed seconds in a
 * finally block, so a failed export still logs. createSqlExporter gives a SQL Server connection
 * the index-aware ExportToSqlServer and keeps it in SqlExporter; other connections get the plain
 * exporter and SqlExporter is left as it was.
 */
using ZalviRo.Data.Reader.Reusable;
using ZalviRo.TabularData.OrmCache.Indexes;
using log4net;
using System;
using System.Data;
using System.Data.SqlClient;

namespace ZalviRo.TabularData.OrmCache.Infrastructure.Export
{
    internal class ExportIDataReaderSetToSqlServer : global::ZalviRo.Data.Reader.Reusable.ExportIDataReaderSetToSqlServer
    {
        IIndexesDefinition _indexes;
        ILog _log;

        public ExportToSqlServer SqlExporter { get; private set; }

        public ExportIDataReaderSetToSqlServer(IDbConnection cnx, IIndexesDefinition indexes, ILog log) 
            : base(cnx)
        {
            _indexes = indexes;
            _log = log;
        }

        /// <summary>
        /// new hides the base Export, so a call through a base-typed reference skips the timing and
        /// logging.
        /// </summary>
        public new void Export(DataReaderSet ds, bool willReuseReaders, string prefix, Enum options_enum)
        {
            int export_start_tick = Environment.TickCount;

            try
            {
                base.Export(ds, willReuseReaders, prefix, options_enum);
            }
            finally
            {
                // TickCount is in milliseconds: a start of 1000 and end of 3500 give 2.5 seconds.
                double export_seconds = ((Environment.TickCount - export_start_tick) / 1000.0);

                if (_log != null)
                    _log.InfoFormat("Export finished in {0} seconds", export_seconds);
            }
        }

        protected override global::ZalviRo.Data.IExportToSql createSqlExporter()
        {
            // Another database than SQL Server (SQLite) takes the plain ADO.NET exporter.
            if (!(cnx is SqlConnection))
            {
                var plain = new global::ZalviRo.Data.ExportToSql(cnx);
                ((global::ZalviRo.Data.IExportToSql)plain).MaxExportedRows = MaxExportedRows;
                return plain;
            }

            ExportToSqlServer o = new ExportToSqlServer((SqlConnection) cnx, _indexes);

            o.MaxExportedRows = MaxExportedRows;

            SqlExporter = o;

            return o;
        }
    }
}
