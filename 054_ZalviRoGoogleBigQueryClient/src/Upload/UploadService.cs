/*
 * Keeps a queue of CSV upload settings and loads them into BigQuery tables, with one load job per
 * table per pass. Entries enter the queue through the AddCSVFile family, or through
 * ScanNewFilesNow, which queues CSV files in the base directory named like
 * project.dataset.table.csv. A scan worker calls ScanNewFilesNow on an interval, and an upload
 * worker calls UploadNow whenever a trigger reports that an upload is due. UploadNow groups
 * pending entries with GetPendingUploads, drops entries whose fields don't fit the table, uploads
 * the rest, removes them from the queue on success and raises state events either way. The queue
 * is guarded by lock(this) and the ignore set by its own lock, and UploadNow and ScanNewFilesNow
 * each return false when another call of the same method is already running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ZalviRo.Google.BigQuery;
using Google.Apis.Bigquery.v2;
using Google.Apis.Bigquery.v2.Data;
using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.dordelix.Strings;
using ZalviRo.Google.BigQuery.Schema;
using System.Data;
using System.Data.Common;
using ZalviRo.dordelix.Misc;
using static ZalviRo.dordelix.IO.Streams;
using ZalviRo.Core.Win32;
using ZalviRo.Google.BigQuery.Client.Upload.Files;
using ZalviRo.Google.BigQuery.Client.Upload.QUAVEVIO;
using ZalviRo.Google.BigQuery.Client.Upload.Events;
using ZalviRo.Google.BigQuery.Client.Upload.Schedule;
using System.Collections.Concurrent;

namespace ZalviRo.Google.BigQuery.Client.Upload
{
   /// <summary>
   /// Builds an upload service. The interval overload wraps intervalInMinutes in an
   /// UploadsShouldBePerformed trigger, while the other passes the caller's trigger, which may be
   /// null; in both cases the constructor starts the background workers.
   /// </summary>
   public static class UploadServiceProvider
   {
      public static IUploadService GetUploadService(IBQService bq, string basePath,
         int scanIntervalInSeconds, int intervalInMinutes)
      {
         return new UploadService(bq, basePath, intervalInMinutes, scanIntervalInSeconds);
      }

      public static IUploadService GetUploadService(IBQService bq, string basePath,
         int scanIntervalInSeconds, IUploadsShouldBePerformed trigger)
      {
         return new UploadService(bq, basePath, scanIntervalInSeconds, trigger);
      }
   }

   class UploadService : IUploadService, IDisposable
   {
      private UploadThread uploadThread;
      private ScanNewFilesThread scanNewFilesThread;
      /// <summary>
      /// The upload queue, guarded by lock(this). Each key is one settings object, and the code
      /// only ever stores false as the value, so the dictionary serves as a set; Add throws when
      /// the same key is added again.
      /// </summary>
      private Dictionary<IUploadSettings, bool> mapUploadSettings = new Dictionary<IUploadSettings, bool>();
      /// <summary>
      /// Holds lowercased full paths of files whose settings were handed out by GetCSVFileSettings.
      /// ScanNewFilesNow skips these paths so it doesn't queue them a second time. The set is
      /// guarded by locking on itself.
      /// </summary>
      private HashSet<string> mapFilesToIgnore = new HashSet<string>();
      /// <summary>
      /// Is true while an UploadNow call is running. It is tested and set under uploadNowLock, so a
      /// second concurrent call returns false instead of uploading the same entries twice.
      /// </summary>
      private volatile bool inUploadNow = false;
      private object uploadNowLock = new object();
      /// <summary>
      /// Does the same job for ScanNewFilesNow, under inScanNewFilesNowLock.
      /// </summary>
      private volatile bool inScanNewFilesNow = false;
      private object inScanNewFilesNowLock = new object();

      public UploadService(IBQService bqService, string basePath, 
         int scanIntervalInSeconds,
         IUploadsShouldBePerformed trigger = null)
      {
         BQService = bqService;
         // Expands environment variables in the path, so %TEMP%\bq becomes the full temp folder
         // path. BasePath must be set before the scan worker starts below, because that worker
         // reads it.
         BasePath = Environment.ExpandEnvironmentVariables(basePath);
         Descriptions = new ReadWriteDESCFiles(basePath);
         // El basePath puede ser null o string.Empty, 
         // en ese caso no se crean los directorios requeridos para el servicio.
         if (!string.IsNullOrWhiteSpace(BasePath))
         {
            Directory.CreateDirectory(BasePath);
         }
         // Without a trigger, no upload worker runs until AddTrigger or StartUploadThread is
         // called. Until then, queued entries are only uploaded by explicit UploadNow calls.
         if (trigger != null)
         {
            StartUploadThread(trigger);
         }
         StartScanNewFilesThread(scanIntervalInSeconds);
      }

      public UploadService(IBQService bqService, string basePath, 
         int intervalInMinutes, int scanIntervalInSeconds) : this(bqService, basePath,
            scanIntervalInSeconds, new UploadsShouldBePerformed(intervalInMinutes))
      {
      }

      public void StartScanNewFilesThread(int scanIntervalInSeconds)
      {
         // Stops and joins any running scan worker first, so at most one scan worker exists at a
         // time. An interval of zero or less leaves scanning off.
         StopScanNewFilesThread();
         if (scanIntervalInSeconds <= 0)
         {
            return;
         }
         scanNewFilesThread = ScanNewFilesThread.Create(this, true, scanIntervalInSeconds);
      }

      public void StopScanNewFilesThread()
      {
         if (scanNewFilesThread !=null)
         {
            scanNewFilesThread.Stop(true);
            scanNewFilesThread.Dispose();
            scanNewFilesThread = null;
         }
      }

      public void StartUploadThread(IUploadsShouldBePerformed trigger)
      {
         // Stops and joins the old upload worker before starting a new one that has only the given
         // trigger. Triggers added to the old worker are not carried over.
         StopUploadThread();
         uploadThread = UploadThread.Create(this, trigger);
      }

      public void StopUploadThread()
      {
         if (uploadThread != null)
         {
            uploadThread.Stop(true);
            uploadThread.Dispose();
            uploadThread = null;
         }
      }

      /// <summary>
      /// Adds the trigger to the running worker, or starts a worker with this trigger as its only
      /// one.
      /// </summary>
      public void AddTrigger(IUploadsShouldBePerformed trigger)
      {
         if (uploadThread == null)
         {
            StartUploadThread(trigger);
            return;
         }
         uploadThread.AddTrigger(trigger);
      }

      /// <summary>
      /// Does nothing when no worker exists. Removing the last trigger leaves the worker polling,
      /// but it never finds an upload due.
      /// </summary>
      public void RemoveTrigger(IUploadsShouldBePerformed trigger)
      {
         if (uploadThread != null)
         {
            uploadThread.RemoveTrigger(trigger);
         }
      }

      public IBQService BQService { get; private set; }

      public string BasePath { get; private set; }
      
      /// <summary>
      /// Creates settings for a table without a source path and does not queue them. The settings'
      /// FilePath is added to the ignore set in the same ToLower-then-GetFullPath form that
      /// ScanNewFilesNow compares against, so the scanner leaves that file alone.
      /// </summary>
      public IUploadCSVFileSettings GetCSVFileSettings(string datasetOrCompleteTableId, string table = null,
         string projectId = null, WriteFlags writeFlags = WriteFlags.NoIfEmpty)
      {
         var retVal = new UploadCSVFileSettings(this, datasetOrCompleteTableId, table, projectId, writeFlags,
            null, null, AfterUploadMode.Move);
         lock (mapFilesToIgnore)
         {
            mapFilesToIgnore.Add(Path.GetFullPath(retVal.FilePath.ToString().ToLower()));
         }
         return retVal;
      }

      /// <summary>
      /// The state is set only after Add succeeds, so a settings object that is already queued
      /// makes Add throw and keeps its current state.
      /// </summary>
      public void AddUploadSettings(IUploadSettings uploadSettings)
      {
         lock (this)
         {
            mapUploadSettings.Add(uploadSettings, false);
            uploadSettings.UploadState = UploadState.InQueue;
         }
      }

      /// <summary>
      /// The projectId default is applied before both the settings and the description lookup, so a
      /// null projectId and an explicit service project resolve to the same description. Field
      /// types come from that table's description, or stay null when none exists.
      /// </summary>
      public IUploadCSVFileSettings AddCSVFile(string csvFilePath, string datasetOrCompleteTableId, string table = null,
         string projectId = null, WriteFlags writeFlags = WriteFlags.NoIfEmpty, bool? manageFileAfterUpload = null, 
         object extra = null)
      {
         if (projectId == null)
         {
            projectId = BQService.ProjectId;
         }
         IUploadCSVFileSettings fileSettings = new UploadCSVFileSettings(this, datasetOrCompleteTableId, table,
            projectId, writeFlags, manageFileAfterUpload, csvFilePath, AfterUploadMode.Move);
         fileSettings.Extra = extra;
         var des = Descriptions.GetDescription(datasetOrCompleteTableId, table, projectId);
         fileSettings.FieldTypes = des == null ? null : des.GetSqlDbTypes();
         AddUploadSettings(fileSettings);
         return fileSettings;
      }

      /// <summary>
      /// Each path becomes its own queue entry. An exception on one path ends the loop: earlier
      /// paths stay queued, but the caller gets no list back.
      /// </summary>
      public IList<IUploadCSVFileSettings> AddCSVFiles(IList<string> csvFilesPath, string datasetOrCompleteTableId, string table = null,
         string projectId = null, WriteFlags writeFlags = WriteFlags.NoIfEmpty, bool? deleteFileAfterUpload = null, object extra = null)
      {
         var retVal = new List<IUploadCSVFileSettings>();
         foreach (var file in csvFilesPath)
         {
            // The caller's projectId, writeFlags and deleteFileAfterUpload are passed on to each
            // file.
            retVal.Add(AddCSVFile(file, datasetOrCompleteTableId, table, projectId, writeFlags, deleteFileAfterUpload, extra));
         }
         return retVal;
      }

      /// <summary>
      /// Puts all the given paths into one settings object with the caller's field list, so they
      /// form one queue entry and one upload.
      /// </summary>
      public IUploadCSVFileSettings AddNSICSVFiles(INameAndSqlDbTypeList fields, string[] csvFilesPath, string datasetOrCompleteTableId, string table = null,
         string projectId = null, string customArchiveDirectory = null, object extra = null)
      {
         IUploadCSVFileSettings circular = new UploadNSICSVFileSettings(fields, this, datasetOrCompleteTableId, table,
            projectId, WriteFlags.NoIfEmpty, csvFilesPath, customArchiveDirectory, false, false);
         circular.Extra = extra;
         AddUploadSettings(circular);
         return circular;
      }

      /// <summary>
      /// Builds "project.dataset.table" from the first three dot-separated parts of the file name,
      /// or returns null. Every part must pass Ids.IsValidPathIdentifier, the extension included:
      /// p.sales.orders.001.csv gives p.sales.orders only if p, sales, orders, 001 and csv all
      /// pass.
      /// </summary>
      private string filePathToTablePath(string path)
      {
         string[] splitPathName = filePathToTablePathIds(path);
         if (splitPathName == null)
         {
            return null;
         }
         foreach (var id in splitPathName)
         {
            if (!Ids.IsValidPathIdentifier(id))
            {
               return null;
            }
         }
         var tableReference = string.Format("{0}.{1}.{2}", splitPathName[0], splitPathName[1], splitPathName[2]);
         return tableReference;
      }

      /// <summary>
      /// Splits only the file name, not the directory, on dots, and the extension counts as a part.
      /// So orders.csv gives two parts and returns null, while a.b.c gives three parts even without
      /// an extension.
      /// </summary>
      private string[] filePathToTablePathIds(string path)
      {
         string[] splitPathName = Path.GetFileName(path).Split(new char[] { '.' });
         if (splitPathName.Length < 3)
         {
            return null;
         }
         return splitPathName;
      }

      /// <summary>
      /// Returns false without scanning while another scan is in progress. Otherwise it returns
      /// true, including when BasePath is blank and nothing is scanned.
      /// </summary>
      public bool ScanNewFilesNow()
      {
         lock (inScanNewFilesNowLock)
         {
            if (inScanNewFilesNow)
            {
               return false;
            }
            else
            {
               inScanNewFilesNow = true;
            }
         }
         // The flag is cleared in finally, so an exception from enumerating the directory doesn't
         // block every later scan.
         try
         {
            if (BasePath.IsNullOrWhiteSpace())
            {
               return true;
            }
            var csvFilesPath = new List<string>();
            var filesToRemove = new List<string>();
            // EnumerateFiles only looks at the top folder and is lazy, so the directory is
            // actually read inside the ignore-set lock below.
            IEnumerable<string> enumerable = Directory.EnumerateFiles(BasePath, "*.csv");
            lock (mapFilesToIgnore)
            {
               foreach (var file in enumerable)
               {
                  // Applies the same transform as GetCSVFileSettings, lowercasing before
                  // GetFullPath, so the strings can match exactly.
                  if (!mapFilesToIgnore.Contains(Path.GetFullPath(file.ToLower())))
                  {
                     // The pattern is tested against the full path, so dots in directory names
                     // count toward the three it needs. That is why filePathToTablePathIds checks
                     // the file name alone again below.
                     if (file.Like("*.*.*.*", '*', '?'))
                     {
                        // Files already uploaded or already failed are moved after the loop,
                        // outside the ignore-set lock, instead of being queued again.
                        if (ManageFile.FileWasUploadedOrHadErrorsAndShouldBeMovedOrDeleted(file))
                        {
                           filesToRemove.Add(file);
                           continue;
                        }
                        var splitFile = filePathToTablePathIds(file);
                        if (splitFile == null)
                        {
                           continue;
                        }
                        csvFilesPath.Add(file);
                     }
                  }
               }
            }
            foreach (var file in filesToRemove)
            {
               ManageFile.PerformRequiredOperation(file, AfterUploadMode.Move, 
                  UploadState.UploadAlreadyPerformed);
            }
            // Collects the lowercased paths of CSV entries already in the queue. Every scan sees a
            // file again until it is moved, and this set keeps it from being queued twice.
            var map = new HashSet<string>();
            // Holding lock(this) across the check and the AddCSVFile calls stops entries from
            // being added or removed in between. AddUploadSettings takes the same lock again,
            // which C# allows on the same thread.
            lock (this)
            {
               foreach (var data in mapUploadSettings.Keys)
               {
                  if (data is IUploadCSVFileSettings)
                  {
                     var uploadCSVFileSettings = (data as IUploadCSVFileSettings);
                     map.Add(uploadCSVFileSettings.FilePath.ToLower());
                  }
               }
               foreach (var file in csvFilesPath)
               {
                  if (map.Contains(file.ToLower()))
                  {
                     continue;
                  }
                  try
                  {
                     // Maps the parts as project = first, dataset = second and table = third, so
                     // p.sales.orders.csv targets table orders in dataset sales of project p.
                     // Scanned files are added with manageFileAfterUpload set to true.
                     var parts = filePathToTablePathIds(file);
                     var csvFileSettings = AddCSVFile(file, parts[1], parts[2], parts[0],
                        WriteFlags.NoIfEmpty, true);
                  }
                  catch (Exception)
                  {
                     // Ignoramos el archivo dado que no respeta las normas del nombre.
                     continue;
                  }
               }
            }
         }
         finally
         {
            lock (inScanNewFilesNowLock)
            {
               inScanNewFilesNow = false;
            }
         }
         return true;
      }

      /// <summary>
      /// Returns false at once when another UploadNow is running, and the upload worker reads that
      /// as a reason not to reset its trigger dates. Otherwise it returns true once every table
      /// group is handled. Table arguments limit the run to one table, and null means all tables.
      /// </summary>
      public bool UploadNow(string datasetOrCompleteTableId = null, string table = null,
         string projectId = null)
      {
         lock (uploadNowLock)
         {
            if (inUploadNow)
            {
               return false;
            }
            else
            {
               inUploadNow = true;
            }
         }
         try
         {
            // Se obtiene el tableId restringido.
            var tref = datasetOrCompleteTableId == null ? new TableReference() : 
               BigQuery.InfraStructure.Ids.GetTableReference(datasetOrCompleteTableId, table, projectId, BQService.ProjectId);

            // Takes a snapshot of the groups under lock(this). States are changed afterwards,
            // outside the lock.
            var tableReferenceWithSettingsLists = GetPendingUploads(datasetOrCompleteTableId, table, projectId);
            var lstListOfUploadSettingsToProcess = new List<IList<IUploadSettings>>();
            foreach (var tableReferenceWithSettingsList in tableReferenceWithSettingsLists)
            {
               foreach (IUploadSettings data in tableReferenceWithSettingsList.Settings)
               {
                  // Claims only entries that are waiting or were blocked by a locked file. Each
                  // group's list is copied here, so the loop below works on a fixed set while
                  // other threads keep adding entries.
                  if (data.UploadState == UploadState.InQueue || data.UploadState == UploadState.FileWasLocked)
                  {
                     data.UploadState = UploadState.BeingProcessed;
                  }
               }
               lstListOfUploadSettingsToProcess.Add(tableReferenceWithSettingsList.Settings.ToList());
            }
            foreach (var listOfUploadSettingsToProcess in lstListOfUploadSettingsToProcess)
            {
               // Uploads only BeingProcessed entries. Entries in other states, such as UploadError
               // from an earlier run, stay in the group and are passed over, and a group with
               // nothing left is skipped.
               var settingsToProcess = listOfUploadSettingsToProcess.
                  Where(data => data.UploadState == UploadState.BeingProcessed).ToList();
               if (settingsToProcess.Count <= 0)
               {
                  continue;
               }
               var sample = settingsToProcess[0];
               INameAndSqlDbTypeList tableFields;
               List<IUploadSettings> notCompatibleFiles;
               bool? tableIsNew;
               // Returns the entries that can be loaded, and reports through out parameters the
               // table's fields, the entries skipped as incompatible, and whether the table is
               // new.
               var uploadSettingsList = checkFieldsCompatibility(settingsToProcess,
                  out tableFields, out notCompatibleFiles, out tableIsNew);
               var uploadMediaSettings = new BQUploadMediaSettings(sample.DataSetId, sample.Table, sample.ProjectId);
               uploadMediaSettings.Extra = uploadSettingsList;
               // One leading row is skipped per file, so the first line of each CSV is treated as
               // a header and not loaded.
               uploadMediaSettings.SkipLeadingRows = 1;
               // Comma-separated files go out with their fields that hold a tab, a line break or a
               // quote quoted, so a batch of them alone is loaded reading quotes.
               uploadMediaSettings.AllowQuotedNewlines = uploadSettingsList.All(data => data is UploadNSICSVFileSettings);
               // Aqui inicialmente se pone NoIfEmpty, dado que si no no se puede crear un 
               // archivo vacío, en el caso de las nomenclaturas.
               uploadMediaSettings.WriteFlags = WriteFlags.NoIfEmpty;
               foreach (var data in uploadSettingsList)
               {
                  data.UploadState = UploadState.UploadStarted;
               }
               if (OnUploadStateChanged != null)
               {
                  OnUploadStateChanged(this, new UploadStateChangedEventArgs()
                  {
                     UploadState = UploadState.UploadStarted,
                     CSVFilesSettings = settingsToProcess,
                     SkippedCSVFilesSettings = notCompatibleFiles,
                     BQUploadSettings = uploadMediaSettings
                  });
               }
               try
               {
                  // Procedemos a realizar la operación de subida
                  var now = DateTime.Now;
                  // Builds the job id from "ZALVIRO_SERVICE_UPLOAD_", the unpadded year, month,
                  // day, hour, minute and second, and a new GUID. Month 3, day 7 at 9:05:02 gives
                  // ..._3_7_9_5_2_ followed by the GUID, which keeps ids distinct when two uploads
                  // start in the same second.
                  var jobId = "ZALVIRO_SERVICE_UPLOAD_" + now.Year + "_" + now.Month + "_" + now.Day + "_" + now.Hour + "_" +
                     now.Minute + "_" + now.Second + "_" + Guid.NewGuid().ToString();
                  IList<TableFieldSchema> bigQueryFields = null;
                  // Sends a schema built from the source fields only when the table is new or its
                  // existence is undetermined. For an existing table, the schema passed is null.
                  if (tableIsNew == null || tableIsNew == true)
                  {
                     bigQueryFields = tableFields.ToTableFieldSchemaList();
                  }
                  IBQJob dummy = null;
                  var streamProviders = uploadSettingsList.Select(data => data.StreamProvider).ToList();
                  try
                  {
                     dummy = BQService.Upload(uploadMediaSettings, streamProviders, 
                        bigQueryFields, jobId, null);
                     foreach (var data in streamProviders)
                     {
                        data.Dispose();
                     }
                     // Si llego acá, la operación ha sido exitosa.
                     // Removemos de la lista cuando ya fue subido, se lleva esa result.
                     lock (this)
                     {
                        // Removes entries from the queue only on success. After a failure they
                        // stay queued with UploadError, and this method does not pick them up
                        // again while they hold that state.
                        foreach (var data in uploadSettingsList)
                        {
                           // Removemos siempre la única copia.                        
                           mapUploadSettings.Remove(data);
                        }
                     }
                     foreach (var data in uploadSettingsList)
                     {
                        data.UploadState = UploadState.UploadFinished;
                     }
                     if (OnUploadStateChanged != null)
                     {
                        OnUploadStateChanged(this, new UploadStateChangedEventArgs()
                        {
                           UploadState = UploadState.UploadFinished,
                           CSVFilesSettings = settingsToProcess,
                           SkippedCSVFilesSettings = notCompatibleFiles,
                           BQUploadSettings = uploadMediaSettings,
                           Job = dummy
                        });
                     }
                     if (OnUploadFinished != null)
                     {
                        OnUploadFinished(this, new UploadFinishedEventArgs()
                        {
                           CSVFilesSettings = settingsToProcess,
                           SkippedCSVFilesSettings = notCompatibleFiles,
                           Job = dummy
                        });
                     }
                  }
                  catch (Exception err)
                  {
                     // On failure, states and events are set first and then the exception is
                     // rethrown. It leaves UploadNow, so later groups are not processed in this
                     // call, while the outer finally still clears inUploadNow.
                     foreach (var data in uploadSettingsList)
                     {
                        data.UploadState = UploadState.UploadError;
                     }
                     if (OnUploadStateChanged != null)
                     {
                        OnUploadStateChanged(this, new UploadStateChangedEventArgs()
                        {
                           UploadState = UploadState.UploadFinished,
                           CSVFilesSettings = settingsToProcess,
                           SkippedCSVFilesSettings = notCompatibleFiles,
                           BQUploadSettings = uploadMediaSettings,
                           Job = dummy,
                           Exception = err
                        });
                     }
                     if (OnUploadFinished != null)
                     {
                        OnUploadFinished(this, new UploadFinishedEventArgs()
                        {
                           CSVFilesSettings = settingsToProcess,
                           SkippedCSVFilesSettings = notCompatibleFiles,
                           Job = dummy,
                           Exception = err
                        });
                     }
                     throw;
                  }
                  finally
                  {
                     // Disposes the batch's settings, their stream providers and the incompatible
                     // entries, whether the upload succeeded or failed.
                     foreach (var data in uploadSettingsList)
                     {
                        data.Dispose();
                     }
                     foreach (var data in streamProviders)
                     {
                        data.Dispose();
                     }
                     foreach (var data in notCompatibleFiles)
                     {
                        data.Dispose();
                     }
                  }
               }
               finally
               {
                  // Forzamos una recolección de basura, esto hace que se liberen los handles de archivos, etc.
                  // para poder terminar la operación de MOVE o DELETE de archivos en los dispose correspondientes.
                  // Es necesario siempre en esta clase.
                  GC.Collect();
               }
            }
         }
         finally
         {
            lock (uploadNowLock)
            {
               inUploadNow = false;
            }
         }
         return true;
      }

      /// <summary>
      /// Groups queued entries by ProjectId, DataSetId and Table, with duplicates removed by value
      /// because anonymous types compare field by field, and orders each group by CreationTime.
      /// Entries A(p,d,t1), B(p,d,t2) and C(p,d,t1) give two groups: t1 with A then C, and t2 with
      /// B. A given table is resolved with BQService.ProjectId as the default project.
      /// </summary>
      public IList<ITableReferenceWithSettingsList> GetPendingUploads(string datasetOrCompleteTableId = null, string table = null,
         string projectId = null)
      {
         TableReference tref;
         if (datasetOrCompleteTableId == null)
         {
            tref = new TableReference();
         }
         else
         {
            tref = BigQuery.InfraStructure.Ids.GetTableReference(datasetOrCompleteTableId, table, projectId, BQService.ProjectId);
         }
         var lst = new List<ITableReferenceWithSettingsList>();
         lock (this)
         {
            // Materializes the distinct groups before their Settings are filled, all while holding
            // lock(this).
            foreach (TableReferenceWithSettingsList target in
               (from data in (from data in mapUploadSettings.Keys
                              where datasetOrCompleteTableId == null ||
                              (data.ProjectId == tref.ProjectId && data.DataSetId == tref.DatasetId && data.Table == tref.TableId)
                              select new { ProjectId = data.ProjectId, DataSetId = data.DataSetId, Table = data.Table }
                              ).Distinct()
                select new TableReferenceWithSettingsList(data.ProjectId, data.DataSetId, data.Table, null)).ToList())
            {
               var settings = mapUploadSettings.Keys.Where(data =>
                  data.ProjectId == target.ProjectId && data.DataSetId == target.DataSetId &&
                  data.Table == target.Table).OrderBy(data => data.CreationTime);
               target.Settings = settings.ToList();
               lst.Add(target);
            }
         }
         return lst;
      }

      public IReadWriteDESCFiles Descriptions { get; private set; }

      public event EventHandler<UploadStateChangedEventArgs> OnUploadStateChanged;

      public event EventHandler<UploadFinishedEventArgs> OnUploadFinished;

      public event EventHandler<UploadThreadEventArgs> OnUploadThreadEvent;

      internal void NotifyUploadsBeingProcessed()
      {
         NotifyUploadThreadEvent(UploadThreadState.UploadsProcessingStarted);
      }

      internal void NotifyUploadsProcessed(Exception exception = null)
      {
         NotifyUploadThreadEvent(UploadThreadState.UploadsProcessingEnded, exception);
      }

      /// <summary>
      /// Swallows exceptions from subscribers, so a failing handler can't break the upload worker's
      /// loop.
      /// </summary>
      internal void NotifyUploadThreadEvent(UploadThreadState state, Exception exception = null)
      {
         try
         {
            if (OnUploadThreadEvent != null)
            {
               OnUploadThreadEvent(this, new UploadThreadEventArgs()
               {
                  State = state,
                  Exception = exception
               });
            }
         }
         catch (Exception)
         {
         }
      }

      internal void NotifyScanNewFilesThreadEvent(UploadThreadState state, Exception exception = null)
      {
      }

      /// <summary>
      /// For each entry, loads the table's current fields and asks the entry to check its own types
      /// against them, sharing parameterTableFieldsType by ref across every check. An entry with
      /// any result other than None is skipped, and its state is set from that result. tableIsNew
      /// is decided by the first entry alone. The returned list keeps the original order, minus the
      /// skipped entries.
      /// </summary>
      private IList<IUploadSettings> checkFieldsCompatibility(IList<IUploadSettings> uploadSettingsList, 
         out INameAndSqlDbTypeList tableFields, out List<IUploadSettings> notCompatibleFiles, out bool? tableIsNew)
      {
         tableIsNew = null;
         var sample = uploadSettingsList[0];
         INameAndSqlDbTypeList parameterTableFieldsType = null;
         tableFields = null;
         notCompatibleFiles = new List<IUploadSettings>();
         var filesWithoutFields = new List<IUploadSettings>();

         // Verificamos la compatibilidad de campos.
         foreach (var data in uploadSettingsList)
         {
            // Obtenemos los campos de la tabla.
            var result = !tryGetTableFields(data.ProjectId, data.DataSetId, 
               data.Table, out tableFields);
            var fieldsIncompatibility = data.CheckTypesCompatibility(tableFields, ref parameterTableFieldsType);
            if (fieldsIncompatibility != FieldsCompatibility.None)
            {
               notCompatibleFiles.Add(data);
               data.UploadState = UploadCSVFileSettings.FieldsINCompatibilityToUploadState(fieldsIncompatibility);
            }
            else if (fieldsIncompatibility == FieldsCompatibility.NoSourceData)
            {
               filesWithoutFields.Add(data);
               data.UploadState = UploadCSVFileSettings.FieldsINCompatibilityToUploadState(fieldsIncompatibility);
            }
            // Si no se puede determinar campos de la fuente, evidentemente es null y lo cambiamos al primero de la
            // lista de compatibilidad, puesto que solo una tabla se puede evaluar.
            else if (tableFields == null)
            {
               // When the table yields no fields, a copy of the shared field list becomes
               // tableFields, which UploadNow can then send as the new table's schema.
               tableFields = (INameAndSqlDbTypeList)parameterTableFieldsType.Clone();
            }
            if (tableIsNew == null)
            {
               if (result)
               {
                  tableIsNew = true;
               }
               else
               {
                  tableIsNew = false;
               }
            }
         }
         // Announces incompatible entries with the UploadStarted state and only CSVFilesSettings
         // set. UploadNow later reports them again as SkippedCSVFilesSettings.
         if (notCompatibleFiles.Count > 0 && OnUploadStateChanged != null)
         {
            OnUploadStateChanged(this, new UploadStateChangedEventArgs()
            {
               UploadState = UploadState.UploadStarted,
               CSVFilesSettings = notCompatibleFiles
            });
         }
         var settingsToSkip = new HashSet<IUploadSettings>();
         foreach (var data in notCompatibleFiles)
         {
            settingsToSkip.Add(data);
         }
         foreach (var data in filesWithoutFields)
         {
            settingsToSkip.Add(data);
         }
         return uploadSettingsList.Where(data => !settingsToSkip.Contains(data)).ToList();
      }

      /// <summary>
      /// Returns true with each column's name and type when GetColumns succeeds, converting
      /// ProviderType to SqlDbType through Converter.ChangeObjectType. A GoogleApiException gives
      /// false and null fields, which the caller treats as a new table; any other exception
      /// propagates. retVal means failure, hence the negated return.
      /// </summary>
      private bool tryGetTableFields(string projectId, string dataSetId, string table, out INameAndSqlDbTypeList tableFields)
      {
         bool retVal;
         try
         {
            ColumnsDataTable columnsTable = BQService.GetColumns(dataSetId, table, projectId);
            retVal = false;
            // Si no se produce excepción, inicializamos la lista de campos de tabla:
            var enumerable = columnsTable.AsEnumerable().Select(data =>
                     new NameAndSqlDbType()
                     {
                        Name = data[SchemaTableColumn.ColumnName].ToString(),
                        Type = (SqlDbType)Converter.ChangeObjectType(typeof(SqlDbType), data[SchemaTableColumn.ProviderType])
                     });
            tableFields = new NameAndSqlDbTypeList();
            foreach (var data in enumerable)
            {
               tableFields.Add(data);
            }
         }
         catch (global::Google.GoogleApiException)
         {
            retVal = true;
            tableFields = null;
         }
         return !retVal;
      }

      /// <summary>
      /// Runs only once, guarded by the disposed flag. It stops and joins the scan worker, then the
      /// upload worker, each in its own try, so an error stopping one still lets the other stop.
      /// Queued settings are not disposed here.
      /// </summary>
      public virtual void Dispose()
      {
         if (!disposed)
         {
            disposed = true;
            try
            {
               StopScanNewFilesThread();
            }
            catch (Exception)
            {
            }
            try
            {
               StopUploadThread();
            }
            catch (Exception)
            {
            }
         }
      }

      private bool disposed = false;
   }
}
