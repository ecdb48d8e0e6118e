using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DVBLL
{
    /// <summary>When a schedule runs: the trigger code (0 once, 1 daily, 2 weekly, 3/4 monthly, 10 now).</summary>
    [Serializable]
    public class DVScheduleItemFrequency
    {
        public int TriggerType { get; set; }
        public DateTime DatetimeBegin { get; set; }
        public int HasDateEnd { get; set; }
        public DateTime DateEnd { get; set; }
        /// <summary>Every n days (daily) or n weeks (weekly and monthly).</summary>
        public int Interval { get; set; }
        /// <summary>Weekday bitmask (Sunday=1 ... Saturday=64); the weekday for monthly-by-weekday.</summary>
        public int Days { get; set; }
        public int DayOfMonth { get; set; }
        public int nWhichWeek { get; set; }
        /// <summary>Month bitmask (January=1 ... December=2048).</summary>
        public int Months { get; set; }
        public int MinuteInterval { get; set; }
        public int MinuteDuration { get; set; }
        public int DeleteWhenDone { get; set; }
    }

    /// <summary>The account a schedule runs as; an empty user for the system account.</summary>
    [Serializable]
    public class DVScheduleItemAccountInfo
    {
        public string User { get; set; }
        public string Pwd { get; set; }
    }

    /// <summary>Retries of a failed run: every Interval minutes, Count times.</summary>
    [Serializable]
    public class DVScheduleItemRetryOnError
    {
        public int Interval { get; set; }
        public int Count { get; set; }
    }

    /// <summary>A schedule of the scheduler: the tasks it runs and when.</summary>
    [Serializable]
    public class DVScheduleItem
    {
        public DVScheduleItem()
        {
            Frequency = new DVScheduleItemFrequency();
            TaskItems = new DVTaskItemList();
            jobs = new List<string>();
            Active = 1;
        }

        [XmlElement("taskname")]
        public string ScheduleName { get; set; }
        public string Comment { get; set; }
        /// <summary>The program the scheduler starts; it runs the tasks named in jobs.</summary>
        public string Program { get; set; }
        public int Active { get; set; }
        public int RunWithHighestPrivileges { get; set; }
        public DVScheduleItemFrequency Frequency { get; set; }
        /// <summary>null: the task manager's default account.</summary>
        [XmlElement("accountinformation")]
        public DVScheduleItemAccountInfo AccountInformation { get; set; }
        /// <summary>null: no retry.</summary>
        public DVScheduleItemRetryOnError RetryOnError { get; set; }
        /// <summary>The names of the tasks the schedule runs, in order.</summary>
        [XmlArray("jobs"), XmlArrayItem("jobname")]
        public List<string> jobs { get; private set; }
        /// <summary>The user's rights on the schedule (DVActionType flags).</summary>
        public int ScheduleRights { get; set; }
        /// <summary>The scheduler's raw status text.</summary>
        public string Status { get; set; }
        public DateTime? LastRunTime { get; set; }
        public DateTime? NextRunTime { get; set; }
        public int LastRunResult { get; set; }
        public string LastRunError { get; set; }
        /// <summary>The tasks the schedule runs (the task manager fills it from jobs).</summary>
        [XmlIgnore]
        public DVTaskItemList TaskItems { get; private set; }
    }
}
