using System.Collections.Generic;
using System.Data;
using Google.Apis.Bigquery.v2;
using Google.Apis.Bigquery.v2.Data;
using ZalviRo.Google.BigQuery.InfraStructure.PageTokens;

namespace ZalviRo.Google.BigQuery.Query
{
    /// <summary>
    /// Reads a whole table: the table gives the schema, tabledata.list the rows, page after page as
    /// they are read.
    /// </summary>
    internal class BQDataReaderWithPageTokenSupport : BQDataReader
    {
        private readonly TabledataResource.ListRequest request;
        private readonly bool hasRows;

        internal BQDataReaderWithPageTokenSupport(IBQService bqService, Table table, TabledataResource.ListRequest request)
            : base(new TableResponse(bqService, table), false, CommandBehavior.Default)
        {
            this.request = request;
            hasRows = table.NumRows != null && long.Parse(table.NumRows) > 0;
        }

        public override bool HasRows { get { return hasRows; } }

        protected override IEnumerable<TableRow> GetRows()
        {
            return new PageTokenWrapperHlp<TableDataList, TableRow>(new TableDataRequest(request)).AsEnumerable();
        }

        private class TableResponse : IQueryResponse
        {
            public TableResponse(IBQService bqService, Table table)
            {
                BQService = bqService;
                Schema = table.Schema;
                Rows = new List<TableRow>();
            }

            public IBQService BQService { get; private set; }
            public IList<TableRow> Rows { get; private set; }
            public TableSchema Schema { get; private set; }
        }
    }
}
