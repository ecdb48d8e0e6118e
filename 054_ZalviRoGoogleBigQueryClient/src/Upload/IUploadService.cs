/*
 * Contract for a service that queues uploads of table data, mainly CSV files, and runs them on a
 * background thread. Triggers implementing IUploadsShouldBePerformed are supplied when the thread
 * starts and can be added or removed later. Queued IUploadSettings can be listed per table while
 * pending, or forced with UploadNow. Progress is reported through three EventHandler-based events.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Google.BigQuery.Client.Jobs;
using ZalviRo.Google.BigQuery.Client.Upload.Events;
using ZalviRo.Google.BigQuery.Client.Upload.Files;
using ZalviRo.Google.BigQuery.Client.Upload.Schedule;
using static ZalviRo.dordelix.IO.Streams;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery.Client.Upload {
  public interface IUploadService : IDisposable {

    void StartUploadThread(IUploadsShouldBePerformed trigger);
    void StopUploadThread();
    void AddTrigger(IUploadsShouldBePerformed trigger);
    void RemoveTrigger(IUploadsShouldBePerformed trigger);

    IBQService BQService { get; }
    string BasePath { get; }


    /// <summary>
    /// Target tables follow one pattern across these members: either a complete table id alone, or
    /// a dataset plus optional table and project ids. Writes default to append.
    /// </summary>
    IUploadCSVFileSettings GetCSVFileSettings(
      string datasetOrCompleteTableId,
      string table = null,
      string projectId = null,
      WriteFlags writeFlags = WriteFlags.WriteDisposition_WRITE_APPEND
    );

    void AddUploadSettings(
      IUploadSettings uploadSettings
    );

    IUploadCSVFileSettings AddCSVFile(
      string csvFilePath,
      string datasetOrCompleteTableId,
      string table = null,
      string projectId = null,
      WriteFlags writeFlags = WriteFlags.WriteDisposition_WRITE_APPEND,
      bool? manageFileAfterUpload = null,
      object extra = null
    );

    /// <summary>
    /// Returns one settings object per path. AddNSICSVFiles, by contrast, takes several paths with
    /// explicit fields and returns a single settings object.
    /// </summary>
    IList<IUploadCSVFileSettings> AddCSVFiles(
      IList<string> csvFilesPath,
      string datasetOrCompleteTableId,
      string table = null,
      string projectId = null,
      WriteFlags writeFlags = WriteFlags.WriteDisposition_WRITE_APPEND,
      bool? deleteFileAfterUpload = null,
      object extra = null
    );

    IUploadCSVFileSettings AddNSICSVFiles(
      INameAndSqlDbTypeList fields,
      string[] csvFilesPath,
      string datasetOrCompleteTableId,
      string table = null,
      string projectId = null,
      string customArchiveDirectory = null,
      object extra = null
    );

    IList<ITableReferenceWithSettingsList> GetPendingUploads(
      string datasetOrCompleteTableId = null,
      string table = null,
      string projectId = null
    );

    bool UploadNow(
      string datasetOrCompleteTableId = null,
      string table = null,
      string projectId = null
    );

    /// <summary>
    /// Reads and saves the CSVFileDescription stored for each table.
    /// </summary>
    IReadWriteDESCFiles Descriptions { get; }

    event EventHandler<UploadStateChangedEventArgs> OnUploadStateChanged;
    event EventHandler<UploadFinishedEventArgs> OnUploadFinished;
    event EventHandler<UploadThreadEventArgs> OnUploadThreadEvent;

  }

}
