/*
 * Upload settings that feed one or more comma-separated files to the upload through a single
 * QUAVEVIOCsvToBQCsvStream built from a caller-supplied column description. The description is
 * taken as the files' schema without comparing it to the table. The stream is handed out through a
 * provider that turns off header and byte order mark once told the first chunk had data. On
 * dispose, if a custom archive directory is set and the upload finished or was already performed,
 * the source files are moved there.
 */
using static ZalviRo.dordelix.IO.Streams;
using ZalviRo.Google.BigQuery.IO;
using System;
using System.IO;

namespace ZalviRo.Google.BigQuery.Client.Upload.QUAVEVIO
{
    public class UploadNSICSVFileSettings : UploadCSVFileSettings
    {
        private QUAVEVIOCsvToBQCsvStream _stream;
        private INameAndSqlDbTypeList _description;
        private string _customArhiveDirectory;

        public string[] FilesPath { get; private set; }

        public UploadNSICSVFileSettings(INameAndSqlDbTypeList description, IUploadService uploadService, string datasetOrCompleteTableId,
            string table, string projectId, WriteFlags writeFlags, bool noHeader = false,
            bool noPreamble = false, bool? manageFileOnDispose = null, string csvFilePath=null) :
            base(uploadService, datasetOrCompleteTableId, table, projectId, writeFlags, false, csvFilePath)
        {
            _description = description;
            // Without csvFilePath, neither the path list nor the stream is created here.
            if (csvFilePath != null)
            {
                FilesPath = new string[] { csvFilePath };
                _stream = QUAVEVIOCsvToBQCsvStream.CreateStream(FilesPath, description, noHeader, noPreamble);
            }
        }

        public UploadNSICSVFileSettings(INameAndSqlDbTypeList description, IUploadService uploadService, string datasetOrCompleteTableId,
            string table, string projectId, WriteFlags writeFlags, string [] csvFilesPath, string customArhiveDirectory, bool noHeader = false,
            bool noPreamble = false) :
            base(uploadService, datasetOrCompleteTableId, table, projectId, writeFlags, false, null)
        {
            _customArhiveDirectory = customArhiveDirectory;
            FilesPath = csvFilesPath;
            _description = description;

            _stream = QUAVEVIOCsvToBQCsvStream.CreateStream(csvFilesPath, description, noHeader, noPreamble);
        }

        public override IStreamProvider StreamProvider
        {
            // Each access builds a new provider around the same stream, so all providers share its
            // read position.
            get
            {
                return new StreamsProvider(_stream);
            }
        }
        public override FieldsCompatibility CheckTypesCompatibility(INameAndSqlDbTypeList tableFields, ref INameAndSqlDbTypeList csvFields)
        {
            // The supplied description replaces the CSV fields and the result is always
            // Compatible; tableFields is not consulted.
            csvFields = _description;
            return FieldsCompatibility.Compatible;
        }

        bool disposed;
        public override void Dispose()
        {
            // The base dispose runs on every call, while the archive move runs at most once,
            // guarded by disposed.
            base.Dispose();
            if (!disposed)
            {
                if (_customArhiveDirectory!=null)
                {
                        // Files move only after a finished or already-performed upload, each
                        // keeping its name under the archive directory. An exception from any move
                        // is swallowed and ends the loop, leaving the remaining files in place.
                        if (UploadState.UploadFinished == UploadState || UploadState.UploadAlreadyPerformed == UploadState)
                        {
                            try
                            {
                                foreach (string path in this.FilesPath)
                                {
                                    if (System.IO.File.Exists(path))
                                    {
                                        string fileName = System.IO.Path.GetFileName(path);
                                        string destPath = System.IO.Path.Combine(_customArhiveDirectory, fileName);
                                        System.IO.File.Move(path, destPath);
                                    }
                                }
                            }
                            catch (Exception )
                            {
                            }
                        }
                }
                disposed = true;
            }
        }

        private class StreamsProvider : IStreamProvider, IStreamProviderNotifications
        {
            private QUAVEVIOCsvToBQCsvStream _stream;

            public StreamsProvider(QUAVEVIOCsvToBQCsvStream stream)
            {
                _stream = stream;
            }

            public Stream GetStream()
            {
                return _stream;
            }

            /// <summary>
            /// Disposing the provider leaves the shared stream open.
            /// </summary>
            public void Dispose()
            {
                // do nothing
            }

            public void Notify(StreamProviderNotifications notification, object data)
            {
                // When the first chunk is reported with a positive size, header and preamble are
                // turned off on the stream, so whichever of them has not yet been emitted is not
                // emitted afterwards.
                if (StreamProviderNotifications.FirstChunkNonEmpty == notification)
                {
                    if ((int)data > 0)
                    {
                        _stream.NoHeader = true;
                        _stream.NoPreamble = true;
                    }
                }
            }
        }
    }
}
