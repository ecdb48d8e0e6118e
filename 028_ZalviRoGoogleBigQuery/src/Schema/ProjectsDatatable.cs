using System.Data;
using ZalviRo.Google.BigQuery.InfraStructure.PageTokens;

using GB2 = Google.Apis.Bigquery.v2;

namespace ZalviRo.Google.BigQuery.Schema
{
    /// <summary>
    /// One row per project the account can see, fetched page by page.
    /// </summary>
    public class ProjectsDatatable : DataTable
    {
        public ProjectsDatatable()
        {
            TableName = "ProjectsTable";
            Columns.Add(Misc.IdColumnName, typeof(string));
            Columns.Add(Misc.ProjectIdColumnName, typeof(string));
            Columns.Add(Misc.ProjectCommentColumnName, typeof(string));
            Columns.Add(Misc.KindColumnName, typeof(string));
        }

        internal ProjectsDatatable(IBQService bqService, int maxRows) : this()
        {
            GB2.BigqueryService bqs = bqService.BigqueryServiceProvider.GetBigQuery();
            var pagerTokenWrapper = new PageTokenWrapperHlp<GB2.Data.ProjectList, GB2.Data.ProjectList.ProjectsData>(new ProjectsRequest(bqs.Projects.List()), maxRows);
            // Id, ProjectId, Comment, Kind, in the order of the parameterless constructor.
            foreach (var pd in pagerTokenWrapper.AsEnumerable())
            {
                DataRow nrow = NewRow();
                nrow[0] = Data.Helper.DBNullIfNull(pd.Id, false);
                nrow[1] = Data.Helper.DBNullIfNull(pd.ProjectReference == null ? pd.Id : pd.ProjectReference.ProjectId, false);
                nrow[2] = Data.Helper.DBNullIfNull(pd.FriendlyName, false);
                nrow[3] = Data.Helper.DBNullIfNull(pd.Kind, false);
                Rows.Add(nrow);
            }
        }
    }
}
