using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DVBLL
{
    /// <summary>How an export task writes its result.</summary>
    public enum DVTaskExportType
    {
        Other,
        Pdf,
        Html,
        Pivot,
        ExcelPT,
        ExcelRoambi,
        OtherFormat = Other
    }

    /// <summary>What the scheduler does when a task fails: stop the schedule, mail, log.</summary>
    [Serializable]
    public class DVTaskFailMgt
    {
        public int CriticalTask { get; set; }
        public int SendErrorMail { get; set; }
        public int SendErrorToEventViewer { get; set; }
        public string TokenPassword { get; set; }
        public string MailFrom { get; set; }
        public string MailTo { get; set; }
        public string MailSubject { get; set; }
        public string MailBody { get; set; }
    }

    /// <summary>A task of the scheduler: "export" (a menu item's output), "sql" or "generic" (a command).</summary>
    [Serializable]
    [XmlInclude(typeof(DVExportTaskItem)), XmlInclude(typeof(DVSQLTaskItem)), XmlInclude(typeof(DVGenericTaskItem))]
    public class DVTaskItem
    {
        public const string TASK_EXPORT_TYPE = "export";
        public const string TASK_SQL_TYPE = "sql";
        public const string TASK_GENERIC_TYPE = "generic";

        public DVTaskItem()
        {
            ScheduleItems = new List<DVScheduleItem>();
            Params = new List<DVTaskParam>();
            FailMgt = new DVTaskFailMgt();
            RunResult = -1;
        }

        [XmlElement("jobname")]
        public string TaskName { get; set; }
        /// <summary>"export", "sql" or "generic".</summary>
        [XmlElement("type")]
        public string TaskType { get; set; }
        [XmlElement("owner")]
        public string TaskOwner { get; set; }
        public string Comment { get; set; }
        /// <summary>The user's rights on the task (DVActionType flags).</summary>
        public int TaskRights { get; set; }
        /// <summary>The exit code of the last run; -1 when it never ran.</summary>
        public int RunResult { get; set; }
        public string RunError { get; set; }
        /// <summary>The values the task gives the parameters of what it runs.</summary>
        public List<DVTaskParam> Params { get; private set; }
        public DVTaskFailMgt FailMgt { get; set; }
        /// <summary>The schedules that run the task (the task manager fills it).</summary>
        [XmlIgnore]
        public List<DVScheduleItem> ScheduleItems { get; private set; }

        public void ResetParams()
        {
            Params.Clear();
        }

        public void SetParamValue(string name, string value)
        {
            DVTaskParam param = Params.Find(p => p.Name == name);
            if (param == null)
                Params.Add(param = new DVTaskParam { Name = name });
            param.Value = value;
        }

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

    [Serializable, XmlType("export")]
    public class DVExportTaskItem : DVTaskItem
    {
        public DVExportTaskItem()
        {
            TaskType = TASK_EXPORT_TYPE;
        }

        /// <summary>The user the export runs as.</summary>
        [XmlElement("user")]
        public string User { get; set; }
        /// <summary>The parameter whose values the export iterates on; null for one run.</summary>
        public string ParamIterate { get; set; }
        /// <summary>The destination: menu alias, shared-folder item id and file under it ("[file]sheet!cell!mode" for Excel).</summary>
        public string OutMenuAlias { get; set; }
        public int OutSharedFolderId { get; set; }
        public string FileDest { get; set; }
        public string Suffix { get; set; }
        public int AllViewsInSameSheet { get; set; }
        public int IncludeRowHeadings { get; set; }

        /// <summary>How the export signs in when it runs: the user's Windows groups, or the password of the user's mode.</summary>
        public DVSecurity.AuthMode AuthMode { get; set; }
        public string Password { get; set; }
        public List<string> Groups { get; set; }

        public void SetWindowsAuthentication(List<string> groups)
        {
            SetAuthentication(DVSecurity.AuthMode.Windows, null, groups);
        }

        public void SetZalviroAuthentication(string password)
        {
            SetAuthentication(DVSecurity.AuthMode.ZALVIRO, password, null);
        }

        public void SetDDIAuthentication(string password)
        {
            SetAuthentication(DVSecurity.AuthMode.DDI, password, null);
        }

        public void SetRadiusAuthentication(string password)
        {
            SetAuthentication(DVSecurity.AuthMode.RADIUS, password, null);
        }

        private void SetAuthentication(DVSecurity.AuthMode mode, string password, List<string> groups)
        {
            AuthMode = mode;
            Password = password;
            Groups = groups;
        }

        /// <summary>A database output writes into a table (with its format file, write mode and login) instead of a file.</summary>
        public string TableDest { get; set; }
        public string FmtFile { get; set; }
        public string WriteMode { get; set; }
        public string OutUser { get; set; }
        public string OutPwd { get; set; }

        public void SetExportToDB(string formatName, string tableDest, string fmtFile, string writeMode, string outUser, string outPwd)
        {
            TypeExport = DVTaskExportType.OtherFormat;
            OutputFormat = formatName;
            TableDest = tableDest;
            FmtFile = fmtFile;
            WriteMode = writeMode;
            OutUser = outUser;
            OutPwd = outPwd;
        }

        /// <summary>A data cache update output refreshes the cache of the item: no destination.</summary>
        public void SetExportToDataCacheUpdate(string formatName)
        {
            TypeExport = DVTaskExportType.OtherFormat;
            OutputFormat = formatName;
        }

        /// <summary>1 when an alert is sent after the export (Alert), else 0.</summary>
        public int SendAlert { get; set; }
        public DVAlertItem Alert { get; set; }

        public void SetExportToFile(long exportType, string formatName, string outMenuAlias, int outSharedFolderId, string fileDest, string suffix)
        {
            TypeExport = (DVTaskExportType)exportType;
            OutputFormat = formatName;
            OutMenuAlias = outMenuAlias;
            OutSharedFolderId = outSharedFolderId;
            FileDest = fileDest;
            Suffix = suffix;
        }

        [XmlElement("menualias")]
        public string MenuAlias { get; set; }
        [XmlElement("menuitemid")]
        public int MenuItemId { get; set; }
        /// <summary>The project path under the shared folder; null for an item of the menu itself.</summary>
        [XmlElement("relativepath")]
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

    [Serializable, XmlType("sql")]
    public class DVSQLTaskItem : DVTaskItem
    {
        public DVSQLTaskItem()
        {
            TaskType = TASK_SQL_TYPE;
        }

        /// <summary>The data source alias the statement runs on, with its login.</summary>
        public string Datasource { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        /// <summary>The data source as the scheduler describes it (a DVSQLDataSourceItem).</summary>
        [XmlIgnore]
        public object SelectedDataSourceEx
        {
            get { return new DVSQLDataSourceItem { DataBaseAlias = Datasource }; }
        }
        public string Sql { get; set; }
    }

    [Serializable, XmlType("generic")]
    public class DVGenericTaskItem : DVTaskItem
    {
        public DVGenericTaskItem()
        {
            TaskType = TASK_GENERIC_TYPE;
        }

        public string Runcommand { get; set; }
    }
}
