/*
 * Static helpers that turn the current user's task manager into web output: tree views, grid rows,
 * localized labels, URLs and HTML tooltips for schedules and tasks. Almost every member goes
 * through the TaskManager property. That property fetches the manager from the application cache,
 * keyed by user name, and reloads it when it is missing. Init rebuilds the task tree from scratch.
 * LoadTreeSharedFolders does the same for shared folders, recursing through LoadTreeFolder and
 * LoadTreeFileItems. The grid methods combine the manager's items with GetScheduleInfos,
 * GetFrequencyLabel and the URL builders, filter them by search text and edit rights, and sort
 * them by name.
 */
using System;
using System.Web.UI.WebControls;
using DVBLL;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;

namespace DVWEB
{
	/// <summary>
	/// Utility class for Tasks and schedules
	/// </summary>
	public static class DWTasks
	{
		#region Constants

		/// <summary>
		/// Raw status codes from the task manager's Status output. GetStatusLabel maps them to
		/// localized text, and GetScheduleInfos treats RUNNING and QUEUED as in progress.
		/// </summary>
		public const string SCH_STATUS_DISABLED = "DISABLED";
		public const string SCH_STATUS_READY = "READY";
		public const string SCH_STATUS_QUEUED = "QUEUED";
		public const string SCH_STATUS_RUNNING = "RUNNING";

		#endregion

		#region Utilities

		/// <summary>
		/// Creates a TreeNode
		/// </summary>
		/// <param name="NodeText">Text of the node</param>
		/// <param name="NodeStyle">Style of the node</param>
		private static TreeNode CreateNode(string NodeText, string NodeStyle)
		{
			// Returns a derived TreeNode type that has a cssClass property. Callers hold it as the
			// base TreeNode, so the class has to be set here when the node is created.
			return new ZalviRo.Web.UI.Controls.TreeNode() { Text = NodeText, cssClass = NodeStyle };
		}

		#endregion

		/// <summary>
		/// Returns instance of TaskManager for the scheduler
		/// </summary>
		public static DVTaskManager TaskManager
		{
			get
			{
                // The cache holds a dictionary of task managers keyed by user name. A missing
                // dictionary and a missing entry for this user both lead to a reload.
                Dictionary<string, DVTaskManager> dvTaskManagers = (Dictionary<string, DVTaskManager>)HttpContext.Current.Cache["dvTaskManager"];
                DVTaskManager ret = null;
                if (dvTaskManagers != null) {
                    dvTaskManagers.TryGetValue(DWState.DVUser.User, out ret);
                }
                // Nothing here writes the reloaded manager into the cache. Every read of this
                // property repeats the lookup, so a method that uses TaskManager several times
                // looks it up each time.
                if (ret == null) {
                    ret = DVTaskManager.ReloadTaskManager(DWState.DVUser);
                    Global.LastTasksUpdate = DateTime.Now;
                }
				return ret;
			}
		}


