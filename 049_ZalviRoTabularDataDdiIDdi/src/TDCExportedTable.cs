/*
 * A COM-creatable class that implements ITDCExportedTable as plain auto-properties, with a factory
 * that copies an export event's fields into a new instance.
 */
using ZalviRo.TabularData.OrmCache;
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.TabularData.Ddi.IDdi
{

    [Guid("A772C23A-BC3F-415A-B602-A4169C0ED74E")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(ITDCExportedTable))]
    public class TDCExportedTable  : ITDCExportedTable
    {
        /// <summary>
        /// A public parameterless constructor lets COM clients create the class.
        /// </summary>
        public TDCExportedTable()
        {
        }

        /// <summary>
        /// Copies each field one to one, but Indexes goes through ToString. A null Indexes leaves
        /// the property null instead of throwing, while a null e throws NullReferenceException.
        /// </summary>
        public static TDCExportedTable FromDataExportedEventArgs( DataExportedEventArgs  e)
        {
            TDCExportedTable d = new TDCExportedTable()
            {
                NumberOfExportedRows = e.NumberOfExportedRows,
                SqlServerName = e.SqlServerName,
                TargetTable = e.TargetTable,
                Synonym = e.Synonym,
                Indexes = e.Indexes?.ToString()
            };

            return d;
        }
        public Int64 NumberOfExportedRows { get; set; }
        public string SqlServerName { get; set; }
        public string TargetTable { get; set; }
        public string Synonym { get; set; }
        public string Indexes { get; set; }

    }
}
