using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using PROJECTLib;
using ZalviRo.Driver.Interop;
using ZalviRo.Driver.WCF;
using ZalviRo.RENRINO.Vem.Client;

namespace DVBLL
{
    /// <summary>
    /// Runs of schedules and tasks, as the scheduler's run program (d7RunTask.exe) does them: an export task
    /// exports its report item through the export service (124's client; the engine's export stand-in), an SQL
    /// task runs its statement on its data source (the connectionStrings entry of the alias, through its
    /// providerName, as the engine's SQL driver stand-in opens it), a generic task runs its command.
    /// </summary>
    public partial class DVTaskManager
    {
        public void RunSchedule(string scheduleName)
        {
            RunScheduleWithForcedParamValues(scheduleName, new List<DVTaskParam>());
        }

        /// <summary>Runs the schedule's tasks now, in order; a forced value replaces the task's value of that parameter.</summary>
        public void RunScheduleWithForcedParamValues(string scheduleName, List<DVTaskParam> forcedValues)
        {
            DVScheduleItem schedule = GetSchedule(scheduleName);
            Log(scheduleName, D7TasksLogEventID.SCHED_STARTED, null);
            string error = null;
            foreach (DVTaskItem task in schedule.TaskItems)
            {
                string taskError = Run(task, forcedValues);
                if (taskError != null)
                {
                    error = error == null ? taskError : error + Environment.NewLine + taskError;
                    if (task.FailMgt.CriticalTask == 1)
                        break;
                }
            }
            Log(scheduleName, error == null ? D7TasksLogEventID.SCHED_COMPLETED : D7TasksLogEventID.SCHED_FAILED, error);
            Change(doc =>
            {
                DVScheduleItem s = doc.Tasks.Find(x => x.ScheduleName == scheduleName);
                s.LastRunTime = DateTime.Now;
                s.LastRunResult = error == null ? 1 : 0;
                s.LastRunError = error;
                foreach (DVTaskItem t in schedule.TaskItems)
                    Keep(doc, t);
            });
        }

        /// <summary>Runs one task now; returns its error, empty when it ran.</summary>
        public string RunJobForTest(string taskName)
        {
            DVTaskItem task = GetTaskItem(taskName);
            string error = Run(task, new List<DVTaskParam>());
            Change(doc => Keep(doc, task));
            return error ?? string.Empty;
        }

        private static void Keep(SchedulerDocument doc, DVTaskItem task)
        {
            DVTaskItem t = doc.Jobs.Find(x => x.TaskName == task.TaskName);
            if (t != null)
            {
                t.RunResult = task.RunResult;
                t.RunError = task.RunError;
            }
        }

        /// <summary>Runs the task; returns null when it ran, else its error (also kept in the task).</summary>
        private string Run(DVTaskItem task, List<DVTaskParam> forcedValues)
        {
            Log(task.TaskName, D7TasksLogEventID.TASK_STARTED, null);
            try
            {
                if (task is DVExportTaskItem)
                    RunExport((DVExportTaskItem)task, forcedValues);
                else if (task is DVSQLTaskItem)
                    RunSql((DVSQLTaskItem)task);
                else if (task is DVGenericTaskItem)
                    RunCommand((DVGenericTaskItem)task);
                else
                    throw new NotSupportedException("task type " + task.TaskType);
                task.RunResult = 1;
                task.RunError = null;
                Log(task.TaskName, D7TasksLogEventID.TASK_COMPLETED, null);
            }
            catch (Exception ex)
            {
                task.RunResult = 0;
                task.RunError = ex.Message;
                Log(task.TaskName, D7TasksLogEventID.TASK_FAILED, ex.Message);
            }
            return task.RunResult == 1 ? null : task.RunError;
        }

