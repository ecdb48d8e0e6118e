/*
 * Exposes a DataTable as an export source. Before the first reader is handed out, it rewrites
 * every row of each column whose extra info treats strings as Date or Time with the base class's
 * converted value, so the caller's DataTable itself changes. A flag makes this rework run only
 * once per helper instance, and later GetDataReader calls return a fresh reader over rows that are
 * already converted.
 */
using System;
using System.Data;
using ZalviRo.dordelix.Misc;
using ZalviRo.Data;
using ZalviRo.Data.DataColumnExtendedProperties;
using ZalviRo.Data.Reader;

namespace ZalviRo.Data
{
    public class IExportToSqlHelperImplWithDataTable : IExportToSqlHelperImplBase, IExportToSqlHelper
    {
        private DataTable dt;
        /// <summary>
        /// Set after the first rework so that a second GetDataReader call does not convert the
        /// rewritten strings again.
        /// </summary>
        private bool columnsReworked = false;

        public IExportToSqlHelperImplWithDataTable(DataTable dt)
        {
            this.dt = dt;
        }

        public DataColumnCollection Columns => dt.Columns;

        public bool HasRows => dt.Rows.Count != 0;

        public IDataReader GetDataReader(IDataColumnExtraInfo[] iDataColumnsExtraInfo)
        {
            if (!this.columnsReworked)
            {
                reworkColumns(iDataColumnsExtraInfo);
                this.columnsReworked = true;
            }
            return dt.CreateDataReader();
        }

        /// <summary>
        /// Extra info is read from each column through IUpdateDataColumnDefaultImpl.GetExtraInfo;
        /// columns without it, or with any other treatment, are left untouched.
        /// </summary>
        void reworkColumns(IDataColumnExtraInfo[] iDataColumnsExtraInfos)
        {
            DataColumnCollection columns = this.Columns;
            for (int i=0; i < columns.Count; i++)
            {
                DataColumn dataColumn = columns[i];
                IDataColumnExtraInfo iDataColumnExtraInfo = IUpdateDataColumnDefaultImpl.GetExtraInfo(dataColumn);
                if (iDataColumnExtraInfo != null)
                {
                    switch (iDataColumnExtraInfo.TreatStringAs)
                    {
                        case TreatStringAsEnum.Date:
                        case TreatStringAsEnum.Time:
                            // A length of 32 leaves room for the 23-character yyyy-MM-dd
                            // HH:mm:ss.fff text that the base conversion produces.
                            this.Columns[i].MaxLength = 32;
                            DataRowCollection dataRowCollection = this.dt.Rows;
                            for (int rowIndex = 0; rowIndex < dataRowCollection.Count; rowIndex++)
                            {
                                object obj = convertDataTableValueToObjectForParameter(iDataColumnExtraInfo, dataRowCollection[rowIndex][i], i);
                                // A null conversion result is stored as DBNull, so the cell reads
                                // as SQL NULL.
                                if (obj == null)
                                {
                                    dataRowCollection[rowIndex][i] = DBNull.Value;
                                }
                                else
                                {
                                    dataRowCollection[rowIndex][i] = obj;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }
}
