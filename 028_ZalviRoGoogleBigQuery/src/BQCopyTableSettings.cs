/*
 * Plain settable settings for a table copy: dataset-or-complete id, project and table for source
 * and target, plus write flags and an untyped extra value.
 */
namespace ZalviRo.Google.BigQuery
{
	public class
	BQCopyTableSettings : IBQCopyTableSettings
	{
		public string SourceDatasetOrCompleteId { get; set; }
		public string SourceProjectId           { get; set; }
		public string SourceTable               { get; set; }
		public string TargetDatasetOrCompleteId { get; set; }
		public string TargetProjectId           { get; set; }
		public string TargetTable               { get; set; }
		public WriteFlags WriteFlags            { get; set; }
		public object Extra                     { get; set; }
	}
}
