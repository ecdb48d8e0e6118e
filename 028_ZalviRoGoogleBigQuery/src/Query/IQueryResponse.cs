/*
 * Internal view of a query response: its service, rows and table schema.
 */
using System.Collections.Generic;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery.Query
{
    interface IQueryResponse
    {
        IBQService BQService { get; }
        IList<TableRow> Rows { get; }
        TableSchema Schema { get; }
    }
}
