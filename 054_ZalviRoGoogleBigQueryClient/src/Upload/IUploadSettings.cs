/*
 * One queued upload: its service, target table, write flags, data stream, a mutable UploadState
 * with the time of its last change, and caller data in Extra.
 */
using static ZalviRo.dordelix.IO.Streams;
using System;

namespace ZalviRo.Google.BigQuery.Client.Upload {
  public interface IUploadSettings : IDisposable {

    IUploadService UploadService { get; }

    string ProjectId { get; }
    string DataSetId { get; }
    string Table { get; }

    WriteFlags WriteFlags { get; }

    UploadState UploadState { get; set; }

    IStreamProvider StreamProvider { get; }
    string HintString { get; }

    DateTime CreationTime { get; }
    DateTime UploadStateLastModificationTime { get; }

    /// <summary>
    /// csvFields is passed by ref, so an implementation can replace the caller's list.
    /// </summary>
    FieldsCompatibility CheckTypesCompatibility(
      INameAndSqlDbTypeList tableFields,
      ref INameAndSqlDbTypeList csvFields
    );

    FieldCompatibilityCheckMode FieldCompatibilityCheckMode { get; set; }

    object Extra { get; set; }
  }

}
