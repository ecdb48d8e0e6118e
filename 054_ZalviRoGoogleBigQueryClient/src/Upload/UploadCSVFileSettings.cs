/*
 * Describes one CSV file to be appended to a BigQuery table. The constructor resolves the table
 * ids, either takes the given file path or generates one under the service's base path, and, for a
 * given path, opens a read-shared handle that holds the file. Upload state and its modification
 * time are read and written under a lock on this object. CheckTypesCompatibility compares the
 * file's fields with the table's. Dispose closes the handle and, when the file is managed, passes
 * it to the file manager with the last upload state.
 */
using static ZalviRo.dordelix.IO.Streams;
using ZalviRo.Google.BigQuery.Client.Upload.Events;
using ZalviRo.Google.BigQuery.IO;
using ZalviRo.Google.BigQuery.Schema;
using Google.Apis.Bigquery.v2.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.Google.BigQuery.Client.Upload.Files;

namespace ZalviRo.Google.BigQuery.Client.Upload
{
    public class UploadCSVFileSettings : IUploadCSVFileSettings
    {
        FileStream fsToLockTheFile;
        bool manageFileOnDispose;


        public UploadCSVFileSettings(IUploadService uploadService, string datasetOrCompleteTableId, string table, string projectId, WriteFlags writeFlags, bool? manageFileOnDispose = null, string csvFilePath = null, Files.AfterUploadMode afterUploadManagementMode = Files.AfterUploadMode.Move)
        {
            // Any other flag throws before any state is set.
            if (writeFlags != WriteFlags.Append) throw new NotImplementedException("only WriteFlags.Append is currently supported for the writeFlags parameter");
            this.UploadService = uploadService;
            // By default the file is managed only when no path is given and the name is generated
            // here. A caller-supplied path is left alone.
            if(manageFileOnDispose == null)
            {
                if (csvFilePath == null) this.manageFileOnDispose = true;
                else this.manageFileOnDispose = false;
            }
            else
            {
                this.manageFileOnDispose = manageFileOnDispose.Value;
            }
        
            this.FileManager = new ManageFile(afterUploadManagementMode);
            // The resolved reference, not the raw arguments, fills the three id properties, and
            // the service's own project id is passed to the helper.
            var tableRef = BigQuery.InfraStructure.Ids.GetTableReference(datasetOrCompleteTableId, table, projectId, UploadService.BQService.ProjectId, checkProjectId: true);
            this.ProjectId = tableRef.ProjectId;
            this.DataSetId = tableRef.DatasetId;
            this.Table = tableRef.TableId;

            // Must run after the ids are set, because a generated file name is built from them.
            buildFilePath(csvFilePath);

            if (csvFilePath != null)
            {
                try
                {
                    // FileShare.Read lets others read the file but blocks writers and deletion
                    // while this handle is open. A missing file is tolerated and leaves no handle.
                    fsToLockTheFile = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                catch (FileNotFoundException)
                {
                    
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
             
        public string FilePath
        {
            get; private set;
        }
        

        public IList<SqlDbType> FieldTypes
        {
            get; set;
        }

        public bool ManageFileOnDispose
        {
            get
            {
                return manageFileOnDispose;
            }
            set
            {
                manageFileOnDispose = value;
            }
        }

        public IManageFile FileManager
        {
            get; set;
        }

        public IUploadService UploadService
        {
            get; private set;
        }

        public string ProjectId
        {
            get; private set;
        }

        public string DataSetId
        {
            get; private set;
        }

        public string Table
        {
            get; private set;
        }

        public WriteFlags WriteFlags
        {
            get; private set;
        }

        public virtual IStreamProvider StreamProvider
        {
            get
            {
                bool releaseFileStreamFlag = this.fsToLockTheFile != null;

                // Builds a new provider on every read. The release flag passed is true only when
                // no holding handle was opened in the constructor.
                return new UploadStreamProvider(this.FilePath, null, true, FileShare.Read, releaseStreamFlag: !releaseFileStreamFlag);
            }
        }

        public UploadState UploadState
        {
            get
            {
                // Locking keeps a reader from seeing a state without its matching modification
                // time.
                lock (this) { return uploadState; }
            }
            set
            {
                lock (this)
                {
                    uploadState = value;
                    // Every state write stamps the time, so UploadStateLastModificationTime shows
                    // when the state last changed.
                    UploadStateLastModificationTime = DateTime.Now;
                }
            }
        }
        UploadState uploadState;
        

        DateTime creationTime = DateTime.Now;
        public DateTime CreationTime
        {
            get
            {
                return creationTime;
            }
        }

        public string HintString
        {
            get { return this.FilePath; }
        }

        public DateTime UploadStateLastModificationTime
        {
            get
            {
                lock (this)
                {
                    return uploadStateLastModificationTime;
                }
            }
            set
            {
                lock (this)
                {
                    this.uploadStateLastModificationTime = value;
                }
            }
        }
        DateTime uploadStateLastModificationTime = DateTime.Now;

        /// <summary>
        /// When csvFields is null, the fields are guessed from the file using FieldTypes. No fields
        /// at all gives NoSourceData. A missing table counts as Compatible. Otherwise the table
        /// decides compatibility.
        /// </summary>
        public virtual FieldsCompatibility CheckTypesCompatibility(INameAndSqlDbTypeList tableFields, ref INameAndSqlDbTypeList csvFields)
        {
            FieldsCompatibility fieldsCompatibility = FieldsCompatibility.NotCompatible;

            if (csvFields == null)
            {
                //Guess the numbers of fields in the file
                csvFields = Utilities.GuessHeadersForCSVFile(this.FilePath, this.FieldTypes);
            }

            if (csvFields == null)
            {
                //If we can not access to data in the files, we can not check the compatibility
                fieldsCompatibility = FieldsCompatibility.NoSourceData;
            }
            else
            {
                if (tableFields == null)
                {
                    //If the table is not existing
                    //Since we have found a CSV file with data in it, we can assume that is ok

                    fieldsCompatibility = FieldsCompatibility.Compatible;
                }
                else
                {
                    fieldsCompatibility = tableFields.CheckTypesCompatibility(csvFields, this.FieldCompatibilityCheckMode);
                    // After a comparison the caller's csvFields is replaced by a copy of the
                    // table's fields, whatever the result. The caller then continues with the
                    // table's names and types.
                    csvFields = (INameAndSqlDbTypeList)tableFields.Clone();
                }
            }

            if (tableFields == null)
                tableFields = csvFields;

            return fieldsCompatibility;
        }

        public FieldCompatibilityCheckMode FieldCompatibilityCheckMode { get; set; }
        public object Extra { get; set; }

        private void buildFilePath(string csvFilePath)
        {
            if (csvFilePath == null)
            {
                // The generated name has the form
                // project.dataset.table.YYYY_MM_DD_HH_mm_ss_guid.csv, with each id converted for
                // the file system. The GUID keeps names distinct within the same second.
                var fn = BigQuery.InfraStructure.Ids.BigqueryIdToFileSystemId(this.ProjectId) + "." + BigQuery.InfraStructure.Ids.BigqueryIdToFileSystemId(DataSetId) + "." + BigQuery.InfraStructure.Ids.BigqueryIdToFileSystemId(Table) + ".";
                var dt = DateTime.Now;
                fn += dt.Year.ToString("0000") + "_" + dt.Month.ToString("00") + "_" + dt.Day.ToString("00") + "_" +
                    dt.Hour.ToString("00") + "_" + dt.Minute.ToString("00") + "_" + dt.Second.ToString("00") + "_" + Guid.NewGuid().ToString() + ".csv";

                // Generated files live under the upload service's base path.
                FilePath = Path.Combine(UploadService.BasePath, fn);
            }
            else FilePath = csvFilePath;
        }

        public virtual void Dispose()
        {
            // The disposed flag makes repeated calls do nothing, so the handle is closed and the
            // file manager is called at most once.
            if (!disposed)
            {
                if (fsToLockTheFile != null)
                {
                    // The holding handle is closed first, so the file is no longer open here when
                    // the file manager handles it.
                    fsToLockTheFile.Close();
                    fsToLockTheFile.Dispose();
                    fsToLockTheFile = null;
                }

                if (manageFileOnDispose)
                {
                    // Only managed files go to the file manager, together with the upload state
                    // last recorded.
                    FileManager.AfterSuccessfulUpload(this.FilePath, uploadState);
                }

                disposed = true;
            }
        }
        bool disposed;
        /// <summary>
        /// Maps a compatibility result to an upload state. FieldsCountMismatch, FieldTypeMismatch
        /// and NoSourceData have their own states. Every other value, including Compatible, yields
        /// FieldsTypeNotCompatible.
        /// </summary>
        internal static UploadState FieldsINCompatibilityToUploadState(FieldsCompatibility incompatibility)
        {
            UploadState uploadState = UploadState.FieldsTypeNotCompatible;
            switch (incompatibility)
            {
                case FieldsCompatibility.FieldsCountMismatch: uploadState = UploadState.FieldsCountMistmatch; break;
                case FieldsCompatibility.FieldTypeMismatch: uploadState = UploadState.FieldsNotCompatible; break;
                case FieldsCompatibility.NoSourceData: uploadState = UploadState.FieldTypesUnknownNoData; break;
            }
            return uploadState;
        }
    }
}
