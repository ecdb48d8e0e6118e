using System;
using System.Data;

namespace ZalviRo.Google.BigQuery.Jobs
{
    /// <summary>
    /// Reading a job's state from a row of the jobs table (Schema.JobsDataTable).
    /// </summary>
    public static class Misc
    {
        /// <summary>
        /// Maps the server state (PENDING, RUNNING, DONE) to JobState; empty gives Null, any other
        /// text Unknown.
        /// </summary>
        public static JobState String2JobState(string state)
        {
            if (string.IsNullOrEmpty(state)) return JobState.Null;
            switch (state.Trim().ToUpperInvariant())
            {
                case "PENDING": return JobState.Pending;
                case "RUNNING": return JobState.Running;
                case "DONE": return JobState.Done;
                default: return JobState.Unknown;
            }
        }

        /// <summary>
        /// A job is completed once its state is DONE; reason then holds its error message, or null
        /// when it succeeded.
        /// </summary>
        public static bool IsJobCompleted(DataRow jobsRow, out string reason)
        {
            reason = null;
            object state = jobsRow[Schema.Misc.JobStateColumnName];
            if (state == null || state == DBNull.Value || String2JobState(state.ToString()) != JobState.Done) return false;
            object error = jobsRow[Schema.Misc.ErrorMessageColumnName];
            if (error != null && error != DBNull.Value) reason = error.ToString();
            return true;
        }
    }
}
