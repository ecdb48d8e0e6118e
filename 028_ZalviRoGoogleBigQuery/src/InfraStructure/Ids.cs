using System;
using System.IO;
using System.Linq;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery.InfraStructure
{
    /// <summary>
    /// BigQuery ids: a table is project:dataset.table (or project.dataset.table), a dataset
    /// project:dataset, a job project:job. Missing parts are taken from the arguments, then from
    /// the service's default project.
    /// </summary>
    public static class Ids
    {
        /// <summary>
        /// Splits an id on ':' and '.', e.g. "p:d.t" gives p, d, t.
        /// </summary>
        public static string[] SplitPath(string id)
        {
            if (id == null) return new string[0];
            return id.Split(new[] { ':', '.' });
        }

        /// <summary>
        /// With table null the first argument is a complete table id (dataset.table or
        /// project:dataset.table); otherwise it is a dataset (or project:dataset). With
        /// checkProjectId, a project named both in the id and in projectId must be the same one.
        /// </summary>
        public static TableReference GetTableReference(string datasetOrCompleteTableId, string table, string projectId, string defaultProjectId, bool checkProjectId = false)
        {
            string[] parts = SplitPath(datasetOrCompleteTableId);
            string p = null, d, t;
            if (table == null)
            {
                if (parts.Length < 2 || parts.Length > 3) throw new ArgumentException("Not a table id: [" + datasetOrCompleteTableId + "]");
                if (parts.Length == 3) p = parts[0];
                d = parts[parts.Length - 2];
                t = parts[parts.Length - 1];
            }
            else
            {
                if (parts.Length < 1 || parts.Length > 2) throw new ArgumentException("Not a dataset id: [" + datasetOrCompleteTableId + "]");
                if (parts.Length == 2) p = parts[0];
                d = parts[parts.Length - 1];
                t = table;
            }
            return new TableReference { ProjectId = pickProject(p, projectId, defaultProjectId, checkProjectId), DatasetId = d, TableId = t };
        }

        public static DatasetReference GetDatasetReference(string datasetOrCompleteDatasetId, string projectId, string defaultProjectId)
        {
            string[] parts = SplitPath(datasetOrCompleteDatasetId);
            if (parts.Length < 1 || parts.Length > 2) throw new ArgumentException("Not a dataset id: [" + datasetOrCompleteDatasetId + "]");
            return new DatasetReference { ProjectId = pickProject(parts.Length == 2 ? parts[0] : null, projectId, defaultProjectId, false), DatasetId = parts[parts.Length - 1] };
        }

        public static JobReference GetJobReference(string jobIdOrCompleteJobId, string projectId, string defaultProjectId)
        {
            int colon = jobIdOrCompleteJobId.LastIndexOf(':');
            string p = colon < 0 ? null : jobIdOrCompleteJobId.Substring(0, colon);
            return new JobReference { ProjectId = pickProject(p, projectId, defaultProjectId, false), JobId = jobIdOrCompleteJobId.Substring(colon + 1) };
        }

        /// <summary>
        /// An id as a part of a file name: characters a file name can't hold (and ':') become '_'.
        /// </summary>
        public static string BigqueryIdToFileSystemId(string id)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string(id.Select(c => c == ':' || invalid.Contains(c) ? '_' : c).ToArray());
        }

        private static string pickProject(string inId, string projectId, string defaultProjectId, bool checkProjectId)
        {
            if (string.IsNullOrEmpty(inId))
                return string.IsNullOrEmpty(projectId) ? defaultProjectId : projectId;
            if (checkProjectId && !string.IsNullOrEmpty(projectId) && projectId != inId)
                throw new ArgumentException("Project [" + projectId + "] differs from the project of the id [" + inId + "]");
            return inId;
        }
    }
}
