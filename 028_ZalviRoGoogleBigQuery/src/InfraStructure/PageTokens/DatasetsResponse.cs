using System.Collections.Generic;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery.InfraStructure.PageTokens
{
    class DatasetsResponse : IResponse<DatasetList.DatasetsData>
    {
        private DatasetList lst2;

        public DatasetsResponse(DatasetList lst2)
        {
            this.lst2 = lst2;
        }

        public IEnumerable<DatasetList.DatasetsData> AsEnumerable()
        {
            if (lst2.Datasets != null)
            {
                foreach (var item in lst2.Datasets)
                {
                    yield return item;
                }
            }
        }
    }
}
