/*
 * Describes one upload: the source file, the target project, dataset and table, the column types,
 * and how field compatibility is checked. Only the type list and the check mode are settable.
 */
using System.Collections.Generic;
using System.Data;
using Tools = ZalviRo.dordelix;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
    public interface IUploadSettings
    {
        string FilePath { get; }

        string DatasetId { get; }

        string TableId { get; }

        string ProjectId { get; }

        IList<SqlDbType> FieldTypes { get; set; }

        FieldCompatibilityCheckMode FieldCompatibilityCheckMode { get; set; }
    }
}
