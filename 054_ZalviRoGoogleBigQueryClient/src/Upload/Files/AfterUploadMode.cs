/*
 * Enumerates handling modes for a file after upload; Default is the zero value.
 */
namespace ZalviRo.Google.BigQuery.Client.Upload.Files {

  public enum AfterUploadMode {
    Default, 
    Rename,
    Move,
    Delete,
    MoveError
  }

}
