using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ZalviRo.Data.Objects
{
    public class MapType2ReferenceDataTable :
        Dictionary<System.Type, DataTable>
    {
        // build a datatable for a type and the for the table name in the
        // structure of an expanded DataSet.
        public System.Data.DataTable GetDataTableFromTypeAndTableName(System.Type type, string path)
        {
            // Clone copies the schema without rows, so the cached table stays unchanged. Column 1
            // is renamed, so every cached table needs at least two columns.
            DataTable dt = this[type].Clone();
            dt.Columns[1].ColumnName = BuildForeignKeyNameFromChildName(path);
            return dt;
        }

        // build a foreign key for for the table name in the
        // structure of an expanded DataSet.
        public static string BuildForeignKeyNameFromChildName(string path)
        {
            string[] splitNames = ZalviRo.Data.ObjectToDataSet.SplitPath(path);
            string foreignName = "";
            for (int i = 0; i < splitNames.Count() - 1; ++i)
            {
                foreignName = ZalviRo.Data.ObjectToDataSet.BuildName(foreignName, splitNames[i]);
            }
            if ("" != foreignName)
            {
                foreignName = ZalviRo.Data.Helper.BuildIdName(foreignName);
            }
            else
            {
                foreignName = ZalviRo.Data.Helper.NullIdColumn;
            }
            return foreignName;
        }
    }
}
