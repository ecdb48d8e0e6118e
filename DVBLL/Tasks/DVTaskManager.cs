using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace DVBLL
{
    /// <summary>
    /// The user's tasks ("jobs") and schedules ("tasks") as the scheduler keeps them: in the scheduler's file
    /// (setting zalviro.scheduler.filepath, d7tasks.xml of the program-data folder), the same XML document
    /// that a tasks import reads (scheduler/jobs/job, scheduler/tasks/task). The native scheduler that starts
    /// schedules at their time (D7TASKMANAGERLib) is absent: a schedule runs when it is run now (RunSchedule),
    /// here, in process; each run is logged through the Driver service's scheduler log.
    /// </summary>
    [Serializable]
    public partial class DVTaskManager
    {
        private static readonly object _fileLock = new object();

        [NonSerialized]
        private DVUser _dvUser;

        private DVTaskManager(DVUser dvUser)
        {
            _dvUser = dvUser;
            User = dvUser.User;
            TaskItems = new DVTaskItemList();
            ScheduleItems = new List<DVScheduleItem>();
        }

        public string User { get; private set; }
        public DVTaskItemList TaskItems { get; private set; }
        public List<DVScheduleItem> ScheduleItems { get; private set; }
        /// <summary>The account schedules run as when they name none; null for the system account.</summary>
        public DVScheduleItemAccountInfo DefaultAccountInformation { get; set; }

        public static DVTaskManager ReloadTaskManager(DVUser dvUser)
        {
            var tm = new DVTaskManager(dvUser);
            lock (_fileLock)
            {
                tm.Fill(Load());
            }
            return tm;
        }

        #region the scheduler's file

        /// <summary>The scheduler's document: its jobs (tasks) and its tasks (schedules).</summary>
        [XmlRoot("scheduler")]
        public class SchedulerDocument
        {
            [XmlArray("jobs"), XmlArrayItem("job")]
            public List<DVTaskItem> Jobs = new List<DVTaskItem>();
            [XmlArray("tasks"), XmlArrayItem("task")]
            public List<DVScheduleItem> Tasks = new List<DVScheduleItem>();
        }

        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(SchedulerDocument));

        public static string SchedulerFilePath
        {
            get { return new ZalviRo.Configuration.Common.Settings().GetProperty("zalviro.scheduler.filepath"); }
        }

        private static SchedulerDocument Parse(string xml)
        {
            using (var reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                return (SchedulerDocument)_serializer.Deserialize(reader);
        }

        private static string ToXml(SchedulerDocument doc)
        {
            // no declaration: the text is kept as UTF-8 in the file (a StringWriter would declare UTF-16)
            var text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
                _serializer.Serialize(writer, doc);
            return text.ToString();
        }

        private static SchedulerDocument Load()
        {
            string path = SchedulerFilePath;
            return File.Exists(path) ? Parse(File.ReadAllText(path)) : new SchedulerDocument();
        }

        private static void Save(SchedulerDocument doc)
        {
            string path = SchedulerFilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, ToXml(doc));
        }

        /// <summary>Takes the user's jobs and schedules from the document (all of them for an administrator) and links them.</summary>
        private void Fill(SchedulerDocument doc)
        {
            TaskItems.Clear();
            ScheduleItems.Clear();
            bool all = _dvUser != null && _dvUser.IsAdministrator;
            int rights = (int)(DVActionType.Edit | DVActionType.Delete | DVActionType.Run);
            foreach (DVTaskItem t in doc.Jobs)
                if (all || string.Equals(t.TaskOwner, User, StringComparison.OrdinalIgnoreCase))
                {
                    t.TaskRights = rights;
                    TaskItems.Add(t);
                }
            foreach (DVScheduleItem s in doc.Tasks)
            {
                // a schedule is the user's when it runs his tasks only
                List<DVTaskItem> tasks = s.jobs.ConvertAll(j => TaskItems.Find(t => t.TaskName == j));
                if (tasks.Contains(null) && !all)
                    continue;
                s.ScheduleRights = rights;
                s.Status = s.Active == 1 ? "READY" : "DISABLED";
                foreach (DVTaskItem t in tasks)
                    if (t != null)
                    {
                        s.TaskItems.Add(t);
                        t.ScheduleItems.Add(s);
                    }
                ScheduleItems.Add(s);
            }
        }

        /// <summary>Changes the scheduler's file under its lock, then reloads the user's lists from it.</summary>
        private void Change(Action<SchedulerDocument> change)
        {
            lock (_fileLock)
            {
                SchedulerDocument doc = Load();
                change(doc);
                Save(doc);
                Fill(doc);
            }
        }

        #endregion

        #region tasks

        public DVTaskItem GetTaskItem(string taskName)
        {
            return TaskItems.Find(t => t.TaskName == taskName);
        }

        /// <summary>Whether any task of the scheduler has the name (case ignored).</summary>
        public bool TaskExists(string taskName)
        {
            lock (_fileLock)
                return Load().Jobs.Exists(t => string.Equals(t.TaskName, taskName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Saves the task; oldName is the name it had (null for a new task). A rename follows in the schedules.</summary>
        public void SaveTask(DVTaskItem task, string oldName)
        {
            Change(doc =>
            {
                string name = oldName ?? task.TaskName;
                int i = doc.Jobs.FindIndex(t => t.TaskName == name);
                if (i >= 0)
                    doc.Jobs[i] = task;
                else
                    doc.Jobs.Add(task);
                if (oldName != null && oldName != task.TaskName)
                    foreach (DVScheduleItem s in doc.Tasks)
                        for (int j = 0; j < s.jobs.Count; j++)
                            if (s.jobs[j] == oldName)
                                s.jobs[j] = task.TaskName;
            });
        }

        public bool IsTaskUsed(string taskName)
        {
            return GetSchedulesUsingTask(taskName).Length > 0;
        }

        /// <summary>The names of the schedules that run the task, comma-separated.</summary>
        public string GetSchedulesUsingTask(string taskName)
        {
            lock (_fileLock)
                return string.Join(",", Load().Tasks.FindAll(s => s.jobs.Contains(taskName)).ConvertAll(s => s.ScheduleName));
        }

        public void DeleteTask(string taskName)
        {
            Change(doc => doc.Jobs.RemoveAll(t => t.TaskName == taskName && (GetTaskItem(taskName) != null)));
        }

        #endregion

        #region schedules

        public DVScheduleItem GetScheduleItem(string scheduleName)
        {
            return ScheduleItems.Find(s => s.ScheduleName == scheduleName);
        }

        public bool ScheduleExists(string scheduleName)
        {
            lock (_fileLock)
                return Load().Tasks.Exists(s => string.Equals(s.ScheduleName, scheduleName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Saves the schedule; oldName is the name it had (null for a new one). A schedule needs a name.</summary>
        public void SaveSchedule(DVScheduleItem schedule, string oldName)
        {
            if (string.IsNullOrEmpty(schedule.ScheduleName))
                throw new ArgumentException("The schedule has no name.");
            Change(doc =>
            {
                int i = doc.Tasks.FindIndex(s => s.ScheduleName == (oldName ?? schedule.ScheduleName));
                if (i >= 0)
                    doc.Tasks[i] = schedule;
                else
                    doc.Tasks.Add(schedule);
            });
        }

        public void DeleteSchedule(string scheduleName)
        {
            Change(doc => doc.Tasks.RemoveAll(s => s.ScheduleName == scheduleName && GetScheduleItem(scheduleName) != null));
        }

        private DVScheduleItem GetSchedule(string scheduleName)
        {
            DVScheduleItem schedule = GetScheduleItem(scheduleName);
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

        #endregion

        #region import

        /// <summary>
        /// Makes an exported document ready to import: with incrementName, a task or schedule whose name is taken
        /// gets a new name (" (2)"...), followed by the schedules that run it; otherwise it replaces the one there.
        /// Returns what it did. convertPath and the portal's URL are for the paths of the engine's own tasks.
        /// </summary>
        public string PrepareXMLTasksToImport(string originalXML, ref string preparedXML, string url, int incrementName, int convertPath)
        {
            SchedulerDocument doc = Parse(preparedXML);
            var renamed = new List<string>();
            if (incrementName == 1)
            {
                SchedulerDocument current;
                lock (_fileLock)
                    current = Load();
                foreach (DVTaskItem t in doc.Jobs)
                {
                    string name = t.TaskName;
                    for (int n = 2; current.Jobs.Exists(j => j.TaskName == t.TaskName); n++)
                        t.TaskName = string.Format("{0} ({1})", name, n);
                    if (t.TaskName != name)
                    {
                        renamed.Add(name + " -> " + t.TaskName);
                        foreach (DVScheduleItem s in doc.Tasks)
                            for (int j = 0; j < s.jobs.Count; j++)
                                if (s.jobs[j] == name)
                                    s.jobs[j] = t.TaskName;
                    }
                }
                foreach (DVScheduleItem s in doc.Tasks)
                {
                    string name = s.ScheduleName;
                    for (int n = 2; current.Tasks.Exists(c => c.ScheduleName == s.ScheduleName); n++)
                        s.ScheduleName = string.Format("{0} ({1})", name, n);
                    if (s.ScheduleName != name)
                        renamed.Add(name + " -> " + s.ScheduleName);
                }
            }
            preparedXML = ToXml(doc);
            return string.Format("{0} task(s), {1} schedule(s) ready; renamed: {2}", doc.Jobs.Count, doc.Tasks.Count, string.Join(", ", renamed));
        }

        /// <summary>Imports the tasks and schedules of the document; one of the same name is replaced.</summary>
        public string ImportXMLTasks(string xml)
        {
            SchedulerDocument imported = Parse(xml);
            Change(doc =>
            {
                foreach (DVTaskItem t in imported.Jobs)
                {
                    doc.Jobs.RemoveAll(j => j.TaskName == t.TaskName);
                    doc.Jobs.Add(t);
                }
                foreach (DVScheduleItem s in imported.Tasks)
                {
                    doc.Tasks.RemoveAll(c => c.ScheduleName == s.ScheduleName);
                    doc.Tasks.Add(s);
                }
            });
            return string.Format("{0} task(s), {1} schedule(s) imported", imported.Jobs.Count, imported.Tasks.Count);
        }

        #endregion
    }
}
