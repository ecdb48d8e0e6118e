using System.Collections.Generic;
using Google.Apis.Bigquery.v2;
using static Google.Apis.Bigquery.v2.Data.DatasetList;

namespace ZalviRo.Google.BigQuery.InfraStructure.PageTokens
{
    /// <summary>
    /// Automatically adjusts the pageToken to show all the data.
    /// </summary>
    class DatasetsRequest : IRequest<global::Google.Apis.Bigquery.v2.Data.DatasetList, DatasetsData>
    {
        private DatasetsResource.ListRequest lst;

        public DatasetsRequest(DatasetsResource.ListRequest lst)
        {
            this.lst = lst;
        }

        public IEnumerable<IResponse<DatasetsData>> AsEnumerable()
        {
            var lst2 = this.lst.Execute();
            while (lst2 != null)
            {
                if (lst2.Datasets == null) yield break;
                yield return new DatasetsResponse(lst2);
                if (lst2.NextPageToken == null) yield break;
                this.lst.PageToken = lst2.NextPageToken;
                lst2 = this.lst.Execute();
            }
        }
    }
}
