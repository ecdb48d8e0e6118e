/*
 * Describes an upload's target (dataset or complete id, project, table) and its WriteFlags, and
 * how the source is read: field delimiter, leading rows skipped, source format, quoted newlines,
 * compression, plus an untyped Extra.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;
using ZalviRo.Google.BigQuery.Schema;
using Google.Apis.Bigquery.v2;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery
{
    public interface IBQUploadMediaSettings
    {
            string DatasetOrCompleteId { get; set; }
            string ProjectId { get; set; }
            string Table { get; set; }
            WriteFlags WriteFlags { get; set; }

            string FieldDelimiter { get; set; }
            int SkipLeadingRows { get; set; }
            string SourceFormat { get; set; }
            bool AllowQuotedNewlines { get; set; }
            bool CompressData { get; set; }
            object Extra { get; set; }
    }
}
