/*
 * Delegate for upload-finished notifications; IUploadService declares its events with
 * EventHandler<T> instead.
 */
namespace ZalviRo.Google.BigQuery.Client.Upload.Events {
  public delegate void UploadFinishedEventHandler(
    object sender,
    UploadFinishedEventArgs e
  );

}
