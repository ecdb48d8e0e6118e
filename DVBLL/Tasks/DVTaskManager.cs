using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DVBLL
{
    /// <summary>
    /// The user's tasks and schedules as the scheduler keeps them. The scheduler engine
    /// (D7TASKMANAGERLib) is absent: until the tasks issue brings its lists in, a user has none.
    /// </summary>
    [Serializable]
    public class DVTaskManager
    {
        private DVTaskManager(string user)
        {
            User = user;
            TaskItems = new DVTaskItemList();
            ScheduleItems = new List<DVScheduleItem>();
        }

        public string User { get; private set; }
        public DVTaskItemList TaskItems { get; private set; }
        public List<DVScheduleItem> ScheduleItems { get; private set; }

        public static DVTaskManager ReloadTaskManager(DVUser dvUser)
        {
            return new DVTaskManager(dvUser.User);
        }

        private DVScheduleItem GetSchedule(string scheduleName)
        {
            DVScheduleItem schedule = ScheduleItems.Find(s => s.ScheduleName == scheduleName);
            if (schedule == null)
                throw new ArgumentException("no schedule " + scheduleName, "scheduleName");
            return schedule;
        }

        public void GetScheduleRunInfos(string scheduleName, ref string status, ref DateTime lastRun, ref DateTime nextRun, ref int lastRunResult)
        {
            DVScheduleItem schedule = GetSchedule(scheduleName);
            status = schedule.Status;
            lastRun = schedule.LastRunTime ?? DateTime.MinValue;
            nextRun = schedule.NextRunTime ?? DateTime.MinValue;
            lastRunResult = schedule.LastRunResult;
        }

        public string GetTaskLastRunError(string scheduleName)
        {
            return GetSchedule(scheduleName).LastRunError;
        }

        /// <summary>The last run of a task or schedule; Unknown when the scheduler does not know it.</summary>
        public TASK_STATUS GetJobResult(string jobName, out string details)
        {
            DVTaskItem task = TaskItems.Find(t => t.TaskName == jobName);
            if (task == null || task.RunResult < 0)
            {
                details = task == null ? "unknown job " + jobName : string.Empty;
                return TASK_STATUS.Unknown;
            }
            details = task.RunError;
            return task.RunResult == 1 ? TASK_STATUS.Succeeded : TASK_STATUS.Failed;
        }

        /// <summary>Adds the parameters of the schedule's tasks to the query string, name=value.</summary>
        public void AddTaskParametersToQueryString(string scheduleName, ref NameValueCollection qs)
        {
            foreach (DVTaskItem task in TaskItems)
                if (task.ScheduleItems.Exists(s => s.ScheduleName == scheduleName))
                    foreach (DVTaskParam param in task.Params)
                        qs[param.Name] = param.Value;
        }
    }
}