        /// <summary>
        /// The scheduler's log of the Driver service; a run does not fail for want of its log. The call goes on a
        /// thread of its own: under Mono, opening a net.tcp channel leaves a completed ambient transaction on the
        /// thread that opens it, after which the task's own database connections on that thread fail.
        /// </summary>
        private static void Log(string item, D7TasksLogEventID id, string error)
        {
            var thread = new System.Threading.Thread(() =>
            {
                try
                {
                    using (var log = new ZalviroLogManagement())
                    {
                        if (error == null)
                            log.LogSchedulerInfo(item, (int)id);
                        else
                            log.LogSchedulerError(item, (int)id, error);
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("scheduler log: " + ex.Message);
                }
            });
            thread.Start();
            thread.Join();
        }

        private DVMenuSharedFolderItem GetSharedFolder(string menuAlias, int itemId)
        {
            DVMenu menu = _dvUser.DVMenus.FindByDescription(menuAlias) ?? _dvUser.DVMenus.FindByAlias(menuAlias);
            if (menu == null)
                throw new InvalidOperationException("no menu " + menuAlias);
            var folder = menu.GetMenuItem(itemId) as DVMenuSharedFolderItem;
            if (folder == null)
                throw new InvalidOperationException("no shared folder " + itemId + " in menu " + menuAlias);
            return folder;
        }

        /// <summary>Exports the task's query of its project to its output format, into the file of its destination.</summary>
        private void RunExport(DVExportTaskItem task, List<DVTaskParam> forcedValues)
        {
            string project = GetSharedFolder(task.MenuAlias, task.MenuItemId).GetFullFilePath(task.RelativePath, true);
            if (project == null)
                throw new FileNotFoundException("no project " + task.RelativePath);
            var values = new Dictionary<string, string>();
            foreach (DVTaskParam p in task.Params)
                values[p.Name] = p.Value;
            foreach (DVTaskParam p in forcedValues)
                values[p.Name] = p.Value;

            // "[folder/file.xlsx]sheet!cell!mode" or "folder/file!cell!mode": the file is the part before sheet and cell
            string file = task.FileDest ?? string.Empty;
            file = file.StartsWith("[") && file.IndexOf(']') > 0 ? file.Substring(1, file.IndexOf(']') - 1) : file.Split('!')[0];
            string dest = GetSharedFolder(task.OutMenuAlias, task.OutSharedFolderId).GetFullFilePath(file, false);
            if (dest == null)
                throw new InvalidOperationException("destination out of its shared folder: " + file);

            string work = Path.Combine(Path.GetTempPath(), "tasks-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var vem = new VemExportHlp(new ParameterValueProvider(values), work))
                {
                    string output = vem.ExportToOutput(task.User ?? task.TaskOwner, project, d7projectItemType.d7prjItemQuery, task.VisionItem, task.OutputFormat);
                    Directory.CreateDirectory(Path.GetDirectoryName(dest));
                    File.Copy(output, dest, true);
                }
            }
            finally
            {
                if (Directory.Exists(work))
                    Directory.Delete(work, true);
            }
        }

        private static void RunSql(DVSQLTaskItem task)
        {
            ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings[task.Datasource];
            if (cs == null)
                throw new InvalidOperationException("no data source " + task.Datasource);
            DbProviderFactory factory = DbProviderFactories.GetFactory(cs.ProviderName);
            var builder = new DbConnectionStringBuilder { ConnectionString = cs.ConnectionString };
            if (!string.IsNullOrEmpty(task.User))
            {
                builder["User ID"] = task.User;
                builder["Password"] = task.Password;
            }
            using (DbConnection cn = factory.CreateConnection())
            {
                cn.ConnectionString = builder.ConnectionString;
                cn.Open();
                using (DbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = task.Sql;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        private static void RunCommand(DVGenericTaskItem task)
        {
            bool windows = Path.DirectorySeparatorChar == '\\';
            var psi = new ProcessStartInfo(windows ? "cmd.exe" : "/bin/sh", (windows ? "/c " : "-c ") + (windows ? task.Runcommand : "'" + task.Runcommand.Replace("'", "'\\''") + "'"))
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            using (Process p = Process.Start(psi))
            {
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new InvalidOperationException(string.Format("exit code {0}: {1}", p.ExitCode, err));
            }
        }
    }
}
