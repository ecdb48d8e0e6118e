/*
 * Holds a project, dataset and table id together with an optional list of upload settings. The ids
 * are fixed at construction, while Settings can be replaced from inside the assembly.
 */
using System.Collections.Generic;

namespace ZalviRo.Google.BigQuery.Client.Upload
{
    class TableReferenceWithSettingsList : ITableReferenceWithSettingsList
    {
        public TableReferenceWithSettingsList(string projectId, string datasetId, string table, IList<IUploadSettings> settings = null)
        {
            this.ProjectId = projectId;
            this.DataSetId = datasetId;
            this.Table = table;
            // Settings stays null when the caller omits it.
            this.Settings = settings;
        }

        public string ProjectId { get; private set; }
        public string DataSetId { get; private set; }
        public string Table { get; private set; }
        public IList<IUploadSettings> Settings { get; internal set; }
    }
}
