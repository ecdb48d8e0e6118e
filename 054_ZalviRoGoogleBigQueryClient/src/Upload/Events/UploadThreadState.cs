namespace ZalviRo.Google.BigQuery.Client.Upload.Events {

  /// <summary>
  /// Reported through the upload thread event.
  /// </summary>
  public enum UploadThreadState {
    Zero,
    UploadsProcessingStarted,
    UploadsProcessingEnded,
    InternalError
  }

}
