/*
 * Gives an entity's rows as DataRows, a DbDataReader or a DataTable. RowsProviderWithDbDataReader
 * backs all three with one reader.
 */
using ZalviRo.TabularData.Metadata;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace ZalviRo.TabularData.Data
{
    public interface IRowsProvider : IDisposable
    {
        IEntity Entity { get; set; }

        IEnumerable<DataRow> AsEnumerable();

        DbDataReader AsDbDataReader(bool disposeRowsProviderAtDispose = true);
        DataTable AsDataTable();
    }
}
