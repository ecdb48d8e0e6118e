/*
 * Turns a BigQuery table-data list request into a lazy sequence of row pages, running the same
 * request again with each returned page token until a page has no token or no rows.
 */
using System.Collections.Generic;
using Google.Apis.Bigquery.v2;

namespace ZalviRo.Google.BigQuery.InfraStructure.PageTokens
{
    /// <summary>
    /// Automatically adjusts the pageToken to show all the data.
    /// </summary>
    class TableDataRequest : IRequest<global::Google.Apis.Bigquery.v2.Data.TableDataList, global::Google.Apis.Bigquery.v2.Data.TableRow>
    {
        private TabledataResource.ListRequest lst;

        public TableDataRequest(TabledataResource.ListRequest lst)
        {
            this.lst = lst;
        }

        public IEnumerable<IResponse<global::Google.Apis.Bigquery.v2.Data.TableRow>> AsEnumerable()
        {
            var lst2 = this.lst.Execute();
            while(lst2 != null)
            {
                if (lst2.Rows == null) yield break;
                yield return new TableDataResponse(lst2);
                // The table-data response carries its continuation in PageToken, not in
                // NextPageToken as the jobs, projects and tables lists do.
                if (lst2.PageToken == null) yield break;
                this.lst.PageToken = lst2.PageToken;
                lst2 = this.lst.Execute();
            }
        }
    }
}
