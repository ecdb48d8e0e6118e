using ZalviRo.Google.BigQuery.Client.Upload.Events;

namespace ZalviRo.Google.BigQuery.Client.Upload {
  /// <summary>
  /// Explicit values are kept so that stored or logged numbers keep their meaning.
  /// </summary>
  public enum UploadState {
    Zero = 0,
    InQueue = 1,
    BeingProcessed = 2,
    FileWasLocked = 3,
    FieldsCountMistmatch = 4,
    FieldsTypeNotCompatible = 5,
    FieldsNotCompatible = 6,
    UploadStarted = 7,
    UploadFinished = 8,
    UploadError = 9,
    FieldTypesUnknownNoData = 10,
    UploadAlreadyPerformed = 11,
    InternalUploadStarting = 12,
    // the event the COM client (004) raises itself to check that its subscriber receives events
    InfoMessage = 13,
  }

}
