namespace ZalviRo.Google.BigQuery.Jobs
{
    public enum JobState
    {
        // A job that is done has two possible completion reasons: either the result rows were read successfully in their entirety, or an error ocurred 
        Null = 0,
        Zero = Null,
        // other server states
        Unknown = 1,
        Pending = 2,
        Running = 3,
        /// <summary>
        /// Done is the final server state whether the job succeeded or failed.
        /// </summary>
        Done = 4,
        // our derived state
        Completed = 5,
        // a job that ended with an error
        Failed = 6
    }
}
