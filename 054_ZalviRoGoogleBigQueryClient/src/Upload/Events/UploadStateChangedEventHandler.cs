/*
 * Delegate for upload-state changes; IUploadService declares its events with EventHandler<T>
 * instead.
 */
namespace ZalviRo.Google.BigQuery.Client.Upload.Events {
  public delegate void UploadStateChangedEventHandler(
    object sender,
    UploadStateChangedEventArgs e
  );

}
