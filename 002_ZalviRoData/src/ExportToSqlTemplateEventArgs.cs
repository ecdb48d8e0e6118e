/*
 * Event argument types for the table-creation events. The base carries the connection, the
 * create-table args add helper, table name and transaction, and the post args add whether creation
 * succeeded.
 */
using System.Data;
namespace ZalviRo.Data
{
    public class ExportToSqlTemplateEventArgs
    {
        public IDbConnection Connection { get; set; }
    }

    public class CreateTableEventArgs : ExportToSqlTemplateEventArgs
    {
        public IExportToSqlHelper IExportToSqlHelper { get; set; }
        public string SqlTableName { get; set; }
        public IDbTransaction Transaction { get; set; }
    }
    public class PreCreateTableEventArgs : CreateTableEventArgs
    {
    }
    public class PostCreateTableEventArgs : CreateTableEventArgs
    {
        public bool Succeeded { get; set; }
    }
}
