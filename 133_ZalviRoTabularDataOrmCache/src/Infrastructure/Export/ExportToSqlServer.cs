/*
 * SQL Server table writer that, once the base has created a table, runs the SQL of each index
 * marked CreateBeforePopulate against it, in list order.
 */
using ZalviRo.Data;
using ZalviRo.TabularData.OrmCache.Indexes;
using System.Data.SqlClient;

namespace ZalviRo.TabularData.OrmCache.Infrastructure.Export
{
    internal class ExportToSqlServer : global::ZalviRo.Data.ExportToSqlServer
    {
        SqlConnection _cnx;
        IIndexesDefinition _indexes;

        public ExportToSqlServer(SqlConnection cnx, IIndexesDefinition indexes) : base(cnx)
        {
            _cnx = cnx;
            _indexes = indexes;
        }

        /// <summary>
        /// Indexes run only when the base reports the table created and a definition set was given;
        /// the base result is returned unchanged.
        /// </summary>
        public override bool CreateTable(IExportToSqlHelper exportToSqlHelper, string sqlTableName)
        {
            bool b = base.CreateTable(exportToSqlHelper, sqlTableName);

            if (b && _indexes != null)
            {
                using (SqlCommand cmd = cnx.CreateCommand())
                {
                    // A timeout of 0 means no limit, so long index builds are not cut off.
                    cmd.CommandTimeout = 0;

                    foreach (IIndexDefinition idef in _indexes.Indexes)
                    {
                        if (idef.CreateBeforePopulate)
                        {
                            cmd.CommandText = idef.ToSql(sqlTableName);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }

            return b;
        }
    }
}
