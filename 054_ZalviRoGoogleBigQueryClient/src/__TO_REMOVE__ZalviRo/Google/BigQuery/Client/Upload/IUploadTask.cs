/*
 * An internal interface that redeclares three IUploadSettings members with identical types, hiding
 * the inherited ones of the same names.
 */
using static ZalviRo.dordelix.IO.Streams;
using System;

namespace __TO_REMOVE__ZalviRo.Google.BigQuery.Client.Upload {
  interface IUploadTask : ZalviRo.Google.BigQuery.Client.Upload.IUploadSettings {

    ZalviRo.Google.BigQuery.Client.Upload.UploadState UploadState { get; set; }
    IStreamProvider StreamProvider { get; }
    DateTime UploadStateLastModificationTime { get; }

  }

}
