using System;
using System.Data;
using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.Google.BigQuery.InfraStructure.PageTokens;

using GB2 = Google.Apis.Bigquery.v2;

namespace ZalviRo.Google.BigQuery.Schema
{
    /// <summary>
    /// One row per table of a dataset, fetched page by page. The size, row count and time columns
    /// are filled by IBQService.GetTables when details are asked for.
    /// </summary>
    public class TablesDataTable : DataTable
    {
        public TablesDataTable()
        {
            TableName = "TablesTable";
            Columns.Add(Misc.IdColumnName, typeof(string));
            Columns.Add(Misc.ProjectIdColumnName, typeof(string));
            Columns.Add(Misc.DataSetNameColumnName, typeof(string));
            Columns.Add(Misc.TableNameColumnName, typeof(string));
            Columns.Add(Misc.TableCommentColumnName, typeof(string));
            Columns.Add(Misc.KindColumnName, typeof(string));
            Columns.Add(Misc.TableReferenceColumnName, typeof(object));
            Columns.Add(Misc.NumBytesColumnName, typeof(long));
            Columns.Add(Misc.NumRowsColumnName, typeof(long));
            Columns.Add(Misc.CreationTimeColumnName, typeof(DateTime));
            Columns.Add(Misc.LastModifiedTimeColumnName, typeof(DateTime));
        }

        /// <summary>
        /// The dataset is either "project:dataset" (or "project.dataset") or a dataset of projectId,
        /// then of the service's default project.
        /// </summary>
        internal TablesDataTable(IBQService bqService, string datasetOrProjectIdAndDataSet, string projectId, int maxRows) : this()
        {
            GB2.BigqueryService bqs = bqService.BigqueryServiceProvider.GetBigQuery();
            var dref = Ids.GetDatasetReference(datasetOrProjectIdAndDataSet, projectId, bqService.ProjectId);
            var pagerTokenWrapper = new PageTokenWrapperHlp<GB2.Data.TableList, GB2.Data.TableList.TablesData>(
                new TablesRequest(bqs.Tables.List(dref.ProjectId, dref.DatasetId)), maxRows);
            foreach (var td in pagerTokenWrapper.AsEnumerable())
            {
                DataRow nrow = NewRow();
                nrow[Misc.IdColumnName] = Data.Helper.DBNullIfNull(td.Id, false);
                nrow[Misc.ProjectIdColumnName] = Data.Helper.DBNullIfNull(td.TableReference.ProjectId, false);
                nrow[Misc.DataSetNameColumnName] = Data.Helper.DBNullIfNull(td.TableReference.DatasetId, false);
                nrow[Misc.TableNameColumnName] = Data.Helper.DBNullIfNull(td.TableReference.TableId, false);
                nrow[Misc.TableCommentColumnName] = Data.Helper.DBNullIfNull(td.FriendlyName, false);
                nrow[Misc.KindColumnName] = Data.Helper.DBNullIfNull(td.Kind, false);
                nrow[Misc.TableReferenceColumnName] = Data.Helper.DBNullIfNull(td.TableReference, false);
                Rows.Add(nrow);
            }
        }
    }
}
