/*
 * Action to take before an upload: none (Zero) or drop.
 */
namespace ZalviRo.Google.BigQuery
{
    // https://cloud.google.com/bigquery/loading-data-into-bigquery

    public enum PreUploadRequireActions
    {
        Zero = 0,
        None = Zero,
        Drop
    }
}
