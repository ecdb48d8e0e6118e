/*
 * Adapts an in-memory DataTable to the shared SQL export template by wrapping it in a
 * DataTable-backed export helper and running the export through the base class's startExport.
 */
using System.Data;
using ZalviRo.dordelix.Misc;
using ZalviRo.Data;
using ZalviRo.Data.DataColumnExtendedProperties;
using ZalviRo.Data.Reader;

namespace ZalviRo.Data
{
    public class ExportDataTableToSqlTemplateBase<TDbConnection, TDbCommand> : ExportToSqlTemplateBase<TDbConnection, TDbCommand>
        where TDbConnection : IDbConnection
        where TDbCommand : IDbCommand
    {
        public ExportDataTableToSqlTemplateBase(TDbConnection cnx) : base(cnx)
        {
        }


        protected bool startExport(DataTable dt, string sqlTableName, Options options)
        {
            // A new helper is made for each call, so its one-time column conversion is tied to
            // this table and this export.
            IExportToSqlHelperImplWithDataTable exportToSqlHelper= new IExportToSqlHelperImplWithDataTable(dt);
            return base.startExport(exportToSqlHelper, sqlTableName, options);
        }

    }
}
