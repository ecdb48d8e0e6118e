/*
 * Reads and writes the .DESC description of one table in a fixed directory, naming the file
 * project.dataset.table.DESC from the table's ids. Each file path is accessed under a
 * reader-writer lock taken from a shared map keyed by that path. Reads of one table can therefore
 * run together, while a save excludes them.
 */
using ZalviRo.Google.BigQuery.Client.InfraStructure;
using ZalviRo.Google.BigQuery.InfraStructure;
using Google.Apis.Bigquery.v2.Data;
using System;
using System.IO;
using System.Threading;

namespace ZalviRo.Google.BigQuery.Client.Upload.Files
{
    internal class ReadWriteDESCFiles : IReadWriteDESCFiles
    {
        string filesPath;
        MapHashToReaderWriterLockHolder mapTablePathHashToReadWriteLock = new MapHashToReaderWriterLockHolder();

        public ReadWriteDESCFiles(string filesPath)
        {
            this.filesPath = filesPath;
        }

        public CSVFileDescription GetDescription(string datasetOrCompleteTableId, string table = null, string projectId = null)
        {
            string filePath = getFileName(datasetOrCompleteTableId, table, projectId);

            // A missing file yields null without taking the lock.
            if (!File.Exists(filePath))
            {
                return null;
            }

            using (var lock2 = mapTablePathHashToReadWriteLock.GetLock(filePath))
            {
                lock2.Lock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    return CSVFileDescription.FromDESCFile(filePath);
                }
                finally
                {
                    lock2.Lock.ReleaseReaderLock();
                }
            }
        }

        public bool SaveDescription(CSVFileDescription description, bool overwriteExisting, string datasetOrCompleteTableId, string table = null, string projectId = null)
        {
            string filePath = getFileName(datasetOrCompleteTableId, table, projectId);

            // With overwriteExisting false, an existing file makes the call return false and
            // leaves the file untouched; this check runs before the writer lock is taken.
            if (!overwriteExisting && File.Exists(filePath))
            {
                return false;
            }
            using (var lock2 = mapTablePathHashToReadWriteLock.GetLock(filePath))
            {
                lock2.Lock.AcquireWriterLock(Timeout.Infinite);
                try
                {
                    description.Save(filePath);
                }
                finally
                {
                    lock2.Lock.ReleaseWriterLock();
                }
            }
            return true;
        }

        /// <summary>
        /// Resolves the ids into a table reference and throws ArgumentNullException when no project
        /// id results. Each id is passed through BigqueryIdToFileSystemId before the dot-joined
        /// name is placed under filesPath.
        /// </summary>
        private string getFileName(string datasetOrCompleteTableId, string table, string projectId)
        {
            var tableReference = BigQuery.InfraStructure.Ids.GetTableReference(datasetOrCompleteTableId, table, projectId, null, true);
            if (tableReference.ProjectId == null)
            {
                throw new ArgumentNullException("ProjectId is not specified.");
            }
            string fileName = BigQuery.InfraStructure.Ids.BigqueryIdToFileSystemId(tableReference.ProjectId) + "." 
                + BigQuery.InfraStructure.Ids.BigqueryIdToFileSystemId(tableReference.DatasetId) + "." + 
                BigQuery.InfraStructure.Ids.BigqueryIdToFileSystemId(tableReference.TableId) + CSVFileDescription.DescriptionFileExtensionMarker;
            return Path.Combine(filesPath, fileName);
        }
    }
}
