/*
 * Adapts both BigQuery API result types, a query response and a get-query-results response, to the
 * shared reader base by wrapping each, together with the service, in its Query-namespace
 * counterpart. The shorter constructors only fill in defaults before chaining to the full one.
 */
using System.Data;

namespace ZalviRo.Google.BigQuery
{
	internal class
	BQDataReader : ZalviRo.Google.BigQuery.Query.BQDataReader
	{
		/// <summary>
		/// Full form for a query response; the other two query-response overloads pass false for
		/// date-time-as-text and CommandBehavior.Default here.
		/// </summary>
		internal
		BQDataReader(IBQService bqService, global::Google.Apis.Bigquery.v2.Data.QueryResponse response, bool treatDateTimeAsVarChar, CommandBehavior commandBehavior) : base(new ZalviRo.Google.BigQuery.Query.QueryResponse(bqService, response), treatDateTimeAsVarChar, commandBehavior)
		{
		}

		internal
		BQDataReader(IBQService bqService, global::Google.Apis.Bigquery.v2.Data.QueryResponse response) : this(bqService, response, false, CommandBehavior.Default)
		{
		}

		internal
		BQDataReader(IBQService bqService, global::Google.Apis.Bigquery.v2.Data.QueryResponse response, bool treatDateTimeAsVarChar) : this(bqService, response, treatDateTimeAsVarChar, CommandBehavior.Default)
		{
		}

		/// <summary>
		/// Same chain for a get-query-results response, which the base reads through a different
		/// wrapper type.
		/// </summary>
		internal
		BQDataReader(IBQService bqService, global::Google.Apis.Bigquery.v2.Data.GetQueryResultsResponse response, bool treatDateTimeAsVarChar, CommandBehavior commandBehavior) : base(new ZalviRo.Google.BigQuery.Query.GetQueryResultsResponse(bqService, response), treatDateTimeAsVarChar, commandBehavior)
		{
		}

		internal
		BQDataReader(IBQService bqService, global::Google.Apis.Bigquery.v2.Data.GetQueryResultsResponse response) : this(bqService, response, false, CommandBehavior.Default)
		{
		}

		internal
		BQDataReader(IBQService bqService, global::Google.Apis.Bigquery.v2.Data.GetQueryResultsResponse response, bool treatDateTimeAsVarChar) : this(bqService, response, treatDateTimeAsVarChar, CommandBehavior.Default)
		{
		}
	}
}
