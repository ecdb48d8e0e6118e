/*
 * CSV-file form of upload settings: adds the file path, per-column SqlDbTypes, and a file manager
 * with a flag for handling on dispose.
 */
using System.Collections.Generic;
using ZalviRo.Google.BigQuery.Client.Upload.Files;

namespace ZalviRo.Google.BigQuery.Client.Upload {
  public interface IUploadCSVFileSettings : IUploadSettings {

    string FilePath { get; }
    IList<System.Data.SqlDbType> FieldTypes { get; set; }
    bool ManageFileOnDispose { get; set; }
    IManageFile FileManager { get; set; }

  }

}
