/*
 * Describes where a table already lives on a SQL server.
 */
using System;

namespace ZalviRo.D7Sql.Arguments.Execute.Export
{
    public interface IAlreadyExportedInSqlServer
    {
        String TablePath { get; }
        String DataSource { get; }

    }
}
