using System.Collections.Generic;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery.Query
{
    /// <summary>
    /// The rows and schema of a query's first answer (jobs.query).
    /// </summary>
    class QueryResponse : IQueryResponse
    {
        public QueryResponse(IBQService bqService, global::Google.Apis.Bigquery.v2.Data.QueryResponse response)
        {
            BQService = bqService;
            Rows = response.Rows ?? new List<TableRow>();
            Schema = response.Schema;
        }

        public IBQService BQService { get; private set; }
        public IList<TableRow> Rows { get; private set; }
        public TableSchema Schema { get; private set; }
    }

    /// <summary>
    /// The rows and schema of a finished query job (jobs.getQueryResults).
    /// </summary>
    class GetQueryResultsResponse : IQueryResponse
    {
        public GetQueryResultsResponse(IBQService bqService, global::Google.Apis.Bigquery.v2.Data.GetQueryResultsResponse response)
        {
            BQService = bqService;
            Rows = response.Rows ?? new List<TableRow>();
            Schema = response.Schema;
        }

        public IBQService BQService { get; private set; }
        public IList<TableRow> Rows { get; private set; }
        public TableSchema Schema { get; private set; }
    }
}
