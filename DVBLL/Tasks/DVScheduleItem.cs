using System;

namespace DVBLL
{
    /// <summary>When a schedule runs: the trigger code (0 once, 1 daily, 2 weekly, 3/4 monthly, 10 now).</summary>
    [Serializable]
    public class DVScheduleFrequency
    {
        public int TriggerType { get; set; }
    }

    /// <summary>A schedule of the scheduler: the tasks it runs and when.</summary>
    [Serializable]
    public class DVScheduleItem
    {
        public DVScheduleItem()
        {
            Frequency = new DVScheduleFrequency();
            TaskItems = new DVTaskItemList();
        }

        public string ScheduleName { get; set; }
        public string Comment { get; set; }
        public DVScheduleFrequency Frequency { get; set; }
        /// <summary>The user's rights on the schedule (DVActionType flags).</summary>
        public int ScheduleRights { get; set; }
        /// <summary>The scheduler's raw status text.</summary>
        public string Status { get; set; }
        public DateTime? LastRunTime { get; set; }
        public DateTime? NextRunTime { get; set; }
        public int LastRunResult { get; set; }
        public string LastRunError { get; set; }
        /// <summary>The tasks the schedule runs.</summary>
        public DVTaskItemList TaskItems { get; private set; }
    }
}
