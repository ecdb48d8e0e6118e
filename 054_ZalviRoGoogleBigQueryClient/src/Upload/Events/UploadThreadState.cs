namespace ZalviRo.Google.BigQuery.Client.Upload.Events {

  /// <summary>
  /// Reported through the upload thread event.
  /// </summary>
  public enum UploadThreadState {
    Zero,
    UploadsProcessingStarted,
    UploadsProcessingEnded,
    InternalError,
    // what the COM client's test() (004) answers when the service can be reached
    Running
  }

}
