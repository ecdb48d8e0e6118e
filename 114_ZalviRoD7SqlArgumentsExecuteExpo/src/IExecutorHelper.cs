/*
 * Supplies the staging connection and the exported-table path prefix.
 */
using System;
using System.Data.Common;

namespace ZalviRo.D7Sql.Arguments.Execute.Export
{
    public interface IExecutorHelper
    {
        DbConnection GetConnection();

        String GetPathPrefixForExportedTable();
    }
}
