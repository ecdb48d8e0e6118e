using System.Data.Common;
using System.IO.Compression;
using ZalviRo.Core;
using ZalviRo.DVWeb.Google.BigQuery.Interfaces;
using ZalviRo.Google.BigQuery.GoogleHelpers;
using ZalviRo.Google.BigQuery.String256;
using Google.Apis.Bigquery.v2.Data;
using Google.Apis.Json;

namespace ZalviRo.Google.BigQuery.IO
{
}
