namespace ZalviRo.Google.BigQuery
{
    // https://cloud.google.com/bigquery/loading-data-into-bigquery

    public enum WriteFlags
    {
        // WRITE_EMPTY: This job should only be allowed to write the results to a empty table. 
        // If the table already contains data, a duplicate error is returned in the job result (default)
        Create,
        // WRITE_TRUNCATE: If the table already exists, write the data, replacing the existing data 
        // otherwise create the table and write the data
        Write,
        // WRITE_APPEND: If the table already exists, append the data to the table
        // Otherwise create the table and write the new data
        Append,
        // TRUNCATE_TABLE : truncates a table
        Truncate,
        // DROP_TABLE : drops a table(using this enum avoids the existence of a table that must be checked for)
        // Note that this enum is special in the sense that it does not correspond at all to a BigQuery write flag.
        // Instead, an actual DROP TABLE execution is performed.
        Drop,
        // The names the upload engine (054) and the upload service (012) give to Append: WRITE_APPEND,
        // which does not ask the target to be empty.
        NoIfEmpty = Append,
        WriteDisposition_WRITE_APPEND = Append,
        WRITE_APPEND = Append
    }
}