		/// <summary>
		/// This loads the tasks and schedules list
		/// </summary>
		/// <param name="treeTasks">The tree view to fill up</param>
		public static void Init(StateBag bag, TreeView treeTasks, System.Web.SessionState.HttpSessionState Session)
		{
			// Reset the treeview
			treeTasks.Nodes.Clear();

			// Create the root nodes and fill the tree
			if (DWState.DVUser.CanCreateSchedule)
			{
				// The schedules branch, with every schedule and its tasks, is built only for users
				// who may create schedules. Each node opens its page in the frame named
				// viewContent.
				TreeNode RootNode_Schedules = CreateNode(Resources.Tasks.TASKS_Schedules, "zalviroMNUTreeNode zalviroSchedules");
				string ImagesUrl = "~/App_Themes/" + DWCookie.Theme + "/Images/";
				RootNode_Schedules.NavigateUrl = @"~/Tasks/Schedules.aspx";
				RootNode_Schedules.Target = "viewContent";
				treeTasks.Nodes.Add(RootNode_Schedules);
				foreach (DVScheduleItem tmpSchedule in TaskManager.ScheduleItems)
				{
					// Schedule nodes start collapsed and link to Schedule.aspx, with the schedule
					// name put in the query string by DVQS.
					TreeNode NodeSchedule = CreateNode(tmpSchedule.ScheduleName, "zalviroMNUItemTreeNode zalviroSchedule");
					NodeSchedule.Collapse();
					RootNode_Schedules.ChildNodes.Add(NodeSchedule);
					NodeSchedule.Target = "viewContent";
					NameValueCollection qs = new NameValueCollection();
					DVQS.SetScheduleName(qs, tmpSchedule.ScheduleName);
					NodeSchedule.NavigateUrl = @"~/Tasks/Schedule.aspx" + DVQS.BuildQS(qs);
					foreach (DVTaskItem tmpTask in tmpSchedule.TaskItems)
					{
						TreeNode NodeTask;
						// The CSS classes combine the base type name of the task object and its
						// TaskType; for example, TaskType "sql" yields "zalviroTaskTsql".
						string stylename = "zalviro" + tmpTask.GetType().BaseType.Name + " zalviroTaskT" + tmpTask.TaskType + " zalviroMNUItemTreeNode zalviroTask";

						NodeTask = CreateNode(tmpTask.TaskName, stylename);
						// Task links under a schedule carry both the schedule name and the task
						// name. Links in the tasks branch below carry only the task name.
						qs = new NameValueCollection();
						DVQS.SetScheduleName(qs, tmpSchedule.ScheduleName);
						DVQS.SetTaskName(qs, tmpTask.TaskName);
						// Task.aspx is the fallback. The switch replaces it for the sql, generic
						// and export types, so any other TaskType keeps this page.
						NodeTask.NavigateUrl = @"~/Tasks/Task.aspx" + DVQS.BuildQS(qs);
						switch (tmpTask.TaskType)
						{
							case "sql":
								NodeTask.NavigateUrl = @"~/Tasks/SQLTask.aspx" + DVQS.BuildQS(qs);
								break;
							case "generic":
								NodeTask.NavigateUrl = @"~/Tasks/GenericTask.aspx" + DVQS.BuildQS(qs);
								break;
							case "export":
								NodeTask.NavigateUrl = @"~/Tasks/ExportTask.aspx" + DVQS.BuildQS(qs);
								break;
						}
						NodeTask.Target = "viewContent";
						NodeSchedule.ChildNodes.Add(NodeTask);
					}
				}
				
				
			}

			// The tasks branch lists only tasks whose CanEdit returns true. It is built
			// independently of the schedules branch, so a task can appear in both.
			if (DWState.DVUser.CanCreateTask)
			{
				TreeNode RootNode_Tasks = CreateNode(Resources.Resources.TasksNode, "zalviroMNUTreeNode zalviroTasks");
				RootNode_Tasks.NavigateUrl = @"~/Tasks/Tasks.aspx";
				RootNode_Tasks.Target = "viewContent";
				treeTasks.Nodes.Add(RootNode_Tasks);
				foreach (DVTaskItem tmpTask in TaskManager.TaskItems)
				{
					if (tmpTask.CanEdit())
					{
						TreeNode NodeTask;
						string stylename = "zalviro" + tmpTask.GetType().BaseType.Name + " zalviroTaskT" + tmpTask.TaskType + " zalviroMNUItemTreeNode zalviroTask";

						NodeTask = CreateNode(tmpTask.TaskName, stylename);
						NameValueCollection qs = new NameValueCollection();
						DVQS.SetTaskName(qs, tmpTask.TaskName);
						NodeTask.NavigateUrl = @"~/Tasks/Task.aspx" + DVQS.BuildQS(qs);
						switch (tmpTask.TaskType)
						{
							case "sql":
								NodeTask.NavigateUrl = @"~/Tasks/SQLTask.aspx" + DVQS.BuildQS(qs);
								break;
							case "generic":
								NodeTask.NavigateUrl = @"~/Tasks/GenericTask.aspx" + DVQS.BuildQS(qs);
								break;
							case "export":
								NodeTask.NavigateUrl = @"~/Tasks/ExportTask.aspx" + DVQS.BuildQS(qs);
								break;
						}
						NodeTask.Target = "viewContent";
						RootNode_Tasks.ChildNodes.Add(NodeTask);
					}
				}
			}

            // Restores the previously selected node by passing the stored value path to FindNode.
            // If the rebuilt tree no longer has that node, nothing is selected.
            string tmp = DWState.DVLastTreeTaskItem;
            if (tmp != null)
            {
                TreeNode tn = treeTasks.FindNode(tmp);
                if (tn != null)
                {
                    tn.Select();
                }
            }
		}

