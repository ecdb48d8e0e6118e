/*
 * Presents a project's queries as if they were tables. GetQueriesAsTables lists the queries of one
 * datasource as rows in the DDI tables layout. GetQueryColumns describes one query's columns in
 * the DDI columns layout. Both are static, read only from the ZalviRoProject, and do not use
 * Instance.
 */
using System.Data;
using DDIXLib;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.Data;

namespace ZalviRo.Data.Ddi.IDdi.BuilderModel.Metadata
{
    internal class BuilderModelTablesInfos
    {
        #region Singleton (Instance)
        public static BuilderModelTablesInfos Instance { get; set; }
        private BuilderModelTablesInfos() { }
        #endregion

        #region Queries As Tables
        
        public static DataTable GetQueriesAsTables(ZalviRoProject zalviroPrj, string datasource)
        {
            var queries = zalviroPrj.GetProjectQueries(datasource);

            // If the datasource has no queries, this still returns the table with its columns but
            // no rows.
            DataTable dt = Common.Helper.CreateDdiTablesDataTable();
            foreach (var query in queries)
            {
                DataRow dr = dt.NewRow();
                // The query name becomes the table path through AddDelimiter with no delimiters
                // passed.
                dr[Common.Helper.DDI_TABLE_DT_path] = ZalviRo.Data.Helper.AddDelimiter(query.Name);
                dr[Common.Helper.DDI_TABLE_DT_description] = query.Description;
                dt.Rows.Add(dr);
            }

            return dt;
        }

        public static DataTable GetQueryColumns(ZalviRoProject zalviroPrj, string QueryName)
        {
            DataTable dt = Common.Helper.CreateDdiColumnsDataTable();

            var zalviroQueryColumns = zalviroPrj.GetQueryColumns(QueryName);
            foreach (var zalviroCol in zalviroQueryColumns)
            {
                DataRow dr = dt.NewRow();
                dr[Common.Helper.DDI_COLUMN_DT_name] = zalviroCol.Name;
                // The raw field type goes in twice: cast to byte in the type column and unchanged
                // in seltype.
                dr[Common.Helper.DDI_COLUMN_DT_type] = (byte)zalviroCol.FieldType;
                dr[Common.Helper.DDI_COLUMN_DT_seltype] = zalviroCol.FieldType;
                dr[Common.Helper.DDI_COLUMN_DT_len] = zalviroCol.FieldLen;
                dr[Common.Helper.DDI_COLUMN_DT_dec] = zalviroCol.FieldDec;
                dr[Common.Helper.DDI_COLUMN_DT_comment] = zalviroCol.Description;

                // The SqlDbType mapped from the DDI field type gives the text for both the native
                // type name and the type text.
                var sqlDbType = Common.Helper.DDIDataType2SqlDbType(zalviroCol.FieldType);

                dr[Common.Helper.DDI_COLUMN_DT_nativetypename] = sqlDbType.ToString();

                dr[Common.Helper.DDI_COLUMN_DT_typetext] = sqlDbType.ToString();

                dt.Rows.Add(dr);
            }

            return dt;
        }

        #endregion
    }
}
