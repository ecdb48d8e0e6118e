/*
 * Turns a BigQuery tables list request into a lazy sequence of pages, running the same request
 * again with each next-page token until a page has no token or no tables.
 */
using System.Collections.Generic;
using Google.Apis.Bigquery.v2;
using static Google.Apis.Bigquery.v2.Data.TableList;

namespace ZalviRo.Google.BigQuery.InfraStructure.PageTokens
{
    class TablesRequest : IRequest<global::Google.Apis.Bigquery.v2.Data.TableList, TablesData>
    {
        private TablesResource.ListRequest lst;

        public TablesRequest(TablesResource.ListRequest lst)
        {
            this.lst = lst;
        }

        public IEnumerable<IResponse<TablesData>> AsEnumerable()
        {
            var lst2 = this.lst.Execute();
            while(lst2 != null)
            {
                if (lst2.Tables == null) yield break;
                yield return new TablesResponse(lst2);
                if (lst2.NextPageToken == null) yield break;
                // Writing the token back onto the request makes the next Execute fetch the
                // following page.
                this.lst.PageToken = lst2.NextPageToken;
                lst2 = this.lst.Execute();
            }
        }
    }
}
