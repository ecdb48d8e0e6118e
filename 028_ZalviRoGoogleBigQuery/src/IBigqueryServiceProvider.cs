/*
 * Supplies the BigqueryService instance that API calls go through; disposable.
 */
using System;
using ZalviRo.Google.BigQuery.InfraStructure;
using Google.Apis.Bigquery.v2;

namespace ZalviRo.Google.BigQuery
{
    public interface IBigqueryServiceProvider : IDisposable
    {
        BigqueryService GetBigQuery();
    }
}
