/*
 * Describes a table copy: the source and the target are each named by project, dataset or complete
 * id, and table, plus WriteFlags and an untyped Extra.
 */
namespace ZalviRo.Google.BigQuery
{
    public interface IBQCopyTableSettings
    {
            string SourceDatasetOrCompleteId { get; set; }
            string SourceProjectId { get; set; }
            string SourceTable { get; set; }
            string TargetDatasetOrCompleteId { get; set; }
            string TargetProjectId { get; set; }
            string TargetTable { get; set; }
            WriteFlags WriteFlags { get; set; }
            object Extra { get; set; }
    }
}
