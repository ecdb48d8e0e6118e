/*
 * Wraps one fetched page of table data and yields its rows in order, or nothing when Rows is null;
 * TableDataRequest creates one of these for each page.
 */
using System.Collections.Generic;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery.InfraStructure.PageTokens
{
    class TableDataResponse : IResponse<TableRow>
    {
        private TableDataList lst2;

        public TableDataResponse(TableDataList lst2)
        {
            this.lst2 = lst2;
        }

        public IEnumerable<TableRow> AsEnumerable()
        {
            if(lst2.Rows != null)
            {
                foreach (var item in lst2.Rows)
                {
                    yield return item;
                }
            }
        }
    }
}
