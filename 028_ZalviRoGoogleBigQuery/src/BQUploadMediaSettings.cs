/*
 * Holds the settings for a load job: the target table, the write mode, CSV options and whether to
 * gzip the data. Defaults are tab-delimited CSV, compression on and the Create write mode. It also
 * maps WriteFlags to BigQuery createDisposition and writeDisposition strings, and reports any
 * action a caller must take before loading.
 */
namespace ZalviRo.Google.BigQuery
{
    public class BQUploadMediaSettings : IBQUploadMediaSettings
    {
        /// <summary>
        /// The table id may be complete, or split across table and projectId; it is resolved later
        /// by the service.
        /// </summary>
        public BQUploadMediaSettings(string datasetOrCompleteTableId, string table = null, string projectId = null)
        {
            this.DatasetOrCompleteId = datasetOrCompleteTableId;
            this.Table = table;
            this.ProjectId = projectId;
            //
            this.WriteFlags = WriteFlags.Create;
            this.FieldDelimiter = "\t";
            this.SourceFormat = "CSV";
            this.CompressData = true;
        }

        public string DatasetOrCompleteId { get; set; }
        public string ProjectId { get; set; }
        public string Table { get; set; }

        public WriteFlags WriteFlags { get; set; }
        public string FieldDelimiter { get; set; }
        public int SkipLeadingRows { get; set; }
        public string SourceFormat { get; set; }
        public bool AllowQuotedNewlines { get; set; }
        public bool CompressData { get; set; }
        /// <summary>
        /// Extra is stored only and is not read by the code here.
        /// </summary>
        public object Extra { get; set; }



        /// <summary>
        /// Unknown WriteFlags values fall to the default branch and behave as Create.
        /// </summary>
        internal static PreUploadRequireActions WriteFlagsToCreateAndWriteDisposition(WriteFlags writeFlags, out string createDisposition, out string writeDisposition)
        {
            // Every case except Drop reports Zero, meaning no action is needed before the load.
            PreUploadRequireActions paction = PreUploadRequireActions.Zero;
            switch (writeFlags)
            {
                case WriteFlags.Write:
                    // Write needs the table to exist already and to be empty.
                    createDisposition = "CREATE_NEVER";
                    writeDisposition = "WRITE_EMPTY";
                    break;
                case WriteFlags.Append:
                    createDisposition = "CREATE_IF_NEEDED";
                    writeDisposition = "WRITE_APPEND";
                    break;
                case WriteFlags.Truncate:
                    createDisposition = "CREATE_IF_NEEDED";
                    writeDisposition = "WRITE_TRUNCATE";
                    break;
                case WriteFlags.Drop:
                    createDisposition = "CREATE_IF_NEEDED";
                    writeDisposition = "WRITE_EMPTY";
                    // Drop uses the same dispositions as Create, so dropping the table first is
                    // left to the caller.
                    paction = PreUploadRequireActions.Drop;
                    break;
                default:
                case WriteFlags.Create:
                    createDisposition = "CREATE_IF_NEEDED";
                    writeDisposition = "WRITE_EMPTY";
                    break;
            }
            return paction;
        }
    }
}