        /// <summary>
        /// This loads the shared folder list
        /// </summary>
        /// <param name="dvUser">The DVUser</param>
        /// <param name="treeSharedFolders">The tree view to fill up</param>
        public static void LoadTreeSharedFolders(DVUser dvUser, TreeView treeSharedFolders)
        {
            // Reset the treeview
            treeSharedFolders.Nodes.Clear();

            // Create the root nodes and fill the tree
            foreach (DVMenu tmpMenu in dvUser.DVMenus)
            {
                // A menu whose item list is null gets no root node. A menu with an empty list
                // still gets an expanded root with no children.
                if (tmpMenu.MenuItems != null)
                {
                    TreeNode RootNode_MenuItems = new TreeNode(tmpMenu.Description);
                    RootNode_MenuItems.Expand();

                    string ImagesUrl = "~/App_Themes/" + DWCookie.Theme + "/Images/";
                    RootNode_MenuItems.ImageUrl = ImagesUrl + "menu.gif";
                    treeSharedFolders.Nodes.Add(RootNode_MenuItems);

                    foreach (DVMenuItem tmpMenuItem in tmpMenu.MenuItems)
                    {
                        // The type comparison is exact, so subclasses of the folder and
                        // shared-folder item types match neither branch and are skipped. Invisible
                        // items are skipped too.
                        if ((typeof(DVMenuFolderItem)).Equals(tmpMenuItem.GetType()) && tmpMenuItem.Visible)
                        {
                            TreeNode tmpTreeNode = LoadTreeFolder(dvUser, (DVMenuFolderItem)tmpMenuItem);
                            // A folder is shown only when its recursive subtree produced at least
                            // one child. The returned node is then nested under a new node named
                            // after this folder.
                            if (tmpTreeNode.ChildNodes.Count>0)
                            {
                                TreeNode RootNode_MenuItemFolder = new TreeNode(tmpMenuItem.Text);
                                RootNode_MenuItemFolder.Value = tmpMenuItem.Id.ToString();

                                RootNode_MenuItemFolder.ImageUrl = ImagesUrl + "folder.gif";

                                RootNode_MenuItemFolder.ChildNodes.Add(tmpTreeNode);

                                RootNode_MenuItems.ChildNodes.Add(RootNode_MenuItemFolder);
                            }
                        }
                        else if ((typeof(DVMenuSharedFolderItem)).Equals(tmpMenuItem.GetType()) && tmpMenuItem.Visible)
                        {
                            TreeNode RootNode_MenuItemSharedFolder = new TreeNode(tmpMenuItem.Text);
                            RootNode_MenuItemSharedFolder.Value = tmpMenuItem.Id.ToString();
                            RootNode_MenuItemSharedFolder.ImageUrl = ImagesUrl + "sharedfolder.gif";

                            ((DVMenuSharedFolderItem)tmpMenuItem).LoadSharedFolderContentWithEmptyGroupFolders(dvUser, true);
                            // The shared folder's contents are loaded for this user, empty group
                            // folders included, before its folder and group entries are copied
                            // into the tree.
                            LoadTreeFileItems((DVMenuSharedFolderItem)tmpMenuItem, ((DVMenuSharedFolderItem)tmpMenuItem).FileItems, RootNode_MenuItemSharedFolder);

                            RootNode_MenuItems.ChildNodes.Add(RootNode_MenuItemSharedFolder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Load the Menu Folder in the tree
        /// </summary>
        /// <param name="dvUser">User</param>
        /// <param name="folderItem">Menu item folder</param>
        /// <returns>The new Folder Node</returns>
        private static TreeNode LoadTreeFolder(DVUser dvUser, DVMenuFolderItem folderItem)
        {
            // Starts as a node with no text. It gets its text, value and icon only from a child
            // subfolder with content or from a shared folder. Visible is not checked at this
            // level.
            TreeNode folderNode = new TreeNode();

            string ImagesUrl = "~/App_Themes/" + DWCookie.Theme + "/Images/";

            foreach (DVMenuItem tmpMenuItem in folderItem.MenuItems)
            {
                if ((typeof(DVMenuFolderItem)).Equals(tmpMenuItem.GetType()))
                {
                    // Recursion follows the nesting of the menu folders. A subfolder is attached
                    // only if its own subtree is not empty.
                    TreeNode tmpTreeNode = LoadTreeFolder(dvUser, (DVMenuFolderItem)tmpMenuItem);
                    if (tmpTreeNode.ChildNodes.Count > 0)
                    {
                        folderNode.Text = tmpMenuItem.Text;
                        folderNode.Value = tmpMenuItem.Id.ToString();
                        folderNode.ImageUrl = ImagesUrl + "folder.gif";

                        folderNode.ChildNodes.Add(tmpTreeNode);
                    }
                }
                else if ((typeof(DVMenuSharedFolderItem)).Equals(tmpMenuItem.GetType()))
                {
                    folderNode.Text = tmpMenuItem.Text;
                    folderNode.Value = tmpMenuItem.Id.ToString();
                    folderNode.ImageUrl = ImagesUrl + "sharedfolder.gif";

                    ((DVMenuSharedFolderItem)tmpMenuItem).LoadSharedFolderContentWithEmptyGroupFolders(dvUser, true);
                    // The shared folder's folder and group entries are attached directly under
                    // folderNode.
                    LoadTreeFileItems((DVMenuSharedFolderItem)tmpMenuItem, ((DVMenuSharedFolderItem)tmpMenuItem).FileItems, folderNode);
                }
            }

            return folderNode;
        }

        /// <summary>
        /// Use to load the tree file items for the node taking as node parameter.
        /// </summary>
        /// <param name="dvMenuSharedFolderItem">DVMenuSharedFolderItem object</param>
        /// <param name="FileItemList">File Item list object</param>
        /// <param name="Node">Node object</param>
        private static void LoadTreeFileItems(DVMenuSharedFolderItem dvMenuSharedFolderItem, DVFileItemList FileItemList, TreeNode Node)
        {
            // Display only folders and groups
            foreach (DVFileItem tmpFileItem in FileItemList)
            {
                // Only Folder and Group entries become nodes. Any other entry is skipped together
                // with everything below it.
                if (tmpFileItem.Type == DVFileItemType.Folder || tmpFileItem.Type == DVFileItemType.Group)
                {
                    TreeNode tmpNode = new TreeNode();

                    string ImagesUrl = "~/App_Themes/" + DWCookie.Theme + "/Images/";

                    if (tmpFileItem.Type == DVFileItemType.Folder)
                    {
                        tmpNode.ImageUrl = ImagesUrl + "folder.gif";
                    }
                    else
                    {
                        tmpNode.ImageUrl = ImagesUrl + "groups.png";
                    }
                    tmpNode.Text = tmpFileItem.DisplayName;

                    // Builds the child's subtree depth-first before attaching the child to the
                    // parent. Folders get folder.gif and groups get groups.png.
                    LoadTreeFileItems(dvMenuSharedFolderItem, tmpFileItem.Items, tmpNode);

                    Node.ChildNodes.Add(tmpNode);
                }
            }
        }
		
		/// <summary>
		/// Return the Label for a frequency selected
		/// </summary>
		/// <param name="TriggerType">Frequency type</param>
		/// <returns>String for the label</returns>
		public static string GetFrequencyLabel(int TriggerType)
		{
			// Trigger types 3 and 4 both give the Monthly label and 10 gives Now. Any unlisted
			// value, such as 5, gives the literal "??" instead of a localized string.
			switch (TriggerType)
			{
				case 0:
					return Resources.Tasks.Once;
				case 1:
					return Resources.Tasks.Daily;
				case 2:
					return Resources.Tasks.Weekly;
				case 3:
					return Resources.Tasks.Monthly;
				case 4:
					return Resources.Tasks.Monthly;
                case 10:
                    return Resources.Tasks.Now;
				default:
					return "??";
			}
		}

        /// <summary>
        /// Return the Label for the status of a schedule
        /// </summary>
        /// <param name="Status">Status of the schedule</param>
        public static string GetStatusLabel(string Status)
        {
            // String switch is ordinal and case-sensitive, so "running" in lower case gets the
            // Unknown label. A null status also reaches the default.
            switch (Status)
            {
                case SCH_STATUS_READY:
                    return Resources.Tasks.Schedule_Ready;
                case SCH_STATUS_DISABLED:
                    return Resources.Tasks.Schedule_Disabled;
                case SCH_STATUS_QUEUED:
                    return Resources.Tasks.Schedule_Queued;
                case SCH_STATUS_RUNNING:
                    return Resources.Tasks.Schedule_Running;
                default:
                    return Resources.Tasks.Schedule_Unknown;
            }
        }

		#region Schedules
		/// <summary>
		/// Create a grid schedule row
		/// </summary>
		/// <param name="sch_name">Name of the schedule</param>
		/// <returns>ScheduleItem</returns>
		public static ScheduleItem GetGridScheduleItem(string sch_name)
		{
			// Find the schedule
			if (TaskManager.ScheduleItems.Exists(delegate(DVScheduleItem s) { return s.ScheduleName == sch_name; }))
			{
				// Exists and Find use the same predicate, so an unknown name returns null at the
				// end. With duplicate names, Find returns the first match. Rights flags are not
				// applied to this row, unlike in GetGridScheduleItems.
				DVScheduleItem tmpSchedule = TaskManager.ScheduleItems.Find(delegate(DVScheduleItem s) { return s.ScheduleName == sch_name; });

				// Build the row
				string sch_status, sch_lastrunresult, sch_lastruntime, sch_nextruntime, sch_lastrunerror;
				// The boolean result of GetScheduleInfos is ignored. On failure the row gets
				// whatever strings were set before the exception, which are at least empty
				// strings.
				GetScheduleInfos(tmpSchedule.ScheduleName, out sch_status, out sch_lastruntime, out sch_nextruntime, out sch_lastrunresult, out sch_lastrunerror);
				return new ScheduleItem(
					tmpSchedule.ScheduleName,
					GetFrequencyLabel(tmpSchedule.Frequency.TriggerType),
					tmpSchedule.Comment,
					sch_status,
					sch_lastruntime,
					sch_nextruntime,
					sch_lastrunresult,
					sch_lastrunerror,
					BuildUrlForOneSchedule(tmpSchedule.ScheduleName)
				);
			}

			return null;
		}

		/// <summary>
		/// Create grid schedule rows
		/// </summary>
		/// <returns>ScheduleList</returns>
		public static List<ScheduleItem> GetGridScheduleItems(string searchTxt)
		{
			List<ScheduleItem> list = new List<ScheduleItem>();

			// aply the searchTxt "like criteria" on the schedule
			List<DVScheduleItem> schedules = null;
			// A null search text keeps every schedule. Otherwise the match is a case-insensitive
			// substring test using ToLower. An empty string therefore matches all, and "rep"
			// matches "Monthly Report".
			if (searchTxt != null)
			{
				schedules = TaskManager.ScheduleItems.FindAll(t => t.ScheduleName.ToLower().Contains(searchTxt.ToLower()));
			}
			else
			{
				// The manager's own list reference is used here, not a copy, and is only read
				// below.
				schedules = TaskManager.ScheduleItems;
			}


			foreach (DVScheduleItem temp in schedules)
			{
				string sch_status, sch_lastrunresult, sch_lastruntime, sch_nextruntime, sch_lastrunerror;
				GetScheduleInfos(temp.ScheduleName, out sch_status, out sch_lastruntime, out sch_nextruntime, out sch_lastrunresult, out sch_lastrunerror);
				ScheduleItem sch = new ScheduleItem(
					temp.ScheduleName,
					GetFrequencyLabel(temp.Frequency.TriggerType),
					temp.Comment,
					sch_status,
					sch_lastruntime,
					sch_nextruntime,
					sch_lastrunresult,
					sch_lastrunerror,
					BuildUrlForOneSchedule(temp.ScheduleName)
				);

				// CHECK user rights
				DVActionType sch_rights = (DVActionType)temp.ScheduleRights;
				// ScheduleRights is a bit mask, and each flag must be fully set. With Edit and Run
				// set but not Delete, CanEdit and CanRun are true and CanDelete is false.
				sch.CanEdit = (sch_rights & DVActionType.Edit) == DVActionType.Edit;
				sch.CanDelete = (sch_rights & DVActionType.Delete) == DVActionType.Delete;
				sch.CanRun = (sch_rights & DVActionType.Run) == DVActionType.Run;

				list.Add(sch);
			}
			// Sort the schedule by name
			list = list.OrderBy(x => x.ScheduleName).ToList();
			// Rows are returned sorted by schedule name with the default string comparer, whatever
			// order the manager holds them in.
			return list;
		}

		/// <summary>
		/// Return some info about a schedule
		/// </summary>
		/// <param name="ScheduleName">Name of the schedule</param>
		/// <param name="Status">RETURNS the Status of the schedule</param>
		/// <param name="LastRunTime">RETURNS .Net formatted DateTime of the last run</param>
		/// <param name="NextRunTime">RETURNS .Net formatted DateTime of the next run</param>
		/// <param name="LastRunResult">RETURNS exit code of the task</param>
		/// <returns>true if no problem, false if something wrong happened</returns>
		public static bool GetScheduleInfos(string ScheduleName, out string Status, out string LastRunTime, out string NextRunTime, out string LastRunResult, out string LastRunError)
		{
			// All outputs start empty, so every out parameter is assigned even when the manager
			// call below throws.
			Status = LastRunTime = NextRunTime = LastRunResult = string.Empty;
            LastRunError = string.Empty;
			// DateTime.MinValue marks "no date". Any date in or before the year 1900 is later
			// shown as an empty string.
			DateTime sch_lastrun = DateTime.MinValue, sch_nextrun = DateTime.MinValue;
			int sch_lastrunresult = 0;

			try
			{
				TaskManager.GetScheduleRunInfos(ScheduleName, ref Status, ref sch_lastrun, ref sch_nextrun, ref sch_lastrunresult);

				// This in-progress test must read the raw code before the next line replaces
				// Status with its localized label.
				bool isScheduleRunning = Status == SCH_STATUS_RUNNING || Status == SCH_STATUS_QUEUED;

				Status = GetStatusLabel(Status);

				LastRunResult = string.Empty;
				if (sch_lastrun.Year > 1900)
				{
					LastRunTime = sch_lastrun.ToString();
					// While a schedule is running or queued, its last run time is still shown but
					// its result is left empty.
					if(!isScheduleRunning)
					{
						// Only a result code of 1 counts as success. Zero, negative or any other
						// code is reported as failed, and only then is the last run error fetched
						// by schedule name.
						if (sch_lastrunresult == 1)
						{
							LastRunResult = Resources.Tasks.Sch_LastRunResultSucceeded;
						}
						else
						{
							LastRunResult = Resources.Tasks.Sch_LastRunResultFailed2;
                            LastRunError = TaskManager.GetTaskLastRunError(ScheduleName);
						}
					}
				}
				else
				{
					LastRunTime = string.Empty;
				}

				if (sch_nextrun.Year > 1900)
				{
					NextRunTime = sch_nextrun.ToString();
				}
				else
				{
					NextRunTime = string.Empty;
				}

				return true;
			}
			catch (Exception)
			{
				// An exception from the manager or from the error lookup is swallowed and reported
				// only through the false return. Outputs keep what was assigned so far; for
				// example, Status may already hold its label.
				return false;
			}

			
		}
		#endregion

		#region Tasks


		/// <summary>
		/// The List of the Tasks
		/// </summary>
		public static DVTaskItemList Tasks
		{
			get
			{
				// Each read goes through TaskManager, so it returns the cached manager's list at
				// the moment of the call.
				return TaskManager.TaskItems;
			}
		}

		/// <summary>
		/// Returns the URL to edit a task
		/// </summary>
		/// <param name="TaskName">Name of the task to edit</param>
		/// <param name="TaskType">Type of the task to edit</param>
		/// <returns>URL to edit the task</returns>
		public static string BuildUrlForOneTask(string TaskName, string TaskType)
		{
			NameValueCollection qs = new NameValueCollection();
			DVQS.SetTaskName(qs, TaskName);
			// Unlike the tree links, these URLs are relative and have no Task.aspx fallback. An
			// unknown TaskType yields an empty string.
			string url = string.Empty;
			
			switch (TaskType)
			{
				case "sql":
					url = "SQLTask.aspx" + DVQS.BuildQS(qs);
					break;
				case "generic":
					url = "GenericTask.aspx" + DVQS.BuildQS(qs);
					break;
				case "export":
					url = "ExportTask.aspx" + DVQS.BuildQS(qs);
					break;
			}

			return url;
		}
		
		/// <summary>
		/// Return a string of extra information about a task (comment + informations specific to task types)
		/// </summary>
		/// <param name="dvTask">the task</param>
		/// <returns>String containing information</returns>
		public static string GetTaskInfos(DVBLL.DVTaskItem dvTask)
		{
			// Builds an HTML fragment with lines separated by <br/>, in which user-supplied text
			// is HTML-encoded. A task of any other type gets only the schedule section.
			string tasktip = string.Empty;

			switch (dvTask.TaskType)
			{
				case "export":

				    // The cast relies on the runtime type matching TaskType. If it does not match,
				    // an InvalidCastException is thrown.
				    var exportTask = (DVExportTaskItem)dvTask;
					if (exportTask.Comment != null && exportTask.Comment.Length > 0)
					{
					    tasktip += string.Format("{0}<br/>", HttpUtility.HtmlEncode(exportTask.Comment));
					}

					#region Export specific infos

					tasktip += string.Format("{0}{1}<br/>", Resources.Tasks.MenuAlias, HttpUtility.HtmlEncode(exportTask.MenuAlias));
					// The menu item is looked up on the current user by alias and then by id. Its
					// text names either the shared folder or the menu item, depending on
					// RelativePath.
					DVMenuItem tmpMenuItem = DWState.DVUser.GetMenu(exportTask.MenuAlias).GetMenuItem(exportTask.MenuItemId);
					
					// When RelativePath is set, the shared folder, the project path and a
					// type-specific item line are added. Otherwise only the menu item is named.
					if (exportTask.RelativePath != null)
					{
						tasktip += string.Format("{0}{1}<br/>", Resources.Tasks.SharedFolder, HttpUtility.HtmlEncode(tmpMenuItem.Text));
						tasktip += string.Format("{0}{1}<br/>", Resources.Tasks.WFVProject, HttpUtility.HtmlEncode(exportTask.RelativePath));
						
						string visionItemLabel = string.Empty;
						// Item types not listed here leave the label empty, so the line starts
						// directly with the item name.
						switch (exportTask.VisionItemType)
						{
							case DVFileItemType.Query:
								visionItemLabel = Resources.Tasks.QueryName;
								break;
							case DVFileItemType.Report:
							case DVFileItemType.ODataReport:
								visionItemLabel = Resources.Tasks.ReportName;
								break;
							case DVFileItemType.Pivot:
								visionItemLabel = Resources.Tasks.PivotName;
								break;
							case DVFileItemType.Cube:
							case DVFileItemType.EventsCube:
								visionItemLabel = Resources.Tasks.CubeName;
								break;
						}
						tasktip += string.Format("{0}{1}<br/>", visionItemLabel, HttpUtility.HtmlEncode(exportTask.VisionItem));
	
					}
					else
					{
						tasktip += string.Format("{0} {1}<br/>", Resources.Tasks.MenuItem2, HttpUtility.HtmlEncode(tmpMenuItem.Text));
					}

					string outputFormat;
					switch (exportTask.TypeExport)
					{
						case DVTaskExportType.Pdf:
							outputFormat = "PDF";
							break;
						case DVTaskExportType.Html:
							outputFormat = "HTML";
							break;
						case DVTaskExportType.Pivot:
							outputFormat = "Excel Pivot Table";
							break;
						default:
							// Other export types fall back to the task's own OutputFormat string.
							outputFormat = exportTask.OutputFormat;
							break;
					}
					tasktip += string.Format("{0} {1}<br/>", Resources.Tasks.OutputFormat, HttpUtility.HtmlEncode(outputFormat));

					#endregion

					break;

				case "sql":

					var sqlTask = (DVSQLTaskItem)dvTask;
                    if (sqlTask.Comment != null && sqlTask.Comment.Length > 0)
					{
                        tasktip += string.Format("{0}<br/>", HttpUtility.HtmlEncode(sqlTask.Comment));
					}

					#region SQL specific infos

                    // The selected data source is cast to the SQL data source type so its database
                    // alias can be read.
                    var ds = (DVSQLDataSourceItem)sqlTask.SelectedDataSourceEx;
                    
                    tasktip += string.Format("{0} {1}<br/>", 
						Resources.Tasks.DataSource, HttpUtility.HtmlEncode(ds.DataBaseAlias));

                    string SQL = sqlTask.Sql;
					// SQL longer than 50 characters is cut, with "..." appended. For an
					// 80-character statement, the first 50 characters are shown followed by "...".
					// Statements of 50 characters or fewer are shown whole.
					if (SQL.Length > 50)
					{
						SQL = SQL.Substring(0, 50) + "...";
					}
					tasktip += string.Format("{0} {1}<br/>", Resources.Tasks.SQL, HttpUtility.HtmlEncode(SQL));

					#endregion

					break;

				case "generic":

				    var gnrTask = (DVGenericTaskItem)dvTask;
                    if (gnrTask.Comment != null && gnrTask.Comment.Length > 0)
					{
                        tasktip += string.Format("{0}<br/>", HttpUtility.HtmlEncode(gnrTask.Comment));
					}

					#region Generic specific infos

					tasktip += string.Format("{0} {1}<br/>", Resources.Tasks.RunCommand, HttpUtility.HtmlEncode(gnrTask.Runcommand));

					#endregion

					break;
			}

			#region Schedule info

            if (dvTask.ScheduleItems.Count == 0)
			{
				// The "~~~" line separates the task-specific part of the tooltip from the schedule
				// part.
				tasktip += string.Format("~~~<br/>{0}<br/>", Resources.Tasks.TaskNotScheduled);
			}
			else
			{
				DateTime? sch_lastrun = null;
				DateTime? sch_nextrun = null;

			    // GetRunInfos fills the nullable dates. A date that stays null, or falls in or
			    // before 1900, is left out of the tooltip.
			    dvTask.GetRunInfos(ref sch_lastrun, ref sch_nextrun);
				// All schedule names are joined with ", " and HTML-encoded as one string.
				tasktip += string.Format("~~~<br/>{0}: {1}<br/>", Resources.Tasks.TASKS_Schedules, HttpUtility.HtmlEncode(string.Join(", ", dvTask.ScheduleItems.Select(x => x.ScheduleName))));

				if (sch_lastrun != null)
				{
					if (sch_lastrun.Value.Year > 1900)
					{
						tasktip += string.Format("{0}: {1}<br/>", Resources.Tasks.Sch_LastRunTime, sch_lastrun.ToString());
					}
				}

				if (sch_nextrun != null)
				{
					if (sch_nextrun.Value.Year > 1900)
					{
						tasktip += string.Format("{0}: {1}<br/>", Resources.Tasks.Sch_NextRunTime, sch_nextrun.ToString());
					}
				}

			}

			#endregion

			return tasktip;
		}

		/// <summary>
		/// Create grid task rows
		/// </summary>
		/// <returns>TaskList</returns>
        public static List<TaskItem> GetGridTaskItems(string searchTxt)
        {
            List<TaskItem> list = new List<TaskItem>();

            // apply the searchTxt "like criteria" on the tasks 
            List<DVTaskItem> tasks = null;
            if (searchTxt != null)
            {
                // Same filter as for schedules: a null search text keeps all tasks, and otherwise
                // a case-insensitive substring match is applied to the task name.
                tasks = Tasks.FindAll(t => t.TaskName.ToLower().Contains(searchTxt.ToLower()));
            }
            else
            {
                tasks = Tasks;
            }

            foreach (DVTaskItem temp in tasks)
            {
                // Tasks whose CanEdit returns false are left out entirely, before their rights
                // mask is read.
                if (temp.CanEdit())
                {
                    TaskItem task = new TaskItem(temp.TaskName, temp.TaskType, temp.TaskOwner, BuildUrlForOneTask(temp.TaskName, temp.TaskType), temp.RunResult);

                    // CHECK user rights
                    DVActionType task_rights = (DVActionType)temp.TaskRights;
                    // TaskRights is read as the same bit mask as schedules, each flag needing to
                    // be fully set. The last run error is copied onto the row as well.
                    task.CanEdit = (task_rights & DVActionType.Edit) == DVActionType.Edit;
                    task.CanDelete = (task_rights & DVActionType.Delete) == DVActionType.Delete;
                    task.CanRun = (task_rights & DVActionType.Run) == DVActionType.Run;
                    task.LastError = temp.RunError;

                    list.Add(task);
                }
            }

            // Sort the tasks by name
            list = list.OrderBy(x => x.TaskName).ToList();
            return list;
        }
        #endregion


		/// <summary>
		/// Returns URL of "Schedule.aspx" with the ScheduleName as QueryString
		/// </summary>
		public static string BuildUrlForOneSchedule(string ScheduleName)
		{
			NameValueCollection qs = new NameValueCollection();
			DVQS.SetScheduleName(qs, ScheduleName);
			// Relative link with no folder prefix, unlike the tree's ~/Tasks/ links.
			return "Schedule.aspx" + DVQS.BuildQS(qs);
		}

		/// <summary>
		/// Returns the URL of a schedule that launch asynchronously the schedule
		/// </summary>
		/// <param name="URLSchemeDomainAnPort">Scheme + Host + Port of the web portal</param>
		/// <param name="scheduleName">Name of schedule to run with RunSchedule</param>
		public static string BuildRunScheduleURLShortcut(string URLSchemeDomainAnPort, string scheduleName)
		{
			// Default RunSchedule.aspx
			string URL = "~/Tasks/RunSchedule.aspx";

			// Convert URL to absolute
			NameValueCollection qs = new NameValueCollection();
			DVQS.SetScheduleName(qs, scheduleName);
            // The manager can add the schedule's task parameters to the query string, which is
            // passed by reference for that purpose.
            TaskManager.AddTaskParametersToQueryString(scheduleName, ref qs);
			// ToAbsolute turns the app-relative path into a path from the site root. For example,
			// under an application at /app it gives /app/Tasks/RunSchedule.aspx. The caller's
			// scheme, host and port are then prepended.
			URL = URLSchemeDomainAnPort + VirtualPathUtility.ToAbsolute(URL) + DVQS.BuildQS(qs);

			return URL;
		}
        
        /// <summary>
        /// Gets the general job result.
        /// </summary>
        /// <param name="jobname">The name of the job or task.</param>
        /// <returns>A RunTask</returns>
        public static RunTaskInfos GetJobRunInfos(string jobname)
        {
            string resultDetails;
            // The job's status and detail text from the manager are packed into a single result
            // object.
            DVBLL.TASK_STATUS status = TaskManager.GetJobResult(jobname, out resultDetails);
            return new RunTaskInfos() { 
                status = status,
                details = resultDetails
            };
        }

	}
}
