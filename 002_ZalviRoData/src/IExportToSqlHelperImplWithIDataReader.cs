/*
 * Exposes an open IDataReader as an export source. The constructor derives a column schema from
 * the reader's fields up front, and GetDataReader hands back that same reader with its values
 * unchanged, so rows are read straight from it without a DataTable copy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalviRo.dordelix.Misc;
using ZalviRo.Data;
using ZalviRo.Data.DataColumnExtendedProperties;
using ZalviRo.Data.Reader;

namespace ZalviRo.Data
{
    public class IExportToSqlHelperImplWithIDataReader : IExportToSqlHelperImplBase, IExportToSqlHelper
    {
        private IDataReader reader;
        private DataColumnCollection columns;
        public IExportToSqlHelperImplWithIDataReader(IDataReader reader)
        {
            this.reader = reader;
            createColumns(); 
        }

        public DataColumnCollection Columns => columns;

        public IDataReader GetDataReader(IDataColumnExtraInfo[] iDataColumnsExtraInfo)
        {
            return reader;
        }

        private void createColumns()
        {
            columns = CreateColumns(reader);
        }

        /// <summary>
        /// Builds the columns in a throwaway DataTable, one per field and typed by GetFieldType.
        /// Repeated field names get a counter suffix, so fields Id, Id, Id become Id, Id (1), Id
        /// (2).
        /// </summary>
        public static DataColumnCollection CreateColumns(IDataReader reader)
        {
            // Readers that implement IDataReaderExtensions also supply a caption from any
            // non-blank comment and, for string columns, a MaxLength.
            IDataReaderExtensions idataReaderExtensions = reader as IDataReaderExtensions;
            DataTable dt = new DataTable();
            Dictionary<string, int> usedColumnNames = new Dictionary<string, int>();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i);
                string uniqueName = name;
                int j = 0;
                while(usedColumnNames.ContainsKey(uniqueName))
                {
                    uniqueName = name + " (" + (++j).ToString() + ")";
                }
                usedColumnNames[uniqueName] = 1;

                Type type = reader.GetFieldType(i);
                DataColumn dc;
                dc = dt.Columns.Add(uniqueName, type);
                if (idataReaderExtensions != null)
                {
                    string comment = idataReaderExtensions.GetComment(i);
                    if (!string.IsNullOrWhiteSpace(comment))
                    {
                        dc.Caption = comment;
                    }
                    if (dc.DataType == typeof(string))
                    {
                        dc.MaxLength = idataReaderExtensions.GetMaxLength(i);
                    }
                }
            }
            return dt.Columns;
        }

    }
}
