namespace DVBLL
{
    /// <summary>The last run of a task as the task manager keeps it (DVTaskManager.GetJobResult).</summary>
    public enum TASK_STATUS
    {
        Unknown,
        Running,
        Succeeded,
        Failed
    }
}
