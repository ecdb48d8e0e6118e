/*
 * Builds the task and schedule navigation trees and the shared-folder tree for the signed-in user.
 * It also turns task-manager data into display rows, labels, HTML summaries and page URLs. Nearly
 * every member reads the `TaskManager` property, which looks up the user's `DVTaskManager` in the
 * application cache and reloads it when absent, so all callers see the same per-user instance.
 * Schedule and task pages are reached through query strings built with `DVQS`, and tree nodes
 * target the "viewContent" frame. Raw schedule status codes and trigger codes are mapped to
 * localized resource strings before display.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DVBLL;

namespace DVWEB
{
    public static class DWTasks
    {
        /// <summary>
        /// Raw schedule status codes as returned by the task manager; `GetScheduleInfos` tests for
        /// RUNNING and QUEUED, and `GetStatusLabel` maps all four to localized text.
        /// </summary>
        public const string SCH_STATUS_DISABLED = "DISABLED";
        public const string SCH_STATUS_READY = "READY";
        public const string SCH_STATUS_QUEUED = "QUEUED";
        public const string SCH_STATUS_RUNNING = "RUNNING";

        // Tasks TreeView

        private static TreeNode CreateNode(string NodeText, string NodeStyle)
        {
            // The theme-aware node type is returned through the base `TreeNode` type, so callers
            // can add it to any standard `TreeView`; `cssClass` carries the icon and indent
            // styling chosen by the caller.
            return new ZalviRo.Web.UI.Controls.TreeNode()
            {
                Text = NodeText,
                cssClass = NodeStyle
            };
        }

        /// <summary>
        /// Every read repeats the cache lookup, so methods that touch `TaskManager` several times
        /// do several lookups. When there is no cache entry, or no entry for this user, the manager
        /// is rebuilt through `ReloadTaskManager`, and `Global.LastTasksUpdate` is stamped with the
        /// reload time.
        /// </summary>
        public static DVTaskManager TaskManager
        {
            get
            {
                // The cache holds one dictionary shared by all users, keyed by user name; a
                // missing or expired entry yields null here.
                Dictionary<string, DVTaskManager> loadedTaskManagers = (Dictionary<string, DVTaskManager>)HttpContext.Current.Cache["dvTaskManager"];
                DVTaskManager dvTaskManager = null;
                if (loadedTaskManagers != null)
                {
                    loadedTaskManagers.TryGetValue(DWState.DVUser.User, out dvTaskManager);
                }
                // Covers both a missing dictionary and a user with no entry, since `TryGetValue`
                // leaves `dvTaskManager` null on a miss.
                if (dvTaskManager == null)
                {
                    dvTaskManager = DVTaskManager.ReloadTaskManager(DWState.DVUser);
                    Global.LastTasksUpdate = DateTime.Now;
                }
                return dvTaskManager;
            }
        }

        /// <summary>
        /// Rebuilds the tasks tree from scratch on each call. Users who may create schedules get a
        /// Schedules root with one child per schedule and its tasks below it. Users who may create
        /// tasks get a Tasks root listing only tasks that pass `CanEdit`. Finally the previously
        /// selected node is re-selected. `bag` and `Session` are not read here.
        /// </summary>
        public static void Init(StateBag bag, TreeView treeTasks, System.Web.SessionState.HttpSessionState Session)
        {
            // Clearing first prevents duplicate nodes when this runs again on a postback.
            treeTasks.Nodes.Clear();

			// Each root section is gated separately, so a user with neither right gets an empty
			// tree.
			if (DWState.DVUser.CanCreateSchedule)
			{
                // Schedules
                TreeNode schedulesNode = CreateNode(Resources.Tasks.TASKS_Schedules, "zalviroMNUTreeNode zalviroSchedules");
				string theme = "~/App_Themes/" + DWCookie.Theme + "/Images/";
                schedulesNode.NavigateUrl = "~/Tasks/Schedules.aspx";
                schedulesNode.Target = "viewContent";
                treeTasks.Nodes.Add(schedulesNode);

                // Schedule nodes start collapsed; only their task children expand them.
                foreach (DVScheduleItem sch in TaskManager.ScheduleItems)
                {
                    TreeNode scheduleNode = CreateNode(sch.ScheduleName, "zalviroMNUItemTreeNode zalviroSchedule");
                    scheduleNode.Collapse();
                    schedulesNode.ChildNodes.Add(scheduleNode);

                    scheduleNode.Target = "viewContent";

                    NameValueCollection qs = new NameValueCollection();
                    DVQS.SetScheduleName(qs, sch.ScheduleName);
                    scheduleNode.NavigateUrl = "~/Tasks/Schedule.aspx" + DVQS.BuildQS(qs);

                    // Tasks under a schedule carry both schedule and task name in their query
                    // string, unlike the flat Tasks section, which carries only the task name.
                    foreach (DVTaskItem task in sch.TaskItems)
                    {
                        // Style combines the base class name and task type so the theme can pick
                        // an icon per kind, e.g. type Sql on a class deriving from DVTaskItem
                        // gives "zalviroDVTaskItem zalviroTaskTSql ...".
                        string TASKSTYLE = "zalviro" + task.GetType().BaseType.Name + " zalviroTaskT" + task.TaskType + " zalviroMNUItemTreeNode zalviroTask"; ;
                        TreeNode taskNode = CreateNode(task.TaskName, TASKSTYLE);

                        NameValueCollection qsTask = new NameValueCollection();
                        DVQS.SetScheduleName(qsTask, sch.ScheduleName);
                        DVQS.SetTaskName(qsTask, task.TaskName);
                        // Task.aspx is only the fallback; the switch below replaces it for the
                        // three known task types, so any other type keeps this URL.
                        taskNode.NavigateUrl = "~/Tasks/Task.aspx" + DVQS.BuildQS(qsTask);

                        switch (task.TaskType)
                        {
                            case DVTaskItem.taskTypeSql: taskNode.NavigateUrl = "~/Tasks/SQLTask.aspx" + DVQS.BuildQS(qsTask); break;
                            case DVTaskItem.taskTypeGeneric: taskNode.NavigateUrl = "~/Tasks/GenericTask.aspx" + DVQS.BuildQS(qsTask); break;
                            case DVTaskItem.taskTypeExport: taskNode.NavigateUrl = "~/Tasks/ExportTask.aspx" + DVQS.BuildQS(qsTask); break;
                        }

                        taskNode.Target = "viewContent";
                        scheduleNode.ChildNodes.Add(taskNode);
                    }
                }
			}
            // Flat list of tasks, independent of which schedules use them.
            if (DWState.DVUser.CanCreateTask)
            {
                // Tasks

                TreeNode tasksNode = CreateNode(Resources.Resources.TasksNode, "zalviroMNUTreeNode zalviroTasks");
                tasksNode.NavigateUrl = "~/Tasks/Tasks.aspx";
                tasksNode.Target = "viewContent";
                treeTasks.Nodes.Add(tasksNode);

                foreach (DVTaskItem task in TaskManager.TaskItems)
                {
                    // Tasks the user cannot edit are left out of the tree entirely rather than
                    // shown disabled.
                    if (task.CanEdit())
                    {
                        // Same style string as for scheduled tasks, so a task looks the same in
                        // both sections.
                        string TASKSTYLE = "zalviro" + task.GetType().BaseType.Name + " zalviroTaskT" + task.TaskType + " zalviroMNUItemTreeNode zalviroTask"; ;
                        TreeNode taskNode = CreateNode(task.TaskName, TASKSTYLE);

                        NameValueCollection qsTask = new NameValueCollection();
                        // No schedule name here, so the target page opens the task outside any
                        // schedule context.
                        DVQS.SetTaskName(qsTask, task.TaskName);
                        taskNode.NavigateUrl = "~/Tasks/Task.aspx" + DVQS.BuildQS(qsTask);

                        switch (task.TaskType)
                        {
                            case DVTaskItem.taskTypeSql: taskNode.NavigateUrl = "~/Tasks/SQLTask.aspx" + DVQS.BuildQS(qsTask); break;
                            case DVTaskItem.taskTypeGeneric: taskNode.NavigateUrl = "~/Tasks/GenericTask.aspx" + DVQS.BuildQS(qsTask); break;
                            case DVTaskItem.taskTypeExport: taskNode.NavigateUrl = "~/Tasks/ExportTask.aspx" + DVQS.BuildQS(qsTask); break;
                        }

                        taskNode.Target = "viewContent";
                        tasksNode.ChildNodes.Add(taskNode);
                    }
                }
            }

            // The saved value path is resolved against the tree just rebuilt. Nodes get no
            // explicit `Value`, so each node's value is its text, and the path is the texts joined
            // by the tree's path separator: for example the Schedules root text, then a schedule
            // name, then a task name. A renamed or removed item makes `FindNode` return null, and
            // nothing is selected.
            string theTreeNodePath = DWState.DVLastTreeTaskItem;
            if (theTreeNodePath != null)
            {
                TreeNode theTreeNode = treeTasks.FindNode(theTreeNodePath);
                if (theTreeNode != null)
                {
                    theTreeNode.Select();
                }
            }
        }

        /// <summary>
        /// Builds one expanded top-level node per menu that has items. Beneath each menu node,
        /// visible folder items are added only when they end up with content, and visible
        /// shared-folder items are loaded and filled with their folder and group entries. Type
        /// tests use exact type equality, so menu items of any subclass of these two types are
        /// skipped.
        /// </summary>
        public static void LoadTreeSharedFolders(DVUser dvUser, TreeView treeSharedFolders)
        {
            treeSharedFolders.Nodes.Clear();

            DVMenuList dvMenus = dvUser.DVMenus;

            foreach (DVMenu dvMenu in dvMenus)
            {
                // Menus whose `MenuItems` is null produce no node at all, not an empty one.
                if (dvMenu.MenuItems != null)
                {
                    TreeNode node2 = new TreeNode(dvMenu.Description);
                    node2.Expand();
                    string theme = "~/App_Themes/" + DWCookie.Theme + "/Images/";
                    node2.ImageUrl = theme + "menu.gif";

                    treeSharedFolders.Nodes.Add(node2);

                    foreach (var dvMenuItem in dvMenu.MenuItems)
                    {
                        // Folder
                        if (typeof(DVMenuFolderItem).Equals(dvMenuItem.GetType()) && (dvMenuItem.Visible))
                        {
                            // The folder subtree is built first and attached under a labelled node
                            // only if it came back non-empty, so folders with nothing beneath them
                            // disappear.
                            TreeNode folderNode = LoadTreeFolder(dvUser, (DVMenuFolderItem)dvMenuItem);
                            if (folderNode.ChildNodes.Count > 0)
                            {
                                TreeNode node = new TreeNode(dvMenuItem.Text);
                                node.Value = dvMenuItem.Id.ToString();
                                node.ImageUrl = theme + "folder.gif";
                                node.ChildNodes.Add(folderNode);
                                node2.ChildNodes.Add(node);
                            }
                        }
                        // SharedFolder
                        else if (typeof(DVMenuSharedFolderItem).Equals(dvMenuItem.GetType()) && (dvMenuItem.Visible))
                        {
                            TreeNode node = new TreeNode(dvMenuItem.Text);
                            node.Value = dvMenuItem.Id.ToString();
                            node.ImageUrl = theme + "sharedfolder.gif";
                            ((DVMenuSharedFolderItem)dvMenuItem).LoadSharedFolderContentWithEmptyGroupFolders(dvUser, true);
                            // The shared folder's content is loaded with empty group folders
                            // before its file items are walked; the shared-folder node is added
                            // even when that walk adds no children.
                            LoadTreeFileItems((DVMenuSharedFolderItem)dvMenuItem, ((DVMenuSharedFolderItem)dvMenuItem).FileItems, node);
                            node2.ChildNodes.Add(node);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an unlabeled holder node that gains children only from nested folders that
        /// themselves have content, or from shared folders' folder and group items. The caller's
        /// child-count check uses this to prune. For example, a folder holding one shared folder
        /// with only reports in it gets text here but no children, so it is dropped. Unlike the top
        /// level, `Visible` is not checked at this depth.
        /// </summary>
        private static TreeNode LoadTreeFolder(DVUser dvUser, DVMenuFolderItem folderItem)
        {
            TreeNode rootNode = new TreeNode();
            string theme = "~/App_Themes/" + DWCookie.Theme + "/Images/";

            foreach (var dvMenuItem in folderItem.MenuItems)
            {
                // Folder
                if (typeof(DVMenuFolderItem).Equals(dvMenuItem.GetType()))
                {
                    // Recursion bottoms out at folders with no folder or shared-folder children,
                    // which return an empty holder.
                    TreeNode folderNode = LoadTreeFolder(dvUser, (DVMenuFolderItem)dvMenuItem);
                    if (folderNode.ChildNodes.Count > 0)
                    {
                        rootNode.Text = dvMenuItem.Text;
                        rootNode.Value = dvMenuItem.Id.ToString();
                        rootNode.ImageUrl = theme + "folder.gif";
                        rootNode.ChildNodes.Add(folderNode);
                    }
                }
                // SharedFolder
                else if (typeof(DVMenuSharedFolderItem).Equals(dvMenuItem.GetType()))
                {
                    // Text, id and icon are set on the holder itself rather than on a new child
                    // node.
                    rootNode.Text = dvMenuItem.Text;
                    rootNode.Value = dvMenuItem.Id.ToString();
                    rootNode.ImageUrl = theme + "sharedfolder.gif";
                    ((DVMenuSharedFolderItem)dvMenuItem).LoadSharedFolderContentWithEmptyGroupFolders(dvUser, true);
                    LoadTreeFileItems((DVMenuSharedFolderItem)dvMenuItem, ((DVMenuSharedFolderItem)dvMenuItem).FileItems, rootNode);
                }
            }
            return rootNode;
        }

        /// <summary>
        /// Walks a file-item list recursively and mirrors only its Folder and Group entries as tree
        /// nodes. Other item types, such as queries or reports, are ignored, so the tree shows
        /// structure only. A folder or group is added even if it has no sub-folders.
        /// </summary>
        private static void LoadTreeFileItems(DVMenuSharedFolderItem dvMenuSharedFolderItem, DVFileItemList FileItemList, TreeNode Node)
        {
            foreach (DVFileItem FileItem in FileItemList)
            {
                // Filtering happens before recursion, so children of non-container items are never
                // visited.
                if (FileItem.Type == DVFileItemType.Folder || FileItem.Type == DVFileItemType.Group)
                {
                    TreeNode pNode = new TreeNode();
                    string theme = "~/App_Themes/" + DWCookie.Theme + "/Images/";
                    if (FileItem.Type == DVFileItemType.Folder)
                    {
                        pNode.ImageUrl = theme + "folder.gif";
                    }
                    else
                    {
                        pNode.ImageUrl = theme + "groups.png";
                    }

                    pNode.Text = FileItem.DisplayName;

                    // Children are filled in before `pNode` is attached to its parent; the order
                    // does not change the result, only when the node joins the tree.
                    LoadTreeFileItems(dvMenuSharedFolderItem, FileItem.Items, pNode);

                    Node.ChildNodes.Add(pNode);
                }
            }
        }

        /// <summary>
        /// Maps a schedule trigger-type code to its localized frequency name; codes with no case
        /// fall through to "??".
        /// </summary>
        public static String GetFrequencyLabel(int TriggerType)
        {
            switch (TriggerType)
            {
                case 0 /*Frequency.TRIGGER_TYPE_ONCE*/: return Resources.Tasks.Once;
                case 1 /*Frequency.TRIGGER_TYPE_DAILY*/: return Resources.Tasks.Daily;
                case 2 /*Frequency.TRIGGER_TYPE_WEEKLY*/: return Resources.Tasks.Weekly;
                case 3 /*Frequency.TRIGGER_TYPE_MONTHLY*/: return Resources.Tasks.Monthly;
                case 4 /*Frequency.TRIGGER_TYPE_WEEKDAY*/: return Resources.Tasks.Monthly;
                case 10 /*Frequency.TRIGGER_TYPE_RUN_NOW*/: return Resources.Tasks.Now;
            }
            return "??";
        }

        /// <summary>
        /// A null or unrecognised status falls through the switch to the localized "unknown" label,
        /// since null matches no string case.
        /// </summary>
        public static String GetStatusLabel(String Status)
        {
            switch (Status)
            {
                case SCH_STATUS_READY: return Resources.Tasks.Schedule_Ready;
                case SCH_STATUS_DISABLED: return Resources.Tasks.Schedule_Disabled;
                case SCH_STATUS_QUEUED: return Resources.Tasks.Schedule_Queued;
                case SCH_STATUS_RUNNING: return Resources.Tasks.Schedule_Running;
            }
            return Resources.Tasks.Schedule_Unknown;
        }

        /// <summary>
        /// Builds one grid row for the schedule whose name matches exactly (case-sensitive).
        /// Returns null when there is no such schedule. Unlike `GetGridScheduleItems`, it leaves
        /// the `CanEdit`, `CanDelete` and `CanRun` flags at their defaults.
        /// </summary>
        public static ScheduleItem GetGridScheduleItem(String sch_name)
        {
            // `Exists` and then `Find` scan the list twice and read `TaskManager` twice; `Find`
            // cannot return null here because `Exists` already matched.
            if (TaskManager.ScheduleItems.Exists(s => s.ScheduleName == sch_name) == true)
            {
                DVScheduleItem schedule = TaskManager.ScheduleItems.Find(s => s.ScheduleName == sch_name);

                string Status, LastRunTime, NextRunTime, LastRunResult, LastRunError;
                GetScheduleInfos(schedule.ScheduleName, out Status, out LastRunTime, out NextRunTime, out LastRunResult, out LastRunError);

                return new ScheduleItem(
                    schedule.ScheduleName,
                    GetFrequencyLabel(schedule.Frequency.TriggerType),
                    schedule.Comment,
                    Status,
                    LastRunTime,
                    NextRunTime,
                    LastRunResult,
                    LastRunError,
                    DWTasks.BuildUrlForOneSchedule(schedule.ScheduleName));
            }
            return null;
        }
        /// <summary>
        /// A null search text returns every schedule. Otherwise matching is a case-insensitive
        /// substring test, so "ly" matches "Daily" and an empty string matches all. Each row gets
        /// its run info, frequency label, detail URL and rights flags, and the rows are sorted by
        /// schedule name.
        /// </summary>
        public static List<ScheduleItem> GetGridScheduleItems(String searchTxt)
        {
            List<ScheduleItem> retVal = new List<ScheduleItem>();
            // When there is no filter, `schedules` is the manager's own list rather than a copy;
            // it is only iterated here.
            List<DVScheduleItem> schedules = searchTxt != null ? TaskManager.ScheduleItems.FindAll(t => t.ScheduleName.ToLower().Contains(searchTxt.ToLower())) : TaskManager.ScheduleItems;
            // We use for each here, because the items' list is fully loaded anyhow
            foreach (DVScheduleItem schedule in schedules)
            {

                string Status, LastRunTime, NextRunTime, LastRunResult, LastRunError;
                GetScheduleInfos(schedule.ScheduleName, out Status, out LastRunTime, out NextRunTime, out LastRunResult, out LastRunError);

                ScheduleItem item = new ScheduleItem(
                    schedule.ScheduleName,
                    GetFrequencyLabel(schedule.Frequency.TriggerType),
                    schedule.Comment,
                    Status,
                    LastRunTime,
                    NextRunTime,
                    LastRunResult,
                    LastRunError,
                    DWTasks.BuildUrlForOneSchedule(schedule.ScheduleName));

                // Rights are a bit mask. For example, a value with the Edit and Run bits set gives
                // CanEdit and CanRun true and CanDelete false.
                DVActionType rights = (DVActionType)(Int32)schedule.ScheduleRights;
                item.CanEdit = DVActionType.Edit == (rights & DVActionType.Edit);
                item.CanDelete = DVActionType.Delete == (rights & DVActionType.Delete);
                item.CanRun = DVActionType.Run == (rights & DVActionType.Run);

                retVal.Add(item);
            }

            // Rows are sorted after they are built, so the order is independent of the manager's
            // list order.
            retVal = retVal.OrderBy(x => x.ScheduleName).ToList();
            return retVal;
        }

        // Get information on schedules
        public static bool GetScheduleInfos(String ScheduleName, out String Status, out String LastRunTime, out String NextRunTime, out String LastRunResult, out String LastRunError)
        {
            // Every output starts empty, so a caller sees empty strings for anything not reached
            // before an exception.
            Status = LastRunTime = NextRunTime = LastRunResult = string.Empty;
            LastRunError = string.Empty;
            try
            {
                System.DateTime StartTime, NextTime;
                Int32 RunResult;
                // `Status` is passed by ref and comes back as a raw code such as RUNNING, which is
                // why it is initialized first.
                TaskManager.GetScheduleRunInfos(ScheduleName, ref Status, out StartTime, out NextTime, out RunResult);
                // Must be computed before `Status` is replaced by its localized label on the next
                // line, because the label no longer matches the raw codes.
                bool QueuedOrRunning = (Status == SCH_STATUS_RUNNING || Status == SCH_STATUS_QUEUED);
                Status = DWTasks.GetStatusLabel(Status);
                LastRunResult = string.Empty;
                // A year of 1900 or earlier means no run has happened; `DateTime.MinValue` (year
                // 1), for example, yields an empty last-run time.
                if (StartTime.Year > 1900)
                {
                    LastRunTime = StartTime.ToString();
                    if (!QueuedOrRunning)
                    {
                        // While queued or running, the last start time is still shown but no
                        // result is shown, since that run has not finished. A result code of 1
                        // counts as success; any other value marks failure and fetches the error
                        // text.
                        if (RunResult == 1) LastRunResult = Resources.Tasks.Sch_LastRunResultSucceeded;
                        else
                        {
                            LastRunResult = Resources.Tasks.Sch_LastRunResultFailed2;
                            LastRunError = TaskManager.GetTaskLastRunError(ScheduleName);
                        }
                    }
                }
                else LastRunTime = string.Empty;
                // Same year sentinel for the next run: no scheduled next time gives an empty
                // string.
                if (NextTime.Year > 1900)
                {
                    NextRunTime = NextTime.ToString();
                }
                else NextRunTime = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
            }
            // Reached only when something in the try block threw; the exception is discarded and
            // the caller gets false with whatever outputs were set so far.
            return false;
        }


        /// <summary>
        /// Shortcut to the current user's task list through the cached manager.
        /// </summary>
        public static DVTaskItemList Tasks
        {
            get
            {
                return TaskManager.TaskItems;
            }
        }

        /// <summary>
        /// Returns a page-relative URL such as SQLTask.aspx plus the task-name query, so it
        /// resolves against the current page's folder. An unrecognised task type yields an empty
        /// string.
        /// </summary>
        public static string BuildUrlForOneTask(string TaskName, string TaskType)
        {
            NameValueCollection qs = new NameValueCollection();
            DVQS.SetTaskName(qs, TaskName);
            string TaskDetailsURL = string.Empty;
            switch (TaskType)
            {
                case DVTaskItem.taskTypeSql: TaskDetailsURL = "SQLTask.aspx" + DVQS.BuildQS(qs); break;
                case DVTaskItem.taskTypeGeneric: TaskDetailsURL = "GenericTask.aspx" + DVQS.BuildQS(qs); break;
                case DVTaskItem.taskTypeExport: TaskDetailsURL = "ExportTask.aspx" + DVQS.BuildQS(qs); break;
            }
            return TaskDetailsURL;
        }

        /// <summary>
        /// Builds an HTML fragment describing a task for display, with each line ending in
        /// `&lt;br/&gt;`. Values taken from the task are HTML-encoded, while resource labels are
        /// inserted as-is. Type-specific details come first, then a "~~~" separator line and the
        /// schedule section.
        /// </summary>
        public static string GetTaskInfos(DVTaskItem dvTask)
        {
            String retVal = String.Empty;

            // A task type with no case adds nothing here, so only the schedule section is
            // produced.
            switch (dvTask.TaskType)
            {
                case DVTaskItem.taskTypeExport:
                    {
                        DVExportTaskItem exportTask = (DVExportTaskItem)dvTask;
                        if (exportTask.Comment != null && exportTask.Comment.Length > 0)
                        {
                            retVal += String.Format("{0}<br/>", HttpUtility.HtmlEncode(exportTask.Comment));
                        }
                        retVal += String.Format("{0}{1}<br/>", Resources.Tasks.MenuAlias, HttpUtility.HtmlEncode(exportTask.MenuAlias));
                        DVMenu dvMenu = DWState.DVUser.GetMenu(exportTask.MenuAlias);
                        DVMenuItem dvMenuItem = dvMenu.GetMenuItem(exportTask.MenuItemId);
                        // A relative path marks an export of a single item inside a shared folder,
                        // giving four lines. Without one, the export is described by its menu item
                        // alone.
                        if (exportTask.RelativePath != null)
                        {
                            retVal += String.Format("{0}{1}<br/>", Resources.Tasks.SharedFolder, HttpUtility.HtmlEncode(dvMenuItem.Text));
                            retVal += String.Format("{0}{1}<br/>", Resources.Tasks.WFVProject, HttpUtility.HtmlEncode(exportTask.RelativePath));
                            String VisionItemName = String.Empty;
                            switch (exportTask.VisionItemType)
                            {
                                case DVFileItemType.Query: VisionItemName = Resources.Tasks.QueryName; break;
                                case DVFileItemType.Report: case DVFileItemType.ReportBak: VisionItemName = Resources.Tasks.ReportName; break;
                                case DVFileItemType.Pivot: VisionItemName = Resources.Tasks.PivotName; break;
                                case DVFileItemType.Cube: case DVFileItemType.CubeSmall: VisionItemName = Resources.Tasks.CubeName; break;
                            }
                            retVal += String.Format("{0}{1}<br/>", VisionItemName, HttpUtility.HtmlEncode(exportTask.VisionItem));
                        }
                        else
                        {
                            retVal += String.Format("{0} {1}<br/>", Resources.Tasks.MenuItem2, HttpUtility.HtmlEncode(dvMenuItem.Text));
                        }
                        // The three fixed export types get fixed names; every other type shows the
                        // task's own `OutputFormat` text.
                        String ExportFormat = String.Empty;
                        switch (exportTask.TypeExport)
                        {
                            case DVTaskExportType.PDF: ExportFormat = "PDF"; break;
                            case DVTaskExportType.HTML: ExportFormat = "HTML"; break;
                            case DVTaskExportType.PivotTable: ExportFormat = "Excel Pivot Table"; break;
                            default: ExportFormat = exportTask.OutputFormat; break;
                        }
                        retVal += String.Format("{0} {1}<br/>", Resources.Tasks.OutputFormat, HttpUtility.HtmlEncode(ExportFormat));
                        break;
                    }
                case DVTaskItem.taskTypeSql:
                    {
                        DVSQLTaskItem sqlTask = (DVSQLTaskItem)dvTask;
                        if (sqlTask.Comment != null && sqlTask.Comment.Length > 0)
                        {
                            retVal += String.Format("{0}<br/>", HttpUtility.HtmlEncode(sqlTask.Comment));
                        }
                        retVal += String.Format("{0} {1}<br/>", Resources.Tasks.DataSource, HttpUtility.HtmlEncode(sqlTask.Datasource));
                        String sql = sqlTask.Sql;
                        // Long SQL is cut before encoding: an 80-character statement shows its
                        // first 50 characters followed by "...".
                        if (sql.Length > 50)
                        {
                            sql = sql.Substring(0, 50) + "...";
                        }
                        retVal += String.Format("{0} {1}<br/>", Resources.Tasks.SQL, HttpUtility.HtmlEncode(sql));
                        break;
                    }
                case DVTaskItem.taskTypeGeneric:
                    {
                        DVGenericTaskItem genericTask = (DVGenericTaskItem)dvTask;
                        if (genericTask.Comment != null && genericTask.Comment.Length > 0)
                        {
                            retVal += String.Format("{0}<br/>", HttpUtility.HtmlEncode(genericTask.Comment));
                        }
                        retVal += String.Format("{0} {1}<br/>", Resources.Tasks.RunCommand, HttpUtility.HtmlEncode(genericTask.Runcommand));
                        break;
                    }
            }

            // Schedule infos
            if (dvTask.ScheduleItems.Count == 0)
            {
                // A task with no schedules shows only a "not scheduled" line after the separator.
                retVal += String.Format("~~~<br/>{0}<br/>", Resources.Tasks.TaskNotScheduled);
            }
            else
            {
                DateTime? lastRunTime, nextRunTime;
                dvTask.GetRunInfos(out lastRunTime, out nextRunTime);
                retVal += String.Format("~~~<br/>{0}: {1}<br/>", Resources.Tasks.TASKS_Schedules, HttpUtility.HtmlEncode(String.Join(", ", dvTask.ScheduleItems.Select(x => x.ScheduleName))));
                // Times are shown only when present and after 1900, the same "never" sentinel used
                // in `GetScheduleInfos`.
                if (lastRunTime.HasValue && lastRunTime.Value.Year > 1900)
                {
                    retVal += String.Format("{0}: {1}<br/>", Resources.Tasks.Sch_LastRunTime, lastRunTime.ToString());
                }
                if (nextRunTime.HasValue && nextRunTime.Value.Year > 1900)
                {
                    retVal += String.Format("{0}: {1}<br/>", Resources.Tasks.Sch_NextRunTime, nextRunTime.ToString());
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same filtering rules as `GetGridScheduleItems`: null returns all, otherwise a
        /// case-insensitive substring match on the task name. Tasks failing `CanEdit` are then
        /// skipped, each row gets rights flags and the last run error, and the result is sorted by
        /// task name.
        /// </summary>
        public static List<TaskItem> GetGridTaskItems(string searchTxt)
        {
            List<TaskItem> retVal = new List<TaskItem>();
            List<DVTaskItem> tasks = searchTxt != null ? Tasks.FindAll(t => t.TaskName.ToLower().Contains(searchTxt.ToLower())) : Tasks;

            // We use for each here, because the items' list is fully loaded anyhow
            foreach (DVTaskItem task in tasks)
            {
                // Filter the ones you don't have access to
                if (task.CanEdit())
                {
                    // The detail URL comes from `BuildUrlForOneTask`, so tasks of unknown type get
                    // an empty link.
                    TaskItem item = new TaskItem(task.TaskName, task.TaskType, task.TaskOwner, DWTasks.BuildUrlForOneTask(task.TaskName, task.TaskType), task.RunResult);

                    DVActionType rights = (DVActionType)(Int32)task.TaskRights;
                    item.CanEdit = DVActionType.Edit == (rights & DVActionType.Edit);
                    item.CanDelete = DVActionType.Delete == (rights & DVActionType.Delete);
                    item.CanRun = DVActionType.Run == (rights & DVActionType.Run);
                    item.LastError = task.RunError;

                    retVal.Add(item);
                }
            }

            retVal = retVal.OrderBy(x => x.TaskName).ToList();
            return retVal;
        }

        /// <summary>
        /// Page-relative URL to a schedule's detail page, resolved against the current page's
        /// folder.
        /// </summary>
        public static string BuildUrlForOneSchedule(String ScheduleName)
        {
            NameValueCollection qs = new NameValueCollection();
            DVQS.SetScheduleName(qs, ScheduleName);
            string ScheduleDetailsURL = "Schedule.aspx" + DVQS.BuildQS(qs);
            return ScheduleDetailsURL;
        }

        /// <summary>
        /// Builds an absolute link that runs a schedule directly. The caller supplies scheme, host
        /// and port with no trailing slash, `ToAbsolute` turns the app-relative path into a rooted
        /// one such as /App/Tasks/RunSchedule.aspx, and the query string is appended.
        /// </summary>
        public static string BuildRunScheduleURLShortcut(string URLSchemeDomainAnPort, String scheduleName)
        {
            string myTgtPageUrl = "~/Tasks/RunSchedule.aspx";
            NameValueCollection qs = new NameValueCollection();
            DVQS.SetScheduleName(qs, scheduleName);
            // The task manager may add further entries to `qs` by ref, so its parameters travel in
            // the same query string as the schedule name.
            TaskManager.AddTaskParametersToQueryString(scheduleName, ref qs);
            myTgtPageUrl = URLSchemeDomainAnPort + VirtualPathUtility.ToAbsolute(myTgtPageUrl) + DVQS.BuildQS(qs);
            return myTgtPageUrl;
        }


       
        /* Run in background */
        public static RunTaskInfos GetJobRunInfos(string jobname)
        {
            // Wraps the task manager's job status and detail text for a named background job into
            // one result object.
            string details;
            DVBLL.TASK_STATUS status = TaskManager.GetJobResult(jobname, out details);
            return new RunTaskInfos { status = status, details = details };
        }
    }
}
