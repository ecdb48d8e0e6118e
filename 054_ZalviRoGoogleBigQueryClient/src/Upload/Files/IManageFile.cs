/*
 * Receives a file's path and its upload state after a successful upload.
 */
namespace ZalviRo.Google.BigQuery.Client.Upload.Files {

  public interface IManageFile {

    void AfterSuccessfulUpload(string filePath, ZalviRo.Google.BigQuery.Client.Upload.UploadState state);

  }

}
