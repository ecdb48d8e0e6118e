/*
 * A COM-visible dual interface describing one exported table: a 64-bit row count, server, target
 * table, synonym and indexes, all readable and writable.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.TabularData.Ddi.IDdi
{
    [Guid("D03BC961-57BA-4470-B591-A7FC499E7C2E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ITDCExportedTable
    {
        Int64 NumberOfExportedRows { get; set; }
        String SqlServerName { get; set; }
        String TargetTable { get; set; }
        String Synonym { get; set; }
        String Indexes { get; set; }
    }
}
