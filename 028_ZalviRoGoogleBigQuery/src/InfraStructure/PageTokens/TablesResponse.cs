/*
 * Wraps one fetched page of the tables list and yields its table entries in order, or nothing when
 * Tables is null; TablesRequest creates one for each page.
 */
using System.Collections.Generic;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery.InfraStructure.PageTokens
{
    class TablesResponse : IResponse<TableList.TablesData>
    {
        private TableList lst2;

        public TablesResponse(TableList lst2)
        {
            this.lst2 = lst2;
        }

        public IEnumerable<TableList.TablesData> AsEnumerable()
        {
            if(lst2.Tables != null)
            {
                foreach (var item in lst2.Tables)
                {
                    yield return item;
                }
            }
        }
    }
}
