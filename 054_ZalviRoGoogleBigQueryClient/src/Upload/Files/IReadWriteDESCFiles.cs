/*
 * Reads and saves a CSVFileDescription per table, addressed by a complete table id or by dataset,
 * table and project. Saving reports a bool.
 */
namespace ZalviRo.Google.BigQuery.Client.Upload.Files {

  public interface IReadWriteDESCFiles {
    CSVFileDescription GetDescription(string datasetOrCompleteTableId, string table = null, string projectId = null);
    bool SaveDescription(CSVFileDescription description, bool overwriteExisting, string datasetOrCompleteTableId, string table = null, string projectId = null);
  }

}
