using System;
using System.Collections.Generic;

namespace DVBLL
{
    /// <summary>How an export task writes its result.</summary>
    public enum DVTaskExportType
    {
        Other,
        Pdf,
        Html,
        Pivot
    }

    /// <summary>A task of the scheduler: "export" (a menu item's output), "sql" or "generic" (a command).</summary>
    [Serializable]
    public class DVTaskItem
    {
        public DVTaskItem()
        {
            ScheduleItems = new List<DVScheduleItem>();
            Params = new List<DVTaskParam>();
            RunResult = -1;
        }

        public string TaskName { get; set; }
        /// <summary>"export", "sql" or "generic".</summary>
        public string TaskType { get; set; }
        public string TaskOwner { get; set; }
        public string Comment { get; set; }
        /// <summary>The user's rights on the task (DVActionType flags).</summary>
        public int TaskRights { get; set; }
        /// <summary>The exit code of the last run; -1 when it never ran.</summary>
        public int RunResult { get; set; }
        public string RunError { get; set; }
        /// <summary>The values the task gives the parameters of what it runs.</summary>
        public List<DVTaskParam> Params { get; private set; }
        /// <summary>The schedules that run the task.</summary>
        public List<DVScheduleItem> ScheduleItems { get; private set; }

        public bool CanEdit()
        {
            return ((DVActionType)TaskRights & DVActionType.Edit) == DVActionType.Edit;
        }

        /// <summary>The last and next run among the task's schedules.</summary>
        public void GetRunInfos(ref DateTime? lastRun, ref DateTime? nextRun)
        {
            foreach (DVScheduleItem s in ScheduleItems)
            {
                if (s.LastRunTime.HasValue && (!lastRun.HasValue || s.LastRunTime > lastRun))
                    lastRun = s.LastRunTime;
                if (s.NextRunTime.HasValue && (!nextRun.HasValue || s.NextRunTime < nextRun))
                    nextRun = s.NextRunTime;
            }
        }
    }

    [Serializable]
    public class DVTaskParam
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    [Serializable]
    public class DVTaskItemList : List<DVTaskItem> { }

    [Serializable]
    public class DVExportTaskItem : DVTaskItem
    {
        public string MenuAlias { get; set; }
        public int MenuItemId { get; set; }
        /// <summary>The project path under the shared folder; null for an item of the menu itself.</summary>
        public string RelativePath { get; set; }
        public DVFileItemType VisionItemType { get; set; }
        public string VisionItem { get; set; }
        public DVTaskExportType TypeExport { get; set; }
        public string OutputFormat { get; set; }
    }

    [Serializable]
    public class DVSQLDataSourceItem
    {
        public string DataBaseAlias { get; set; }
    }

    [Serializable]
    public class DVSQLTaskItem : DVTaskItem
    {
        public object SelectedDataSourceEx { get; set; }
        public string Sql { get; set; }
    }

    [Serializable]
    public class DVGenericTaskItem : DVTaskItem
    {
        public string Runcommand { get; set; }
    }
}
